// Stand-in for the host platform: a date field of a bill.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class DateField : Field
    {
    }
}
