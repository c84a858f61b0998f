// Stand-in for the host platform: the base of report services. The host calls Initialize, then
// BuilderReportSqlAndTempTable to fill the work table GetTableName names, and reads its rows with
// GetList.
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;

namespace Kingdee.BOS.Contracts.Report
{
    public abstract class SysReportBaseService
    {
        private string tableName;

        protected SysReportBaseService()
        {
            ReportProperty = new ReportProperty();
        }

        public Context Context { get; set; }
        public ReportProperty ReportProperty { get; private set; }

        /// <summary>The row-number expression the report orders its work table by.</summary>
        protected string KSQL_SEQ { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual ReportTitles GetReportTitles(IRptParams filter)
        {
            return new ReportTitles();
        }

        public virtual ReportHeader GetReportHeaders(IRptParams filter)
        {
            return new ReportHeader();
        }

        public virtual List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return new List<SummaryField>();
        }

        public virtual void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
        }

        /// <summary>The work table the report fills: a name made once per report instance.</summary>
        public virtual string GetTableName()
        {
            if (tableName == null) tableName = "TMP_RPT_" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            return tableName;
        }

        /// <summary>The rows of the work table.</summary>
        public virtual DataTable GetList(IRptParams filter)
        {
            return DBUtils.ExecuteDataSet(Context, "SELECT * FROM " + GetTableName()).Tables[0];
        }

        public virtual void CloseReport()
        {
        }
    }
}
