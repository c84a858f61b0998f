// Stand-in for the host platform: what a plug-in asks the host to show when it opens a tree report.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class TreeReportShowParameter : SysReportShowParameter
    {
        public string FormType { get; set; }
    }
}
