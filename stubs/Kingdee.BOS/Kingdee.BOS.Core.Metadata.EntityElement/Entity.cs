// Stand-in for the host platform: an entity of a form (the header or an entry) with its fields.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class Entity : Element
    {
        public Entity()
        {
            Fields = new List<Field>();
            DynamicObjectType = new DynamicObjectType();
        }

        /// <summary>The entity's property name on its parent data object (its key).</summary>
        public string EntryName { get { return Key; } }
        /// <summary>The element kind the platform numbers entities by (e.g. 34 sub-header, 35 header, 38 entry).</summary>
        public virtual int ElementType { get { return 35; } }
        public string TableName { get; set; }
        /// <summary>The table's alias in the list's query: the header's is t0, an entry's its key.</summary>
        public string TableAlias { get { return this is HeadEntity ? "t0" : Key; } }
        /// <summary>The collection property holding an entry's rows on its parent's data.</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DynamicProperty { get; set; }
        /// <summary>How many empty rows a new form's entry starts with.</summary>
        public int DefaultRows { get; set; }
        public string EntryPkFieldName { get; set; } = "FEntryID";
        public List<Field> Fields { get; private set; }
        public DynamicObjectType DynamicObjectType { get; set; }
    }
}
