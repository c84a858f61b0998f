// Stand-in for the host platform: an entry (row list) entity of a form.
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class EntryEntity : Entity
    {
        /// <summary>The field numbering the rows (none: ordered by the row key).</summary>
        public string SeqFieldKey { get; set; }

        /// <summary>The property of the rows' numbers (a row property "Seq" when no field numbers them).</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SeqDynamicProperty
        {
            get { return DynamicObjectType.Properties[Fields.Find(f => f.Key == SeqFieldKey)?.PropertyName ?? "Seq"]; }
        }
        public override int ElementType { get { return 38; } }

        /// <summary>The sub-entries whose rows hang under this entry's rows.</summary>
        public System.Collections.Generic.List<SubEntryEntity> ChildEntitys { get; private set; } = new System.Collections.Generic.List<SubEntryEntity>();
    }
}
