/*
 * Builds a dining turnover report that splits each selected store's sales into fixed-minute time
 * slots within a daily time window. BuilderReportSqlAndTempTable drives it in order. CreateTmpTbl
 * makes a database temp table and keeps its name in tmpRptTbl. InsertTmpTbl loads settled,
 * unrevoked POS bills, buckets them per store and slot in memory, and bulk-inserts one row per
 * slot. SendDataToSysTbl copies those rows, with a sequence column, into the report table, and
 * then the temp table is dropped. Stores, workstations, dates, times of day and slot minutes all
 * come from the custom filter, which the report titles read as well.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 时段营业额报告
    /// </summary>
    [Description("时段营业额报告")]
    public class StageTurnoverNewRpt : SysReportBaseService
    {
        /// <summary>
        /// 统计的临时表名
        /// </summary>
        private string tmpRptTbl = string.Empty;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, so the report properties set below override its defaults.
            base.Initialize();
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            this.ReportProperty.IsGroupSummary = true;
            // The precision mapping is registered at start-up, before any data is built, so every
            // amount column is tied to F_BHR_UnitDecimal from the first query.
            SetDecimalControl();
        }

        /// <summary>
        /// 报表的抬头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>抬头项集合</returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles read the same filter values that InsertTmpTbl uses, so the header shows the
            // combined date-plus-time bounds as entered.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 取汇总行的设置
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns>汇总行设置项</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {

            // Only additive per-slot columns are summed in the total row. Running totals, averages
            // and the percentage texts are left out, since adding them across slots gives no
            // meaningful figure and the percentages are stored as text.
            var summaryCols = new List<SummaryField>
            {
              new SummaryField("F_BHR_ATurnover", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_TradingTime", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_TheNumber", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_TSTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_TSAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_WMTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_WMAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_WDTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
              new SummaryField("F_BHR_WDAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
            };
            return summaryCols;
        }

        /// <summary>
        /// 创建报表临时表及插入报表数据
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">报表动态表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Order matters. CreateTmpTbl sets tmpRptTbl, which CreateTmpTable uses as the
            // DataTable name for the bulk insert and which SendDataToSysTbl reads from. Running
            // the later steps first would leave them working on an empty name.
            this.CreateTmpTbl();
            this.InsertTmpTbl(filter);
            this.SendDataToSysTbl(filter, tableName);
            //创建的临时表一定要删除
            AppServiceContext.DBService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
        }

        #region Private Method

        /// <summary>
        /// Title values are comma-joined lists of the selected stores' names and numbers, so
        /// several stores fit in one title field. With no store selected they become empty strings.
        /// </summary>
        private ReportTitles BuildRptTitle(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            var customFilter = filter.FilterParameter.CustomFilter;
            reportTitles.AddTitle("F_BHR_OrgId", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name")));
            reportTitles.AddTitle("F_BHR_OrgNumber", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number")));
            // The workstation title is added only when at least one workstation is selected, so an
            // empty selection leaves that header field unset.
            IList<string> wscs = GetMuliteBaseDataValues(filter, "FWorkstationId", "Number");
            if (wscs.Any())
            {
                reportTitles.AddTitle("F_BHR_MulBase", string.Join(",", wscs));   //营业点
            }
            // The date fields contribute only the day, and FStartTime/FEndTime only the time of
            // day. They are merged, e.g. day D with 09:30:00 gives D 09:30:00.
            var startDate = Convert.ToDateTime(customFilter["F_BHR_Starttime"]).Date;
            var endDate = Convert.ToDateTime(customFilter["F_BHR_EndTime"]).Date;
            var startTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            var endTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);
            startDate = startDate.AddHours(startTime.Hour).AddMinutes(startTime.Minute).AddSeconds(startTime.Second);
            endDate = endDate.AddHours(endTime.Hour).AddMinutes(endTime.Minute).AddSeconds(endTime.Second);
            reportTitles.AddTitle("F_BHR_Starttime", startDate.ToString());
            reportTitles.AddTitle("F_BHR_EndTime", endDate.ToString());
            // Slot length in minutes, shown as entered.
            var interVal = customFilter.GetDynamicValue<string>("F_BHR_Integer");
            reportTitles.AddTitle("F_BHR_Integer", interVal);

            return reportTitles;
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        private void CreateTmpTbl()
        {
            // The name comes from the platform DB service, so each run gets its own temp table. It
            // is kept in tmpRptTbl for the insert, the copy-out and the final deletion.
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = dBService.CreateTemporaryTableName(this.Context);
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine($" CREATE TABLE {this.tmpRptTbl} ( ");
            // FGUID and FORDERBY have defaults because the bulk-inserted DataTable has no columns
            // for them. They only become visible when rows are copied out by SendDataToSysTbl.
            sqlBuilder.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sqlBuilder.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");
            sqlBuilder.AppendLine("     F_BHR_ORGNO NVARCHAR(100)  NULL, ");//门店编码
            sqlBuilder.AppendLine("     F_BHR_ORGNAME NVARCHAR(100)  NULL, ");//门店
            sqlBuilder.AppendLine("     F_BHR_TimeTnterval NVARCHAR(100)  NULL, ");//时间区间
            sqlBuilder.AppendLine("     F_BHR_Time NVARCHAR(100)  NULL, ");//时间
            sqlBuilder.AppendLine("     F_BHR_ATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//营业额
            sqlBuilder.AppendLine("     F_BHR_TradingTime  INT NOT NULL DEFAULT(0), ");//交易次数
            sqlBuilder.AppendLine("     F_BHR_SUMTradingTime  INT NOT NULL DEFAULT(0), ");//累计交易次数
            sqlBuilder.AppendLine("     F_BHR_AvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//平均消费额
            sqlBuilder.AppendLine("     F_BHR_SumATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//累计营业
            // Percentages are stored as preformatted text such as "25.00%", so they cannot be
            // summed or compared numerically.
            sqlBuilder.AppendLine("     F_BHR_AmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");//营业占比
            sqlBuilder.AppendLine("     F_BHR_TCAmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");//交易占比
            sqlBuilder.AppendLine("     F_BHR_TheNumber INT NOT NULL DEFAULT(0), ");//就餐人数
            sqlBuilder.AppendLine("     F_BHR_SumTheNumber INT NOT NULL DEFAULT(0), ");//累计就餐人数
            sqlBuilder.AppendLine("     F_BHR_PerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//人均消费
            sqlBuilder.AppendLine("     F_BHR_SumPerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//累计人均消费
            sqlBuilder.AppendLine("     F_BHR_SumAvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//累计平均消费
            sqlBuilder.AppendLine("     F_BHR_TSTC  INT NOT NULL DEFAULT(0), ");//退单交易次数
            sqlBuilder.AppendLine("     F_BHR_TSAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//退单营业额
            sqlBuilder.AppendLine("     F_BHR_WMTC  INT NOT NULL DEFAULT(0), ");//外卖交易次数
            sqlBuilder.AppendLine("     F_BHR_WMAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//外卖销售额
            sqlBuilder.AppendLine("     F_BHR_WDTC  INT NOT NULL DEFAULT(0), ");//外带交易次数
            sqlBuilder.AppendLine("     F_BHR_WDAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");//外带销售额
            // InsertTmpTbl writes 2 into every row. SetDecimalControl points each amount column at
            // this value for display precision.
            sqlBuilder.AppendLine("     F_BHR_UnitDecimal INT NOT NULL DEFAULT(2) ");//金额精度
            sqlBuilder.AppendLine(" ); ");
            // The CREATE runs in its own new transaction, which is completed at once. The table is
            // therefore committed independently of any ambient transaction the report runs under.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                dBService.Execute(this.Context, sqlBuilder.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Each listed amount column is paired with F_BHR_UnitDecimal, so the grid rounds it to
        /// that row's precision, which is 2 as written by InsertTmpTbl.
        /// </summary>
        private void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();

            DecimalControlField item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_ATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_AvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_SumATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_PerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_SumAvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_TSAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_WMAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_WDAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            item = new DecimalControlField()
            {
                ByDecimalControlFieldName = "F_BHR_SumPerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            list.Add(item);

            // This replaces the list wholesale, so it must hold every column that needs precision
            // control.
            ReportProperty.DecimalControlFieldList = list;
        }

        /// <summary>
        /// 将数据插入临时表
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        private void InsertTmpTbl(IRptParams filter)
        {
            ///门店组织
            var orgDatas = filter.FilterParameter.CustomFilter["FOrgId"] as DynamicObjectCollection;
            // The full store objects are kept so each output row can show the store's Number and
            // Name. orgIds below come from the same filter collection, so the later lookup by Id
            // finds a store for each id.
            List<DynamicObject> orgs = new List<DynamicObject>();
            if (orgDatas != null && orgDatas.Any())
            {
                orgs.AddRange(orgDatas.Select(org => org["FOrgId"] as DynamicObject));
            }
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            DateTime startDate = Convert.ToDateTime(customFilter["F_BHR_Starttime"]).Date;
            DateTime endDate = Convert.ToDateTime(customFilter["F_BHR_EndTime"]).Date;
            // FStartTime and FEndTime set the daily clock window. They are kept separately so that
            // every day's bills are tested against the same clock times.
            var startTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            var endTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);
            // Bounds are merged as in BuildRptTitle, e.g. days D1 to D3 with 10:00 to 14:00 give
            // D1 10:00 and D3 14:00.
            startDate = startDate.AddHours(startTime.Hour).AddMinutes(startTime.Minute).AddSeconds(startTime.Second);
            endDate = endDate.AddHours(endTime.Hour).AddMinutes(endTime.Minute).AddSeconds(endTime.Second);
            //计算营业额，写入临时表
            var orgIds = GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            var orgId = string.Join(",", orgIds);
            // The SQL narrows only by business day, using dates without a time. The time-of-day
            // window and the slots are applied in memory afterwards.
            var shopdayFiltersql = $" and (b.shopday between '{startDate.ToString("yyyy-MM-dd")}' and '{endDate.ToString("yyyy-MM-dd")}') ";
            var openstations = GetMuliteBaseDataValues(filter, "FWorkstationId", "Number");
            string openstationsql = "";
            if (openstations.Any())
            {
                // Single quotes inside workstation numbers are doubled so each stays one SQL
                // string literal. With no workstation selected, the filter is omitted and all
                // workstations are included.
                openstationsql = $" and OPENSTATION IN ('{ string.Join("','", openstations.Select(x => x.Replace("'", "''")))}') ";
            }

            StringBuilder sqlBuilder = new StringBuilder();
            // Each result row stands for a bill. Turnover is debit minus credit of its non-BAMT
            // balance lines, grouped per store and bill, and only bills in state 49 are joined.
            // WMAoumut repeats the turnover when OutOrderId is set, else 0. WDAoumut totals the
            // balances of bills having a food line with WTFLAG 2, else 0. A missing PersonNum
            // counts as one guest. Placeholders {0}-{2} apply the day, store and workstation
            // filters inside that subquery, and {3} picks store names in the user's language.
            sqlBuilder.AppendFormat(@"SELECT (ISNULL(c.Debit, 0) - ISNULL(c.Credit, 0)) as F_BHR_ATurnover, a.SHOPDAY,a.TIMEORDER as F_BHR_TimeTnterval,
                                a.BILLID,b.FShopID as F_BHR_OrgId,OG.FNUMBER AS F_BHR_ORGNO,OGL.FNAME AS F_BHR_ORGNAME,
                                case when ISNULL(OutOrderId,'') <> '' then (ISNULL(c.Debit, 0) - ISNULL(c.Credit, 0)) else 0 end as WMAoumut
                                ,isnull(e.WDAoumut,0) as WDAoumut,isnull(b.PersonNum,1) as F_BHR_TheNumber  
                                FROM POS_Bill a
                                inner JOIN POS_BILLSTATE b ON a.BILLstateID = b.BILLstateID AND a.FSHOPID = b.FSHOPID AND b.BILLSTATE = 49
                                inner join  (select FSHOPID,BILLID,SUM(Debit) as Debit,SUM(Credit) as Credit from  POS_BillBalance 
                                where  BLNCTYPE <> 'BAMT'  group by FSHOPID,BILLID) c on a.BILLID = c.BILLID AND a.FSHOPID = c.FSHOPID
                               -- inner join POS_BillBalance c on a.BILLID = c.BILLID AND a.FSHOPID = c.FSHOPID AND c.BLNCTYPE <> 'BAMT' 
                                --INNER JOIN T_BD_SettleType bt ON c.blnctype = bt.FNumber    
                                LEFT JOIN T_ORG_ORGANIZATIONS OG ON OG.FORGID=B.FSHOPID
                                LEFT JOIN T_ORG_ORGANIZATIONS_L OGL ON OG.FORGID=OGL.FORGID AND OGL.FLOCALEID={3}
                                left outer join (select BA.BILLID,BA.FSHOPID, sum(ba.DEBIT - ba.CREDIT) as WDAoumut
                                       from POS_BILLBALANCE ba  
                                        inner join POS_BILL b on b.BILLID=ba.BILLID and b.FSHOPID=ba.FSHOPID {0}
                                        WHERE BA.BLNCTYPE <>'BAMT' AND BA.FSHOPID IN ({1}) {2}
                                        AND exists (select 1 
		                                    from POS_BillFood bf
		                                    where bA.BillID = bf.BillID AND ba.FShopID = bf.FShopID and bf.WTFLAG = 2 )
	                                   group by ba.BILLID ,ba.FSHOPID
	                                   ) e on a.BILLID = e.BILLID and a.FSHOPID = e.FSHOPID
                                where a.ISREVOKED = 0 
                                ", shopdayFiltersql, orgId, openstationsql, base.Context.UserLocale.LCID).AppendLine();
            // Restricts the outer query to the selected stores through the grouped balance rows;
            // orgId is the comma list of store ids.
            sqlBuilder.AppendFormat(" and c.FShopID in ({0}) ", orgId).AppendLine();
            if (!string.IsNullOrWhiteSpace(openstationsql))
            {
                sqlBuilder.AppendFormat(" {0}", openstationsql);
            }
            // Slot length in minutes. A value of 0 or a missing value means one slot spanning the
            // whole daily window.
            var interval = customFilter.GetDynamicValue<int>("F_BHR_Integer", 0);
            // Reuses the business-day filter on the outer POS_Bill alias a. The only "b." in that
            // string is the shopday column, so the replace touches nothing else.
            sqlBuilder.AppendFormat(" {0} ", shopdayFiltersql.Replace("b.", "a.")).AppendLine();
            // All matching rows are loaded into memory; every step after this works on that list.
            var billData = DBUtils.ExecuteDynamicObject(this.Context, sqlBuilder.ToString());
            var tmpTable = this.CreateTmpTable();
            tmpTable.BeginInit();
            // The range is tightened to the days that actually have bills: the first bill's day
            // with the filter's start time, and the last bill's day with the filter's end time.
            // With no bills, both bounds keep the filter values.
            var dayMinDate = billData.Any() ? billData.Min(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : startDate;
            startDate = new DateTime(dayMinDate.Year, dayMinDate.Month, dayMinDate.Day, startDate.Hour, startDate.Minute, startDate.Second);
            var dayMaxDate = billData.Any() ? billData.Max(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : endDate;
            endDate = new DateTime(dayMaxDate.Year, dayMaxDate.Month, dayMaxDate.Day, endDate.Hour, endDate.Minute, endDate.Second);
            // maxtemp is where slotting stops. For a single day it equals endDate. Across several
            // days it is the first day's date with the end time, e.g. D1 10:00 to D3 14:00 gives
            // D1 14:00, and the later days are folded into the same clock slots.
            var maxtemp = endDate.AddMinutes(0);
            if (endDate.Date > startDate.Date)
            {
                maxtemp = startDate.Date.AddHours(endDate.Hour).AddMinutes(endDate.Minute).AddSeconds(endDate.Second);
            }

            var temp = new List<DynamicObject>();
            // Bills outside the overall start-to-end span are dropped before the per-day window
            // check.
            var billDatas = billData.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate &&
            Convert.ToDateTime(item["F_BHR_TimeTnterval"]) <= endDate).ToList();
            // For each day in range, only bills whose time lies in that day's clock window are
            // kept, inclusive at both ends. E.g. 10:00 to 14:00 over D1 to D3 collects three
            // 10:00-14:00 windows, and bills between the windows are left out.
            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                var dayBillData = billDatas.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= date.Date.AddHours(startTime.Hour).AddMinutes(startTime.Minute).AddSeconds(startTime.Second)
                     && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) <= date.Date.AddHours(endTime.Hour).AddMinutes(endTime.Minute).AddSeconds(endTime.Second)).ToList();
                temp.AddRange(dayBillData);
            }
            // When no bill falls in any window, no rows are added and the report comes out empty.
            if(temp.Count > 0)
            {
                var oldStartDate = startDate;
                // Every store's slots restart from the same first start. The running totals are
                // declared inside this loop, so they accumulate per store only.
                foreach (var shopOrgId in orgIds)
                {
                    startDate = oldStartDate;
                    // This store's turnover across all windows; it is the base for
                    // F_BHR_AmountPercent.
                    var amountbd = temp.Where(o => o.GetDynamicObjectItemValue<string>("F_BHR_OrgId") == shopOrgId)
                    .Sum(item => Convert.ToDecimal(item["F_BHR_ATurnover"]));
                    var sumTradeAmount = 0m;
                    var totalTradeTimes = 0M;
                    var psersum = 0M;
                    // A do-while loop, so each store yields at least one row even when the start
                    // already reaches maxtemp.
                    do
                    {
                        // E.g. start 10:00, end 14:00, interval 45 gives 10:00-10:45, 10:45-11:30,
                        // 11:30-12:15, 12:15-13:00 and 13:00-13:45, then 13:45-14:00 after
                        // clamping to maxtemp.
                        var periodEndDate = interval > 0 ? startDate.AddMinutes(interval) : maxtemp;
                        if (periodEndDate > maxtemp)
                            periodEndDate = maxtemp;
                        List<DynamicObject> orgBillData = new List<DynamicObject>();
                        // Multi-day case: the slot is taken on the first day, then the same clock
                        // slot is shifted one day at a time and its bills are added.
                        if (endDate.Date > startDate.Date) // 满足多天逻辑
                        {
                            var start = startDate;
                            var end = periodEndDate;
                            // Slot bounds are half-open, start inclusive and end exclusive, so a
                            // bill on a boundary between two slots counts in only one of them.
                            var rangBillData = temp.Where(item =>
                            Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate
                            && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < periodEndDate
                            && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId") == shopOrgId).ToList();
                            orgBillData.AddRange(rangBillData);
                            // 相加每天相同时间段的数据
                            for (int i = 0; i < (endDate.Date - startDate.Date).Days; i++)
                            {
                                // Stops once the shifted slot start would pass endDate, so no day
                                // beyond the range is read.
                                if (start.AddDays(1) > endDate)
                                    break;
                                var nextDayBillData = temp.Where(item =>
                                Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= start.AddDays(1)
                                && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < end.AddDays(1)
                                && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId") == shopOrgId).ToList();
                                orgBillData.AddRange(nextDayBillData);
                                start = start.AddDays(1);
                                end = end.AddDays(1);
                            }
                        }
                        else
                        {
                            // Single-day case: this store's bills in the half-open slot.
                            orgBillData = temp.Where(item =>
                            Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate
                            && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < periodEndDate
                            && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId") == shopOrgId).ToList();
                        }

                        decimal sumTurnover = 0m;
                        int tradingTime = 0;
                        decimal theNumber = 0M;

                        var TSTC = 0M;
                        var TSAmount = 0M;
                        var WDTC = 0M;
                        var WDAmount = 0M;
                        var WMTC = 0M;
                        var WMAmount = 0M;

                        // These lists hold the (shop, bill) pairs already counted in this slot. A
                        // bill appearing in several result rows counts once for trades, guests,
                        // delivery and take-away, while its turnover is still added for every row.
                        List<Tuple<long, long>> bilList = new List<Tuple<long, long>>();
                        List<Tuple<long, long>> waimaiList = new List<Tuple<long, long>>();
                        List<Tuple<long, long>> waidaiList = new List<Tuple<long, long>>();

                        // First throws if no store matches. The ids come from the same filter
                        // collection, so each one finds its store.
                        var org = orgs.First(o => o.GetDynamicObjectItemValue<string>("Id") == shopOrgId);     // 取门店

                        var orgNo = org["Number"];
                        var orgName = org["Name"];

                        // The trade share divides by the bill rows in all windows across all
                        // stores, not just this store's rows.
                        var billArmountSum = Convert.ToDecimal(temp.Count);     // 计算交易次数百分比

                        foreach (var bd in orgBillData)
                        {
                            sumTurnover += bd.GetDynamicObjectItemValue<decimal>("F_BHR_ATurnover");
                            var waimaiamt = bd.GetDynamicObjectItemValue<decimal>("WMAoumut");
                            long BILLID = bd.GetDynamicObjectItemValue<long>("BILLID");
                            long FShopID = bd.GetDynamicObjectItemValue<long>("F_BHR_OrgId");
                            // Guests and the trade count increase only on a bill's first row in
                            // this slot.
                            if (!bilList.Any(o => o.Item1 == FShopID && o.Item2 == BILLID))
                            {
                                bilList.Add(new Tuple<long, long>(FShopID, BILLID));
                                theNumber += Convert.ToInt32(bd["F_BHR_TheNumber"]);
                                tradingTime++;
                            }
                            // Rows with a positive WMAoumut count once per bill as delivery
                            // trades, adding that amount.
                            if (waimaiamt > 0)
                            {
                                if (!waimaiList.Any(o => o.Item1 == FShopID && o.Item2 == BILLID))
                                {
                                    WMTC = WMTC + 1;
                                    WMAmount = WMAmount + waimaiamt;

                                    waimaiList.Add(new Tuple<long, long>(FShopID, BILLID));
                                }
                            }
                            waimaiamt = bd.GetDynamicObjectItemValue<decimal>("WDAoumut");
                            // Rows with a positive WDAoumut count once per bill as take-away
                            // trades, adding that amount.
                            if (waimaiamt > 0)
                            {
                                if (!waidaiList.Any(o => o.Item1 == FShopID && o.Item2 == BILLID))
                                {
                                    WDTC = WDTC + 1;
                                    WDAmount = WDAmount + waimaiamt;

                                    waidaiList.Add(new Tuple<long, long>(FShopID, BILLID));
                                }
                            }

                            // The turnover left after removing take-away and delivery amounts goes
                            // to TSAmount. When it is positive, TSTC is set to the current
                            // distinct trades minus delivery and take-away trades, e.g. 5 trades,
                            // 1 delivery and 2 take-away give 2.
                            waimaiamt = bd.GetDynamicObjectItemValue<decimal>("F_BHR_ATurnover") - bd.GetDynamicObjectItemValue<decimal>("WDAoumut") - bd.GetDynamicObjectItemValue<decimal>("WMAoumut");
                            if (waimaiamt > 0)
                            {
                                TSTC = tradingTime - WMTC - WDTC;
                                TSAmount = TSAmount + waimaiamt;
                            }
                        }

                        // Running totals over this store's slots so far; they feed the cumulative
                        // columns.
                        sumTradeAmount += sumTurnover;
                        totalTradeTimes += tradingTime;
                        psersum += theNumber;

                        decimal perCapAmount = 0M;

                        if (orgBillData.Count == 0 || sumTurnover == 0)
                        {
                            perCapAmount = 0;
                        }
                        else
                        {
                            // Turnover per bill row, e.g. 300 over 4 rows gives 75. Zero rows or
                            // zero turnover give 0, which avoids division by zero.
                            perCapAmount = sumTurnover / orgBillData.Count;
                        }

                        var newrow = tmpTable.NewRow();
                        newrow["F_BHR_ORGNO"] = orgNo;
                        newrow["F_BHR_ORGNAME"] = orgName;
                        // The slot's display label: start and end in short time format.
                        newrow["F_BHR_TimeTnterval"] = startDate.ToShortTimeString().ToString() + "-" + periodEndDate.ToShortTimeString().ToString();
                        // Used as the default sort key. HH-mm-ss text sorts in clock order within
                        // a day.
                        newrow["F_BHR_Time"] = startDate.ToString("HH-mm-ss");
                        newrow["F_BHR_ATurnover"] = sumTurnover;
                        newrow["F_BHR_UnitDecimal"] = 2;
                        newrow["F_BHR_TradingTime"] = tradingTime;
                        newrow["F_BHR_SUMTradingTime"] = totalTradeTimes;
                        newrow["F_BHR_AvgATurnover"] = perCapAmount;
                        newrow["F_BHR_SumATurnover"] = sumTradeAmount;
                        // Each ratio from here on falls back to 0 or "0.00%" when its divisor or
                        // numerator is zero, so no division by zero occurs.
                        if (sumTradeAmount == 0 || psersum == 0)
                        {
                            newrow["F_BHR_SumPerCapAmount"] = 0;
                        }
                        else
                        {
                            newrow["F_BHR_SumPerCapAmount"] = sumTradeAmount / psersum;
                        }
                        if (totalTradeTimes == 0 || sumTradeAmount == 0)
                        {
                            newrow["F_BHR_SumAvgATurnover"] = 0;
                        }
                        else
                        {
                            // Cumulative turnover per distinct trade, e.g. 900 over 12 trades
                            // gives 75.
                            newrow["F_BHR_SumAvgATurnover"] = (sumTradeAmount / totalTradeTimes);
                        }
                        if (sumTurnover == 0 || amountbd == 0)
                        {
                            newrow["F_BHR_AmountPercent"] = "0.00%";
                        }
                        else
                        {
                            // E.g. a slot turnover of 250 out of a store total of 1000 gives
                            // "25.00%".
                            newrow["F_BHR_AmountPercent"] = (sumTurnover / amountbd * 100).ToString("0.00") + "%";
                        }
                        if (tradingTime == 0 || billArmountSum == 0)
                        {
                            newrow["F_BHR_TCAmountPercent"] = "0.00%";
                        }
                        else
                        {
                            // E.g. 3 trades against 60 bill rows overall gives "5.00%".
                            newrow["F_BHR_TCAmountPercent"] = (Convert.ToDecimal(tradingTime) / billArmountSum * 100).ToString("0.00") + "%";
                        }
                        newrow["F_BHR_TheNumber"] = theNumber;
                        newrow["F_BHR_SumTheNumber"] = psersum;
                        if (sumTurnover == 0 || theNumber == 0)
                        {
                            newrow["F_BHR_PerCapAmount"] = 0M;
                        }
                        else
                        {
                            // Turnover per guest in the slot, e.g. 300 over 6 guests gives 50.
                            newrow["F_BHR_PerCapAmount"] = Convert.ToDecimal(sumTurnover / theNumber); ;
                        }
                        newrow["F_BHR_TSTC"] = TSTC;
                        newrow["F_BHR_TSAmount"] = TSAmount;
                        newrow["F_BHR_WDTC"] = WDTC;
                        newrow["F_BHR_WDAmount"] = WDAmount;
                        newrow["F_BHR_WMTC"] = WMTC;
                        newrow["F_BHR_WMAmount"] = WMAmount;

                        tmpTable.Rows.Add(newrow);
                        // The next slot begins where this one ended, and the loop stops once the
                        // start reaches maxtemp.
                        startDate = periodEndDate;

                    } while (startDate < maxtemp);
                }
            }
            // The DataTable is named after tmpRptTbl, and BulkInserts is given no other target. It
            // runs even when no rows were added.
            tmpTable.EndInit();
            DBUtils.BulkInserts(this.Context, tmpTable);
        }

        /// <summary>
        /// 将数据从临时表插入报表动态数据表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">报表动态表名</param>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            string seqSql;
            // A user sort string, when present, drives the sequence column. Otherwise rows are
            // ordered by store number and then slot start text.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.SortString))
            {
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                seqSql = string.Format(KSQL_SEQ, "F_BHR_ORGNO,F_BHR_Time ");
            }
            sqlBuilder.AppendLine(" SELECT ");
            sqlBuilder.AppendLine(this.GetRptFieldSql());
            // SELECT ... INTO creates tableName from the temp table's rows, so tableName must not
            // exist yet.
            sqlBuilder.AppendLine($" , {seqSql} INTO {tableName} FROM {this.tmpRptTbl} ");

            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.FilterString))
            {
                // The grid's filter string is appended unchanged as the WHERE clause, filtering on
                // the temp table's column names.
                sqlBuilder.AppendLine($" WHERE {filter.FilterParameter.FilterString} ");
            }
            DBUtils.Execute(this.Context, sqlBuilder.ToString());
        }

        /// <summary>
        /// 创建一个表结构与临时表一样的DataTable
        /// </summary>
        /// <returns>返回DataTable</returns>
        private DataTable CreateTmpTable()
        {
            // Column names match those of the temp table. FGUID and FORDERBY are absent, and the
            // CREATE TABLE gives both of them defaults.
            DataTable table = new DataTable(this.tmpRptTbl);
            DataColumn column = new DataColumn("F_BHR_TimeTnterval", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_ORGNO", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_ORGNAME", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_Time", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_ATurnover", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_TradingTime", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_SUMTradingTime", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_AvgATurnover", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_SumATurnover", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_AmountPercent", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_TCAmountPercent", typeof(string));
            table.Columns.Add(column);

            column = new DataColumn("F_BHR_TheNumber", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_SumTheNumber", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_PerCapAmount", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_SumAvgATurnover", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_TSTC", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_TSAmount", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_WMTC", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_WMAmount", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_WDTC", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_WDAmount", typeof(decimal));
            table.Columns.Add(column);
            column = new DataColumn("F_BHR_SumPerCapAmount", typeof(decimal));
            table.Columns.Add(column);
            // Declared as decimal here while the temp table column is INT; InsertTmpTbl only ever
            // stores 2.
            column = new DataColumn("F_BHR_UnitDecimal", typeof(decimal));
            table.Columns.Add(column);

            return table;
        }

        /// <summary>
        /// 获取插入报表动态表的Select语句
        /// </summary>
        /// <returns>返回拼接好的sql语句</returns>
        private string GetRptFieldSql()
        {
            // This list must match the temp table's columns. It sits ahead of the sequence column
            // in the SELECT INTO, so a column dropped here is missing from the report table.
            string fieldName = @"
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

            return fieldName;
        }

        /// <summary>
        /// 获取一个公共字段的值
        /// </summary>
        /// <param name="pRptParams">报表过滤条件</param>
        /// <param name="fieldKey">字段key</param>
        /// <param name="propertyKey">字段属性key</param>
        /// <returns>返回字段集合</returns>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Each entry of a multi-select filter field holds the chosen base data object under
            // the same key as the field, e.g. FOrgId rows carry FOrgId. The requested property of
            // each is read as text, and a missing or empty selection yields an empty list.
            DynamicObjectCollection wsCol = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            List<string> lst = new List<string>();
            if (wsCol != null && wsCol.Any())
            {
                lst.AddRange(from tmp in wsCol.Select(org => org[fieldKey] as DynamicObject) select tmp[propertyKey].ToString());
            }

            return lst;
        }

        /// <summary>
        /// 获取一个公共字段的值
        /// </summary>
        /// <param name="customFilter">过滤条件表</param>
        /// <param name="fieldKey">字段key</param>
        /// <param name="propertyKey">字段属性key</param>
        /// <returns>返回字段集合</returns>
        protected virtual IList<string> GetMuliteBaseDataValues(DynamicObject customFilter, string fieldKey, string propertyKey)
        {
            // Works like the overload above but reads straight from a custom filter object instead
            // of the report parameters.
            DynamicObjectCollection wsCol = customFilter[fieldKey] as DynamicObjectCollection;
            List<string> lst = new List<string>();
            if (wsCol != null && wsCol.Any())
            {
                lst.AddRange(from tmp in wsCol.Select(org => org[fieldKey] as DynamicObject) select tmp[propertyKey].ToString());
            }

            return lst;
        }

        #endregion
    }
}
