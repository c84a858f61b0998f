// Stand-in for the host platform: a base data field holding several base data objects: its value
// is a collection of rows, each holding one object under the field's property name (and its id
// under NAME_Id).
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class MulBaseDataField : BaseDataField
    {
    }
}
