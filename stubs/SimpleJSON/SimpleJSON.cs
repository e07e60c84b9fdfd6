// Stand-in for SimpleJSON: JSON.Parse and JSONNode (indexers by key and by position, Count, conversion
// to string), over Newtonsoft.Json's JToken.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonConvert.DeserializeObject<JToken>(aJSON,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
        }
    }

    public class JSONNode
    {
        private readonly JToken m_token;

        public JSONNode(JToken token)
        {
            m_token = token;
        }

        // A missing key gives a node whose string is null.
        public JSONNode this[string aKey]
        {
            get { return new JSONNode((m_token as JObject)?[aKey]); }
        }

        // Arrays by index; objects by the position of their members.
        public JSONNode this[int aIndex]
        {
            get
            {
                if (m_token is JObject obj)
                    return new JSONNode(obj.Properties().ElementAt(aIndex).Value);
                return new JSONNode(((JArray)m_token)[aIndex]);
            }
        }

        public int Count
        {
            get { return m_token is JContainer container ? container.Count : 0; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node?.ToString();
        }

        // A string or number gives its text, an object or array its JSON, a missing node null.
        public override string ToString()
        {
            if (m_token == null || m_token.Type == JTokenType.Null)
                return null;
            return m_token is JValue value ? System.Convert.ToString(value.Value, System.Globalization.CultureInfo.InvariantCulture)
                                           : m_token.ToString(Formatting.None);
        }
    }
}
