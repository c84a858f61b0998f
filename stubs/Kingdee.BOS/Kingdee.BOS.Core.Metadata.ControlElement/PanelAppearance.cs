// Stand-in for the host platform: how a panel (a container of controls) appears on a form's layout: its help topic.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class PanelAppearance : ControlAppearance
    {
        public string HelpContextId { get; set; }
    }
}
