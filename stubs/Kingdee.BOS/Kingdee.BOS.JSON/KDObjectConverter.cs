// Stand-in for the host platform: the platform's JSON converter.
using System;
using Newtonsoft.Json;

namespace Kingdee.BOS.JSON
{
    public static class KDObjectConverter
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
