// Stand-in for the host platform: the shorter forms of DynamicObjectType.RegisterSimpleProperty
// RegisterComplexProperty and RegisterCollectionProperty that generated entity views call
// (without the default value or the read-only flag, or with row converters).
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    public static class DynamicObjectTypeRegisterExtensions
    {
        public static SimplePropertyMetadata RegisterSimpleProperty(this DynamicObjectType dt, string name, Type propertyType, bool isReadonly, params object[] attributes)
        {
            return dt.RegisterSimpleProperty(name, propertyType, null, isReadonly, attributes);
        }

        public static SimplePropertyMetadata RegisterSimpleProperty(this DynamicObjectType dt, string name, Type propertyType, object defaultValue, params object[] attributes)
        {
            return dt.RegisterSimpleProperty(name, propertyType, defaultValue, false, attributes);
        }

        public static ComplexPropertyMetadata RegisterComplexProperty(this DynamicObjectType dt, string name, DynamicObjectType complexType, params object[] attributes)
        {
            return dt.RegisterComplexProperty(name, complexType, false, attributes);
        }

        /// <summary>An entry of itemType rows; the two functions turn a row view into its entity and back.</summary>
        public static CollectionPropertyMetadata RegisterCollectionProperty(this DynamicObjectType dt, string name, Func<DynamicObjectView, DynamicObject> toDataEntity, Func<DynamicObject, DynamicObjectView> toView, DynamicObjectType itemType)
        {
            return dt.RegisterCollectionProperty(name, itemType);
        }
    }
}
