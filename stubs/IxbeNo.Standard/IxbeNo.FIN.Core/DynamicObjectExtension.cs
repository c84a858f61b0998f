// Stand-in for the platform maker's standard modules: the finance module's entity helpers.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.Core
{
    public static class DynamicObjectExtension
    {
        /// <summary>The named property's value as T (default when it is empty).</summary>
        public static T GetValue<T>(this DynamicObject dataEntity, string propertyName)
        {
            object v = dataEntity[propertyName];
            if (v == null || v == DBNull.Value) return default(T);
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
