/*
 * Puts mouse and touch input behind one index-based API, chosen by Application.platform. On
 * Android and iPhone the index selects a touch and the answer comes from that touch's phase. On
 * other platforms the index selects a mouse button. Key queries report false on those two mobile
 * platforms, and position queries return InvalidPosition when the touch index is out of range.
 */
using UnityEngine;

public class GameInput
{
	/// <summary>
	/// This sentinel marks an out-of-range touch. The methods return Vector2, so the z component is
	/// dropped and callers see (-1, -1).
	/// </summary>
	public static Vector3 InvalidPosition = new Vector3(-1, -1, -1);

	/// <summary>
	/// On touch, held means Moved or Stationary, so the Began frame does not count. GetMouseButton,
	/// by contrast, is also true on the frame the button goes down.
	/// </summary>
	public static bool OnHeld(int idx)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				// The index is checked against touchCount because GetTouch throws for an index
				// outside the current touches.
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).phase == TouchPhase.Moved || Input.GetTouch(idx).phase == TouchPhase.Stationary;
				}
				return false;
			default:
				return Input.GetMouseButton(idx);
		}
	}

	public static bool OnPressed(int idx)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).phase == TouchPhase.Began;
				}
				return false;
			default:
				return Input.GetMouseButtonDown(idx);
		}
	}

	/// <summary>
	/// On touch, only the Ended phase counts as released; a Canceled touch does not.
	/// </summary>
	public static bool OnReleased(int idx)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).phase == TouchPhase.Ended;
				}
				return false;
			default:
				return Input.GetMouseButtonUp(idx);
		}
	}


	public static bool OnKeyPressed(KeyCode _key)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				return false;
			default:
				return Input.GetKeyDown(_key);
		}
	}
	
	public static bool OnKeyReleased(KeyCode _key)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				return false;
			default:
				return Input.GetKeyUp(_key);
		}
	}

	/// <summary>
	/// On desktop, idx is ignored and the mouse position is returned, converted from Vector3 to
	/// Vector2.
	/// </summary>
	public static Vector2 GetMousePoint(int idx = 0)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).position;
				}
				return InvalidPosition; // important!!! invalid position. not touch position.
			default:
				return Input.mousePosition;
		}
	}
	/// <summary>
	/// Desktop returns zero because there is no per-touch delta there, while a missing touch on
	/// mobile returns (-1, -1).
	/// </summary>
	public static Vector2 GetTouchDeltaPosition(int idx)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).deltaPosition;
				}
				return InvalidPosition;
			default:
				return Vector2.zero;
		}
	}

	/// <summary>
	/// Returns 0 both on desktop and when the touch index is out of range.
	/// </summary>
	public static float GetTouchDeltaTime(int idx)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (idx < Input.touchCount)
				{
					return Input.GetTouch(idx).deltaTime;
				}
				return 0;
			default:
				return 0;
		}
	}

}
