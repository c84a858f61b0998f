// Stand-in for the host platform: a lot number field, which refers to the lot master base data.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class LotField : BaseDataField
    {
        /// <summary>Key of the organisation field the lot belongs to.</summary>
        public string OrgFieldKey { get; set; }
        /// <summary>The lot number as typed (property PropertyName + "_Text").</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TextDynamicProperty { get { return Entity == null ? null : Entity.DynamicObjectType.Properties[PropertyName + "_Text"]; } }
    }
}
