// Stand-in for the host platform: how a control is laid out on its form: an appearance (caption, width, where it
// shows) with its place and the width of its label.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ControlAppearance : Kingdee.BOS.Core.Metadata.Appearance
    {
        /// <summary>Where the control sits, how wide its label is (by locale), and its place in the tab order.</summary>
        public LocaleValue Left { get; set; } = new LocaleValue();
        public LocaleValue Top { get; set; } = new LocaleValue();
        public LocaleValue LabelWidth { get; set; } = new LocaleValue();
        public int Tabindex { get; set; }
    }
}
