/*
 * Builds a restaurant food sales summary report on the Kingdee BOS report framework, supplying its
 * column headers, its sum totals and its data rows. When data is requested, the filter's
 * organization, business-day, shift, floor, room, kitchen-department, food-kind, food-group and
 * food ranges, plus a time-of-day window, are written into SQL text. One native SQL batch then
 * aggregates POS_BILL_FoodSalesSummaryRpt_New rows per organization and food into an intermediate
 * table. It copies those rows into the framework's table with a row number in the chosen sort
 * order, and drops the intermediate table. The intermediate table's name is fixed once in
 * Initialize and held in tmpRptTbl, so Initialize must run before any data is built. A user sort
 * string is used only when it parses as plain column names with optional asc or desc.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM;
using IxbeNo.DE.App.BusiAnalysis.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 食品销售汇总报表服务端插件（新）
    /// </summary>
    [Description("食品销售汇总报表服务端插件（新）")]
    public class FoodSalesSummaryRpt_New : FoodSalesSummaryRptCommon
    {
        /// <summary>
        /// 排序语句
        /// </summary>
        private string orderBy;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // All properties are set before base.Initialize runs. DetailReportId names the detail
            // report linked to this summary.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.DetailReportId = "JALMEREN_DE_DA_FoodSalesDetailRpt_New";
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品销售汇总报表", "016003000000305", SubSystemType.RESTAURANT), base.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.IsGroupSummary = true;//是否分组汇总

            this.SetDecimalControl();
            // CreateDataTable assigns tmpRptTbl, which must hold a name before
            // BuilderReportSqlAndTempTable runs; that name is then reused by every data build of
            // this instance.
            this.CreateDataTable();

            base.Initialize();

        }

        /// <summary>
        /// 获取报表标题头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// 获取报表列头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// 执行Sql
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The where fragment replaces any quick filter already on the parameter. GetRptDataSql
            // calls GetWhere again for its own SQL, so this copy serves readers of
            // QuickFilterString, such as GetSetMealFilterString, which starts from the same
            // conditions.
            filter.FilterParameter.QuickFilterString = this.GetWhere(filter);
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 关闭报表事务
        /// </summary>
        public override void CloseReportInstance()
        {
            // DropTmpTbl runs before the base close; the data batch also drops tmpRptTbl at its
            // own end.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        #region Sql Method
        /// <summary>
        /// 获取报表列头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Keys name the columns that GetRptDataSql writes into the result table; every numeric
            // column is declared SqlDecimal.
            ReportHeader header = new ReportHeader();

            // Only the organization caption passes the user's LCID; the other captions use the
            // LocaleValue constructor without it.
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.RESTAURANT), base.Context.UserLocale.LCID));
            header.AddChild("FFoodNumber", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", SubSystemType.RESTAURANT)));
            header.AddChild("FFoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.RESTAURANT)));
            header.AddChild("FFoodKind", new LocaleValue(ResManager.LoadKDString("食品类别", "016003000000307", SubSystemType.RESTAURANT)));
            header.AddChild("FAvgPrice", new LocaleValue(ResManager.LoadKDString("平均单价", "016003000000309", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetAvgPrice", new LocaleValue(ResManager.LoadKDString("净售平均单价", "016003000000309", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("出品数", "016003000000070", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAmt", new LocaleValue(ResManager.LoadKDString("出品金额", "016003000000310", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016003000000072", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016003000000311", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSalesQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016003000000312", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSalesAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016003000000073", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016003000000314", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetSalesQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016003000000315", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNetSalesAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016003000000316", SubSystemType.RESTAURANT)), SqlStorageType.SqlDecimal, true);
            // These remaining captions are literal text rather than ResManager resources.
            header.AddChild("FDiscAmt", new LocaleValue("折扣金额"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAfterDiscAmt", new LocaleValue("折后金额"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvalidQty", new LocaleValue("作废数"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDiscardQty", new LocaleValue("丢弃数"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FGiveQty", new LocaleValue("赠送数"), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMealsQty", new LocaleValue("膳食数"), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// 执行Sql放入临时表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole report SQL goes in as one SqlObject with an empty parameter list, because
            // every filter value is already formatted into the text.
            List<SqlObject> sqlObjs = new List<SqlObject>();

            StringBuilder pivotSqlStr = new StringBuilder();

            pivotSqlStr.AppendLine(this.GetRptDataSql(tableName, filter));
            sqlObjs.Add(new SqlObject($"/*dialect*/{pivotSqlStr.ToString()}", new List<SqlParam>()));

            // The statements run in order: aggregate into tmpRptTbl, copy into tableName, then
            // drop tmpRptTbl.
            DBUtils.ExecuteBatch(this.Context, sqlObjs);
        }

        /// <summary>
        /// 生成临时表名
        /// </summary>
        protected void CreateDataTable()
        {
            // Only a name is fetched here and kept for the instance; the table of that name is
            // made by the SELECT INTO in GetRptDataSql.
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);
        }
        /// <summary>
        /// 获取查询Sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            // Statement one aggregates source rows per organization, food and food kind into
            // tmpRptTbl. Statement two copies them into tableName with a sort-order row number and
            // the net average price. Statement three drops tmpRptTbl.
            StringBuilder sb = new StringBuilder();
            // FAvgPrice is SUM(TotalAmt)/SUM(qty), or 0 when the quantity sum is 0: rows with qty
            // 3 and 1 and totals 30 and 12 give 42/4 = 10.5. FCancelAmt adds abs(TotalAmt) of each
            // row with a non-zero CancelQty. FSalesAmt is the TotalAmt of rows with qty above 0,
            // less that cancelled amount. FNetSalesAmt further subtracts abs(TotalAmt) of rows
            // with FreeQty above 0, and the scheme deduction. FDiscAmt is FNetSalesAmt less
            // FAfterDiscAmt, so net 100 with after-discount 85 gives 15.
            sb.AppendFormat(@"
                select
                a.FOrgID ,
                a.FOrgName ,--组织名称    
                a.FFoodNumber,--食品编号
                a.FFoodName,--食品名称
                a.FFoodKind,--  食品类别
                a.KindNo,--食品类别编码
                case when SUM(a.qty)=0 then 0 else SUM(a.totalamt)/SUM(a.qty) end AS  FAvgPrice,--平均单价
                SUM(a.qty) AS FQty,--下单数量
                SUM(a.TotalAmt) AS FAmt,-- 下单金额
                SUM(abs(a.CancelQty)) FCancelQty,--取消数量
                SUM(Case When ABS(a.CancelQty) > 0 Then abs(a.TotalAmt) Else 0 End) AS FCancelAmt,--取消金额
                SUM(abs(a.qty+a.CancelQty)) AS FSalesQty,--销售数量
                Sum(Case When a.qty > 0 Then (a.TotalAmt) Else 0 End) -Sum(Case When abs(a.CancelQty) > 0 Then abs( a.TotalAmt) Else 0 End) AS  FSalesAmt,--销售总额
                SUM(ISNULL(a.FSCHEMEDEDUCTEDAMT,0)) AS FSCHEMEDEDUCTEDAMT,--优惠金额
                SUM(a.qty+a.CancelQty+a.FreeQty) AS FNetSalesQty,--净售数量
                SUM(Case When(a.qty > 0) Then a.TotalAmt  Else 0 End) - Sum(Case When abs(a.CancelQty)> 0 Then abs(a.TotalAmt) Else 0 End) -Sum(Case When a.FreeQty > 0 Then abs(a.TotalAmt) Else 0 End) -sum(a.FSCHEMEDEDUCTEDAMT) AS  FNetSalesAmt,--净售金额
                SUM(Case When(a.qty > 0) Then a.TotalAmt  Else 0 End) - Sum(Case When abs(a.CancelQty)> 0 Then abs(a.TotalAmt) Else 0 End) -Sum(Case When a.FreeQty > 0 Then abs(a.TotalAmt) Else 0 End) -sum(a.FSCHEMEDEDUCTEDAMT)-(SUM(a.FFoodDiscAmt) + ISNULL(SUM(a.FFeelDiscAmt),0)) AS  FDiscAmt,--折扣金额
                SUM(a.FFoodDiscAmt) + ISNULL(SUM(a.FFeelDiscAmt),0) AS FAfterDiscAmt,--折后金额
                2 AS FPriceDecimal, 
                2 AS FAmountDecimal, 
                2 AS FQtyDecimal, 
                sum(case when a.BLNCTYPE = 'ST09' then a.qty else 0 end) as FGiveQty,
                sum(case when a.BLNCTYPE = 'ST08' then a.qty else 0 end) as FMealsQty,
                sum(case when a.BLNCTYPE = 'ST10' then a.qty else 0 end) as FDiscardQty
                ");
            // SELECT INTO creates tmpRptTbl, so no table of that name may exist yet. The DROP at
            // the end of this batch is what lets the same instance, whose name is fixed in
            // Initialize, build its data again.
            sb.AppendLine(string.Format("INTO {0}", this.tmpRptTbl));
            // The three decimal-place columns are the constant 2. FGiveQty, FMealsQty and
            // FDiscardQty each sum qty only over rows with one BLNCTYPE code, and all other rows
            // add 0.
            sb.AppendLine(@"from POS_BILL_FoodSalesSummaryRpt_New a");

            // Only rows whose FLocaleID equals the user's LCID are read. The remaining conditions
            // are appended after this one, which is why every GetWhere fragment begins with AND.
            sb.AppendFormat("where a.FLocaleID={0}", this.Context.UserLocale.LCID.ToString());
            // Only the time-of-day part of TIMEORDER is compared, as a string in "HH:mm:ss" form
            // (style 8). The filter times are formatted in the same zero-padded 24-hour form with
            // the invariant culture so that the string comparison orders correctly. A
            // start time later than the end time matches no rows, because a window across midnight
            // is not handled.
            sb.AppendFormat(@" and  '{0}' <= CONVERT(varchar(100), a.TIMEORDER, 8) and CONVERT(varchar(100), TIMEORDER, 8)<='{1}'", Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]).ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]).ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            // GetWhere is called again here rather than read back from QuickFilterString; its
            // fragments chain onto the conditions above.
            sb.AppendLine(this.GetWhere(filter));
            // The semicolon ends the aggregate statement so the copy statement can follow in the
            // same batch. KindNo is grouped so the default sort can use it.
            sb.AppendLine(" GROUP BY a.FOrgID ,a.FOrgName,a.FFoodKind,a.FFoodNumber,a.FFoodName,a.KindNo ;");


            //排序语句
            string sortField = "";
            // A sort string that fails to parse falls back to food-kind code ascending, then sales
            // quantity descending, instead of reaching the SQL. Parsing checks only the form, so a
            // well-formed name that is not a column of tmpRptTbl makes the copy statement fail.
            string requestedSort = BuildSortField(filter.FilterParameter.SortString);
            if (requestedSort != null)
            {
                sortField = requestedSort;
            }
            else
            {
                sortField = " KindNo asc,FSalesQty desc ";
            }
            // KSQL_SEQ holds the ROW_NUMBER expression. The numbering lands in FIDENTITYID, so the
            // chosen order is carried as values 1, 2, 3 and onward in the result table.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortField);
            sb.AppendLine("  SELECT FOrgID,FOrgName,FFoodKind,FFoodNumber,FFoodName,FAvgPrice,FQty,FAmt,FCancelQty,FCancelAmt,FSalesQty,FSalesAmt,FMealsQty,FDiscardQty,FGiveQty, ");
            // FNetAvgPrice is derived after aggregation from the group totals, rounded to 2
            // places, and set to 0 when net quantity is 0: net amount 45 over net quantity 4 gives
            // 11.25. KindNo is not copied, but ROW_NUMBER reads tmpRptTbl, so the default sort can
            // still use it.
            sb.AppendLine("  FSCHEMEDEDUCTEDAMT,FNetSalesQty,FNetSalesAmt,ROUND((CASE WHEN FNetSalesQty = 0 THEN 0 ELSE (FNetSalesAmt/FNetSalesQty) END),2) AS FNetAvgPrice,FDiscAmt,FAfterDiscAmt,FPriceDecimal, FAmountDecimal ,FQtyDecimal");
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            sb.AppendLine(string.Format(" {0};", orderBy));
            sb.AppendLine(string.Format("DROP TABLE {0};", tmpRptTbl));



            return sb.ToString();
        }
        /// <summary>
        /// 组装Sql For Where
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Builds the conditions shared by the data SQL and QuickFilterString. Every fragment
            // begins with " AND", so the text must follow an existing condition.
            StringBuilder where = new StringBuilder();

            //过滤条件
            DynamicObject dataFilter = filter.FilterParameter.CustomFilter;

            #region 组织 必录
            // Organization is required: with none selected, 1<>1 makes the report empty. IDs are
            // joined unquoted, so ids 100001 and 100002 give " AND a.FOrgID IN (100001,100002)".
            DynamicObjectCollection FOrgId = dataFilter["FOrgId"] as DynamicObjectCollection;
            if (FOrgId != null && FOrgId.Count > 0)
            {
                where.Append(string.Format(" AND a.FOrgID IN ({0})", string.Join(",", FOrgId.Select(p => p["FOrgId_Id"]))));
            }
            else
            {
                where.Append("  AND 1<>1");
            }
            #endregion

            #region 营业日 非必录
            // A business-day bound is skipped when the filter value is null or reads as "0";
            // either bound may be given alone.
            if (dataFilter["FBeginDate"] != null && dataFilter["FBeginDate"].ToString() != "0")
            {
                where.Append(string.Format(" AND a.FSHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(dataFilter, "FBeginDate"))));
            }

            if (dataFilter["FEndDate"] != null && dataFilter["FEndDate"].ToString() != "0")
            {
                where.Append(string.Format(" AND a.FSHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(dataFilter, "FEndDate"))));
            }
            #endregion

            #region 班次
            // Every range pair below has this form. A bound is added only when GetDataByKey
            // returns a non-empty value, and then the selected object's Number is compared as a
            // quoted string. The begin and end bounds are independent and inclusive.
            if (GetDataByKey(dataFilter, "FBeginPeriodId").Length > 0)
            {
                where.Append(string.Format(" AND a.FNUMBER >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginPeriodId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndPeriodId").Length > 0)
            {
                where.Append(string.Format(" AND a.FNUMBER <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndPeriodId"])["Number"])));
            }
            #endregion

            #region 楼层
            if (GetDataByKey(dataFilter, "FBeginFloorId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFloorNUMBER >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginFloorId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndFloorId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFloorNUMBER <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndFloorId"])["Number"])));
            }
            #endregion

            #region 包房
            if (GetDataByKey(dataFilter, "FBeginRoomId").Length > 0)
            {
                where.Append(string.Format(" AND a.RoomNo >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginRoomId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndRoomId").Length > 0)
            {
                where.Append(string.Format(" AND a.RoomNo <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndRoomId"])["Number"])));
            }
            #endregion

            #region 厨部
            if (GetDataByKey(dataFilter, "FBeginFoodDeptId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFoodDeptNumber >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginFoodDeptId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndFoodDeptId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFoodDeptNumber <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndFoodDeptId"])["Number"])));
            }
            #endregion

            #region 食品类别
            // Food kind is matched on KINDNO, the same code the default sort orders by.
            if (GetDataByKey(dataFilter, "FBeginFoodKindId").Length > 0)
            {
                where.Append(string.Format(" AND a.KINDNO >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginFoodKindId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndFoodKindId").Length > 0)
            {
                where.Append(string.Format(" AND a.KINDNO <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndFoodKindId"])["Number"])));
            }
            #endregion

            #region 食品分组
            if (GetDataByKey(dataFilter, "FBeginFoodGroupId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFoodGroupNumber >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginFoodGroupId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndFoodGroupId").Length > 0)
            {
                where.Append(string.Format(" AND a.FFoodGroupNumber <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndFoodGroupId"])["Number"])));
            }
            #endregion

            #region 食品资料
            // Food bounds compare FOODNO against the Number of the selected food.
            if (GetDataByKey(dataFilter, "FBeginFoodId").Length > 0)
            {
                where.Append(string.Format(" AND a.FOODNO >= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FBeginFoodId"])["Number"])));
            }
            if (GetDataByKey(dataFilter, "FEndFoodId").Length > 0)
            {
                where.Append(string.Format(" AND a.FOODNO <= '{0}'", EscapeSqlValue(((DynamicObject)dataFilter["FEndFoodId"])["Number"])));
            }
            #endregion

            // The organization part always adds text, so the result is never empty.
            return where.ToString();
        }

        /// <summary>
        /// 转义Sql字符串值中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Convert.ToString turns null into an empty string. Each single quote becomes two, so
            // a code A'B is written as 'A''B' and stays one SQL literal.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 解析排序字符串（列名 [asc|desc]，以逗号分隔），格式不符时返回null
        /// </summary>
        /// <param name="sortString"></param>
        /// <returns></returns>
        private static string BuildSortField(string sortString)
        {
            // Null or blank means no requested sort, and the caller uses its default.
            if (string.IsNullOrWhiteSpace(sortString))
            {
                return null;
            }
            List<string> items = new List<string>();
            // Every comma-separated item must parse; one bad item rejects the whole string. A
            // trailing comma leaves an empty item, so it also yields null.
            foreach (string part in sortString.Split(','))
            {
                string[] tokens = part.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // An item is a column name alone, or a name with one direction word; three or more
                // tokens fail.
                if (tokens.Length == 0 || tokens.Length > 2)
                {
                    return null;
                }
                // The name must start with a letter or underscore and hold only letters, digits
                // and underscores, optionally in square brackets, which are stripped:
                // "[FSalesQty]" becomes FSalesQty.
                Match column = Regex.Match(tokens[0], @"^\[?([A-Za-z_][A-Za-z0-9_]*)\]?$");
                if (!column.Success)
                {
                    return null;
                }
                string direction = "";
                if (tokens.Length == 2)
                {
                    // The direction is compared without regard to case but kept as written.
                    if (string.Equals(tokens[1], "asc", StringComparison.OrdinalIgnoreCase) || string.Equals(tokens[1], "desc", StringComparison.OrdinalIgnoreCase))
                    {
                        direction = " " + tokens[1];
                    }
                    else
                    {
                        return null;
                    }
                }
                items.Add(column.Groups[1].Value + direction);
            }
            // "[FSalesQty] DESC, FFoodName" gives " FSalesQty DESC,FFoodName "; the padding spaces
            // keep it apart from the surrounding ORDER BY text.
            return " " + string.Join(",", items) + " ";
        }

        /// <summary>
        /// 定义合计列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Each quantity and amount column gets a SUM total; FAvgPrice and FNetAvgPrice are
            // left out of the list.
            List<SummaryField> list = new List<SummaryField>();

            SummaryField field = new SummaryField("FQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);
            field = new SummaryField("FAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FCancelQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FCancelAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FSchemeDeductedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FNetSalesQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FNetSalesAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FAfterDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FMealsQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FDiscardQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            field = new SummaryField("FGiveQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);

            return list;
        }

        /// <summary>
        /// Builds a filter for a set-meal row. It looks up the FOGNO values recorded against the
        /// parent row's FFoodId in POS_FOODCOMBINE, and the MAINORDERID values of POS_BILLFOOD rows
        /// for that food. It then appends both lists to the parent quick filter, whose receiving
        /// query must use the alias bf.
        /// </summary>
        private string GetSetMealFilterString(FilterParameter parentFilterParm, Dictionary<string, object> currParentRow)
        {
            #region 查询套餐门架id
            StringBuilder sbMealSql = new StringBuilder();
            // The parent row's FFoodId goes into the IN list as it stands, so it may be one id or
            // an already comma-separated list.
            sbMealSql.Append(string.Format(
            @"/*dialect*/
SELECT  FOGNO AS FFoodId                                   
FROM    POS_FOODCOMBINE          
WHERE   FOODID IN ( {0} )
", currParentRow["FFoodId"]));

            DynamicObjectCollection MealFilterCollection = DBUtils.ExecuteDynamicObject(this.Context, sbMealSql.ToString());
            string MealFoodIdFilter = "";
            foreach (DynamicObject data in MealFilterCollection)
            {
                MealFoodIdFilter = MealFoodIdFilter + data["FFoodId"] + ",";
            }
            // Strips the trailing comma: rows 11 and 12 give "11,12," and then "11,12". At least
            // one row is required; with none, Substring(0, -1) throws ArgumentOutOfRangeException.
            MealFoodIdFilter = MealFoodIdFilter.Substring(0, MealFoodIdFilter.Length - 1);
            #endregion

            #region 查单据编号
            // The builder is cleared and reused for the second query.
            sbMealSql.Clear();
            sbMealSql.Append(string.Format(
            @"/*dialect*/
SELECT  MAINORDERID
FROM    POS_BILLFOOD
WHERE   FOODID IN ( {0} )
", currParentRow["FFoodId"]));

            DynamicObjectCollection MainOrderIdCollection = DBUtils.ExecuteDynamicObject(this.Context, sbMealSql.ToString());
            string MainOrderIdFilter = "";
            foreach (DynamicObject data in MainOrderIdCollection)
            {
                MainOrderIdFilter = MainOrderIdFilter + data["MAINORDERID"] + ",";
            }
            // Same trailing-comma removal and same need for at least one row. Repeated MAINORDERID
            // values stay in the list, and IN matches them the same as one.
            MainOrderIdFilter = MainOrderIdFilter.Substring(0, MainOrderIdFilter.Length - 1);
            #endregion

            // Ids are written unquoted. When the parent filter was prepared by
            // BuilderReportSqlAndTempTable, the leading QuickFilterString is the GetWhere
            // condition text.
            return string.Format(" {0} and bf.FoodID IN ( {1} ) and MAINORDERID IN ( {2} ) ", parentFilterParm.QuickFilterString, MealFoodIdFilter, MainOrderIdFilter);
        }
        #endregion
    }
}
