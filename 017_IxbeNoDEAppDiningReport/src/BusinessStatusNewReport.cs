/*
 * Builds a dining business-status report. The grid lists each settlement type with how many bills
 * used it and how much was paid, and the header carries a long set of totals.
 * BuilderReportSqlAndTempTable runs first, inside one transaction. It creates a fresh
 * BusinessStatusData, and GetReportTitle then fills two session temp tables (dealt bills, then
 * each bill's net payment per type) and works out every header figure into that object through a
 * chain of SQL queries. The grid is then grouped out of the payment temp table. GetReportTitles
 * only copies the stored figures into titles, so it relies on the build having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using Kingdee.BOS.Contracts;
using IxbeNo.FIN.App.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.FIN.Core;
using System.Transactions;
using System.Data;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 营业状况一览表
    /// </summary>
    [Description("营业状况一览表")]
    public class BusinessStatusNewReport : SysReportBaseService
    {
        /// <summary>
        /// 构造
        /// </summary>
        public BusinessStatusNewReport()
        { }
        /// <summary>
        /// Shared between the build and title steps. It is assigned only in
        /// BuilderReportSqlAndTempTable and only read by GetReportTitles, so titles must be
        /// requested after the report data has been built.
        /// </summary>
        BusinessStatusData ReportData;
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // FSeetAmount is displayed with the precision held in the FDigits column of the same
            // row, which the grid SQL fills with 2 for every row.
            List<DecimalControlField> decimalControlField = new List<DecimalControlField>();
            decimalControlField.Add(new DecimalControlField("FDigits", "FSeetAmount"));
            this.ReportProperty.DecimalControlFieldList = decimalControlField;
        }
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Copies the figures computed by GetReportTitle. Amounts are passed with decimal
            // storage so they are handled as numbers. Counts go out as plain strings, and the rate
            // fields are already strings ending in a percent sign.
            ReportTitles titles = new ReportTitles();
            titles.AddTitle("FOrgId", ReportData.OrgName);
            titles.AddTitle("FORGNUMBER", ReportData.OrgNumber);
            titles.AddTitle("FDate", ReportData.Date);
            titles.AddTitle("FWorkstation", ReportData.Workstation);
            titles.AddTitle("FInMachineQty", ReportData.InMachineQty.ToString());
            titles.AddTitle("FTurnover", ReportData.Turnover.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FDealCount", ReportData.DealCount.ToString());
            titles.AddTitle("FAverageDealAmount", ReportData.AverageDealAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FPeopleCount", ReportData.PeopleCount.ToString());
            titles.AddTitle("FPeopleAverageAmount", ReportData.PeopleAverageAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FBreakfastCount", ReportData.BreakfastCount.ToString());
            titles.AddTitle("FBreakfastAmount", ReportData.BreakfastAmount.ToString(), SqlStorageType.SqlDecimal);
            // Rate strings are set only when turnover was positive; otherwise the value the data
            // object already holds is passed through.
            titles.AddTitle("FBreakfastRate", ReportData.BreakfastRate);

            titles.AddTitle("FLunchCount", ReportData.LunchCount.ToString());
            titles.AddTitle("FLunchAmount", ReportData.LunchAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FLunchRate", ReportData.LunchRate);

            titles.AddTitle("FSupperCount", ReportData.SupperCount.ToString());
            titles.AddTitle("FSupperAmount", ReportData.SupperAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FSupperRate", ReportData.SupperRate);

            titles.AddTitle("FEatInCount", ReportData.EatInCount.ToString());
            titles.AddTitle("FEatInAmount", ReportData.EatInAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FEatInRate", ReportData.EatInRate);

            titles.AddTitle("FTakeOutCount", ReportData.TakeOutCount.ToString());
            titles.AddTitle("FTakeOutAmount", ReportData.TakeOutAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FTakeOutRate", ReportData.TakeOutRate);

            titles.AddTitle("FBesidesCount", ReportData.BesidesCount.ToString());
            titles.AddTitle("FBesidesAmount", ReportData.BesidesAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FBesidesRate", ReportData.BesidesRate);

            titles.AddTitle("FReturnCount", ReportData.ReturnCount.ToString());
            titles.AddTitle("FReturnAmount", ReportData.ReturnAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FNotTurnTableAmount", ReportData.NotTurnTableAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FEarlyAndAmount", ReportData.EarlyAndAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FMoreLateAmount", ReportData.MoreLateAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FGiveCount", ReportData.GiveCount.ToString());
            titles.AddTitle("FGiveAmount", ReportData.GiveAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FCancelCount", ReportData.CancelCount.ToString());
            titles.AddTitle("FCancelAmount", ReportData.CancelAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FMealsCount", ReportData.MealsCount.ToString());
            titles.AddTitle("FMealsAmount", ReportData.MealsAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FDiscardCount", ReportData.DiscardCount.ToString());
            titles.AddTitle("FDiscardAmount", ReportData.DiscardAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FRoundoffAmount", ReportData.RoundoffAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FShortageAmount", ReportData.ShortageAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FReplenishingTheFund", ReportData.ReplenishingTheFund.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FShouldSaveAmount", ReportData.ShouldSaveAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FRealitySaveAmount", ReportData.RealitySaveAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FDayDiffAmount", ReportData.DayDiffAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FRealitySumAmount", ReportData.RealitySumAmount.ToString(), SqlStorageType.SqlDecimal);

            titles.AddTitle("FSalesSumQty", ReportData.SalesSumQty.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FPresentAmount", ReportData.PresentAmount.ToString(), SqlStorageType.SqlDecimal);
            titles.AddTitle("FRealFillingAmount", ReportData.RealFillingAmount.ToString(), SqlStorageType.SqlDecimal);
            return titles;
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            base.BuilderReportSqlAndTempTable(filter, tableName);
            // A new data object for every build, so the meal-period loop, which adds to existing
            // values, starts from a fresh object and not from an earlier run.
            ReportData = new BusinessStatusData();
            // Filling the temp tables, the header queries and the grid insert all run in one
            // required transaction scope. It is committed only when Complete is reached, so an
            // exception in any query leaves it uncompleted.
            using (var tr = new KDTransactionScope(TransactionScopeOption.Required))
            {
                //报表头信息项
                GetReportTitle(filter);
                // Grid rows come from #TmpBillBalance, which holds one row per bill and settlement
                // type. So FSeetCount is the number of bills that used that type and FSeetAmount
                // is their net paid sum. The inner join drops pay types with no T_BD_SETTLETYPE
                // row, and the name is taken in locale 2052. The base class sequence expression is
                // ordered by descending bill count, so the most used type is numbered first.
                string sql = string.Format(@"/*dialect*/ select seetl.FNAME as FSeetType,count(1) as FSeetCount,sum(ba.PayAmt) as FSeetAmount,2 as FDigits,{1}
                                        into {0}
                                        from #TmpBillBalance ba(nolock)
                		                inner join T_BD_SETTLETYPE seet(nolock) on ba.BLNCTYPE = seet.FNUMBER
               		                    left join T_BD_SETTLETYPE_L seetl(nolock) on seet.FID = seetl.FID and seetl.FLOCALEID = 2052
                                        group by seetl.FNAME", tableName, string.Format(KSQL_SEQ, "count(1) desc"));
                DBUtils.Execute(this.Context, sql);
                tr.Complete();
            }
        }

        /// <summary>
        /// 获取报表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetReportTitle(IRptParams filter)
        {
            // Both session temp tables must exist before any insert. The pay table is filled from
            // the bill table, and most later queries join the two on BillID and FShopID.
            string reportTempTable = this.CreateTempTable();
            string reportTempPayTable = this.CreateTempPayTable();

            IList<string> orgIdList = this.GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            // With no organisation chosen, a single 0 keeps the IN (...) lists in the queries
            // below valid SQL.
            if (!orgIdList.Any())
            {
                orgIdList.Add("0");
            }

            ReportData.OrgName = string.Join(",", this.GetMuliteBaseDataValues(filter, "FOrgId", "Name"));
            ReportData.OrgNumber = string.Join(",", this.GetMuliteBaseDataValues(filter, "FOrgId", "Number"));
            //报表日期
            string startDate = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).ToString("yyyy-MM-dd");
            string endDate = ((DateTime)filter.FilterParameter.CustomFilter["FEndDate"]).ToString("yyyy-MM-dd");
            ReportData.Date = string.Format("{0}-{1}", startDate, endDate);

            string withSql = "";
            var WorkstationIdList = filter.FilterParameter.CustomFilter["FWorkstationId"] as DynamicObjectCollection;
            if (WorkstationIdList != null && WorkstationIdList.Any())
            {
                // Builds an extra filter on the bill's opening station. Each number has its single
                // quotes doubled. For example, numbers A1 and B'2 give " and b.OPENSTATION in
                // ('A1','B''2')". With no station chosen, withSql stays empty and all stations are
                // read.
                withSql = string.Format(" and b.OPENSTATION in ('{0}')", string.Join("','", WorkstationIdList.Select(p => Convert.ToString((p["FWorkstationId"] as DynamicObject)["Number"]).Replace("'", "''"))));
                ReportData.Workstation = string.Join(",", WorkstationIdList.Select(p => (p["FWorkstationId"] as DynamicObject)["Name"]));
            }
            else
            {
                ReportData.Workstation = "全部";
            }

            // Collects the dealt bills: bills with a matching state row of BillState 49, not
            // revoked, in the chosen shops and shop days. CONVERT style 8 stores the order time as
            // zero-padded hh:mm:ss text, so the later time windows can compare FTime as strings.
            string sql = string.Format(@"/*dialect*/
                                    insert into {0}(BillID,FShopID,FTime,SHOPDAY,PersonNum,FMorecont,FOutOrderId)
                                    select bs.BillID,b.FShopID,CONVERT(varchar(100), b.TIMEORDER, 8) as FTime,b.SHOPDAY,bs.PersonNum,bs.morecont,b.OutOrderId
                                    from POS_Bill b(nolock)
                                    inner join POS_BillState bs(nolock) on b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID and bs.BillState = 49
                                    where b.FShopID in ({1}) AND b.IsRevoked = 0 and b.SHOPDAY >= @FStartDate and b.SHOPDAY <= @FEndDate {2}", reportTempTable, string.Join(",", orgIdList), withSql);

            // The same two date parameters are passed again to the card, shortage and receipt
            // queries below.
            List<SqlParam> args = new List<SqlParam>();
            args.Add(new SqlParam("@FStartDate", KDDbType.DateTime, startDate));
            args.Add(new SqlParam("@FEndDate", KDDbType.DateTime, endDate));
            DBUtils.Execute(this.Context, sql, args);

            //所有收款方式明细
            sql = string.Format(@"/*dialect*/
                                insert into {0}(BillID,FShopID,BlncType,PayAmt)
                                select bb.BillID,bb.FShopID,bb.BlncType,sum(bb.Debit - bb.Credit)
                                from #TmpBusinessStatusReport b(nolock)
                                inner join POS_BillBalance bb(nolock) on b.BillID = bb.BillID and b.FShopID = bb.FShopID and bb.BlncType <> 'BAMT'
                                group by bb.FShopID,bb.BillID,bb.BlncType", reportTempPayTable);
            // For each bill and settlement type, the net paid is Debit minus Credit, and rows of
            // type BAMT are left out. For example, a bill with debit 120 and credit 20 under one
            // type gives one row of 100. This must run after the bill insert, because it joins
            // #TmpBusinessStatusReport.
            DBUtils.Execute(this.Context, sql);

            //实收信息
            sql = string.Format(@"/*dialect*/select sum(FRealFillingAmount) as FRealFillingAmount,sum(FPresentAmount) as FPresentAmount
                    from T_CRM_CARDJOURNALACCOUNT where FBILLTYPEID='f3d3e2e688c441abb293c80a83666f76'	
                    and FSHOPDAY>=@FStartDate and FSHOPDAY<=@FEndDate and FORGID in ({0})", string.Join(",", orgIdList));
            // Card journal rows of one fixed bill type for the chosen organisations and shop days.
            // Only the first row's sums are taken, for the filling and present amounts.
            var dyCol = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, args.ToArray());
            if (dyCol != null && dyCol.Any())
            {
                ReportData.RealFillingAmount = dyCol.First().GetValue<decimal>("FRealFillingAmount");
                ReportData.PresentAmount = dyCol.First().GetValue<decimal>("FPresentAmount");
            }

            //短款
            sql = string.Format(@"/*dialect*/select sum(FInputAmt) as FInputAmt
                    from POS_TrunBlncAmt where SHOPDAY>=@FStartDate and SHOPDAY<=@FEndDate and FShopID in ({0})", string.Join(",", orgIdList));
            // Shortage is the summed input amount of POS_TrunBlncAmt over the same shops and shop
            // days; it is later subtracted in RealitySumAmount.
            dyCol = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, args.ToArray());
            if (dyCol != null && dyCol.Any())
            {
                ReportData.ShortageAmount = dyCol.First().GetValue<decimal>("FInputAmt");
            }

            // Total net paid over all bills and types; isnull turns an empty table into 0. The
            // same total is used as both machine quantity and turnover, and every rate below
            // divides by it.
            sql = @"/*dialect*/select isnull(sum(ba.PayAmt),0)
                  from #TmpBillBalance ba";
            //上机量
            ReportData.InMachineQty = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);
            //营业额
            ReportData.Turnover = ReportData.InMachineQty;

            //成交单量
            sql = @"/*dialect*/select count(1) from #TmpBusinessStatusReport b(nolock)";
            // #TmpBusinessStatusReport holds one row per dealt bill, so this is the bill count.
            ReportData.DealCount = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            //成交均单价
            ReportData.AverageDealAmount = ReportData.DealCount == 0 ? 0 : Math.Round(ReportData.Turnover / ReportData.DealCount, 2);
            //成交客数
            sql = @"/*dialect*/select sum(isnull(PersonNum,1)) as PersonNum from #TmpBusinessStatusReport b(nolock)";
            // A bill with no PersonNum counts as one guest.
            ReportData.PeopleCount = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            //人均消费
            ReportData.PeopleAverageAmount = ReportData.PeopleCount == 0 ? 0 : Math.Round(ReportData.Turnover / ReportData.PeopleCount, 2);

            //营业分时
            sql = @"/*dialect*/select FCanCi,count(1) as FCount,sum(FSeetAmount) as FSeetAmount
                  from
                    (
                    select case when FTime >='05:00:00' and FTime<'10:30:00' then 1 when FTime >='10:30:00' and FTime<'15:00:00' then 2 else 3 end as FCanCi,sum(ba.PayAmt) as FSeetAmount
                    from #TmpBusinessStatusReport b(nolock)
	                inner join #TmpBillBalance ba(nolock) ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID 
                    group by b.FShopID,b.BillID,FTime
                    ) t
                  group by FCanCi";
            // Each bill is put in a meal period by its order time: 05:00:00 up to but not
            // including 10:30:00 gives 1, 10:30:00 up to but not including 15:00:00 gives 2, and
            // anything else gives 3. That includes times before 05:00, so "04:59:59" falls into 3.
            // Bills without payment rows are dropped by the inner join.
            DynamicObjectCollection list = DBUtils.ExecuteDynamicObject(this.Context, sql);
            foreach (DynamicObject item in list)
            {
                // The outer GROUP BY gives each FCanCi value at most once, so each period is added
                // to only once per build.
                if (item["FCanCi"].ToString() == "1")
                {
                    ReportData.BreakfastCount = ReportData.BreakfastCount + Convert.ToInt32(item["FCount"]);
                    ReportData.BreakfastAmount = ReportData.BreakfastAmount + Convert.ToDecimal(item["FSeetAmount"]);
                }
                else if (item["FCanCi"].ToString() == "2")
                {
                    ReportData.LunchCount = ReportData.LunchCount + Convert.ToInt32(item["FCount"]);
                    ReportData.LunchAmount = ReportData.LunchAmount + Convert.ToDecimal(item["FSeetAmount"]);
                }
                else
                {
                    ReportData.SupperCount = ReportData.SupperCount + Convert.ToInt32(item["FCount"]);
                    ReportData.SupperAmount = ReportData.SupperAmount + Convert.ToDecimal(item["FSeetAmount"]);
                }
            }
            if (ReportData.Turnover > 0)
            { 
                // Percentages are rounded to two decimals. Supper takes the remainder so the three
                // always total 100. For example, 33.33 and 33.33 leave 33.34 for supper.
                decimal breakfastPercent = Math.Round(ReportData.BreakfastAmount / ReportData.Turnover * 100, 2);
                ReportData.BreakfastRate = breakfastPercent.ToString() + "%";
                decimal lunchPercent = Math.Round(ReportData.LunchAmount / ReportData.Turnover * 100, 2);
                ReportData.LunchRate = lunchPercent.ToString() + "%";
                ReportData.SupperRate = (100 - breakfastPercent - lunchPercent).ToString() + "%";
            }
            //堂食招待餐
            sql = @"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                  from
                    (
                    select b.BillID,sum(PayAmt) as FAmount
                    from #TmpBillBalance b(nolock)
                    where exists (select 1 
		                    from POS_BillFood ba(nolock) 
		                    where b.BillID = ba.BillID AND b.FShopID = ba.FShopID and ba.WTFLAG = 2 )
                    group by b.BillID
                    ) t";

            // Counts bills in the payment table that have at least one food line with WTFLAG 2,
            // together with their total paid. An aggregate without GROUP BY returns one row even
            // when nothing matches.
            DynamicObject obj = DBUtils.ExecuteDynamicObject(this.Context, sql).FirstOrDefault();
            decimal besidePercent = 0;
            if (obj != null)
            {
                ReportData.BesidesCount = Convert.ToInt32(obj["FCount"]);
                ReportData.BesidesAmount = Convert.ToDecimal(obj["FAmount"]);
                if (ReportData.Turnover > 0)
                {
                    // The rounded percentage is kept in besidePercent so the eat-in rate below can
                    // be derived from it. It stays 0 when turnover is not positive.
                    besidePercent = Math.Round(ReportData.BesidesAmount / ReportData.Turnover * 100, 2);
                    ReportData.BesidesRate = besidePercent.ToString() + "%";
                }
            }

            //外卖单
            sql = @"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                    from
                    (
                    select b.FShopID,b.BillID,sum(PayAmt) as FAmount
                    from #TmpBusinessStatusReport b(nolock)
	                inner join #TmpBillBalance ba(nolock) ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID 
                    where ISNULL(b.FOutOrderId,'') <> ''
                    group by b.FShopID,b.BillID
                    ) t";

            // A bill counts as takeout when its FOutOrderId is neither null nor empty. Only bills
            // with payment rows are counted, because of the inner join.
            obj = DBUtils.ExecuteDynamicObject(this.Context, sql).FirstOrDefault();
            decimal takeoutPercent = 0;
            if (obj != null)
            {
                ReportData.TakeOutCount = Convert.ToInt32(obj["FCount"]);
                ReportData.TakeOutAmount = Convert.ToDecimal(obj["FAmount"]);
                if (ReportData.Turnover > 0)
                {
                    takeoutPercent = Math.Round(ReportData.TakeOutAmount / ReportData.Turnover * 100, 2);
                    ReportData.TakeOutRate = takeoutPercent.ToString() + "%";
                }
            }
            //堂食餐
            ReportData.EatInCount = ReportData.DealCount - ReportData.BesidesCount - ReportData.TakeOutCount;
            // Eat-in is what remains after the other two groups. For example, 100 bills with 5
            // hospitality and 20 takeout leave 75. When turnover is not positive, both percentages
            // stay 0 and the eat-in rate shows 100%.
            ReportData.EatInAmount = ReportData.Turnover - ReportData.BesidesAmount - ReportData.TakeOutAmount;
            ReportData.EatInRate = (100 - besidePercent - takeoutPercent).ToString() + "%";

            //聚餐信息
            sql = @"/*dialect*/ select BLNCTYPE,count(1) as FCount,sum(FSeetAmount) as FSeetAmount
                    from
                    (
                    select ba.BillID,ba.BLNCTYPE,sum(ba.PayAmt) as FSeetAmount
                    from #TmpBillBalance ba
	                     where ba.BLNCTYPE in ('ST08','ST09','ST10')
                    group by ba.BillID,ba.BLNCTYPE
                    ) t
                    group by BLNCTYPE";
            // The inner query gives one row per bill and type, so each count is the number of
            // bills paid with ST08, ST09 or ST10. Each type appears at most once, so plain
            // assignment is enough.
            list = DBUtils.ExecuteDynamicObject(this.Context, sql);
            foreach (DynamicObject item in list)
            {
                switch (item["BLNCTYPE"].ToString())
                {
                    case "ST08":
                        ReportData.MealsAmount = Convert.ToDecimal(item["FSeetAmount"]);
                        ReportData.MealsCount = Convert.ToInt32(item["FCount"]);
                        break;
                    case "ST09":
                        ReportData.GiveAmount = Convert.ToDecimal(item["FSeetAmount"]);
                        ReportData.GiveCount = Convert.ToInt32(item["FCount"]);
                        break;
                    case "ST10":
                        ReportData.DiscardAmount = Convert.ToDecimal(item["FSeetAmount"]);
                        ReportData.DiscardCount = Convert.ToInt32(item["FCount"]);
                        break;
                }
            }

            //退菜单
            sql = @"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                    from
                    (
                    select b.BillID,sum(ba.AMT) as FAmount
                    from #TmpBusinessStatusReport b(nolock)
                    inner join POS_BillFood ba(nolock) ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID
                    where ba.ISCANCELED = 1 
                    group by b.BillID
                    ) t";
            // Sums the AMT of canceled food lines per dealt bill, and counts the bills that have
            // any such line.
            obj = DBUtils.ExecuteDynamicObject(this.Context, sql).FirstOrDefault();
            if (obj != null)
            {
                ReportData.ReturnCount = Convert.ToInt32(obj["FCount"]);
                // The absolute value is taken, so a stored amount of -36.5 or 36.5 both report
                // 36.5.
                ReportData.ReturnAmount = Math.Abs(Convert.ToDecimal(obj["FAmount"]));
            }

            // JSFS01_SYS payments on bills whose FMorecont is exactly 1.
            sql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
            where ba.BLNCTYPE = 'JSFS01_SYS' and FMorecont = 1";
            //早到
            ReportData.EarlyAndAmount = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);
            //当次营业额-转账
            if (ReportData.EarlyAndAmount <= 0)
            {
                // Used only when the FMorecont-based sum is zero or negative. It takes JSFS01_SYS
                // payments of bills ordered between 05:00:00 and 15:00:00, with both ends
                // included.
                sql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
                    from #TmpBusinessStatusReport temp(nolock)
                    inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
                    where ba.BLNCTYPE = 'JSFS01_SYS'
                    and temp.FTime >='05:00:00' and temp.FTime<='15:00:00' ";

                ReportData.EarlyAndAmount = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);
            }


            // JSFS01_SYS payments ordered outside the 05:00:00 to 15:00:00 window, or on bills
            // with FMorecont above 1.
            sql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
            where ba.BLNCTYPE = 'JSFS01_SYS'
            and ((temp.FTime <'05:00:00' or temp.FTime>'15:00:00') or temp.FMorecont > 1)";
            //次日
            ReportData.MoreLateAmount = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);

            sql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
		    where temp.FMorecont = 0";
            // Payments of every type on bills whose FMorecont is 0.
            ReportData.NotTurnTableAmount = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);

            //销售数量
            sql = @"/*dialect*/ select isnull(SUM(case when (F.ORDERID=F.MAINORDERID) then 0 else F.QTY end),0) AS QTY
                from #TmpBillBalance temp(nolock) 
	            inner join POS_BillFood f(nolock) on f.FSHOPID = temp.FShopID and  f.BillID = temp.BillID";
            // Lines whose ORDERID equals MAINORDERID add 0, and all others add their QTY. The join
            // runs through the payment table, so only bills with payment rows contribute.
            ReportData.SalesSumQty = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);

            //营业员转款信息
            sql = string.Format(@"/*dialect*/ select sum(case when e.fNumber = d.FNUMBER then 0 else c.fREALRECAMOUNTFOR end) as bankAmt
             ,sum(case when e.fNumber = d.FNUMBER then c.fREALRECAMOUNTFOR else 0 end) as cashAmt
             ,isnull(c.F_JALMEREN_GC,0) as F_JALMEREN_GC
             from T_AR_RECEIVEBILL a(nolock)
             inner join t_bd_customer b(nolock) on  a.FPAYUNITTYPE = 'BD_Customer' and a.FPAYUNIT = b.FCUSTID and b.fnumber = '098'
             inner join T_AR_RECEIVEBILLENTRY c(nolock) on a.fid= c.fid
             inner join T_CN_BANKACNT d(nolock) on c.FACCOUNTID = d.FBANKACNTID
             inner join T_BD_DEPARTMENT dept(nolock) on dept.FDEPTID = a.FSALEDEPTID
             inner join T_ORG_ORGANIZATIONS e(nolock) on dept.FNUMBER = e.fNumber
             where a.FDATE >= @FStartDate and a.FDATE<=@FEndDate and a.FCANCELSTATUS = 'A' and e.FORGID in ({0}) group by c.F_JALMEREN_GC ", string.Join(",", orgIdList));
            // Receipt bills from the customer numbered 098, with cancel status A, dated in the
            // period and belonging to departments whose number matches a chosen organisation. An
            // entry counts as cash when the organisation number equals the bank account number,
            // and as bank otherwise. Rows are grouped by F_JALMEREN_GC.
            DynamicObjectCollection sumResults = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, args.ToArray());
            if (sumResults.Count > 0)
            {
                // Totals over all groups: cash goes to ReplenishingTheFund and bank to
                // RealitySaveAmount. The early and late amounts keep their query values when no
                // receipt row is found.
                ReportData.ReplenishingTheFund = sumResults.Sum(o => o.GetDynamicObjectItemValue<decimal>("cashAmt"));
                ReportData.RealitySaveAmount = sumResults.Sum(o => o.GetDynamicObjectItemValue<decimal>("bankAmt"));
                //业务互转金额
                decimal cashAmt = sumResults.Where(o => o.GetDynamicObjectItemValue<string>("F_JALMEREN_GC", "0").Trim() == "2").Sum(p => p.GetDynamicObjectItemValue<decimal>("cashAmt"));
                // Cash in the group whose trimmed code is "2" is taken off the late amount, and
                // the rest of the cash is taken off the early amount. For example, 500 cash with
                // 200 in group "2" gives 300 off EarlyAndAmount (1000 becomes 700) and 200 off
                // MoreLateAmount (400 becomes 200).
                decimal otherCashAmt = ReportData.ReplenishingTheFund - cashAmt;
                ReportData.EarlyAndAmount = ReportData.EarlyAndAmount - otherCashAmt;
                ReportData.MoreLateAmount = ReportData.MoreLateAmount - cashAmt;
            }
              // Late-window cash, in the same sense as MoreLateAmount, counted only on the end
              // shop day and read directly from POS_BILLBALANCE as Debit minus Credit.
              sql = string.Format(@"/*dialect*/ select isnull(sum(ba.DEBIT - ba.CREDIT),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            		inner join POS_BILLBALANCE ba(nolock) ON temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID and ba.BLNCTYPE = 'JSFS01_SYS'
            where ((FTime <'05:00:00' or FTime>'15:00:00') or FMorecont > 1) AND temp.SHOPDAY BETWEEN '{0}' and '{0}' ", endDate);
            decimal MoreLateAmount2 = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);

            // The day before the start date. Its late cash belongs to this period.
            // #TmpBusinessStatusReport only holds bills from the start date onward, so that day's
            // dealt bills of the chosen shops are read from the bill tables, by their time of
            // order as in FTime.
            string previousDay = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).AddDays(-1).ToString("yyyy-MM-dd");
            // It uses the same shop list and station filter as the main bill insert and the same
            // late-window test. The shop day is bounded to the previous day on both sides.
            sql = string.Format(@"/*dialect*/ select isnull(sum(ba.DEBIT - ba.CREDIT),0) as FSeetAmount
                    from POS_Bill b(nolock)
                    inner join POS_BillState bs(nolock) on b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID and bs.BillState = 49
                    inner join POS_BILLBALANCE ba(nolock) ON bs.BillID = ba.BillID AND b.FShopID = ba.FShopID and ba.BLNCTYPE = 'JSFS01_SYS'
                    where ((CONVERT(varchar(100), b.TIMEORDER, 8)<'05:00:00' or CONVERT(varchar(100), b.TIMEORDER, 8)>'15:00:00') or bs.morecont>1) 
                    and b.FShopID in ({2}) AND b.IsRevoked = 0 and b.SHOPDAY >= '{0}' and b.SHOPDAY <='{0}' {1}", previousDay, withSql, string.Join(",", orgIdList));
            decimal QMan = DBUtils.ExecuteScalar<decimal>(this.Context, sql, 0);
            // The end day's late cash is removed and the previous day's is added. For example, 700
            // + 200 - 50 + 80 = 930.
            ReportData.ShouldSaveAmount = ReportData.EarlyAndAmount + ReportData.MoreLateAmount - MoreLateAmount2 + QMan;
            // What should have been saved, minus cash and bank receipts. For example, 930 - 500 -
            // 300 leaves a difference of 130.
            ReportData.DayDiffAmount = ReportData.ShouldSaveAmount - ReportData.ReplenishingTheFund - ReportData.RealitySaveAmount;

            // Net paid summed over settlement types whose FTYPE and FSETTLECATEGORY are both '1'.
            sql = string.Format(@"/*dialect*/ select sum(ba.PayAmt) as FSeetAmount  from #TmpBillBalance ba(nolock)
		inner join T_BD_SETTLETYPE seet(nolock) on ba.BLNCTYPE = seet.FNUMBER WHERE SEET.FTYPE='1' AND SEET.FSETTLECATEGORY='1'");
            var settleAmountRows = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text);
            if (settleAmountRows != null && settleAmountRows.Any())
            {
                // Card filling amount plus that settlement sum, minus the shortage.
                ReportData.RealitySumAmount = ReportData.RealFillingAmount + settleAmountRows.First().GetValue<decimal>("FSeetAmount") - ReportData.ShortageAmount;
            }

            // The header figures are stored on ReportData, and the returned name is that of the
            // bill temp table.
            return reportTempTable;
        }

        ///<summary>
        ///创建会话级临时表，用于存储报表临时数据
        ///</summary>
        ///<returns>Session级临时表名</returns>
        private string CreateTempTable()
        {
            //需要报表计算的基本数据
            string reportTempTableCreateSql = @"(
                            BillID              bigint				DEFAULT 0,
                            FShopID             int					DEFAULT 0,
                            FTime               varchar(100)    DEFAULT ' ',
                            SHOPDAY             datetime,
                            PersonNum           int					DEFAULT 0,
                            FMorecont			int					DEFAULT 0,
                            FOutOrderId         varchar(100)    DEFAULT ' ',
                            OPENSTATION         int					DEFAULT 0
                        )";
            // Session-scoped table holding one row per dealt bill. The shop time is text, so the
            // string window comparisons used above work on it.
            string reportTempTable = DBUtils.CreateSessionTemplateTable(this.Context, "TmpBusinessStatusReport", reportTempTableCreateSql);

            //创建临时表索引，BillID,FShopId作为索引
            string reportTempTableIndexCreateSql = string.Format(@" CREATE INDEX {0} ON {1} (BillID,FShopId)", reportTempTable.ToUpper().Replace("#", "IDX_") + "_BILLID_SHOPID", reportTempTable);
            // The index name comes from the table name: upper-cased, with "#" replaced by "IDX_",
            // and "_BILLID_SHOPID" appended. For example, "#TmpX" gives "IDX_TMPX_BILLID_SHOPID".
            // The index covers the BillID and FShopId join used throughout.
            DBUtils.CreateSessionTemplateTableIndex(this.Context, reportTempTableIndexCreateSql);
            return reportTempTable;
        }

        /// <summary>
        /// 创建临时表-支付方式
        /// </summary>
        /// <returns></returns>
        private string CreateTempPayTable()
        {
            //需要报表计算的基本数据
            string reportTempTableCreateSql = @"(
                            BillID              bigint				DEFAULT 0,
                            FShopID             int					DEFAULT 0,
                            BlncType            varchar(100)    DEFAULT ' ',
                            PayAmt              decimal(23,10)  DEFAULT 0
                        )";
            // Session-scoped table with one net payment row per bill and settlement type. PayAmt
            // keeps 10 decimal places, so sums are only rounded where the code rounds them.
            string reportTempTable = DBUtils.CreateSessionTemplateTable(this.Context, "TmpBillBalance", reportTempTableCreateSql);

            //创建临时表索引，BillID,FShopId作为索引
            string reportTempTableIndexCreateSql = string.Format(@" CREATE INDEX {0} ON {1} (BillID,FShopId)", reportTempTable.ToUpper().Replace("#", "IDX_") + "_BILLID_SHOPID", reportTempTable);
            DBUtils.CreateSessionTemplateTableIndex(this.Context, reportTempTableIndexCreateSql);
            return reportTempTable;
        }

        /// <summary>
        /// 取多选基础资料的值信息
        /// </summary>
        /// <param name="pRptParams">当前的过滤信息</param>
        /// <param name="fieldKey">字段标识</param>
        /// <param name="propertyKey">基础资料的属性key</param>
        /// <returns>基础资料的值的集合，如果没有取到，则返回空结合</returns>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Each element of the multi-select collection holds the chosen base-data object under
            // the same field key. The requested property is turned into a string. A missing or
            // empty selection gives an empty list, not null.
            DynamicObjectCollection customfilter = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            List<string> retValues = new List<string>();
            if (customfilter != null && customfilter.Any())
            {
                retValues.AddRange(customfilter.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));
            }

            return retValues;
        }
        /// <summary>
        /// Same lookup, reading the selection from a filter object given directly instead of from
        /// report parameters.
        /// </summary>
        protected virtual IList<string> GetMuliteBaseDataValues(DynamicObject customFilter, string fieldKey, string propertyKey)
        {
            DynamicObjectCollection customfilter = customFilter[fieldKey] as DynamicObjectCollection;
            List<string> retValues = new List<string>();
            if (customfilter != null && customfilter.Any())
            {
                retValues.AddRange(customfilter.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));
            }

            return retValues;
        }
    }
}
