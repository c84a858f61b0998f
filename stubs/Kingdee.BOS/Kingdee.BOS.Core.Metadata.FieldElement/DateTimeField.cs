// Stand-in for the host platform: a date-and-time field of a form.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class DateTimeField : DateField
    {
    }
}
