// Stand-in for the host platform: a lot number field, which refers to the lot master base data.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class LotField : BaseDataField
    {
    }
}
