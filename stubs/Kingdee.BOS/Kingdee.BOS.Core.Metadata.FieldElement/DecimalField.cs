// Stand-in for the host platform: a decimal field of a bill.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class DecimalField : Field
    {
    }
}
