/*
 * Builds a time-slice turnover report per organization for the Kingdee report framework from
 * point-of-sale bill data. BuilderReportSqlAndTempTable runs three steps in a fixed order.
 * CreateTmpTbl creates a uniquely named working table and stores its name in tmpRptTbl.
 * InsertTmpTbl queries the POS split tables, cuts the filtered rows into slices of F_BHR_Integer
 * minutes for each selected organization, and bulk inserts one row per slice. SendDataToSysTbl
 * then copies those rows, with a sequence column, into the table the framework supplies. The
 * header titles and the data both join the filter's date fields with its separate time-of-day
 * fields in the same way.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using Newtonsoft.Json;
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
    /// Report service whose only shared state is the working-table name; the data-building methods
    /// must run in the order BuilderReportSqlAndTempTable calls them.
    /// </summary>
    [Description("时段营业额报告（新）")]
    public class StageTurnoverNewRpt_New : SysReportBaseService
    {
        #region 属性

        /// <summary>
        /// Empty until CreateTmpTbl assigns a generated name; CreateTmpTable and SendDataToSysTbl
        /// both read it, so they only work after CreateTmpTbl has run.
        /// </summary>
        private String tmpRptTbl = String.Empty;
        #endregion
        #region 初始化
        /// <summary>
        /// 父类的初始化方法，如果要对菜单服务的属性进行修改，那么就在此方法中添加代码
        /// </summary>
        public override void Initialize()
        {
            // The report properties below, including the decimal-control list built by
            // SetDecimalControl, are set after the base initialization has run.
            base.Initialize();
            //这张表无单据体，是简单的report类型
            this.ReportProperty.DetailReportType = 0;
            //启用可自定义列
            this.ReportProperty.IsUIDesignerColumns = true;

            //启用汇总行，配合汇总字段
            this.ReportProperty.IsGroupSummary = true;

            //设置报表属性小数控制
            this.SetDecimalControl();
        }
        #endregion
        #region 实现基类抽象方法
        /// <summary>
        /// 设置报表表头显示数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles come from the same filter keys that InsertTmpTbl reads, so the header shows
            // the same combined date-and-time bounds the data was cut with.
            return this.BuildRptTitle(filter);
        }
        /// <summary>
        /// 设置报表合计字段集合
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            
            //将被合计行字段列表,如要求对通过该查询方法查出的全部数据进行合计就返回null
            List<SummaryField> result = new List<SummaryField>() {  new SummaryField("F_BHR_ATurnover", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_TradingTime", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_TheNumber", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_TSTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_TSAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_WMTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_WMAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_WDTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                          ,new SummaryField("F_BHR_WDAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                                                                         };

             
            // Only the per-slice counts and amounts are listed; the cumulative, average and
            // percentage columns are left out, so group summary rows do not add them up.
            return result;
        }
        /// <summary>
        /// Framework entry point that fills tableName. CreateTmpTbl must come first because it sets
        /// tmpRptTbl; InsertTmpTbl fills that table, and SendDataToSysTbl copies it into tableName.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.CreateTmpTbl();
            this.InsertTmpTbl(filter);
            this.SendDataToSysTbl(filter, tableName);
        }
        #endregion
        #region 自定义方法
        /// <summary>
        /// 返回表头信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Each title key is paired with the text shown for it in the report header.
            ReportTitles rpt = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Organization names are joined with commas; when no organization is selected,
            // GetMuliteBaseDataValues returns an empty list and the title is an empty string.
            rpt.AddTitle("F_BHR_OrgId", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name")));
            rpt.AddTitle("F_BHR_OrgNumber", string.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number")));
            // The workstation title is added only when at least one workstation was picked, so the
            // header shows nothing rather than an empty value.
            var lstStation = GetMuliteBaseDataValues(filter, "FWorkstationId", "Number");
            if (lstStation.Any())
            {
                rpt.AddTitle("F_BHR_MulBase", string.Join(",", lstStation));
            }
            // The date parts come from F_BHR_Starttime and F_BHR_EndTime; any time in those fields
            // is dropped by .Date.
            DateTime starTime = Convert.ToDateTime(customFilter["F_BHR_Starttime"]).Date;
            DateTime endTime = Convert.ToDateTime(customFilter["F_BHR_EndTime"]).Date;
            // The time of day comes from the separate FStartTime and FEndTime fields; only their
            // hour, minute and second are used below.
            DateTime startTimeTemp = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            DateTime endTimeTemp = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);

            // Example: a start date of day D and an FStartTime of 10:30:00 give D 10:30:00.
            // InsertTmpTbl builds its window the same way.
            starTime = starTime.AddHours(startTimeTemp.Hour).AddMinutes(startTimeTemp.Minute).AddSeconds(startTimeTemp.Second);
            endTime = endTime.AddHours(endTimeTemp.Hour).AddMinutes(endTimeTemp.Minute).AddSeconds(endTimeTemp.Second);
            // DateTime.ToString with no format follows the current culture, so the header text
            // depends on the server's culture settings.
            rpt.AddTitle("F_BHR_Starttime", starTime.ToString());
            rpt.AddTitle("F_BHR_EndTime", endTime.ToString());
            // Slice length in minutes, read as text for display; it is null when the filter has no
            // value, and InsertTmpTbl reads the same key as an int.
            var integer= customFilter.GetDynamicValue<string>("F_BHR_Integer", null);
            rpt.AddTitle("F_BHR_Integer", integer);
            return rpt;
        }
        /// <summary>
        /// 建临时表
        /// </summary>
        private void CreateTmpTbl()
        {
            // The database service supplies both the unique temporary table name and the execution
            // of the CREATE statement.
            IDBService dbSrv = ServiceHelper.GetService<IDBService>();
            // A new name is generated on each run, so concurrent report runs do not share a
            // working table.
            this.tmpRptTbl = dbSrv.CreateTemporaryTableName(this.Context);
            StringBuilder dropTableSql = new StringBuilder();
            dropTableSql.AppendLine($" CREATE TABLE {tmpRptTbl} ( ");
            // FGUID and FORDERBY get database defaults; CreateTmpTable has no such columns, so the
            // bulk insert leaves them to these defaults.
            dropTableSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            dropTableSql.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_ORGNO NVARCHAR(100)  NULL, ");
            dropTableSql.AppendLine("     F_BHR_ORGNAME NVARCHAR(100)  NULL, ");
            dropTableSql.AppendLine("     F_BHR_TimeTnterval NVARCHAR(100)  NULL, ");
            dropTableSql.AppendLine("     F_BHR_Time NVARCHAR(100)  NULL, ");
            // Amount columns hold 10 decimal places; the displayed precision comes from
            // F_BHR_UnitDecimal through the decimal-control list.
            dropTableSql.AppendLine("     F_BHR_ATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_TradingTime  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_SUMTradingTime  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_AvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_SumATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // Percentages are stored as preformatted text such as 25.00%, with 0.00% as the
            // default when no value is written.
            dropTableSql.AppendLine("     F_BHR_AmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");
            dropTableSql.AppendLine("     F_BHR_TCAmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");
            dropTableSql.AppendLine("     F_BHR_TheNumber INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_SumTheNumber INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_PerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_SumPerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_SumAvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_TSTC  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_TSAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_WMTC  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_WMAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_WDTC  INT NOT NULL DEFAULT(0), ");
            dropTableSql.AppendLine("     F_BHR_WDAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // Defaults to 2, the same value InsertTmpTbl writes into every row.
            dropTableSql.AppendLine("     F_BHR_UnitDecimal INT NOT NULL DEFAULT(2) ");
            dropTableSql.AppendLine(" ); ");
            // RequiresNew runs the CREATE in its own transaction and commits it at once,
            // independent of any surrounding transaction.
            using (KDTransactionScope trans = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                dbSrv.Execute(this.Context, dropTableSql.ToString());
                trans.Complete();
            }
        }
        /// <summary>
        /// 小数设置
        /// </summary>
        private void SetDecimalControl()
        {
            // Each entry binds one amount column to F_BHR_UnitDecimal, which sets that column's
            // displayed decimals. Nine amount columns are registered.
            List<DecimalControlField> lstDic = new List<DecimalControlField>();
            DecimalControlField decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_ATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);

            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_AvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);

            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);

            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_PerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);

            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumAvgATurnover",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);

            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_TSAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);
            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_WMAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);
            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_WDAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);
            decimalField = new DecimalControlField
            {
                ByDecimalControlFieldName = "F_BHR_SumPerCapAmount",
                DecimalControlFieldName = "F_BHR_UnitDecimal"
            };
            lstDic.Add(decimalField);
            // The list replaces the report's decimal-control setting as a whole.
            this.ReportProperty.DecimalControlFieldList = lstDic;
        }

        /// <summary>
        /// Returns the value under key as text. It returns an empty string when dy is null, the
        /// value is null or whitespace, or the indexer throws, for example on a missing property,
        /// which the catch absorbs.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = $"{dy[key]}";
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// 写根据查询方案，写临时表
        /// </summary>
        /// <param name="filter"></param>
        private void InsertTmpTbl(IRptParams filter)
        {
            // Keeps the selected organization base data objects so each slice row can later look
            // up the organization's number and name by Id.
            DynamicObjectCollection kitCollection = filter.FilterParameter.CustomFilter["FOrgId"] as DynamicObjectCollection;
            List<DynamicObject> orignal = new List<DynamicObject>();
            if (kitCollection != null && kitCollection.Any())
            {
                // Each entry of the multi-select collection holds the organization object under
                // the same key, FOrgId.
                orignal.AddRange(kitCollection.Select(org => org["FOrgId"] as DynamicObject));
            }
            var customFilter = filter.FilterParameter.CustomFilter;
            DateTime startDate = Convert.ToDateTime(customFilter["F_BHR_Starttime"]).Date;
            DateTime endDate = Convert.ToDateTime(customFilter["F_BHR_EndTime"]).Date;
            // The raw filter dates are read as text and reformatted as yyyy-MM-dd because
            // GetSplitTableSQL takes the date range as strings.
            var pStartTime = this.GetDataByKey(customFilter, "F_BHR_Starttime");
            var pEndTime = this.GetDataByKey(customFilter, "F_BHR_EndTime");
            var start = (Convert.ToDateTime(pStartTime)).ToString("yyyy-MM-dd");

            var end = (Convert.ToDateTime(pEndTime)).ToString("yyyy-MM-dd");

            // Each call returns SQL text for the named POS table over the start-to-end range. The
            // text is substituted into the query as {4} through {7}.
            var posBillTbl = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", start, end);

            var posBillStateTbl = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", start, end);

            var posBillBalanceTbl = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", start, end);

            var posBillFoodTbl = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", start, end);
            // Only the time-of-day parts of FStartTime and FEndTime are used, added to the
            // date-only start and end, as in BuildRptTitle.
            DateTime startTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            DateTime endTime = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);
            startDate = startDate.AddHours(startTime.Hour).AddMinutes(startTime.Minute).AddSeconds(startTime.Second);
            endDate = endDate.AddHours(endTime.Hour).AddMinutes(endTime.Minute).AddSeconds(endTime.Second);

            StringBuilder strSql = new StringBuilder();

            // Organization Ids become a comma-separated list used directly in SQL IN clauses.
            var orgList = GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            var orgIds = string.Join(",", orgList);
            // Filters by business day on dates alone; the time-of-day bounds are applied later in
            // memory to TIMEORDER.
            var shopdayStr = $" and (b.shopday between '{startDate.ToString("yyyy-MM-dd")}' and '{endDate.ToString("yyyy-MM-dd")}') ";
            //营业模式
            var lstStation = GetMuliteBaseDataValues(filter, "FWorkstationId", "Number");
            var stationstr = "";
            if (lstStation.Any())
            {
                // Workstation numbers are wrapped in single quotes, and any quote inside a number
                // is doubled so it stays inside its SQL string literal.
                stationstr = $" and OPENSTATION IN ('{string.Join("','", lstStation.Select(station => station.Replace("'", "''")))}') ";
            }
            // One row per bill. F_BHR_ATurnover is debit minus credit summed over non-BAMT balance
            // rows. WMAoumut is that same net amount when OutOrderId is not empty, otherwise 0.
            // WDAoumut is the net of bills that have a food row with WTFLAG = 2. F_BHR_TheNumber
            // defaults to 1 when PersonNum is null. Only bill states equal to 49 join in.
            strSql.AppendFormat(@"/*dialect*/SELECT (ISNULL(c.Debit, 0) - ISNULL(c.Credit, 0)) as F_BHR_ATurnover, a.SHOPDAY,a.TIMEORDER as F_BHR_TimeTnterval,
                                a.BILLID,b.FShopID as F_BHR_OrgId,OG.FNUMBER AS F_BHR_ORGNO,OGL.FNAME AS F_BHR_ORGNAME,
                                case when ISNULL(OutOrderId,'') <> '' then (ISNULL(c.Debit, 0) - ISNULL(c.Credit, 0)) else 0 end as WMAoumut
                                ,isnull(e.WDAoumut,0) as WDAoumut,isnull(b.PersonNum,1) as F_BHR_TheNumber  
                                FROM {4} a
                                inner JOIN {5} b ON a.BILLstateID = b.BILLstateID AND a.FSHOPID = b.FSHOPID AND b.BILLSTATE = 49
                                inner join  (select FSHOPID,BILLID,SUM(Debit) as Debit,SUM(Credit) as Credit from {6} pbb
                                where  BLNCTYPE <> 'BAMT'  group by FSHOPID,BILLID) c on a.BILLID = c.BILLID AND a.FSHOPID = c.FSHOPID
                           
                                LEFT JOIN T_ORG_ORGANIZATIONS OG ON OG.FORGID=B.FSHOPID
                                LEFT JOIN T_ORG_ORGANIZATIONS_L OGL ON OG.FORGID=OGL.FORGID AND OGL.FLOCALEID={3}
                                left outer join (select BA.BILLID,BA.FSHOPID, sum(ba.DEBIT - ba.CREDIT) as WDAoumut
                                       from {6} ba  
                                        inner join {4} b on b.BILLID=ba.BILLID and b.FSHOPID=ba.FSHOPID {0}
                                        WHERE BA.BLNCTYPE <>'BAMT' AND BA.FSHOPID IN ({1}) {2}
                                        AND exists (select 1 
		                                    from {7} bf
		                                    where bA.BillID = bf.BillID AND ba.FShopID = bf.FShopID and bf.WTFLAG = 2 )
	                                   group by ba.BILLID ,ba.FSHOPID
	                                   ) e on a.BILLID = e.BILLID and a.FSHOPID = e.FSHOPID
                                where a.ISREVOKED = 0 
                                ", shopdayStr, orgIds, stationstr, this.Context.UserLocale.LCID, posBillTbl, posBillStateTbl, posBillBalanceTbl, posBillFoodTbl).AppendLine();
            // Limits the outer query to the selected organizations, matching the IN list the
            // subquery uses.
            strSql.AppendFormat(" and c.FShopID in ({0}) ", orgIds).AppendLine();
            if (!string.IsNullOrWhiteSpace(stationstr))
            {
                // The workstation condition is added to the outer query as well as the subquery,
                // and only when workstations were chosen.
                strSql.AppendFormat(" {0}", stationstr);
            }
            #region 重构代码
            // Slice length in minutes; 0 or a missing value makes each organization produce a
            // single slice covering the whole daily window.
            int integer = Convert.ToInt32(customFilter.GetDynamicValue<int>("F_BHR_Integer", 0));
            // Reuses the business-day condition with the b. alias replaced by a., so it applies to
            // the outer bill table's SHOPDAY.
            strSql.AppendFormat(" {0} ", shopdayStr.Replace("b.", "a.")).AppendLine();
            var ds = DBUtils.ExecuteDynamicObject(
                       this.Context,
                       strSql.ToString());

            // The DataTable carries the temporary table's name, which is the table that
            // BulkInserts later writes the rows into.
            DataTable resultTable = this.CreateTmpTable();
            resultTable.BeginInit();
            // The window is re-anchored to the earliest order date in the results while keeping
            // the requested start time. Example: earliest order on D+1 with start 09:00 gives D+1
            // 09:00. With no rows, the requested start is kept.
            var tmpMinSDate = ds.Any() ? ds.Min(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : startDate;
            var tmpStart = new DateTime(tmpMinSDate.Year, tmpMinSDate.Month, tmpMinSDate.Day, startDate.Hour, startDate.Minute, startDate.Second);
            startDate = tmpStart;
            // The same re-anchoring is done for the end, using the latest order date and the
            // requested end time.
            var tmpMaxEDate = ds.Any() ? ds.Max(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : endDate;
            var tmEnd = new DateTime(tmpMaxEDate.Year, tmpMaxEDate.Month, tmpMaxEDate.Day, endDate.Hour, endDate.Minute, endDate.Second);
            endDate = tmEnd;
            var endFilterDate = endDate;
            // Example: D 09:00 to D+2 21:00 gives endFilterDate D 21:00. Slices then run only
            // within the first day's clock window, and the later days' orders are gathered into
            // the matching slice by the loop below.
            if (endDate.Date > startDate.Date)//开始时间和结束时间是两天，将结束时间再转换回来
            {
                endFilterDate = startDate.Date;
                endFilterDate = endFilterDate.AddHours(endDate.Hour).AddMinutes(endDate.Minute).AddSeconds(endDate.Second);
            }

            List<DynamicObject> allList = new List<DynamicObject>();
            // Coarse filter: keeps rows whose order time lies between the re-anchored start and
            // end, both ends inclusive.
            var filterList = ds.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) <= endDate).ToList();

            // Per-day filter: for each day, keeps only orders between that day's start and end
            // clock times. If the end time of day is earlier than the start time, no row passes.
            for (DateTime dt = startDate; dt <= endDate; dt = dt.AddDays(1))
            {
                var tmpList = filterList.Where(item =>
                                     Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= dt.Date.AddHours(startTime.Hour).
                                     AddMinutes(startTime.Minute).AddSeconds(startTime.Second)
                                     && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) <= dt.Date.AddHours(endTime.Hour).
                                     AddMinutes(endTime.Minute).AddSeconds(endTime.Second)).ToList();
                allList.AddRange(tmpList);
            }
            #region merge 对源列表进行重新整理部分计算提到主循环外面
            // When no rows survive, no slice rows are produced and an empty DataTable is still
            // bulk inserted.
            if (allList.Count > 0)
            {
                // Slicing advances startDate, so each organization restarts from the saved window
                // start.
                var tmpOrignalStart = startDate;
                foreach (var orgId in orgList)
                {
                    startDate = tmpOrignalStart;
                    // The organization's total turnover over all surviving rows; it is the
                    // denominator for F_BHR_AmountPercent.
                    var tmpAmount = allList.Where(o => o.GetDynamicObjectItemValue<string>("F_BHR_OrgId", null) == orgId).Sum(item => Convert.ToDecimal(item["F_BHR_ATurnover"]));
                    //累计交易次数
                    decimal sumTime = 0;
                    //总营业额
                    decimal sumAmount = 0;
                    //总人数
                    decimal sumPerson = 0;
                    // A do-while, so each organization yields at least one slice even if the start
                    // is not before endFilterDate.
                    do
                    {
                        // The slice ends integer minutes after its start, clamped to
                        // endFilterDate. Example: start 09:00, 30 minutes, end 10:00 gives
                        // 09:00-09:30 and 09:30-10:00. The upper bound is exclusive, so an order
                        // exactly at endFilterDate falls in no slice.
                        var periodEndTime = integer > 0 ? startDate.AddMinutes(integer) : endFilterDate;
                        periodEndTime = periodEndTime > endFilterDate ? endFilterDate : periodEndTime;
                        var periodList = new List<DynamicObject>();
                        // When the window spans several days, the same clock slice is collected
                        // from each day.
                        if (endDate.Date > startDate.Date)
                        {
                            var tempStart = startDate;
                            var tempEnd = periodEndTime;
                            var tmplist = allList.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate
                                                                && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < periodEndTime
                                                                && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId", null) == orgId)
                                                                .ToList();

                            periodList.AddRange(tmplist);

                            // Example: start D 09:00, endDate D+2 21:00, slice 09:00-09:30. The
                            // first day comes from above, then this loop runs twice, adding D+1
                            // and D+2 09:00-09:30. It stops early once the next day's slice start
                            // would pass endDate.
                            for (int i = 0; i < (endDate.Date - startDate.Date).Days; i++)
                            {
                                if (tempStart.AddDays(1) > endDate)
                                {
                                    break;
                                }
                                else
                                {
                                    var temp = allList.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= tempStart.AddDays(1)
                                                                        && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < tempEnd.AddDays(1)
                                                                        && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId", null) == orgId)
                                                                        .ToList();
                                    periodList.AddRange(temp);
                                    tempStart = tempStart.AddDays(1);
                                    tempEnd = tempEnd.AddDays(1);
                                }
                            }
                        }
                        else
                        {
                            // Single-day window: only this slice's orders for this organization
                            // are taken.
                            periodList = allList.Where(item => Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= startDate
                                                                && Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < periodEndTime
                                                                && item.GetDynamicObjectItemValue<string>("F_BHR_OrgId", null) == orgId)
                                                                .ToList();
                        }

                        //时段营业额
                        decimal period3Time = 0;
                        //堂食营业额（累计）
                        decimal total = 0;
                        //订单总人数
                        decimal totalPerson = 0;
                        //实际营业流水出现次数
                        int passCount = 0;
                        //实际营业流水次数
                        decimal passTotal = 0;
                        //外卖流水笔数
                        decimal thirdPartyCount = 0;
                        //外卖流水金额
                        decimal thirdPartyTotal = 0;
                        //外带流水笔数
                        decimal outSideCount = 0;
                        //外带流水金额
                        decimal outSideTotal = 0;
                        //外卖订单ids
                        List<Tuple<long, long>> thirdPartyIds = new List<Tuple<long, long>>();
                        //外带订单ids
                        List<Tuple<long, long>> outSideIds = new List<Tuple<long, long>>();
                        //总流水次数
                        List<Tuple<long, long>> totalPass = new List<Tuple<long, long>>();
                        // The organization's number and name come from the selected objects by Id.
                        // First requires the Id to be present among them and throws otherwise.
                        var tempOrg = orignal.First(o => o.GetDynamicObjectItemValue<string>("Id", null) == orgId);
                        var tmepOrgNumber = tempOrg["Number"];
                        var tmepOrgName = tempOrg["Name"];
                        //流水总数
                        var sumDayDuration = allList.Where(o => o.GetDynamicObjectItemValue<string>("F_BHR_OrgId", null) == orgId).Select(o => o.GetDynamicObjectItemValue<long>("BILLID", 0)).Distinct().Count();
                        foreach (var stagePeriod in periodList)
                        {
                            // The slice amount adds every row's turnover, including rows for bills
                            // already counted.
                            period3Time += stagePeriod.GetDynamicObjectItemValue<decimal>("F_BHR_ATurnover", 0);
                            var outSideAoumut = stagePeriod.GetDynamicObjectItemValue<decimal>("WMAoumut", 0);
                            long tempBillId = stagePeriod.GetDynamicObjectItemValue<long>("BILLID", 0);
                            long tempShopId = stagePeriod.GetDynamicObjectItemValue<long>("F_BHR_OrgId", 0);

                            // A (shop, bill) pair is counted once per slice, and its person count
                            // is added only on that first sight.
                            if (!totalPass.Any(o => o.Item1 == tempShopId && o.Item2 == tempBillId))
                            {
                                totalPass.Add(new Tuple<long, long>(tempShopId, tempBillId));
                                totalPerson += Convert.ToInt32(stagePeriod["F_BHR_TheNumber"]);
                                passCount++;
                            }

                            // A bill with a positive WMAoumut is counted once in the WM columns.
                            if (outSideAoumut > 0 && !outSideIds.Any(o => o.Item1 == tempShopId && o.Item2 == tempBillId))
                            {
                                outSideCount++;
                                outSideTotal += outSideAoumut;
                                outSideIds.Add(new Tuple<long, long>(tempShopId, tempBillId));
                            }
                            var thirdPartyAoumut = stagePeriod.GetDynamicObjectItemValue<decimal>("WDAoumut", 0);
                            // A bill with a positive WDAoumut is counted once in the WD columns,
                            // tracked separately from the WM bills.
                            if (thirdPartyAoumut > 0 && !thirdPartyIds.Any(o => o.Item1 == tempShopId && o.Item2 == tempBillId))
                            {

                                thirdPartyCount++;
                                thirdPartyTotal += thirdPartyAoumut;
                                thirdPartyIds.Add(new Tuple<long, long>(tempShopId, tempBillId));
                            }
                            // The remaining in-store amount is turnover minus both WD and WM
                            // amounts; only positive remainders are added to total.
                            var tempAtotal = stagePeriod.GetDynamicObjectItemValue<decimal>("F_BHR_ATurnover", 0) - stagePeriod.GetDynamicObjectItemValue<decimal>("WDAoumut", 0) - stagePeriod.GetDynamicObjectItemValue<decimal>("WMAoumut", 0);
                            if (tempAtotal > 0)
                            {
                                // Distinct bills minus WM and WD bills counted so far, reassigned
                                // whenever a positive remainder is seen. Example: 5 bills, 1 WM, 1
                                // WD gives 3.
                                passTotal = passCount - outSideCount - thirdPartyCount;//时段交易次数
                                total += tempAtotal;
                            }
                        }

                        // The running totals accumulate slice by slice within one organization, so
                        // each row shows figures cumulative up to its slice.
                        sumTime += passCount;

                        sumAmount += period3Time;

                        sumPerson += totalPerson;
                        //新增一行，写入临时表
                        DataRow dr = resultTable.NewRow();
                        dr["F_BHR_ORGNO"] = tmepOrgNumber;
                        dr["F_BHR_ORGNAME"] = tmepOrgName;
                        // The label uses the culture's short time format for both ends of the
                        // slice.
                        dr["F_BHR_TimeTnterval"] = startDate.ToShortTimeString().ToString() + "-" + periodEndTime.ToShortTimeString().ToString();
                        // The slice start as HH-mm-ss; it is the default sort key after
                        // organization number in SendDataToSysTbl.
                        dr["F_BHR_Time"] = startDate.ToString("HH-mm-ss");
                        dr["F_BHR_ATurnover"] = period3Time;
                        // Every row gets precision 2, which the decimal-control list applies to
                        // the amount columns.
                        dr["F_BHR_UnitDecimal"] = 2;
                        dr["F_BHR_TradingTime"] = passCount;
                        dr["F_BHR_SUMTradingTime"] = sumTime;
                        decimal avgAmount = 0;
                        if (periodList.Count == 0 || period3Time == 0)
                        {
                            avgAmount = 0;
                        }
                        else
                        {
                            // The average divides the slice amount by the number of rows in the
                            // slice, not by distinct bills.
                            avgAmount = period3Time / periodList.Count;
                        }
                        dr["F_BHR_AvgATurnover"] = avgAmount;
                        dr["F_BHR_SumATurnover"] = sumAmount;
                        if (sumAmount == 0 || sumPerson == 0)
                        {
                            dr["F_BHR_SumPerCapAmount"] = 0;
                        }
                        else
                        {
                            // Cumulative amount per person up to this slice; 0 when either total
                            // is 0, which avoids a division by zero.
                            dr["F_BHR_SumPerCapAmount"] = sumAmount / sumPerson;
                        }
                        if (sumTime == 0 || sumAmount == 0)
                        {
                            dr["F_BHR_SumAvgATurnover"] = 0;
                        }
                        else
                        {
                            // Cumulative amount divided by cumulative distinct-bill count, guarded
                            // the same way.
                            dr["F_BHR_SumAvgATurnover"] = sumAmount / sumTime;
                        }

                        if (period3Time == 0 || tmpAmount == 0)
                        {
                            dr["F_BHR_AmountPercent"] = "0.00%";
                        }
                        else
                        {
                            // Example: a slice amount of 250 against an organization total of 1000
                            // gives 25.00%.
                            dr["F_BHR_AmountPercent"] = $"{(period3Time / tmpAmount * 100).ToString("0.00")}%";
                        }

                        if (passCount == 0 || sumDayDuration == 0)
                        {
                            dr["F_BHR_TCAmountPercent"] = "0.00%";
                        }
                        else
                        {
                            //次数占比=时段交易次数/总交易次数
                            dr["F_BHR_TCAmountPercent"] = $"{((decimal)passCount / (decimal)sumDayDuration * 100).ToString("0.00")}%";
                        }
                        dr["F_BHR_TheNumber"] = totalPerson;
                        dr["F_BHR_SumTheNumber"] = sumPerson;
                        if (period3Time == 0 || totalPerson == 0)
                        {
                            dr["F_BHR_PerCapAmount"] = 0m;
                        }
                        else
                        {
                            // Slice amount per person; 0 when there are no people or no amount.
                            dr["F_BHR_PerCapAmount"] = Convert.ToDecimal(period3Time / totalPerson);
                        }

                        dr["F_BHR_TSTC"] = passTotal;
                        dr["F_BHR_TSAmount"] = total;
                        dr["F_BHR_WDTC"] = thirdPartyCount;
                        dr["F_BHR_WDAmount"] = thirdPartyTotal;
                        dr["F_BHR_WMTC"] = outSideCount;
                        dr["F_BHR_WMAmount"] = outSideTotal;
                        resultTable.Rows.Add(dr);
                        //从结束时间开始计算下一个时间段
                        startDate = periodEndTime;
                    } while (startDate < endFilterDate);
                }
            }

            #endregion
            #endregion
            // EndInit closes the BeginInit call made above before the table is written.
            resultTable.EndInit();
            // Writes all slice rows at once into the temporary table named by the DataTable.
            DBUtils.BulkInserts(this.Context, resultTable);
        }


        /// <summary>
        /// 将本地缓存的KSQL_SQL写入系统表
        /// </summary>
        /// <param name="filter"></param>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            // Builds a SELECT ... INTO statement that creates and fills tableName from the
            // temporary table.
            StringBuilder inSertSql = new StringBuilder();
            string seqSql;
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.SortString))
            {
                // KSQL_SEQ is formatted with the user's sort string to produce the sequence
                // column.
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                // Without a user sort, rows are sequenced by organization number and then slice
                // start time.
                seqSql = string.Format(KSQL_SEQ, "F_BHR_ORGNO,F_BHR_Time ");
            }
            inSertSql.AppendLine(" SELECT ");
            inSertSql.AppendLine(this.GetRptFieldSql());
            // SELECT INTO creates tableName, so this statement both creates the target table and
            // fills it.
            inSertSql.AppendLine($@" , {seqSql} INTO {tableName} FROM {this.tmpRptTbl} ");
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.FilterString))
            {
                // The framework's filter string is appended verbatim as the WHERE clause against
                // the temporary table's columns.
                inSertSql.AppendLine($" WHERE {filter.FilterParameter.FilterString} ");
            }
            DBUtils.Execute(Context, inSertSql.ToString());
        }
        /// <summary>
        /// 获取报表输出字段的Sql部分语句
        /// </summary>
        /// <returns></returns>
        private string GetRptFieldSql()
        {
            // Each name here must exist as a column in the table built by CreateTmpTbl, since the
            // SELECT reads them from it.
            return @"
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
        /// <summary>
        /// 创建用来存储账簿的物理表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTmpTable()
        {
            // The column names must match the temporary table's columns, because the DataTable's
            // name and columns decide where the bulk insert writes.
            DataTable tabSchema = new DataTable(this.tmpRptTbl);
            DataColumn typeColumn = new DataColumn("F_BHR_TimeTnterval", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_ORGNO", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_ORGNAME", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_Time", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_ATurnover", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_TradingTime", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_SUMTradingTime", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_AvgATurnover", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_SumATurnover", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_AmountPercent", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_TCAmountPercent", typeof(string));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_TheNumber", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_SumTheNumber", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_PerCapAmount", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_SumAvgATurnover", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_TSTC", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_TSAmount", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_WMTC", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_WMAmount", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_WDTC", typeof(int));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_WDAmount", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            typeColumn = new DataColumn("F_BHR_SumPerCapAmount", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            // Typed decimal here while the database column is INT; the value written is always 2.
            typeColumn = new DataColumn("F_BHR_UnitDecimal", typeof(decimal));
            tabSchema.Columns.Add(typeColumn);
            return tabSchema;
        }
        #endregion


        #region 基础资料取值

        /// <summary>
        /// 取出当前过滤用户选择的(BD类型)选项
        /// </summary>
        /// <param name="pRptParams">自定义过滤值</param>
        /// <param name="fieldKey">表单体字段</param>
        /// <param name="propertyKey">自定义字段</param>
        /// <returns></returns>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Multi-select filter value: each entry holds the chosen base data object under the
            // same key. The method returns propertyKey of each as text. It gives an empty list
            // when the value is not a collection or is empty.
            DynamicObjectCollection dyColl = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;

            var fBaseValues = new List<string>();

            if (dyColl != null && dyColl.Any())
            {
                fBaseValues.AddRange(dyColl.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));

            }


            return fBaseValues;
        }
        /// <summary>
        /// 取出当前过滤用户选择的(BD类型)选项
        /// </summary>
        /// <param name="customFilter">自定义过滤值</param>
        /// <param name="fieldKey">表单体字段</param>
        /// <param name="propertyKey">自定义字段</param>
        /// <returns></returns>
        protected virtual IList<string> GetMuliteBaseDataValues(DynamicObject customFilter, string fieldKey, string propertyKey)
        {
            // Same as the other overload, but reads straight from an already extracted custom
            // filter object.
            DynamicObjectCollection dyColl = customFilter[fieldKey] as DynamicObjectCollection;

            var fBaseValues = new List<string>();

            if (dyColl != null && dyColl.Any())
            {
                fBaseValues.AddRange(dyColl.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));

            }


            return fBaseValues;
        }
        #endregion
    }
}
