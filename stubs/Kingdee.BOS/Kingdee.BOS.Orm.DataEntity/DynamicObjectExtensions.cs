// Stand-in for the host platform: typed reads of an entity's values.
using System;

namespace Kingdee.BOS.Orm.DataEntity
{
    public static class DynamicObjectExtensions
    {
        /// <summary>The property's value as T; the default when the entity has no such property or
        /// its value is empty. A base data value gives its Id.</summary>
        public static T GetValue<T>(this DynamicObject obj, string propertyName, T defaultValue = default(T))
        {
            if (obj == null || !obj.DynamicObjectType.Properties.Contains(propertyName)) return defaultValue;
            object v = obj[propertyName];
            if (v == null || v == DBNull.Value || (v is string && ((string)v).Length == 0)) return defaultValue;
            if (v is T) return (T)v;
            var baseData = v as DynamicObject;
            if (baseData != null && baseData.DynamicObjectType.Properties.Contains("Id")) v = baseData["Id"];
            Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(v, t);
        }
    }
}
