// Stand-in for the Unity engine's GameObject: components, activation down the hierarchy, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        // asset: a prefab asset, or an object still being built (no messages); keep: DontDestroyOnLoad
        internal bool asset, keep, active = true;
        /// <summary>
        /// Any string can be stored as the tag here, while Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here; Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            asset = Engine.quiet > 0;
            Engine.made?.Add(this);
            if (!asset) Engine.objs.Add(this);
            AddComponent(typeof(Transform));
            foreach (Type t in components) AddComponent(t);
        }

        internal bool Live { get { return !asset && !dying && !destroyed; } }
        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.p is null || tr.p.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is Transform t)
            {
                // a RectTransform takes the place of the plain Transform
                if (!(tr is null))
                {
                    if (type.IsInstanceOfType(tr)) return tr;
                    t.localPosition = tr.localPosition;
                    t.localRotation = tr.localRotation;
                    t.localScale = tr.localScale;
                    t.kids = tr.kids;
                    foreach (Transform k in t.kids) k.p = t;
                    if (!(tr.p is null)) tr.p.kids[tr.p.kids.IndexOf(tr)] = t;
                    t.p = tr.p;
                    comps.Remove(tr);
                    tr.destroyed = true;
                }
                comps.Insert(0, tr = t);
                return t;
            }
            Fill(c);
            comps.Add(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.comps.OfType<T>());
            foreach (Transform k in go.tr.kids) Collect(k.go, list, includeInactive);
        }

        // Reaches every component with the method (enabled or not), as the engine does; not inactive objects.
        public void SendMessage(string methodName, object value = null)
        {
            if (!Live || !activeInHierarchy) return;
            bool any = false;
            foreach (Component c in comps.ToArray())
            {
                int n = value == null ? 0 : 1;
                MethodInfo m = Engine.Method(c.GetType(), methodName, n) ?? Engine.Method(c.GetType(), methodName, 1 - n);
                if (m == null) continue;
                any = true;
                Engine.Call(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
