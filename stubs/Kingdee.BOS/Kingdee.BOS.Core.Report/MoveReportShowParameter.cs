// Stand-in for the host platform: what a plug-in asks the host to show when it opens a moving report.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class MoveReportShowParameter : SysReportShowParameter
    {
        public string FormType { get; set; }
        /// <summary>The report window's size.</summary>
        public int Height { get; set; }
        public int Width { get; set; }
    }
}
