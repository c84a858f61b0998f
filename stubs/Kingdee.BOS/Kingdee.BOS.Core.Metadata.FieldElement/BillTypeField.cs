// Stand-in for the host platform: the bill type field of a bill; BillTypeInfo holds the bill types
// it offers.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class BillTypeField : BaseDataField
    {
        public List<DynamicObject> BillTypeInfo { get; private set; } = new List<DynamicObject>();
    }
}
