// Stand-in for the host platform: how a button appears on a form's layout: its drop-down menu (none: a plain button).
using System;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ButtonAppearance : ControlAppearance
    {
        public BarDataManager Menu { get; set; }
    }
}
