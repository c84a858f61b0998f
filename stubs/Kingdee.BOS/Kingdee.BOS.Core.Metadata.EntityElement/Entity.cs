// Stand-in for the host platform: an entity of a form (the header or an entry) with its fields.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FieldElement;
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

        /// <summary>The entity's name in the data: its key.</summary>
        public string EntryName { get { return Key; } }
        public string TableName { get; set; }
        public string EntryPkFieldName { get; set; } = "FEntryID";
        public List<Field> Fields { get; private set; }
        public DynamicObjectType DynamicObjectType { get; set; }
    }
}
