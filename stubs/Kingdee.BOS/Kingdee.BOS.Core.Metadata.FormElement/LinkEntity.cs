// Stand-in for the host platform: one link of a form and the plug-ins it runs.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class LinkEntity
    {
        /// <summary>The key of the target entity the link rows stand in.</summary>
        public string Key { get; set; }
        public List<PlugIn> Plugins { get; set; } = new List<PlugIn>();
    }
}
