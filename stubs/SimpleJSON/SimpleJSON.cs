// Stand-in for the SimpleJSON library (JSONNode, JSONClass, JSON): parsing handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONNode
{
    public virtual JSONNode this[string key] { get { return JSONMissing.Node; } set { } }
    public virtual JSONNode this[int index] { get { return JSONMissing.Node; } }
    public virtual int Count { get { return 0; } }
    public virtual string Value { get { return ""; } }
    public int AsInt { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; } }
    public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0; } }
    // Objects and arrays print as JSON, values as their plain text.
    public override string ToString() { return Value; }
    internal virtual void Write(StringBuilder sb) { sb.Append("null"); }
    internal string Json() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
    internal static string Quote(string s) { return "\"" + JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value + "\""; }

    public static implicit operator string(JSONNode n) { return ReferenceEquals(n, null) ? null : n.Value; }
    public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
    // A missing key's node equals null.
    public static bool operator ==(JSONNode a, object b)
    {
        if (b == null || b is JSONMissing) return a is null || a is JSONMissing;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(JSONNode a, object b) { return !(a == b); }
}

sealed class JSONMissing : JSONNode
{
    internal static readonly JSONMissing Node = new JSONMissing();
}

public class JSONData : JSONNode
{
    string v;
    bool quoted;
    public JSONData(string v, bool quoted = true) { this.v = v; this.quoted = quoted; }
    public override string Value { get { return v; } }
    internal override void Write(StringBuilder sb) { sb.Append(quoted ? Quote(v) : v); }
}

public class JSONArray : JSONNode
{
    List<JSONNode> list = new List<JSONNode>();
    public override JSONNode this[int i] { get { return i >= 0 && i < list.Count ? list[i] : JSONMissing.Node; } }
    public override int Count { get { return list.Count; } }
    public void Add(JSONNode n) { list.Add(n ?? new JSONNode()); }
    public override string ToString() { return Json(); }
    internal override void Write(StringBuilder sb)
    {
        sb.Append('[');
        for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
        sb.Append(']');
    }
}

public class JSONClass : JSONNode
{
    Dictionary<string, JSONNode> d = new Dictionary<string, JSONNode>();
    public override JSONNode this[string key]
    {
        get { JSONNode n; return key != null && d.TryGetValue(key, out n) ? n : JSONMissing.Node; }
        set { d[key] = value ?? new JSONNode(); }
    }
    public override int Count { get { return d.Count; } }
    public override string ToString() { return Json(); }
    internal override void Write(StringBuilder sb)
    {
        sb.Append('{');
        bool first = true;
        foreach (var p in d) { if (!first) sb.Append(','); first = false; sb.Append(Quote(p.Key)).Append(':'); p.Value.Write(sb); }
        sb.Append('}');
    }
}

public static class JSON
{
    static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

    public static JSONNode Parse(string text)
    {
        using (var doc = JsonDocument.Parse(text, options)) return Make(doc.RootElement);
    }

    static JSONNode Make(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var c = new JSONClass();
                foreach (var p in e.EnumerateObject()) c[p.Name] = Make(p.Value);
                return c;
            case JsonValueKind.Array:
                var a = new JSONArray();
                foreach (var i in e.EnumerateArray()) a.Add(Make(i));
                return a;
            case JsonValueKind.String: return new JSONData(e.GetString());
            case JsonValueKind.Null: return new JSONNode();
            default: return new JSONData(e.GetRawText(), false);
        }
    }
}
