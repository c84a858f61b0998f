/*
 * Defines the employee sales detail report: one row per sold food item, with the operator, the
 * bill, the floor and room, the food classification, and the quantities and amounts for ordered,
 * cancelled, sold, free and rounded-off items. It builds on SalesRpt_New1 by supplying the
 * caption, the bill key, the selected columns, the decimal rules and the summed columns.
 * GetFilterString chooses its condition by how the report was opened. When drilled into from the
 * employee sales summary report, it rewrites that report's column names to the ones this report
 * uses. When opened directly, it builds the condition from its own filter form. GetPayWayStyle
 * reads the bill-type filter only when there is no parent report.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report
{
    [Description("员工销售明细报表—服务端插件（新）")]
    public class EmployeeSalesDetailRpt_New : SalesRpt_New1
    {
        protected override string Caption => ResManager.LoadKDString("员工销售明细报表", "016032000000674", SubSystemType.POS);

        /// <summary>
        /// The bill key must be one of the columns in QryString, which also selects FBillID.
        /// </summary>
        protected override string BillKeyFieldName => "FBillID";

        /// <summary>
        /// Adds this report's quantity and amount columns to the base list rather than replacing
        /// it, so columns the base list already defines still apply.
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                List<DecimalControlField> decimalControlList = base.DecimalControlList;
                DecimalControlField decimalControlField = null;
                List<string> list = new List<string>()
                {
                    "FPrice",           //单价
                    "FQty"   ,          //数量
                    "FTotalAmt"   ,     //金额
                    "FCancelQty",       //退单数量
                    "FCancelAmt",       //退单金额
                    "FSaleQty",         //销售数量
                    "FSaleAmt",         //销售金额
                    "FFreeQty",         //赠送数量
                    "FFreeAmt",         //赠送金额
                    "FAbsQty",          //抹零数量
                    "FAbsAmt",          //抹零金额
                    "FFreeCommissionAmt", //赠送提成金额
                    "FNoFreeCommissionAmt",//不赠送提成金额
                    "FSchemeDeductedAmt"
                };
                // Every listed column takes its number of decimal places from the FDecimal column
                // of the same row, which QryString also selects.
                foreach (var item in list)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = item;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalControlList.Add(decimalControlField);
                }
                return decimalControlList;
            }
        }



        protected override string QryString
        {
            get
            {
                // FGOrder comes first because every later name starts with a comma. Anything added
                // ahead of it would produce a leading comma in the column list.
                StringBuilder sb = new StringBuilder();
                sb.Append(FGOrder);

                sb.Append(",FOrgID");
                sb.Append(",FOrgName");
                sb.Append(",FUserID");
                sb.Append(",FUserNO");
                sb.Append(",FUserName");
                sb.Append(",FUserDeptNo");
                sb.Append(",FUserDeptName");
                sb.Append(",FShopDay");
                sb.Append(",FTimePeriodName");
                sb.Append(",FBillID");
                sb.Append(",FBillNO");
                sb.Append(",BILLTYPE");
                sb.Append(",FFloorNo");
                sb.Append(",FFloorName");
                sb.Append(",FRoomNo");
                sb.Append(",FRoomName");
                sb.Append(",FoodID");
                sb.Append(",FoodNO");
                sb.Append(",FoodName");
                sb.Append(",FKindDeptName");
                sb.Append(",FFoodKindName");
                sb.Append(",FFoodSubKindName");
                sb.Append(",FPrice");
                sb.Append(",FQty");
                sb.Append(",FTotalAmt");
                sb.Append(",FCancelQty");
                sb.Append(",FCancelAmt");
                sb.Append(",FSaleQty");
                sb.Append(",FSaleAmt");
                sb.Append(",FFreeQty");
                sb.Append(",FFreeAmt");
                sb.Append(",FSchemeDeductedAmt");
                sb.Append(",FAbsQty");
                sb.Append(",FAbsAmt");
                sb.Append(",FFreeCommissionAmt");
                sb.Append(",FNoFreeCommissionAmt");
                sb.Append(",FDecimal");
                return sb.ToString();
            }
        }



        /// <summary>
        /// Picks one of three ways to build the condition. A drill-down from the sales summary form
        /// reuses that report's quick filter plus the clicked row. Any other parent with a
        /// non-empty quick filter reuses that filter plus the row. Otherwise the condition comes
        /// from this report's own filter fields.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            
            FilterParameter parentFilter = filter.GetParentReportFilter();
            // The summary report in this document names JALMEREN_DE_DA_SalesDetailRpt_New as its
            // detail report, and it filters with summary column names such as FSHOPID and
            // FSalesmanNo.
            if (parentFilter != null && parentFilter.SchemeEntity.FormID == "JALMEREN_DE_DA_SalesSummaryRpt_New")
            {
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                // An empty parent quick filter gives "A and B and C". A quick filter Q gives "Q
                // And A and B and C", where A, B and C are the GetSingleByKey conditions for the
                // current row's org, salesman and salesman department. CustomParams is then
                // emptied before returning.
                string filterStr = string.Format("{0}{1} and {2} and {3}" , string.IsNullOrWhiteSpace(parentFilter.QuickFilterString) ? "" : parentFilter.QuickFilterString + " And ",
                    this.GetSingleByKey(currentRow, "ForgID"),
                    this.GetSingleByKey(currentRow, "FSalesmanNo"),
                    this.GetSingleByKey(currentRow, "FSalesmanDeptNo")
                   ); 
                ((Dictionary<string, object>)filter.CustomParams).Clear();
                // Maps the summary report's column names to this report's names: FSHOPID becomes
                // FORGID, FSalesmanNo becomes FUSERNO, FSalesmanDeptNo becomes FUserDeptNo and
                // FFoodDeptNo becomes FKindDeptNo. String.Replace is case-sensitive, so only names
                // spelled exactly like this are changed.
                filterStr = filterStr.Replace("FSHOPID", "FORGID").Replace("FSalesmanNo", "FUSERNO").
                    Replace("FSalesmanDeptNo", "FUserDeptNo")
                    .Replace("FFoodDeptNo","FKindDeptNo");                
                return filterStr;
            }

            // Any other parent report needs a non-empty quick filter. It is combined with the
            // current row's FOrgID, FUserNO and FUserDeptNo conditions, with no name mapping.
            if (parentFilter != null && !string.IsNullOrWhiteSpace(parentFilter.QuickFilterString))
            {
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                string filterStr = string.Format("{0} And {1} and {2} and {3} "
                    , parentFilter.QuickFilterString,
                    this.GetSingleByKey(currentRow, "FOrgID"),
                    this.GetSingleByKey(currentRow, "FUserNO"),
                    this.GetSingleByKey(currentRow, "FUserDeptNo")
                );
                ((Dictionary<string, object>)filter.CustomParams).Clear();
                return filterStr;
            }
            // fields, targetFields and fieldTypeList are matched by position. The nth filter field
            // is applied to the nth column with the nth field type. All three lists hold 13
            // entries and must stay the same length and order.
            List<string> fields = new List<string>() {
                     "FOrgId",
                     "FBeginDate",
                     "FEndDate",
                     "FBeginPeriodId,Number",
                     "FBeginUserDeptId,Number",
                     "FBeginUserId,FNumber",
                     "FBeginBillId",
                     "FBeginFloorId,Number",
                     "FBeginRoomId,Number",
                     "FBeginFoodDeptId,Number",
                     "FBeginFoodKindId,Number",
                     "FBeginFoodGroupId,Number",
                     "FBeginFoodId,Number"
                };

            // FBeginDate and FEndDate both target FShopDay, typed as BeginDate and EndDate, which
            // gives a date range on that single column. Unlike the summary report, this list
            // includes FBillNO for the bill filter.
            List<string> targetFields = new List<string>() {
                     "FOrgId",
                     "FShopDay",
                     "FShopDay",
                     "FTimePeriodNO",
                     "FUserDeptNO",
                     "FUSERNO",
                     "FBillNO",
                     "FFloorNO",
                     "FRoomNO",
                     "FKindDeptNO",
                     "FFoodKindNO",
                     "FFoodSubKindNo",
                     "FOODNO"
                };
            List<FieldType> fieldTypeList = new List<FieldType>() {
                     FieldType.Number,
                     FieldType.BeginDate,
                     FieldType.EndDate,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number
                };
            return this.GetFilterString(filter, fields, targetFields, fieldTypeList,true);
        }

        /// <summary>
        /// Sets PayWayType_New from FMulBillType only for a report opened directly. On a drill-down
        /// the value is left as it was. The FMulBillType entry must be non-null, because ToString
        /// is called on it.
        /// </summary>
        protected override void GetPayWayStyle(IRptParams filter)
        {
            FilterParameter parentFilter = filter.GetParentReportFilter();
            if (parentFilter == null)
            {
                this.PayWayType_New = filter.FilterParameter.CustomFilter["FMulBillType"].ToString();
            }
        }

        /// <summary>
        /// With no organisation selected, the base titles are returned. Otherwise each title is
        /// built from the filter form. Dates appear only when entered and are shown as short dates,
        /// and each range is written out by GetMulFilterString.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            if (filterCustom["FOrgId"] == null || string.IsNullOrWhiteSpace(filterCustom["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(filterCustom, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FEndDate")).ToShortDateString());
                }
                titles.AddTitle("FUserRange", this.GetMulFilterString(filter, "FBeginUserId"));
                titles.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));
                titles.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                titles.AddTitle("FFoodGrpRange", this.GetMulFilterString(filter, "FBeginFoodGroupId"));
                titles.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                titles.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
                titles.AddTitle("FUserDeptRange", this.GetMulFilterString(filter, "FBeginUserDeptId"));
                titles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                titles.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                // The bill range is formatted with GetEnmString, not GetMulFilterString, and it is
                // the only title here that does so.
                titles.AddTitle("FBillRange", this.GetEnmString(filter, "FBeginBillId"));
            }
            return titles;
        }

        /// <summary>
        /// Keeps the base summary columns and adds sum totals for the two commission amount
        /// columns.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = base.GetSummaryColumnInfo(filter);
            string[] holdFields = new string[] {
                 "FFreeCommissionAmt",
                 "FNoFreeCommissionAmt"
             };
            SummaryField summaryField = null;
            foreach (string item in holdFields)
            {
                summaryField = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
            }
            return list;
        }
    }
}
