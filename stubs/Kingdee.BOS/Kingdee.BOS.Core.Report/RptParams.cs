// Stand-in for the host platform: the report parameters the host hands a report service. A report
// opened from a row of another report gets that report's filter and row among its custom
// parameters ("ParentReportFilter", "ParentReportCurrentRow").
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
            BaseDataTempTable = new List<Kingdee.BOS.Core.Permission.Objects.BaseDataTempTable>();
            FilterFieldInfo = new FilterFieldInfo();
        }

        public bool IsOnlyQuerySumData { get; set; }
        public List<Kingdee.BOS.Core.Permission.Objects.BaseDataTempTable> BaseDataTempTable { get; private set; }
        public FilterFieldInfo FilterFieldInfo { get; private set; }

        public FilterParameter FilterParameter { get; set; }
        public Dictionary<string, object> CustomParams { get; private set; }
        public bool IsRefresh { get; set; }
        public int CurrentPosition { get; set; }
        public string SumFilter { get; set; }

        public FilterParameter ParentReportFilter
        {
            get { return Custom("ParentReportFilter") as FilterParameter; }
            set { CustomParams["ParentReportFilter"] = value; }
        }

        public FilterParameter GetParentReportFilter()
        {
            return ParentReportFilter;
        }

        public Dictionary<string, object> ParentReportCurrentRow
        {
            get { return Custom("ParentReportCurrentRow") as Dictionary<string, object>; }
            set { CustomParams["ParentReportCurrentRow"] = value; }
        }

        public int StartRow { get; set; }
        public int EndRow { get; set; }

        public Dictionary<string, object> GetParentReportCurrentRow()
        {
            return ParentReportCurrentRow;
        }

        private object Custom(string key)
        {
            object v;
            return CustomParams.TryGetValue(key, out v) ? v : null;
        }
    }
}
