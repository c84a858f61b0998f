// Stand-in for the host platform: a form's business metadata: its entities (the header first) and
// their fields.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class BusinessInfo
    {
        private readonly Form form = new Form();

        public BusinessInfo()
        {
            Entrys = new List<Entity>();
        }

        public List<Entity> Entrys { get; private set; }

        /// <summary>Every entity and field of the form.</summary>
        public IEnumerable<Element> Elements
        {
            get { return Entrys.Cast<Element>().Concat(Entrys.SelectMany(x => x.Fields)); }
        }
        /// <summary>The field holding the bill's main business organization.</summary>
        public OrgField MainOrgField { get; set; }
        /// <summary>The kind of data source the form shows (a report reads "BILLLIST" for bill lists); the stand-in's form descriptions name none.</summary>
        public string DTONS { get; set; }

        /// <summary>The bill number field: the header field whose property is BillNo (as bills name it).</summary>
        public Field GetBillNoField()
        {
            return Entrys.Count == 0 ? null : Entrys[0].Fields.FirstOrDefault(f => string.Equals(f.PropertyName, "BillNo", StringComparison.OrdinalIgnoreCase));
        }

        public Form GetForm()
        {
            return form;
        }

        public Entity GetEntity(string key)
        {
            return Entrys.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>How many entities the form has (the header among them).</summary>
        public int GetEntryCount()
        {
            return Entrys.Count;
        }

        public Entity GetEntity(int index)
        {
            return Entrys[index];
        }

        public EntryEntity GetEntryEntity(string key)
        {
            return GetEntity(key) as EntryEntity;
        }

        public bool ContainsKey(string key)
        {
            return GetField(key) != null || GetEntity(key) != null;
        }

        /// <summary>The header's table.</summary>
        public TableInfo RootTable
        {
            get { return new TableInfo { Entity = Entrys.Count == 0 ? null : Entrys[0] }; }
        }

    /// <summary>The entity or field of the key; null when there is none.</summary>
    public Element GetElement(string key)
    {
        return (Element)GetEntity(key) ?? GetField(key);
    }

    /// <summary>Every field of every entity.</summary>
    public List<Field> GetFieldList()
    {
        return Entrys.SelectMany(x => x.Fields).ToList();
    }

    public Field GetField(string key)
        {
            return Entrys.SelectMany(x => x.Fields).FirstOrDefault(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a field to the entity it names.</summary>
        public void Add(Field field)
        {
            GetEntity(field.EntityKey).Fields.Add(field);
        }

        /// <summary>Takes a field off its entity.</summary>
        public void Remove(Field field)
        {
            foreach (Entity entity in Entrys) entity.Fields.Remove(field);
        }

        /// <summary>The header's type; when refreshed, first gives each entity's type the fields it lacks.</summary>
        public DynamicObjectType GetDynamicObjectType(bool refresh)
        {
            if (refresh)
            {
                foreach (Entity entity in Entrys)
                    foreach (Field field in entity.Fields)
                        if (!entity.DynamicObjectType.Properties.ContainsKey(field.PropertyName))
                            entity.DynamicObjectType.RegisterSimpleProperty(field.PropertyName, typeof(object));
            }
            return GetDynamicObjectType();
        }

        public DynamicObjectType GetDynamicObjectType()
        {
            return Entrys.Count == 0 ? new DynamicObjectType(form.Id) : Entrys[0].DynamicObjectType;
        }

        /// <summary>The metadata for loading the listed fields: the form's own (a load reads every column of its rows).</summary>
        public BusinessInfo GetSubBusinessInfo(List<string> fieldKeys)
        {
            return this;
        }

        public Kingdee.BOS.Core.Metadata.QueryElement.QueryInfo GetQueryInfo()
        {
            return new Kingdee.BOS.Core.Metadata.QueryElement.QueryInfo(this);
        }

        /// <summary>A new type for the header's data: its own values, without the entries' rows.</summary>
        public static DynamicObjectType BuilderHeaderDataType(Form form, HeadEntity head)
        {
            return BuildDataType(form.Id, head);
        }

        /// <summary>A new type for an entry's rows: the entry's own values.</summary>
        public static DynamicObjectType BuilderEntryDataType(Entity entity)
        {
            return BuildDataType(entity.Key, entity);
        }

        private static DynamicObjectType BuildDataType(string name, Entity entity)
        {
            var type = new DynamicObjectType(name);
            foreach (DynamicProperty p in entity.DynamicObjectType.Properties)
            {
                if (p is DynamicCollectionProperty) continue;
                var copy = type.RegisterSimpleProperty(p.Name, p.PropertyType, p.DefaultValue);
                if (p == entity.DynamicObjectType.PrimaryKey) type.PrimaryKey = copy;
            }
            return type;
        }
    }
}
