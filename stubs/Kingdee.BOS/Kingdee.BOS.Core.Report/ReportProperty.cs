// Stand-in for the host platform: how a report service describes its report to the host.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportProperty
    {
        public ReportProperty()
        {
            DecimalControlFieldList = new List<DecimalControlField>();
            IdentityFieldName = "FIDENTITYID";
            DspInsteadColumnsInfo = new DspInsteadColumnsInfo();
            GroupSummaryInfoData = new GroupSummaryInfo();
        }

        public ReportType ReportType { get; set; }
        public ReportType DetailReportType { get; set; }
        public LocaleValue ReportName { get; set; }
        public string DetailReportId { get; set; }
        public string BillKeyFieldName { get; set; }
        /// <summary>The column holding a row's bill type, which opens the bill with its layout.</summary>
        public string BillTypeFieldName { get; set; }
        /// <summary>Columns shown through other columns (id column to its name column).</summary>
        public DspInsteadColumnsInfo DspInsteadColumnsInfo { get; set; }
        /// <summary>The grouping the user chose for group summaries.</summary>
        public GroupSummaryInfo GroupSummaryInfoData { get; set; }
        public string IdentityFieldName { get; set; }
        public string PrimaryKeyFieldName { get; set; }
        public string FormIdFieldName { get; set; }
        public bool IsDefaultOnlyDspSumAndDetailData { get; set; }
        public bool SimpleAllCols { get; set; }
        public bool IsGroupSummary { get; set; }
        public bool IsUIDesignerColumns { get; set; }
        public List<DecimalControlField> DecimalControlFieldList { get; set; }
        /// <summary>The column naming, per row, the detail report the row opens.</summary>
        public string DetailReportFormIdFieldName { get; set; }
    }
}
