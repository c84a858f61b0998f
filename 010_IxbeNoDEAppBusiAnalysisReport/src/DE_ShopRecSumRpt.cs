/*
 * Builds a summary report of shop receipts and returns. For each delivery organization, receiving
 * organization, receiving department and warehouse it shows the bill count, amount, amount
 * including tax and cost amount. Initialize creates a detail temporary table, and
 * BuilderReportSqlAndTempTable then sends one batch to the database. The batch starts with the
 * inherited detail SQL, with the placeholders filled from the filter, and then a two-level GROUP
 * BY reads the detail table into the framework's result table. The filter's custom fields are
 * turned into WHERE fragments, and its advanced filter text has field names swapped for aliased
 * columns. Closing the report instance drops the temporary tables.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;
using IxbeNo.SCM.App.Core;
using IxbeNo.SCM.Contracts;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 包含的工具方法
    /// </summary>
    public class DE_ShopRecSumRptCommon : DE_ShopRecRptCommon
    {
        #region 字段
        protected DataTable pageDt;
        protected DateTime beginDate;
        /// <summary>
        /// 无发生额不显示
        /// </summary>
        protected bool isNoHappenNoShow = false;
        /// <summary>
        /// 无数量不显示
        /// </summary>
        protected bool isNoQtyNoShow = false;
        /// <summary>
        /// 无余额不显示
        /// </summary>
        protected bool isNoBalanceNoShow = false;
        /// <summary>
        /// 库存组织和库存组织会计期间
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;
        /// <summary>
        /// 分页类
        /// </summary>
        protected AppGoodsSumRptPager pagerParm;
        #endregion

        #region 精度处理

        /// <summary>
        /// Tells the framework which precision column rounds each numeric output column. Quantity
        /// precision rounds the bill count, and amount precision rounds the three amount columns.
        /// </summary>
        protected void SetDecimalControl()
        {
           
            // A new DecimalControlField is created for every mapping, because each list entry must
            // be a separate object. Reusing one instance would leave several entries pointing at
            // the last values set.
            List<DecimalControlField> decimalFldList = new List<DecimalControlField>();
            DecimalControlField dcf = new DecimalControlField();

            // FQtyDecimal and FAmountDecimal are carried through to the result table as MAX values
            // by GetRptDataSql, so each summary row has a precision value these mappings can read.
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FBillCount";
            decimalFldList.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FAMOUNT";
            decimalFldList.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FALLAMOUNT";
            decimalFldList.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FCOSTAMOUNT";
            decimalFldList.Add(dcf);

            // Replaces any decimal control list set earlier on the report property.
            this.ReportProperty.DecimalControlFieldList = decimalFldList;
        }

        #endregion

        #region 创建筛选标题

        /// <summary>
        /// Builds the title values shown above the grid: the date range, plus the material group
        /// and warehouse ranges formatted by GetTitleScrope.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject filterData = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();

            // Titles are added only when a stock organization is chosen. With no stock
            // organization the report returns no rows (see GetWhere), and the titles stay empty.
            if (GetDataByKey(filterData, "StockOrgId").Length > 0) {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterData, "BeginDate")).ToShortDateString());
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterData, "EndDate")).ToShortDateString());
                titles.AddTitle("FMaterialGroupScope", GetTitleScrope(filterData["BeginMaterialGroup"] as DynamicObject, filterData["EndMaterialGroup"] as DynamicObject));
                titles.AddTitle("FStockScope", GetTitleScrope(filterData["BeginStockId"] as DynamicObject, filterData["EndStockId"] as DynamicObject));
            }
            return titles;
        }
        #endregion

        #region 变量
        /// <summary>
        /// 报表内容当属单据的明细数据列表
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        /// <summary>
        /// 报表分级显示的临时表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        /// <summary>
        /// 查出来的期初临时表
        /// </summary>
        protected string tmpQcpTbl = string.Empty;
        /// <summary>
        /// 补齐后的临时表
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 更多条件SQL
        /// </summary>
        protected string moreFilter = string.Empty;

        protected string stockOrgId = string.Empty;
        /// <summary>
        /// 汇总生成方案里面的库存组织id
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>
        /// 是否有金额查看权限
        /// </summary>
        protected bool canViewAmount = true;
        /// <summary>
        /// 父级筛选条件
        /// </summary>
        protected string parentFilter = string.Empty;
        /// <summary>
        /// 物料辅助属性描述集合
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// 库存组织对应的日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        #endregion



    }

    /// <summary>
    /// The server-side report plug-in. It reuses the shared fields and helpers, and produces one
    /// row per organization, department and warehouse from the detail temporary table.
    /// </summary>
    [Description("门店收/退货统计表服务端插件"), DisplayName("门店收/退货统计表")]
    public class DE_ShopRecSumRpt : DE_ShopRecSumRptCommon
    {
        #region 字段

        /// <summary>
        /// 汇总排序
        /// </summary>
        private string sumOrderby = string.Empty;

        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;

        private string tSummaryTable = string.Empty;

        private List<SqlObject> lstSql2 = new List<SqlObject>();

        private List<SqlObject> lstSql = new List<SqlObject>();
        /// <summary>
        /// 临时SQL
        /// </summary>
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();

        #endregion
        /// <summary>
        /// 只显示汇总
        /// </summary>
        private bool onlyShowSummary;

        /// <summary>
        /// 摘要显示
        /// </summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
        private DynamicObject custFilter;
        private string orderBy;

        private DataTable dtTemp = new DataTable();
        private string tmpRptDetailTbl = "#TEMPDetailTbl";

        /// <summary>
        /// Configures a normal grouped report and registers the precision columns. It also creates
        /// the detail temporary table before the base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportName = new LocaleValue("配送出/退货统计表", base.Context.UserLocale.LCID);
            // Each ID column is shown through its matching name column. The SELECT in
            // GetRptDataSql therefore outputs both the ID and the NAME column for these four
            // fields.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDORGID", "FCDORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECORGID", "FRECORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECDEPTID", "FRECDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
            this.ReportProperty.SimpleAllCols = false;
            // This must run here so that tmpRptTbl already holds a table name when GetRptDataSql
            // builds its FROM clause.
            SetDecimalControl();
            CreateDetailDataTable();
            base.Initialize();
        }


        /// <summary>
        /// 创建明细的临时表(收退货统计表)
        /// </summary>
        private void CreateDetailDataTable()
        {
            
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // A fresh temporary table name is created for each report instance. It is kept in
            // tmpRptTbl for the whole life of the instance.
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);
            // Calls the inherited overload that takes a table name; it is not a recursive call to
            // this parameterless method.
            this.CreateDetailDataTable(tmpRptTbl);
        }



        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        protected override DataTable GetReportData(IRptParams filter)
        {
            // Only defers to the base implementation.
            return base.GetReportData(filter);
        }

        /// <summary>
        /// The framework passes in the name of the result table. All of the report's SQL runs here
        /// against that name.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            SetRptData(tableName, filter);
        }

        #region 关闭报表释放资源
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // The report's temporary tables are dropped before the base cleanup runs.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        #endregion

        /// <summary>
        /// 创建报表显示模版
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // The first six columns are text dimensions. The four numeric columns registered after
            // them carry the summable flag, and they match the columns summed in
            // GetSummaryColumnInfo.
            ReportHeader header = new ReportHeader();

            header.AddChild("FCDORGID", new LocaleValue("配送组织", base.Context.UserLocale.LCID));
            header.AddChild("FRECORGID", new LocaleValue("收货组织", base.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTNO", new LocaleValue("收货部门编码", base.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTID", new LocaleValue("收货部门名称", base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKNO", new LocaleValue("仓库编码", base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKID", new LocaleValue("仓库名称", base.Context.UserLocale.LCID));

            // Column keys must match the aliases produced by GetRptDataSql, otherwise the grid
            // cannot bind them.
            header.AddChild("FBILLCOUNT", new LocaleValue("单据数量", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FALLAMOUNT", new LocaleValue("价税合计", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
          

            return header;
        }


        /// <summary>
        /// The whole generated script is wrapped in a single SqlObject with no parameters. The
        /// detail SQL and the summary SELECT INTO therefore run in one batch, in order.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // 业务步骤
            List<SqlObject> lstSqlObj = new List<SqlObject>();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSqlObj.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, lstSqlObj);
        }

        /// <summary>
        /// 生成报表汇总数据的SQL
        /// </summary>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            string sql = "";
            StringBuilder builder = new StringBuilder();

            // The inherited detail SQL contains literal placeholder tokens. Each token is replaced
            // by plain text substitution; a token that is absent is simply left alone.
            sql = GetRptDetailDataSql(filter);
            // The same basic WHERE text is used for both the receipt and the return parts. Only
            // the advanced filters come from separate methods.
            sql = sql.Replace("{RECGetWhere(filter)}", GetWhere(filter));
            sql = sql.Replace("{RECGetAdvancedWhere(filter)}", RECGetAdvancedWhere(filter));
            sql = sql.Replace("{MRGetWhere(filter)}", GetWhere(filter));
            sql = sql.Replace("{MRGetAdvancedWhere(filter)}", MRGetAdvancedWhere(filter));
            builder.AppendLine(sql);

            //排序
            sumOrderby = "FCDORGID, FRECORGID, FRECDEPTNAME ";
            // A sort string supplied by the grid replaces the default order and is placed in ORDER
            // BY as it stands. FIDENTITYID then numbers the rows in that order.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = filter.FilterParameter.SortString;
            }
            // KSQL_SEQ is an inherited field. The ROW_NUMBER expression becomes the FIDENTITYID
            // column of the result table.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // The outer SELECT INTO creates tableName, so that table must not exist before this
            // batch runs.
            builder.AppendLine(" SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            builder.AppendLine(" FSTOCKID, FSTOCKNO, FSTOCKNAME,FBILLCOUNT,FAMOUNT,FALLAMOUNT,FCOSTAMOUNT,FPriceDecimal,FAmountDecimal,FQtyDecimal, ");
            builder.AppendLine(" FORDER,FSUMSORT");
            builder.AppendLine(string.Format(" , {0} INTO {1} ", KSQL_SEQ, tableName));
            builder.AppendLine(" FROM");
            builder.AppendLine(" (");
            builder.AppendLine("      SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            builder.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME, ");
            // COUNT(FBILLNO) counts the bill-level rows produced by the inner query. For example,
            // bill A with lines of 100 and 50 and bill B with one line of 30, all in the same
            // department and warehouse, become inner rows of 150 and 30. The outer level then
            // gives FBILLCOUNT 2 and FAMOUNT 180.
            builder.AppendLine("      COUNT(FBILLNO) AS FBILLCOUNT, SUM(FAMOUNT) AS FAMOUNT, SUM(FALLAMOUNT) AS FALLAMOUNT, SUM(FCOSTAMOUNT) AS FCOSTAMOUNT,");
            builder.AppendLine("      MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
            builder.AppendLine("      MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
            builder.AppendLine("      FROM");
            builder.AppendLine("      (");

            // The inner level collapses the detail lines to one row per bill number within each
            // dimension group, turning null amounts into 0 before summing.
            builder.AppendLine("\t        SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            builder.AppendLine("\t        FSTOCKID, FSTOCKNO, FSTOCKNAME,  FBILLNO,");
            builder.AppendLine("\t        SUM(ISNULL(FAMOUNT,0)) AS FAMOUNT, SUM(ISNULL(FALLAMOUNT,0)) AS FALLAMOUNT, SUM(ISNULL(FCOSTAMOUNT,0)) AS FCOSTAMOUNT, ");
            builder.AppendLine("\t        MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
            builder.AppendLine("\t        MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
            // The script built from GetRptDetailDataSql comes earlier in the same batch, so it
            // runs before this SELECT reads tmpRptTbl.
            builder.AppendLine($" FROM {tmpRptTbl}");
            builder.AppendLine("\t        GROUP BY FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            builder.AppendLine("\t        FSTOCKID, FSTOCKNO, FSTOCKNAME,");
            builder.AppendLine("\t        FAmountDecimal, FORDER, FSUMSORT, FBILLNO");

        

            builder.AppendLine("      ) A");
            // The outer grouping drops FBILLNO, so the bills are counted and summed per delivery
            // organization, receiving organization, department and warehouse.
            builder.AppendLine("      GROUP BY FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME,");
            builder.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME");
            builder.AppendLine(" ) B");
            return builder.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a SQL string literal. A null value
            // is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的ID串整理为数值ID列表
        /// </summary>
        private static string SqlIdList(string value)
        {
            // Keeps only the parts that parse as long values. For example, " 101, abc,202" becomes
            // "101,202".
            List<string> ids = new List<string>();
            foreach (string part in (value ?? string.Empty).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // When no part parses, "0" is returned so the IN list is never empty. An empty input
            // therefore gives "IN (0)".
            return ids.Count > 0 ? string.Join(",", ids) : "0";
        }

        /// <summary>
        /// Builds the basic WHERE fragment from the custom filter. Each condition starts with AND,
        /// so it can be appended after an existing WHERE clause.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder builder = new StringBuilder();
            DynamicObject customParam = filter.FilterParameter.CustomFilter;

            if (GetDataByKey(customParam, "StockOrgId").Length > 0)
            {
                // The stock organization IDs are cleaned by SqlIdList before being placed in the
                // IN list.
                builder.AppendLine($" AND TS.FSTOCKORGID IN ({SqlIdList(customParam["StockOrgId"].ToString())})");
                // The upper bound is the day after the end date, using a strict less-than. Rows at
                // any time on the end day itself are therefore still included.
                builder.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(customParam, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customParam, "EndDate")).ToShortDateString()));
            }
            else
            {
                // With no stock organization chosen, this always-false condition makes the query
                // return no rows.
                builder.AppendLine($" AND 1<>1");
            }
            // An "_id" value of "0" means the bound was not chosen. Otherwise the department
            // number of the chosen object is compared, so the range works on codes, not on IDs.
            if (customParam[$"BeginDeptId_id"].ToString() != "0")
            {
                builder.AppendLine($" AND TDEPT.FNUMBER >= '{SqlText(((DynamicObject)customParam["BeginDeptId"])["Number"].ToString())}'");
            }
            if (customParam[$"EndDeptId_id"].ToString() != "0")
            {
                builder.AppendLine($" AND TDEPT.FNUMBER <= '{SqlText(((DynamicObject)customParam["EndDeptId"])["Number"].ToString())}'");
            }
            // Warehouse bounds follow the same rule as the department bounds, using the warehouse
            // number.
            if (customParam[$"BeginStockId_id"].ToString() != "0")
            {
                builder.AppendLine($" AND TSTK.FNUMBER >= '{SqlText(((DynamicObject)customParam["BeginStockId"])["Number"].ToString())}'");
            }
            if (customParam[$"EndStockId_id"].ToString() != "0")
            {
                builder.AppendLine($" AND TSTK.FNUMBER <= '{SqlText(((DynamicObject)customParam["EndStockId"])["Number"].ToString())}'");
            }

            // "ALL" is matched without regard to case and adds no condition. Any other status
            // value is escaped and compared exactly.
            if (customParam["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                builder.AppendLine($" AND TS.FDOCUMENTSTATUS = '{SqlText(customParam["DocumentStatus"].ToString())}'");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Turns the grid's advanced filter text into SQL for the receipt part by renaming report
        /// field names to the aliased table columns.
        /// </summary>
        private string RECGetAdvancedWhere(IRptParams filter)
        {
            string advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            // The renaming is plain, case-sensitive text replacement, applied in this order to
            // every occurrence in the filter string.
            advancedWhere = advancedWhere.Replace("FDate", "TS.FDATE");
            advancedWhere = advancedWhere.Replace("FCDORGNO", "TORG.FNUMBER");
            advancedWhere = advancedWhere.Replace("FCDORGNAME", "TORGL.FNAME");
            advancedWhere = advancedWhere.Replace("FRECORGNO", "TORG_R.FNUMBER");
            advancedWhere = advancedWhere.Replace("FRECORGNAME", "TORGL_R.FNAME");
            advancedWhere = advancedWhere.Replace("FRecDeptNo", "TDEPT.FNUMBER");
            advancedWhere = advancedWhere.Replace("FRecDeptName", "TDEPTL.FNAME");
            advancedWhere = advancedWhere.Replace("FStockNo", "TSTK.FNUMBER");
            advancedWhere = advancedWhere.Replace("FStockName", "TSTKL.FNAME");
            // An empty filter yields an empty string. Otherwise the text is prefixed with AND so
            // it can follow the basic WHERE fragment.
            if (advancedWhere != "")
            {
                advancedWhere = " AND " + advancedWhere;
            }
            return advancedWhere;
        }

        /// <summary>
        /// Does the same renaming for the return part, mapping the same field names to the same
        /// aliases as RECGetAdvancedWhere.
        /// </summary>
        private string MRGetAdvancedWhere(IRptParams filter)
        {
            string advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            advancedWhere = advancedWhere.Replace("FDate", "TS.FDATE");
            advancedWhere = advancedWhere.Replace("FCDORGNO", "TORG.FNUMBER");
            advancedWhere = advancedWhere.Replace("FCDORGNAME", "TORGL.FNAME");
            advancedWhere = advancedWhere.Replace("FRECORGNO", "TORG_R.FNUMBER");
            advancedWhere = advancedWhere.Replace("FRECORGNAME", "TORGL_R.FNAME");
            advancedWhere = advancedWhere.Replace("FRecDeptNo", "TDEPT.FNUMBER");
            advancedWhere = advancedWhere.Replace("FRecDeptName", "TDEPTL.FNAME");
            advancedWhere = advancedWhere.Replace("FStockNo", "TSTK.FNUMBER");
            advancedWhere = advancedWhere.Replace("FStockName", "TSTKL.FNAME");
            if (advancedWhere != "")
            {
                advancedWhere = " AND " + advancedWhere;
            }
            return advancedWhere;
        }

        #region 报表汇总列
        /// <summary>
        /// Group subtotals and the grand total sum the bill count and the three amount columns.
        /// These are the same columns that the header marks as summable.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            SummaryField field = new SummaryField("FBILLCOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);
            field = new SummaryField("FAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);
            field = new SummaryField("FALLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);
            field = new SummaryField("FCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);
            return lstSummaryField;
        }
        #endregion
    }
}
