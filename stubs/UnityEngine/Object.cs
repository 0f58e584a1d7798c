// Stand-in for the Unity engine's Object: identity, destroyed-equals-null, Destroy, Instantiate (hierarchy clone by the serialiser's rules), FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        int id = ++ids;
        string objName = "";
        internal bool destroyed, dying;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // Takes effect at the end of the frame, or once t seconds of scaled time have passed.
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroying the transform component is not allowed: destroy the game object instead.");
                return;
            }
            if (obj) Engine.doomed.Add((obj, Time.t + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object below the root, this stub marks the whole root as kept; Unity only
            // accepts root objects and warns for others.
            if (go) go.tr.root.go.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.objs)
            {
                if (!go.Live || !go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (Component c in go.comps)
                    if (c is T x && !(c is Behaviour b && !b.en)) list.Add(x);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, true); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays);
        }

        static Object Clone(Object original, Transform parent, bool stays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // Objects that are neither game objects nor components get a shallow
                // field-by-field copy here, so reference-type fields stay shared with the
                // original; Unity copies such objects through its serialiser.
                Object o = (Object)original.MemberwiseClone();
                o.id = ++ids;
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            List<GameObject> made = Engine.Quiet(() => root = CloneTree(src, map), false);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component && !(kv.Key is Transform))
                {
                    CopyFields(kv.Key, kv.Value, map, 0);
                    Fill(kv.Value);
                }
            Transform rt = root.tr, st = src.tr;
            if (parent is null)
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
            }
            else
            {
                rt.SetParent(parent, false);
                if (stays) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            root.name = src.name + "(Clone)";
            Engine.Wake(made);
            return original is Component oc ? map[oc] : root;
        }

        // New objects and components (field initialisers run); fields are copied once every clone is known.
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.tr.GetType()) { tag = src.tag, layer = src.layer, active = src.active };
            Transform t = go.tr, s = src.tr;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            if (t is RectTransform r) r.sizeDelta = ((RectTransform)s).sizeDelta;
            map[src] = go;
            map[s] = t;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = go;
                go.comps.Add(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
            }
            foreach (Transform k in s.kids) CloneTree(k.go, map).tr.SetParent(t, false);
            return go;
        }

        // Serialised fields: public or [SerializeField], not [NonSerialized] or readonly, of a type the serialiser keeps.
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialisable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialisable(Type t)
        {
            // Jagged arrays and lists of lists pass this check here, and any value type is
            // accepted below; Unity's serialiser skips nested containers and structs not marked
            // [Serializable].
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialisable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        // Object references into the cloned hierarchy point at their clones; other classes are deep-copied.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null || v is string || v is ValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (depth > 7) return null;
            object c = New(v.GetType());
            if (c is IList l) foreach (object x in (IList)v) l.Add(CopyValue(x, map, depth));
            else CopyFields(v, c, map, depth + 1);
            return c;
        }

        // As the serialiser leaves them: null strings "", arrays and lists empty, [Serializable] classes new.
        internal static void Fill(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null && !typeof(Object).IsAssignableFrom(t))
                    f.SetValue(o, v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t));
                if (v != null && !(v is string || v is ValueType || v is Object || v is IList)) Fill(v, depth + 1);
            }
        }
    }
}
