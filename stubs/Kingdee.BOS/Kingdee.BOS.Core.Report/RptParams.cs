// Stand-in for the host platform: the report parameters the host hands a report service.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class RptParams : IRptParams
    {
        public RptParams()
        {
            FilterParameter = new FilterParameter();
            CustomParams = new Dictionary<string, object>();
        }

        public FilterParameter FilterParameter { get; set; }
        public Dictionary<string, object> CustomParams { get; private set; }
        public FilterParameter ParentReportFilter { get; set; }

        public FilterParameter GetParentReportFilter()
        {
            return ParentReportFilter;
        }

        public Dictionary<string, object> ParentReportCurrentRow { get; set; }
        public int StartRow { get; set; }
        public int EndRow { get; set; }

        public Dictionary<string, object> GetParentReportCurrentRow()
        {
            return ParentReportCurrentRow;
        }
    }
}
