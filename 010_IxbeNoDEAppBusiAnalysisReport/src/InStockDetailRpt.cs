/*
 * Builds a detail report of purchase receipts and returns on the Kingdee BOS report framework,
 * with one row per document line carrying stock organization, supplier, purchaser, warehouse,
 * material, lot, quantities, prices and amounts. Initialize sets report properties and reserves a
 * working temporary table named in tmpRptTbl. When data is requested, BuilderReportSqlAndTempTable
 * runs one SQL batch: a detail query whose placeholder tokens are replaced with WHERE fragments
 * built from the filter, then a SELECT INTO that copies rows from tmpRptTbl into the framework's
 * table with a ROW_NUMBER sequence. The header, title and summary hooks describe the columns, the
 * filter scope shown above the grid and the summed columns, and CloseReportInstance drops the
 * temporary tables. The second class holds date fields and temporary-table names, and provides
 * helpers for decimal precision, title text, reading filter values, a permission check and
 * temporary-table cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Common;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report service for purchase receipt and return lines. The framework calls Initialize once,
    /// BuilderReportSqlAndTempTable for each query and CloseReportInstance at the end, so tmpRptTbl
    /// must be set before the first query and stays in use until cleanup.
    /// </summary>
    [Description("外购入/退库明细表服务端插件")]
    [DisplayName("外购入/退库明细表")]
    public class InStockDetailRpt : InStockDetailRptCommon
    {
        #region 属性字段
        /// <summary>
        /// 是否仅显示汇总信息
        /// </summary>
        private bool onlyShowSummary = false;

        /// <summary>
        /// 汇总依据
        /// </summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        /// <summary>
        /// 客户方和供应方过滤条件
        /// </summary>
        private DynamicObject custFilter;

        /// <summary>
        /// 排序列
        /// </summary>
        private string orderBy = null;

        /// <summary>
        /// Sort expression for the FIDENTITYID row sequence. GetRptDataSql resets it on every call
        /// to the default order or to the user's sort string.
        /// </summary>
        private string sumOrderby = string.Empty;
        // 当前状态列
        private string tempStatusTable = string.Empty;

        // 订单表
        private string tOrderTable = string.Empty;

        // 收料通知单列表
        private string tReciveTable = string.Empty;

        // 待入库列表
        private string tInStockTable = string.Empty;

        // 待退列表
        private string tReturnTable = string.Empty;

        // 条件日记录集
        private string tFilterOrderTable = string.Empty;

        // 汇总
        private string tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new System.Text.StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();
        DataTable dtTemp = new DataTable();
        string tmpRptDetailTbl = "#TEMPDetailTbl";
        StringBuilder sbSql = new StringBuilder();
        #endregion

        /// <summary>
        /// Everything here runs before base.Initialize. FFORMID, FID and FBILLNO name columns that
        /// GetRptDataSql selects into the result table, so these names must stay in that select
        /// list.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;  // 普通表格报表
            this.ReportProperty.IsGroupSummary = true;		// 是否分组汇总
            this.ReportProperty.FormIdFieldName = "FFORMID";
            this.ReportProperty.BillKeyFieldName = "FID";
            this.ReportProperty.PrimaryKeyFieldName = "FBILLNO";	// 主键，必须赋值，没有的话，自动生成序号。

            this.ReportProperty.ReportName = new LocaleValue("外购入/退库明细表", base.Context.UserLocale.LCID); // 报表名称
            // 替换列配置
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            // Each pair shows the name column in place of the ID column. Both columns appear in
            // the final SELECT, so renaming either side also means editing GetRptDataSql.
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKORGID", "FSTOCKORGNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSUPPLIERID", "FSUPPLIERNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPURCHASERID", "FPURCHASERNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FBILLTYPEID", "FBILLTYPENAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALGROUP", "FMATERIALGROUPNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FUNITID", "FUNITNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPRICEUNITID", "FPRICEUNITNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FAUXUNITID", "FAUXUNITNAME");
            this.ReportProperty.SimpleAllCols = false;	// 字段全部显示使用
            // CreateDetailDataTable assigns tmpRptTbl, which GetRptDataSql later reads as its
            // source, so this must run before any data query.
            this.SetDecimalControl();
            this.CreateDetailDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Reserves a fresh temporary table name for this report instance, keeps it in tmpRptTbl
        /// and passes it to the CreateDetailDataTable(string) overload. DropTmpTbl releases the
        /// name when the instance closes.
        /// </summary>
        private void CreateDetailDataTable()
        {
            IDBService dbSvr = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = dbSvr.CreateTemporaryTableName(this.Context);
            this.CreateDetailDataTable(this.tmpRptTbl);
        }


        /// <summary>
        /// 获取报表标题
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 构建报表表头信息
        /// </summary>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }



        /// <summary>
        /// 取报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(IRptParams filter)
        {
            // Adds nothing to the base behaviour; the rows come from the table filled by
            // BuilderReportSqlAndTempTable.
            return base.GetReportData(filter);
        }

        /// <summary>
        /// 创建报表临时表(报表数据临时表)
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">报表临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The framework supplies tableName, and every report row reaches it through the single
            // SELECT INTO built in GetRptDataSql.
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 报表关闭
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 画布关闭时处理
        /// </summary>
        public override void CloseReportInstance()
        {
            // Temporary tables are released before the base close, so the name reserved in
            // Initialize does not outlive the instance.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        #region 私有方法

        #region 构建报表表头信息
        /// <summary>
        /// 构建报表表头信息
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Column keys must match the column names produced by GetRptDataSql. Quantity, price
            // and amount columns are declared as decimal and passed the extra true flag.
            ReportHeader header = new ReportHeader();
            header.AddChild("FSTOCKORGID", new LocaleValue("库存组织", base.Context.UserLocale.LCID));				// 列 库存组织
            header.AddChild("FDATE", new LocaleValue("日期", this.Context.UserLocale.LCID));							// 列 日期	
            header.AddChild("FSUPPLIERNO", new LocaleValue("供应商编码", this.Context.UserLocale.LCID));				// 列 供应商编码
            header.AddChild("FSUPPLIERID", new LocaleValue("供应商名称", this.Context.UserLocale.LCID));				// 列 供应商名称
            header.AddChild("FPURCHASERNO", new LocaleValue("采购员编码", this.Context.UserLocale.LCID));			// 列 采购员编码
            header.AddChild("FPURCHASERID", new LocaleValue("采购员名称", this.Context.UserLocale.LCID));			// 列 采购员名称
            header.AddChild("FBILLTYPEID", new LocaleValue("单据类型", this.Context.UserLocale.LCID));				// 列 单据类型编码
            header.AddChild("FBILLNO", new LocaleValue("单据编号", this.Context.UserLocale.LCID));					// 列 单据编号
            header.AddChild("FBILLNAME", new LocaleValue("单据名称", this.Context.UserLocale.LCID));				// 列 单据名称
            header.AddChild("FSTOCKNO", new LocaleValue("仓库编码", this.Context.UserLocale.LCID));					// 列 仓库编码
            header.AddChild("FSTOCKID", new LocaleValue("仓库名称", this.Context.UserLocale.LCID));					// 列 仓库名称
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", this.Context.UserLocale.LCID));				// 列 物料编码
            header.AddChild("FMATERIALID", new LocaleValue("物料名称", this.Context.UserLocale.LCID));				// 列 物料名称
            header.AddChild("FMATERIALGROUP", new LocaleValue("物料分组", this.Context.UserLocale.LCID));			// 列 物料分组
            header.AddChild("FLOT_TEXT", new LocaleValue("批号", this.Context.UserLocale.LCID));						// 列 批号
            header.AddChild("FUNITID", new LocaleValue("计量单位", this.Context.UserLocale.LCID));					// 列 计量单位
            header.AddChild("FPRICEUNITID", new LocaleValue("计价单位", this.Context.UserLocale.LCID));				// 列 计价单位
            header.AddChild("FAUXUNITID", new LocaleValue("辅助单位", this.Context.UserLocale.LCID));				// 列 辅助单位
            header.AddChild("FREALQTY", new LocaleValue("数量", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 数量
            header.AddChild("FPRICEQTY", new LocaleValue("计价数量", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 计价数量
            header.AddChild("FAUXUNITQTY", new LocaleValue("辅助数量", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);			// 列 辅助数量
            header.AddChild("FPRICE", new LocaleValue("单价", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);						// 列 单价
            header.AddChild("FTAXPRICE", new LocaleValue("含税单价", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 含税单价
            header.AddChild("FAMOUNT", new LocaleValue("金额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);						// 列 金额
            header.AddChild("FALLAMOUNT", new LocaleValue("含税金额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 含税金额
            header.AddChild("FCOSTPRICE", new LocaleValue("成本价", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 成本价
            header.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);				// 列 成本金额
            return header;
        }
        #endregion

        #region 报表数据
        /// <summary>
        /// Puts the whole generated script into one SqlObject with an empty parameter list and runs
        /// it as a batch, so the detail SQL and the SELECT INTO run in order in one call. Filter
        /// values are written into the SQL text, not passed as parameters, which is why GetWhere
        /// escapes and normalizes them.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(this.GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(base.Context, list);
        }

        /// <summary>
        /// 获取报表查询Sql
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();
            // The detail SQL contains the literal tokens "{GetWhere(filter)}" and
            // "{getAdvancedWhere(filter)}", which are swapped by plain string replacement, not
            // string.Format. Both fragments are empty or begin with " AND ", so each token has to
            // follow an existing condition.
            sql.AppendLine(this.GetRptDetailDataSql(filter).Replace("{GetWhere(filter)}", this.GetWhere(filter)).Replace("{getAdvancedWhere(filter)}", this.getAdvancedWhere(filter)));

            this.sumOrderby = "FSTOCKORGID, FDATE, FBILLNO";
            // A non-empty sort string chosen by the user replaces the default order entirely.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                this.sumOrderby = filter.FilterParameter.SortString;

            }
            // With the default order this yields "ROW_NUMBER() OVER(ORDER BY FSTOCKORGID, FDATE,
            // FBILLNO ) FIDENTITYID", which numbers the rows 1..n in that order. The sort string
            // is inserted into the SQL as it is.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);

            sql.AppendLine(" SELECT FID, FSTOCKORGID, FSTOCKORGNAME, FDATE, FSUPPLIERID, FSUPPLIERNO, FSUPPLIERNAME, FBILLTYPEID, FBILLTYPENAME, ");
            sql.AppendLine(" FPURCHASERID, FPURCHASERNO, FPURCHASERNAME, ");
            sql.AppendLine(" FBILLNO, FBILLNAME, FFORMID, FSTOCKID, FSTOCKNO, FSTOCKNAME, FMATERIALID, FMATERIALNO,");
            sql.AppendLine(" FMATERIALNAME, FMATERIALGROUP, FMATERIALGROUPNAME, FLOT_TEXT, FUNITID, FUNITNAME,FPRICEUNITID, FPRICEUNITNAME, FAUXUNITID, ");
            sql.AppendLine(" FAUXUNITNAME, FREALQTY,FPRICEQTY, FAUXUNITQTY, FPRICE,FTAXPRICE, FAMOUNT, FALLAMOUNT,FCOSTPRICE, FCOSTAMOUNT, FPriceDecimal,");
            sql.AppendLine(" FAmountDecimal, FQtyDecimal, FPriceQtyDecimal, FORDER, FSUMSORT");
            // SELECT ... INTO creates tableName in SQL Server, so that table must not exist yet.
            // The rows are read from tmpRptTbl, the working table reserved in Initialize.
            sql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, this.tmpRptTbl));
            return sql.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // A null value is returned as null. Otherwise each quote is doubled, so O'Neil becomes
            // O''Neil and stays inside the quoted SQL literal.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的内码串规范为整数列表
        /// </summary>
        private static string ToIdList(string value)
        {
            // Keeps only the comma-separated parts that parse as long. For example, " 101,
            // 102,abc" gives "101,102". If no part parses, it returns "0", so the IN list stays
            // valid SQL.
            List<string> ids = new List<string>();
            foreach (string part in (value ?? string.Empty).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return ids.Count > 0 ? string.Join(",", ids.ToArray()) : "0";
        }

        /// <summary>
        /// Builds AND-prefixed conditions from the custom filter, using the aliases TS, TMG, TM,
        /// TSTK and TSE that the detail SQL must define. A range bound is applied only when its
        /// "_id" value is not "0", and each bound is added on its own, so open-ended ranges work.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;
            if (GetDataByKey(reportFilter, "StockOrgId").Length > 0)
            {
                strSql.AppendLine(string.Format(" AND TS.FSTOCKORGID IN ({0})", ToIdList(reportFilter["StockOrgId"].ToString())));
                // Dates are filtered only when an organization is chosen. The end day is
                // inclusive: an EndDate of day D gives FDATE < D + 1 day, so rows with any time on
                // day D are kept. ToShortDateString formats the dates using the current culture.
                strSql.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(reportFilter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(reportFilter, "EndDate")).ToShortDateString()));
            }
            else
            {  // 1.组织为空时，不显示数据
                strSql.AppendLine(" AND 1<>1");
            }
            // Material group, material and warehouse bounds compare Number strings, so the ranges
            // follow text order, not numeric order.
            if (reportFilter["BeginMaterialGroup_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TMG.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["BeginMaterialGroup"])["Number"].ToString())));
            }
            if (reportFilter["EndMaterialGroup_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TMG.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["EndMaterialGroup"])["Number"].ToString())));
            }
            if (reportFilter["BeginMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["BeginMaterialId"])["Number"].ToString())));
            }
            if (reportFilter["EndMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["EndMaterialId"])["Number"].ToString())));
            }
            if (reportFilter["BeginStockId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TSTK.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["BeginStockId"])["Number"].ToString())));
            }
            if (reportFilter["EndStockId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TSTK.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)reportFilter["EndStockId"])["Number"].ToString())));
            }
            // The lot bounds are switched on by their "_id" values, but the compared value is the
            // lot text, matched against TSE.FLOT_TEXT.
            if (reportFilter["BeginLotNo_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TSE.FLOT_TEXT >= '{0}'", EscapeSqlText(reportFilter["BeginLotNo_Text"].ToString())));
            }
            if (reportFilter["EndLotNo_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TSE.FLOT_TEXT <= '{0}'", EscapeSqlText(reportFilter["EndLotNo_Text"].ToString())));
            }
            // "ALL", in any letter case, turns off the status filter. Any other value must match
            // FDOCUMENTSTATUS exactly.
            if (reportFilter["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                strSql.AppendLine(string.Format(" AND TS.FDOCUMENTSTATUS = '{0}'", EscapeSqlText(reportFilter["DocumentStatus"].ToString())));
            }

            return strSql.ToString();
        }

        /// <summary>
        /// Turns the advanced filter string into aliased column references by sequential,
        /// case-sensitive substring replacement over the whole string, so a new key must not appear
        /// inside another key or inside an earlier replacement's result. For example, "FDate &gt;=
        /// '...'" becomes " AND TS.FDATE &gt;= '...'".
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string result = "";
            result = filter.FilterParameter.FilterString.Trim();
            result = result.Replace("FDate", "TS.FDATE");
            result = result.Replace("FStockOrgNo", "TORG.FNUMBER");
            result = result.Replace("FStockOrgName", "TORGL.FNAME");
            result = result.Replace("FStockNo", "TSTK.FNUMBER");
            result = result.Replace("FStockName", "TSTKL.FNAME");
            result = result.Replace("FSupplierNo", "TSUP.FNUMBER");
            result = result.Replace("FSupplierName", "TSUPL.FNAME");
            result = result.Replace("FPurchaserNo", "TBU.FNUMBER");
            result = result.Replace("FPurchaserName", "TBUL.FNAME");
            result = result.Replace("FBillType", "TS.FBILLTYPEID");
            result = result.Replace("FBillNo", "TS.FBILLNO");
            result = result.Replace("FBillName", "TS.FBILLNO");
            result = result.Replace("FMATERIALGROUPNO", "TMG.FNUMBER");
            result = result.Replace("FMATERIALGROUPNAME", "TMGL.FNAME");
            result = result.Replace("FMATERIALNO", "TM.FNUMBER");
            result = result.Replace("FMATERIALNAME", "TML.FNAME");
            result = result.Replace("FLOT_TEXT", "TSE.FLOT_TEXT");
            // Only a non-empty filter gets the " AND " prefix, so with no advanced filter the
            // token is replaced with nothing.
            if (result != "")
            {
                result = " AND " + result;
            }
            return result;
        }

        /// <summary>
        /// 设置汇总列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Group subtotals sum five columns: quantity, auxiliary quantity, amount,
            // tax-inclusive amount and cost amount. FPRICEQTY and the price columns are not in
            // this list, so they get no subtotal.
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            SummaryField summaryField = new SummaryField("FREALQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            summaryField = new SummaryField("FAUXUNITQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            summaryField = new SummaryField("FAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            summaryField = new SummaryField("FALLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            summaryField = new SummaryField("FCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(summaryField);
            return lstSummaryField;
        }





        #endregion
        #endregion
    }

    /// <summary>
    /// Base report service holding the date fields and temporary-table names that derived reports
    /// fill in, plus helpers for decimal precision, titles, filter reading, permission checks and
    /// cleanup.
    /// </summary>
    public class DE_ShopDemandStatusRptCommon : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        protected DateTime dtBeginDate;

        /// <summary>
        /// 结束日期
        /// </summary>
        protected DateTime dtEndDate;

        /// <summary>
        /// 审核开始日期
        /// </summary>
        protected DateTime dtApproveBeginDate;

        /// <summary>
        /// 审核结束日期
        /// </summary>
        protected DateTime dtApproveEndDate;

        /// <summary>
        /// 报表表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;

        /// <summary>
        /// 全量报表数据
        /// </summary>
        protected string tmpFullRptTbl = string.Empty;

        /// <summary>
        /// 分组报表数据
        /// </summary>
        protected string tmpRptGbTbl = string.Empty;

        /// <summary>
        /// 更多条件模糊查询
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// 销售组织Id
        /// </summary>
        protected string SaleOrgId = string.Empty;

        /// <summary>
        /// 数量带出字段
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;


        /// <summary>
        /// 是否需要查看合同和订单金额权限
        /// </summary>
        protected bool canViewAmount = true;

        /// <summary>
        /// Each entry makes the value column in ByDecimalControlFieldName take its decimal places
        /// from the same row's precision column. Quantities use FQtyDecimal, amounts FAmountDecimal
        /// and prices FPriceDecimal. The finished list replaces DecimalControlFieldList as a whole.
        /// </summary>
        protected void SetDecimalControl()
        {
            // 设置小数点控制列
            List<DecimalControlField> list = new List<DecimalControlField>();
            // A new instance is created before each Add. Reusing one object would put the same
            // object in the list several times, and the last settings would apply to all of them.
            DecimalControlField decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FYHQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FYHPZQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FYHAUXQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FSHQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FSHAUXQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FSHSYQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FYCQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FYCAUXQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FTHQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FQtyDecimal";
            decimalField.ByDecimalControlFieldName = "FTHAUXQTY";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FSHAMOUNT";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FYCAMOUNT";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FSHSYAMOUNT";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FAmountDecimal";
            decimalField.ByDecimalControlFieldName = "FTHAMOUNT";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FSHPRICE";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FYCPRICE";
            list.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.DecimalControlFieldName = "FPriceDecimal";
            decimalField.ByDecimalControlFieldName = "FTHPRICE";
            list.Add(decimalField);

            this.ReportProperty.DecimalControlFieldList = list;
        }

        #region 报表显示相关方法
        #region 报表标题

        /// <summary>
        /// 构建报表标题
        /// </summary>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Titles are added only when ShopOrgId is non-empty; otherwise an empty ReportTitles
            // is returned. Organization names are read in the user's locale.
            StringBuilder sbSql = new StringBuilder();
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;
            ReportTitles retTitle = new ReportTitles();
            string ShopOrgIdScope = string.Empty;
            if (GetDataByKey(reportFilter, "ShopOrgId").Length > 0)
            {
                sbSql.AppendLine("select FORGID,FNAME from T_ORG_Organizations_L");
                // The IDs go through ToOrgIdList before being inserted into the SQL text, so only
                // integer values reach the IN list.
                sbSql.AppendLine(string.Format("WHERE FORGID in ({0})", ToOrgIdList(reportFilter["ShopOrgId"].ToString())));
                sbSql.AppendLine(string.Format("AND FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
                var dt = DBUtils.ExecuteDataSet(this.Context, sbSql.ToString()).Tables[0];
                // The first name is taken as it is and later names are appended after a semicolon
                // in query row order. For example, rows A, B, C give "A;B;C".
                ShopOrgIdScope = dt.Rows[0]["FNAME"].ToString();
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    ShopOrgIdScope = string.Format("{0};{1}", ShopOrgIdScope, dt.Rows[i]["FNAME"].ToString());
                }
                retTitle.AddTitle("FPSOrgScope", ShopOrgIdScope);
                retTitle.AddTitle("FBeginDate", GetDataByKey(reportFilter, "BeginDate"));
                retTitle.AddTitle("FEndDate", GetDataByKey(reportFilter, "EndDate"));
                retTitle.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)reportFilter["BeginMaterialId"], (DynamicObject)reportFilter["EndMaterialId"]));

            }
            return retTitle;
        }

        /// <summary>
        /// 获取数据通过Key
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string ToOrgIdList(string value)
        {
            // Same rule as ToIdList: parts that are not integers are dropped, and "0" is returned
            // when none remain.
            List<string> ids = new List<string>();
            foreach (string part in (value ?? string.Empty).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return ids.Count > 0 ? string.Join(",", ids.ToArray()) : "0";
        }

        /// <summary>
        /// Returns the value as a string, or an empty string when the object is null, the value is
        /// null or the text is only whitespace. Callers test Length &gt; 0 to mean "value present".
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取标题显示的范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Presence is decided by Number alone. From A01 (Bolt) to A09 (Nut) gives
            // "A01(Bolt)--A09(Nut)", only a start gives "A01(Bolt)--", and only an end gives
            // "--A09(Nut)". With neither, it returns the localized resource text for "all". An
            // empty Name gives "A01()".
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BOS);
            }
            return result;
        }

        /// <summary>
        /// 当前人是否有订单和合同的金额数据权限
        /// </summary>
        /// <param name="fromId">报表对应业务对象编码</param>
        /// <returns>true 有权限/false 无权限</returns>
        protected bool IsCanViewAmount(string fromId)
        {
            #region 检查权限
            // Gets the permission service, checks the function permission for business object
            // fromId against a fixed permission item ID, and returns only the Passed flag. The
            // service is closed before returning.
            IPermissionService service = ServiceFactory.GetPermissionService(this.Context);
            bool isCanViewAmount = service.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject { Id = fromId }, "1ff7fbd3148440809820b8f039a228a9").Passed;// 权限点:查看订货报表对应的业务对象数据字典的"合同单价、数量和金额"字段
            ServiceFactory.CloseService(service);
            return isCanViewAmount;
            #endregion
        }

        #endregion


        #endregion

        #region 释放临时表

        /// <summary>
        /// 释放临时表，防止重复
        /// </summary>
        protected void DropTmpTbl()
        {
            // Each of the three table names is released in its own call.
            IDBService dbSvr = ServiceHelper.GetService<IDBService>();
            dbSvr.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl });
            dbSvr.DeleteTemporaryTableName(this.Context, new string[] { this.tmpFullRptTbl });
            dbSvr.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptGbTbl });
        }
        #endregion
        #region 重定义条件对象

        /// <summary>
        /// 设置报表过滤条件,进行重写，使锁定的条件在报表头显示出来
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;
            if (!filter.IsRefresh && filter.CustomParams.Count > 1
                 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                DynamicObject parentReportFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }

        }
        #endregion

        #region 订单预留量预测情况报表格式设定
        /// <summary>
        /// 枚举类型
        /// </summary>
        public enum Enu_SummaryBasis
        {
            /// <summary>
            /// 物料分类
            /// </summary>
            KdMtrlType = 1,

            /// <summary>
            /// 按组织
            /// </summary>
            KdMtPsOrg =2,
            
            /// <summary>
            /// 按部门
            /// </summary>
            KdMtMdOrg =3
        }
        #endregion
    }
}
