// Stand-in for the host platform: the field holding a row's group, a lookup of the group form (whose
// rows hold their parent group in FPARENTID).
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class GroupField : BaseDataField
    {
    }
}
