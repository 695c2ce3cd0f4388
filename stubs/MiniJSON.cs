// Stand-in for MiniJSON (Json.Deserialize): the parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects give Dictionary<string, object>, arrays List<object>, numbers long or double.
        public static object Deserialize(string json)
        {
            // A null string throws here, and malformed text throws JsonException, where MiniJSON
            // gives null for null input.
            using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var v in e.EnumerateArray()) l.Add(Read(v));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
