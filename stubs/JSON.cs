// Replacement of the JSON plug-in the scripts use (namespace JSON): own code, only the members the
// scripts call. Parsing is handed to System.Text.Json; Parse returns null for empty or broken text.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace JSON
{
    public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; private set; }
        public double Number { get; private set; }
        public JSONObject Obj { get; private set; }
        public JSONArray Array { get; private set; }
        public bool Boolean { get; private set; }

        public static implicit operator JSONValue(string str) { return new JSONValue { Type = JSONValueType.String, Str = str }; }
        public static implicit operator JSONValue(int n) { return new JSONValue { Type = JSONValueType.Number, Number = n }; }
        public static implicit operator JSONValue(double d) { return new JSONValue { Type = JSONValueType.Number, Number = d }; }
        public static implicit operator JSONValue(bool b) { return new JSONValue { Type = JSONValueType.Boolean, Boolean = b }; }
        public static implicit operator JSONValue(JSONObject obj) { return new JSONValue { Type = JSONValueType.Object, Obj = obj }; }
        public static implicit operator JSONValue(JSONArray arr) { return new JSONValue { Type = JSONValueType.Array, Array = arr }; }

        internal static JSONValue From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Object: return JSONObject.From(e);
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                default: return new JSONValue { Type = JSONValueType.Null };
            }
        }

        internal void Write(Utf8JsonWriter w)
        {
            switch (Type)
            {
                case JSONValueType.String: w.WriteStringValue(Str); break;
                case JSONValueType.Number: w.WriteNumberValue(Number); break;
                case JSONValueType.Boolean: w.WriteBooleanValue(Boolean); break;
                case JSONValueType.Object: Obj.Write(w); break;
                case JSONValueType.Array: Array.Write(w); break;
                default: w.WriteNullValue(); break;
            }
        }

        // A string value keeps its quotes, as the plug-in prints it.
        public override string ToString() { return Serialize(Write); }

        internal static string Serialize(System.Action<Utf8JsonWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    write(w);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        readonly List<KeyValuePair<string, JSONValue>> m_listValue = new List<KeyValuePair<string, JSONValue>>();

        public static JSONObject Parse(string strJson)
        {
            if (string.IsNullOrEmpty(strJson)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(strJson))
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? From(doc.RootElement) : null;
            }
            catch (JsonException) { return null; }
        }

        internal static JSONObject From(JsonElement e)
        {
            JSONObject obj = new JSONObject();
            foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, JSONValue.From(p.Value));
            return obj;
        }

        int IndexOf(string strKey) { return m_listValue.FindIndex(p => p.Key == strKey); }
        JSONValue Get(string strKey) { int n = IndexOf(strKey); return n < 0 ? null : m_listValue[n].Value; }

        public bool ContainsKey(string strKey) { return IndexOf(strKey) >= 0; }
        public JSONValue this[string strKey] { get { return Get(strKey); } }
        public JSONObject GetObject(string strKey) { JSONValue v = Get(strKey); return v == null ? null : v.Obj; }
        public JSONArray GetArray(string strKey) { JSONValue v = Get(strKey); return v == null ? null : v.Array; }
        public string GetString(string strKey) { JSONValue v = Get(strKey); return v == null ? string.Empty : v.Str; }
        public double GetNumber(string strKey) { JSONValue v = Get(strKey); return v == null ? double.NaN : v.Number; }
        public bool GetBoolean(string strKey) { JSONValue v = Get(strKey); return v != null && v.Boolean; }

        public void Add(string strKey, JSONValue value)
        {
            Remove(strKey);
            m_listValue.Add(new KeyValuePair<string, JSONValue>(strKey, value));
        }
        public void Remove(string strKey) { int n = IndexOf(strKey); if (n >= 0) m_listValue.RemoveAt(n); }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (KeyValuePair<string, JSONValue> p in m_listValue) { w.WritePropertyName(p.Key); p.Value.Write(w); }
            w.WriteEndObject();
        }

        public override string ToString() { return JSONValue.Serialize(Write); }
        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return m_listValue.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        readonly List<JSONValue> m_listValue = new List<JSONValue>();

        public int Length { get { return m_listValue.Count; } }
        public JSONValue this[int n] { get { return n >= 0 && n < m_listValue.Count ? m_listValue[n] : null; } }
        public void Add(JSONValue value) { m_listValue.Add(value); }
        public void Remove(int n) { if (n >= 0 && n < m_listValue.Count) m_listValue.RemoveAt(n); }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (JSONValue v in m_listValue) v.Write(w);
            w.WriteEndArray();
        }

        public override string ToString() { return JSONValue.Serialize(Write); }
        public IEnumerator<JSONValue> GetEnumerator() { return m_listValue.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
