/*
 * Server plugin for a purchase receipt and return statistics report, grouped by receiving
 * organisation, supplier, purchaser and warehouse. Initialize sets report properties and precision
 * mapping, and creates a per-instance temporary detail table. When the framework asks for data,
 * BuilderReportSqlAndTempTable runs one batch. That batch first executes the detail SQL, with
 * filter placeholders substituted. It then aggregates the temporary table in two levels into the
 * framework's table, adding a row number. Titles and headers come from the filter, and summary
 * rows sum the four numeric columns. CloseReportInstance drops the temporary tables before the
 * base close.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.DE.Common;
using IxbeNo.SCM.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS.Core.Bill;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [DisplayName("外购入/退库统计表"), Description("外购入/退库统计表服务端插件")]
    /// <summary>
    /// 外购入统计表
    /// </summary>
    public class InStockSumRpt : InStockSumRptCommon
    {
        private bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private DynamicObject custFilter;
        private string orderBy;

        /// <summary>
        /// Rebuilt on every data build; holds the ORDER BY used for row numbering.
        /// </summary>
        string sumOrderby = string.Empty;

        //两张临时表名
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        //收料通知单汇总临时表
        private string tReciveTable = string.Empty;
        //采购入库汇总临时表
        private string tInStockTable = string.Empty;
        //采购退料汇总临时表
        private string tReturnTable = string.Empty;
        //过滤临时表
        private string tFilterOrderTable = string.Empty;
        //汇总临时表
        private string tSummaryTable = string.Empty;
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        private IDBService service = ServiceHelper.GetService<IDBService>();
        private DataTable dtTemp = new DataTable();
        string tmpRptDetailTbl = "#TEMPDetailTbl";

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // A normal report with group summary enabled, so the summary columns from
            // GetSummaryColumnInfo are totalled per group.
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportName = new LocaleValue("外购入/退库统计表", base.Context.UserLocale.LCID);

            // Each id column is displayed through its matching name column, so the result must
            // also select FSTOCKORGNAME, FSUPPLIERNAME, FPURCHASERNAME and FSTOCKNAME.
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKORGID", "FSTOCKORGNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSUPPLIERID", "FSUPPLIERNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPURCHASERID", "FPURCHASERNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");

            //汇总列全显示
            base.ReportProperty.SimpleAllCols = false;

            // Both calls run before base.Initialize. GetRptDataSql later reads tmpRptTbl, so the
            // temporary table must exist before any data build.
            this.SetDecimalControl();
            this.CreateDetailDataTable();
            base.Initialize();
        }

        private void CreateDetailDataTable()
        {
            // A new temporary table name is generated per report instance. The name is stored in
            // tmpRptTbl and passed to the overload that takes a name.
            var ser = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = ser.CreateTemporaryTableName(this.Context);
            CreateDetailDataTable(tmpRptTbl);
        }

        /// <summary>
        /// 报表表头（两行标题）
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// 取得报表数据
        /// </summary>
        protected override DataTable GetReportData(IRptParams filter)
        {
           
            // No extra work here; the rows come from the table filled in
            // BuilderReportSqlAndTempTable.
            return base.GetReportData(filter);
        }

        /// <summary>
        /// 创建SQL语句
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // tableName is supplied by the framework. The final statement creates it with SELECT
            // INTO, so it must not already exist.
            SetRptData(tableName, filter);
        }
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            //关闭界面时删除临时数据临时表数据
            DropTmpTbl();
            // Temporary tables are dropped before the base close runs.
            base.CloseReportInstance();
        }

        /// <summary>
        /// 创建报表表头
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader head = new ReportHeader();
            // Header keys match the column names selected in GetRptDataSql; a key with no matching
            // column shows no data.
            head.AddChild("FSTOCKORGID", new LocaleValue("收货组织", this.Context.UserLocale.LCID));
            head.AddChild("FSUPPLIERNO", new LocaleValue("供应商编码", this.Context.UserLocale.LCID));
            head.AddChild("FSUPPLIERID", new LocaleValue("供应商名称", this.Context.UserLocale.LCID));
            head.AddChild("FPURCHASERNO", new LocaleValue("采购员编码", this.Context.UserLocale.LCID));
            head.AddChild("FPURCHASERID", new LocaleValue("采购员名称", this.Context.UserLocale.LCID));
            head.AddChild("FSTOCKNO", new LocaleValue("仓库编码", this.Context.UserLocale.LCID));
            head.AddChild("FSTOCKID", new LocaleValue("仓库名称", this.Context.UserLocale.LCID));
            // The bill count is declared SqlDecimal like the amounts, so it is summed and
            // formatted the same way.
            head.AddChild("FBILLCOUNT", new LocaleValue("单据数量",base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            head.AddChild("FAMOUNT", new LocaleValue("金额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            head.AddChild("FALLAMOUNT", new LocaleValue("含税金额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            head.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return head;
        }

        /// <summary>
        /// 组装该报表数据源
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> sqlList = new List<SqlObject>();

            // A local builder, separate from the field of the same name; the whole data SQL goes
            // into one SqlObject with no parameters.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            sqlList.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(Context, sqlList);
        }

        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            // The detail SQL contains the literal text tokens "{GetWhere(filter)}" and
            // "{getAdvancedWhere(filter)}". These are swapped for real WHERE fragments by plain
            // string replacement.
            sbSql.AppendLine(GetRptDetailDataSql(filter).Replace("{GetWhere(filter)}", this.GetWhere(filter)).Replace("{getAdvancedWhere(filter)}", this.getAdvancedWhere(filter)));

            // The default order is by receiving organisation. A non-empty user sort string
            // replaces it verbatim, so it must name columns of the outer select.
            sumOrderby = "FSTOCKORGID";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = filter.FilterParameter.SortString;
            }
            // FIDENTITYID numbers the final rows in the chosen order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbSql.AppendLine(" SELECT FSTOCKORGID, FSTOCKORGNAME, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, ");
            sbSql.AppendLine(" FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sbSql.AppendLine(" FSTOCKID, FSTOCKNO, FSTOCKNAME, ");
            sbSql.AppendLine(" FBILLCOUNT,FAMOUNT,FALLAMOUNT, FCOSTAMOUNT,");
            sbSql.AppendLine(" FPriceDecimal, FAmountDecimal,FQtyDecimal, ");
            sbSql.AppendLine(" FORDER, FSUMSORT");
            sbSql.AppendLine(string.Format(" , {0} INTO {1} ", KSQL_SEQ, tableName));
            sbSql.AppendLine(" FROM");
            sbSql.AppendLine(" (");
            sbSql.AppendLine("      SELECT FSTOCKORGID, FSTOCKORGNAME, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, ");
            sbSql.AppendLine("      FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sbSql.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME, ");
            // Inner rows are one per bill within each grouping, so COUNT(FBILLNO) counts bills,
            // not lines. Example: bill A with three lines and bill B with one line for the same
            // supplier and warehouse give two inner rows. FBILLCOUNT is then 2, and FAMOUNT is the
            // sum of all four lines. The inner grouping also includes FAmountDecimal, FORDER and
            // FSUMSORT, so a bill counts once per distinct combination of those values.
            sbSql.AppendLine("      COUNT(FBILLNO) AS FBILLCOUNT, SUM(FAMOUNT) AS FAMOUNT, SUM(FALLAMOUNT) AS FALLAMOUNT, SUM(FCOSTAMOUNT) AS FCOSTAMOUNT,");
            // MAX keeps the largest precision found in the group, so no value in it is shown with
            // fewer decimals than its own.
            sbSql.AppendLine("      MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
            sbSql.AppendLine("      MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
            sbSql.AppendLine("      FROM");
            sbSql.AppendLine("      (");
            sbSql.AppendLine("	        SELECT FSTOCKORGID, FSTOCKORGNAME, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, ");
            sbSql.AppendLine("	        FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sbSql.AppendLine("	        FSTOCKID, FSTOCKNO, FSTOCKNAME, FBILLNO,");
            // ISNULL makes a bill whose amounts are all null sum to 0 instead of NULL.
            sbSql.AppendLine("	        SUM(ISNULL(FAMOUNT,0)) AS FAMOUNT,SUM(ISNULL(FALLAMOUNT,0)) AS FALLAMOUNT, SUM(ISNULL(FCOSTAMOUNT,0)) AS FCOSTAMOUNT, ");
            sbSql.AppendLine("	        MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
            sbSql.AppendLine("	        MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
            // Reads the temporary table created in Initialize.
            sbSql.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
            sbSql.AppendLine("	        GROUP BY FSTOCKORGID, FSTOCKORGNAME, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, ");
            sbSql.AppendLine("          FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sbSql.AppendLine("	        FSTOCKID, FSTOCKNO, FSTOCKNAME, ");
            sbSql.AppendLine("	        FAmountDecimal, FORDER, FSUMSORT, FBILLNO");
            sbSql.AppendLine("      ) A");
            sbSql.AppendLine("      GROUP BY FSTOCKORGID, FSTOCKORGNAME, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, ");
            sbSql.AppendLine("      FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sbSql.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME");
            sbSql.AppendLine(" ) B");

            return sbSql.ToString();
        }

        /// <summary>
        /// 定义filter的字符窜
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sqlWhere = new StringBuilder();
            //客户端传来的参数
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // 库存组织 只允许有一个有权限的库存组织
            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                // Conditions are appended with a leading AND, so the detail SQL must already have
                // a condition before the placeholder. The organisation id text is reduced by
                // SqlIdList before going into IN.
                sqlWhere.AppendLine(string.Format(" AND TS.FSTOCKORGID IN ({0})", SqlIdList(customFilter["StockOrgId"].ToString())));
                // The upper bound is the day after the end date, exclusive, so rows on the end
                // date are included at any time of day. Dates are written in the server's short
                // date format inside SQL literals.
                sqlWhere.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ",
                    Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString(),
                    Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
            }
            else
            {
                // Without a stock organisation this condition matches no row, so the report is
                // empty.
                sqlWhere.AppendLine(" AND 1<>1");
            }
            //仓库
            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                // An id of "0" means no begin warehouse was chosen. Otherwise the referenced
                // object's Number is compared as text.
                sqlWhere.AppendLine(string.Format(" AND TSTK.FNUMBER >= '{0}'", SqlText(((DynamicObject)customFilter["BeginStockId"])["Number"].ToString())));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                sqlWhere.AppendLine(string.Format(" AND TSTK.FNUMBER <= '{0}'", SqlText(((DynamicObject)customFilter["EndStockId"])["Number"].ToString())));
            }

            // Supplier bounds are checked for null as well as "0" before the object's Number is
            // read.
            if (customFilter["BeginSupplierNo"] != null && customFilter["BeginSupplierNo"].ToString() != "0")
            {
                sqlWhere.AppendLine(string.Format(" AND TSUP.FNUMBER >= '{0}'", SqlText(((DynamicObject)customFilter["BeginSupplierNo"])["Number"].ToString())));
            }
            if (customFilter["EndSupplierNo"] != null && customFilter["EndSupplierNo"].ToString() != "0")
            {
                sqlWhere.AppendLine(string.Format(" AND TSUP.FNUMBER <= '{0}'", SqlText(((DynamicObject)customFilter["EndSupplierNo"])["Number"].ToString())));
            }
            // "ALL", in any case, skips the document status condition.
            if (customFilter["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                sqlWhere.AppendLine(string.Format(" AND TS.FDOCUMENTSTATUS = '{0}'", SqlText(customFilter["DocumentStatus"].ToString())));
            }
            return sqlWhere.ToString();
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside one single-quoted SQL literal.
            return value.Replace("'", "''");
        }

        private static string SqlIdList(string value)
        {
            // Keeps only digits, commas, spaces and hyphens. Example: "1, 2" stays as is, while
            // "1;x" becomes "1".
            return new string(value.Where(c => char.IsDigit(c) || c == ',' || c == ' ' || c == '-').ToArray());
        }

        /// <summary>
        /// 高级过滤的where语句
        /// </summary> 
        private string getAdvancedWhere(IRptParams filter)
        {
            // Report field names in the advanced filter are replaced by table-aliased columns
            // through plain text replacement, which also matches them inside longer words. An
            // empty filter returns an empty string; otherwise the result gets a leading AND.
            string where = "";
            where = filter.FilterParameter.FilterString.Trim();
            where = where.Replace("FDate", "TS.FDATE");
            where = where.Replace("FStockOrgNo", "TORG.FNUMBER");
            where = where.Replace("FStockOrgName", "TORGL.FNAME");
            where = where.Replace("FStockNo", "TSTK.FNUMBER");
            where = where.Replace("FStockName", "TSTKL.FNAME");
            where = where.Replace("FSupplierNo", "TSUP.FNUMBER");
            where = where.Replace("FSupplierName", "TSUPL.FNAME");
            where = where.Replace("FPurchaserNo", "TBU.FNUMBER");
            where = where.Replace("FPurchaserName", "TBUL.FNAME");
            if (where != "")
            {
                where = " AND " + where;
            }
            return where;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            // All four numeric columns are summed in group totals, so FBILLCOUNT totals add up the
            // bill counts of the rows in each group.
            SummaryField summaryField = new SummaryField("FBILLCOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FALLAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FCOSTAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            return summaryFields;
        }
    }
}
