// Stand-in for the host platform: a JSON array.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kingdee.BOS.JSON
{
    [Serializable]
    public class JSONArray : List<object>
    {
        public JSONArray() { }

        /// <summary>The array of a JSON text (as Parse reads it).</summary>
        public JSONArray(string json)
        {
            AddRange(Parse(json));
        }

        public string ToJSONString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJSONString();
        }

        /// <summary>The array of a JSON text: its objects as JSONObject, its arrays as JSONArray.</summary>
        public static JSONArray Parse(string json)
        {
            var result = new JSONArray();
            var items = JsonConvert.DeserializeObject<List<object>>(json);
            if (items != null) foreach (var item in items) result.Add(Read(item));
            return result;
        }

        private static object Read(object item)
        {
            if (item is Newtonsoft.Json.Linq.JObject) return JSONObject.Parse(item.ToString());
            if (item is Newtonsoft.Json.Linq.JArray) return Parse(item.ToString());
            if (item is Newtonsoft.Json.Linq.JValue) return ((Newtonsoft.Json.Linq.JValue)item).Value;
            return item;
        }
    }
}
