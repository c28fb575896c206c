// Stand-in for SimpleJSON (no registry serves it): the members that src/splash.cs calls,
// with the parsing handed to Newtonsoft.Json.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return new JSONNode(JToken.Parse(aJSON)); }
    }

    // A node of a parsed document; a missing node reads as "" and counts 0.
    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey] { get { return new JSONNode((token as JObject)?[aKey]); } }

        public JSONNode this[int aIndex]
        {
            get
            {
                JArray array = token as JArray;
                return new JSONNode(array != null && aIndex >= 0 && aIndex < array.Count ? array[aIndex] : null);
            }
        }

        public int Count { get { return (token as JContainer)?.Count ?? 0; } }

        public static implicit operator string(JSONNode d) { return d?.ToString(); }

        public override string ToString()
        {
            JValue value = token as JValue;
            if (value != null)
                return System.Convert.ToString(value.Value, CultureInfo.InvariantCulture) ?? "";
            return token?.ToString() ?? "";
        }
    }
}
