/*
 * Builds a SQL Server temp table of per-shop, per-cashier POS totals, with one extra amount column
 * for each settlement type, and describes that table's headers, titles, subtotals and precision to
 * the report base class. BuilderReportSqlAndTempTable drives the flow. It checks the user's group
 * and sort strings, then runs GetPayWayStyle to fill strWhere for the settlement subquery. It then
 * wraps GetQryString's select list around ViewTable's joined view and writes the rows, with a row
 * number, into the given table. CrossBlncTypeInfo is queried once per instance, and its FBlncTypeN
 * aliases are reused by the view, select list, headers, decimal settings and summaries, so those
 * all refer to the same columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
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
    /// Keeps two pieces of per-instance state: strWhere, written by GetPayWayStyle and read by
    /// ViewTable, and crossBlncTypeInfo, filled on first read of CrossBlncTypeInfo.
    /// </summary>
    [Description("收银员汇总报表服务端插件（新）")]
    public class CashierSummaryRpt_New : SysReportBaseService
    {
        public override void Initialize()
        {
            // Names the detail report that is opened from a row of this summary.
            base.ReportProperty.DetailReportId = "JALMEREN_DE_CashierDetailRpt_New";
            base.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("收银员汇总报表", "016003000000109", SubSystemType.BD), base.Context.UserLocale.LCID);
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.IsGroupSummary = true;
            // Reading DecimalControlList touches CrossBlncTypeInfo, so the settlement-type query
            // runs during Initialize and fixes the pivot column set for this instance.
            ReportProperty.DecimalControlFieldList = DecimalControlList;
            base.Initialize();
        }

        /// <summary>
        /// Returns a parenthesised derived table aliased T: POS totals per shop and cashier (a)
        /// left-joined to pivoted settlement amounts (b b). The caller places it after FROM.
        /// </summary>
        private string ViewTable(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            // 过滤条件
            string filterWhere = GetFilterString(filter);
            // 组装视图SQL

            strSql.AppendLine("( select a.* ");
            // Adds the pivot columns from bb after a.*, using the same cached aliases that
            // GetQryString selects, so the outer query can find them by name.
            foreach(var item in CrossBlncTypeInfo.Item1)
            {
                strSql.AppendFormat(",bb.{0}", item.Item2);
            }
            strSql.AppendLine(",bb.FblncTotalAmt ");
            // Subquery a gives one row per shop, org name and cashier, with counts and amounts
            // summed over every matching day row.
            strSql.AppendLine(" from (  select b.FShopID as FOrgID,");
            strSql.AppendLine(" b.FOrgName,b.FCashierNo,b.FCashierName,");
            strSql.AppendLine(" SUM(b.FBillCount) as  FBillCount,");
            strSql.AppendLine(" SUM(b.FBillAmt) as FBillAmt,");
            strSql.AppendLine(" SUM(b.FDebitAmt) as FDebitAmt,");
            strSql.AppendLine(" SUM(b.FCreditAmt) as FCreditAmt,");
            strSql.AppendLine(" SUM(b.FInvAmt) as FInvAmt");

            // The 1=1 lets the filter be appended with a plain "and". When GetFilterString returns
            // an empty string, nothing is appended and the whole table is summed.
            strSql.AppendLine(string.Format(" from His_PosBill_CashierSum b with(nolock) where 1=1 {0} ", (filterWhere == "" ? "" : string.Format(" and {0}", filterWhere))));
            strSql.AppendLine(" group by b.FShopID,b.FOrgName,b.FCashierNo,b.FCashierName) a");
            // Subquery bb pivots settlement amounts per shop and cashier with the CASE sums from
            // CrossBlncTypeInfo.Item2. BAMT rows are excluded from both the pivot columns and
            // FblncTotalAmt.
            strSql.AppendLine(" left join( select FShopID as FOrgID,FCashierNo");
            strSql.Append(CrossBlncTypeInfo.Item2);
            // strWhere must already hold GetPayWayStyle's output at this point, because it is the
            // only filter on the balance table here.
            strSql.AppendLine(",SUM(FSettleAmount) FblncTotalAmt from His_POSBillBalance_CashierSum WHERE FSETTLETYPENO<>'BAMT'  " + strWhere);
            // The left join keeps cashiers that have POS totals but no balance rows. Their
            // settlement columns and FblncTotalAmt come out NULL.
            strSql.AppendLine(" GROUP BY  FShopID,FCashierNo) bb on a.FOrgID=bb.FOrgID and a.FCashierNo=bb.FCashierNo");
            strSql.AppendLine(") as T"); 
            return strSql.ToString();
        }
        /// <summary>
        /// Extra balance-table conditions, each starting with AND. The field is empty until
        /// GetPayWayStyle runs.
        /// </summary>
        private string strWhere = "";

        /// <summary>
        /// 组装报表呈现视图select查询语
        /// </summary>
        /// <param name="groupbyString">排序分组字段</param>
        /// <returns></returns>
        private string GetQryString(string groupbyString)
        {
            StringBuilder strSql = new StringBuilder();
            // When any grouping is given, every amount is summed and the column that
            // is not grouped is filled with a constant, keeping the select list the same shape as
            // the ungrouped branch.
            if (!string.IsNullOrWhiteSpace(groupbyString))
            {
                // This is a substring test on the lowered string. It must agree with the
                // ",FOrgName" that BuilderReportSqlAndTempTable adds to the GROUP BY, or FOrgName
                // would be selected without being grouped.
                if (groupbyString.ToLower().Contains("forgid"))
                {
                    strSql.AppendLine(" FOrgID,FOrgName, ");
                }
                else
                {
                    strSql.AppendLine(" 0 as FOrgID, '' as FOrgName, ");
                }
                // Mirrors the ",FCashierName" that is added to the GROUP BY when the grouping
                // mentions FCashierNo.
                if (groupbyString.ToLower().Contains("fcashierno"))
                {
                    strSql.AppendLine(" FCashierNo,FCashierName, ");
                }
                else
                {
                    strSql.AppendLine(" 0 as FCashierNo,'' as FCashierName, ");
                }
                strSql.AppendLine( "sum(FBillCount) as FBillCount,sum(FBillAmt) as FBillAmt,sum(FDebitAmt) as FDebitAmt,sum(FCreditAmt) as FCreditAmt,sum(FInvAmt) as FInvAmt");
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    strSql.AppendFormat(",sum({0}) as {0}", item.Item2);
                }
                // FDecimal is the constant 2. Every DecimalControlField in DecimalControlList
                // reads it as its precision.
                strSql.AppendLine(",sum(FblncTotalAmt) as FblncTotalAmt,2 FDecimal");
            }
            else
            {
                // Without grouping, the view rows pass through unchanged: one per shop and
                // cashier.
                strSql.AppendLine(" FOrgID,FOrgName, FCashierNo,FCashierName, ");
                strSql.AppendLine("FBillCount,FBillAmt,FDebitAmt,FCreditAmt,FInvAmt");
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    strSql.AppendFormat(",{0}", item.Item2);
                }
                strSql.AppendLine(",FblncTotalAmt,2 FDecimal");
            }
            return strSql.ToString();
        }

        /// <summary>
        /// Only on SQL Server does this build and run the insert into tableName. On any other
        /// database type it goes straight to the base call, and that base call runs in both cases.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            bool blnUsePageFilterSql = Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (blnUsePageFilterSql)
            {
                FilterParameter filtercondition = filter.FilterParameter;

                //报表主键  
                string FROWID = "FROWID";
                //报表主键对应的表（视图)字段 
                string FKeyField = "FOrgID,FCashierNo";

                // A group or sort string that IsColumnList rejects becomes empty. The report then
                // falls back to no grouping, or to sorting by FKeyField.
                string groupbyString = IsColumnList(filtercondition.GroupbyString, false) ? filtercondition.GroupbyString : "";
                string sortString = IsColumnList(filtercondition.SortString, true) ? filtercondition.SortString : "";

                //组装带过滤条件的最外层SQL
                StringBuilder filterExper = new StringBuilder();
                // Example: a groupbyString of "FOrgID" gives " group by FOrgID,FOrgName".
                // GetQryString then selects 0 and '' for the cashier columns and sums the rest, so
                // the table holds one row per org.
                if (groupbyString.Trim() != "")
                {
                    filterExper.Append(string.Format(" group by {0}", groupbyString));
                    if (groupbyString.ToLower().Contains("forgid"))
                    {
                        filterExper.Append(",FOrgName");
                    }
                    if (groupbyString.ToLower().Contains("fcashierno"))
                    {
                        filterExper.Append(",FCashierName");
                    }
                }

                // This must run before ViewTable is evaluated in the string.Format below, because
                // ViewTable reads the strWhere it sets.
                GetPayWayStyle(filter);

                // Placeholders: {0} row key alias, {1} select list, {2} row number expression, {3}
                // target table, {4} view, {5} optional GROUP BY. newid() gives every row a fresh
                // FROWID value.
                string tpSql = @"/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM {4} {5}) tmp;";

                #region 构建可缓存行数据关系的临时表的动态行号 KSQL_SEQ
                //注意 ORDER BY 的排序字段一定要为唯一值，否则对于SqlServer ROW_NUMBER() OVER 是随机排序。
                //如果但在报表取数SQL 有order by 时 ，有可能出现在TSql语法解析异常：
                //在不包含top 或for xml 语句的子句中指定order by 子句时，将忽略order by，来自TSql 视图/内联函数
                //用于生成行的ROW_NUMBER 子表达式 此时需要去掉外围子查询语句的order by 排序字段

                string str_Sort = string.Format("order by {0}", (sortString.Length > 0) ? sortString : FKeyField);
                // Example: a sort of "FBillAmt DESC" gives ROW_NUMBER() OVER(order by FBillAmt
                // DESC) FIDENTITYID. With no sort string, rows are numbered by FOrgID,FCashierNo.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", str_Sort);
                //若有启用缓存行次序的情况下，主键列表值重复时将会引发异常！
                #endregion

                tpSql = string.Format(tpSql, FROWID, GetQryString(groupbyString), KSQL_SEQ, tableName, ViewTable(filter), filterExper.ToString());
                // The batch is whatever BuildSQLArray returns. This class's version returns just
                // the single statement built above.
                DBUtils.ExecuteBatchWithTime(this.Context, BuildSQLArray(filter, tableName, tpSql), 1, 300);

            }
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// Accepts a comma-separated list of plain column names, optionally qualified with dots.
        /// When allowDirection is true, each name may carry ASC or DESC. Null or whitespace input
        /// returns false.
        /// </summary>
        private static bool IsColumnList(string value, bool allowDirection)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            string pattern = allowDirection ? @"^\s*[A-Za-z_][\w.]*(\s+(ASC|DESC))?\s*$" : @"^\s*[A-Za-z_][\w.]*\s*$";
            // Every piece must match, so "FOrgID,,FCashierNo" fails on its empty piece. "FBillAmt
            // desc" passes for a sort string, since case is ignored, but fails for a group string.
            return value.Split(',').All(s => Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase));
        }
        /// <summary>
        /// Wraps the given statement in a list, or returns an empty list when it is blank. A
        /// derived class can override this to add statements around it.
        /// </summary>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql)) { list.Add(sql); }
            return list;
        }
        #region 取数视图;需要持续维护指定的数据类型
        /// <summary>
        /// Builds strWhere for the settlement-balance table from the custom filter's org and date
        /// values, separately from the GetFilterString conditions used on the POS table.
        /// </summary>
        protected void GetPayWayStyle(IRptParams filter)
        {

            StringBuilder where = new StringBuilder();
            DynamicObject customfilter = filter.FilterParameter.CustomFilter;
            if (GetDataByKey(customfilter, "FOrgId").Length > 0)
            {
                // Keeps only pieces that parse as long. For example, "101, 102,abc" becomes
                // "101,102". If no piece parses, the condition becomes IN (NULL), which matches no
                // row.
                string orgIds = string.Join(",", customfilter["FOrgId"].ToString().Split(',').Select(s => s.Trim()).Where(s => { long id; return long.TryParse(s, out id); }));
                where.Append(string.Format(" AND FShopID IN ({0})", orgIds.Length > 0 ? orgIds : "NULL"));
            }
            else
            {
                where.Append("  AND 1<>1");
            }
            // Date values that are empty or "0" are treated as no bound. A set value goes through
            // Convert.ToDateTime and is quoted into the SQL.
            if (GetDataByKey(customfilter, "FBeginDate").Length > 0 && GetDataByKey(customfilter, "FBeginDate") != "0")
            {
                where.Append(string.Format(" AND FSHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(customfilter, "FBeginDate"))));
            }

            if (GetDataByKey(customfilter, "FEndDate").Length > 0 && GetDataByKey(customfilter, "FEndDate") != "0")
            {
                where.Append(string.Format(" AND FSHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(customfilter, "FEndDate"))));
            }
            // Replaces any earlier value, so each build uses only the current filter.
            strWhere = where.ToString();


        }
        /// <summary>
        /// Item1 pairs each settlement type's display name with its column alias. Item2 is the
        /// matching SQL fragment of CASE sums. Null until first read.
        /// </summary>
        private Tuple<List<Tuple<string, string>>, string> crossBlncTypeInfo;
        protected Tuple<List<Tuple<string, string>>, string> CrossBlncTypeInfo
        {
            get
            {
                // Cached for the life of the instance. Settlement types added later appear only in
                // a new instance.
                if (crossBlncTypeInfo == null)
                {
                    // Lists only settlement types that occur in POS_BILLBALANCE, other than BAMT,
                    // ordered by number. The name falls back to the number when the user's locale
                    // has no name row.
                    string strSql = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT' )  order by A.FNUMBER ", Context.UserLocale.LCID);
                    DataTable dt = DBServiceHelper.ExecuteDataSet(Context, strSql).Tables[0];
                    List<Tuple<string, string>> list = new List<Tuple<string, string>>();
                    StringBuilder sb = new StringBuilder();
                    int i = 0;
                    foreach (DataRow r in dt.Rows)
                    {
                        // Aliases follow row order. With two rows, the first is FBlncType0 and the
                        // second is FBlncType1, so an alias names a different type whenever the
                        // set of types changes.
                        list.Add(new Tuple<string, string>(string.Format("{0}", r["FName"]), string.Format("FBlncType{0}", i)));
                        // Single quotes in the settlement number are doubled so the value stays
                        // one SQL string literal inside the CASE.
                        sb.AppendFormat(",sum(case FSettletypeNo when '{1}' then ISNULL(FSettleAmount,0.0) else 0 end) FBlncType{0}", i++, r["BLNCTYPE"].ToString().Replace("'", "''"));
                    }
                    crossBlncTypeInfo = new Tuple<List<Tuple<string, string>>, string>(list, sb.ToString());
                }
                return crossBlncTypeInfo;
            }
        }
        /// <summary>
        /// Returns the WHERE conditions for the POS summary table by mapping each custom filter
        /// field to a table column.
        /// </summary>
        protected string GetFilterString(IRptParams filter)
        {
            FilterParameter parentfilter = filter.GetParentReportFilter();
            // When this report is opened from a parent report, the org filter is replaced with the
            // FSHOPID value from the parent's current row.
            if (parentfilter != null)
            {
                Dictionary<string, object> rowdata = filter.GetParentReportCurrentRow();
                filter.FilterParameter.CustomFilter["FOrgId"] = rowdata["FSHOPID"];

            }
            #region 条件过滤定义
            //过滤条件对应的动态控件属性字段
            List<string> cusFilterFields = new List<string>() { "FOrgId", "FBeginDate", "FEndDate",
                                                               "FBeginCashierId,FNumber","FBeginPeriodId,Number","FBeginFloorId,Number",
                                                                "FBeginRoomId,Number","FBeginStationId,Number","FInvState"}; //多条件用逗号分隔
            //过滤条件对应的数据库字段([视图]表字段)
            List<string> sqlFilterFields = new List<string>() { "FShopID", "FShopDay", "FShopDay","FCashierNo",
                                                               "FTimePeriodNo","FFloorNO","FRoomNO","FStationNo","FInvState"};
            //创建与表单过滤条件列表相对应的字段数据类型
            List<FieldType> filterTypes = new List<FieldType>() { FieldType.BaseData, FieldType.StartDate, FieldType.EndDate, FieldType.BaseData,
                                                                   FieldType.BaseData,FieldType.BaseData,FieldType.BaseData,FieldType.BaseData,FieldType.BaseData};


            #endregion


            // The three lists are matched by position. For example, the second entry maps
            // FBeginDate to FShopDay as a StartDate. Adding a filter needs an entry in all three
            // lists at the same index.
            return this.GetFilterString(filter, cusFilterFields, sqlFilterFields, filterTypes, true);
        }
        /// <summary>
        /// Built fresh on every read: the six fixed amount columns plus every pivot alias, all
        /// taking their precision from the FDecimal column.
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                List<DecimalControlField> lstDecimalControlFields = new List<DecimalControlField>();
                DecimalControlField fDecimalField = null;
                // 设置列精度
                List<string> fields = new List<string>() { "FBillCount", "FBillAmt", "FDebitAmt", "FCreditAmt", "FInvAmt","FblncTotalAmt" };
                foreach (string field in fields)
                {
                    fDecimalField = new DecimalControlField();
                    fDecimalField.ByDecimalControlFieldName = field;
                    fDecimalField.DecimalControlFieldName = "FDecimal";
                    lstDecimalControlFields.Add(fDecimalField);
                }


                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    fDecimalField = new DecimalControlField();
                    fDecimalField.ByDecimalControlFieldName = item.Item2;
                    fDecimalField.DecimalControlFieldName = "FDecimal";
                    lstDecimalControlFields.Add(fDecimalField);
                }
                return lstDecimalControlFields;
            }
        }

        /// <summary>
        /// With no org selected, the base titles are returned. Otherwise date titles use the short
        /// date form, and the scope titles come from the chosen filter ranges.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customfilter = filter.FilterParameter.CustomFilter;
            if (customfilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customfilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles reportTitles = new ReportTitles();
            if (GetDataByKey(customfilter, "FOrgId").Length > 0)
            {


                if (!string.IsNullOrWhiteSpace(GetDataByKey(customfilter, "FBeginDate")) && GetDataByKey(customfilter, "FBeginDate") != "0")
                {
                    reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customfilter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customfilter, "FEndDate")) && GetDataByKey(customfilter, "FEndDate") != "0")
                {
                    reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customfilter, "FEndDate")).ToShortDateString());
                }
                reportTitles.AddTitle("FCashierScope", this.GetMulFilterString(filter, "FBeginCashierId"));
                reportTitles.AddTitle("FPeriodScope", this.GetMulFilterString(filter, "FBeginPeriodId"));
                reportTitles.AddTitle("FFloorScope", this.GetMulFilterString(filter, "FBeginFloorId"));
                reportTitles.AddTitle("FRoomScope", this.GetMulFilterString(filter, "FBeginRoomId"));
                reportTitles.AddTitle("FStationScope", this.GetMulFilterString(filter, "FBeginStationId"));
                reportTitles.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
            }

            return reportTitles;
        }

        /// <summary>
        /// Header keys must equal the column names in the temp table. FOrgID and FDecimal get no
        /// header here.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader head = new ReportHeader();
            var fieldInfo = filter.FilterParameter.ColumnInfo;

            bool isTable = true;

            head.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, isTable);
            head.AddChild("FCashierNo", new LocaleValue(ResManager.LoadKDString("收银员编码", "016032000000624", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, isTable);
            head.AddChild("FCashierName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, isTable);
            head.AddChild("FBillCount", new LocaleValue(ResManager.LoadKDString("账单数", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqlint, isTable);
            head.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("结账金额", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);
            head.AddChild("FDebitAmt", new LocaleValue(ResManager.LoadKDString("客付金额", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);
            head.AddChild("FCreditAmt", new LocaleValue(ResManager.LoadKDString("找赎", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);
            head.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("开票金额", "016032000000625", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);

            // The settlement group, including its FblncTotalAmt child, is added only when at least
            // one settlement type exists. With no types, FblncTotalAmt has no header.
            if (CrossBlncTypeInfo.Item1.Count > 0)
            {
                ListHeader parent = head.AddChild();
                parent.Caption = new LocaleValue(ResManager.LoadKDString("结算方式 ", "016003000000107", SubSystemType.BD));
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    parent.AddChild(item.Item2, new LocaleValue(item.Item1, base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);
                }
                parent.AddChild("FblncTotalAmt", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016032000000658", SubSystemType.BD), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, isTable);
            }


            return head;
        }

        /// <summary>
        /// Turns each summary field into an aggregate expression on its own key, joined by commas.
        /// A summary type not handled by the switch adds nothing.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSql = new StringBuilder();
            foreach (SummaryField summaryField in summaryFields)
            {
                switch (summaryField.SummaryType)
                {
                    case BOSEnums.Enu_SummaryType.SUM:
                        strSql.AppendFormat("SUM({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.COUNT:
                        strSql.AppendFormat("Count(*) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MAX:
                        strSql.AppendFormat("MAX({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MIN:
                        strSql.AppendFormat("MIN({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.AVG:
                        // Averages are rounded to 10 decimal places.
                        strSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", summaryField.Key);
                        strSql.Append(","); // AVG的数值小数位数最大能调整到10位
                        break;
                }
            }
            // Drops the trailing comma. With no fields appended, the length is 0 and Remove(-1, 1)
            // throws ArgumentOutOfRangeException.
            strSql.Remove(strSql.Length - 1, 1);
            return strSql.ToString();
        }

        /// <summary>
        /// Asks for SUM subtotals on the six fixed amount columns and on every pivot column, using
        /// the same aliases as the headers.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            string[] sum = new string[] { "FBillCount", "FBillAmt", "FDebitAmt", "FCreditAmt", "FInvAmt","FblncTotalAmt" };
            SummaryField summaryField = null;
            foreach (string sumField in sum)
            {
                summaryField = new SummaryField(sumField, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }
            foreach (var item in CrossBlncTypeInfo.Item1)
            {
                summaryField = new SummaryField(item.Item2, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }
            return summaryFields;
        }
        /// <summary>
        /// Returns the value as a string, or an empty string when the object, the value or its text
        /// is null or whitespace. Callers test Length &gt; 0 for "set".
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && (!string.IsNullOrWhiteSpace(dy[key].ToString())))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Formats a range as "number(name)--number(name)". Example: only a start of 01 named A
        /// gives "01(A)--". With neither end set, it returns the localized "all" text.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scope = string.Empty;
            if (GetDataByKey(from,"Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name")); 
                scope += "--";
                scope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scope = "--";
                scope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                scope = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BD);
            }
            return scope;
        }
        #endregion
    }
}
