// Stand-in for the Unity engine's JsonUtility, WWW, WWWForm and AssetBundle: JSON via System.Text.Json, local files only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // public and [SerializeField] fields of primitive, string, enum, [Serializable] struct/class, array and List types; Object references are left out
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms)) WriteObject(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static void FromJsonOverwrite(string json, object obj)
        {
            using (var doc = JsonDocument.Parse(json)) Overwrite(doc.RootElement, obj);
        }

        static bool Ok(Type t)
        {
            if (t.IsArray) return Ok(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Ok(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string)
                || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Ok(f.FieldType)) yield return f;
        }

        static void WriteObject(Utf8JsonWriter w, object o)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(o), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var e in (IList)v) WriteValue(w, e, et);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t));
        }

        static void Overwrite(JsonElement e, object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
        }

        static object Read(JsonElement e, Type t, object cur)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetRawText(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var i in e.EnumerateArray()) items.Add(Read(i, et, null));
                IList l = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) l[i] = items[i]; else l.Add(items[i]);
                return l;
            }
            var o = cur ?? Activator.CreateInstance(t);
            Overwrite(e, o);
            return o;
        }
    }

    // reads file:// URLs and plain paths at once; other schemes end with the error "no network"
    public class WWW
    {
        public readonly string url;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        /// <summary>
        /// isDone is always true and progress always 1 here, as the constructor reads the file at
        /// once; Unity's WWW loads in the background and reports false and a rising progress until
        /// the download ends.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1; } }
        AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            bytes = new byte[0];
            int s = url.IndexOf("://");
            if (s >= 0 && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "no network"; return; }
            string path = s >= 0 ? Uri.UnescapeDataString(url.Substring(s + 3)) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
        }

        /// <summary>
        /// The form is ignored here, so this is the same as a plain read of url; Unity's WWW sends
        /// the form's fields as a POST request.
        /// </summary>
        public WWW(string url, WWWForm form) : this(url) { }

        public string text
        {
            get
            {
                var t = Encoding.UTF8.GetString(bytes);
                return t.Length > 0 && t[0] == '\uFEFF' ? t.Substring(1) : t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && error == null) bundle = new AssetBundle(text) { name = Path.GetFileNameWithoutExtension(url) };
                return bundle;
            }
        }
    }

    /// <summary>
    /// Empty in this stub; Unity's WWWForm has AddField, AddBinaryData and other members for
    /// building a request body.
    /// </summary>
    public class WWWForm
    {
    }

    // a bundle lists its assets one a line as name=resources/path; loading goes through Resources
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<Object> loaded = new List<Object>();

        internal AssetBundle(string list)
        {
            foreach (var line in list.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0) paths[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
        }

        public Object LoadAsset(string name)
        {
            string path;
            if (!paths.TryGetValue(name, out path)) return null;
            var o = Resources.Load(path);
            if (o != null) loaded.Add(o);
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) Resources.Drop(kv => loaded.Contains(kv.Value));
            loaded.Clear();
            paths.Clear();
        }
    }
}
