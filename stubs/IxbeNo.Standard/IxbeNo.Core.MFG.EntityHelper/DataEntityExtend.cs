// Stand-in for the maker's manufacturing module: typed reads of an entity's values. A missing entity
// or an empty value gives the default asked for; other values are converted to the type asked (of one
// entity, or of each row of a collection).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.Core.MFG.EntityHelper
{
    public static class DataEntityExtend
    {
        public static T GetDynamicValue<T>(this DynamicObject dataEntity, string propertyName, T defValue = default(T))
        {
            object value = dataEntity == null ? null : dataEntity[propertyName];
            if (value == null || value is DBNull) return defValue;
            if (value is T) return (T)value;
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public static T GetDynamicObjectItemValue<T>(this DynamicObject dataEntity, string propertyName, T defValue = default(T))
        {
            return GetDynamicValue(dataEntity, propertyName, defValue);
        }

        public static void SetDynamicObjectItemValue(this DynamicObject dataEntity, string propertyName, object value)
        {
            dataEntity[propertyName] = value;
        }

        /// <summary>The value of that property of each row, as the type asked for.</summary>
        public static List<T> GetDynamicObjectColumnValues<T>(this DynamicObjectCollection rows, string propertyName)
        {
            return rows.Select(r => GetDynamicValue(r, propertyName, default(T))).ToList();
        }
    }
}
