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

        public object Get(string key)
        {
            object v;
            return TryGetValue(key, out v) ? v : null;
        }

        public string GetString(string key)
        {
            object v = Get(key);
            return v == null ? null : v.ToString();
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
