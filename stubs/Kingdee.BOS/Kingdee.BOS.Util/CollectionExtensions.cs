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
    }
}
