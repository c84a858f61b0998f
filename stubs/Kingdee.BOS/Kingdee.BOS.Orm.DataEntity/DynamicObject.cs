// Stand-in for the host platform: the entity of the platform, a property bag typed by its
// DynamicObjectType. Values are kept by property name (case not regarded).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DynamicObject : IDataRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DynamicObject() : this(new DynamicObjectType()) { }

        public DynamicObject(DynamicObjectType dt)
        {
            DynamicObjectType = dt ?? new DynamicObjectType();
        }

        public DynamicObjectType DynamicObjectType { get; private set; }

        /// <summary>The entity's type (its DynamicObjectType).</summary>
        public DynamicObjectType GetDataEntityType()
        {
            return DynamicObjectType;
        }

        /// <summary>The value of the named property; a collection property starts as an empty collection.</summary>
        public object this[string propertyName]
        {
            get
            {
                object v;
                if (values.TryGetValue(propertyName, out v)) return v;
                DynamicProperty p = DynamicObjectType.Properties[propertyName];
                if (p == null)
                {
                    throw new ArgumentException(string.Format("{0} has no property {1}", DynamicObjectType.Name, propertyName), "propertyName");
                }
                return Initial(p);
            }
            set
            {
                if (!DynamicObjectType.Properties.Contains(propertyName))
                {
                    DynamicObjectType.RegisterSimpleProperty(propertyName, value == null ? typeof(object) : value.GetType());
                }
                values[propertyName] = value;
                DataEntityState.SetDirty(true);
            }
        }

        /// <summary>Whether the entity has the property (a list row: whether the column is shown).</summary>
        public bool ColumnContains(string propertyName)
        {
            return DynamicObjectType.Properties.Contains(propertyName);
        }

        /// <summary>Whether a value was set since the entity was read (a new entity is dirty).</summary>
        public DataEntityState DataEntityState { get; } = new DataEntityState();

        public object this[int index]
        {
            get { return this[DynamicObjectType.Properties[index].Name]; }
            set { this[DynamicObjectType.Properties[index].Name] = value; }
        }

        public object this[DynamicProperty property]
        {
            get { return this[property.Name]; }
            set { this[property.Name] = value; }
        }

        private object Initial(DynamicProperty p)
        {
            var cp = p as DynamicCollectionProperty;
            if (cp != null)
            {
                var col = new DynamicObjectCollection(cp.DynamicCollectionItemPropertyType, this);
                values[p.Name] = col;
                return col;
            }
            object v = p.DefaultValue;
            if (v == null && p.PropertyType.IsValueType && Nullable.GetUnderlyingType(p.PropertyType) == null)
            {
                v = Activator.CreateInstance(p.PropertyType);
            }
            return v;
        }

        /// <summary>The primary key value, or null when the type has none.</summary>
        public object PkValue
        {
            get { return DynamicObjectType.PrimaryKey == null ? null : this[DynamicObjectType.PrimaryKey]; }
        }

        public object Parent { get; set; }
    }
}
