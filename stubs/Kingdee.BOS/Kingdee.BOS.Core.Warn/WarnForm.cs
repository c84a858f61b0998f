// Stand-in for the host platform: the form element of an early warning object: its warning solution
// edit plug-ins, its condition form and the form its data comes from.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Warn
{
    [Serializable]
    public class WarnForm : Form
    {
        /// <summary>The warning solution edit plug-ins registered on the warning object.</summary>
        public List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn> WarnSolutionEditPlugins { get; set; } = new List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn>();
        /// <summary>The condition form (empty: the platform's default).</summary>
        public string ConditionForm { get; set; }
        /// <summary>The form the warning's data comes from.</summary>
        public string DataSourceId { get; set; }
    }
}
