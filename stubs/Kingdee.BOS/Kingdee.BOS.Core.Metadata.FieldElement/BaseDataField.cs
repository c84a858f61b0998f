// Stand-in for the host platform: a field that refers to a base data object.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class BaseDataField : Field, ILookUpField
    {
        public string LookUpObjectId { get; set; }
        public LookUpObject LookUpObject { get; set; } = new LookUpObject();
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType RefFormDynamicObjectType { get; set; }
    }
}
