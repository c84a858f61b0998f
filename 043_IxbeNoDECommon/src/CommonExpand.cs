/*
 * Adds extension methods on DynamicObject for reading a field as a typed value with a fallback and
 * for writing a field. GetDynamicObjectItemValue and GetDynamicValue have the same body. A null
 * object or a null field value yields defValue. Value types and string go through
 * Convert.ChangeType, and any other type is cast directly, so a mismatched reference type throws
 * InvalidCastException.
 */
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// 公共的扩展
    /// </summary>
    public static class CommonExpand
    {
        /// <summary>
        /// 动态对象属性值获取方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dynamicObject"></param>
        /// <param name="propertyName"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static T GetDynamicObjectItemValue<T>(this DynamicObject dynamicObject, string propertyName, T defValue = default(T))
        {
            if (dynamicObject == null)
            {
                return defValue;
            }
            // Reading a property name the object does not have is left to the DynamicObject
            // indexer.
            var tmpObject = dynamicObject[propertyName];
            if (tmpObject == null)
            {
                return defValue;
            }
            Type type = typeof(T);
            if (type.IsSubclassOf(typeof(ValueType)) || type.Equals(typeof(string)))
            {
                // Converts rather than casts, so a stored decimal 3.0 read as int gives 3, and a
                // stored "12" read as long gives 12.
                return (T)Convert.ChangeType(tmpObject, type);
            }
            return (T)tmpObject;
        }
        /// <summary>
        /// 动态对象属性值设置方法
        /// </summary>
        /// <param name="dynamicObject"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public static void SetDynamicObjectItemValue(this DynamicObject dynamicObject, string propertyName, Object value)
        {
            // Writes the value with no checks, so a null dynamicObject throws.
            dynamicObject[propertyName] = value;
        }
        /// <summary>
        /// 动态对象属性值获取方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dynamicObject"></param>
        /// <param name="propertyName"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static T GetDynamicValue<T>(this DynamicObject dynamicObject, string propertyName, T defValue = default(T))
        {
            if (dynamicObject == null)
            {
                return defValue;
            }
            var tmpObject = dynamicObject[propertyName];
            if (tmpObject == null)
            {
                return defValue;
            }
            Type type = typeof(T);
            if (type.IsSubclassOf(typeof(ValueType)) || type.Equals(typeof(string)))
            {
                // Same conversion as the first getter: for example, a stored int 7 read as string
                // gives "7".
                return (T)Convert.ChangeType(tmpObject, type);
            }
            return (T)tmpObject;
        }
    }
}
