/*
 * Provides two report services for point-of-sale food sales: a shared helper base for a set-meal
 * sales summary and a food sales ranking report. The ranking report builds one dialect SQL
 * statement that aggregates rows of His_POSBillFood_BusinessSum by shop and food, filters them
 * from the user's filter panel and writes them into the framework-supplied temporary table. Each
 * row gets a GUID FROWID and a ROW_NUMBER FIDENTITYID that follows the chosen sort. FCheckBox is
 * read from the filter before the SQL is built, because ViewTable and GroupByString switch on it.
 * Titles, summary columns and decimal precision are supplied through the framework's report
 * overrides.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Helper base for the set-meal sales summary: holds temp-table names and filter state and
    /// offers title, filter-joining and precision helpers. SetFilter is an empty virtual hook for
    /// derived reports.
    /// </summary>
    public class DE_TALNOVEL_SetMealSaleSummaryCommon_New : SysReportBaseService
    {
        #region 控制参数
        protected string tmpRptTbl = string.Empty;    // 报表临时表
        protected string tmpListTbl = string.Empty;   // 报表取数临时表（去重后取数）
        protected string tmpQcpTbl = string.Empty;    // 期初表
        protected string tmpFullTbl = string.Empty;   // 合并表，期初+本期
        protected string moreFilter = string.Empty;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;           // 查看金额权限
        protected string parentFilter = string.Empty;

        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        protected DataTable pageDt;       // 客户端分页请求的列表数据
        protected DateTime beginDate;     // 收发明细表的查询日期 
        protected bool isNoHappenNoShow;  // 不显示未发生业务
        protected bool isNoQtyNoShow;  // 不显示无库存数量
        protected bool isNoBalanceNoShow;  // 不显示无库存金额
        protected DynamicObject StkOrgAcctPeriod;
        protected SendReceiveRptPager pagerParm;
        #endregion

        /// <summary>
        /// Replaces the report's whole DecimalControlFieldList. Each entry pairs a value column
        /// with the column that holds its decimal count: quantities use FQtyDecimal, FAvgPrice uses
        /// FPriceDecimal, and money columns use FAmountDecimal.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FQty";
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCancelQty";
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSalesQty";
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FFreeQty";
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FNetSalesQty";
            decimalControlField.DecimalControlFieldName = "FQtyDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FAvgPrice";
            decimalControlField.DecimalControlFieldName = "FPriceDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCancelAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSalesAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FFreeAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSchemeDeductedAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FNetSalesAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FDiscAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FAfterDiscAmt";
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";
            decimalControlFieldList.Add(decimalControlField);

            base.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }
        
        /// <summary>
        /// Fills the header only when an organisation is set in the custom filter; otherwise it
        /// returns an empty ReportTitles. Dates are shown in short form, and each range pair is
        /// turned into text by GetTitleScrope.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject dy = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();

            //头部赋值
            if (GetDataByKey(dy, "FOrgId").Length > 0)
            {
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dy, "FBeginDate")).ToShortDateString());
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dy, "FEndDate")).ToShortDateString());
                title.AddTitle("FPeriodScope", GetTitleScrope(dy["FBeginPeriodId"] as DynamicObject, dy["FEndPeriodId"] as DynamicObject));
                title.AddTitle("FFloorScope", GetTitleScrope(dy["FBeginFloorId"] as DynamicObject, dy["FEndFloorId"] as DynamicObject));
                title.AddTitle("FRoomScope", GetTitleScrope(dy["FBeginRoomId"] as DynamicObject, dy["FEndRoomId"] as DynamicObject));
                title.AddTitle("FFoodDeptScope", GetTitleScrope(dy["FBeginFoodDeptId"] as DynamicObject, dy["FEndFoodDeptId"] as DynamicObject));
                title.AddTitle("FFoodKindScope", GetTitleScrope(dy["FBeginFoodKindId"] as DynamicObject, dy["FEndFoodKindId"] as DynamicObject));
                title.AddTitle("FFoodGroupScope", GetTitleScrope(dy["FBeginFoodGroupId"] as DynamicObject, dy["FEndFoodGroupId"] as DynamicObject));
                title.AddTitle("FFoodScope", GetTitleScrope(dy["FBeginFoodId"] as DynamicObject, dy["FEndFoodId"] as DynamicObject));
            }

            return title;
        }

        /// <summary>
        /// Returns the key's value as text, or an empty string when the object is null, the value
        /// is null, or it is only whitespace. Callers test Length &gt; 0 on the result to mean
        /// "present".
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string value = string.Empty;
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                value = dy[key].ToString();
            }
            return value;
        }

        /// <summary>
        /// Formats a from/to pair as "Number(Name)". For example, from 01/Hall and to 05/Bar gives
        /// "01(Hall)--05(Bar)". Only a start gives "01(Hall)--", only an end gives "--05(Bar)", and
        /// neither gives the localized "all" text.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strFilter = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strFilter = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strFilter += "--";
                strFilter += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strFilter = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strFilter += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strFilter = "--";
                strFilter += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                strFilter = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.REPORTFORM);
            }
           return strFilter;
        }

        /// <summary>
        /// Joins two filter fragments with AND and wraps only the second in parentheses. For
        /// example, "A=1" and "B=2 OR C=3" give "A=1 \n AND (B=2 OR C=3)". If either fragment is
        /// empty, the other is returned unchanged.
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }

            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// Wraps the value in the ODBC timestamp escape "{ts '...'}" with a 24-hour,
        /// seconds-precision format, so the literal does not depend on the server's culture.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        protected virtual void SetFilter(IRptParams filter)
        {

        }

        /// <summary>
        /// 丢弃临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Only the name in tmpRptTbl is passed to DeleteTemporaryTableName.
            IDBService dbServie = ServiceHelper.GetService<IDBService>();
            dbServie.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl });
        }
    }

    /// <summary>
    /// Food sales ranking report. On SQL Server it fills the report temp table in one SELECT INTO
    /// statement, then hands the rest to the base service.
    /// </summary>
    [Description("食品销售排行报表（新）")]
    public class DE_TALNOVEL_FoodSaleRanking_New : SysReportBaseService
    {
        #region 报表相关
        /// <summary>
        /// Enables group summaries, sets the report name in the user's locale and installs this
        /// class's precision mapping before the base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("食品销售排行报表", base.Context.UserLocale.LCID);
            // 取精度
            SetDecimalControl();
            base.Initialize();

        }
        #endregion

        #region 参数处理

        /// <summary>
        /// Aggregated source query with no WHERE clause. The caller appends the filter and
        /// GroupByString. isnull turns missing values into 0 before summing. The average columns
        /// are guarded against division by zero: sales amount 300 over quantity 12 gives FAvgPrice
        /// 25, and a zero quantity gives 0.
        /// </summary>
        private string ViewTable {
            get {
                StringBuilder sb = new StringBuilder();
                // When FCheckBox is set, FFoodName comes from the summary table and takes part in
                // grouping. Otherwise it is left out here and joined from the food definition
                // afterwards.
                if (FCheckBox)
                {
                    sb.AppendLine("select FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                    sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                    sb.AppendLine("sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FCancelQty,0)) as FCancelQty,");
                    sb.AppendLine("sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                    sb.AppendLine("sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                    sb.AppendLine("sum(isnull(FCancelAmt,0)) as FCancelAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                    sb.AppendLine("sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");
                    sb.AppendLine("case when sum(isnull(FSaleQty,0))=0 then 0 else sum(isnull(FSaleAmt,0))/sum(isnull(FSaleQty,0)) end as FAvgPrice,");
                    sb.AppendLine("case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice");
                    sb.AppendLine("from His_POSBillFood_BusinessSum  ");
                }
                else
                {
                    sb.AppendLine("select FShopID,FOrgName,FFoodNo,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                    sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                    sb.AppendLine("sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FCancelQty,0)) as FCancelQty,");
                    sb.AppendLine("sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                    sb.AppendLine("sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                    sb.AppendLine("sum(isnull(FCancelAmt,0)) as FCancelAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                    sb.AppendLine("sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");
                    sb.AppendLine("case when sum(isnull(FSaleQty,0))=0 then 0 else sum(isnull(FSaleAmt,0))/sum(isnull(FSaleQty,0)) end as FAvgPrice,");
                    sb.AppendLine("case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice");
                    sb.AppendLine("from His_POSBillFood_BusinessSum  ");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Must list exactly the non-aggregated columns that ViewTable selects in the same
        /// FCheckBox branch, or SQL Server rejects the query. FFoodName appears only in the checked
        /// branch, matching ViewTable.
        /// </summary>
        private string GroupByString {
            get {
                StringBuilder sb = new StringBuilder();
                if (FCheckBox)
                {
                    sb.AppendLine(" group by FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,");
                    sb.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                    sb.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");
                }
                else
                {
                    sb.AppendLine(" group by FShopID,FOrgName,FFoodNo,FFoodDeptName,");
                    sb.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                    sb.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Column list of the middle query. It renames FShopID to FOrgId, the default sort key, and
        /// adds a constant FDecimal of 2. SetDecimalControl points every amount and price column at
        /// FDecimal, so they show two decimals.
        /// </summary>
        private string QryString {
            get {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("FShopID as FOrgId,FOrgName,FFoodDeptNo,FFoodDeptName,FFoodNo,FFoodName,FFoodKindName, ");
                sb.AppendLine("FAvgPrice,FSaleQty,FAbsQty,");
                sb.AppendLine("FSaleAmt,FAbsAmt,FDiscountAmt,2 FDecimal");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Builds and runs the SQL only for SQL Server. For any other database type, nothing is
        /// inserted here before the base call.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            bool isMsSql = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isMsSql)
            {
                FilterParameter QFilter = filter.FilterParameter;
                string defaultFROWStr = "FROWID";
                string orderbystr = "FOrgId";
                // FRadioGroup selects the ranking column. EnumCorr maps it to a real column name,
                // and that column is sorted descending.
                string valuesort = GetDataByKey(filter.FilterParameter.CustomFilter, "FRadioGroup");
                string sortEnum = this.EnumCorr(valuesort);
                string str = string.IsNullOrEmpty(sortEnum) ? "" : string.Format("{0} DESC", sortEnum);
                // A client sort string is used only when it passes IsSortString; otherwise the
                // order falls back to FOrgId.
                string rebuiltOrderBy = QFilter.SortString.Length > 0 && IsSortString(QFilter.SortString) ? QFilter.SortString : orderbystr;
                // This must run before ViewTable and GroupByString are read below, since both
                // switch on FCheckBox. Convert.ToBoolean accepts only Boolean text, so an empty
                // filter value raises a FormatException.
                FCheckBox = Convert.ToBoolean(GetDataByKey(filter.FilterParameter.CustomFilter, "FCheckBox"));
                if (FCheckBox)
                {
                    // {4} {5} {6} form the grouped source query. {0} and {1} add a newid() GUID
                    // column named FROWID plus QryString. {2} appends the ROW_NUMBER column, and
                    // {3} is the temp table that SELECT INTO creates.
                    string insertsql = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where {5} {6} ) as T   ) tmp;";
                    // The chosen ranking column is appended after the base order as a DESC key,
                    // e.g. "order by FOrgId,FSaleQty DESC"; when no ranking is picked only the base
                    // order is used.
                    string ksqlOrderBy = string.Format("order by {0}{1}", rebuiltOrderBy, rebuiltOrderBy == "" ? str : (str == "" ? "" : string.Format(",{0}", str)));
                    // ROW_NUMBER is evaluated in the outermost select, so the ORDER BY must use
                    // column names from QryString, such as FOrgId or FSaleQty, not the source
                    // table's FShopID.
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", ksqlOrderBy);
                    insertsql = string.Format(insertsql, defaultFROWStr, QryString, KSQL_SEQ, tableName, ViewTable, this.GetFilterString(filter), GroupByString);
                    // BuildSQLArray turns the single statement into the batch that
                    // ExecuteBatchWithTime runs.
                    DBUtils.ExecuteBatchWithTime(base.Context, this.BuildSQLArray(filter, tableName, insertsql), 1, 300);
                }
                else
                {
                    // Prefix that wraps the grouped query so the food name can be added by
                    // joining. It selects FShopID rather than FOrgId because QryString renames it
                    // one level up.
                    string strHead = " SELECT FShopID,FOrgName,FFoodDeptNo,FFoodDeptName,FFoodNo,fd.FNAME AS FFoodName,FFoodKindName, FAvgPrice,FSaleQty,FAbsQty,FSaleAmt,FAbsAmt,FDiscountAmt FROM ( ";
                    // LEFT JOIN keeps every sales row even when no food definition matches. The
                    // name is taken from the locale 2052 row of POS_FOODDEF_L, matched on shop
                    // (FUSEORGID) and food number.
                    string strTailer = " ) rs LEFT JOIN (SELECT a.FUSEORGID,a.FNUMBER,b.FNAME FROM POS_FOODDEF A INNER JOIN POS_FOODDEF_L B ON A.FOODID = B.FOODID AND B.FLOCALEID = 2052) fd on rs.FShopID = fd.FUSEORGID and rs.FFoodNo = fd.FNUMBER ";

                    // Same shape as the checked branch, with {7} and {8} placing strHead and
                    // strTailer around the grouped query, so the name join runs after aggregation.
                    string insertsql = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {7} {4} where {5} {6} {8} ) as T   ) tmp;";
                    string ksqlOrderBy = string.Format("order by {0}{1}", rebuiltOrderBy, rebuiltOrderBy == "" ? str : (str == "" ? "" : string.Format(",{0}", str)));
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", ksqlOrderBy);
                    insertsql = string.Format(insertsql, defaultFROWStr, QryString, KSQL_SEQ, tableName, ViewTable, this.GetFilterString(filter), GroupByString,strHead,strTailer);
                    DBUtils.ExecuteBatchWithTime(base.Context, this.BuildSQLArray(filter, tableName, insertsql), 1, 300);
                }
            }
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// Maps the radio value, case- and whitespace-insensitively, to a ranking column. For
        /// example, " FSaleCount " becomes FSaleQty. Unknown or empty values give an empty string,
        /// and then no DESC ranking key is added.
        /// </summary>
        private string EnumCorr(string strEnum)
        {
            string str = string.Empty;
            switch (strEnum.Trim().ToLower())
            {
                case "fsalecount":
                    str = "FSaleQty";
                    break;

                case "fsaleamt":
                    str = "FSaleAmt";
                    break;

                case "fdiscountamt":
                    str = "FDiscountAmt";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Accepts only comma-separated column names, optionally dotted, each with an optional ASC
        /// or DESC. "FSaleQty DESC, FOrgId" passes, while anything with other characters such as
        /// semicolons or parentheses fails, and the caller then sorts by FOrgId.
        /// </summary>
        private static bool IsSortString(string sortString)
        {
            const string item = @"\s*[A-Za-z_][A-Za-z0-9_\.]*(\s+(ASC|DESC))?\s*";
            return Regex.IsMatch(sortString, "^" + item + "(," + item + ")*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns the statement as a one-item list, or an empty list for blank SQL. It is virtual
        /// so a derived report can add statements to the batch.
        /// </summary>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> sqlList = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlList.Add(sql);
            }

            return sqlList;
        }

        /// <summary>
        /// Title dates are parsed from the filter text. Each multi-select range is rendered by the
        /// base GetMulFilterString, using the filter key prefix named here.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dy = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dy, "FBeginDate")).ToShortDateString());
            title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dy, "FEndDate")).ToShortDateString());
            title.AddTitle("FFoodScope", this.GetMulFilterString(filter, "FFood"));
            title.AddTitle("FDeptScope", this.GetMulFilterString(filter, "FDept"));
            title.AddTitle("FFoodCategoryScope", this.GetMulFilterString(filter, "FFoodCategory"));
            title.AddTitle("FTimeScope", this.GetMulFilterString(filter, "FTime"));
            title.AddTitle("FFloorScope", this.GetMulFilterString(filter, "FFloor"));
            title.AddTitle("FTableScope", this.GetMulFilterString(filter, "FTable"));
            title.AddTitle("FBillTypeScope", this.GetMulFilterString(filter, "FBillType"));
            return title;
        }

        /// <summary>
        /// Hides the base-class version. It maps the three amount columns and FAvgPrice to
        /// FDecimal, the constant 2 column produced by QryString.
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSaleAmt";
            decimalControlField.DecimalControlFieldName = "FDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FAbsAmt";
            decimalControlField.DecimalControlFieldName = "FDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FDiscountAmt";
            decimalControlField.DecimalControlFieldName = "FDecimal";
            decimalControlFieldList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FAvgPrice";
            decimalControlField.DecimalControlFieldName = "FDecimal";
            decimalControlFieldList.Add(decimalControlField);
            base.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 取筛选条件
        /// </summary>
        protected string GetFilterString(IRptParams filter)
        {
            // The three lists are parallel by position: each label is read from the filter and
            // applied to the field at the same index with the type at that index. Both date labels
            // target FShopDay, as the begin and end bounds. All three lists must keep the same
            // length and order.
            List<string> labelList = new List<string> { "FOrgId", "FBeginDate", "FEndDate", "FDept.Number", "FFoodCategory,Number", "FFood,Number", "FFloor,Number", "FRoom,Number", "FTime,Number", "FBillType,Number" };
            List<string> fieldList = new List<string> { "FShopID", "FShopDay", "FShopDay", "FFoodDeptNo", "FFoodKindNo", "FFoodNo", "FFloorNo", "FRoomNo", "FTimePeriodNo", "FBillTypeNo" };
            List<FieldType> fieldTypeList = new List<FieldType> { FieldType.Number, FieldType.BeginDate, FieldType.EndDate, FieldType.Number, FieldType.Number, FieldType.Number, FieldType.Number, FieldType.Number, FieldType.Number, FieldType.Number };
            return this.GetFilterString(filter, labelList, fieldList, fieldTypeList, true);
        }

        /// <summary>
        /// Quantities and amounts are summed in group totals. FAvgPrice uses LIST because adding
        /// per-row averages would not give a meaningful total price.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> results = new List<SummaryField>();
            SummaryField sf = null;
            sf = new SummaryField("FSaleQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            results.Add(sf);
            sf = new SummaryField("FSaleAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            results.Add(sf);
            sf = new SummaryField("FAbsQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            results.Add(sf);
            sf = new SummaryField("FAbsAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            results.Add(sf);
            sf = new SummaryField("FAvgPrice", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.LIST);
            results.Add(sf);
            return results;
        }

        /// <summary>
        /// Same formatting as in the base helper: "from(name)--to(name)", a half-open form when one
        /// end is missing, or the localized "all" text.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strFilter = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strFilter = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strFilter += "--";
                strFilter += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strFilter = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strFilter += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strFilter = "--";
                strFilter += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                strFilter = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.REPORTFORM);
            }
            return strFilter;
        }

        /// <summary>
        /// Like the base helper, but any exception while reading the key yields an empty string
        /// instead of propagating. Callers therefore treat a failed read the same as a missing
        /// value.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string value = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    value = dy[key].ToString();
                }
            }
            catch
            {
                value = string.Empty;
            }
            return value;
        }

        #endregion

        #region Members
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// Defaults to true but is overwritten from the filter in BuilderReportSqlAndTempTable
        /// before ViewTable or GroupByString are used there.
        /// </summary>
        public bool FCheckBox = true;
        #endregion
    }
}
