// Stand-in for the host platform: how a control is laid out on its form: its caption.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class ControlAppearance
    {
        public LocaleValue Caption { get; set; }
    }
}
