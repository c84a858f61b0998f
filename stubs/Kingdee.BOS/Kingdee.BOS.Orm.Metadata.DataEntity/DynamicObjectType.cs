// Stand-in for the host platform: the type of a DynamicObject, a named list of properties.
using System;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class DynamicObjectType : IDataEntityType
    {
        public DynamicObjectType() : this(string.Empty) { }

        public DynamicObjectType(string name)
        {
            Name = name;
            Properties = new DynamicPropertyCollection();
        }

        public DynamicObjectType(string name, DynamicObjectType baseType, Type clrType, DataEntityTypeFlag flag, params object[] attributes)
            : this(name)
        {
            if (baseType != null)
            {
                foreach (DynamicProperty p in baseType.Properties)
                {
                    Properties.Add(p);
                }
                PrimaryKey = baseType.PrimaryKey;
            }
            Flag = flag;
        }

        public string Name { get; set; }
        public DataEntityTypeFlag Flag { get; set; }
        public DynamicPropertyCollection Properties { get; private set; }
        public DynamicProperty PrimaryKey { get; set; }

        /// <summary>A new, empty entity of this type.</summary>
        public object CreateInstance()
        {
            return new Kingdee.BOS.Orm.DataEntity.DynamicObject(this);
        }

        public SimplePropertyMetadata RegisterSimpleProperty(string name, Type propertyType, object defaultValue = null, bool isReadonly = false, params object[] attributes)
        {
            var p = new SimplePropertyMetadata(name, propertyType, defaultValue);
            Register(p);
            if (attributes != null)
            {
                foreach (object a in attributes)
                {
                    var sp = a as Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute;
                    if (sp != null && sp.IsPrimaryKey && PrimaryKey == null) PrimaryKey = p;
                }
            }
            return p;
        }

        public ComplexPropertyMetadata RegisterComplexProperty(string name, DynamicObjectType complexType, bool isReadonly = false, params object[] attributes)
        {
            var p = new ComplexPropertyMetadata(name, complexType);
            Register(p);
            return p;
        }

        public CollectionPropertyMetadata RegisterCollectionProperty(string name, DynamicObjectType itemType, params object[] attributes)
        {
            var p = new CollectionPropertyMetadata(name, itemType);
            Register(p);
            return p;
        }

        private DynamicProperty Register(DynamicProperty p)
        {
            p.Ordinal = Properties.Count;
            Properties.Add(p);
            return p;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [Flags]
    public enum DataEntityTypeFlag
    {
        None = 0,
        Class = 1
    }
}
