// Stand-in for the host platform: the field holding when a bill was last changed.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class ModifyDateField : Field
    {
    }
}
