/*
 * Extension helpers for Transform hierarchies, event listeners, localized Text and ScrollRect
 * positioning.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class ClassExtention
{
    // transform
    public delegate bool OnVisitTransform(Transform t);
    /// <summary>
    /// Depth-first and pre-order. When the callback returns false, only that node's subtree is
    /// skipped and its siblings are still visited.
    /// </summary>
    public static void VisitTransform(this Transform t, OnVisitTransform cb)
    {
        if (cb != null)
        {
            if (!cb(t))
            {
                return;
            }
        }

        for (int i = 0, imax = t.childCount; i < imax; ++i)
        {
            Transform child = t.GetChild(i);
            VisitTransform(child, cb);
        }
    }

    public static void RemoveAllChildren(this Transform t)
    {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay valid
        // throughout the loop.
        int n = t.childCount;
        for (int i = n - 1; i >= 0; --i)
        {
            GameObject.Destroy(t.GetChild(i).gameObject);
        }
    }

    public static Transform[] GetChildren(this Transform t)
    {
        int n = t.childCount;
        Transform[] s = new Transform[n];
        for (int i = 0; i < n; ++i)
        {
            s[i] = t.GetChild(i);
        }
        return s;
    }
    // gameobject
    public static EventTriggerListener GetEventTriggerListener(this GameObject go)
    {
        return EventTriggerListener.Get(go);
    }
    // Text
    public static void SetText(this Text t, string id)
    {
        t.text = Common.String(id);
    }

    public static void SetText(this Text t, int id)
    {
        t.text = Common.String(id);
    }
    // scrollrect
    public static void SetOffset(this ScrollRect rect, Vector2 offset)
    {
        RectTransform r = rect.content;
        Vector3 p = r.localPosition;
        p.x = offset.x;
        p.y = offset.y;
        // Only x and y change; z is kept.
        r.localPosition = p;
    }

    public static void MoveToMax(this ScrollRect rect)
    {
        Vector2 offset = Vector2.zero;
        Rect vr = rect.viewport.rect;
        Rect cr = rect.content.rect;
        // Vertical scrolling takes precedence. A content height of 1000 in a 400 viewport gives y
        // = 600, showing the bottom. For horizontal scrolling, widths of 1000 and 400 give x =
        // -600, showing the right end.
        if (rect.vertical)
        {
            if (cr.height > vr.height)
            {
                offset.y = cr.height - vr.height;
            }
        }
        else if (rect.horizontal)
        {
            if (cr.width > vr.width)
            {
                offset.x = vr.width - cr.width;
            }
        }
        // Content that already fits leaves the position untouched.
        if (offset.x != 0 || offset.y != 0)
        {
            rect.SetOffset(offset);
        }
    }
}
