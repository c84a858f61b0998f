/*
 * Builds a dining turnover report that splits each selected store's sales into fixed-minute time
 * slots within the chosen date and time window. The report platform calls
 * BuilderReportSqlAndTempTable, which runs three steps in order. CreateTmpTbl makes a scratch SQL
 * table and stores its name in tmpRptTbl. InsertTmpTbl reads POS rows, aggregates them per store
 * and slot in parallel tasks, and bulk-inserts the results. SendDataToSysTbl copies that scratch
 * table into the platform's report table with a sequence column and the user's filter. Initialize,
 * SetDecimalControl and GetSummaryColumnInfo set display precision and group subtotals;
 * BuildRptTitle fills the header from the filter values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Dining.Report.Biz;
using System.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.FIN.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeNo.DE.Common;


namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 新时段营业额报告
    /// </summary>
    [Description("新时段营业额报告")]
    public class StageTurnoverRep_New : NewReportBase
    {
        /// <summary>
        /// Name of the scratch table; it stays empty until CreateTmpTbl runs. CreateTmpTable uses
        /// it as the DataTable name and SendDataToSysTbl selects from it, so both depend on
        /// CreateTmpTbl having run first.
        /// </summary>
        private string tmpRptTbl = string.Empty;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs first; the lines after it then override report properties on the
            // same ReportProperty object.
            base.Initialize();
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL; ;
            // Column layout comes from the UI designer, so field keys such as F_BHR_ATurnover must
            // match the designer's keys and the scratch table's columns.
            this.ReportProperty.IsUIDesignerColumns = true;
            //需要分组小计
            this.ReportProperty.IsGroupSummary = true;
            //设置精度
            SetDecimalControl();
        }

        /// <summary>
        /// 标题头  主要是用于显示查询条件
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // The header shows the filter that was applied: store names and numbers, workstation
            // numbers if any, the merged start and end timestamps, and the slot length in minutes.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 指定统计列
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Group subtotals sum only these per-slot counts and amounts. Running totals, averages
            // and the percentage strings are left out, because adding them across rows would give
            // meaningless figures.
            return new List<SummaryField>()
            {
                new SummaryField("F_BHR_ATurnover", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_TradingTime", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),

                new SummaryField("F_BHR_TheNumber", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_TSTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),

                new SummaryField("F_BHR_TSAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_WMTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_WMAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_WDTC", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                new SummaryField("F_BHR_WDAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
                
            };
        }

        /// <summary>
        /// 由子类提供设置数据源(SQL)的方法
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //创建临时表
            CreateTmpTbl();

            //插入临时表
            InsertTmpTbl(filter);

            //发送数据
            SendDataToSysTbl(filter, tableName);
        }

        #region 标题    

        /// <summary>
        /// Reads the custom filter and turns each chosen value into a header entry keyed by a
        /// report field name. Multi-valued fields are joined with commas.
        /// </summary>
        private ReportTitles BuildRptTitle(IRptParams filter)
        {
            ReportTitles reportTitle = new ReportTitles();

            DynamicObject objFilterInfo = filter.FilterParameter.CustomFilter;

            // Store names and store numbers come from the same FOrgId selection, so the two header
            // lists line up entry by entry.
            reportTitle.AddTitle("F_BHR_OrgId", String.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Name")));

            reportTitle.AddTitle("F_BHR_OrgNumber", String.Join(",", GetMuliteBaseDataValues(filter, "FOrgId", "Number")));
            
            var workstationList = GetMuliteBaseDataValues(filter, "FWorkstationId", "Number");
            // The workstation header is added only when at least one workstation value comes back;
            // otherwise the title is skipped.
            if (workstationList.Any())
            {
                reportTitle.AddTitle("F_BHR_MulBase", String.Join(",", workstationList));
            }

            // The date fields give the calendar day and the separate time fields give the time of
            // day. Only the Date part of the first and only the hour, minute and second of the
            // second are used.
            var dateRangeStartDate = System.Convert.ToDateTime(objFilterInfo["F_BHR_Starttime"]);
            var dateRangeEndDate = System.Convert.ToDateTime(objFilterInfo["F_BHR_EndTime"]);

            var dateRangeStartTime = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            var dateRangeEndTime = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);
            //合并日期和时间
            var startDate = dateRangeStartDate.Date.AddHours(dateRangeStartTime.Hour).AddMinutes(dateRangeStartTime.Minute).AddSeconds(dateRangeStartTime.Second);
            // Keeps the day of the end date and the time of day of FEndTime. For example, an end
            // date on day X at any hour with FEndTime 21:30:00 gives X 21:30:00. InsertTmpTbl
            // repeats this merge, so the header and the query window agree.
            var endDate = dateRangeEndDate.Date.AddHours(dateRangeEndTime.Hour).AddMinutes(dateRangeEndTime.Minute).AddSeconds(dateRangeEndTime.Second);

            reportTitle.AddTitle("F_BHR_Starttime", startDate.ToString());
            reportTitle.AddTitle("F_BHR_EndTime", endDate.ToString());

            // The slot length is shown exactly as the filter stores it. InsertTmpTbl reads the
            // same key as an int.
            string unitIntervalInMinutes = objFilterInfo.GetValue<string>("F_BHR_Integer");
            reportTitle.AddTitle("F_BHR_Integer", unitIntervalInMinutes);
            return reportTitle;
        }
        #endregion

        #region 临时表创建
        /// <summary>
        /// Creates the scratch table whose columns mirror CreateTmpTable and GetRptFieldSql. A
        /// column added here must also be added in both of those places.
        /// </summary>
        private void CreateTmpTbl()
        {
            var service = ServiceHelper.GetService<IDBService>();

            // The platform's DB service issues a temporary table name for this context. Storing it
            // in the field lets the later steps find the same table.
            this.tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            var ktmpRpTbl = this.tmpRptTbl;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($" CREATE TABLE {ktmpRpTbl} ( ");
            // FGUID and FORDERBY have no column in the DataTable built by CreateTmpTable, so their
            // SQL defaults fill them when rows are bulk-inserted.
            sb.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sb.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");

            sb.AppendLine("     F_BHR_ORGNO NVARCHAR(100)  NULL, ");
            sb.AppendLine("     F_BHR_ORGNAME NVARCHAR(100)  NULL, ");
            sb.AppendLine("     F_BHR_TimeTnterval NVARCHAR(100)  NULL, ");
            sb.AppendLine("     F_BHR_Time NVARCHAR(100)  NULL, ");

            sb.AppendLine("     F_BHR_ATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_TradingTime  INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_SUMTradingTime  INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_AvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_SumATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // The percentages are stored as preformatted text such as '25.00%', so the database
            // cannot sum or sort them as numbers.
            sb.AppendLine("     F_BHR_AmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");
            sb.AppendLine("     F_BHR_TCAmountPercent  NVARCHAR(100) NOT NULL DEFAULT('0.00%'), ");

            sb.AppendLine("     F_BHR_TheNumber INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_SumTheNumber INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_PerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_SumPerCapAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     F_BHR_SumAvgATurnover  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            #region 堂食 外带 外卖
            //F_BHR_TSTC=ST
            sb.AppendLine("     F_BHR_TSTC  INT NOT NULL DEFAULT(0), ");
            //F_BHR_TSAmount=SA
            sb.AppendLine("     F_BHR_TSAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            //F_BHR_WMTC=YT
            sb.AppendLine("     F_BHR_WMTC  INT NOT NULL DEFAULT(0), ");
            //F_BHR_WMAmount= YA
            sb.AppendLine("     F_BHR_WMAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            //F_BHR_WDTC=WT
            sb.AppendLine("     F_BHR_WDTC  INT NOT NULL DEFAULT(0), ");
            //F_BHR_WDAmount= WA
            sb.AppendLine("     F_BHR_WDAmount  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            #endregion

            // Every money column uses this column as its precision source in SetDecimalControl,
            // and InsertTmpTbl writes 2 into it on every row.
            sb.AppendLine("     F_BHR_UnitDecimal INT NOT NULL DEFAULT(2) ");
            sb.AppendLine(" ); ");
            // Runs the CREATE TABLE in its own RequiresNew transaction, so the table is committed
            // separately from any transaction the caller already has open.
            using (Kingdee.BOS.CommonTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                service.Execute(this.Context, sb.ToString());
                transactionScope.Complete();
            }

        }
        #endregion

        #region 设置价格
        /// <summary>
        /// Links each money column to F_BHR_UnitDecimal, so the grid rounds that column to the
        /// number of decimals stored in the row. Counts and percentage strings are not listed and
        /// keep their own formatting.
        /// </summary>
        private void SetDecimalControl()
        {
            List<DecimalControlField> lst = new List<DecimalControlField>();
            DecimalControlField decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_ATurnover";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_AvgATurnover";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_SumATurnover";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);
            
            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_PerCapAmount";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_SumAvgATurnover";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            #region 堂食、外带、外卖
            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_TSAmount";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_WMAmount";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_WDAmount";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);
            #endregion

            decimalField = new DecimalControlField();
            decimalField.ByDecimalControlFieldName = "F_BHR_SumPerCapAmount";
            decimalField.DecimalControlFieldName = "F_BHR_UnitDecimal";
            lst.Add(decimalField);

            // Replaces the whole list on ReportProperty, so any precision entries set earlier are
            // dropped.
            this.ReportProperty.DecimalControlFieldList = lst;
        }
        #endregion

        #region 数据查询

        #region a.均匀插入
        /// <summary>
        /// Loads POS detail rows for the chosen stores and window, then builds one output row per
        /// store per time slot. When the range covers several days, the slots are time-of-day
        /// windows on the first day, and matching windows on each later day are added into the same
        /// slot. Each store is processed in its own task, and rows are collected in a shared
        /// DataTable. The table is bulk-inserted into tmpRptTbl once every task has finished.
        /// </summary>
        private void InsertTmpTbl(IRptParams filter)
        {
            //门店
            var orgNumberList = filter.FilterParameter.CustomFilter["FOrgId"] as DynamicObjectCollection;

            //门店查询
            List<DynamicObject> orgList = new List<DynamicObject>();
            if (orgNumberList != null && orgNumberList.Any())
            {
                // Each selected entry holds the store object under FOrgId. Its Id, Number and Name
                // are read later to label the output rows.
                orgList.AddRange(orgNumberList.Select( org=> org["FOrgId"] as DynamicObject));
            }

            //开始日期
            var dateRangeStartDate = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["F_BHR_Starttime"]);
            //结束日期
            var dateRangeEndDate = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["F_BHR_EndTime"]);

            //开始时间
            var dateRangeStartTime = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["FStartTime"]);
            //结束时间
            var dateRangeEndTime = System.Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndTime"]);

            //合并日期与时间
            DateTime startDate = dateRangeStartDate.Date.AddHours(dateRangeStartTime.Hour).AddMinutes(dateRangeStartTime.Minute).AddSeconds(dateRangeStartTime.Second);
            // The same date-plus-time merge as in BuildRptTitle, so the header and the data window
            // match.
            DateTime endDate = dateRangeEndDate.Date.AddHours(dateRangeEndTime.Hour).AddMinutes(dateRangeEndTime.Minute).AddSeconds(dateRangeEndTime.Second);

            StringBuilder strSql = new StringBuilder();
            var orgIdsList = this.GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            // Store ids are joined as a comma list for the SQL IN clause.
            var strOrgId = String.Join(",", orgIdsList);
            var sqlWhere = string.Format(" and (a.TIMEORDER between '{0}' and '{1}') ", startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"));
            sqlWhere = string.Format(" {0} and (a.shopday between '{1}' and '{2}' )", sqlWhere, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
            strSql.AppendFormat(@"
                                select  a.* from POS_BILL_StageTurnoverRep_New a
                                ").AppendLine();
            strSql.AppendFormat(" where a.F_BHR_OrgId in ({0}) ", strOrgId).AppendLine();
            // Keeps only rows whose timestamp lies inside the merged window. The shopday condition
            // below also limits business days to the date parts of the same window.
            strSql.AppendFormat(" and (a.F_BHR_TimeTnterval between '{0}' and '{1}') ", startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss")).AppendLine();
            strSql.AppendFormat(" and (a.shopday between '{1}' and '{2}' )", sqlWhere, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd")).AppendLine();

            //相隔分钟
            System.Int32 intervalInMinutes = filter.FilterParameter.CustomFilter.GetValue<int>("F_BHR_Integer") ;

            // Every matching row is loaded into memory once. All later slot filtering and totals
            // are done in C# on this collection.
            DynamicObjectCollection dyObjsource = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString(), null, null ,CommandType.Text);
            DataTable table = CreateTmpTable();

            // The BeginInit and EndInit calls around the task work bracket the filling of the
            // table.
            table.BeginInit();

            //循环段落起始日
            var tmpDate = dyObjsource.Any() ? dyObjsource.Min(item => System.Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : startDate;
            // 截取开始时间
            if (startDate > tmpDate)
            {
                // Moves only the day to the earliest row's day and keeps the requested time of
                // day.
                startDate = new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day, startDate.Hour, startDate.Minute, startDate.Second);
            }
            var max_endDate  = dyObjsource.Any() ? dyObjsource.Max(item => System.Convert.ToDateTime(item["F_BHR_TimeTnterval"])) : endDate;
            if (max_endDate > endDate)
            {
                // Likewise moves the end day forward to the latest row's day while keeping the
                // requested end time.
                endDate = new System.DateTime(max_endDate.Year, max_endDate.Month, max_endDate.Day, endDate.Hour, endDate.Minute, endDate.Second);
            }
            
            DateTime stop = endDate;
            //如果单据日期超出一天 时间逻辑需要跳出循环
            if (endDate.Date > startDate.Date)
            {
                // For a multi-day range, stop is the end time of day placed on the first day, so
                // slots never run past one day's window. For example, day 1 10:00 to day 3 14:00
                // gives stop = day 1 14:00. With a 60-minute interval that makes four slots, 10:00
                // to 14:00, and days 2 and 3 are added into those same slots further down.
                stop = startDate.Date;
                stop = stop.AddHours(endDate.Hour);
                stop = stop.AddMinutes(endDate.Minute);
                stop = stop.AddSeconds(endDate.Second);
            }

            // With no rows, no tasks run and an empty table is bulk-inserted, so the report shows
            // no slot rows.
            if (dyObjsource.Count > 0)
            {
                // Every task starts its slots from this same first-day start time.
                var tmpDate_new = startDate;
                //并行
                List<Task> tasks = new List<Task>();
                //并发 
                object monitorObj = new object();

                //对每个门店都进行遍历
                foreach (string orgId in orgIdsList)
                {
                    // Rows for this store are found by comparing each row's F_BHR_OrgId with the
                    // store id as strings.
                    var tmpObj = dyObjsource.Where(o => o.GetDynamicObjectItemValue("F_BHR_OrgId", (string)null) == orgId);
                    //门店查询
                    var orgFist = orgList.First(o => o.GetDynamicObjectItemValue("Id", (string)null) == orgId);
                    var shopNo = orgFist["Number"];
                    var shopName = orgFist["Name"]; ;

                    // One task per store. Its running totals are local, so the cumulative columns
                    // build up in slot order within one store and never mix stores.
                    var task = new Task(() =>
                    {
                        DateTime tmpStartDate = tmpDate_new;
                        //门店总营业额
                        decimal sumAtumover = tmpObj.Sum(item => System.Convert.ToDecimal(item["F_BHR_ATurnover"]));
                        //门店总交易次数
                        decimal sumBillCount = tmpObj.Select(item => item.GetDynamicObjectItemValue("BILLID", (long)0)).Distinct().Count();
                        //累计交易次数
                        decimal sumTradingTime = 0.00M;
                        //累计营业额
                        decimal totalAtumover = 0.00M;
                        //累计就餐人数
                        decimal sumTheNumber = 0.00M;
                        do
                        {
                            //根据参数 分时间段进行统计
                            DateTime tmpEndDate = intervalInMinutes > 0 ? tmpStartDate.AddMinutes(intervalInMinutes) : stop;

                            if (tmpEndDate > stop)
                            {
                                tmpEndDate = stop;
                            }
                            List<DynamicObject> rows = new List<DynamicObject>();
                            // Multi-day case: rows from the first day in [start, end) are
                            // collected, then the same clock window shifted by 1, 2 and more days,
                            // up to the range's day count.
                            if (endDate.Date > tmpStartDate.Date)
                            {
                                List<DynamicObject> currentday_rows = null;
                                // Windows are half-open, so a row stamped exactly at a slot
                                // boundary belongs to the later slot and is never counted twice.
                                currentday_rows = tmpObj.Where(item => System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= tmpStartDate && System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < tmpEndDate).ToList();
                                rows.AddRange(currentday_rows);

                                DateTime start = tmpStartDate;
                                DateTime end = tmpEndDate;
                                // The loop runs once per extra day. For the day 1 to day 3 example
                                // it runs twice, adding the day 2 and day 3 windows.
                                for (var i = 0; i < (endDate.Date - tmpStartDate.Date).Days; i++)
                                {
                                    // Stops adding days once the shifted window would start after
                                    // the overall end timestamp.
                                    if (start.AddDays(1) > endDate)
                                    {
                                        break;
                                    }
                                    //跨天部分天数
                                    var dayobjx = tmpObj.Where(item => System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= start.AddDays(1) && System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < end.AddDays(1)).ToList();
                                    rows.AddRange(dayobjx);
                                    start = start.AddDays(1);
                                    end = end.AddDays(1);

                                }
                                
                            }
                            else
                            {
                                // Single-day case: only rows inside this slot's window on that
                                // day.
                                rows = tmpObj.Where(item => System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) >= tmpStartDate && System.Convert.ToDateTime(item["F_BHR_TimeTnterval"]) < tmpEndDate).ToList();
                            }
                            //营业额
                            var atumover = 0.00M;
                            //交易时间
                            var tradingTime = 0;
                            //交易时间
                            var dineInTradingTime = 0.00M;
                            //就餐人数
                            var theNumber = 0.00M;

                            var pTc = 0.00M;

                            var wmTc = 0.00M;
                            var wmBa = 0.00M;

                            var wdTc = 0.00M;
                            var wdBa = 0.00M;
                            decimal tcnums = sumBillCount;
                            //去重
                            List<Tuple<long, long>> haveAddList = new List<Tuple<long, long>>();
                            List<Tuple<long, long>> haveAddwmList = new List<Tuple<long, long>>();
                            List<Tuple<long, long>> haveAddwdList = new List<Tuple<long, long>>();
                            foreach (var o in rows)
                            {
                                //营业额
                                atumover = atumover + o.GetDynamicObjectItemValue<decimal>("F_BHR_ATurnover", 0.00M);
                                var oBMoumts = o.GetDynamicObjectItemValue("WMAoumut", 0.00M);

                                var oBillId = o.GetDynamicObjectItemValue("BILLID", (long)0);
                                var oShopId = o.GetDynamicObjectItemValue("F_BHR_OrgId", (long)0);
                                //交易时间
                                if (!haveAddList.Any(x => x.Item1 == oShopId && x.Item2 == oBillId))
                                {
                                    haveAddList.Add(new Tuple<long, long>(oShopId, oBillId));
                                    // Guests are taken from the first row seen for each bill, so
                                    // later rows of the same bill do not add to the count.
                                    theNumber = theNumber + Convert.ToInt32(o["F_BHR_TheNumber"]);
                                    tradingTime++;
                                }


                                // A bill counts toward WM only if some row has a positive
                                // WMAoumut. Only the amount on that first positive row is added to
                                // wmBa.
                                if (oBMoumts > 0.00M)
                                {
                                    var o1Bill = haveAddwmList.Any(x => x.Item1 == oShopId && x.Item2 == oBillId);
                                    if (!o1Bill)
                                    {
                                        wmTc++;
                                        wmBa += oBMoumts;
                                        haveAddwmList.Add(new Tuple<long, long>(oShopId, oBillId));
                                    }

                                }
                                oBMoumts = o.GetDynamicObjectItemValue("WDAoumut", 0.00M);
                                // Same rule for WDAoumut, using its own list, so one bill can
                                // count under both WM and WD.
                                if (oBMoumts > 0.00M)
                                {
                                    var o1Bill = haveAddwdList.Any(x => x.Item1 == oShopId && x.Item2 == oBillId);
                                    if (!o1Bill)
                                    {
                                        wdTc++;
                                        wdBa += oBMoumts;
                                        haveAddwdList.Add(new Tuple<long, long>(oShopId, oBillId));

                                    }
                                }

                                // The part of a row's turnover that is neither WD nor WM. When it
                                // is positive it is added to the TS amount.
                                oBMoumts = o.GetDynamicObjectItemValue("F_BHR_ATurnover", 0.00M) - o.GetDynamicObjectItemValue("WDAoumut", 0.00M) - o.GetDynamicObjectItemValue("WMAoumut", 0.00M);
                                if (oBMoumts > 0.00M)
                                {
                                    dineInTradingTime = tradingTime - wmTc - wdTc;
                                    pTc += oBMoumts;
                                }
                            }

                            // Running totals for this store carry over from one slot to the next,
                            // giving the cumulative columns.
                            sumTradingTime += tradingTime;
                            sumTheNumber += theNumber;
                            totalAtumover += atumover;


                            //平均单价  
                            decimal pcAmount = 0.00M;
                            // The average per transaction is slot turnover divided by distinct
                            // bills. For example, 150 over 3 bills gives 50. An empty slot gives 0
                            // instead of dividing by zero.
                            if (tradingTime == 0 || atumover == 0.00M)
                            {
                                pcAmount = 0.00M;
                            }
                            else
                            {
                                pcAmount = atumover / tradingTime;
                            }

                            //存储 防止线程操作脏数据
                            Monitor.Enter(monitorObj);
                            try
                            {

                                var rw = table.NewRow();
                                rw["F_BHR_ORGNO"] = shopNo;
                                rw["F_BHR_ORGNAME"] = shopName;
                                // The slot label is start and end in short-time format, so its
                                // text depends on the current culture.
                                rw["F_BHR_TimeTnterval"] = tmpStartDate.ToShortTimeString().ToString() + "-" + tmpEndDate.ToShortTimeString().ToString();
                                // A fixed HH-mm-ss key for the slot start. SendDataToSysTbl sorts
                                // by it by default, so slots are listed by time of day.
                                rw["F_BHR_Time"] = tmpStartDate.ToString("HH-mm-ss");


                                rw["F_BHR_ATurnover"] = atumover;
                                rw["F_BHR_UnitDecimal"] = 2;
                                rw["F_BHR_TradingTime"] = tradingTime;
                                rw["F_BHR_SUMTradingTime"] = sumTradingTime;
                                rw["F_BHR_AvgATurnover"] = pcAmount;
                                rw["F_BHR_SumATurnover"] = totalAtumover;
                                // Cumulative per-guest amount is the running turnover divided by
                                // running guests, and the next column divides the same turnover by
                                // running bills. Each is 0 when either side of the division is 0.
                                rw["F_BHR_SumPerCapAmount"] = totalAtumover == 0.00M || sumTheNumber == 0.00M ? 0.00M : totalAtumover / sumTheNumber;
                                rw["F_BHR_SumAvgATurnover"] = sumTradingTime == 0.00M || totalAtumover == 0.00M ? 0.00M : totalAtumover / sumTradingTime;
                                if (atumover == 0.00M || sumAtumover == 0.00M)
                                {
                                    rw["F_BHR_AmountPercent"] = "0.00%";
                                }
                                else
                                {
                                    // Share of the store's total turnover. For example, 150 out of
                                    // 600 gives "25.00%".
                                    rw["F_BHR_AmountPercent"] = (atumover / sumAtumover * 100.00M).ToString("0.00") + "%";
                                }

                                if (tradingTime == 0 || tcnums == 0.00M)
                                {
                                    rw["F_BHR_TCAmountPercent"] = "0.00%";
                                }
                                else
                                {
                                    // Share of the store's distinct bills over the whole range,
                                    // formatted the same way as the amount share.
                                    rw["F_BHR_TCAmountPercent"] = ((tradingTime / tcnums) * 100.00M).ToString("0.00") + "%";
                                }

                                rw["F_BHR_TheNumber"] = theNumber;
                                rw["F_BHR_SumTheNumber"] = sumTheNumber;
                                if (atumover == 0.00M || theNumber == 0.00M)
                                {
                                    rw["F_BHR_PerCapAmount"] = 0.00M;
                                }
                                else
                                {
                                    // Per-guest amount for the slot, 0 when there are no guests or
                                    // no turnover.
                                    rw["F_BHR_PerCapAmount"] = System.Convert.ToDecimal(atumover / theNumber);

                                }
                                rw["F_BHR_TSTC"] = dineInTradingTime;
                                rw["F_BHR_TSAmount"] = pTc;
                                rw["F_BHR_WDTC"] = wdTc;
                                rw["F_BHR_WDAmount"] = wdBa;
                                rw["F_BHR_WMTC"] = wmTc;
                                rw["F_BHR_WMAmount"] = wmBa;
                                table.Rows.Add(rw);
                            }
                            catch (Exception ex)
                            {
                                throw;
                            }
                            finally
                            {
                                Monitor.Exit(monitorObj);
                            }
                            // The next slot starts where this one ended. The do-while always emits
                            // at least one slot, even when start is already at or past stop.
                            tmpStartDate = tmpEndDate;
                        } while (tmpStartDate < stop);


                    });
                    tasks.Add(task);
                    task.Start();

                    
                }

                // Blocks until every store's task has finished. A failure inside a task is
                // rethrown here, wrapped in an AggregateException, before any insert happens.
                Task.WaitAll(tasks.ToArray());
            }
            table.EndInit();
            try
            {
                // The DataTable carries the scratch table's name, and that name is the only target
                // information passed to the bulk insert. This is why CreateTmpTbl must run before
                // this method.
                DBUtils.BulkInserts(this.Context, table);
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion


        #endregion


        #region 发送数据到报表临时表
        /// <summary>
        /// Copies the scratch table into the platform's report table with SELECT ... INTO, adding a
        /// sequence column built from KSQL_SEQ. The user's sort string is used when it has text;
        /// otherwise the order is store number then slot time.
        /// </summary>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder strSql = new StringBuilder();
            string seqSql;
            if (!string.IsNullOrWhiteSpace(filter.FilterParameter.SortString))
            {
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                seqSql = string.Format(KSQL_SEQ, "F_BHR_ORGNO,F_BHR_Time ");
            }

            //begin创建临时表           
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(GetRptFieldSql());
            // The target table is created by the INTO clause, so it must not already exist.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));

            if (!String.IsNullOrWhiteSpace(filter.FilterParameter.FilterString))
            {
                // The platform's filter string is appended as-is as the WHERE clause, so it must
                // refer to the scratch table's column names.
                strSql.AppendLine(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 获取报表列的SQL字符串
        /// </summary>
        /// <returns></returns>
        private string GetRptFieldSql()
        {
            // The column list copied into the report table. It must name only columns that
            // CreateTmpTbl creates.
            string rptFieldSql = @"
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
            return rptFieldSql;
        }
        #endregion



        #region 创建临时表格
        /// <summary>
        /// 创建临时表格
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTmpTable()
        {
            // The in-memory table named after the scratch table. Its columns match CreateTmpTbl's,
            // except for FGUID and FORDERBY, which the SQL defaults fill.
            DataTable tmpdb = new DataTable(this.tmpRptTbl);
            DataColumn column;

            column = new DataColumn("F_BHR_TimeTnterval", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_ORGNO", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_ORGNAME", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_Time", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);

            column = new DataColumn("F_BHR_ATurnover", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_TradingTime", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_SUMTradingTime", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_AvgATurnover", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_SumATurnover", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_AmountPercent", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_TCAmountPercent", System.Type.GetType("System.String"));
            tmpdb.Columns.Add(column);

            column = new DataColumn("F_BHR_TheNumber", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_SumTheNumber", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_PerCapAmount", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_SumAvgATurnover", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);

            #region 堂食 外卖 外带
            column = new DataColumn("F_BHR_TSTC", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_TSAmount", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_WMTC", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_WMAmount", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_WDTC", System.Type.GetType("System.Int32"));
            tmpdb.Columns.Add(column);
            column = new DataColumn("F_BHR_WDAmount", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            #endregion
            column = new DataColumn("F_BHR_SumPerCapAmount", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);

            // Defined as Decimal in the DataTable while the SQL column is INT. InsertTmpTbl writes
            // the whole number 2 into it.
            column = new DataColumn("F_BHR_UnitDecimal", System.Type.GetType("System.Decimal"));
            tmpdb.Columns.Add(column);
            return tmpdb;
        }
        #endregion
    }
}
