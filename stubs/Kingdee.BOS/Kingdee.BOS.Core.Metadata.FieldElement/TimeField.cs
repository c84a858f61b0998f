// Stand-in for the host platform: a time-of-day field of a form.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class TimeField : Field
    {
    }
}
