// Stand-in for the host platform: a field filled from the referred form's flex group.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class RelatedFlexGroupField : BaseDataField
    {
    }
}
