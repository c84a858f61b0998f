// Stand-in for the host platform: how a control is laid out on its form: its caption and where it
// shows (Visible: the platform's flags of the places the control is visible in).
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ControlAppearance
    {
        public LocaleValue Caption { get; set; }
        public int Visible { get; set; }
    }
}
