/*
 * Builds a per-shop daily operations report for a date range, with optional week, half-month,
 * month and grand-total rows. GetReportHeaders lays out a two-level column header and records in
 * isGroupBy whether the query has a group-by string; GetSummaryColumnInfo reads that flag, so
 * group sums appear only if the headers were built earlier on the same instance.
 * BuilderReportSqlAndTempTable does the data work inside one transaction. It fills a session temp
 * table from the POS shop-day tables, adds running totals and then averages and rates. When the
 * query is not grouped it also appends total rows. Finally it copies everything into the result
 * table with a sequence column.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using IxbeNo.FIN.Core;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using IxbeNo.DE.App.Dining.Report.Biz;

namespace IxbeNo.DE.App.Dining.Report
{
	/// <summary>
	/// Server-side report plug-in for the platform's report base. Each override supplies one part
	/// of the report: properties, titles, headers, summaries or data. Header keys, summary keys and
	/// decimal-control keys all refer to columns of the temp table created by CreateTempTable or to
	/// columns added by the final select.
	/// </summary>
	[System.ComponentModel.Description("营运报告服务端插件(新)")]
	public class OperationsReport_New : NewReportBase
    {
        /// <summary>
        /// 是否分组
        /// </summary>
        private bool isGroupBy = false;

        /// <summary>
        /// Turns off SimpleAllCols and turns on group summaries before base initialization. Which
        /// columns are summed is decided per query by GetSummaryColumnInfo, and only when a
        /// group-by string is present.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.IsGroupSummary = true;
            base.Initialize();
        }

        /// <summary>
        /// 合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // isGroupBy is set only in GetReportHeaders. Without grouping this returns no summary
            // fields, because the temp-table build then inserts its own week, month and
            // grand-total rows instead.
            if (!isGroupBy)
            {
                return new List<SummaryField>();
            }

            // Every field here is summed. Averages, percentage strings and cumulative columns are
            // left out, because adding per-row ratios or running totals would not give a group
            // figure; for example, two days at 5.00% each do not make 10.00%.
            return new List<SummaryField>() {
                   new SummaryField("FPeopleNumber", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FReimburse", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FMealsAmount", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDiscardAmount", BOSEnums.Enu_SummaryType.SUM),

                   new SummaryField("FEverydayTurnover", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FEverydayCount", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FBreakfastTurnover", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FBreakfastCount", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FWater", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FElectricity", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FCoalGas", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDosageWater", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDosageElectricity", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDosageCoalGas", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FEverydayHour", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FOutsideEverydayHour", BOSEnums.Enu_SummaryType.SUM),

                   new SummaryField("FSumEverydayHour", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDeliveryTurnover", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDeliveryCount", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDinnerTurnover", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FDinnerCount", BOSEnums.Enu_SummaryType.SUM),
                   new SummaryField("FGiveAmount", BOSEnums.Enu_SummaryType.SUM)
                   };


        }

        /// <summary>
        /// 过滤项
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {

            ReportTitles reportTitles = new ReportTitles();

            // Both dates are cast straight from the custom filter, so a missing or null value
            // throws here. ToShortDateString formats in the current culture.
            var startDate = ((DateTime)filter.FilterParameter.CustomFilter["FStartDate"]).ToShortDateString();
            var endDate = ((DateTime)filter.FilterParameter.CustomFilter["FEndDate"]).ToShortDateString();
            // Takes the names of the selected workstations through the base helper. An empty
            // selection shows "全部" (all) in the title. The title shows the selection; the query in
            // BuilderReportSqlAndTempTable filters only by organization and date.
            var workstationNames = this.GetMuliteBaseDataValues(filter, "FWorkstationId", "Name");
            var workstationNamesValue = "全部";
            if (workstationNames.Any())
            {
                workstationNamesValue = string.Join(",", workstationNames);
            }

            // Organization numbers and names are comma-joined in selection order; an empty
            // selection yields an empty title.
            reportTitles.AddTitle("FOrgNumber", string.Join(",", this.GetMuliteBaseDataValues(filter, "FOrgId", "Number")));
            reportTitles.AddTitle("FOrgName", string.Join(",", this.GetMuliteBaseDataValues(filter, "FOrgId", "Name")));
            // The date range title is the two short-date strings joined by a hyphen.
            reportTitles.AddTitle("FDate", string.Format("{0}-{1}", startDate, endDate));
            reportTitles.AddTitle("FWorkstation", workstationNamesValue);
            return reportTitles;
        }
        /// <summary>
        /// Builds the column layout and the decimal-precision rules, and records the grouping state
        /// that GetSummaryColumnInfo relies on. Each key added here must match a column of the
        /// final result table.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            //判断是否分组
            this.isGroupBy = !string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString);

            ReportHeader reportHeader = new ReportHeader();
            // Plain AddChild with a key creates a top-level leaf column with a caption in the
            // user's locale.
            reportHeader.AddChild("FOrgNumber", new LocaleValue("分店代号", Context.UserLocale.LCID));

            reportHeader.AddChild("FOrgName", new LocaleValue("分店名称", Context.UserLocale.LCID));
            reportHeader.AddChild("FDate", new LocaleValue("日期", Context.UserLocale.LCID));
            reportHeader.AddChild("FWeek", new LocaleValue("星期", Context.UserLocale.LCID));


            // AddChild without a key creates a caption-only parent. The variable item is reused
            // for each parent, so the children added right after each assignment sit under that
            // caption. Money columns pass Sqldecimal and true; counts, hours and text use the
            // default overload.
            var item = reportHeader.AddChild();
            item.Caption = new LocaleValue("营业额", Context.UserLocale.LCID);
            item.AddChild("FEverydayTurnover", new LocaleValue("每日", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FTotalTurnover", new LocaleValue("累计", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("交易次数", Context.UserLocale.LCID);
            // Counts are int columns in the temp table, so they get no decimal settings.
            item.AddChild("FEverydayCount", new LocaleValue("每日", Context.UserLocale.LCID));
            item.AddChild("FTotalCount", new LocaleValue("累计", Context.UserLocale.LCID));
          

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("早餐", Context.UserLocale.LCID);
            item.AddChild("FBreakfastTurnover", new LocaleValue("营业额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FBreakfastCount", new LocaleValue("交易次数", Context.UserLocale.LCID));
           

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("正餐", Context.UserLocale.LCID);
            item.AddChild("FDinnerTurnover", new LocaleValue("营业额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FDinnerCount", new LocaleValue("交易次数", Context.UserLocale.LCID));


            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("外送", Context.UserLocale.LCID);
            item.AddChild("FDeliveryTurnover", new LocaleValue("营业额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FDeliveryCount", new LocaleValue("交易次数", Context.UserLocale.LCID));

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("平均交易额", Context.UserLocale.LCID);
            item.AddChild("FAverageAmount", new LocaleValue("每日", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FAvgTotalAmount", new LocaleValue("累计", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);

            // Member top-up and gift amounts are stored as decimal(23,2) and copied from the POS
            // shop-day table unchanged.
            reportHeader.AddChild("FRealFillingAmount", new LocaleValue("会员充值", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            reportHeader.AddChild("FPresentAmount", new LocaleValue("会员赠送", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            // FPeopleNumber is also the divisor for FAverageExpense in the SQL.
            reportHeader.AddChild("FPeopleNumber", new LocaleValue("正餐人数", Context.UserLocale.LCID) );
            reportHeader.AddChild("FAverageExpense", new LocaleValue("人均消费", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            reportHeader.AddChild("FSpecialEvent", new LocaleValue("特殊事件", Context.UserLocale.LCID));
            reportHeader.AddChild("FWeather", new LocaleValue("天气", Context.UserLocale.LCID));
            // FCashPlusMinus is not in the insert column list, so it keeps the temp-table default
            // of 0.
            reportHeader.AddChild("FCashPlusMinus", new LocaleValue("现金正负", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            reportHeader.AddChild("FReimburse", new LocaleValue("退款", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("员工膳食", Context.UserLocale.LCID);
            item.AddChild("FMealsAmount", new LocaleValue("金额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            // The percentage columns are text built in SQL with the percent sign included, so they
            // are shown as strings and are never summed.
            item.AddChild("FMealsRate", new LocaleValue("百分比", Context.UserLocale.LCID));
            

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("丢弃", Context.UserLocale.LCID);
            item.AddChild("FDiscardAmount", new LocaleValue("金额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FDiscardRate", new LocaleValue("百分比", Context.UserLocale.LCID));
          
            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("赠送", Context.UserLocale.LCID);
            item.AddChild("FGiveAmount", new LocaleValue("金额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FGiveRate", new LocaleValue("百分比", Context.UserLocale.LCID));

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("柜台经理", Context.UserLocale.LCID);
            // The three shift manager names are text copied from the operations shop-day table for
            // each day row.
            item.AddChild("FCounterManagerMorning", new LocaleValue("早班", Context.UserLocale.LCID));
            item.AddChild("FCounterManagerNoon", new LocaleValue("中班", Context.UserLocale.LCID));
            item.AddChild("FCounterManagerNight", new LocaleValue("晚班", Context.UserLocale.LCID));

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("能源", Context.UserLocale.LCID);
            item.AddChild("FWater", new LocaleValue("水", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FElectricity", new LocaleValue("电", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FCoalGas", new LocaleValue("气", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("万元用量-能源", Context.UserLocale.LCID);
            // The three usage-per-ten-thousand values are read as stored in the operations
            // shop-day table; this report does not compute them.
            item.AddChild("FDosageWater", new LocaleValue("水", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FDosageElectricity", new LocaleValue("电", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FDosageCoalGas", new LocaleValue("气", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("员工平均每小时", Context.UserLocale.LCID);
            // Hourly turnover and count are copied from the operations table, unlike the other
            // averages, which are recomputed in SQL.
            item.AddChild("FHourTurnover", new LocaleValue("营业额", Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            item.AddChild("FHourCount", new LocaleValue("交易次数", Context.UserLocale.LCID));

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("员工工时", Context.UserLocale.LCID);
            // The daily hours have a matching cumulative column, FTotalHour, filled by the
            // running-total update.
            item.AddChild("FEverydayHour", new LocaleValue("每日", Context.UserLocale.LCID));
            item.AddChild("FTotalHour", new LocaleValue("累计", Context.UserLocale.LCID));


            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("外送工时", Context.UserLocale.LCID);
            item.AddChild("FOutsideEverydayHour", new LocaleValue("每日", Context.UserLocale.LCID));
            item.AddChild("FOutsideTotalHour", new LocaleValue("累计", Context.UserLocale.LCID));

            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("总工时", Context.UserLocale.LCID);
            // FSumTotalHour is the running sum of FSumEverydayHour per organization, built in the
            // same update as the other totals.
            item.AddChild("FSumEverydayHour", new LocaleValue("每日", Context.UserLocale.LCID));
            item.AddChild("FSumTotalHour", new LocaleValue("累计", Context.UserLocale.LCID));


            item = reportHeader.AddChild();
            item.Caption = new LocaleValue("工薪百分比", Context.UserLocale.LCID);
            item.AddChild("FEverydayPayroll", new LocaleValue("每日", Context.UserLocale.LCID));
            item.AddChild("FTotalPayroll", new LocaleValue("累计", Context.UserLocale.LCID));

            // The two per-mille columns are decimal(23,2) in the temp table and copied from the
            // operations table.
            reportHeader.AddChild("FStewPermillage", new LocaleValue("炖汤千分比", Context.UserLocale.LCID));
            reportHeader.AddChild("FSteamedPermillage", new LocaleValue("蒸饭千分比", Context.UserLocale.LCID));


            // Each DecimalControlField ties a column's displayed precision to the FDigits column.
            // The final select sets FDigits to 2 on every row, so these columns show two decimals.
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FEverydayTurnover"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FTotalTurnover"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FBreakfastTurnover"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FCashPlusMinus"));
            
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FReimburse"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FMealsAmount"));
           
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDiscardAmount"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FGiveAmount"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FWater"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FElectricity"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FCoalGas"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDosageWater"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDosageElectricity"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDosageCoalGas"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FHourTurnover"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FStewPermillage"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FSteamedPermillage"));

            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDinnerTurnover"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FDeliveryTurnover"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FAvgTotalAmount"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FRealFillingAmount"));
            decimalControlFieldList.Add(new DecimalControlField("FDigits", "FPresentAmount"));


            // The list replaces any decimal-control list already on the report property.
            base.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
            return reportHeader;
        }

        /// <summary>
        /// Fills tableName in fixed steps. It inserts the day rows, then adds running totals, then
        /// averages and rates, then the optional total rows, and finally does the ordered copy.
        /// Each step relies on the row set left by the one before.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            base.BuilderReportSqlAndTempTable(filter, tableName);
            // All statements run in one Required transaction scope. If any statement throws,
            // Complete is skipped and the work is not committed.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                //创建临时表 
                var existTable = this.CreateTempTable();
                // Organization ids are comma-joined and formatted straight into the IN clause,
                // while the dates are passed as parameters.
                var orgids = this.GetMuliteBaseDataValues(filter, "FOrgId", "Id");
                var strOrgIds = string.Join(",", orgids);
                StringBuilder sql = new StringBuilder();
                // Inserts one row per shop and business day present in both POS_BILL_ShopDay and
                // POS_OPERATIONS_SHOPDAY within the range. FMiddle is 1 for days 1–15 and 2
                // otherwise. FMonth is year*100+month, so month 7 of year Y gives Y*100+7. Dinner
                // is the total minus breakfast, so a bill amount of 1000 with breakfast 300 gives
                // 700. Week number and weekday come from SQL Server's datepart and datename, which
                // depend on its DATEFIRST and language settings.
                sql.AppendFormat(@"/*dialect*/
                insert into {0}
                (
                FOrgId,FOrgNumber,FOrgName,FBusDate,FWeek,FWeekNumber,FDayOfWeek,FMiddle,FMonth,
                FEverydayTurnover,FEverydayCount,FPeopleNumber,FBreakfastTurnover,FBreakfastCount,FDinnerTurnover,FDinnerCount,
                FRealFillingAmount,FPresentAmount,FDeliveryTurnover,FDeliveryCount,FSpecialEvent,FWeather,FReimburse,
                FMealsAmount,FDiscardAmount,FGiveAmount,FCounterManagerMorning,FCounterManagerNoon,FCounterManagerNight,
                FWater,FElectricity,FCoalGas,FDosageWater,FDosageElectricity,FDosageCoalGas,
                FHourTurnover,FHourCount,FEverydayHour,FSumEverydayHour,FStewPermillage,FSteamedPermillage
                )
                select
                a.FShopID,b.FShopNumber,a.FName,a.FShopDay,datename(weekday, a.FShopDay),datepart(week,a.FShopDay),datepart(weekday, a.FShopDay),
                case when day(a.FShopDay)<=15 then 1 else 2 end,year(a.FShopDay)*100+month(a.FShopDay),
                a.FBillAmt,a.FBillNum,FPeopleCount,a.FBreakfastAmount,a.FBreakfastCount,a.FBillAmt-a.FBreakfastAmount,a.FBillNum-a.FBreakfastCount,
                a.FRealFillingAmount,a.FPresentAmount,a.FTakeOutAmount,a.FTakeOutCount,b.FSpecialEvent,b.FWeather,FReimburse,
                a.FMealsAmount,a.FDiscardAmount,a.FGiveAmount,b.FCounterManagerMorning,b.FCounterManagerNoon,b.FCounterManagerNight,
                b.FWater,b.FElectricity,b.FCoalGas,b.FDosageWater,b.FDosageElectricity,b.FDosageCoalGas,
                b.FHourTurnover,b.FHourCount,b.FEverydayHour,b.FSumEverydayHour,b.FStewPermillage,b.FSteamedPermillage
                from POS_BILL_ShopDay a
                inner join POS_OPERATIONS_SHOPDAY b on a.FShopID=b.FShopID and a.FShopDay=b.FShopDay and b.FShopDay between @FStartDate and @FEndDate
                where a.FShopDay between @FStartDate and @FEndDate and a.FShopID in({1})", existTable, strOrgIds);
                // Reads the same filter dates as the title, typed through GetValue. They are bound
                // to both the join condition and the WHERE clause.
                DateTime FStartDate = filter.FilterParameter.CustomFilter.GetValue<DateTime>("FStartDate");
                DateTime FEndtDate = filter.FilterParameter.CustomFilter.GetValue<DateTime>("FEndDate");
                List<SqlParam> pars = new List<SqlParam>();
                pars.Add(new SqlParam("@FStartDate", KDDbType.DateTime, FStartDate));
                pars.Add(new SqlParam("@FEndDate", KDDbType.DateTime, FEndtDate));
                DBUtils.Execute(this.Context, sql.ToString(), pars);

                sql.Clear();
                // Computes running totals by joining each row to every row of the same
                // organization on or before its date. For example, daily turnovers 100, 200 and
                // 300 give totals of 100, 300 and 600. This runs before any total rows exist, so
                // only day rows are counted.
                sql.AppendFormat(@"/*dialect*/
                update a
                set a.FTotalTurnover=t.FTotalTurnover,a.FTotalCount=t.FTotalCount,a.FTotalHour=t.FTotalHour,a.FSumTotalHour=t.FSumTotalHour
                from {0} a
                inner join 
                (
                select a.Forgid,a.FBusDate,Sum(b.FEveryDayTurnover) as FTotalTurnover,Sum(b.FEverydayCount) as FTotalCount,
                sum(b.FEverydayHour) as FTotalHour,sum(b.FSumEverydayHour)  as FSumTotalHour
                from {0} a
                inner join {0} b  on b.FOrgId = a.FOrgId and b.FBusDate <= a.FBusDate
                group by a.Forgid,a.FBusDate
                ) t on a.FOrgId = t.FOrgId and a.FBusDate = t.FBusDate
                ", existTable);
                DBUtils.Execute(this.Context, sql.ToString());

                sql.Clear();
                // Averages are rounded to 2 decimals, and a zero divisor yields 0. Rates become
                // strings, so meals 50 on turnover 1000 gives '5.00%', and a zero turnover gives
                // '0.00%'. Total rows are inserted after this update, so they keep the averages at
                // 0 and the rates at the default blank.
                sql.AppendFormat(@"/*dialect*/
                update {0} set FAverageAmount=case when FEverydayCount=0 then 0 else round(FEverydayTurnover/FEverydayCount,2) end,
                FAvgTotalAmount = case when ftotalcount=0 then 0 else round(FTotalTurnover/FTotalCount,2) end
                ,FAverageExpense=case when FPeopleNumber=0 then 0 else round(FEverydayTurnover/FPeopleNumber,2) end
                ,FMealsRate=case when FEverydayTurnover =0 then '0.00%' else cast(cast(FMealsAmount / FEverydayTurnover*100  as decimal(23,2)) as varchar)+'%' end
                ,FDiscardRate=case when FEverydayTurnover =0 then '0.00%' else cast(cast(FDiscardAmount / FEverydayTurnover*100  as decimal(23,2)) as varchar)+'%' end
                ,FGiveRate=case when FEverydayTurnover =0 then '0.00%' else cast(cast(FGiveAmount / FEverydayTurnover*100  as decimal(23,2)) as varchar)+'%' end
                ", existTable);
                DBUtils.Execute(this.Context, sql.ToString());


                // Total rows are added only when the query is not grouped; when it is grouped, the
                // summary fields from GetSummaryColumnInfo supply the sums. Total rows are marked
                // FIsTotal '1' and get sort keys offset by 0.1, so they land after the rows they
                // summarise in the final ORDER BY.
                if (string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
                {

                    sql.Clear();
                    // Inserts one row per organization and week. FWeekNumber+0.1 sorts it after
                    // that week's days. A week within one month takes the larger half-month value.
                    // A week spanning two months takes the later month and FMiddle 1, so it sorts
                    // into the first half of the later month. No FIsTotal filter is needed, since
                    // only day rows exist at this point.
                    sql.AppendFormat(@"insert into {0}(FOrgId,FOrgNumber,FOrgName,FWeek,FMiddle,FMonth,FWeekNumber,FEverydayTurnover,FEverydayCount,FDinnerTurnover,FDinnerCount,FDeliveryTurnover,FDeliveryCount,FBreakfastTurnover,FBreakfastCount,FRealFillingAmount,FPresentAmount,FIsTotal)
                        select FOrgId,FOrgNumber,FOrgName,N'周',case when max(FMonth)=min(FMonth) then max(FMiddle) else min(FMiddle) end,max(FMonth),FWeekNumber + 0.1,sum(FEverydayTurnover),sum(FEverydayCount),sum(FDinnerTurnover),sum(FDinnerCount),sum(FDeliveryTurnover),sum(FDeliveryCount),sum(FBreakfastTurnover),sum(FBreakfastCount),sum(FRealFillingAmount),sum(FPresentAmount),'1'
                        from {0}
                        group by FOrgId,FOrgNumber,FOrgName,FWeekNumber", existTable);
                    DBUtils.Execute(this.Context, sql.ToString());

                    sql.Clear();
                    // Inserts the first-half total per organization and month from day rows only,
                    // which excludes the week rows just added. FMiddle 1.1 sorts it after all
                    // first-half rows and before the second half, which has FMiddle 2.
                    sql.AppendFormat(@"insert into {0}(FOrgId,FOrgNumber,FOrgName,FWeek,FMiddle,FMonth,FEverydayTurnover,FEverydayCount,FDinnerTurnover,FDinnerCount,FDeliveryTurnover,FDeliveryCount,FBreakfastTurnover,FBreakfastCount,FRealFillingAmount,FPresentAmount,FIsTotal)
                        select FOrgId,FOrgNumber,FOrgName,N'月中汇总',FMiddle + 0.1,FMonth,sum(FEverydayTurnover),sum(FEverydayCount),sum(FDinnerTurnover),sum(FDinnerCount),sum(FDeliveryTurnover),sum(FDeliveryCount),sum(FBreakfastTurnover),sum(FBreakfastCount),sum(FRealFillingAmount),sum(FPresentAmount),'1'
                        from {0}
                        where FIsTotal = '0' and FMiddle = 1
                        group by FOrgId,FOrgNumber,FOrgName,FMiddle,FMonth", existTable);
                    DBUtils.Execute(this.Context, sql.ToString());

                    sql.Clear();
                    // Inserts the full-month total per organization from day rows. FMonth+0.1, for
                    // example Y*100+7.1, sorts it after every row of that month, including its
                    // half-month total.
                    sql.AppendFormat(@"insert into {0}(FOrgId,FOrgNumber,FOrgName,FWeek,FMonth,FEverydayTurnover,FEverydayCount,FDinnerTurnover,FDinnerCount,FDeliveryTurnover,FDeliveryCount,FBreakfastTurnover,FBreakfastCount,FRealFillingAmount,FPresentAmount,FIsTotal)
                        select FOrgId,FOrgNumber,FOrgName,N'全月汇总',FMonth + 0.1,sum(FEverydayTurnover),sum(FEverydayCount),sum(FDinnerTurnover),sum(FDinnerCount),sum(FDeliveryTurnover),sum(FDeliveryCount),sum(FBreakfastTurnover),sum(FBreakfastCount),sum(FRealFillingAmount),sum(FPresentAmount),'1'
                        from {0}
                        where FIsTotal = '0'
                        group by FOrgId,FOrgNumber,FOrgName,FMonth", existTable);
                    DBUtils.Execute(this.Context, sql.ToString());


                    sql.Clear();
                    // Inserts one grand-total row across all selected organizations. FOrgId keeps
                    // its default of 0 and FMonth is 99999999, so under the descending
                    // organization order it sorts after positive organization ids.
                    sql.AppendFormat(@"insert into {0}(FWeek,FMonth,FEverydayTurnover,FEverydayCount,FDinnerTurnover,FDinnerCount,FDeliveryTurnover,FDeliveryCount,FBreakfastTurnover,FBreakfastCount,FRealFillingAmount,FPresentAmount,FIsTotal)
                        select N'累计',99999999,sum(FEverydayTurnover),sum(FEverydayCount),sum(FDinnerTurnover),sum(FDinnerCount),sum(FDeliveryTurnover),sum(FDeliveryCount),sum(FBreakfastTurnover),sum(FBreakfastCount),sum(FRealFillingAmount),sum(FPresentAmount),'1'
                        from {0} 
                        where FIsTotal = '0'", existTable);
                    DBUtils.Execute(this.Context, sql.ToString());

                }
               
                sql.Clear();
                // Copies every temp-table row into the result table. FDate is the business date in
                // style 23 (yyyy-mm-dd), which is null on total rows because they have no date.
                // FDigits is fixed at 2. KSQL_SEQ is formatted with the ordering, which gives
                // organizations descending and then month, half-month, week and date ascending.
                sql.AppendFormat("/*dialect*/select *,CONVERT(varchar(100), FBusDate, 23) as FDate,2 as FDigits,{2} into {0} from {1}", tableName, existTable, string.Format(KSQL_SEQ, "forgid desc, FMonth,FMiddle,FWeekNumber asc,FBusDate asc"));
                DBUtils.Execute(this.Context, sql.ToString());
                // Commits all the inserts and updates as one unit.
                transactionScope.Complete();


            }
        }

        /// <summary>
        /// Defines the working table's columns and creates it as a session table; the returned name
        /// is formatted into every statement. Defaults matter here. Columns left out of an insert
        /// take them, so FIsTotal '0' marks day rows and blank or zero fills unset values. The sort
        /// keys are decimal(23,10), which is why the 0.1 offsets fit.
        /// </summary>
        private object CreateTempTable()
        {
            var sql = @"(
                        FOrgId				int				DEFAULT 0,
                        FOrgNumber          varchar(100)    DEFAULT ' ',
                        FOrgName            nvarchar(100)   DEFAULT ' ',
                        FBusDate               datetime    null,
                        FWeek				nvarchar(100)   DEFAULT ' ',
                        FWeekNumber				decimal(23,10)				DEFAULT 0,
                        FDayOfWeek				decimal(23,10)				DEFAULT 0,
                        FMiddle				decimal(23,10)				DEFAULT 0,
                        FMonth				decimal(23,10)				DEFAULT 0,
                        FEverydayTurnover       decimal(23,10)  DEFAULT 0,
                        FTotalTurnover					decimal(23,10)  DEFAULT 0,
                        FEverydayCount				int				DEFAULT 0,
                        FTotalCount				int				DEFAULT 0,
                        FBreakfastTurnover					decimal(23,10)  DEFAULT 0,
                        FBreakfastCount				int				DEFAULT 0,
                        FDinnerTurnover					decimal(23,10)  DEFAULT 0,
                        FDinnerCount				int				DEFAULT 0,
                        FDeliveryTurnover					decimal(23,10)  DEFAULT 0,
                        FDeliveryCount				int				DEFAULT 0,
                        FAverageAmount					decimal(23,10)  DEFAULT 0,
                        FPeopleNumber				int				DEFAULT 0,
                        FAverageExpense					decimal(23,10)  DEFAULT 0,
                        FSpecialEvent				nvarchar(300)   DEFAULT ' ',
                        FWeather				nvarchar(100)   DEFAULT ' ',
                        FCashPlusMinus					decimal(23,10)  DEFAULT 0,
                        FReimburse					decimal(23,10)  DEFAULT 0,
                        FMealsAmount					decimal(23,10)  DEFAULT 0,
                        FMealsRate          varchar(100)    DEFAULT ' ',
                        FDiscardAmount					decimal(23,10)  DEFAULT 0,
                        FDiscardRate          varchar(100)    DEFAULT ' ',
                        FGiveAmount					decimal(23,10)  DEFAULT 0,
                        FGiveRate          varchar(100)    DEFAULT ' ',
                        FCounterManagerMorning				nvarchar(100)   DEFAULT ' ',
                        FCounterManagerNoon				nvarchar(100)   DEFAULT ' ',
                        FCounterManagerNight				nvarchar(100)   DEFAULT ' ',
                        FWater					decimal(23,10)  DEFAULT 0,
                        FElectricity					decimal(23,10)  DEFAULT 0,
                        FCoalGas					decimal(23,10)  DEFAULT 0,
                        FDosageWater					decimal(23,10)  DEFAULT 0,
                        FDosageElectricity					decimal(23,10)  DEFAULT 0,
                        FDosageCoalGas					decimal(23,10)  DEFAULT 0,
                        FHourTurnover					decimal(23,10)  DEFAULT 0,
                        FHourCount				int				DEFAULT 0,
                        FEverydayHour					int  DEFAULT 0,
                        FTotalHour				int				DEFAULT 0,
                        FOutsideEverydayHour					int  DEFAULT 0,
                        FOutsideTotalHour				int				DEFAULT 0,
                        FSumEverydayHour				int				DEFAULT 0,
                        FSumTotalHour				int				DEFAULT 0,
                        FEverydayPayroll          varchar(100)    DEFAULT ' ',
                        FTotalPayroll          varchar(100)    DEFAULT ' ',
                        FStewPermillage          decimal(23,2)  DEFAULT 0,
                        FSteamedPermillage          decimal(23,2)  DEFAULT 0,
                        FIsTotal                    varchar(100)    DEFAULT '0',
                        FRealFillingAmount          decimal(23,2)  DEFAULT 0,
                        FPresentAmount          decimal(23,2)  DEFAULT 0,
                        FAvgTotalAmount         decimal(23,2)  default 0
                        )";
            // Creates the table under the base name TmpOperationsReport and returns the name the
            // helper produced for this session.
            return DBUtils.CreateSessionTemplateTable(this.Context, "TmpOperationsReport", sql);
        }

     }
}
