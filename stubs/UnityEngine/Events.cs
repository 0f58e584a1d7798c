// Stand-in for the Unity engine's events (UnityEngine.Events) and the editor's UnityEventTools: persistent and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // mode 0 = dynamic (the event's args), 1 = void, 2 = string, 3 = int, 4 = float, 5 = bool
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public int mode;
        public string stringArg;
        public int intArg;
        public float floatArg;
        public bool boolArg;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        static readonly Type[][] ArgTypes = { null, Type.EmptyTypes, new[] { typeof(string) }, new[] { typeof(int) }, new[] { typeof(float) }, new[] { typeof(bool) } };

        [SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Runtime;

        List<Delegate> Runtime { get { return m_Runtime ?? (m_Runtime = new List<Delegate>()); } }

        public int GetPersistentEventCount() { return m_Calls.Count; }

        protected void Add(Delegate d) { Runtime.Add(d); }

        internal void AddPersistent(Delegate d, int mode, string s = null, int i = 0)
        {
            m_Calls.Add(new PersistentCall { target = (Object)d.Target, method = d.Method.Name, mode = mode, stringArg = s, intArg = i });
        }

        // Runs the persistent calls, then returns a copy of the runtime listeners for the caller to run.
        protected Delegate[] Run(Type[] types, params object[] args)
        {
            Delegate[] runtime = Runtime.ToArray();
            foreach (PersistentCall c in m_Calls.ToArray())
            {
                if (!c.target || string.IsNullOrEmpty(c.method) || c.mode < 0 || c.mode > 5) continue;
                Type[] sig = c.mode == 0 ? types : ArgTypes[c.mode];
                MethodInfo m = null;
                for (Type t = c.target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(c.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
                if (m == null) continue;
                object[] a = c.mode == 0 ? args : c.mode == 1 ? null : new object[] { c.mode == 2 ? c.stringArg : c.mode == 3 ? c.intArg : c.mode == 4 ? c.floatArg : (object)c.boolArg };
                m.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
            return runtime;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only AddListener here; Unity's UnityEvent also has RemoveListener and RemoveAllListeners
        /// for runtime listeners.
        /// </summary>
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction a in Run(Type.EmptyTypes)) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        static readonly Type[] Sig = { typeof(T0) };
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Run(Sig, arg0)) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        static readonly Type[] Sig = { typeof(T0), typeof(T1) };
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Run(Sig, arg0, arg1)) a(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // Adds listeners the way the inspector wires them: target (a UnityEngine.Object) and method name.
    public static class UnityEventTools
    {
        /// <summary>
        /// Unity's UnityEventTools also has int, float, bool and object argument variants and the
        /// matching remove and register calls, which this stub leaves out.
        /// </summary>
        public static void AddPersistentListener(UnityEvent ev, UnityAction call) { ev.AddPersistent(call, 1); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) { ev.AddPersistent(call, 0); }
        public static void AddStringPersistentListener(UnityEventBase ev, UnityAction<string> call, string arg) { ev.AddPersistent(call, 2, arg); }
    }
}
