// Stand-in for the SimpleJSON reader (namespace SimpleJSON): JSON.Parse and JSONNode, handing on to System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Invalid text (or none) gives an empty node, as a missing key does.
        public static JSONNode Parse(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text ?? ""))
                    return new JSONNode(doc.RootElement.Clone());
            }
            catch (JsonException)
            {
                return new JSONNode(default(JsonElement));
            }
        }
    }

    public class JSONNode
    {
        readonly JsonElement m_Element;

        internal JSONNode(JsonElement element) { m_Element = element; }

        JsonValueKind Kind { get { return m_Element.ValueKind; } }

        public JSONNode this[int index]
        {
            get
            {
                if (Kind == JsonValueKind.Array && index >= 0 && index < m_Element.GetArrayLength()) return new JSONNode(m_Element[index]);
                return new JSONNode(default(JsonElement));
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                // A missing key gives an empty node, never null, and JSONNode has no == overload
                // here, so node["x"] == null is false. SimpleJSON's placeholder for a missing key
                // compares equal to null.
                if (Kind == JsonValueKind.Object && m_Element.TryGetProperty(key, out child)) return new JSONNode(child);
                return new JSONNode(default(JsonElement));
            }
        }

        public int Count
        {
            get
            {
                if (Kind == JsonValueKind.Array) return m_Element.GetArrayLength();
                if (Kind == JsonValueKind.Object) { int n = 0; foreach (JsonProperty p in m_Element.EnumerateObject()) n++; return n; }
                return 0;
            }
        }

        // The text of a string, number or boolean; "" for null, missing, objects and arrays.
        public string Value
        {
            get
            {
                switch (Kind)
                {
                    case JsonValueKind.String: return m_Element.GetString();
                    case JsonValueKind.Number: return m_Element.GetRawText();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    default: return "";
                }
            }
        }

        // A number, or a string holding one; 0 otherwise.
        public int AsInt
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
        }
    }
}
