// Stand-in for the host platform: small checks on values.
using System;
using System.Collections;

namespace Kingdee.BOS.Util
{
    public static class ObjectUtils
    {
        public static string GetString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        public static bool IsNullOrEmpty(object value)
        {
            if (value == null || value == DBNull.Value) return true;
            var s = value as string;
            if (s != null) return s.Length == 0;
            var c = value as ICollection;
            return c != null && c.Count == 0;
        }

        public static bool IsNullOrEmptyOrWhiteSpace(object value)
        {
            if (IsNullOrEmpty(value)) return true;
            var s = value as string;
            return s != null && s.Trim().Length == 0;
        }
    }
}
