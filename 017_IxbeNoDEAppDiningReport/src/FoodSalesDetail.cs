/*
 * Produces a per-line food sales detail report on top of SalesRpt by overriding the hooks the base
 * calls: selected columns, bill key, decimal precision, summed columns, the WHERE condition, title
 * lines and column headers. GetFilterString builds the condition in one of two ways. When the
 * report is opened by drilling down from a parent report, it rebuilds the condition from the
 * parent's filter and current row and renames the parent's column aliases to this report's
 * columns. Otherwise it passes the user's own filter ranges through the base GetFilterString
 * helper. GetReportTitles reads the same custom filter, so values written into it during
 * drill-down appear in the titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using System.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Workflow;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Report.PlugIn;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App;
using Kingdee.BOS.Resource;
namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 食品销售明细报表
    /// </summary>
    [System.ComponentModel.Description("食品销售明细报表—服务端插件")]
    public class FoodSalesDetail : SalesRpt
    {
        /// <summary>
        /// Subsystem value passed to every ResManager.LoadKDString call in this class, so that each
        /// caption and header text is looked up under the same subsystem.
        /// </summary>
        private const SubSystemType DiningSubSystem = (SubSystemType)13;

        /// <summary>
        /// Report caption, localized through the resource key. The Chinese text is the default when
        /// the key has no translation.
        /// </summary>
        protected override string Caption
        {
            get
            {
                return ResManager.LoadKDString("食品销售明细报表", "016032000000697", DiningSubSystem, new object[0]);
            }
        }

        /// <summary>
        /// Names the column that identifies a bill row for the base report. FBillID is also
        /// selected in QryString, so the column exists in the result set.
        /// </summary>
        protected override string BillKeyFieldName
        {
            get { return "FBillID"; }
        }

        /// <summary>
        /// Takes the base class's precision list and appends one entry for each of the 14 quantity,
        /// price and amount columns below. Each entry makes the FDecimal value of the same row
        /// control how many decimals the column shows. FDecimal is selected in QryString, so the
        /// controlling column is always present.
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // The base list is extended in place rather than replaced, so any precision rules
                // that SalesRpt defines still apply.
                List<DecimalControlField> decimalControlFieldList = base.DecimalControlList;
                DecimalControlField tempDecimalControlObj = null;
                // To give a new numeric column per-row precision, add its key here. It must also
                // appear in QryString.
                List<string> decimalFields = new List<string>() { "FPrice", "FQty", "FTotalAmt", "FCancelQty", "FCancelAmt", "FSaleQty", "FSaleAmt", "FFreeQty", "FFreeAmt", "FAbsQty", "FAbsAmt", "FSchemeDeductedAmt", "FDiscedAmt", "FDiscAmt" };
                foreach (var fName in decimalFields)
                {
                    tempDecimalControlObj = new DecimalControlField();
                    tempDecimalControlObj.ByDecimalControlFieldName = fName;
                    tempDecimalControlObj.DecimalControlFieldName = "FDecimal";
                    decimalControlFieldList.Add(tempDecimalControlObj);
                }
                return decimalControlFieldList;
            }
        }

        /// <summary>
        /// Comma-separated select list for the report query. It starts with the base FGOrder text,
        /// and each later entry adds its own leading comma. Some columns are selected without a
        /// header: IDs such as FOrgID, FoodID, FBillID and FUserID, the main order id and FDecimal.
        /// GetFilterString and the drill-down branches filter on these, and DecimalControlList
        /// needs FDecimal.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(FGOrder);
                sb.Append(",FOrgID");
                sb.Append(",FOrgName"); //  1、组织
                sb.Append(",Fmainorderid");
                sb.Append(",FoodID");
                sb.Append(",FoodNO"); //  2、食品编码
                sb.Append(",FoodName"); //  3、食品名称
                sb.Append(",FUnit"); //  4、食品单位
                sb.Append(",FOODUNITNAME"); //  5、食品单位(多)
                sb.Append(",FKindDeptName"); //  6、食品部门
                sb.Append(",FFoodKindName"); //  7、食品大类
                sb.Append(",FFoodSubKindName"); //  8、食品小类
                sb.Append(",FFoodType"); //  9、食品类型
                sb.Append(",FShopDay"); //  10、营业日期
                sb.Append(",FBillID");
                sb.Append(",FBillNO"); //  11、账单编号
                sb.Append(",FTimePeriodName"); //  12、时段
                sb.Append(",FFloorNo"); //  13、楼层编码
                sb.Append(",FFloorName"); //  14、楼层名称
                sb.Append(",FRoomNo"); //  15、房台编码
                sb.Append(",FRoomName"); //  16、房台名称
                sb.Append(",FUserID");
                sb.Append(",FUserNo"); //  17、下单员工编码
                sb.Append(",FUserName"); //  18、下单员工名称
                // Two columns are appended in one call. The hour column gets its own integer
                // header in GetReportHeaders.
                sb.Append(",FSendToKitTime,FSendToKitHour"); //  18、下单时间,下单钟点
                sb.Append(",FPrice"); //  8、食品销售均价
                sb.Append(",FQty"); //  7、下单数量
                sb.Append(",FTotalAmt"); //  10、下单金额
                sb.Append(",FCancelQty"); //  11、取消数量
                sb.Append(",FCancelAmt"); //  11、取消金额
                sb.Append(",FSaleQty"); //  12、销售数量
                sb.Append(",FSaleAmt"); //  13、销售金额
                sb.Append(",FFreeQty"); //  16、赠送数量
                sb.Append(",FFreeAmt"); //  17、赠送金额
                sb.Append(",FSchemeEntryName"); //  12、优惠名称
                sb.Append(",FSchemeDeductedAmt"); //  13、优惠金额
                sb.Append(",FAbsQty"); //  14、净售数量
                sb.Append(",FAbsAmt"); //  15、净售金额
                sb.Append(",FDiscedAmt"); //  14、折扣金额
                sb.Append(",FDiscAmt"); //  15、折后金额
                // Per-row precision source that DecimalControlList refers to. Removing it breaks
                // the precision mapping for all 14 numeric columns.
                sb.Append(",FDecimal"); //  精度
                sb.Append(",FCancelName"); //  15、取消理由    
                sb.Append(",FFreeName"); //  15、赠送理由    
                return sb.ToString();
            }
        }
        /// <summary>
        /// 重写过滤条件
        /// </summary>
        /// <param name="filter">动态对象</param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // Set before any branch, so it holds on every return path, including the early
            // drill-down returns.
            this.IsPostBack = true;
            // The flag starts false and is never changed. As a result, the block below runs
            // whenever a parent report filter exists.
            bool isParentContext = false;
            // A non-null parent filter means the report was opened by drilling down from another
            // report. Only in that case are the parent's scheme FormID and current row read.
            FilterParameter parentFilterParm = filter.GetParentReportFilter();
            if (parentFilterParm != null)
            {
                if (!isParentContext)
                {
                    string reportFormID = parentFilterParm.SchemeEntity.FormID;
                    var parentCurrRow = filter.GetParentReportCurrentRow();
                    string filterString = "";
                    // 20160517 兼容组合套餐
                    if (reportFormID == "DE_TALNOVEL_SetMealSaleDetail")
                    {
                        // The parent's custom parameters are cleared before returning, and the
                        // whole condition then comes from the set-meal lookup.
                        filter.CustomParams.Clear();
                        return this.GetSetMealFilterString(parentFilterParm, parentCurrRow);
                    }
                    else if (reportFormID == "BHR_DE_TALNOVEL_FoodSalesSummary")
                    {
                        // The condition is built from the summary report's own custom filter. Its
                        // FOrgId property must be a non-null collection, because Select over a
                        // null collection throws. Example: orgs 100001 and 100002 with a date
                        // range give "FOrgID IN(100001,100002) And FSHOPDAY >= 'begin' and
                        // FSHOPDAY <= 'end'", followed by the food-number condition built from the
                        // parent row.
                        DynamicObject customFilter = parentFilterParm.CustomFilter;
                        var orgIds = customFilter["FOrgId"] as DynamicObjectCollection;
                        filterString = string.Format("1 = 1 AND FOrgID IN({0}) And FSHOPDAY >= '{1}' and FSHOPDAY <= '{2}' AND {3}",
                            string.Join(",", orgIds.Select(p => Convert.ToInt64(p["FOrgId_Id"]).ToString())),
                            this.ToSqlText(customFilter["FBeginDate"]), 
                            this.ToSqlText(customFilter["FEndDate"]), this.GetSingleByKey(parentCurrRow, "FFoodNumber"));
                        // The food-number condition built from the parent row uses the parent's
                        // column name. This renames it to this report's FoodNo column.
                        filterString = filterString.Replace("FFoodNumber", "FoodNo");
                    }
                    else if (!parentCurrRow.ContainsKey("FMoreCont"))
                    {
                        // The parent's QuickFilterString is copied verbatim, so it still carries
                        // the parent's table aliases at this point. The Replace calls that follow
                        // translate them.
                        filterString = string.Format("1 = 1 {0} And {1} and {2}", parentFilterParm.QuickFilterString, this.GetSingleByKey(parentCurrRow, "FOrgID"), this.GetSingleByKey(parentCurrRow, "FFoodNumber"));
                        filter.CustomParams.Clear();
                        // Each Replace maps one parent alias to the matching column in this
                        // report's query. For example, "b.SHOPDAY >= '...'" becomes "FSHOPDAY >=
                        // '...'". String.Replace is ordinal and case-sensitive, so an alias
                        // written in a different case is left unchanged. A parent alias that is
                        // not listed here reaches the query as written.
                        filterString = filterString.Replace("b.FShopID", "FOrgID");
                        filterString = filterString.Replace("b.SHOPDAY", "FSHOPDAY");
                        filterString = filterString.Replace("T.FNUMBER", "FTimePeriodNO");
                        filterString = filterString.Replace("b.FFloorNUMBER", "FFloorNO");
                        filterString = filterString.Replace("b.RoomNo", "FRoomNO");
                        filterString = filterString.Replace("bf.FFoodDeptNumber", "FKindDeptNO");
                        filterString = filterString.Replace("bf.KINDNO", "FFoodKindNO");
                        filterString = filterString.Replace("bf.FFoodGroupNumber", "FGrpNO");
                        filterString = filterString.Replace("bf.FOODNO", "FoodNo");
                        // The last two replacements lead to the same column. The first covers the
                        // parent's bf.FOODNO alias, and the second covers the name that
                        // GetSingleByKey writes for the food number.
                        filterString = filterString.Replace("FFoodNumber", "FoodNo");
                    }
                    else // 20160506 账单可能有override 日期，折算日期
                    {
                        // The row's org, business date and bill number are written into this
                        // report's own custom filter, and the bill number is used as both the
                        // begin and end bound. GetReportTitles then shows a single-day,
                        // single-bill range. These assignments must happen before the titles are
                        // built.
                        filter.FilterParameter.CustomFilter["FOrgID"] = parentCurrRow["FOrgID"];
                        filter.FilterParameter.CustomFilter["FBeginDate"] = parentCurrRow["FBusinessDate"];
                        filter.FilterParameter.CustomFilter["FEndDate"] = parentCurrRow["FBusinessDate"];
                        filter.FilterParameter.CustomFilter["FBeginBillNumber"] = parentCurrRow["FBillNumber"];
                        filter.FilterParameter.CustomFilter["FEndBillNumber"] = parentCurrRow["FBillNumber"];
                        StringBuilder sbFilter = new StringBuilder();
                        sbFilter.Append("1 = 1 ");
                        // The org id is converted to Int64 and written without quotes. A
                        // non-numeric FOrgID throws here, not in the SQL.
                        sbFilter.AppendFormat(" and FOrgID" + "={0} ", Convert.ToInt64(parentCurrRow["FOrgID"]).ToString());
                        // Both date bounds use the same business date, so only one shop day
                        // matches. Example: a row dated D with bill number B1 gives "FShopDay >=
                        // 'D' and FShopDay <= 'D' and FBillNO >= 'B1' and FBillNO <= 'B1'".
                        sbFilter.AppendFormat(" and " + " FShopDay >= '{0}' ", this.ToSqlText(parentCurrRow["FBusinessDate"]));
                        sbFilter.AppendFormat(" and " + " FShopDay <= '{0}' ", this.ToSqlText(parentCurrRow["FBusinessDate"]));
                        sbFilter.AppendFormat(" and " + " FBillNO >= '{0}' ", this.ToSqlText(parentCurrRow["FBillNumber"]));
                        sbFilter.AppendFormat(" and " + " FBillNO <= '{0}' ", this.ToSqlText(parentCurrRow["FBillNumber"]));
                        filterString = sbFilter.ToString();
                    }
                    return filterString;
                }
            }
            // The condition stays a single space when FRadioGroup is neither "0" nor "1", so in
            // that case no range is applied.
            string condition = " ";
            DynamicObject reportCustomFilter = filter.FilterParameter.CustomFilter;
            // FRadioGroup selects the date basis. "0" filters by shop day using FBeginDate and
            // FEndDate. "1" filters by the send-to-kitchen datetime using FActionStartDatetime and
            // FActionEndDatetime. Apart from the date pair and the matching column, the two
            // branches pass the same lists.
            if (reportCustomFilter["FRadioGroup"].ToString() == "0")
            {
                // The three lists are parallel, with 23 entries each. Entry i of this list is a
                // filter property, entry i of endPropnames is the query column it constrains, and
                // entry i of typeList is how the value is compared. Example: index 1,
                // "FBeginDate", maps to "FShopDay" as FIELD_BEGINDATE. Entries with a comma suffix
                // such as ",Number" are passed as written to the base helper.
                List<string> beginPropNames = new List<string> { "FOrgId", "FBeginDate", "FEndDate", 
                                                                 "FActionTimeTimeFrom", "FActionTimeTimeTo",
                                                                 "FBeginPeriodId,Number", "FEndPeriodId,Number" ,
                                                                 "FBeginFloorId,Number", "FEndFloorId,Number" ,
                                                                 "FBeginRoomId,Number", "FEndRoomId,Number" ,
                                                                 "FBeginFoodDeptId,Number", "FEndFoodDeptId,Number" ,
                                                                 "FBeginFoodKindId,Number", "FEndFoodKindId,Number" ,
                                                                 "FBeginFoodGroupId,Number", "FEndFoodGroupId,Number" ,
                                                                 "FBeginFoodId,Number", "FEndFoodId,Number",
                                                                 "FBeginBillId", "FEndBillId" , 
                                                                 "FBeginUserId,FNumber", "FEndUserId,FNumber"};
                // The food group range maps to the FFoodSubKindNo column, and the bill id range
                // maps to FBillNO. Adding or removing an entry here requires the same change at
                // the same index in both other lists, or every later mapping shifts.
                List<string> endPropnames = new List<string> { "FOrgId","FShopDay","FShopDay",
                                                               "FActionTimeTime","FActionTimeTime",
                                                               "FTimePeriodNO", "FTimePeriodNO",
                                                               "FFloorNO", "FFloorNO",
                                                               "FRoomNO", "FRoomNO",
                                                               "FKindDeptNO", "FKindDeptNO",
                                                               "FFoodKindNO","FFoodKindNO" ,
                                                               "FFoodSubKindNo","FFoodSubKindNo" ,
                                                               "FOODNO","FOODNO" ,
                                                               "FBillNO","FBillNO" ,
                                                               "FUSERNO", "FUSERNO"};
                List<FieldType> typeList = new List<FieldType> { FieldType.FIELD_ORG,
                                                                FieldType.FIELD_BEGINDATE, FieldType.FIELD_ENDDATE,
                                                                FieldType.FIELD_BEGINTIME, FieldType.FIELD_ENDTIME, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER};
                // The base overload turns the mapped ranges into SQL. The final true argument is
                // passed unchanged to it.
                condition = this.GetFilterString(filter, beginPropNames, endPropnames, typeList, true);
            }
            else if (reportCustomFilter["FRadioGroup"].ToString() == "1")
            {
                List<string> beginPropNames = new List<string> { "FOrgId", "FActionStartDatetime", "FActionEndDatetime", 
                                                                 "FActionTimeTimeFrom", "FActionTimeTimeTo",
                                                                 "FBeginPeriodId,Number", "FEndPeriodId,Number" ,
                                                                 "FBeginFloorId,Number", "FEndFloorId,Number" ,
                                                                 "FBeginRoomId,Number", "FEndRoomId,Number" ,
                                                                 "FBeginFoodDeptId,Number", "FEndFoodDeptId,Number" ,
                                                                 "FBeginFoodKindId,Number", "FEndFoodKindId,Number" ,
                                                                 "FBeginFoodGroupId,Number", "FEndFoodGroupId,Number" ,
                                                                 "FBeginFoodId,Number", "FEndFoodId,Number",
                                                                 "FBeginBillId", "FEndBillId" , 
                                                                 "FBeginUserId,FNumber", "FEndUserId,FNumber"};
                // This differs from the shop-day branch only in the second and third entries,
                // which both constrain FSendToKitTime.
                List<string> endPropnames = new List<string> { "FOrgId","FSendToKitTime","FSendToKitTime", 
                                                               "FActionTimeTime","FActionTimeTime",
                                                               "FTimePeriodNO", "FTimePeriodNO",
                                                               "FFloorNO", "FFloorNO",
                                                               "FRoomNO", "FRoomNO",
                                                               "FKindDeptNO", "FKindDeptNO",
                                                               "FFoodKindNO","FFoodKindNO" ,
                                                               "FFoodSubKindNo","FFoodSubKindNo" ,
                                                               "FOODNO","FOODNO" ,
                                                               "FBillNO","FBillNO" ,
                                                               "FUSERNO", "FUSERNO"};
                List<FieldType> typeList = new List<FieldType> { FieldType.FIELD_ORG,
                                                                FieldType.FIELD_BEGINDATE, FieldType.FIELD_ENDDATE, 
                                                                FieldType.FIELD_BEGINTIME, FieldType.FIELD_ENDTIME,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER,
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER, 
                                                                FieldType.FIELD_BEGINNUMBER, FieldType.FIELD_ENDNUMBER};
                // The same base helper is used as in the "0" branch, with the datetime-based date
                // pair.
                condition = this.GetFilterString(filter, beginPropNames, endPropnames, typeList, true);
            }
            return condition;
        }
        /// <summary>
        /// 重写表头，显示起止日期及各过滤范围
        /// </summary>
        /// <param name="filter">动态对象</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Builds the title lines from the custom filter. An empty org selection falls back to
            // the base titles, and an org value that yields an empty string returns an empty title
            // set.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles reportTitles = new ReportTitles();
            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // A filter without FRadioGroup cannot choose a date basis, so only the shop-day
                // dates are shown. Time-range titles are added only when the property exists.
                if (customFilter.DynamicObjectType.Properties.ContainsKey("FRadioGroup"))
                {
                    if (customFilter["FRadioGroup"].ToString() == "0")
                    {
                        // Shop-day bounds are shown as short dates. Each bound is added only when
                        // it is not blank, so an open-ended range shows just one side.
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                            reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                            reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                    }
                    else if (customFilter["FRadioGroup"].ToString() == "1")
                    {
                        // Datetime bounds are shown with their time and reuse the FBeginDate and
                        // FEndDate title keys. The same title slots therefore show either dates or
                        // datetimes, depending on FRadioGroup.
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FActionStartDatetime")))
                            reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FActionStartDatetime")).ToString());
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FActionEndDatetime")))
                            reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FActionEndDatetime")).ToString());
                    }
                    reportTitles.AddTitle("FActionTimeRange", this.GetTimeRange(customFilter, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                        reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                        reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                }
                // Each range title pairs the begin and end objects of the filter. The last two
                // arguments name the properties that the base GetObjRange helper reads from those
                // objects.
                reportTitles.AddTitle("FFloorRange", this.GetObjRange(customFilter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                reportTitles.AddTitle("FRoomRange", this.GetObjRange(customFilter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                reportTitles.AddTitle("FFoodDeptRange", this.GetObjRange(customFilter, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                reportTitles.AddTitle("FFoodKindRange", this.GetObjRange(customFilter, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                reportTitles.AddTitle("FFoodGrpRange", this.GetObjRange(customFilter, "FBeginFoodGroupId", "FEndFoodGroupId", "Number", "Name"));
                reportTitles.AddTitle("FFoodRange", this.GetObjRange(customFilter, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
                // 20160411 编码
                if (customFilter.DynamicObjectType.Properties.ContainsKey("FBeginBillNumber") && customFilter.DynamicObjectType.Properties.ContainsKey("FEndBillNumber"))
                {
                    reportTitles.AddTitle("FBillRange", string.Format(" {0}--{1} ", customFilter["FBeginBillNumber"].ToString(), customFilter["FEndBillNumber"].ToString()));
                }
                else
                {
                    // Without bill-number properties, the range falls back to the bill id pair
                    // from the normal filter.
                    reportTitles.AddTitle("FBillRange", this.GetRange(customFilter, "FBeginBillId", "FEndBillId"));
                }
                reportTitles.AddTitle("FUserRange", this.GetObjRange(customFilter, "FBeginUserId", "FEndUserId", "FNumber", "Name"));
                reportTitles.AddTitle("FPeriodRange", this.GetObjRange(customFilter, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
            }
            return reportTitles;
        }
        /// <summary>
        /// 获取报表主体标题
        /// </summary>
        /// <param name="filter">动态对象</param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Defines the visible columns in display order. Each key names a selected column, the
            // text is localized for the user's locale, and the storage type tells the grid how to
            // hold the value. Only FFloorNo and FRoomName pass the extra false argument.
            ReportHeader header = new ReportHeader();
            var fields = filter.FilterParameter.ColumnInfo;

            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  1、组织
            header.AddChild("FOODNO", new LocaleValue(ResManager.LoadKDString("食品编码", "016032000000679", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  2、食品编码
            header.AddChild("FoodName", new LocaleValue(ResManager.LoadKDString("食品名称", "016032000000680", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  3、食品名称
            header.AddChild("FUnit", new LocaleValue(ResManager.LoadKDString("食品单位", "016032000000680", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  4、食品单位
            header.AddChild("FOODUNITNAME", new LocaleValue(ResManager.LoadKDString("食品单位(多)", "016032000000680", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  5、食品单位(多)
            header.AddChild("FKindDeptName", new LocaleValue(ResManager.LoadKDString("食品部门", "016032000000681", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  5、食品部门
            header.AddChild("FFoodKindName", new LocaleValue(ResManager.LoadKDString("食品大类", "016032000000682", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  6、食品大类
            header.AddChild("FFoodSubKindName", new LocaleValue(ResManager.LoadKDString("食品小类", "016032000000683", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  7、食品小类
            header.AddChild("FFoodType", new LocaleValue(ResManager.LoadKDString("食品类型", "016032000000684", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  8、食品类型
            // Stored as a small datetime, unlike FSendToKitTime further down, which keeps the full
            // datetime.
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime); //  9、营业日期
            header.AddChild("FTimePeriodName", new LocaleValue(ResManager.LoadKDString("时段", "016032000000626", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  10、时段
            header.AddChild("FBillNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  11、账单编号
            header.AddChild("FFloorNo", new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, false); //  12、楼层编码
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  13、楼层名称
            header.AddChild("FRoomNo", new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  14、房台编码
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, false); //  15、房台名称
            header.AddChild("FUSERNO", new LocaleValue(ResManager.LoadKDString("下单员工编码", "016032000000698", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  16、下单员工编码
            header.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("下单员工名称", "016032000000699", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar); //  17、下单员工名称
            header.AddChild("FSendToKitTime", new LocaleValue(ResManager.LoadKDString("下单时间", "016032000000667", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDatetime); //  18、下单时间
            // Numeric columns use SqlDecimal. Their shown decimals come from the
            // DecimalControlList mapping to FDecimal.
            header.AddChild("FPrice", new LocaleValue(ResManager.LoadKDString("食品销售均价", "016032000000684", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FQty", new LocaleValue(ResManager.LoadKDString("下单数量", "016032000000685", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelQty", new LocaleValue(ResManager.LoadKDString("取消数量", "016032000000687", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FSaleQty", new LocaleValue(ResManager.LoadKDString("销售数量", "016032000000689", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FAbsQty", new LocaleValue(ResManager.LoadKDString("净售数量", "016032000000694", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("下单金额", "016032000000686", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelAmt", new LocaleValue(ResManager.LoadKDString("取消金额", "016032000000688", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FSaleAmt", new LocaleValue(ResManager.LoadKDString("销售金额", "016032000000690", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016032000001065", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FAbsAmt", new LocaleValue(ResManager.LoadKDString("净售金额", "016032000000695", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCancelName", new LocaleValue(ResManager.LoadKDString("取消理由", "016032000000700", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            header.AddChild("FFreeQty", new LocaleValue(ResManager.LoadKDString("赠送数量", "016032000000691", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFreeAmt", new LocaleValue(ResManager.LoadKDString("赠送金额", "016032000000692", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFreeName", new LocaleValue(ResManager.LoadKDString("赠送理由", "016032000000701", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            header.AddChild("FSchemeEntryName", new LocaleValue(ResManager.LoadKDString("优惠名称", "016032000001064", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar);
            header.AddChild("FDiscedAmt", new LocaleValue(ResManager.LoadKDString("折扣金额", "016032000001062", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("折后金额", "016032000001063", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            // The hour is stored as an integer column, separate from the full send-to-kitchen
            // datetime above.
            header.AddChild("FSendToKitHour", new LocaleValue(ResManager.LoadKDString("下单钟点", "016032000001068", DiningSubSystem, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlint);
            return header;
        }

        /// <summary>
        /// Keeps every summary column that the base report defines and adds a SUM total for the
        /// discount amount and the after-discount amount. A key listed here that is not selected in
        /// QryString would name a missing column.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryColumnInfo = base.GetSummaryColumnInfo(filter);
            var sumFieldArr = new string[] { "FDiscedAmt", "FDiscAmt" };
            SummaryField tmpSumObj = null;
            foreach (var sumFieldS in sumFieldArr)
            {
                tmpSumObj = new SummaryField(sumFieldS, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryColumnInfo.Add(tmpSumObj);
            }
            return summaryColumnInfo;
        }
        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling each apostrophe.
        /// For example, O'K becomes O''K. The value is converted with ToString, so a null argument
        /// throws NullReferenceException.
        /// </summary>
        private string ToSqlText(object value)
        {
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Handles drill-down from the set-meal report. It looks up the component food ids of the
        /// parent row's food in POS_FOODCOMBINE, then limits the detail to those foods on the
        /// parent row's org, bill and main order.
        /// </summary>
        private string GetSetMealFilterString(FilterParameter parentFilterParm, Dictionary<string, object> currParentRow)
        {
            string filterString = "";
            StringBuilder sb = new StringBuilder();
            sb.Append(@"/*dialect*/
                            SELECT  FOGNO AS FFoodId                                   
                            FROM    POS_FOODCOMBINE          
                            WHERE   FOODID IN ( @FoodId )
                            ");
            // The parent row's FoodId is sent as a bound string parameter, not concatenated into
            // the SQL text.
            DynamicObjectCollection obLs = DBUtils.ExecuteDynamicObject(Context, sb.ToString(), null, null, CommandType.Text,
                new SqlParam("@FoodId", KDDbType.String, Convert.ToString(currParentRow["FoodId"])));
            string pkStr = "";
            // The component ids are joined into a comma list. Example: rows 101 and 102 give
            // "101,102," before trimming.
            foreach (var ob in obLs)
            {
                pkStr += ob["FFoodId"] + ",";
            }
            // The trailing comma is removed. When the lookup returns no rows, the list becomes
            // NULL, and "FoodID IN ( NULL )" matches no rows instead of producing invalid SQL.
            pkStr = pkStr.Length > 0 ? pkStr.Substring(0, pkStr.Length - 1) : "NULL";

            // The parent's quick filter is combined with conditions that GetSingleByKey builds
            // from the parent row's org, bill and main order id. The Replace calls below then map
            // the parent's aliases to this report's columns, in the same way as the non-FMoreCont
            // drill-down branch.
            filterString = string.Format("1 = 1 {0} And {1} and FoodID IN ( {2} ) and {3} and {4}", parentFilterParm.QuickFilterString, this.GetSingleByKey(currParentRow, "FOrgID"), pkStr, this.GetSingleByKey(currParentRow, "FBillID"), this.GetSingleByKey(currParentRow, "Fmainorderid"));
            filterString = filterString.Replace("b.FShopID", "FOrgID");
            filterString = filterString.Replace("b.SHOPDAY", "FSHOPDAY");
            filterString = filterString.Replace("T.FNUMBER", "FTimePeriodNO");
            filterString = filterString.Replace("b.FFloorNUMBER", "FFloorNO");
            filterString = filterString.Replace("b.RoomNo", "FRoomNO");
            filterString = filterString.Replace("bf.FFoodDeptNumber", "FKindDeptNO");
            filterString = filterString.Replace("bf.KINDNO", "FFoodKindNO");
            filterString = filterString.Replace("bf.FFoodGroupNumber", "FGrpNO");
            filterString = filterString.Replace("bf.FOODNO", "FoodNo");
            filterString = filterString.Replace("FFoodNumber", "FoodNo");
            return filterString;

        }
    }
}
