// Stand-in for the host platform: how an entry's grid appears on a form's layout: its tool bar (none: no bar).
using System;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class EntryEntityAppearance : EntityAppearance
    {
        public BarDataManager Menu { get; set; }
    }
}
