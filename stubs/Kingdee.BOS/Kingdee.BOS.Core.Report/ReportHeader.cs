// Stand-in for the host platform: the columns of a report: key, caption, type, in order; a column
// may hold child columns (a group of columns under one caption is added by AddChild()).
using System;
using Kingdee.BOS.Core.List;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportHeader : ListHeader
    {
        /// <summary>The data column the header shows.</summary>
        public string FieldName { get; set; }
    }
}
