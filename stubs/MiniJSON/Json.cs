// Stand-in for the MiniJSON plug-in: JSON text to and from Dictionary<string, object>,
// List<object>, string, long, double, bool and null; it hands on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using var doc = JsonDocument.Parse(json);
                return ToObject(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var x in e.EnumerateArray()) l.Add(ToObject(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) { return ToNode(obj)?.ToJsonString() ?? "null"; }

        static JsonNode ToNode(object o)
        {
            switch (o)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case char c: return JsonValue.Create(c.ToString());
                case float f: return JsonValue.Create((double)f);
                case double db: return JsonValue.Create(db);
                case decimal m: return JsonValue.Create(m);
                // Writes an enum as its number; MiniJSON itself writes any value it does not
                // recognise as a number, enums included, as the string from ToString(), which for
                // an enum is its name.
                case System.Enum en: return JsonValue.Create(System.Convert.ToInt64(en));
                case IDictionary dict:
                    var jo = new JsonObject();
                    foreach (DictionaryEntry kv in dict) jo[kv.Key.ToString()] = ToNode(kv.Value);
                    return jo;
                case IEnumerable list:
                    var ja = new JsonArray();
                    foreach (var x in list) ja.Add(ToNode(x));
                    return ja;
                default:
                    if (o.GetType().IsPrimitive) return JsonValue.Create(System.Convert.ToDecimal(o));
                    return JsonValue.Create(o.ToString());
            }
        }
    }
}
