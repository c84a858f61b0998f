// Stand-in for the host platform: conversions of key lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Orm
{
    public static class DataManagerUtils
    {
        /// <summary>The values as T, each converted.</summary>
        public static T[] ToArray<T>(IEnumerable<object> values)
        {
            return values.Select(v => (T)Convert.ChangeType(v, typeof(T))).ToArray();
        }
    }
}
