// Stand-in for the host platform: small string helpers for filters.
using System;

namespace Kingdee.BOS.Util
{
    public static class StringUtils
    {
        /// <summary>Joins two filter clauses with the given operator, dropping an empty one.</summary>
        public static string JoinFilterString(string filter1, string filter2, string op = "AND")
        {
            if (string.IsNullOrWhiteSpace(filter1)) return filter2 ?? string.Empty;
            if (string.IsNullOrWhiteSpace(filter2)) return filter1;
            return string.Format("({0}) {1} ({2})", filter1, op, filter2);
        }

        public static bool IsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
