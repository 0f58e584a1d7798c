/*
 * Turns pointer input on this object into double-click and swipe events, through callbacks
 * registered in Init. A first press arms a reset of the press count after doubleClickTimeout. A
 * second press within that time raises onDoubleClick, and its release clears the count. Any other
 * release measures the squared drag distance and, past slideMinDistance2, raises onSlide with the
 * dominant direction.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SlideCtrl : BaseScript
{
    [Serializable]
    public class SlideEvent : UnityEvent<Utility2d.Direction4> { /* do nothing */ }

    /// <summary>
    /// This is compared with the squared distance, so 100 means a drag of 10 units.
    /// </summary>
    public float slideMinDistance2 = 100f;
    public float doubleClickTimeout = 0.2f;

    public UnityEvent onDoubleClick;
    public SlideEvent onSlide;

    private Vector2 startPos;
    private int clickCount = 0;
    
    private void OnPointerDown(PointerEventData eventData)
    {
        startPos = eventData.position;
        // The count is not cleared on a plain release, so two presses within the timeout count as
        // a double click even if the first one slid.
        clickCount += 1;
        if (clickCount == 2)
        {
            if (onDoubleClick != null)
                onDoubleClick.Invoke();
        }
        else if (!IsInvoking("ResetClickCount"))
        {
            Invoke("ResetClickCount", doubleClickTimeout);
        }
    }

    private void OnPointerUp(PointerEventData eventData)
    {
        if (clickCount == 2)
        {
            clickCount = 0;
        }
        else
        {
            var currentPos = eventData.position;
            var dif = currentPos - startPos;
            var magX = Mathf.Abs(dif.x);
            var magY = Mathf.Abs(dif.y);
            // A drag of (6, -12) has a squared length of 180, at least 100, and |y| exceeds |x|,
            // so it reports Down; equal magnitudes count as horizontal.
            var difmag = dif.sqrMagnitude;
            if (difmag >= slideMinDistance2)
            {
                bool horizontal = (magX >= magY);
                var dir = Utility2d.Direction4.None;
                if (horizontal)
                {
                    dir = (dif.x >= 0) ? Utility2d.Direction4.Right : Utility2d.Direction4.Left;
                }
                else
                {
                    dir = (dif.y >= 0) ? Utility2d.Direction4.Up : Utility2d.Direction4.Down;
                }
                if (onSlide != null)
                    onSlide.Invoke(dir);
            }

        }
    }

    private void ResetClickCount()
    {
        clickCount = 0;
    }

    protected override void Init()
    {
        base.Init();

        // The pointer-down and pointer-up callbacks are assigned on the listener for this object.
        var listener = EventTriggerListener.Get(this.gameObject);
        listener.onPointerDown = this.OnPointerDown;
        listener.onPointerUp = this.OnPointerUp;
    }
}
