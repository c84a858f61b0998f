// Stand-in for the host platform: which report columns are shown through which other columns.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class DspInsteadColumnsInfo
    {
        public DspInsteadColumnsInfo()
        {
            DefaultDspInsteadColumns = new Dictionary<string, string>();
        }

        /// <summary>Column key to the key of the column shown in its place.</summary>
        public Dictionary<string, string> DefaultDspInsteadColumns { get; set; }
    }
}
