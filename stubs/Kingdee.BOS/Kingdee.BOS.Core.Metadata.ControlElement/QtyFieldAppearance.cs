// Stand-in for the host platform: how a quantity field appears on a form's layout.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class QtyFieldAppearance : DecimalFieldAppearance
    {
    }
}
