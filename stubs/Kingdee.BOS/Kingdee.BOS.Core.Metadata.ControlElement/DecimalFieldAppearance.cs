// Stand-in for the host platform: how a decimal field appears on a form's layout; its field holds the
// decimal places.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class DecimalFieldAppearance : FieldAppearance
    {
        public new DecimalField Field
        {
            get { return base.Field as DecimalField; }
            set { base.Field = value; }
        }
    }
}
