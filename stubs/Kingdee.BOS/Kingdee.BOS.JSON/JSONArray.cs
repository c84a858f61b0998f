// Stand-in for the host platform: a JSON array.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kingdee.BOS.JSON
{
    [Serializable]
    public class JSONArray : List<object>
    {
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
