// Stand-in for the host platform: how a control is laid out on its form: its caption, its place and size, and where it
// shows (Visible: the platform's flags of the places the control is visible in).
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ControlAppearance
    {
        public LocaleValue Caption { get; set; }
        public int Visible { get; set; }
        /// <summary>Where the control sits and how wide it and its label are, by locale.</summary>
        public LocaleValue Left { get; set; }
        public LocaleValue Top { get; set; }
        public LocaleValue Width { get; set; }
        public LocaleValue LabelWidth { get; set; }
    }
}
