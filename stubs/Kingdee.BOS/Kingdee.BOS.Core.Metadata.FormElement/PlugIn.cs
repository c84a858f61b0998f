// Stand-in for the host platform: a plug-in registered in a form's metadata, by class name,
// switched on or off.
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class PlugIn
    {
        public string ClassName { get; set; }
        public bool IsEnabled { get; set; } = true;
    }
}
