// Stand-in for the SimpleJSON library: a JSON tree (objects, arrays, values) read and written with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Only an object or an array is a document; other text (a plain QR string, a bare number) gives null.
        public static JSONNode Parse(string text)
        {
            // Unity's Time.deltaTime varies from frame to frame; this stub always gives exactly
            // 1/30 of a second.
            if (text == null) return null;
            try
            {
                using var doc = JsonDocument.Parse(text);
                var kind = doc.RootElement.ValueKind;
                return kind == JsonValueKind.Object || kind == JsonValueKind.Array ? JSONNode.From(doc.RootElement) : null;
            }
            catch (JsonException) { return null; }
        }
    }

    public abstract class JSONNode
    {
        // JSON null, also what a missing key or index reads as.
        internal static readonly JSONNode Null = new JSONData(null, JsonValueKind.Null);
        static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public virtual JSONNode this[string key] { get => Null; set => throw new InvalidOperationException("not a JSON object"); }
        public virtual JSONNode this[int index] => Null;
        public virtual int Count => 0;
        public virtual bool ContainsKey(string key) => false;
        public void Add(string key, JSONNode node) => this[key] = node;

        // A value's text (null for null); an object's or array's JSON text.
        public virtual string Value => ToString();
        public float AsFloat => (float)AsDouble;
        double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        internal abstract void Write(Utf8JsonWriter w);

        public override string ToString()
        {
            var s = new MemoryStream();
            using (var w = new Utf8JsonWriter(s, options)) Write(w);
            return Encoding.UTF8.GetString(s.ToArray());
        }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var c = new JSONClass();
                    foreach (var p in e.EnumerateObject()) c[p.Name] = From(p.Value);
                    return c;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var x in e.EnumerateArray()) a.items.Add(From(x));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString(), JsonValueKind.String);
                case JsonValueKind.Null: return Null;
                default: return new JSONData(e.GetRawText(), e.ValueKind);
            }
        }

        public static bool operator ==(JSONNode a, object b) => a is null || ReferenceEquals(a, Null) ? b is null || ReferenceEquals(b, Null) : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object o) => this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static implicit operator JSONNode(string s) => s == null ? Null : new JSONData(s, JsonValueKind.String);
        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator int(JSONNode d) => d is null ? 0 : (int)d.AsDouble;
        public static implicit operator float(JSONNode d) => d is null ? 0 : d.AsFloat;
    }

    public class JSONData : JSONNode
    {
        readonly string text;
        readonly JsonValueKind kind;

        internal JSONData(string text, JsonValueKind kind) { this.text = text; this.kind = kind; }

        public override string Value => text;

        internal override void Write(Utf8JsonWriter w)
        {
            if (kind == JsonValueKind.String) w.WriteStringValue(text);
            else w.WriteRawValue(text ?? "null");
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get => members.TryGetValue(key, out var n) ? n : Null;
            set => members[key] = value ?? Null;
        }
        public override int Count => members.Count;
        public override bool ContainsKey(string key) => members.ContainsKey(key);

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (var m in members) { w.WritePropertyName(m.Key); m.Value.Write(w); }
            w.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : Null;
        public override int Count => items.Count;

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (var n in items) n.Write(w);
            w.WriteEndArray();
        }
    }
}
