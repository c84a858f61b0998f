// Stand-in for the host platform: one property of a DynamicObjectType; reads and writes the
// value it names on a DynamicObject.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class DynamicProperty : DynamicMetadata, IComplexProperty
    {
        public DynamicProperty(string name, Type propertyType, object defaultValue)
        {
            Name = name;
            PropertyType = propertyType ?? typeof(object);
            DefaultValue = defaultValue;
        }

        public Type PropertyType { get; private set; }
        public object DefaultValue { get; private set; }
        public int Ordinal { get; set; }
        public DynamicObjectType ComplexPropertyType { get; set; }

        public object GetValue(DynamicObject dataEntity)
        {
            return dataEntity[Name];
        }

        public T GetValue<T>(DynamicObject dataEntity)
        {
            return (T)dataEntity[Name];
        }

        public void SetValue(DynamicObject dataEntity, object value)
        {
            dataEntity[Name] = value;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A property holding a DynamicObjectCollection of rows of its item type.</summary>
    [Serializable]
    public class DynamicCollectionProperty : DynamicProperty
    {
        public DynamicCollectionProperty(string name, DynamicObjectType itemType)
            : base(name, typeof(DynamicObjectCollection), null)
        {
            DynamicCollectionItemPropertyType = itemType;
        }

        public DynamicObjectType DynamicCollectionItemPropertyType { get; private set; }
    }
}
