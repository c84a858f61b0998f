// Stand-in for the host platform: the base of report services. The host calls Initialize, then
// BuilderReportSqlAndTempTable to fill the work table GetTableName names, and reads its rows with
// GetList.
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.Core.Enums;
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
            KSQL_SEQ = "ROW_NUMBER() OVER(ORDER BY {0}) FIDENTITYID";
        }

        public Context Context { get; set; }
        public ReportProperty ReportProperty { get; private set; }
        /// <summary>The report's business information, which its form plug-ins see (e.g. DTONS).</summary>
        public Kingdee.BOS.Core.Metadata.BusinessInfo BusinessInfo { get; private set; } = new Kingdee.BOS.Core.Metadata.BusinessInfo();
        /// <summary>Set by a report that makes its work table itself.</summary>
        public bool IsCreateTempTableByPlugin { get; set; }

        /// <summary>The rows of a paged report's page list (GetList), by their index; filled by the
        /// host before it builds a page.</summary>
        protected Dictionary<int, DataRow> CacheDataList { get; set; }

        /// <summary>The row-number expression the report orders its work table by: the report formats
        /// its order into it and selects it as the identity column.</summary>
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

        /// <summary>The rows of the report: GetReportData.</summary>
        public virtual DataTable GetList(IRptParams filter)
        {
            return GetReportData(filter);
        }

        protected virtual DataTable GetReportData(IRptParams filter)
        {
            return GetReportData(GetTableName(), filter);
        }

        protected virtual DataTable GetReportData(string tablename, IRptParams filter)
        {
            return DBUtils.ExecuteDataSet(Context, "SELECT * FROM " + tablename).Tables[0];
        }

        /// <summary>The select list of the summary columns, each under its own name, by its summary type
        /// (NONE: left out).</summary>
        protected virtual string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            var cols = new List<string>();
            foreach (SummaryField f in summaryFields)
            {
                switch (f.SummaryType)
                {
                    case BOSEnums.Enu_SummaryType.NONE: break;
                    case BOSEnums.Enu_SummaryType.COUNT: cols.Add("COUNT(*) AS " + f.Key); break;
                    case BOSEnums.Enu_SummaryType.SQLAVG: cols.Add(string.Format("AVG({0}) AS {0}", f.Key)); break;
                    default: cols.Add(string.Format("{1}({0}) AS {0}", f.Key, f.SummaryType)); break;
                }
            }
            return string.Join(",", cols);
        }

        /// <summary>Closing the report closes its instance, where the report drops its own work tables.</summary>
        public virtual void CloseReport()
        {
            CloseReportInstance();
        }

        public virtual void CloseReportInstance()
        {
        }

        /// <summary>Drops the report's work table.</summary>
        public virtual void DropTempTable()
        {
            DBUtils.DropSessionTemplateTable(Context, GetTableName());
        }

        /// <summary>A paged report's pages built so far, by their index in the page list: the work
        /// table each was built into. The host keeps them, with the page shown (CurrentListPosition).</summary>
        protected List<MoveRptCurrentInfo> CacheMapTempTableNameList { get; set; }
        protected int CurrentListPosition { get; set; }

        /// <summary>The host's part of a paged report's page: the page list (GetList's rows) kept as
        /// CacheDataList, the page at the filter's CurrentPosition built into the work table and kept
        /// as built, then its rows read (GetReportData). Without pages nothing is built (no rows).</summary>
        public DataTable BuildPage(IRptParams filter, DataTable pages)
        {
            if (pages == null || pages.Rows.Count == 0) return new DataTable();
            CacheDataList = new Dictionary<int, DataRow>();
            for (int i = 0; i < pages.Rows.Count; i++) CacheDataList[i] = pages.Rows[i];
            CurrentListPosition = filter.CurrentPosition;
            CacheMapTempTableNameList = new List<MoveRptCurrentInfo>();
            for (int i = 0; i <= CurrentListPosition; i++) CacheMapTempTableNameList.Add(null);
            BuilderReportSqlAndTempTable(filter, GetTableName());
            CacheMapTempTableNameList[CurrentListPosition] = new MoveRptCurrentInfo { TableName = GetTableName() };
            return GetReportData(GetTableName(), filter);
        }

        /// <summary>The rows of the work table.</summary>
        public virtual int GetRowsCount(IRptParams filter)
        {
            return DBUtils.ExecuteScalar<int>(Context, "SELECT COUNT(1) FROM " + GetTableName(), 0);
        }

        /// <summary>The index the host puts on a work table's identity column.</summary>
        protected virtual string GetIdentityFieldIndexSQL(string tableName)
        {
            return string.Format("CREATE INDEX IX_{0} ON {0} ({1})", tableName, ReportProperty.IdentityFieldName);
        }

        /// <summary>Whether the user chose to hide the group summary's subtotal rows.</summary>
        protected bool IsNoDspSubtotalRow(IRptParams filter)
        {
            return filter.FilterParameter.IsNoDspSubtotalRow;
        }

        /// <summary>Whether the user chose to hide the group summary's grand total row.</summary>
        protected bool IsNoDspSumtotalRow(IRptParams filter)
        {
            return filter.FilterParameter.IsNoDspSumtotalRow;
        }

    }
}
