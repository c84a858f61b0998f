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

        /// <summary>The split table of an id list parameter, with its cardinality hint, as the
        /// platform writes it (SQL Server/Oracle table function fn_StrSplit).</summary>
        public static string GetSqlWithCardinality(int cardinality, string paramName)
        {
            return string.Format("(select /*+ cardinality(b {0})*/ FID from table(fn_StrSplit({1},',',1)) b)", cardinality, paramName);
        }

        /// <summary>The same; the third argument says whether the list holds numbers (1) or text (2).</summary>
        public static string GetSqlWithCardinality(int cardinality, string paramName, int valueType)
        {
            return GetSqlWithCardinality(cardinality, paramName);
        }

        public static string ReplaceFirst(string value, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(oldValue)) return value;
            int i = value.IndexOf(oldValue, System.StringComparison.Ordinal);
            return i < 0 ? value : value.Substring(0, i) + newValue + value.Substring(i + oldValue.Length);
        }

        /// <summary>string.Format with the string as the format.</summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
