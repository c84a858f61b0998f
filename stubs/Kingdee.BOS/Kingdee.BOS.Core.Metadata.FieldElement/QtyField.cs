// Stand-in for the host platform: a quantity field of a bill.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class QtyField : DecimalField
    {
    }
}
