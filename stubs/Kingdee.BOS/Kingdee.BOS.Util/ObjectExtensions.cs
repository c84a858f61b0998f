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

        /// <summary>The named property's value of a DynamicObject as T; the default when it is no
        /// entity, lacks the property or the value is empty.</summary>
        public static T GetDynamicObjectItemValue<T>(this object value, string propertyName, T defaultValue = default(T))
        {
            var dataEntity = value as Kingdee.BOS.Orm.DataEntity.DynamicObject;
            if (dataEntity == null || !dataEntity.DynamicObjectType.Properties.Contains(propertyName)) return defaultValue;
            object v = dataEntity[propertyName];
            if (v == null || v == DBNull.Value) return defaultValue;
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this object value)
        {
            return ObjectUtils.IsNullOrEmptyOrWhiteSpace(value);
        }
    }
}
