// Stand-in for the Unity engine's UI module (UnityEngine.UI): component state, fades and layout sizes, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public float GetAlpha() { return alpha; }
    }

    public abstract class Graphic : MonoBehaviour
    {
        class Fade { public Graphic g; public float from, to, duration, t; public bool unscaled; }
        static readonly List<Fade> fades = new List<Fade>();

        public Color color = Color.white;

        public CanvasRenderer canvasRenderer
        {
            get { CanvasRenderer r = GetComponent<CanvasRenderer>(); return r ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }

        void Awake() { _ = canvasRenderer; }

        // Fades the CanvasRenderer's alpha; a new fade replaces this graphic's running one.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fades.RemoveAll(f => ReferenceEquals(f.g, this));
            CanvasRenderer r = canvasRenderer;
            if (duration <= 0 || !gameObject.activeInHierarchy) r.SetAlpha(alpha);
            else fades.Add(new Fade { g = this, from = r.GetAlpha(), to = alpha, duration = duration, unscaled = ignoreTimeScale });
        }

        internal static void TickFades(float dt, float unscaledDt)
        {
            foreach (Fade f in fades.ToArray())
            {
                if (!f.g || !f.g.gameObject.activeInHierarchy) { fades.Remove(f); continue; }
                f.t += f.unscaled ? unscaledDt : dt;
                float k = Math.Min(f.t / f.duration, 1f);
                f.g.canvasRenderer.SetAlpha(f.from + (f.to - f.from) * k);
                if (k >= 1) fades.Remove(f);
            }
        }

        internal static void ResetFades() { fades.Clear(); }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        string[] Lines { get { return (text ?? "").Split('\n'); } }

        public float preferredWidth
        {
            // The width is estimated as the longest line's character count times half the font
            // size, so a 10-character line at size 14 gives 70; Unity measures the font's glyphs
            // instead.
            get { int n = 0; foreach (string l in Lines) n = Math.Max(n, l.Length); return n * fontSize * 0.5f; }
        }

        /// <summary>
        /// Each line counts as 1.2 times the font size, so two lines at size 14 give 33.6, with
        /// none of Unity's font metrics or wrapping.
        /// </summary>
        public float preferredHeight { get { return Lines.Length * fontSize * 1.2f; } }
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        Vector2 position;

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { position = new Vector2(Math.Clamp(value.x, 0f, 1f), Math.Clamp(value.y, 0f, 1f)); }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public int value;

        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); }
        public void ClearOptions() { options.Clear(); value = 0; }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth = -1;
        public float preferredHeight = -1;
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        // Fixed column count when > 0, else as many columns as fit in the group's own width.
        public int constraintCount;

        int Columns
        {
            get
            {
                if (constraintCount > 0) return constraintCount;
                float w = ((RectTransform)transform).rect.width;
                return Math.Max(1, (int)Math.Floor((w - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            }
        }

        int Rows
        {
            get
            {
                int n = 0;
                for (int i = 0; i < transform.childCount; i++) if (transform.GetChild(i).gameObject.activeSelf) n++;
                return (n + Columns - 1) / Columns;
            }
        }

        public float minWidth { get { int c = Columns; return padding.horizontal + c * cellSize.x + (c - 1) * spacing.x; } }
        public float minHeight { get { int r = Rows; return padding.vertical + r * cellSize.y + Math.Max(r - 1, 0) * spacing.y; } }
    }
}
