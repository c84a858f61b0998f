/*
 * Reads one key from submitted JSON. A null token, a missing key and an explicit JSON null all
 * return defaultValue; any other value goes through ToObject<T>.
 */
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.Contracts
{
    public static class JTokenExtension
    {
        /// <summary>
        /// 取提交数据中 key 的值；没有该键或值为 null 时返回 defaultValue
        /// </summary>
        public static T getFromJToken2Key<T>(this JToken token, string key, T defaultValue)
        {
            JToken value = token == null ? null : token[key];
            if (value == null || value.Type == JTokenType.Null)
            {
                return defaultValue;
            }
            return value.ToObject<T>();
        }
    }
}
