// Stand-in for the maker's manufacturing module: typed reads of an entity's values. A missing entity
// or an empty value gives the default asked for; other values are converted to the type asked.
using System;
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
    }
}
