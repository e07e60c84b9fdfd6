// Stand-in for JsonFx (JsonFx.Json): JsonWriter.Serialize and JsonReader.Deserialize<T>, handing on to
// Newtonsoft.Json. Objects read into Dictionary<string, object> hold plain values (string, long, double,
// bool, null), nested objects as Dictionary<string, object> and arrays as object[].
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(value,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            return Plain(token) is T plain ? plain : token.ToObject<T>();
        }

        private static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject obj: return obj.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JArray array: return array.Select(Plain).ToArray();
                case JValue value: return value.Value;
                default: return null;
            }
        }
    }
}
