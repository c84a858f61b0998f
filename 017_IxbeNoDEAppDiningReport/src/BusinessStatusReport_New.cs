/*
 * Builds a dining business-status report for the chosen stores and date range in two parts: a
 * header of totals and a grid of takings per payment method. BuilderReportSqlAndTempTable creates
 * a fresh ReportData and, inside one transaction scope, first fills it with summed shop-day
 * figures through SetReportData and then writes per-payment rows into the temp table whose name is
 * passed in through SetTable. GetReportTitles later turns ReportData into header titles, so it
 * relies on the build step having run on the same instance. Both queries read the same store and
 * date filters: store ids are written into the SQL text, and dates go in as parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Transactions;
using Kingdee.BOS;

using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;

using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.FIN.Core;
using IxbeNo.DE.App.Dining.Report.Biz;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 营业状况一览表
    /// </summary>
    [Description("营业状况一览表插件维护(新)")]
    public class BusinessStatusReport_New : NewReportBase
    {

        #region 本体方法

        /// <summary>
        /// 初始化报表数据类
        /// </summary>
        private BusinessStatusDataNew ReportData;

        /// <summary>
        /// 服务初始化，这里可以初始话报表的类型
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs before the list below is assigned, so this assignment is the one
            // that stays in ReportProperty.
            base.Initialize();
            //整个报表要按金额取位数,需要添加报表属性里
            var decimalControlFieldList = new List<DecimalControlField>();
            // Ties the precision of the grid's FSeetAmount column to the FDigits field;
            // FSeetAmount is the summed payment amount column that SetTable creates.
            decimalControlFieldList.Add(
                         new DecimalControlField("FDigits", "FSeetAmount"));
            // Assigning a new list replaces any decimal-control entries already present rather
            // than adding to them.
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;

        }

        /// <summary>
        /// 报表头数据获取
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Every value read here comes from ReportData, which is only assigned in
            // BuilderReportSqlAndTempTable; calling this first on an instance would hit a null
            // reference.
            var reportTitles = new ReportTitles();

            reportTitles.AddTitle("FOrgId", ReportData.OrgName);
            reportTitles.AddTitle("FORGNUMBER", ReportData.OrgNumber);
            reportTitles.AddTitle("FDate", ReportData.Date);
            reportTitles.AddTitle("FWorkstation", ReportData.Workstation);
            reportTitles.AddTitle("FInMachineQty", ReportData.InMachineQty.ToString());
            // Amounts are passed with SqlDecimal as their storage type, while counts, text and the
            // InMachineQty total go in as plain strings.
            reportTitles.AddTitle("FTurnover", ReportData.Turnover.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FDealCount", ReportData.DealCount.ToString());
            reportTitles.AddTitle("FAverageDealAmount", ReportData.AverageDealAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FPeopleCount", ReportData.PeopleCount.ToString());
            reportTitles.AddTitle("FPeopleAverageAmount", ReportData.PeopleAverageAmount.ToString(), SqlStorageType.SqlDecimal);

            reportTitles.AddTitle("FBreakfastCount", ReportData.BreakfastCount.ToString());
            reportTitles.AddTitle("FBreakfastAmount", ReportData.BreakfastAmount.ToString(), SqlStorageType.SqlDecimal);
            // Rate strings already carry their percent sign; they stay null when turnover was not
            // positive or no summary row came back, so these titles then get a null value.
            reportTitles.AddTitle("FBreakfastRate", ReportData.BreakfastRate);

            reportTitles.AddTitle("FLunchCount", ReportData.LunchCount.ToString());
            reportTitles.AddTitle("FLunchAmount", ReportData.LunchAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FLunchRate", ReportData.LunchRate);

            reportTitles.AddTitle("FSupperCount", ReportData.SupperCount.ToString());
            reportTitles.AddTitle("FSupperAmount", ReportData.SupperAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FSupperRate", ReportData.SupperRate);

            reportTitles.AddTitle("FEatInCount", ReportData.EatInCount.ToString());
            reportTitles.AddTitle("FEatInAmount", ReportData.EatInAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FEatInRate", ReportData.EatInRate);

            reportTitles.AddTitle("FTakeOutCount", ReportData.TakeOutCount.ToString());
            reportTitles.AddTitle("FTakeOutAmount", ReportData.TakeOutAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FTakeOutRate", ReportData.TakeOutRate);

            reportTitles.AddTitle("FBesidesCount", ReportData.BesidesCount.ToString());
            reportTitles.AddTitle("FBesidesAmount", ReportData.BesidesAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FBesidesRate", ReportData.BesidesRate);

            reportTitles.AddTitle("FReturnCount", ReportData.ReturnCount.ToString());
            reportTitles.AddTitle("FReturnAmount", ReportData.ReturnAmount.ToString(), SqlStorageType.SqlDecimal);

            // The amounts from here on are the summed values as read; only turnover, the two
            // averages and the rates are derived in SetReportData.
            reportTitles.AddTitle("FNotTurnTableAmount", ReportData.NotTurnTableAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FEarlyAndAmount", ReportData.EarlyAndAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FMoreLateAmount", ReportData.MoreLateAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FGiveCount", ReportData.GiveCount.ToString());
            reportTitles.AddTitle("FGiveAmount", ReportData.GiveAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FCancelCount", ReportData.CancelCount.ToString());
            reportTitles.AddTitle("FCancelAmount", ReportData.CancelAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FMealsCount", ReportData.MealsCount.ToString());
            reportTitles.AddTitle("FMealsAmount", ReportData.MealsAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FDiscardCount", ReportData.DiscardCount.ToString());
            reportTitles.AddTitle("FDiscardAmount", ReportData.DiscardAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FRoundoffAmount", ReportData.RoundoffAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FShortageAmount", ReportData.ShortageAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FReplenishingTheFund", ReportData.ReplenishingTheFund.ToString(), SqlStorageType.SqlDecimal);

            reportTitles.AddTitle("FShouldSaveAmount", ReportData.ShouldSaveAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FRealitySaveAmount", ReportData.RealitySaveAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FDayDiffAmount", ReportData.DayDiffAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FRealitySumAmount", ReportData.RealitySumAmount.ToString(), SqlStorageType.SqlDecimal);

            // SalesSumQty is a decimal sum, so it is passed as a decimal even though it is a
            // quantity.
            reportTitles.AddTitle("FSalesSumQty", ReportData.SalesSumQty.ToString(), SqlStorageType.SqlDecimal);

            reportTitles.AddTitle("FPresentAmount", ReportData.PresentAmount.ToString(), SqlStorageType.SqlDecimal);
            reportTitles.AddTitle("FRealFillingAmount", ReportData.RealFillingAmount.ToString(), SqlStorageType.SqlDecimal);

            return reportTitles;
        }

        /// <summary>
        /// 表名不能耦合在SQL中，可以重写此方法，使表名可扩展
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The base step runs first; ReportData is then replaced on every build, so header
            // figures never carry over from a previous run.
            base.BuilderReportSqlAndTempTable(filter, tableName);

            ReportData = new BusinessStatusDataNew();

            // Header sums and the SELECT INTO share one transaction scope; if either throws,
            // Complete is skipped and the scope ends without completing, so the table creation is
            // not committed.
            using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Order matters only for ReportData: SetReportData fills it, SetTable does not use
                // it, and the return value of SetTable is ignored.
                this.SetReportData(filter, this.ReportData);
                this.SetTable(filter, tableName);

                scope.Complete();
            }
        }

        /// <summary>
        /// 设定报表头上面的值
        /// </summary>
        /// <param name="filter">condition</param>
        /// <param name="statusData">ReportData</param>
        private void SetReportData(IRptParams filter, BusinessStatusDataNew statusData)
        {
            // An empty selection becomes the single id 0 so the IN list below stays valid SQL; it
            // then matches only a shop whose id is 0.
            var orgListIds = this.GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            if (!orgListIds.Any())
            {
                orgListIds.Add("0");
            }
            // Names and numbers are read the same way and joined with commas, so two selected
            // stores give two comma-separated names in one header field.
            statusData.OrgName = String.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name"));
            statusData.OrgNumber = String.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number"));
            // Both filter dates are cut to yyyy-MM-dd, so any time part is dropped; the header
            // shows start and end joined by a hyphen.
            var fStartDate = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).ToString("yyyy-MM-dd");
            var fEndDate = ((DateTime)filter.FilterParameter.CustomFilter["FEndDate"]).ToString("yyyy-MM-dd");
            statusData.Date = string.Format("{0}-{1}", fStartDate, fEndDate);

            var pList = new List<SqlParam>();
            // The day strings become DateTime parameters, so each bound is midnight of its day,
            // and with >= and <= both end days are included when FShopDay holds whole-day values.
            pList.Add(new SqlParam("@FStartDate", KDDbType.DateTime, fStartDate));
            pList.Add(new SqlParam("@FEndDate", KDDbType.DateTime, fEndDate));

            // One aggregate query without GROUP BY sums every shop-day row of all selected stores
            // over the range into a single row; with no matching rows that row's sums are NULL.
            var headGetSql = String.Format(@"select Sum(a.FBillNum) as SumFBillNum,
sum(a.FBillAmt) as SumFBillAmt,Sum(a.FPeopleCount) as SumFPeopleCount,Sum(a.FGiveCount) as SumFGiveCount,Sum(FGiveAmount) as SumFGiveAmount,Sum(FCancelCount) as SumFCancelCount,
Sum(a.FCancelAmount) as SumFCancelAmount,Sum(a.FMealsCount) as SumFMealsCount,Sum(a.FMealsAmount) as SumFMealsAmount,Sum(a.FSalesSumQty) as SumFSalesSumQty,
Sum(a.FDiscardCount) as SumFDiscardCount,Sum(a.FDiscardAmount) as SumFDiscardAmount,Sum(a.FReturnCount) as SumFReturnCount,Sum(a.FReturnAmount) as SumFReturnAmount,
Sum(a.FBreakfastCount) as SumFBreakfastCount,sum(a.FLunchCount) as SumFLunchCount,Sum(a.FSupperCount) as SumFSupperCount,
Sum(a.FEatInCount) as SumFEatInCount,Sum(a.FTakeOutCount) as SumFTakeOutCount,Sum(a.FBesidesCount) as SumFBesidesCount,
Sum(a.FBreakfastAmount) as SumFBreakfastAmount,sum(a.FLunchAmount) as SumFLunchAmount,Sum(a.FSupperAmount) as SumFSupperAmount,
Sum(a.FEatInAmount) as SumFEatInAmount,Sum(a.FTakeOutAmount) as SumFTakeOutAmount,Sum(a.FBesidesAmount) as SumFBesidesAmount,
Sum(a.FPresentAmount) as SumFPresentAmount,Sum(a.FRealFillingAmount) as SumFRealFillingAmount,
Sum(a.FEarlyAndAmount) as SumFEarlyAndAmount,Sum(a.FMoreLateAmount) as SumFMoreLateAmount,Sum(a.FShortageAmount) as SumFShortageAmount,
Sum(a.FReplenishingTheFund) as SumFReplenishingTheFund,Sum(a.FShouldSaveAmount) as SumFShouldSaveAmount,Sum(a.FRealitySaveAmount) as SumFRealitySaveAmount,
Sum(a.FDayDiffAmount) as SumFDayDiffAmount,Sum(a.FRealitySumAmount) as SumFRealitySumAmount
from POS_BILL_SHOPDAY a
                              where a.FShopID in ({0}) and a.FShopDay >= @FStartDate and a.FShopDay <= @FEndDate
                              ", String.Join(",", orgListIds));

            // The row check below guards against an empty result; when it fails, every header
            // figure keeps whatever a new BusinessStatusDataNew starts with.
            var hearDt = DBUtils.ExecuteDynamicObject(this.Context, headGetSql, null, null, CommandType.Text, pList.ToArray());
            if (hearDt != null && hearDt.Any())
            {
                var sumRow = hearDt.First();
                // Workstation is a fixed text meaning all, since the query does not split figures
                // by terminal.
                statusData.Workstation = "全部";
                statusData.InMachineQty = sumRow.GetValue<decimal>("SumFBillAmt");
                // Turnover is taken to be the summed bill amount, the same value as InMachineQty.
                statusData.Turnover = statusData.InMachineQty;
                statusData.DealCount = sumRow.GetValue<int>("SumFBillNum");
                // Averages divide turnover by the count and round to 2 places, with a zero count
                // giving 0; for example, 1000 over 3 deals gives 333.33.
                statusData.AverageDealAmount = statusData.DealCount == 0 ? 0 : Math.Round(statusData.Turnover / statusData.DealCount, 2);
                statusData.PeopleCount = sumRow.GetValue<int>("SumFPeopleCount");
                statusData.PeopleAverageAmount = statusData.PeopleCount == 0 ? 0 : Math.Round(statusData.Turnover / statusData.PeopleCount, 2);
                statusData.GiveCount = sumRow.GetValue<int>("SumFGiveCount");
                statusData.GiveAmount = sumRow.GetValue<decimal>("SumFGiveAmount");
                statusData.CancelCount = sumRow.GetValue<int>("SumFCancelCount");
                statusData.CancelAmount = sumRow.GetValue<decimal>("SumFCancelAmount");
                statusData.MealsCount = sumRow.GetValue<int>("SumFMealsCount");
                statusData.MealsAmount = sumRow.GetValue<decimal>("SumFMealsAmount");
                statusData.DiscardCount = sumRow.GetValue<int>("SumFDiscardCount");
                statusData.DiscardAmount = sumRow.GetValue<decimal>("SumFDiscardAmount");
                statusData.ReturnCount = sumRow.GetValue<int>("SumFReturnCount");
                statusData.ReturnAmount = sumRow.GetValue<decimal>("SumFReturnAmount");
                statusData.SalesSumQty = sumRow.GetValue<decimal>("SumFSalesSumQty");
                statusData.BreakfastCount = sumRow.GetValue<int>("SumFBreakfastCount");
                statusData.BreakfastAmount = sumRow.GetValue<decimal>("SumFBreakfastAmount");
                statusData.LunchCount = sumRow.GetValue<int>("SumFLunchCount");
                statusData.LunchAmount = sumRow.GetValue<decimal>("SumFLunchAmount");
                statusData.SupperCount = sumRow.GetValue<int>("SumFSupperCount");
                statusData.SupperAmount = sumRow.GetValue<decimal>("SumFSupperAmount");

                // Rates are set only when turnover is positive; otherwise the three meal rate
                // strings stay unset. Breakfast and lunch come from their own amounts and supper
                // is the remainder: 200 and 300 of 1000 give 20 and 30, so supper shows 100 - 20 -
                // 30 = 50 whatever its own amount, and this remainder also absorbs the rounding of
                // the other two.
                if (statusData.Turnover > 0)
                {
                    var breakfastRate = Math.Round(statusData.BreakfastAmount / statusData.Turnover * 100, 2); 
                    statusData.BreakfastRate = breakfastRate.ToString() + "%";
                    var lunchRate = Math.Round(statusData.LunchAmount / statusData.Turnover * 100, 2);
                    statusData.LunchRate = lunchRate.ToString() + "%";
                    // When the breakfast and lunch shares are both 0, supper is its own share of
                    // the turnover, e.g. 100% when all takings are supper takings.
                    if (breakfastRate != 0 || lunchRate != 0)
                    {
                        statusData.SupperRate = (100 - breakfastRate - lunchRate).ToString() + "%";
                    }
                    else
                    {
                        statusData.SupperRate = Math.Round(statusData.SupperAmount / statusData.Turnover * 100, 2).ToString() + "%";
                    }
                }
                statusData.EatInCount = sumRow.GetValue<int>("SumFEatInCount");
                statusData.EatInAmount = sumRow.GetValue<decimal>("SumFEatInAmount");

                statusData.TakeOutCount = sumRow.GetValue<int>("SumFTakeOutCount");
                statusData.TakeOutAmount = sumRow.GetValue<decimal>("SumFTakeOutAmount");

                statusData.BesidesCount = sumRow.GetValue<int>("SumFBesidesCount");
                statusData.BesidesAmount = sumRow.GetValue<decimal>("SumFBesidesAmount");

                // Same positive-turnover guard as above; when it fails, the eat-in, take-out and
                // other rates all stay unset.
                if (statusData.Turnover > 0)
                {
                    // Same rule as the meal periods: the other and take-out shares come from their
                    // amounts, and eat-in is 100 minus both. When both are 0, eat-in is its own
                    // share.
                    var besidesRate = Math.Round(statusData.BesidesAmount / statusData.Turnover * 100, 2);
                    // For example, other 100 and take-out 250 of 1000 give 10 and 25, so eat-in
                    // shows 100 - 10 - 25 = 65 regardless of EatInAmount.
                    statusData.BesidesRate = besidesRate.ToString() + "%";
                    var takeOutRate = Math.Round(statusData.TakeOutAmount / statusData.Turnover * 100, 2);
                    statusData.TakeOutRate = takeOutRate.ToString() + "%";
                    if (besidesRate != 0 || takeOutRate != 0)
                    {
                        statusData.EatInRate = (100 - besidesRate - takeOutRate).ToString() + "%";
                    }
                    else
                    {
                        statusData.EatInRate = Math.Round(statusData.EatInAmount / statusData.Turnover * 100, 2).ToString() + "%";
                    }
                }
                #region 未转台金额等计算方式
                // The remaining sums are copied straight from the query row with no further
                // arithmetic.
                statusData.PresentAmount = sumRow.GetValue<decimal>("SumFPresentAmount");
                
                statusData.RealFillingAmount = sumRow.GetValue<decimal>("SumFRealFillingAmount");
                
                statusData.EarlyAndAmount = sumRow.GetValue<decimal>("SumFEarlyAndAmount");
                statusData.MoreLateAmount = sumRow.GetValue<decimal>("SumFMoreLateAmount");
                statusData.ShortageAmount = sumRow.GetValue<decimal>("SumFShortageAmount");
                statusData.ReplenishingTheFund = sumRow.GetValue<decimal>("SumFReplenishingTheFund");
                statusData.ShouldSaveAmount = sumRow.GetValue<decimal>("SumFShouldSaveAmount");
                statusData.RealitySaveAmount = sumRow.GetValue<decimal>("SumFRealitySaveAmount");
                statusData.DayDiffAmount = sumRow.GetValue<decimal>("SumFDayDiffAmount");
                statusData.RealitySumAmount = sumRow.GetValue<decimal>("SumFRealitySumAmount");
                #endregion
            }
        }
        /// <summary>
        /// 组织表格数据
        /// </summary>
        /// <param name="filter">过滤条件</param>
        private string SetTable(IRptParams filter, string tableName)
        {
            // Reads the store and date filters again exactly as SetReportData does, including the
            // 0 fallback when no store is selected.
            var orgListIds = this.GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            if (!orgListIds.Any())
            {
                orgListIds.Add("0");
            }
            var fStartDate = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).ToString("yyyy-MM-dd");
            var fEndDate = ((DateTime)filter.FilterParameter.CustomFilter["FEndDate"]).ToString("yyyy-MM-dd");
            // Dates are parameters cut to the day; this query compares fshopdate with them
            // inclusively at both ends.
            var pList = new List<SqlParam>();
            pList.Add(new SqlParam("@FStartDate", KDDbType.DateTime, fStartDate));
            pList.Add(new SqlParam("@FEndDate", KDDbType.DateTime, fEndDate));

            // KSQL_SEQ numbers rows as FIDENTITYID, highest summed pay count first; the outer
            // SELECT puts that number in front of every column of the grouped result.
            var orderColumns = "FSeetCount desc";
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", orderColumns);
            // SELECT INTO creates the table named by tableName with one row per payment method,
            // grouped by id and name, holding the name as FSeetType, the summed amount as
            // FSeetAmount and the summed pay count as FSeetCount.
            var sql = String.Format(@"select {0},*
into {1}
from (
select pbp.fpaymentname as FSeetType,Sum(pbp.FBillAmt) as FSeetAmount,Sum(FPayCount) as FSeetCount 
from POS_BILL_PAYDATA pbp
where pbp.fshopid in ({2}) and pbp.fshopdate >= @FStartDate and pbp.fshopdate <= @FEndDate
group by pbp.FPaymentId,pbp.FPaymentName) intoTable"
                                        , KSQL_SEQ
                                        , tableName
                            ,        String.Join(",", orgListIds));

            // Runs with the same date parameters; the store ids are already part of the text.
            DBUtils.Execute(this.Context, sql, pList);

            // Always returns null; the caller discards the result.
            return null;
        }


        /// <summary>
        /// 获取表单上对应的控件的值
        /// </summary>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Same logic as the NewReportBase method with this signature; calls made in this class
            // resolve to this declaration, which hides the inherited one.
            var values = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            var selectValues = new List<string>();

            // An empty list comes back when the filter entry is not a collection or has no rows;
            // for Id the callers then add the 0 fallback, and for Name and Number the join gives
            // an empty header string.
            if (values != null && values.Any())
            {
                // Each row holds the selected base-data object under the same field key; its
                // propertyKey value, such as Id, Name or Number, is turned into a string.
                selectValues.AddRange(values.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));
            }

            return selectValues;
        }
        #endregion
    }
}
