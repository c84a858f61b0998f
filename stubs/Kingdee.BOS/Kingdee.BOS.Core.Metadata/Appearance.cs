// Stand-in for the host platform: how a control of a form's layout looks; its key names it,
// its caption titles it, its width sizes it.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class Appearance
    {
        public string Key { get; set; }
        /// <summary>Where the control is visible: flags, one a place (128: the bill's edit view).</summary>
        public int Visible { get; set; } = -1;
        /// <summary>Where the control is locked: flags, one a status (2: edit).</summary>
        public int Locked { get; set; }
        public LocaleValue Caption { get; set; }
        /// <summary>The control's width by locale.</summary>
        public LocaleValue Width { get; set; } = new LocaleValue();
    }
}
