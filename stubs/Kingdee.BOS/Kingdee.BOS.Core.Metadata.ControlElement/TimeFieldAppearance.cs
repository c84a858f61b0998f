// Stand-in for the host platform: how a time field appears on a form's layout.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class TimeFieldAppearance : FieldAppearance
    {
    }
}
