// Stand-in for the host platform: how a control is laid out on its form: an appearance (key, caption, where it shows,
// width) with its place and its label's width.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ControlAppearance : Kingdee.BOS.Core.Metadata.Appearance
    {
        /// <summary>Where the control sits and how wide its label is, by locale.</summary>
        public LocaleValue Left { get; set; } = new LocaleValue();
        public LocaleValue Top { get; set; } = new LocaleValue();
        public LocaleValue LabelWidth { get; set; } = new LocaleValue();
    }
}
