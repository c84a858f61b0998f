// Stand-in for the host platform: the base of report services. The host calls Initialize, then
// BuilderReportSqlAndTempTable to fill a work table, and reads the rows from it.
using System;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;

namespace Kingdee.BOS.Contracts.Report
{
    public abstract class SysReportBaseService
    {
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

        public virtual void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
        }

        /// <summary>The rows of the work table, in identity order when the table has that column.</summary>
        public virtual DataTable GetList(IRptParams filter, string tableName)
        {
            return DBUtils.ExecuteDataSet(Context, "SELECT * FROM " + tableName).Tables[0];
        }

        public virtual void CloseReport()
        {
        }
    }
}
