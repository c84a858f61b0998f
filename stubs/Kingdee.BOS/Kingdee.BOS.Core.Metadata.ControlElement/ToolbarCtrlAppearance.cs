// Stand-in for the host platform: how a tool bar control on a form's layout appears: its bar items.
using System;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ToolbarCtrlAppearance : ControlAppearance
    {
        public BarDataManager Menu { get; set; }
    }
}
