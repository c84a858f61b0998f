// Stand-in for the host platform: extension checks on collections.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Util
{
    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        /// <summary>The MD5 of the bytes as hex.</summary>
        public static string ToMD5String(this byte[] bytes)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
            }
        }
    }
}
