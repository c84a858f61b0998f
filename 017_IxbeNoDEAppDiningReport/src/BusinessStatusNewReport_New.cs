/*
 * Builds a dining business-status report with two parts: header totals and shares, and a grid of
 * payment totals for each settlement type. BuilderReportSqlAndTempTable runs first and calls
 * GetReportTitle inside one transaction scope. GetReportTitle fills two session temp tables, one
 * of dealt bills and one of per-bill payment sums by settlement type. It then computes the header
 * figures into the shared ReportData object from those tables, card journals, shift entries and
 * receipt bills. The builder then selects the grid rows from the payment table into the
 * framework's table. GetReportTitles only reads ReportData, so the builder must have run first on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Transactions;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Core.Report;
using IxbeNo.FIN.Core;
using IxbeNo.DE.Common;
namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 营业状况一览表（新）
    /// </summary>
    [Description("营业状况一览表（新）")]
    public class BusinessStatusNewReport_New : SysReportBaseService
    {
        /// <summary>
        /// Shared header figures: BuilderReportSqlAndTempTable creates this object, GetReportTitle
        /// fills it and GetReportTitles reads it. It is null until the builder runs, so reading
        /// titles before that throws NullReferenceException.
        /// </summary>
        private BusinessStatusData_New ReportData;
        public override void Initialize()
        {
            base.Initialize();

            List<DecimalControlField> listDecCtrlField = new List<DecimalControlField>();
            // Ties the precision of the FSeetAmount grid column to the FDigits column, which the
            // builder's SQL sets to 2 on every row.
            listDecCtrlField.Add(new DecimalControlField("FDigits","FSeetAmount"));
            this.ReportProperty.DecimalControlFieldList = listDecCtrlField;
        }
        /// <summary>
        /// 获取报表表头
        /// </summary>
        /// <param name="filter"></param>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Each header value is the text of a ReportData figure. Amounts are tagged as decimal
            // storage. Counts, and the share fields, which are strings built with a trailing %,
            // are passed as plain text.
            ReportTitles reportTitles = new ReportTitles();
            reportTitles.AddTitle("FOrgId", ReportData.OrgName);
            reportTitles.AddTitle("FORGNUMBER", ReportData.OrgNumber);
            reportTitles.AddTitle("FDate", ReportData.Date);
            reportTitles.AddTitle("FWorkstation", ReportData.Workstation);
            reportTitles.AddTitle("FTurnover", ReportData.Turnover.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FDealCount", ReportData.DealCount.ToString());
            reportTitles.AddTitle("FAverageDealAmount", ReportData.AverageDealAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FPeopleCount", ReportData.PeopleCount.ToString());
            reportTitles.AddTitle("FPeopleAverageAmount", ReportData.PeopleAverageAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FBreakfastCount", ReportData.BreakfastCount.ToString());
            reportTitles.AddTitle("FBreakfastAmount", ReportData.BreakfastAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FBreakfastRate", ReportData.BreakfastRate);
            reportTitles.AddTitle("FLunchCount", ReportData.LunchCount.ToString());
            reportTitles.AddTitle("FLunchAmount", ReportData.LunchAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FLunchRate", ReportData.LunchRate);
            reportTitles.AddTitle("FSupperCount", ReportData.SupperCount.ToString());
            reportTitles.AddTitle("FSupperAmount", ReportData.SupperAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FSupperRate", ReportData.SupperRate);
            reportTitles.AddTitle("FEatInCount", ReportData.EatInCount.ToString());
            reportTitles.AddTitle("FEatInAmount", ReportData.EatInAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FEatInRate", ReportData.EatInRate);
            reportTitles.AddTitle("FTakeOutCount", ReportData.TakeOutCount.ToString());
            reportTitles.AddTitle("FTakeOutAmount", ReportData.TakeOutAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FTakeOutRate", ReportData.TakeOutRate);
            reportTitles.AddTitle("FBesidesCount", ReportData.BesidesCount.ToString());
            reportTitles.AddTitle("FBesidesAmount", ReportData.BesidesAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FBesidesRate", ReportData.BesidesRate);
            reportTitles.AddTitle("FReturnCount", ReportData.ReturnCount.ToString());
            reportTitles.AddTitle("FReturnAmount", ReportData.ReturnAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FGiveCount", ReportData.GiveCount.ToString());
            reportTitles.AddTitle("FGiveAmount", ReportData.GiveAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FCancelCount", ReportData.CancelCount.ToString());
            reportTitles.AddTitle("FCancelAmount", ReportData.CancelAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FMealsCount", ReportData.MealsCount.ToString());
            reportTitles.AddTitle("FMealsAmount", ReportData.MealsAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FDiscardCount", ReportData.DiscardCount.ToString());
            reportTitles.AddTitle("FDiscardAmount", ReportData.DiscardAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FRoundoffAmount", ReportData.RoundoffAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FShortageAmount", ReportData.ShortageAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FPresentAmount", ReportData.PresentAmount.ToString(), SqlStorageType.Decimal);
            reportTitles.AddTitle("FRealFillingAmount", ReportData.RealFillingAmount.ToString(), SqlStorageType.Decimal);
            return reportTitles;
        }
        /// <summary>
        /// 生成报表取数的SQL和创建临时表
        /// 其它的相关设置可在KSQL_SEQSQL里进行字段取数设置和排序设置
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            base.BuilderReportSqlAndTempTable(filter, tableName);
            
            // A new object on every build keeps figures from an earlier run out of this one. This
            // matters because GetReportTitle adds the meal-period totals with +=.
            ReportData = new BusinessStatusData_New();
            // The temp-table work and the final select share one required transaction scope.
            // Complete is reached only if every statement before it returns without throwing.
            using (KDTransactionScope tx = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Must run before the select below, because it creates and fills #TmpBillBalance,
                // which the select reads by that literal name.
                GetReportTitle(filter);
                // Groups the payment table by the settlement type's name for locale 2052 and
                // writes one grid row per name, with a row count, an amount sum and a fixed
                // FDigits of 2. KSQL_SEQ is given count(1) desc, so the row sequence puts the
                // largest count first. Payment rows whose BLNCTYPE has no matching settlement type
                // are dropped by the inner join.
                string insertSql = string.Format(@"/*dialect*/ select seetl.FNAME as FSeetType,count(1) as FSeetCount,sum(ba.PayAmt) as FSeetAmount,2 as FDigits,{1}
                                        into {0}
                                        from #TmpBillBalance ba(nolock)
                		                inner join T_BD_SETTLETYPE seet(nolock) on ba.BLNCTYPE = seet.FNUMBER
               		                    left join T_BD_SETTLETYPE_L seetl(nolock) on seet.FID = seetl.FID and seetl.FLOCALEID = 2052
                                        group by seetl.FNAME", tableName, string.Format(KSQL_SEQ, "count(1) desc"));
                DBUtils.Execute(this.Context, insertSql);
                tx.Complete();
            }
        }
        /// <summary>
        /// Fills both temp tables and every ReportData figure in a fixed order: the main bill
        /// table, then the payment table that joins it, then the scalar figures that read one or
        /// both tables. Later figures reuse earlier ones. Turnover feeds the averages and shares,
        /// and EarlyAndAmount and MoreLateAmount are adjusted by the receipt query before
        /// ShouldSaveAmount uses them, so steps can't be reordered freely.
        /// </summary>
        private string GetReportTitle(IRptParams filter)
        {
            string mainTable = CreateTempTable();
            string payTable = CreateTempPayTable();
            // Organization ids go unquoted into IN lists below. When nothing is chosen, the single
            // "0" added next keeps each IN (...) clause valid SQL.
            var orgIds = GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            if (!orgIds.Any()) { orgIds.Add("0"); } //没有组织就取0
            ReportData.OrgName = string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name"));
            ReportData.OrgNumber = string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number"));
            // Both dates are cut to yyyy-MM-dd text. That same text feeds the split-table lookups,
            // the SQL parameters and the Date header, which joins the two dates with a hyphen.
            string startDate = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).ToString("yyyy-MM-dd");
            string endDate = ((DateTime)filter.FilterParameter.CustomFilter["FEndDate"]).ToString("yyyy-MM-dd");
            ReportData.Date = string.Format("{0}-{1}", startDate, endDate);
            // The range-specific table expressions returned here are placed into the SQL texts
            // below where the plain table names would stand.
            string POS_Bill = this.Context.GetSplitTableSQL("POS_Bill", startDate, endDate);
            string POS_BillState = this.Context.GetSplitTableSQL("POS_BillState", startDate, endDate);
            string POS_BillBalance = this.Context.GetSplitTableSQL("POS_BillBalance", startDate, endDate);
            string POS_BillFood = this.Context.GetSplitTableSQL("POS_BillFood", startDate, endDate);
            string wsWhere = "";
            var wsList = filter.FilterParameter.CustomFilter["FWorkstationId"] as DynamicObjectCollection;
            if ((wsList != null) && wsList.Any())
            {
                // Each workstation number has its single quotes doubled and is quoted, and the
                // results are joined into an IN list on OPENSTATION, e.g. A1 and B'2 give and
                // b.OPENSTATION in ('A1','B''2'). The same clause is reused later for the day
                // before the start date.
                wsWhere = string.Format(" and b.OPENSTATION in ('{0}')", string.Join("','",wsList.Select(p => Convert.ToString(((DynamicObject)p["FWorkstationId"])["Number"]).Replace("'", "''"))));
                ReportData.Workstation = string.Join(",", wsList.Select(p => ((DynamicObject)p["FWorkstationId"])["Name"]));
            }
            else
            {
                // With no workstation chosen, no filter is added and the header shows the literal
                // 全部.
                ReportData.Workstation = "全部";
            }
            // Keeps one row per bill that is not revoked, belongs to a chosen shop, has a shop day
            // in range and has a state row with BillState 49. FTime is TIMEORDER converted with
            // style 8, giving zero-padded hh:mi:ss text, so later queries can compare it to
            // strings such as '10:30:00'.
            string insertSql = string.Format(@"/*dialect*/
                                    insert into {0}(BillID,FShopID,FTime,SHOPDAY,PersonNum,FMorecont,FOutOrderId)
                                    select bs.BillID,b.FShopID,CONVERT(varchar(100), b.TIMEORDER, 8) as FTime,b.SHOPDAY,bs.PersonNum,bs.morecont,b.OutOrderId
                                    from {6} b
                                    inner join {5} bs on b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID and bs.BillState = 49
                                    where b.FShopID in ({1}) AND b.IsRevoked = 0 and b.SHOPDAY >= @FStartDate and b.SHOPDAY <= @FEndDate {2}", mainTable, string.Join(",", orgIds),wsWhere, startDate, endDate, POS_BillState, POS_Bill);
            List<SqlParam> paramterList = new List<SqlParam>
            {
                new SqlParam("@FStartDate", KDDbType.DateTime, startDate),
                new SqlParam("@FEndDate", KDDbType.DateTime, endDate)
            };
            // The dates go in as parameters here, and the same list is reused by the recharge,
            // shift-entry and receipt queries.
            DBUtils.Execute(this.Context, insertSql, paramterList);
            // Sums Debit minus Credit per bill and settlement type for bills already in the main
            // table, leaving out BAMT rows. It must follow the main insert because it joins that
            // table.
            insertSql = string.Format(@"/*dialect*/
                                insert into {0}(BillID,FShopID,BlncType,PayAmt)
                                select bb.BillID,bb.FShopID,bb.BlncType,sum(bb.Debit - bb.Credit)
                                from #TmpBusinessStatusReport b(nolock)
                                inner join {1} bb on b.BillID = bb.BillID and b.FShopID = bb.FShopID and bb.BlncType <> 'BAMT'
                                group by bb.FShopID,bb.BillID,bb.BlncType", payTable, POS_BillBalance);
            DBUtils.Execute(this.Context, insertSql);//该表需要先更新数据

            // Card journal lines of one fixed bill type within the dates and organizations are
            // summed into the recharge amount and the present amount.
            insertSql = string.Format(@"/*dialect*/select sum(FRealFillingAmount) as FRealFillingAmount,sum(FPresentAmount) as FPresentAmount
                    from T_CRM_CARDJOURNALACCOUNT where FBILLTYPEID='f3d3e2e688c441abb293c80a83666f76'	
                    and FSHOPDAY>=@FStartDate and FSHOPDAY<=@FEndDate and FORGID in ({0})", string.Join(",", orgIds));//统计充值
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(this.Context, insertSql, null, null, CommandType.Text, paramterList.ToArray());
            if ((dyColl != null) && dyColl.Any())
            {
                ReportData.RealFillingAmount = dyColl.First().GetValue<decimal>("FRealFillingAmount");
                ReportData.PresentAmount = dyColl.First().GetValue<decimal>("FPresentAmount");
            }
            // Shift entries for the same days and shops give ShortageAmount, which is later
            // subtracted from RealitySumAmount.
            insertSql = string.Format(@"/*dialect*/select sum(FInputAmt) as FInputAmt
                    from POS_TrunBlncAmt where SHOPDAY>=@FStartDate and SHOPDAY<=@FEndDate and FShopID in ({0})", string.Join(",", orgIds));//换班录入统计       
            dyColl = DBUtils.ExecuteDynamicObject(this.Context, insertSql, null, null, CommandType.Text, paramterList.ToArray());
            if ((dyColl != null) && dyColl.Any())
            {
                ReportData.ShortageAmount = dyColl.First().GetValue<decimal>("FInputAmt");
            }
            // Turnover is the total of the whole payment table, so every settlement type except
            // the excluded BAMT counts as revenue. isnull turns an empty table into 0 instead of
            // NULL.
            insertSql = @"/*dialect*/select isnull(sum(ba.PayAmt),0)
                  from #TmpBillBalance ba";//营收
            ReportData.InMachineQty = DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);
            ReportData.Turnover = ReportData.InMachineQty;
            insertSql = @"/*dialect*/select count(1) from #TmpBusinessStatusReport b(nolock)";//成交笔数
            ReportData.DealCount = DBUtils.ExecuteScalar<int>(this.Context, insertSql, 0);
            // Zero deals give 0 instead of a division by zero. Otherwise the result is rounded to
            // 2 places, e.g. 1000 over 8 deals gives 125.00 and 100 over 3 gives 33.33.
            ReportData.AverageDealAmount = ReportData.DealCount == 0 ? 0 : Math.Round(ReportData.Turnover / ReportData.DealCount, 2);//平均成交金额
            // A NULL PersonNum counts as one person, while a stored 0 counts as none.
            insertSql = @"/*dialect*/select sum(isnull(PersonNum,1)) as PersonNum from #TmpBusinessStatusReport b(nolock)";//成交人数
            ReportData.PeopleCount = DBUtils.ExecuteScalar<int>(this.Context, insertSql, 0);
            // Same zero guard and rounding as the per-deal average, e.g. 900 over 12 people gives
            // 75.00.
            ReportData.PeopleAverageAmount = ReportData.PeopleCount == 0 ? 0 : Math.Round(ReportData.Turnover / ReportData.PeopleCount, 2);//人均成交金额
            // Each bill gets a period from its FTime text. 05:00:00 up to before 10:30:00 is 1,
            // 10:30:00 up to before 15:00:00 is 2, and anything else, including times before
            // 05:00:00, is 3. E.g. 09:15:00 gives 1, 14:59:59 gives 2 and 03:10:00 gives 3. The
            // inner query sums each bill's payments, so the outer count is bills per period, and
            // bills with no payment row drop out.
            insertSql = @"/*dialect*/select FCanCi,count(1) as FCount,sum(FSeetAmount) as FSeetAmount
                  from
                    (
                    select case when FTime >='05:00:00' and FTime<'10:30:00' then 1 when FTime >='10:30:00' and FTime<'15:00:00' then 2 else 3 end as FCanCi,sum(ba.PayAmt) as FSeetAmount
                    from #TmpBusinessStatusReport b(nolock)
	                inner join #TmpBillBalance ba(nolock) ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID 
                    group by b.FShopID,b.BillID,FTime
                    ) t
                  group by FCanCi";//早，中，晚餐
            DynamicObjectCollection coll = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text,new SqlParam[0]);
            foreach (DynamicObject dy in coll)
            {
                if (dy["FCanCi"].ToString() == "1")
                {
                    ReportData.BreakfastCount += Convert.ToInt32(dy["FCount"]);
                    ReportData.BreakfastAmount += Convert.ToDecimal(dy["FSeetAmount"]);
                }
                else if (dy["FCanCi"].ToString() == "2")
                {
                    ReportData.LunchCount += Convert.ToInt32(dy["FCount"]);
                    ReportData.LunchAmount += Convert.ToDecimal(dy["FSeetAmount"]);
                }
                else
                {
                    ReportData.SupperCount += Convert.ToInt32(dy["FCount"]);
                    ReportData.SupperAmount += Convert.ToDecimal(dy["FSeetAmount"]);
                }
            }
            // Shares are computed only when Turnover is positive. Otherwise the three share
            // strings keep the values ReportData starts with.
            if (ReportData.Turnover > 0)
            {
                decimal BreakfastRate = Math.Round((ReportData.BreakfastAmount / ReportData.Turnover) * 100, 2);
                ReportData.BreakfastRate = BreakfastRate.ToString() + "%";//早餐占比
                decimal LunchRate = Math.Round((ReportData.LunchAmount / ReportData.Turnover) * 100, 2);
                ReportData.LunchRate = LunchRate.ToString() + "%";//中餐占比
                // Supper takes the remainder, so the three shares add to exactly 100. With
                // turnover 1000 and breakfast and lunch at 333.333 each, the shares are 33.33%,
                // 33.33% and 33.34%.
                ReportData.SupperRate = (100 - BreakfastRate - LunchRate).ToString() + "%";//晚餐占比
            }

            // A bill counts as carry-out when any of its food rows has WTFLAG 2. The subquery
            // groups by BillID alone and sums that bill's payments, so the count gives bills and
            // the sum gives their payment total.
            insertSql = string.Format(@"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                  from
                    (
                    select b.BillID,sum(PayAmt) as FAmount
                    from #TmpBillBalance b(nolock)
                    where exists (select 1 
		                    from {0} ba 
		                    where b.BillID = ba.BillID AND b.FShopID = ba.FShopID and ba.WTFLAG = 2 )
                    group by b.BillID
                    ) t", POS_BillFood);//外带
            var BesidesColl = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, new SqlParam[0]);
            var item = BesidesColl.FirstOrDefault();
            // messageRate and takeOutRate stay 0 unless their share is computed, so EatInRate
            // below always gets a value, even when Turnover is 0.
            decimal messageRate = 0;
            if (item != null)
            {
                ReportData.BesidesCount = Convert.ToInt32(item["FCount"]);//外带笔数
                ReportData.BesidesAmount = Convert.ToDecimal(item["FAmount"]);//外带金额
                if (ReportData.Turnover > 0)
                {
                    messageRate = Math.Round((ReportData.BesidesAmount / ReportData.Turnover) * 100, 2);
                    ReportData.BesidesRate = messageRate.ToString() + "%";//外带占比 
                }
            }
            // A bill counts as delivery when its FOutOrderId is neither NULL nor empty. The
            // per-bill sum and count follow the same shape as the carry-out query.
            insertSql = @"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                    from
                    (
                    select b.FShopID,b.BillID,sum(PayAmt) as FAmount
                    from #TmpBusinessStatusReport b(nolock)
	                inner join #TmpBillBalance ba(nolock) ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID 
                    where ISNULL(b.FOutOrderId,'') <> ''
                    group by b.FShopID,b.BillID
                    ) t";//外卖
            var takeOutColl = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, new SqlParam[0]);
            var item_1 = takeOutColl.FirstOrDefault();
            decimal takeOutRate = 0;
            if (item_1 != null)
            {
                ReportData.TakeOutCount = Convert.ToInt32(item_1["FCount"]);//外卖笔数 
                ReportData.TakeOutAmount = Convert.ToDecimal(item_1["FAmount"]);//外卖金额
                if (ReportData.Turnover > 0)
                {
                    takeOutRate = Math.Round((ReportData.TakeOutAmount / ReportData.Turnover) * 100, 2);
                    ReportData.TakeOutRate = takeOutRate.ToString() + "%";//外卖金额占比
                }
            }
            //堂食笔数=成交数量-外带笔数-外卖笔数；堂食金额=营收金额-外带金额合计-外卖金额合计；堂食占比=100-外带占比-外卖占比
            ReportData.EatInCount = ReportData.DealCount - ReportData.BesidesCount - ReportData.TakeOutCount;//堂食笔数
            ReportData.EatInAmount = ReportData.Turnover - ReportData.BesidesAmount - ReportData.TakeOutAmount;//堂食金额
            // With Turnover at 0, both subtracted shares are 0 and this shows 100%. With carry-out
            // at 12.5 and delivery at 20, it shows 67.5%.
            ReportData.EatInRate = (100 - messageRate - takeOutRate).ToString() + "%";//堂食占比
            // Only the codes ST08, ST09 and ST10 are read, with a bill count and payment sum per
            // code. Each code comes back as at most one row, so the plain assignments below don't
            // overwrite one another.
            insertSql = @"/*dialect*/ select BLNCTYPE,count(1) as FCount,sum(FSeetAmount) as FSeetAmount
                    from
                    (
                    select ba.BillID,ba.BLNCTYPE,sum(ba.PayAmt) as FSeetAmount
                    from #TmpBillBalance ba
	                     where ba.BLNCTYPE in ('ST08','ST09','ST10')
                    group by ba.BillID,ba.BLNCTYPE
                    ) t
                    group by BLNCTYPE";
            coll = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, new SqlParam[0]);
            foreach (DynamicObject dy in coll)
            {
                //根据结算方式获取费用
                switch (dy["BLNCTYPE"].ToString())
                {
                    case "ST08":
                        ReportData.MealsAmount = Convert.ToDecimal(dy["FSeetAmount"]);
                        ReportData.MealsCount = Convert.ToInt32(dy["FCount"]);
                        break;
                    case "ST09":
                        ReportData.GiveAmount = Convert.ToDecimal(dy["FSeetAmount"]);
                        ReportData.GiveCount = Convert.ToInt32(dy["FCount"]);
                        break;
                    case "ST10":
                        ReportData.DiscardAmount = Convert.ToDecimal(dy["FSeetAmount"]);
                        ReportData.DiscardCount = Convert.ToInt32(dy["FCount"]);
                        break;
                    default:
                        break;
                }
            }
            // Food rows flagged ISCANCELED = 1 on bills in the main table are summed per bill, so
            // the count gives the bills that have any such row.
            insertSql = string.Format(@"/*dialect*/ select count(1) as FCount,sum(FAmount) as FAmount
                    from
                    (
                    select b.BillID,sum(ba.AMT) as FAmount
                    from #TmpBusinessStatusReport b(nolock)
                    inner join {0} ba ON b.BillID = ba.BillID AND b.FShopID = ba.FShopID
                    where ba.ISCANCELED = 1 
                    group by b.BillID
                    ) t", POS_BillFood);//退菜
            var retColl = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, new SqlParam[0]);
            var retItem = retColl.FirstOrDefault();
            if (retItem != null)
            {
                ReportData.ReturnCount = Convert.ToInt32(retItem["FCount"]);
                // The amount is kept as its absolute value, so a sum of -36.50 becomes 36.50.
                ReportData.ReturnAmount = Math.Abs(Convert.ToDecimal(retItem["FAmount"]));
            }
            //早晚餐现金收入
            insertSql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
            where ba.BLNCTYPE = 'JSFS01_SYS' and FMorecont = 1";
            // The first pass takes JSFS01_SYS payments on bills with FMorecont = 1. Only when that
            // total is zero or less does the code fall back to a time window.
            ReportData.EarlyAndAmount= DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);
            if (ReportData.EarlyAndAmount <= 0)
            {
                // The fallback window runs from 05:00:00 to 15:00:00, inclusive at both ends,
                // unlike the meal split, which stops before 15:00:00.
                insertSql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
                    from #TmpBusinessStatusReport temp(nolock)
                    inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
                    where ba.BLNCTYPE = 'JSFS01_SYS'
                    and temp.FTime >='05:00:00' and temp.FTime<='15:00:00' ";
                ReportData.EarlyAndAmount = DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);
            }
            //加晚餐现金收入（其他时间段，包括了晚餐）
            insertSql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
            where ba.BLNCTYPE = 'JSFS01_SYS'
            and ((temp.FTime <'05:00:00' or temp.FTime>'15:00:00') or temp.FMorecont > 1)";
            ReportData.MoreLateAmount = DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);


            //统计下清台金额
            insertSql = @"/*dialect*/ select isnull(sum(ba.PayAmt),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            inner join #TmpBillBalance ba(nolock) on temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID
		    where temp.FMorecont = 0";
            ReportData.NotTurnTableAmount=DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);

            // Sums food quantities on bills present in the payment table, counting 0 for rows
            // whose ORDERID equals MAINORDERID.
            insertSql = $@"/*dialect*/ select isnull(SUM(case when (F.ORDERID=F.MAINORDERID) then 0 else F.QTY end),0) AS QTY
                from #TmpBillBalance temp(nolock) 
	            inner join {POS_BillFood} f on f.FSHOPID = temp.FShopID and  f.BillID = temp.BillID";
            ReportData.SalesSumQty = DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);


            // A receipt entry counts only when the payer is the customer numbered 098, the sale
            // department's number matches a chosen organization, the date is in range and
            // FCANCELSTATUS is 'A'. An entry goes to cashAmt when that organization number equals
            // the bank account number, and to bankAmt otherwise. Rows are grouped by
            // F_JALMEREN_GC, with NULL shown as 0.
            insertSql = string.Format(@"/*dialect*/ select sum(case when e.fNumber = d.FNUMBER then 0 else c.fREALRECAMOUNTFOR end) as bankAmt
             ,sum(case when e.fNumber = d.FNUMBER then c.fREALRECAMOUNTFOR else 0 end) as cashAmt
             ,isnull(c.F_JALMEREN_GC,0) as F_JALMEREN_GC
             from T_AR_RECEIVEBILL a(nolock)
             inner join t_bd_customer b(nolock) on  a.FPAYUNITTYPE = 'BD_Customer' and a.FPAYUNIT = b.FCUSTID and b.fnumber = '098'
             inner join T_AR_RECEIVEBILLENTRY c(nolock) on a.fid= c.fid
             inner join T_CN_BANKACNT d(nolock) on c.FACCOUNTID = d.FBANKACNTID
             inner join T_BD_DEPARTMENT dept(nolock) on dept.FDEPTID = a.FSALEDEPTID
             inner join T_ORG_ORGANIZATIONS e(nolock) on dept.FNUMBER = e.fNumber
             where a.FDATE >= @FStartDate and a.FDATE<=@FEndDate and a.FCANCELSTATUS = 'A' and e.FORGID in ({0}) group by c.F_JALMEREN_GC ",string.Join(",", orgIds));
            DynamicObjectCollection paycoll = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, paramterList.ToArray());
            // With no receipt rows, the cash and bank totals keep their starting values and the
            // two period cash sums are left unchanged.
            if(paycoll.Count>0)
            {
                // Cash and bank totals cover all F_JALMEREN_GC groups.
                ReportData.ReplenishingTheFund = paycoll.Sum(o => o.GetDynamicObjectItemValue<decimal>("cashAmt"));
                ReportData.RealitySaveAmount = paycoll.Sum(o => o.GetDynamicObjectItemValue<decimal>("bankAmt"));
                // F_JALMEREN_GC is compared after Trim, and a null value counts as "0", so only rows
                // whose trimmed value is exactly "2" go to the late-period share.
                var Revoluntary = paycoll.Where(o => o.GetDynamicObjectItemValue<string>("F_JALMEREN_GC","0").Trim() == "2").Sum(p => p.GetDynamicObjectItemValue<decimal>("cashAmt")); 
                // Cash outside group "2" is taken off the early amount, and group "2" cash off the
                // late amount. With cash of 500, of which 200 is in group 2, EarlyAndAmount drops
                // by 300 and MoreLateAmount by 200.
                var hcRevoluntary = ReportData.ReplenishingTheFund - Revoluntary;
                ReportData.EarlyAndAmount = ReportData.EarlyAndAmount - hcRevoluntary;
                ReportData.MoreLateAmount = ReportData.MoreLateAmount - Revoluntary;
            }

            //查询余款
            insertSql = string.Format(@"/*dialect*/ select isnull(sum(ba.DEBIT - ba.CREDIT),0) as FSeetAmount 
            from #TmpBusinessStatusReport temp(nolock)
            		inner join {0} ba ON temp.BillID = ba.BillID AND temp.FShopID = ba.FShopID and ba.BLNCTYPE = 'JSFS01_SYS'
            where ((FTime <'05:00:00' or FTime>'15:00:00') or FMorecont > 1) AND temp.SHOPDAY BETWEEN '{1}' and '{1}' ", POS_BillBalance, endDate);
            var lastshopdaysumcash = DBUtils.ExecuteScalar<decimal>(this.Context, insertSql, 0);

            // Template slots: {0} is the day, {1} the workstation clause, {2} the organization
            // ids, and {3} to {5} the split-table sources for bills, states and balances. It
            // repeats the main-table filter and the later-period condition on the raw tables.
            insertSql =  @"/*dialect*/ select isnull(sum(ba.DEBIT - ba.CREDIT),0) as FSeetAmount
                    from {3} b
                    inner join {4} bs on b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID and bs.BillState = 49
                    inner join {5} ba ON bs.BillID = ba.BillID AND b.FShopID = ba.FShopID and ba.BLNCTYPE = 'JSFS01_SYS'
                    where ((CONVERT(varchar(100), b.TIMEORDER, 8)<'05:00:00' or CONVERT(varchar(100), b.TIMEORDER, 8)>'15:00:00') or bs.morecont>1) 
                    and b.FShopID in ({2}) AND b.IsRevoked = 0 and b.SHOPDAY >= '{0}' and b.SHOPDAY <='{0}' {1}";

            // The day before the start date is not covered by the main table, so that day's dealt
            // bills of the chosen shops are read from its bill tables, by their time of order as
            // in FTime.
            string startDateOFoneDayLess = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).AddDays(-1).ToString("yyyy-MM-dd");
            // {0} to {5} are filled by string.Format, not by SQL parameters. wsWhere has its
            // quotes doubled before it is built.
            string beginshopdaysumsql = string.Format(insertSql, startDateOFoneDayLess, wsWhere, string.Join(",", orgIds), this.Context.GetSplitTableSQL("POS_Bill", startDateOFoneDayLess, startDateOFoneDayLess), this.Context.GetSplitTableSQL("POS_BillState", startDateOFoneDayLess, startDateOFoneDayLess), this.Context.GetSplitTableSQL("POS_BillBalance", startDateOFoneDayLess, startDateOFoneDayLess));
            var beginshopdaysumcash = DBUtils.ExecuteScalar<decimal>(this.Context, beginshopdaysumsql, 0);//营业前余款

            // Cash expected for deposit is the period's early and late cash, less the late cash of
            // the end day, plus the late cash of the day before the start. Example: 800 + 600 -
            // 150 + 100 = 1350.
            ReportData.ShouldSaveAmount = ReportData.EarlyAndAmount + ReportData.MoreLateAmount - lastshopdaysumcash + beginshopdaysumcash;//应存金额
            // The receipt cash and bank totals are subtracted from the expected amount. With 1350,
            // cash 500 and bank 700, the result is 150.
            ReportData.DayDiffAmount = ReportData.ShouldSaveAmount - ReportData.ReplenishingTheFund - ReportData.RealitySaveAmount ;//当日溢缺
            
            // Sums payments whose settlement type has FTYPE '1' and FSETTLECATEGORY '1'.
            // RealitySumAmount adds the recharge amount and subtracts ShortageAmount, so recharge
            // 300, matching payments 2000 and shortage 50 give 2250.
            insertSql = @"/*dialect*/ select sum(ba.PayAmt) as FSeetAmount  from #TmpBillBalance ba(nolock)
                		inner join T_BD_SETTLETYPE seet(nolock) on ba.BLNCTYPE = seet.FNUMBER WHERE SEET.FTYPE='1' AND SEET.FSETTLECATEGORY='1'";
            dyColl = DBUtils.ExecuteDynamicObject(Context, insertSql, null, null, CommandType.Text, new SqlParam[0]);
            if ((dyColl != null) && dyColl.Any())
            {
                ReportData.RealitySumAmount = ReportData.RealFillingAmount + dyColl.First().GetValue<decimal>("FSeetAmount") - ReportData.ShortageAmount;
            }
            return mainTable;
        }
        /// <summary>
        /// Creates the session table for dealt bills, indexed on (BillID, FShopId), the pair every
        /// join in GetReportTitle uses.
        /// </summary>
        private string CreateTempTable()
        {
            string creatColumn = @"(
                            BillID              bigint				DEFAULT 0,
                            FShopID             int					DEFAULT 0,
                            FTime               varchar(100)        DEFAULT ' ',
                            SHOPDAY             datetime,
                            PersonNum           int					DEFAULT 0,
                            FMorecont			int					DEFAULT 0,
                            FOutOrderId         varchar(100)        DEFAULT ' ',
                            OPENSTATION         int					DEFAULT 0
                        )";
            string mainTable = DBUtils.CreateSessionTemplateTable(this.Context, "TmpBusinessStatusReport", creatColumn);
            // The index name is the returned table name in upper case, with '#' turned into 'IDX_'
            // and _BILLID_SHOPID appended. For #TmpBusinessStatusReport that gives
            // IDX_TMPBUSINESSSTATUSREPORT_BILLID_SHOPID.
            string sql = string.Format(" CREATE INDEX {0} ON {1} (BillID,FShopId)", mainTable.ToUpper().Replace("#", "IDX_") + "_BILLID_SHOPID", mainTable);
            DBUtils.CreateSessionTemplateTableIndex(this.Context, sql);
            return mainTable;
        }
        private string CreateTempPayTable()
        {
            // Per-bill, per-settlement-type payment table with the same index pattern. PayAmt
            // keeps 10 decimal places, so values are rounded only where the code calls Math.Round.
            string creatColumn = @"(
                            BillID              bigint				DEFAULT 0,
                            FShopID             int					DEFAULT 0,
                            BlncType            varchar(100)        DEFAULT ' ',
                            PayAmt              decimal(23,10)      DEFAULT 0
                        )";
            string payTable = DBUtils.CreateSessionTemplateTable(this.Context, "TmpBillBalance", creatColumn);
            string sql = string.Format(" CREATE INDEX {0} ON {1} (BillID,FShopId)", payTable.ToUpper().Replace("#", "IDX_") + "_BILLID_SHOPID", payTable);
            DBUtils.CreateSessionTemplateTableIndex(this.Context, sql);
            return payTable;
        }
        /// <summary>
        /// 多选基础资料转集合
        /// </summary>
        /// <param name="pRptParams"></param>
        /// <param name="fieldKey"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Each element of the multi-select collection holds the chosen base-data object under
            // the same key as the filter field. The method returns each object's propertyKey as
            // text, in collection order and with duplicates kept. It returns an empty list when
            // the field is null, not a collection, or empty.
            var orgValues = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            List<string> ids = new List<string>();
            if ((orgValues != null) && orgValues.Any())
            {
                ids.AddRange(orgValues.Select(org => (DynamicObject)org[fieldKey]).Select(tmp => tmp[propertyKey].ToString()));
            }
            return ids;
        }
        /// <summary>
        /// 多选基础资料转集合
        /// </summary>
        /// <param name="customFilter"></param>
        /// <param name="fieldKey"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        protected virtual IList<string> GetMuliteBaseDataValues(DynamicObject customFilter, string fieldKey, string propertyKey)
        {
            // Same as the overload above, except that it reads the field directly from a
            // custom-filter object instead of from the report parameters.
            var orgValues = customFilter[fieldKey] as DynamicObjectCollection;
            List<string> ids = new List<string>();
            if ((orgValues != null) && orgValues.Any())
            {
                ids.AddRange(orgValues.Select(org => (DynamicObject)org[fieldKey]).Select(tmp => tmp[propertyKey].ToString()));
            }
            return ids;
        }
    }
}
