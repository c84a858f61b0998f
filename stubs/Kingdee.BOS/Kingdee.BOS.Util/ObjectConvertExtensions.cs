// Stand-in for the host platform: value conversions the platform offers on any object.
using System;

namespace Kingdee.BOS.Util
{
    public static class ObjectConvertExtensions
    {
        /// <summary>The value as a decimal; null and DBNull give 0.</summary>
        public static decimal ToDecimal(this object value)
        {
            return value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value);
        }
    }
}
