/*
 * Builds a list report of point-of-sale business totals, one row per shop per business day, by
 * writing a SELECT ... INTO statement that fills the framework's temporary table. The statement
 * aggregates a derived table: bill totals from His_PosBillBusiness, room and seat counts from
 * POS_ROOMS, and a pivot of settlement amounts with one column per settlement type. The
 * settlement-type columns are dynamic and come from CrossBlncTypeInfo, which caches its query
 * result in crossBlncTypeInfo. The view SQL, select list, headers, decimal control and summary
 * definitions all read that cache, so they share the same generated names FBlncType0, FBlncType1
 * and so on. PayWayType is the shared trigger: while it holds a selection the next read of
 * CrossBlncTypeInfo re-queries and then clears it, so GetPayWayStyle must run before the SQL is
 * built.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using IxbeNo.FIN.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Enu_SummaryType = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 营业汇总报表
    /// </summary>
    [System.ComponentModel.Description("营业汇总报表—服务端插件（新）")]
    public class BizSummaryRpt_New : SysReportBaseService
    {
        /// <summary>
        /// Comma-separated settlement type numbers taken from the MulBlncType custom filter. A
        /// non-empty value forces CrossBlncTypeInfo to re-query with an IN filter, and that getter
        /// resets it to empty afterwards.
        /// </summary>
        private string PayWayType = "";
        /// <summary>
        /// Cached result of CrossBlncTypeInfo: the display names with generated column names, plus
        /// the pivot SQL fragment. It is null until the first read.
        /// </summary>
        private Tuple<List<Tuple<string, string>>, string> crossBlncTypeInfo;
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            //指定明细报表标识
            base.ReportProperty.DetailReportId = "JALMEREN_DE_DA_BizDetailRpt_New";
            //指定明细报表类型-列表
            base.ReportProperty.DetailReportType = ReportType.REPORT_LIST;
            base.ReportProperty.ReportType = ReportType.REPORT_LIST;
            // The report name is loaded from a localized resource for the user's locale.
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("营业汇总报表", "016003000000109", SubSystemType.DE), this.Context.UserLocale.LCID);
            //输出列中不进行物理汇总统计列的汇总
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.IsGroupSummary = true;
            // Reading DecimalControlList here already runs CrossBlncTypeInfo. At this point
            // PayWayType is still empty, so the cache is filled with every settlement type found
            // in POS_BILLBALANCE.
            base.ReportProperty.DecimalControlFieldList = DecimalControlList;
            base.Initialize(); //必须要的基类方法调用
        }

        /// <summary>
        /// 获取表列基础SQL
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetViewTable(IRptParams filter)
        {
            // The result is a derived table aliased T. It joins three parts: a (per shop/day bill
            // sums), TS (room counts per organization) and bb (per shop/day settlement pivot).
            var sbSql = new StringBuilder();
            // The weekday mapping treats 1 as Sunday, which matches SQL Server's default DATEFIRST
            // of 7. FMONTH is zero-padded to two characters: month 3 gives '003', and RIGHT(...,2)
            // turns that into '03'.
            sbSql.AppendLine("( select a.*, case datepart(weekday, a.FShopDay) when 1 then '日' when 2 then '一' when 3 then '二' when 4 then '三' when 5 then '四' when 6 then '五' when 7 then '六' end as FDateName,RIGHT('00'+CAST(MONTH(a.FShopDay) AS VARCHAR(2)),2) as FMONTH,TS.FTableNumSum,TS.FTableSeatNumSum ");
            // These bb column names must match the aliases in the pivot fragment appended at the
            // bb subquery. Both come from the same cached CrossBlncTypeInfo.
            foreach (Tuple<string, string> t in CrossBlncTypeInfo.Item1)
            {
                sbSql.AppendFormat(",bb.{0}", t.Item2);
            }
            sbSql.AppendLine(",bb.FblncTotalAmt ");
            sbSql.AppendLine(" from (");

            sbSql.AppendLine(" select b.FShopID,");//营业部门
            sbSql.AppendLine(" b.FShopDay,");//营业日期
            sbSql.AppendLine(" b.FOrgNo,");//组织编码
            sbSql.AppendLine(" b.FOrgName,");//组织
            sbSql.AppendLine(" SUM(b.FBillCount) as  FBillCount,");//账单数量
            sbSql.AppendLine(" sum(b.FPersonCount) as FPersonCount,");//用餐人数 
            sbSql.AppendLine(" SUM(b.FBillAmt) as FBillAmt,");//账单金额 消费金额
            sbSql.AppendLine(" SUM(b.FDebitAmt) as FDebitAmt,");//客付金额 
            sbSql.AppendLine(" SUM(b.FCreditAmt) as FCreditAmt,");//找零金额 找赎金额
            sbSql.AppendLine("	SUM(b.FFoodTotalAmt) as FFoodSaleAmt,");//原价食品金额
            sbSql.AppendLine(" SUM(b.FServAmt) as FServAmt,");//服务费
            sbSql.AppendLine("	SUM(b.FRoomAmt) as FRoomAmt,");//房费

            sbSql.AppendLine(" SUM(b.FDiscountAmt) as FDiscountAmt,");//优惠金额
            sbSql.AppendLine(" SUM(b.FTakingAmt) as FTakingAmt,");//营收金额
            sbSql.AppendLine(" SUM(b.FNotTakingAmt) as FNotTakingAmt,");//非营收金额


            sbSql.AppendLine(" SUM(b.FInvAmt) as FInvAmt,");//开票金额
            sbSql.AppendLine(" SUM(b.FTakeOutFavourableAmt) as FTakeOutFavourableAmt,");//平台优惠
            sbSql.AppendLine(" SUM(b.FTakeOutCommissionAmt) as FTakeOutCommissionAmt,");//平台提成
            sbSql.AppendLine(" SUM(b.FZfbsxf) as FZfbsxf,");//支付宝手续费
            sbSql.AppendLine(" SUM(b.FWxsxf) as FWxsxf");//微信手续费


            // Only this inner query carries the user filter, so organization, date range, period,
            // floor, room and invoice state limit the bill sums.
            sbSql.AppendLine(" from His_PosBillBusiness b with(nolock)");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(GetFilterString(filter));
            // Grouping gives one row per shop and business day. FOrgNo and FOrgName are included
            // so they can be selected without aggregation.
            sbSql.AppendLine(" group by b.FShopID,b.FShopDay,b.FOrgNo,b.FOrgName");
            sbSql.AppendLine(" )");
            // TS counts rooms and sums PERSONNUM per organization with no date filter, so every
            // day row of a shop gets the same table and seat totals. Shops without rooms get NULL
            // here, which the ratio columns guard with ISNULL.
            sbSql.AppendLine(" a LEFT JOIN(SELECT FUSEORGID,COUNT(*) FTableNumSum, SUM(PERSONNUM) FTableSeatNumSum ");
            sbSql.AppendLine(" FROM POS_ROOMS with(nolock) GROUP BY FUSEORGID)TS ON a.FShopID=TS.FUSEORGID");
            // bb has no date or organization filter of its own. The LEFT JOIN on shop and day
            // narrows it to the days present in a. Rows with settlement type 'BAMT' are excluded
            // from both the pivot columns and FblncTotalAmt.
            sbSql.AppendLine(" left join( select FShopID,FShopDay");
            sbSql.Append(CrossBlncTypeInfo.Item2);
            sbSql.AppendLine(",SUM(FSettleAmount) FblncTotalAmt from His_POSBillBalance_BusinessSum with(nolock) WHERE FSETTLETYPENO<>'BAMT' ");
            sbSql.AppendLine("GROUP BY  FShopID,FShopDay) bb on a.FShopID=bb.FShopID and a.FShopDay=bb.FShopDay");
            sbSql.AppendLine(") as T");
            return sbSql.ToString();
        }

        /// <summary>
        /// Select list applied over T with groupFileds. Its grouping has the same grain as a, so
        /// each SUM normally covers a single shop/day row and the ratios are per day.
        /// </summary>
        private string QryString
        {

            get
            {
                var columnStr = new StringBuilder();
                columnStr.AppendLine("FShopID as FOrgId ");
                columnStr.AppendLine(",FOrgNo ");
                columnStr.AppendLine(",FOrgName ");
                columnStr.AppendLine(",FShopDay ");
                columnStr.AppendLine(",FMONTH ");
                columnStr.AppendLine(",FDateName ");
                columnStr.AppendLine(",Sum(FBillCount) as FBillCount");
                columnStr.AppendLine(",Sum(FPersonCount) as FPersonCount");
                columnStr.AppendLine(",Sum(FFoodSaleAmt) as FFoodSaleAmt");
                columnStr.AppendLine(",Sum(FServAmt) as FServAmt");
                columnStr.AppendLine(",Sum(FRoomAmt) as FRoomAmt");
                columnStr.AppendLine(",Sum(FTableSeatNumSum) as FTableSeatNumSum");
                columnStr.AppendLine(",Sum(FTableNumSum) as FTableNumSum");
                columnStr.AppendLine(",Sum(FDiscountAmt) as FDiscountAmt");
                columnStr.AppendLine(",Sum(FBillAmt) as FBillAmt");
                columnStr.AppendLine(",Sum(FDebitAmt) as FDebitAmt");
                columnStr.AppendLine(",Sum(FCreditAmt) as FCreditAmt");
                columnStr.AppendLine(",Sum(FInvAmt) as FInvAmt");
                columnStr.AppendLine(",Sum(FTakingAmt) as FTakingAmt");
                columnStr.AppendLine(",Sum(FNotTakingAmt) as FNotTakingAmt");
                columnStr.AppendLine(",Sum(FTakeOutFavourableAmt) as FTakeOutFavourableAmt");
                columnStr.AppendLine(",Sum(FTakeOutCommissionAmt) as FTakeOutCommissionAmt");
                columnStr.AppendLine(",Sum(FZfbsxf) as FZfbsxf");
                columnStr.AppendLine(",Sum(FWxsxf) as FWxsxf");
                // FAvgAmt is the bill amount per person. For example, 600 over 4 persons gives
                // 150, and zero or null persons gives 0 instead of a division error.
                columnStr.AppendLine(",(case when Sum(isnull(FPersonCount,0))=0 then 0 else Sum(FBillAmt)/Sum(FPersonCount) end) as FAvgAmt");
                columnStr.AppendLine(",(case when Sum(isnull(FBillCount,0))=0 then 0 else Sum(FBillAmt)/Sum(FBillCount) end )  as FSingleAmt");
                // Persons are converted to decimal so the division is not integer division. For
                // example, 30 persons over 40 seats gives 0.75 rather than 0.
                columnStr.AppendLine(",(case when Sum(ISNULL(FTableSeatNumSum,0))=0 then 0 else Sum(CONVERT(decimal(10),FPersonCount)) /Sum(FTableSeatNumSum) end)  as FAttendance");
                // FRockOverRate is bills per table minus one, floored at zero. For example, 25
                // bills on 10 tables gives 1.5, and 8 bills on 10 tables gives -0.2, which becomes
                // 0.
                columnStr.AppendLine(",(CASE Sum(ISNULL(FTableNumSum,0)) WHEN 0 THEN 0 ELSE ( CASE WHEN Sum(CONVERT(DECIMAL(10), FBillCount)) / Sum(FTableNumSum) -1 < 0 THEN 0 ELSE Sum(CONVERT(DECIMAL(10), FBillCount)) / Sum(FTableNumSum) -1 END) END) as FRockOverRate");

                foreach (Tuple<string, string> t in CrossBlncTypeInfo.Item1)
                {
                    // The select list sums each dynamic settlement column under its own name so
                    // the header keys match.
                    columnStr.AppendFormat(",Sum({0}) as {0}", t.Item2);
                }
                // FDecimal is a constant 2 on every row. It is the precision column referenced by
                // each entry in DecimalControlList.
                columnStr.AppendLine(",Sum(FblncTotalAmt) as FblncTotalAmt,2 FDecimal");
                return columnStr.ToString();
            }
        }

        /// <summary>
        /// 创建报表SQL及临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The temporary table is only filled here on the MS_SQL_Server database type. The
            // base call below runs in every case.
            if (this.Context.DatabaseType == DatabaseType.MS_SQL_Server)
            {
                //取过滤条件
                FilterParameter reportFilterParameter = filter.FilterParameter;
                //系统主键
                string KSQL_ID = "FROWID";
                // Default ordering when the user set no sort. It uses the alias FOrgId because
                // ROW_NUMBER is evaluated over tmp, where FShopID has been renamed.
                string SortString = "FOrgId,FShopDay";
                // This must list every non-aggregated column of QryString. Adding a plain column
                // to the select list without adding it here makes the statement invalid.
                string groupFileds = "Group by FShopID,FOrgNo,FOrgName,FShopDay,FMONTH,FDateName";
                // This must run before QryString and GetViewTable are read, so that a
                // settlement-type selection from the filter reaches CrossBlncTypeInfo before the
                // cache is used.
                GetPayWayStyle(filter);
                // Placeholders: {0} is the FROWID key filled by newid(), {1} the select list, {2}
                // the row-number expression, {3} the temporary table, {4} the derived view and {5}
                // the GROUP BY.
                string sql = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM {4} {5}) tmp;";

                // A user sort string is used inside the OVER clause, so it must name columns as
                // they exist in tmp, such as FOrgId rather than FShopID.
                string orderBy = string.Format("order by {0}", reportFilterParameter.SortString.Length > 0 ? reportFilterParameter.SortString : SortString);
                // The expression is kept in the inherited KSQL_SEQ and is also written into the
                // statement as FIDENTITYID.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderBy);
                // Arguments are evaluated left to right. QryString therefore triggers any pending
                // re-query and clears PayWayType, and GetViewTable then reuses the same cached
                // columns, so both parts agree on FBlncType names.
                sql = string.Format(sql, KSQL_ID, QryString, KSQL_SEQ, tableName,
                    GetViewTable(filter), groupFileds);
                // The statement list from BuildSQLArray runs as one batch with a 300 second
                // timeout.
                DBUtils.ExecuteBatchWithTime(this.Context, this.BuildSQLArray(filter, tableName, sql), 1, 300);  // 超时时间为300s
            }
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 构建批量执行的SQL语句
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            // Returns the given statement as a one-item list, or an empty list when sql is null or
            // whitespace. The method is virtual so a derived report can supply a different list.
            List<string> sqlList = new List<string>() { };
            if (!string.IsNullOrWhiteSpace(sql))
                sqlList.Add(sql);
            return sqlList;
        }

        protected void GetPayWayStyle(IRptParams filter)
        {
            // The selection is only read when the report is opened on its own. In a drill-down
            // from a parent report, PayWayType keeps its current value.
            var parentfilter = filter.GetParentReportFilter();
            if (parentfilter == null)
            {
                // For example, a value like "01,02" later becomes the condition IN ('01','02') in
                // CrossBlncTypeInfo.
                PayWayType = filter.FilterParameter.CustomFilter["MulBlncType"].ToString();
            }
        }


        /// <summary>
        /// 获取结算方式明细列，不考虑年月日的过滤条件
        /// 返回结构是Tuple<List<Tuple<名称,列名>>,列定义字符串>
        /// </summary>
        protected Tuple<List<Tuple<string, string>>, string> CrossBlncTypeInfo
        {
            get
            {
                // Re-queries when nothing is cached yet, or when a settlement-type selection is
                // pending. Otherwise the cached columns are returned unchanged.
                if (crossBlncTypeInfo == null || !string.IsNullOrEmpty(PayWayType))
                {
                    // Lists settlement types that occur in POS_BILLBALANCE, excluding 'BAMT'. Each
                    // name falls back to the number when no localized name exists, and ordering by
                    // number keeps the column indexes stable for the same set of types.
                    string sqlStr = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT' ) {1}  order by A.FNUMBER ",
                    this.Context.UserLocale.LCID, string.IsNullOrEmpty(PayWayType) ? string.Empty : string.Format("  AND  A.FNUMBER IN ({0}) ", "'" +
                    PayWayType.Replace("'", "''").Replace(",", "','") + "'")
                    );
                    DataTable result = DBServiceHelper.ExecuteDataSet(this.Context, sqlStr).Tables[0];
                    List<Tuple<string, string>> _BillType = new List<Tuple<string, string>>();
                    StringBuilder sb = new StringBuilder();
                    // An empty result leaves both lists empty. The view then has no pivot columns,
                    // only FblncTotalAmt.
                    int index = 0;
                    foreach (DataRow r in result.Rows)
                    {
                        _BillType.Add(new Tuple<string, string>(string.Format("{0}", r["FName"]), string.Format("FBlncType{0}", index)));
                        // index++ increments only after the value is used, so the pivot column and
                        // the name tuple added just above both use the same number. For example,
                        // the first row yields FBlncType0 in both.
                        sb.AppendFormat(",sum(case FSettletypeNo when '{1}' then ISNULL(FSettleAmount,0.0) else 0 end) FBlncType{0}", index++, r["BLNCTYPE"]);
                    }
                    crossBlncTypeInfo = new Tuple<List<Tuple<string, string>>, string>(_BillType, sb.ToString());
                    // Clearing the selection lets later reads in the same run, such as headers and
                    // summaries, reuse this result instead of querying again.
                    PayWayType = "";
                }

                return crossBlncTypeInfo; ;
            }
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        protected string GetFilterString(IRptParams filter)
        {
            //营业日期添加时进行了自动查询汇总表，故汇总表的统计时期在更换日期时，需要将
            //父报表的获取到的date值传递到这里供过滤使用。

            var parentfilter = filter.GetParentReportFilter();
            // In a drill-down, the organization and both dates are overwritten with the clicked
            // parent row's values, so the query covers that single shop and day.
            if (parentfilter != null)
            {
                var rowdata = filter.GetParentReportCurrentRow();
                filter.FilterParameter.CustomFilter["FOrgId"] = rowdata["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = rowdata["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = rowdata["FShopDay"];
            }

            // The three lists are parallel and must stay aligned by position: filter key, target
            // column, and filter type. FBeginDate and FEndDate both map to FShopDay, typed as the
            // start and end of a date range.
            List<string> fields = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginPeriodId,Number", "FBeginFloorId,Number", "FBeginRoomId,Number", "FInvState" };
            List<string> alias = new List<string>() { "FShopID", "FShopDay", "FShopDay", "FTimePeriodNo", "FFloorNO", "FRoomNO", "FInvState" };
            List<FieldType> fieldType = new List<FieldType>() { FieldType.FString, FieldType.FBeginDate, FieldType.FEndDate, FieldType.FString, FieldType.FString, FieldType.FString, FieldType.FString };

            // Delegates to the inherited overload, which turns the aligned lists into the
            // condition text placed after WHERE in GetViewTable.
            return this.GetFilterString(filter, fields, alias, fieldType, true);
        }

        /// <summary>
        /// 设置要进行小数位数控制的列
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                List<DecimalControlField> dcList = new List<DecimalControlField>();
                DecimalControlField field = null;
                List<string> stringTypeFields = new List<string>() { "FBillCount", "FPersonCount", "FFoodSaleAmt", "FServAmt", "FRoomAmt",
                "FDiscountAmt", "FBillAmt", "FDebitAmt", "FCreditAmt",  "FInvAmt", "FTakingAmt", "FNotTakingAmt",
                "FAvgAmt", "FSingleAmt","FAttendance","FRockOverRate",
                "FTakeOutFavourableAmt","FTakeOutCommissionAmt","FZfbsxf","FWxsxf","FblncTotalAmt" };
                // Each fixed numeric column is tied to FDecimal, the constant 2 produced by
                // QryString.
                foreach (string field1 in stringTypeFields)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = field1;
                    field.DecimalControlFieldName = "FDecimal";
                    dcList.Add(field);
                }

                // The dynamic settlement columns get the same precision control as the fixed
                // columns.
                foreach (Tuple<string, string> t in CrossBlncTypeInfo.Item1)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = t.Item2;
                    field.DecimalControlFieldName = "FDecimal";
                    dcList.Add(field);
                }
                return dcList;
            }
        }

        /// <summary>
        /// 报表标题信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var fltParam = filter.FilterParameter.CustomFilter;

            //门店为空时，不显示标题行上的信息
            if (fltParam["FOrgId"] == null || string.IsNullOrWhiteSpace(fltParam["FOrgId"].ToString()))
            {
                // Without a shop in the filter, the base titles are returned and none of the
                // filter-specific titles below are added.
                return base.GetReportTitles(filter);
            }
            ReportTitles rptTitle = new ReportTitles();

            if (this.GetDataByKey(fltParam, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(fltParam, "FBeginDate")))
                {
                    // Dates are shown in the short date format of the current culture.
                    rptTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(fltParam, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(fltParam, "FEndDate")))
                {
                    rptTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(fltParam, "FEndDate")).ToShortDateString());
                }
                // Period, floor, room and invoice-state selections are turned into display text by
                // inherited helpers.
                rptTitle.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));
                rptTitle.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                rptTitle.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                rptTitle.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
            }

            return rptTitle;
        }

        /// <summary>
        /// 表头列信息
        /// </summary>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Every key added here must match a column alias produced by QryString in the
            // temporary table.
            ReportHeader header = new ReportHeader();
            var columnInfo = filter.FilterParameter.ColumnInfo;

            header.AddChild("FOrgNo", new LocaleValue(ResManager.LoadKDString("组织编号", "016032000000621", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织名称", "016032000000622", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000623", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FMONTH", new LocaleValue(ResManager.LoadKDString("月份", "016032000000624", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FDateName", new LocaleValue(ResManager.LoadKDString("星期", "016032000000625", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FBillCount", new LocaleValue(ResManager.LoadKDString("账单数（TC）", "016032000000662", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FPersonCount", new LocaleValue(ResManager.LoadKDString("人数", "016032000000633", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FFoodSaleAmt", new LocaleValue(ResManager.LoadKDString("原价食品金额", "016032000000641", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FServAmt", new LocaleValue(ResManager.LoadKDString("服务费", "016032000000642", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRoomAmt", new LocaleValue(ResManager.LoadKDString("房费", "016032000000643", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("结账金额", "016032000000648", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDiscountAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016032000000644", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDebitAmt", new LocaleValue(ResManager.LoadKDString("客付金额", "016032000000649", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCreditAmt", new LocaleValue(ResManager.LoadKDString("找赎", "016032000000650", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("开票金额", "016032000000653", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTakingAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016032000000654", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNotTakingAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016032000000655", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAvgAmt", new LocaleValue(ResManager.LoadKDString("人均消费", "016032000000663", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSingleAmt", new LocaleValue(ResManager.LoadKDString("单均消费（AC）", "016032000000670", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAttendance", new LocaleValue(ResManager.LoadKDString("上座率", "016032000000671", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRockOverRate", new LocaleValue(ResManager.LoadKDString("翻台率", "016032000000672", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            header.AddChild("FTakeOutFavourableAmt", new LocaleValue(ResManager.LoadKDString("商家活动支出费", "016032000000683", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTakeOutCommissionAmt", new LocaleValue(ResManager.LoadKDString("平台服务费", "016032000000684", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FZfbsxf", new LocaleValue(ResManager.LoadKDString("支付宝手续费", "016032000000685", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FWxsxf", new LocaleValue(ResManager.LoadKDString("微信手续费", "016032000000686", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // The dynamic settlement columns are titled with their localized names and placed
            // between the fixed columns and FblncTotalAmt.
            foreach(var t in CrossBlncTypeInfo.Item1)
            {
                header.AddChild(t.Item2, new LocaleValue(t.Item1, this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            } 
            header.AddChild("FblncTotalAmt", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016032000000658", SubSystemType.DE), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// 定制的统计SQL,需要在此返回定制的统计SQL
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds a comma-separated list of aggregate expressions for the total rows, one
            // expression per summary field.
            StringBuilder sbSummaryColumn = new StringBuilder();
            foreach (SummaryField summaryField in summaryFields)
            {
                //根据用户设置的合计方案组装统计列的合计SQL语句
                switch (summaryField.SummaryType)
                {
                    case Enu_SummaryType.NOTSUMMARY:
                        // Ratios are recomputed from summed parts instead of added up. For
                        // example, days of 600/4 and 300/2 give 900/6 = 150, not 300. Any other
                        // NOTSUMMARY key adds nothing.
                        if (summaryField.Key == "FAvgAmt")
                        {
                            sbSummaryColumn.AppendFormat("{0}", string.Format(@"case when isnull(sum(FPersonCount),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FPersonCount),0) end AS {0}", summaryField.Key));
                            sbSummaryColumn.Append(",");
                        }
                        else if (summaryField.Key == "FAttendance")
                        {
                            // Both operands are converted to DECIMAL(23,2) so the attendance total
                            // is a decimal division.
                            sbSummaryColumn.AppendFormat("{0}", string.Format(@"case when isnull(sum(FTableSeatNumSum),0) = 0 then 0 else isnull(CONVERT(DECIMAL(23,2),sum(FPersonCount)),0)/ isnull(CONVERT(DECIMAL(23,2),sum(FTableSeatNumSum)),0) end AS {0}", summaryField.Key));
                            sbSummaryColumn.Append(",");
                        }
                        else if (summaryField.Key == "FSingleAmt")
                        {
                            sbSummaryColumn.AppendFormat("{0}", string.Format(@"case when isnull(sum(FBillCount),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FBillCount),0) end AS {0}", summaryField.Key));
                            sbSummaryColumn.Append(",");
                        }
                        break;
                    case Enu_SummaryType.SUM:
                        sbSummaryColumn.AppendFormat("SUM({0}) AS {0}", summaryField.Key);
                        sbSummaryColumn.Append(",");
                        break;
                    case Enu_SummaryType.COUNT:
                        sbSummaryColumn.AppendFormat("Count(*) AS {0}", summaryField.Key);
                        sbSummaryColumn.Append(",");
                        break;
                    case Enu_SummaryType.MAX:
                        sbSummaryColumn.AppendFormat("MAX({0}) AS {0}", summaryField.Key);
                        sbSummaryColumn.Append(",");
                        break;
                    case Enu_SummaryType.MIN:
                        sbSummaryColumn.AppendFormat("MIN({0}) AS {0}", summaryField.Key);
                        sbSummaryColumn.Append(",");
                        break;
                    case Enu_SummaryType.AVG:
                        // Used here for FRockOverRate, which is averaged across rows. For example,
                        // 1.5 and 0.5 give 1.0.
                        sbSummaryColumn.AppendFormat("ROUND(AVG({0}),10) AS {0}", summaryField.Key);//放大10位小数保证精度
                        sbSummaryColumn.Append(",");
                        break;
                    default:
                        break;
                }
            }
            // Drops the trailing comma. This relies on at least one expression having been
            // appended, which the SUM fields listed in GetSummaryColumnInfo provide.
            sbSummaryColumn.Remove(sbSummaryColumn.Length - 1, 1);
            return sbSummaryColumn.ToString();
        }

        /// <summary>
        /// 汇总字段处理,用于指定需要参加统计的列，以及相应的合计方式
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            // Plain amounts and counts are totalled with SUM.
            string[] sumStrArray = new string[] { "FBillCount", "FPersonCount", "FFoodSaleAmt", "FServAmt", "FRoomAmt",
                "FDiscountAmt", "FBillAmt", "FDebitAmt", "FCreditAmt", 
               "FInvAmt", "FTakingAmt", "FNotTakingAmt","FTakeOutFavourableAmt","FTakeOutCommissionAmt","FZfbsxf","FWxsxf","FblncTotalAmt" };

            // These ratios are marked NOTSUMMARY so that GetSummaryColumsSQL recomputes each one
            // from its summed components.
            string[] sumAvgArray = new string[] { "FAvgAmt", "FSingleAmt", "FAttendance" };

            string[] avgArray = new string[] { "FRockOverRate" };

            SummaryField field = null;
            foreach (string s in sumStrArray)
            {
                field = new SummaryField(s, Enu_SummaryType.SUM);
                summaryFields.Add(field);
            }
            // Every dynamic settlement column is also summed, using the same names as the select
            // list and headers.
            foreach (Tuple<string, string> t in CrossBlncTypeInfo.Item1)
            {
                field = new SummaryField(t.Item2, Enu_SummaryType.SUM);
                summaryFields.Add(field);
            }

            foreach (string ss in sumAvgArray)
            {
                field = new SummaryField(ss, Enu_SummaryType.NOTSUMMARY);
                summaryFields.Add(field);
            }
            foreach (string ss in avgArray)
            {
                field = new SummaryField(ss, Enu_SummaryType.AVG);
                summaryFields.Add(field);
            }

            //交叉列的统计需要拼装复杂的合计SQL，可以通过重写GetSummaryColumsSQL生成定制的合计SQL
            return summaryFields;
        }
    }
}
