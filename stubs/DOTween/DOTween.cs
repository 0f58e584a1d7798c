// Stand-in for the DOTween library (DG.Tweening): tweens and sequences advanced by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target, id;
        internal bool unscaled, killed, done;

        internal virtual bool TargetAlive { get { return !(target is UnityEngine.Object o) || o; } }
        // Runs dt seconds; returns the time left over once finished, or -1 while running.
        internal float Advance(float dt)
        {
            float left = Run(dt);
            if (left >= 0 && !done)
            {
                done = true;
                if (onComplete != null) onComplete();
            }
            return left;
        }
        internal abstract float Run(float dt);
    }

    public class Tweener : Tween
    {
        float duration, elapsed = -1;
        Action begin;
        Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.begin = begin; this.apply = apply;
        }

        internal override float Run(float dt)
        {
            if (elapsed < 0)
            {
                elapsed = 0;
                if (begin != null) begin();
            }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1;
            if (apply != null) apply(1 - (1 - t) * (1 - t)); // the library's default ease, OutQuad
            return elapsed >= duration ? elapsed - duration : -1;
        }
    }

    public sealed class Sequence : Tween
    {
        List<Tween> steps = new List<Tween>();
        int cur;

        internal override bool TargetAlive { get { return steps.TrueForAll(s => s.TargetAlive); } }

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            steps.Add(t);
            return this;
        }
        public Sequence AppendInterval(float interval) { return Append(new Tweener(null, interval, null, null)); }
        public Sequence AppendCallback(TweenCallback callback) { return Append(new Tweener(null, 0, () => callback(), null)); }

        internal override float Run(float dt)
        {
            for (; cur < steps.Count; cur++)
            {
                if (killed) return -1;
                dt = steps[cur].Advance(dt);
                if (dt < 0) return -1;
            }
            return dt;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        public static Sequence Sequence() { return Add(new Sequence()); }

        // Kills the running tweens whose target is the object, or whose id equals it.
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if ((t.target != null && ReferenceEquals(t.target, targetOrId)) || Equals(t.id, targetOrId))
                {
                    t.killed = true;
                    tweens.Remove(t);
                    n++;
                }
            }
            return n;
        }

        internal static void Tick(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (!t.TargetAlive || t.Advance(t.unscaled ? unscaledDt : dt) >= 0 || t.killed)
                {
                    t.killed = true;
                    tweens.Remove(t);
                }
            }
        }

        internal static void Reset() { tweens.Clear(); }
    }

    public static class TweenExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static Tweener DOLocalMove(this Transform tr, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(tr, duration, () => from = tr.localPosition, k => tr.localPosition = Vector3.Lerp(from, endValue, k)));
        }

        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(tr, duration, () => from = tr.localPosition.y, k =>
            {
                Vector3 p = tr.localPosition;
                p.y = from + (endValue - from) * k;
                tr.localPosition = p;
            }));
        }

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(m, duration, () => from = m.color.a, k =>
            {
                Color c = m.color;
                c.a = from + (endValue - from) * k;
                m.color = c;
            }));
        }

        public static int DOKill(this Transform tr) { return DOTween.Kill(tr); }
    }
}
