// Stand-in for the host platform: extension checks on values.
using System;
using System.Collections;

namespace Kingdee.BOS.Util
{
    public static class ObjectExtensions
    {
        public static bool IsNullOrEmpty(this object value)
        {
            return ObjectUtils.IsNullOrEmpty(value);
        }
    }
}
