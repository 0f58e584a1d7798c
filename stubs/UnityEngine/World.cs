// Engine internals (not a Unity API): the world's objects, lifecycle messages, destruction, invokes and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objs = new List<GameObject>();
        // quiet > 0 while assets, scenes or clones are built; made collects what a scene or clone build creates
        internal static int quiet;
        internal static List<GameObject> made;
        internal static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> cos = new List<Coroutine>();
        internal static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> built = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        internal static string pendingScene;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal sealed class Invocation
        {
            internal MonoBehaviour mb;
            internal string name;
            internal double due;
            internal float rate;
        }

        static bool Due(double at) { return at <= Time.t + 1e-5; }

        internal static T Queue<T>(T op) where T : AsyncOperation
        {
            ops.Add(op);
            return op;
        }

        // Instance method by name and parameter count, private ones included; the most derived class wins.
        internal static MethodInfo Method(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null; t = t.BaseType)
                foreach (MethodInfo x in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (x.Name == name && x.GetParameters().Length == argc) { m = x; break; }
            return methods[key] = m;
        }

        // As in the engine, an exception in game code is logged and the frame goes on.
        internal static void Call(MethodInfo m, object target, object[] args)
        {
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        internal static bool Send(Component c, string name, object[] args = null)
        {
            MethodInfo m = Method(c.GetType(), name, args == null ? 0 : args.Length);
            if (m != null) Call(m, c, args);
            return m != null;
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Sync(Component c)
        {
            GameObject go = c.go;
            if (go.asset || c.destroyed) return;
            bool act = !go.dying && !c.dying && go.activeInHierarchy;
            if (act && !c.awoke)
            {
                c.awoke = true;
                Send(c, "Awake");
                act = !go.dying && !c.dying && go.activeInHierarchy;
            }
            bool on = act && (!(c is Behaviour b) || b.en);
            if (on != c.on)
            {
                c.on = on;
                Send(c, on ? "OnEnable" : "OnDisable");
            }
            if (!act && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        // Parent before children.
        internal static void Refresh(GameObject go)
        {
            if (go.asset) return;
            foreach (Component c in go.comps.ToArray()) Sync(c);
            foreach (Transform k in go.tr.kids.ToArray()) Refresh(k.go);
        }

        internal static List<GameObject> Quiet(Action build, bool asset)
        {
            List<GameObject> outer = made, list = made = asset ? null : new List<GameObject>();
            quiet++;
            try { build(); }
            finally { quiet--; made = outer; }
            return list;
        }

        // Built objects join the scene (unless an outer build is still running) and wake, roots first.
        internal static void Wake(List<GameObject> list)
        {
            if (quiet > 0) { made?.AddRange(list); return; }
            var set = new HashSet<GameObject>(list);
            foreach (GameObject go in list) { go.asset = false; objs.Add(go); }
            foreach (GameObject go in list)
                if (go.tr.p is null || !set.Contains(go.tr.p.go)) Refresh(go);
        }

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in objs.ToArray()) if (go.tr.p is null && !go.keep) Kill(go);
            Wake(Quiet(build, false));
        }

        // OnDisable, then OnDestroy (for components that woke), then gone.
        static void Kill(Object o)
        {
            if (o.destroyed || o.dying) return;
            if (o is GameObject go)
            {
                Transform[] all = go.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in all) t.go.dying = true;
                Refresh(go);
                if (!go.asset) foreach (Transform t in all) foreach (Component c in t.go.comps.ToArray()) End(c);
                go.tr.p?.kids.Remove(go.tr);
                go.tr.p = null;
                foreach (Transform t in all)
                {
                    t.go.destroyed = true;
                    objs.Remove(t.go);
                    foreach (Component c in t.go.comps) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                c.dying = true;
                Sync(c);
                if (!c.go.asset) End(c);
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void End(Component c)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.mb, c));
            if (c.awoke) Send(c, "OnDestroy");
        }

        static void Destroys()
        {
            for (int i = 0; i < doomed.Count;)
            {
                if (!Due(doomed[i].due)) { i++; continue; }
                Object o = doomed[i].obj;
                doomed.RemoveAt(i);
                Kill(o);
            }
        }

        static void Starts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (GameObject go in objs.ToArray())
                    foreach (Component c in go.comps.ToArray())
                        if (c.on && !c.started)
                        {
                            c.started = again = true;
                            Send(c, "Start");
                        }
            }
        }

        static void Each(string message, object[] args = null)
        {
            foreach (GameObject go in objs.ToArray())
                foreach (Component c in go.comps.ToArray())
                    if (c.on && c.started) Send(c, message, args);
        }

        // Invokes fire on disabled and inactive behaviours too, as in the engine.
        static void Invokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!Due(i.due) || !invokes.Contains(i)) continue;
                if (i.rate >= 0) i.due += Math.Max(i.rate, 1e-4);
                else invokes.Remove(i);
                MethodInfo m = Method(i.mb.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(m, i.mb, null);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in cos) if (ReferenceEquals(co.mb, mb)) co.done = true;
        }

        // Runs a coroutine to its next wait; a yielded IEnumerator runs nested to its end.
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x)
                {
                    Debug.LogError(x.ToString());
                    co.done = true;
                    break;
                }
                if (!more) { co.stack.Pop(); continue; }
                if (e.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = e.Current;
                co.frame = Time.frameCount;
                break;
            }
        }

        static bool Ready(Coroutine co)
        {
            bool later = Time.frameCount > co.frame;
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.done;
                case AsyncOperation a: return later && a.isDone;
                case WWW w: return later && w.isDone;
                default: return later;
            }
        }

        static void Coroutines(bool endOfFrame)
        {
            foreach (Coroutine co in cos.ToArray())
                if (!co.done && (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co))) Advance(co);
            cos.RemoveAll(c => c.done);
        }
    }
}
