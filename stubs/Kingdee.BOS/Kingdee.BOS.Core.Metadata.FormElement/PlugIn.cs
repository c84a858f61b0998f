// Stand-in for the host platform: a plug-in registered in a form's metadata, by class name,
// switched on or off.
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class PlugIn
    {
        public PlugIn() { }

        /// <summary>A plug-in element by its key.</summary>
        public PlugIn(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
        public string Id { get; set; }
        public int OrderId { get; set; }
        public string ClassName { get; set; }
        public bool IsEnabled { get; set; } = true;
    }
}
