// Stand-in for the host platform: a JSON object: named values.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kingdee.BOS.JSON
{
    [Serializable]
    public class JSONObject : Dictionary<string, object>
    {
        public void Put(string key, object value)
        {
            this[key] = value;
        }

        /// <summary>The value of the key converted to T, or the default when there is none.</summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            object v = Get(key);
            if (v == null) return defaultValue;
            if (v is T) return (T)v;
            if (!typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)))
            {
                // Objects and lists (e.g. a JSONArray) are read from their JSON form.
                return Newtonsoft.Json.Linq.JToken.FromObject(v).ToObject<T>();
            }
            return (T)Convert.ChangeType(v is Newtonsoft.Json.Linq.JToken ? v.ToString() : v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public object Get(string key)
        {
            object v;
            return TryGetValue(key, out v) ? v : null;
        }

        public string GetString(string key)
        {
            return Convert.ToString(Get(key));
        }

        public int GetInt(string key)
        {
            return Convert.ToInt32(Get(key));
        }

        public long GetLong(string key)
        {
            return Convert.ToInt64(Get(key));
        }

        /// <summary>The nested object under the key (a JSON object value read as JSONObject).</summary>
        public JSONObject GetJSONObject(string key)
        {
            object v = Get(key);
            if (v == null || v is JSONObject) return (JSONObject)v;
            return Parse(v is string ? (string)v : JsonConvert.SerializeObject(v));
        }

        public bool GetBool(string key)
        {
            return Convert.ToBoolean(Get(key));
        }

        /// <summary>A copy sharing no nested value with this object.</summary>
        public JSONObject DeepClone()
        {
            return Parse(ToJSONString());
        }

        /// <summary>The object of a JSON text; its values are plain values, or nested JSON as Newtonsoft reads it.</summary>
        public static JSONObject Parse(string json)
        {
            var result = new JSONObject();
            var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            if (values != null) foreach (var kv in values) result[kv.Key] = kv.Value;
            return result;
        }

        /// <summary>The object as a T, its properties read from the JSON by name.</summary>
        public T ConvertToObject<T>()
        {
            return JsonConvert.DeserializeObject<T>(ToJSONString());
        }

        public string ToJSONString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJSONString();
        }
    }
}
