/*
 * Forwards Unity EventSystem pointer and selection callbacks to public delegate fields, so
 * handlers can be attached to any GameObject without writing a subclass. Get returns the listener
 * already on the object or adds a new one. Each override calls its delegate only when one is
 * assigned, so unassigned events are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
	public delegate void EventDelegate(PointerEventData eventData);
	public delegate void BaseEventDelegate(BaseEventData eventData);

	public EventDelegate onDrag;
	public EventDelegate onEndDrag;
	public EventDelegate onPointerClick;
	public EventDelegate onPointerDown;
	public EventDelegate onPointerEnter;
	public EventDelegate onPointerExit;
	public EventDelegate onPointerUp;

	public BaseEventDelegate onSelect;
	public BaseEventDelegate onUpdateSelected;

	/// <summary>
	/// Reuses an existing listener, so repeated calls on one object share the same delegate fields.
	/// Assigning a field with = replaces an earlier handler, while += chains handlers.
	/// </summary>
	public static EventTriggerListener Get(GameObject go)
	{
		if (go == null)
		{
			// A null object logs an error and returns null, so callers have to check the result
			// before assigning handlers.
			Debug.LogError("EventTriggerListener go is null.");
			return null;
		}
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null)
		{
			listener = go.AddComponent<EventTriggerListener>();
		}
		return listener;
	}


	#region "EventTrigger methods Inherited from MonoBehaviour"

	/// <summary>
	/// None of these overrides call the base method, so entries configured in EventTrigger's own
	/// triggers list are not executed for these events.
	/// </summary>
	public override void OnDrag(PointerEventData eventData)
	{
		if (onDrag != null)
		{
			onDrag(eventData);
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (onEndDrag != null)
		{
			onEndDrag(eventData);
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (onPointerClick != null)
		{
			onPointerClick(eventData);
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		if (onPointerDown != null)
		{
			onPointerDown(eventData);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (onPointerEnter != null)
		{
			onPointerEnter(eventData);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (onPointerExit != null)
		{
			onPointerExit(eventData);
		}
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		if (onPointerUp != null)
		{
			onPointerUp(eventData);
		}
	}

	/// <summary>
	/// Selection events carry BaseEventData rather than PointerEventData, which is why the second
	/// delegate type exists.
	/// </summary>
	public override void OnSelect(BaseEventData eventData)
	{
		if (onSelect != null)
		{
			onSelect(eventData);
		}
	}

	public override void OnUpdateSelected(BaseEventData eventData)
	{
		if (onUpdateSelected != null)
		{
			onUpdateSelected(eventData);
		}
	}
	#endregion 
}
