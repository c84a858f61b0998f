// Stand-in for the host platform: adding to a dictionary only what it does not hold yet.
using System.Collections.Generic;

namespace Kingdee.BOS
{
    public static class DictionaryExtensions
    {
        public static void AddWithoutExists<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key)) dictionary.Add(key, value);
        }
    }
}
