// Stand-in for the host platform: how a flex group field (a tree of the flex form's values) appears on a form's layout.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class RelatedFlexGroupFieldAppearance : BaseDataFieldAppearance
    {
        public new RelatedFlexGroupField Field
        {
            get { return base.Field as RelatedFlexGroupField; }
            set { base.Field = value; }
        }
    }
}
