/*
 * Declares the resolution policy enum and a string-keyed event emitter. EventEmitter keeps one
 * callback list per event name. On appends to the list, Off removes one registration, Emit calls
 * the current list in registration order, and IsOn reports whether any callbacks remain.
 */
using System.Collections.Generic;
using UnityEngine;

// 0: for Default Resolution Policy of App, 1:ShowAll, 2:NoBorder, 3:FixedWidth, 4:FixedHeight  
public enum ResolutionPolicy : int { Default, ShowAll, NoBorder, FixedWidth, FixedHeight, };

public class EventEmitter
{
	public delegate void EventDelegate(object param);
	Dictionary<string, List<EventDelegate>> events = new Dictionary<string, List<EventDelegate>>();

	public void On(string name, EventDelegate cb)
	{
		List<EventDelegate> callbacks = null;
		if (!events.ContainsKey(name))
		{
			callbacks = new List<EventDelegate>(4);
			events[name] = callbacks; // register 
		}
		else
		{
			callbacks = events[name]; // it is reference, return value is not a copy.
		}
		// Duplicates are not checked, so registering the same delegate twice makes Emit call it
		// twice, and Off removes only the first match.
		callbacks.Add(cb);
	}

	public void Off(string name, EventDelegate cb)
	{
		if (events.ContainsKey(name))
		{
			List<EventDelegate> callbacks = events[name];
			// The emptied list stays in the dictionary, which is why IsOn checks Count and not
			// just whether the key is present.
			callbacks.Remove(cb);
		}
	}

	public void Emit(string name, object param = null)
	{
		if (events.ContainsKey(name))
		{
			List<EventDelegate> callbacks = events[name];
			// Count is read on every pass, so a callback added to this name during Emit also runs
			// in the same call.
			for (int i = 0; i < callbacks.Count; ++i)
			{
				EventDelegate cb = callbacks[i];
				cb(param);
			}
		}
	}

	public bool IsOn(string name)
	{
		if (events.ContainsKey(name))
		{
			List<EventDelegate> callbacks = events[name];
			return (callbacks.Count > 0);
		}

		return false;
	}
}
