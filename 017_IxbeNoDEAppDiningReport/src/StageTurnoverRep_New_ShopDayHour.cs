/*
 * Builds an hour-by-hour turnover report for the selected shops over a date range, reading from
 * the per-shop, per-day, per-hour summary table POS_BILL_StageTurnoverRep_ShopDayHour.
 * BuilderReportSqlAndTempTable runs three steps in one transaction. CreateTmpTbl creates two
 * session temp tables and stores their names in the two fields. InsertTmpTbl aggregates the source
 * rows, derives running totals, averages and percentages, and pads the hours that have no data.
 * SendDataToSysTbl copies the result into the table the platform supplies. Titles and summary
 * columns are built from the filter separately and do not touch the temp tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Dining.Report.Biz;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 新营业额统计报表(按时段统计) hour
    /// </summary>
    [Description("新时段营业额报告_新_hour")]
    public class StageTurnoverRep_New_ShopDayHour : NewReportBase
    {
        /// <summary>
        /// Name of the main session temp table as returned by CreateSessionTemplateTable; empty
        /// until CreateTmpTbl runs, and both InsertTmpTbl and SendDataToSysTbl read it.
        /// </summary>
        private string tmpRptTbl = string.Empty;

        /// <summary>
        /// Name of the shop-by-hour grid table; CreateTmpTable also uses it as the DataTable name,
        /// so the bulk insert writes into this table.
        /// </summary>
        private string tmpShopsTbl = string.Empty;

        public override void Initialize()
        {
            base.Initialize();
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            //默认开启合计行
            this.ReportProperty.IsGroupSummary = true;
            // Registers the amount columns that take their precision from F_BHR_UnitDecimal, which
            // InsertTmpTbl fills with 2.
            this.SetDecimalControl();
        }

        /// <summary>
        /// 设置报表标题
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// 合计字段
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only the additive counts and amounts are summed; averages, running totals and
            // percentages are left out because adding them across hours gives no meaningful
            // figure.
            List<SummaryField> list = new List<SummaryField>();
            list.Add(new SummaryField("F_BHR_ATurnover", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)); //折后金额
            list.Add(new SummaryField("F_BHR_TradingTime", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //交易次数
            list.Add(new SummaryField("F_BHR_TheNumber", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //用餐人数
            list.Add(new SummaryField("F_BHR_TSTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //堂食交易次数
            list.Add(new SummaryField("F_BHR_TSAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //堂食金额
            list.Add(new SummaryField("F_BHR_WMTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //微商城交易次数
            list.Add(new SummaryField("F_BHR_WMAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //微商城金额
            list.Add(new SummaryField("F_BHR_WDTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //外送交易次数
            list.Add(new SummaryField("F_BHR_WDAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));  //外送金额
            return list;
        }

        /// <summary>
        /// 构建报表数据，为避免跨数据库访问问题，采用临时表方式处理
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">输出结果：表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // All three steps share one Required scope, so the inserts are committed only if
            // Complete is reached, that is, when no step has thrown.
            using (KDTransactionScope transScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Must run first, because it sets the temp table names that the next two calls
                // read.
                this.CreateTmpTbl();// 辅助临时表创建
                this.InsertTmpTbl(filter);
                this.SendDataToSysTbl(filter, tableName);
                transScope.Complete();
            }
        }

        /// <summary>
        /// 报表标题赋值条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportTitles BuildRptTitle(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customWhereParams = filter.FilterParameter.CustomFilter;
            //组织名称
            reportTitles.AddTitle("F_BHR_OrgId", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name")));
            //组织编码
            reportTitles.AddTitle("F_BHR_OrgNumber", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number")));
            //日期区间
            DateTime startTime = Convert.ToDateTime(customWhereParams["F_BHR_Starttime"]).Date;
            // Date drops the time part, so the titles show only the day, in the same yyyy-MM-dd
            // form that InsertTmpTbl uses to filter.
            DateTime endTime = Convert.ToDateTime(customWhereParams["F_BHR_EndTime"]).Date;
            reportTitles.AddTitle("F_BHR_Starttime", startTime.ToString("yyyy-MM-dd"));
            reportTitles.AddTitle("F_BHR_EndTime", endTime.ToString("yyyy-MM-dd"));
            return reportTitles;
        }

        /// <summary>
        /// 创建辅助临时表
        /// </summary>
        private void CreateTmpTbl()
        {
            IDBService iService = ServiceHelper.GetService<IDBService>();
            StringBuilder strSql = new StringBuilder();
            #region 主报表临时表
            // Only the column list is built here; CreateSessionTemplateTable takes it with a
            // logical name and returns the actual table name.
            strSql.AppendLine(" ( ");
            // NEWID gives every row a unique key, including the padding rows that InsertTmpTbl
            // adds without setting this column.
            strSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            strSql.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");
            // Summed from the source rows, this count is the divisor for F_BHR_AvgATurnover and
            // F_BHR_TCAmountPercent.
            strSql.AppendLine("     SHOPDAYHourCount  INT NOT NULL DEFAULT(0), "); //统计任务表上的班次用于计算时段的门店数,因为统计是按门店-截日-时段一条一条的，核算门店日班时比较麻烦，全部放到统计任务表上，更方便
            strSql.AppendLine("     F_BHR_OrgId  INT DEFAULT (0), ");
            strSql.AppendLine("     Hour int NOT NULL, ");
            strSql.AppendLine("     F_BHR_ORGNO NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     F_BHR_ORGNAME NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     F_BHR_TimeTnterval NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     F_BHR_Time NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     F_BHR_ATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_TradingTime  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_SUMTradingTime  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_AvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_SumATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // The percentages are stored as text that already ends in '%', and padding rows keep
            // the '0.00%' default.
            strSql.AppendLine("     F_BHR_AmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");
            strSql.AppendLine("     F_BHR_TCAmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");
            strSql.AppendLine("     F_BHR_TheNumber INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_SumTheNumber INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_PerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_SumPerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_SumAvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_TSTC  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_TSAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_WMTC  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_WMAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_WDTC  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine("     F_BHR_WDAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // Defaults to 2 so padding rows get the same precision that the aggregate insert
            // writes explicitly.
            strSql.AppendLine("     F_BHR_UnitDecimal INT NOT NULL DEFAULT(2) ");
            strSql.AppendLine(" ); ");
            tmpRptTbl = DBUtils.CreateSessionTemplateTable(this.Context, "TmpStageTurnoverReport", strSql.ToString());
            #endregion
            #region 子报表临时表
            strSql.Clear();
            strSql.AppendLine(" ( ");
            // Column names and types must match the DataTable from CreateTmpTable, because the
            // bulk insert maps the columns by name.
            strSql.AppendLine("     F_BHR_OrgId INT NOT  NULL, ");
            strSql.AppendLine("     F_BHR_ORGNO NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     F_BHR_ORGNAME NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     hour INT NOT NULL ");
            strSql.AppendLine(" ); ");
            tmpShopsTbl = DBUtils.CreateSessionTemplateTable(this.Context, "TmpStageTurnoverShopsReport", strSql.ToString());
            #endregion
        }
        /// <summary>
        /// 设置报表精度
        /// </summary>
        private void SetDecimalControl()
        {
            // Each entry ties one amount column to F_BHR_UnitDecimal; a new amount column shown in
            // the report needs its own entry here to get the same rounding.
            List<DecimalControlField> innerItems = new List<DecimalControlField>();
            DecimalControlField dcField = null;
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_ATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_AvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_PerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumAvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_TSAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_WMAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_WDAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            dcField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumPerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal",
            };
            innerItems.Add(dcField);
            this.ReportProperty.DecimalControlFieldList = innerItems;
        }

        /// <summary>
        /// 填充临时表数据
        /// </summary>
        /// <param name="filter"></param>
        private void InsertTmpTbl(IRptParams filter)
        {
            //获取前端传递参数
            //取筛选的门店和时间
            var filterOrgId = filter.FilterParameter.CustomFilter["FOrgId"] as DynamicObjectCollection;
            List<DynamicObject> orgsId = new List<DynamicObject>();
            // A null or empty selection leaves orgsId empty, so no padding rows are created later.
            if (filterOrgId != null && filterOrgId.Any())
            {
                orgsId.AddRange(filterOrgId.Select(org => org["FOrgId"] as DynamicObject));
            }
            var customWhereParams = filter.FilterParameter.CustomFilter;
            DateTime startTime = Convert.ToDateTime(customWhereParams["F_BHR_Starttime"]).Date;
            DateTime endTime = Convert.ToDateTime(customWhereParams["F_BHR_EndTime"]).Date;
            StringBuilder sbRptSql = new StringBuilder();
            // The same base helper used for the titles supplies the organisation ids, which are
            // joined into the SQL IN list.
            IList<string> muliteOrgIds = GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            string muliteOrgId = string.Join(",", muliteOrgIds);
            // Sums the source rows per organisation and hour across every shop day in the range;
            // the range is inclusive at both ends. For example, hour 9 on three days with turnover
            // 100, 150 and 50 becomes one row with 300. Hours with no source rows produce no row
            // here.
            sbRptSql.AppendFormat(@"/*dialect*/
                                insert into {0}(
                                F_BHR_OrgId,F_BHR_ORGNO,F_BHR_ORGNAME,Hour,SHOPDAYHourCount,F_BHR_TheNumber,F_BHR_ATurnover,F_BHR_UnitDecimal,F_BHR_TradingTime,F_BHR_TSTC,
                                F_BHR_TSAmount,F_BHR_WDTC,F_BHR_WDAmount,F_BHR_WMTC,F_BHR_WMAmount
                                )
                                select a.F_BHR_OrgId,a.F_BHR_ORGNO,a.F_BHR_ORGNAME,a.hour,sum(a.SHOPDAYHourCount),
                                sum(a.F_BHR_TheNumber),sum(a.F_BHR_ATurnover),2,sum(F_BHR_TradingTime),
                                sum(a.F_BHR_TSTC),sum(a.F_BHR_TSAmount),sum(a.F_BHR_WDTC),sum(a.F_BHR_WDAmount),sum(a.F_BHR_WMTC),sum(a.F_BHR_WMAmount)
                                from  POS_BILL_StageTurnoverRep_ShopDayHour a
                                where a.F_BHR_OrgId in ({1}) 
                                and a.shopday between '{2}' and '{3}'
                                group by a.F_BHR_OrgId,a.F_BHR_ORGNO,a.F_BHR_ORGNAME,a.hour
                                ", tmpRptTbl, muliteOrgId, startTime.ToString("yyyy-MM-dd"), endTime.ToString("yyyy-MM-dd")).AppendLine();
            DBUtils.Execute(this.Context, sbRptSql.ToString());

            sbRptSql.Clear();
            // Fills the derived columns. Subquery t joins the table to itself on the same
            // organisation with b.hour <= a.hour, which gives running totals from the earliest
            // hour up to the current one. For example, hours 9, 10 and 11 with turnover 100, 200
            // and 300 give SumATurnover values of 100, 300 and 600. t_orgsum holds the
            // organisation's total over all hours, so hour 10 gets AmountPercent 200/600*100 =
            // 33.33%. Every division is guarded by a zero check that yields 0 or '0.00%'.
            sbRptSql.AppendFormat(@"/*dialect*/              
                                update a set  a.F_BHR_SUMTradingTime=t.F_BHR_SUMTradingTime,a.F_BHR_SumATurnover=t.F_BHR_SumATurnover,a.F_BHR_SumTheNumber=t.F_BHR_SumTheNumber,
                                a.F_BHR_TimeTnterval=convert(varchar(2), a.hour)+':00-'+convert(varchar(2), a.hour+1)+':00',a.F_BHR_Time=convert(varchar(2), a.hour)+':00',
                                a.F_BHR_AvgATurnover=(case when a.SHOPDAYHourCount=0 then 0 else a.F_BHR_ATurnover/a.SHOPDAYHourCount end),
                                a.F_BHR_AmountPercent=(case when a.F_BHR_ATurnover=0 or t_orgsum.sumAmount=0 then '0.00%' else convert(varchar(10),Convert(decimal(18,2),a.F_BHR_ATurnover/t_orgsum.sumAmount*100))+'%' end),
                                a.F_BHR_TCAmountPercent=(case when a.F_BHR_TradingTime=0 or a.SHOPDAYHourCount=0 then '0.00%' else convert(varchar(10),Convert(decimal(18,2),(convert(decimal(18,2),a.F_BHR_TradingTime)/a.SHOPDAYHourCount*100)))+'%' end),
                                a.F_BHR_PerCapAmount=(case when a.F_BHR_ATurnover=0 or a.F_BHR_TheNumber=0 then 0 else a.F_BHR_ATurnover/a.F_BHR_TheNumber end),
                                a.F_BHR_SumAvgATurnover=(case when t.F_BHR_SUMTradingTime=0 or t.F_BHR_SumATurnover=0 then 0 else t.F_BHR_SumATurnover/t.F_BHR_SUMTradingTime end),
                                a.F_BHR_SumPerCapAmount=(case when t.F_BHR_SumATurnover=0 or t.F_BHR_SumTheNumber=0 then 0 else t.F_BHR_SumATurnover/t.F_BHR_SumTheNumber end)
                                from {0} a
                                inner join
                                (
                                select a.F_BHR_OrgId,a.hour,sum(b.F_BHR_TradingTime) as F_BHR_SUMTradingTime,sum(b.F_BHR_ATurnover) as F_BHR_SumATurnover,sum(b.F_BHR_TheNumber) as F_BHR_SumTheNumber
                                from {0} a
                                inner join {0} b
                                on a.F_BHR_OrgId=b.F_BHR_OrgId and a.hour>=b.hour
                                group by a.F_BHR_OrgId,a.hour
                                ) t on t.F_BHR_OrgId=a.F_BHR_OrgId and t.hour=a.hour
                                inner join 
                                (
                                select a.F_BHR_OrgId,sum(a.F_BHR_ATurnover) as sumAmount from {0} a
                                group by a.F_BHR_OrgId
                                )t_orgsum on t_orgsum.F_BHR_OrgId=a.F_BHR_OrgId
                                ", this.tmpRptTbl).AppendLine();
            // Runs before the padding insert, so padding rows added afterwards keep zero running
            // totals instead of carrying the previous hour's values.
            DBUtils.Execute(this.Context, sbRptSql.ToString());

            // Builds a grid with one row for each selected organisation and each of the hours 0 to
            // 23.
            DataTable dtShops = this.CreateTmpTable();
            for (int i = 0; i < orgsId.Count; i++)
            {
                DynamicObject shop = orgsId[i];
                for (int hour = 0; hour < 24; hour++)
                {
                    DataRow dr = dtShops.NewRow();
                    // Id is read as a string with "0" as the fallback and is converted into the
                    // int column when the row is added.
                    dr["F_BHR_OrgId"] = shop.GetValue<string>("Id", "0");
                    dr["F_BHR_ORGNO"] = shop.GetValue<string>("Number", "0");
                    // The name is a localised value, so it is turned into plain text before it is
                    // stored.
                    dr["F_BHR_ORGNAME"] = ObjectUtils.GetString(shop.GetValue<LocaleValue>("Name", new LocaleValue()));
                    dr["hour"] = hour.ToString();
                    dtShops.Rows.Add(dr);
                }
            }
            // The DataTable carries the tmpShopsTbl name, which is how the bulk insert knows which
            // session table to fill.
            DBUtils.BulkInserts(this.Context, dtShops);

            sbRptSql.Clear();
            // Anti-join that adds only the grid rows with no data row. These rows get their time
            // labels here, for example "23:00-24:00" for hour 23, and column defaults for
            // everything else. As a result, each hour 0 to 23 of each selected organisation
            // appears in the report.
            sbRptSql.AppendFormat(@"/*dialect*/ 
            insert into {0}(F_BHR_OrgId,F_BHR_ORGNO,F_BHR_ORGNAME,hour,F_BHR_TimeTnterval,F_BHR_Time)
            select a.F_BHR_OrgId,a.F_BHR_ORGNO,a.F_BHR_ORGNAME,a.hour,
            convert(varchar(2), a.hour)+':00-'+convert(varchar(2), a.hour+1)+':00',
            convert(varchar(2), a.hour)+':00'
            from {1} a
            left join {0} b on b.F_BHR_OrgId=a.F_BHR_OrgId and b.hour=a.hour
            where b.F_BHR_OrgId is null
            ", this.tmpRptTbl, this.tmpShopsTbl);
            DBUtils.Execute(this.Context, sbRptSql.ToString());
        }

        /// <summary>
        /// 将数据导入到系统表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder strSql = new StringBuilder();

            // KSQL_SEQ comes from the base class and is formatted with the sort expression. The
            // user's sort string wins; otherwise rows are ordered by organisation number and then
            // hour.
            string seqSql;
            if (!filter.FilterParameter.SortString.IsNullOrEmptyOrWhiteSpace())
            {
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                seqSql = string.Format(KSQL_SEQ, "F_BHR_ORGNO,Hour ");
            }

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.GetRptFieldSql());
            // SELECT INTO creates the platform's result table from the main temp table, adding the
            // sequence column.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, this.tmpRptTbl));
            //针对过滤条件做单独处理
            if (!filter.FilterParameter.FilterString.IsNullOrEmptyOrWhiteSpace())
            {
                // The platform's filter string is applied as-is to the temp table columns, so it
                // can refer only to columns that exist there.
                strSql.AppendLine(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 获取报表需要返回字段SQL
        /// </summary>
        /// <returns>报表需要返回字段SQL</returns>
        private string GetRptFieldSql()
        {
            // The listed names must exist in the main temp table; F_BHR_OrgId, Hour and
            // SHOPDAYHourCount are used during the build but are not copied to the result.
            return $@"
               FGUID,
               FORDERBY, 
               F_BHR_ORGNO,
               F_BHR_ORGNAME,
               F_BHR_TimeTnterval,
               F_BHR_Time,
               F_BHR_ATurnover,
               F_BHR_TradingTime, 
               F_BHR_SUMTradingTime, 
               F_BHR_AvgATurnover, 
               F_BHR_SumATurnover, 
               F_BHR_AmountPercent, 
               F_BHR_TCAmountPercent, 
               F_BHR_TheNumber,
               F_BHR_SumTheNumber,
               F_BHR_PerCapAmount,
               F_BHR_SumAvgATurnover,
               F_BHR_TSTC,
               F_BHR_TSAmount,
               F_BHR_WMTC,
               F_BHR_WMAmount,
               F_BHR_WDTC,
               F_BHR_WDAmount,
               F_BHR_SumPerCapAmount,
               F_BHR_UnitDecimal";
        }

        private DataTable CreateTmpTable()
        {
            // Mirrors the grid table's columns; the hour column is int, and the string that
            // InsertTmpTbl assigns is converted when the row is added.
            DataTable tableForRptShops = new DataTable(tmpShopsTbl);
            DataColumn dcId = new DataColumn("F_BHR_OrgId", typeof(int));
            tableForRptShops.Columns.Add(dcId);
            dcId = new DataColumn("F_BHR_ORGNO", typeof(string));
            tableForRptShops.Columns.Add(dcId);
            dcId = new DataColumn("F_BHR_ORGNAME", typeof(string));
            tableForRptShops.Columns.Add(dcId);
            dcId = new DataColumn("hour", typeof(int));
            tableForRptShops.Columns.Add(dcId);
            return tableForRptShops;
        }
    }
}
