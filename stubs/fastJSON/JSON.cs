// Stand-in for fastJSON (JSON.Instance: Parse, ToObject<T>, ToJSON), handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public class JSON
    {
        public static readonly JSON Instance = new JSON();
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            DateFormatString = "yyyy-MM-dd HH:mm:ss"
        };

        /// <summary> Objects become Dictionary&lt;string,object&gt;, arrays List&lt;object&gt;, integers long, other numbers double. </summary>
        public object Parse(string json)
        {
            using (JsonTextReader r = new JsonTextReader(new StringReader(json)))
            {
                r.DateParseHandling = DateParseHandling.None;
                r.FloatParseHandling = FloatParseHandling.Double;
                return ToPlain(JToken.ReadFrom(r));
            }
        }

        private static object ToPlain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)t).Properties()) d[p.Name] = ToPlain(p.Value);
                    return d;
                case JTokenType.Array:
                    List<object> l = new List<object>();
                    foreach (JToken i in (JArray)t) l.Add(ToPlain(i));
                    return l;
                case JTokenType.Integer:
                    object v = ((JValue)t).Value;
                    return v is long ? v : (object)(double)t;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)t).Value;
            }
        }

        public T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
