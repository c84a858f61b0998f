/*
 * Builds a per-bill business detail report for the dining module on top of the BizRpt base class,
 * which calls these overrides to assemble and run its query. QryString lists the selected columns
 * and derived amounts. GetFilterString turns either the filter form or a row drilled from a parent
 * report into a condition, and GetReportHeaders declares the visible columns, whose keys match
 * aliases from the select list. After the base query runs, GetReportData recomputes per-person
 * spend and attendance per row and renumbers the rows, while the summary overrides total the
 * amounts and derive both ratios from those totals. The OptClearReport system option and the
 * base's CrossBlncTypeInfo list both shape the column set, so every place that reads them has to
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Enums;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Enu_SummaryType = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 类名：BizDetailRpt
    /// 描述：营业明细报表服务端插件
    /// </summary>
    [Description("营业明细报表—服务端插件")]
    public class BizDetailRpt : BizRpt
    {
        #region 变量定义

        /// <summary>
        /// 报表标题
        /// </summary>
        protected override string Caption
        {
            get
            {
                // Title text is loaded through the resource manager so it follows the user's
                // language; the Chinese literal is the fallback text for the resource key.
                return ResManager.LoadKDString("营业明细报表", "016032000000622",Kingdee.BOS.Resource.SubSystemType.D);
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                // FBillID is one of the columns selected in QryString, so the bill key column is
                // present in every row the query returns.
                return "FBillID";
            }
        }

        /// <summary>
        /// 查询的字段字符串
        /// </summary>
        protected override string QryString
        {
            get
            {
                // The option is re-read from the database every time this property is evaluated.
                // When it holds 1, two extra columns (discount authoriser name and discount type)
                // join the select list. GetReportHeaders runs the same query to decide whether
                // those two headers exist, so both places must test the same condition.
                int iClearReport = DBUtils.ExecuteScalar<int>(this.Context, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0);
                StringBuilder qrySB = new StringBuilder();
                // The first select item is the literal 0, aliased by the base's FGOrder name, so
                // every row carries a constant zero in that column.
                qrySB.AppendFormat("0 {0}", FGOrder);
                qrySB.Append(",FOrgID");
                qrySB.Append(",FOrgName");
                qrySB.Append(",FShopDay");
                // The weekday name comes from datepart(weekday), whose numbering follows the
                // session's DATEFIRST setting; each number 1 to 7 maps to one day character, with
                // 1 mapped to 日 (Sunday). Sorting on this text column is redirected in
                // BuilderReportSqlAndTempTable.
                qrySB.Append(",case datepart(weekday, FShopDay) when 1 then '日' when 2 then '一' when 3 then '二' when 4 then '三' when 5 then '四' when 6 then '五' when 7 then '六' end FDateName");
                qrySB.Append(",FTimePeriodName");
                qrySB.Append(",FBillID");
                qrySB.Append(",FBillNO");
                qrySB.Append(",FFloorNo");
                qrySB.Append(",FFloorName");
                qrySB.Append(",FRoomNo");
                qrySB.Append(",FRoomName");
                qrySB.Append(",FRoomTypeNo");
                qrySB.Append(",FRoomTypeName");
                qrySB.Append(",FCookerName");
                qrySB.Append(",FPersonNum");
                // FActionTime is selected twice, once under its own name and again as FStartDate,
                // which is the key the headers show as the opening date.
                qrySB.Append(",FActionTime,FDoneTime");
                qrySB.Append(",FActionTime FStartDate");
                // left(...,8) keeps the first eight characters of the time text, so 12:34:56.789
                // becomes 12:34:56.
                qrySB.Append(",left(FActionTimeTime,8) FActionTimeTime");
                qrySB.Append(",left(FDoneTimeTime,8) FDoneTimeTime");
                qrySB.Append(",FUSERID");
                qrySB.Append(",FUSERNO");
                qrySB.Append(",FUserName");
                if (iClearReport == 1)
                {
                    qrySB.Append(",FDISCUserName");
                }
                // FTotal is exposed both under its own name and as FTotalAmt; the header shows
                // FTotalAmt, while the summary and decimal lists handle the two names separately.
                qrySB.Append(",FTotal FTotalAmt");
                qrySB.Append(",FTotal");
                qrySB.Append(",FFoodDiscAmt");
                qrySB.Append(",FSchemeDeductedAmt");
                // This is the food rounding difference: order amount minus net food total, e.g.
                // 100.50 - 100.00 gives 0.50.
                qrySB.Append(",FOrderAmt-FTotal FOrderMTotal");
                qrySB.Append(",FOrderAmt");
                qrySB.Append(",FServAmt");
                qrySB.Append(",FRoomAmt");
                qrySB.Append(",FDiscAmt");
                qrySB.Append(",FDiscPerAmt");
                qrySB.Append(",FDiscPercent");
                qrySB.Append(",FDiscCouponAmt");
                qrySB.Append(",FDiscCouponAmtDisplay");
                // This is the bill rounding difference: the bill amount minus what its parts add
                // up to. With order 100, service 10, room 0, FDiscAmt 5, FDiscPerAmt 0 and coupon
                // 0, the parts give 105, so a bill of 105.50 yields 0.50.
                qrySB.Append(",(FBillAmt-(FOrderAmt+FServAmt+FRoomAmt-FDiscAmt-FDiscPerAmt-FDiscCouponAmt)) FBillMTotal");
                qrySB.Append(",FBillAmt");
                qrySB.Append(",FDebit");
                qrySB.Append(",FCredit");
                qrySB.Append(",FRealAmt");
                qrySB.Append(",FCashAmt");
                // One column is added per cross settlement type, with Item2 as the column name.
                // The same list later drives headers, decimal control and summaries, and these
                // columns sit between FCashAmt and FblncTotalAmt in the select list.
                foreach (Tuple<string, string> tmpField in CrossBlncTypeInfo.Item1)
                {
                    qrySB.AppendFormat(",{0}", tmpField.Item2);
                }
                // The settlement total reuses FRealAmt under another alias rather than adding up
                // the settlement-type columns selected above.
                qrySB.Append(",FRealAmt FblncTotalAmt");
                qrySB.Append(",FInvAmt");
                qrySB.Append(",FTakingAmt");
                qrySB.Append(",FNotTakingAmt");
                // Per-person spend is computed in SQL with a guard, so zero guests yields 0
                // instead of a divide-by-zero error; for example, a bill of 300 for 4 guests gives
                // 75. GetReportData recomputes this value after the query.
                qrySB.Append(",Case FPersonNum when 0 then 0 else FBillAmt/FPersonNum end FAvgAmt");
                // Attendance is guests divided by table seats, with null or zero seats giving 0.
                // Converting FPersonNum to DECIMAL(10) makes the division decimal, so 6 guests at
                // 8 seats gives 0.75 rather than the 0 an integer-by-integer division would give.
                qrySB.Append(",Case isnull(FTableSeatNum,0) when 0 then 0 else CONVERT(DECIMAL(10),FPersonNum)/FTableSeatNum end FAttendance");
                // FDecimal carries the number of decimal places that DecimalControlList assigns to
                // every amount column.
                qrySB.Append(",FDecimal");
                // The seat count is selected with null turned into 0, so GetReportData and the
                // summary SQL always see a number to test before dividing.
                qrySB.Append(",isnull( FTableSeatNum,0) FTableSeatNum ");
                qrySB.Append(",FTAXAMOUNT");
                qrySB.Append(",TaxNotBillAmt AS FTaxNotBillAmt");
                qrySB.Append(",TaxNotOrderAmt AS FTaxNotOrderAmt");
                qrySB.Append(",TaxNotServAmt AS FTaxNotServAmt");
                if (iClearReport == 1)
                {
                    qrySB.Append(",FDISCTYPE");
                }
                qrySB.Append(",FObjNote");

                return qrySB.ToString();
            }
        }
        #endregion

        #region 过滤条件

       
        /// <summary>
        /// 组织过滤器字符串
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // A single space is what comes back when there is no parent report and FRadioGroup is
            // neither "0" nor "1".
            string strFilter = " ";
            // When a parent report filter exists, the form's own fields are ignored, and only the
            // parent's current row (organisation and shop day) plus any quick filter restrict the
            // data.
            FilterParameter reportFilter = filter.GetParentReportFilter();
            if (reportFilter != null)
            {
                Dictionary<string, object> CurrentRow = filter.GetParentReportCurrentRow();
                // GetSingleByKey gives a fragment for each key of the parent row, and the two are
                // joined with and; a non-empty quick filter is appended after another and.
                strFilter = String.Format("{0}  and {1} {2}", 
                    this.GetSingleByKey(CurrentRow, "FOrgID"),
                    this.GetSingleByKey(CurrentRow, "FShopDay"),
                    string.IsNullOrEmpty(filter.FilterParameter.QuickFilterString) ? "" : string.Format(" and {0}", filter.FilterParameter.QuickFilterString)
                    );
                //清空重新赋值
                filter.CustomParams.Clear();
                // After CustomParams is emptied, CustomFilter is overwritten with the row's
                // organisation and with its shop day as both begin and end date, so later reads of
                // the filter, such as GetReportTitles, see that single day.
                filter.FilterParameter.CustomFilter["FOrgId"] = CurrentRow["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = CurrentRow["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = CurrentRow["FShopDay"];
                return strFilter;
            }

            DynamicObject dynObj = filter.FilterParameter.CustomFilter;
            // FRadioGroup picks the date mode: "0" filters on business day (FShopDay), "1" on the
            // exact opening datetime (FActionTime); any other value leaves the filter as a single
            // space.
            if (dynObj["FRadioGroup"].ToString() == "0")
            {
                #region 营业日期

                // The three lists are parallel and must keep the same length and order: entry i
                // pairs a filter-form key with the data column it restricts and with how it is
                // compared. Keys with a comma, such as FBeginPeriodId,Number, carry a second part
                // that the base overload receives as is. Begin/End pairs point at the same column
                // to form a range, e.g. FBeginFloorId and FEndFloorId both restrict FFloorNO.
                List<string> paraName = new List<string> { "FOrgId", "FBeginDate", "FEndDate", "FActionTimeTimeFrom", "FActionTimeTimeTo", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FBeginUserId,FNumber", "FEndUserId,FNumber", "FBeginCookerId,FStaffNumber", "FEndCookerId,FStaffNumber", "FBeginBillId", "FEndBillId", "FInvState" };
                List<string> paraValue = new List<string> { "FOrgId", "FShopDay", "FShopDay", "FActionTimeTime", "FActionTimeTime", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FUSERNO", "FUSERNO", "FCookerNo", "FCookerNo", "FBillNO", "FBillNO", "FInvState" };
                // FieldType tells the base overload whether each value is a long, a begin or end
                // date, a begin or end time, or the lower or upper end of a range.
                List<FieldType> paraType = new List<FieldType> { FieldType.Long, FieldType.BeginDate, FieldType.EndDate, FieldType.BeginTime, FieldType.EndTime, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Long };
                strFilter = this.GetFilterString(filter, paraName, paraValue, paraType, true);
                #endregion
            }
            else if (dynObj["FRadioGroup"].ToString() == "1")
            {
                #region 具体时间

                // These are the same 18 entries as the business-day mode except the second and
                // third, which read the start and end datetime fields and compare them with
                // FActionTime instead of FShopDay.
                List<string> paraName = new List<string> { "FOrgId", "FActionStartDatetime", "FActionEndDatetime", "FActionTimeTimeFrom", "FActionTimeTimeTo", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FBeginUserId,FNumber", "FEndUserId,FNumber", "FBeginCookerId,FStaffNumber", "FEndCookerId,FStaffNumber", "FBeginBillId", "FEndBillId", "FInvState" }; //字段标识
                List<string> paraValue = new List<string> { "FOrgId", "FActionTime", "FActionTime", "FActionTimeTime", "FActionTimeTime", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FUSERNO", "FUSERNO", "FCookerNo", "FCookerNo", "FBillNO", "FBillNO", "FInvState" };  //字段名
                List<FieldType> paraType = new List<FieldType> { FieldType.Long, FieldType.BeginDate, FieldType.EndDate, FieldType.BeginTime, FieldType.EndTime, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Begin, FieldType.End, FieldType.Long };
                strFilter = this.GetFilterString(filter, paraName, paraValue, paraType, true);
                #endregion
            }
            return strFilter;
        }
        #endregion


        #region 精度控制字段列表,重写此方法，改变小数位数来源字段
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Starts from the base's list and appends one entry per fixed amount column, each
                // naming FDecimal as the row column that supplies its decimal places.
                List<DecimalControlField> decimalNumberControlFieldNames = base.DecimalControlList;
                DecimalControlField decimalControlField = null;
                List<string> list = new List<string>
                {
                    "FTotal",
                    "FSchemeDeductedAmt",
                    "FTotalAmt",        
                    "FOrderMTotal",     
                    "FOrderAmt",        
                    "FServAmt",         
                    "FRoomAmt",         
                    "FDiscAmt",         
                    "FDiscPerAmt",      
                    "FDiscCouponAmt",   
                    "FDiscCouponAmtDisplay", 
                    "FBillMTotal",      
                    "FBillAmt",         
                    "FDebit",           
                    "FCredit",          
                    "FRealAmt",         
                    "FCashAmt",         
                    "FInvAmt",          
                    "FTakingAmt",       
                    "FNotTakingAmt",    
                    "FblncTotalAmt",    
                    "FAvgAmt",          
                    "FAttendance",
                    "FFoodDiscAmt",
                    "FTAXAMOUNT",
                    "FTaxNotBillAmt",
                    "FTaxNotOrderAmt",
                    "FTaxNotServAmt"   
                };
                foreach (string key in list)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = key;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalNumberControlFieldNames.Add(decimalControlField);
                }
                // Cross settlement columns come from the same list QryString used, so they take
                // their decimal places from FDecimal exactly like the fixed amounts.
                foreach (Tuple<string, string> tmpField in CrossBlncTypeInfo.Item1)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = tmpField.Item2;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalNumberControlFieldNames.Add(decimalControlField);
                }
                return decimalNumberControlFieldNames;
            }
        }
        #endregion


        #region 获得报表标头

        /// <summary>
        /// 获取报表标头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dynObj = filter.FilterParameter.CustomFilter; ;
            // With no organisation chosen, the base titles are returned and none of the titles
            // below are built.
            if (dynObj["FOrgId"] == null || string.IsNullOrWhiteSpace(dynObj["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles reportTitles = new ReportTitles();
            // Titles are only filled when the organisation value is non-empty; otherwise an empty
            // title set is returned.
            if (this.GetDataByKey(dynObj, "FOrgId").Length > 0)
            {

                // Filter forms without an FRadioGroup field take the else branch and are titled by
                // business dates only.
                if (dynObj.DynamicObjectType.Properties.ContainsKey("FRadioGroup"))
                {
                    if (dynObj["FRadioGroup"].ToString() == "0")
                    {
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FBeginDate")))
                        {
                            // Business-day mode shows dates only (ToShortDateString), while mode
                            // "1" below shows full date and time, matching its filter on exact
                            // datetimes.
                            reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FBeginDate")).ToShortDateString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FEndDate")))
                        {
                            reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FEndDate")).ToShortDateString());
                        }
                    }
                    else if (dynObj["FRadioGroup"].ToString() == "1")
                    {
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FActionStartDatetime")))
                        {
                            reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FActionStartDatetime")).ToString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FActionEndDatetime")))
                        {
                            reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FActionEndDatetime")).ToString());
                        }
                    }
                    // The time-of-day range title is added in both modes, since both filter on
                    // FActionTimeTime.
                    reportTitles.AddTitle("FActionTimeRange", this.GetTimeRange(dynObj, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FBeginDate")))
                    {
                        reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FBeginDate")).ToShortDateString());
                    }
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dynObj, "FEndDate")))
                    {
                        reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dynObj, "FEndDate")).ToShortDateString());
                    }
                }
                // Range titles read the begin and end base-data objects by the given number and
                // name properties. The user range uses FNumber and the cooker range FStaffNumber,
                // the same properties GetFilterString uses for those keys.
                reportTitles.AddTitle("FFloorRange", this.GetObjRange(dynObj, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                reportTitles.AddTitle("FRoomRange", this.GetObjRange(dynObj, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                reportTitles.AddTitle("FPeriodRange", this.GetObjRange(dynObj, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
                reportTitles.AddTitle("FBillRange", this.GetRange(dynObj, "FBeginBillId", "FEndBillId"));
                reportTitles.AddTitle("FUserRange", this.GetObjRange(dynObj, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
                reportTitles.AddTitle("FCookerRange", this.GetObjRange(dynObj, "FBeginCookerId", "FEndCookerId", "FStaffNumber", "Name"));
                // The invoice state title is built from the filter's FInvState value through the
                // base helper.
                reportTitles.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
            }
            return reportTitles;
        }
        #endregion


        #region 外部调用报表
        /// <summary>
        /// 生成报表源SQL语句及临时表
        /// </summary>
        /// <param name="filter">报表过滤参数</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //在Net7上预测式排序会使硬性排序语句错乱，当语句星期排序时替换，如果不对语句顺序排序时也能正常进行排序
            filter.FilterParameter.SortString = filter.FilterParameter.SortString.Replace("FDateName ", "Datepart(DW, FShopDay) ");
            // The replacement only matches FDateName followed by a space, as in FDateName ASC or
            // DESC, and turns it into the weekday number of FShopDay, so rows sort by weekday
            // number instead of by the text of the day characters. It must run before the base
            // call, which builds the SQL from SortString.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        #endregion

        #region 获取报表列
        /// <summary>
        /// 获取表头属性
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // This is the same option read as in QryString; both must agree on whether the two
            // discount columns exist.
            int iClearReport = DBUtils.ExecuteScalar<int>(this.Context, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0);

            // Each key added here matches an alias selected in QryString, e.g. FStartDate is the
            // alias of FActionTime and FTotalAmt the alias of FTotal.
            ReportHeader header = new ReportHeader();
            var listcolumns = filter.FilterParameter.ColumnInfo;
            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldatetime, true);
            header.AddChild("FDateName", new LocaleValue(ResManager.LoadKDString("星期", "016032000000625", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FTimePeriodName", new LocaleValue(ResManager.LoadKDString("时段", "016032000000626", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBillNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorNo", new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomNo", new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomTypeName", new LocaleValue(ResManager.LoadKDString("房台类型", "016032000000731", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCookerName", new LocaleValue(ResManager.LoadKDString("厨师", "016032000000632", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            // FPersonNum is declared with integer storage, while the amount columns use decimal
            // storage.
            header.AddChild("FPersonNum", new LocaleValue(ResManager.LoadKDString("人数", "016032000000633", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlint, true);
            header.AddChild("FStartDate", new LocaleValue(ResManager.LoadKDString("开台日期", "016032000000634", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldatetime, true);
            header.AddChild("FActionTimeTime", new LocaleValue(ResManager.LoadKDString("开台时间", "016032000000635", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDoneTimeTime", new LocaleValue(ResManager.LoadKDString("结帐时间", "016032000000636", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserNO", new LocaleValue(ResManager.LoadKDString("收银员编号", "016032000000637", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016032000000638", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            // FTotalAmt, not FTotal, is the column headed as net food sales. FTotal, FFoodDiscAmt,
            // FDiscCouponAmt and FDiscCouponAmtDisplay are selected and summed but get no header
            // here.
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("食品净售金额", "016032000000639", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FOrderMTotal", new LocaleValue(ResManager.LoadKDString("食品费进位差", "016032000000640", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FOrderAmt", new LocaleValue(ResManager.LoadKDString("食品费", "016032000000641", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FServAmt", new LocaleValue(ResManager.LoadKDString("服务费", "016032000000642", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FRoomAmt", new LocaleValue(ResManager.LoadKDString("房费", "016032000000643", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("折扣价", "016032000000644", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDiscPerAmt", new LocaleValue(ResManager.LoadKDString("单折扣", "016032000000645", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDiscPercent", new LocaleValue(ResManager.LoadKDString("折扣率（%）", "016032000000646", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FBillMTotal", new LocaleValue(ResManager.LoadKDString("账单进位差", "016032000000647", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016032000000648", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FDebit", new LocaleValue(ResManager.LoadKDString("实收金额", "016032000000649", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016032000000650", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FRealAmt", new LocaleValue(ResManager.LoadKDString("收入净额", "016032000000651", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016032000000652", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016032000000653", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTakingAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016032000000654", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FNotTakingAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016032000000655", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAvgAmt", new LocaleValue(ResManager.LoadKDString("人均消费", "016032000000663", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAttendance", new LocaleValue(ResManager.LoadKDString("上座率", "016032000000671", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTAXAMOUNT", new LocaleValue(ResManager.LoadKDString("税额", "016032000000675", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTaxNotBillAmt", new LocaleValue(ResManager.LoadKDString("不含税账单金额", "016032000000679", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTaxNotOrderAmt", new LocaleValue(ResManager.LoadKDString("不含税收入净额", "016032000000680", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FTaxNotServAmt", new LocaleValue(ResManager.LoadKDString("不含税服务费", "016032000000682", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("方案优惠金额", "016032000000657", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            // This uses the same condition as QryString, so the discount authoriser and discount
            // type headers are added exactly when those columns are selected.
            if (iClearReport == 1)
            {
                header.AddChild("FDISCUserName", new LocaleValue(ResManager.LoadKDString("折扣授权人", "016032000000658", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
                header.AddChild("FDISCTYPE", new LocaleValue(ResManager.LoadKDString("折扣类型", "016032000000659", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            }
            header.AddChild("FObjNote", new LocaleValue(ResManager.LoadKDString("转台日志", "016032000000660", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            //交叉结算方式
            foreach (Tuple<string, string> tmpField in CrossBlncTypeInfo.Item1)
            {
                // Cross settlement headers use Item1 as the caption and Item2 as the column key,
                // in the same order as the select list, and come just before the settlement total
                // header.
                header.AddChild(tmpField.Item2, new LocaleValue(tmpField.Item1, this.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            }
            header.AddChild("FblncTotalAmt", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016032000000658", Kingdee.BOS.Resource.SubSystemType.D), Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            return header;
        }
        #endregion

        #region InheritMethod
        /// <summary>
        /// 构造函数
        /// </summary>
        public BizDetailRpt()
            : base()
        {
            // 默认排序字段
            this.DefaultOrder = "FOrgID,FShopDay,FBillID";
        }

        /// <summary>
        /// 重载方法，请入口参数必须加
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        protected override DataTable GetReportData( string tablename,IRptParams filter )
        {
            // The group level and grouping names come from the report's group summary settings;
            // only the level name is checked against the data's columns below.
            string grouplevelFieldName = ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string groupingFieldName = ReportProperty.GroupSummaryInfoData.GroupingFieldName;

            #region 源数据
            // The base runs the query against the temp table; its rows are post-processed and
            // copied into a fresh table cloned from the same schema.
            DataTable dt = base.GetReportData(tablename,filter);

            DataTable resultTable = dt.Clone();
            // Null or empty data is returned unchanged, skipping recalculation and renumbering.
            if (dt == null || dt.Rows.Count == 0)
                return dt;

            // Rows are taken in identity-field order, so the renumbering below keeps that order.
            DataRow[] drs = dt.Select("", ReportProperty.IdentityFieldName);

            if (!dt.Columns.Contains(grouplevelFieldName))
            {
                grouplevelFieldName = "";
            }

            for (int i = 0; i < drs.Length; i++)
            {
                // Only rows with an identity of 1 or more are recalculated. Per-person spend and
                // attendance are recomputed in C# decimal arithmetic with the same zero guards as
                // the SQL, e.g. bill 300 with 4 guests gives 75, and 6 guests at 8 seats gives
                // 0.75. Convert.ToDecimal throws on DBNull, so these columns are expected to hold
                // values.
                if (Convert.ToInt32(drs[i][ReportProperty.IdentityFieldName]) >= 1)
                {
                    drs[i]["FAvgAmt"] = Convert.ToDecimal(drs[i]["FPersonNum"]) == 0 ? 0 : Convert.ToDecimal(drs[i]["FBillAmt"]) / Convert.ToDecimal(drs[i]["FPersonNum"]);
                    drs[i]["FAttendance"] = Convert.ToDecimal(drs[i]["FTableSeatNum"]) == 0 ? 0 : Convert.ToDecimal(drs[i]["FPersonNum"]) / Convert.ToDecimal(drs[i]["FTableSeatNum"]);
                }
            }

            // 更新行号
            long idx = 1;
            // Identity values are rewritten as 1, 2, 3 and so on in the sorted order, so
            // identities 5, 9 and 12 become 1, 2 and 3; ImportRow then copies each updated row
            // into resultTable.
            foreach (DataRow row in drs)
            {
                row[ReportProperty.IdentityFieldName] = idx;
                resultTable.ImportRow(row);
                idx++;
            }

            #endregion
            return resultTable;
        }

        #endregion //InheritMethod


        #region SQL计算及汇总信息
        /// <summary>
        /// 重写获取列SQL，增加人均消费及上座率的计算格式
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds the aggregate select list with one comma-terminated expression per summary
            // field. Fields of type NONE, and SUMNOLINK fields other than the two ratios, add
            // nothing.
            StringBuilder sqlBuilder = new StringBuilder();
            foreach (SummaryField field in summaryFields)
            {
                switch (field.SummaryType)
                {
                    case Enu_SummaryType.SUMNOLINK:
                        // Per-person spend in a total row is summed bill amount divided by summed
                        // guests, not an average of row values: bills of 300 for 4 and 100 for 1
                        // give 400/5 = 80, whereas averaging 75 and 100 would give 87.5.
                        if (field.Key == "FAvgAmt")
                        {
                            sqlBuilder.AppendFormat("case when isnull(sum(FPersonNum),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FPersonNum),0) end AS {0}", field.Key);
                            sqlBuilder.Append(",");
                        }
                        else if (field.Key == "FAttendance")
                        {
                            // Attendance totals divide summed guests by summed seats after
                            // converting both to DECIMAL(8,2); for example, 6 + 4 guests at 8 + 4
                            // seats gives 10/12, about 0.83, and zero total seats gives 0.
                            sqlBuilder.AppendFormat("case when isnull(sum(FTableSeatNum),0) = 0 then 0 else isnull(CONVERT(DECIMAL(8,2),sum(FPersonNum)),0)/ isnull(CONVERT(DECIMAL(8,2),sum(FTableSeatNum)),0) end AS {0}", field.Key);
                            sqlBuilder.Append(",");
                        }
                        break;
                    case Enu_SummaryType.NONE:
                        break;
                    case Enu_SummaryType.SUM:
                        sqlBuilder.AppendFormat("SUM({0}) AS {0}", field.Key);
                        sqlBuilder.Append(",");
                        break;
                    case Enu_SummaryType.COUNT:
                        // COUNT ignores the field itself and counts rows.
                        sqlBuilder.AppendFormat("Count(*) AS {0}", field.Key);
                        sqlBuilder.Append(",");
                        break;
                    case Enu_SummaryType.MAX:
                        sqlBuilder.AppendFormat("MAX({0}) AS {0}", field.Key);
                        sqlBuilder.Append(",");
                        break;
                    case Enu_SummaryType.MIN:
                        sqlBuilder.AppendFormat("MIN({0}) AS {0}", field.Key);
                        sqlBuilder.Append(",");
                        break;
                    case Enu_SummaryType.AVG:
                        // Averages are rounded to 10 decimal places.
                        sqlBuilder.AppendFormat("ROUND(AVG({0}),10) AS {0}", field.Key);
                        sqlBuilder.Append(",");
                        break;
                }
            }
            // Drops the trailing comma. At least one expression must have been written: on an
            // empty builder, Length - 1 is -1 and Remove throws ArgumentOutOfRangeException.
            sqlBuilder.Remove(sqlBuilder.Length - 1, 1);
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// 重写获取列，添加人均消费及上座率
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The amount columns, including FPersonNum, FTableSeatNum and FBillAmt, are all
            // summed. The ratio expressions in GetSummaryColumsSQL read those same columns through
            // sum() to derive FAvgAmt and FAttendance.
            List<SummaryField> summaryFields = new List<SummaryField>();
            string[] summaryAmtColumns = {
                "FPersonNum","FTotal","FFoodDiscAmt","FSchemeDeductedAmt","FTotalAmt",        
                "FOrderMTotal","FOrderAmt","FServAmt","FRoomAmt","FDiscAmt","FDiscPerAmt",      
                "FDiscCouponAmt", "FDiscCouponAmtDisplay","FBillMTotal","FBillAmt","FDebit",           
                "FCredit","FRealAmt","FCashAmt","FInvAmt","FTakingAmt","FNotTakingAmt","FblncTotalAmt","FTableSeatNum",
                "FTAXAMOUNT","FTaxNotBillAmt","FTaxNotOrderAmt","FTaxNotServAmt"
            };
            string[] summaryAvgColumns =
            {
                "FAvgAmt","FAttendance"
            };

            SummaryField summaryField = null;

            foreach (string item in summaryAmtColumns)
            {
                summaryField = new SummaryField(item, Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }
            // Each cross settlement column is summed as well, in the same order it was selected.
            foreach (Tuple<string, string> tmpField in CrossBlncTypeInfo.Item1)
            {
                summaryField = new SummaryField(tmpField.Item2, Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }
            // FAvgAmt and FAttendance are added last as SUMNOLINK, the type that
            // GetSummaryColumsSQL turns into ratio-of-sums expressions instead of summing the row
            // ratios.
            foreach (string item in summaryAvgColumns)
            {
                summaryField = new SummaryField(item, Enu_SummaryType.SUMNOLINK);
                summaryFields.Add(summaryField);
            }
            return summaryFields;
        }
        #endregion
    }
}
