// Stand-in for the host platform: list checks.
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Util
{
    public static class ListUtils
    {
        public static bool IsEmpty<T>(IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
    }
}
