/*
 * Produces set-meal sales detail rows, reading either its own filter or, when opened by
 * drill-down, a parent report's filter and clicked row. Most query and report logic comes from
 * DE_TALNOVEL_SetMealSaleDetailCommon_New. Here it adds columns, decimal rules and two summed
 * discount columns to what that base returns, and names FBillID as the bill key. GetFilterString
 * returns the WHERE text: a drill path builds it directly from parent data and returns early,
 * while a direct run builds it from the user's filter items. GetReportTitles reads the same custom
 * filter, which one drill path rewrites first.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;   //描述属性所需的命名空间
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using IxbeNo.SCM.Contracts;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// Overrides the caption, key column, select list, decimal rules, filter, header and totals of
    /// the shared detail base class.
    /// </summary>
    [Description("套餐销售明细报表—服务端插件（新）")]
    public class DE_TALNOVEL_SetMealSaleDetail_New : DE_TALNOVEL_SetMealSaleDetailCommon_New
    {
        protected override string Caption => ResManager.LoadKDString("套餐销售明细报表", "016032000000697", SubSystemType.POS, new object[0]);

        /// <summary>
        /// The key column name handed to the base class. FBillID is also in the QryString select
        /// list, so the two must change together.
        /// </summary>
        protected override string BillKeyFieldName => "FBillID";

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Starts from the base list and appends fourteen more fields. Each one takes its
                // decimal places from the FDecimal column that QryString selects.
                List<DecimalControlField> lstDecimalControlField = base.DecimalControlList;
                List<string> lstDecimalField = new List<string>
                {
                    "FPrice",
                    "FQty",
                    "FTotalAmt",
                    "FCancelQty",
                    "FCancelAmt",
                    "FSaleQty",
                    "FSaleAmt",
                    "FFreeQty",
                    "FFreeAmt",
                    "FAbsQty",
                    "FAbsAmt",
                    "FSchemeDeductedAmt",
                    "FDiscedAmt",
                    "FDiscAmt"
                };
                DecimalControlField decimalControlField = null;
                foreach (string field in lstDecimalField)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = field;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    lstDecimalControlField.Add(decimalControlField);
                }
                return lstDecimalControlField;
            }
        }

        protected override string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // FGOrder comes first and every later column carries a leading comma, so the
                // result is one comma-separated select list. FORDERTIMEHour is exposed under the
                // name FSendToKitHour.
                sb.Append(FGOrder);
                sb.Append(",FOrgID");
                sb.Append(",FOrgName");
                sb.Append(",FMainOrderId");
                sb.Append(",FoodID");
                sb.Append(",FoodNO");
                sb.Append(",FoodName");
                sb.Append(",FKindDeptName");
                sb.Append(",FFoodKindName");
                sb.Append(",FFoodSubKindName");
                sb.Append(",FShopDay");
                sb.Append(",FBillID");
                sb.Append(",FBillNO");
                sb.Append(",FTimePeriodName");
                sb.Append(",FFloorNo");
                sb.Append(",FFloorName");
                sb.Append(",FRoomNo");
                sb.Append(",FRoomName");
                sb.Append(",FUserID");
                sb.Append(",FUserNo");
                sb.Append(",FUserName");
                sb.Append(",FORDERTIME");
                sb.Append(",FORDERTIMEHour as FSendToKitHour");
                sb.Append(",FPrice");
                sb.Append(",FQty");
                sb.Append(",FTotalAmt");
                sb.Append(",FCancelQty");
                sb.Append(",FCancelAmt");
                sb.Append(",FSaleQty");
                sb.Append(",FSaleAmt");
                sb.Append(",FFreeQty");
                sb.Append(",FFreeAmt");
                sb.Append(",FSchemeEntryName");
                sb.Append(",FSchemeDeductedAmt");
                sb.Append(",FAbsQty");
                sb.Append(",FAbsAmt");
                sb.Append(",FDiscedAmt");
                sb.Append(",FDiscAmt");
                sb.Append(",FDecimal");
                // 如果是赠送的情况，则需要取到赠送理由
                sb.Append(",FCancelName");
                sb.Append(",FFreeName");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Builds the WHERE text for the detail query. Either drill path returns its own text, and
        /// only a direct run reaches the standard filter items.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            this.IsPostBack = true;
            bool parentMark = false;
            FilterParameter parentFilter = filter.GetParentReportFilter();
            // parentMark is still false at this point, so the branch depends only on whether a
            // parent report filter exists.
            if (parentFilter != null && !parentMark)
            {
                filter.FilterParameter.GroupbyString = "";
                Dictionary<string, object> parentRow = filter.GetParentReportCurrentRow();
                string str_filters = "";
                // Without FMoreCont, the parent's quick filter is reused and narrowed by the
                // clicked row's org and food. With FMoreCont, the row's org, business date and
                // bill number define the rows instead.
                if (!parentRow.ContainsKey("FMoreCont"))
                {
                    str_filters = string.Format(" {0} And {1} and {2}", parentFilter.QuickFilterString,
                    this.GetSingleByKey(parentRow, "FOrgID"), this.GetSingleByKey(parentRow, "FFoodNumber"));
                    filter.CustomParams.Clear();
                    // Renames the parent's columns and table aliases to this report's columns.
                    // string.Replace is case-sensitive and runs in order, so "b.FShopID" must be
                    // replaced before the bare "FShopID". With this order "b.FShopID='100'"
                    // becomes "FOrgID='100'"; reversed, it would become "b.FOrgID='100'" and keep
                    // the parent alias.
                    str_filters = str_filters.Replace("b.FShopID", "FOrgID").
                        Replace("b.SHOPDAY", "FSHOPDAY").
                        Replace("T.FNUMBER", "FTimePeriodNO").
                        Replace("b.FFloorNUMBER", "FFloorNO").
                        Replace("b.RoomNo", "FRoomNO").
                        Replace("bf.FFoodDeptNumber", "FKindDeptNO").
                        Replace("bf.KINDNO", "FFoodKindNO").
                        Replace("bf.FFoodGroupNumber", "FGrpNO").
                        Replace("bf.FOODNO", "FoodNo").
                        Replace("FFoodNumber", "FoodNo").
                        Replace("FShopID", "FOrgID").
                        Replace("FOrgNo", "FOrgNumber").
                        Replace("FFoodDeptNo", "FKindDeptNo").
                        Replace("FFoodDeptName", "FKindDeptName").
                        Replace("FFoodNo", "FoodNo").
                        Replace("FFoodName", "FoodName");
                    parentMark = true;
                }
                else
                {
                    // Both date bounds and both bill bounds take the same value, so the custom
                    // filter describes one business date and one bill. GetReportTitles later reads
                    // these values.
                    filter.FilterParameter.CustomFilter["FOrgID"] = parentRow["FOrgID"];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = parentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FEndDate"] = parentRow["FBusinessDate"];
                    filter.FilterParameter.CustomFilter["FBeginBillNumber"] = parentRow["FBillNumber"];
                    filter.FilterParameter.CustomFilter["FEndBillNumber"] = parentRow["FBillNumber"];

                    // Starting from "1 = 1" lets every condition begin with "and". Inclusive
                    // bounds on a single value select exactly that day and bill number. Values are
                    // embedded as text with single quotes doubled; for example, bill number A'1
                    // becomes 'A''1'.
                    var str = new StringBuilder();
                    str.Append("1 = 1 ");
                    str.AppendFormat(" and FOrgID='{0}' ", parentRow["FOrgID"].ToString().Replace("'", "''"));
                    str.AppendFormat(" and  FShopDay >= '{0}' ", parentRow["FBusinessDate"].ToString().Replace("'", "''"));
                    str.AppendFormat(" and  FShopDay <= '{0}' ", parentRow["FBusinessDate"].ToString().Replace("'", "''"));
                    str.AppendFormat(" and  FBillNO >= '{0}' ", parentRow["FBillNumber"].ToString().Replace("'", "''"));
                    str.AppendFormat(" and  FBillNO <= '{0}' ", parentRow["FBillNumber"].ToString().Replace("'", "''"));
                    str_filters = str.ToString();
                }
                // Returned for both drill branches, so the filter items below never apply to a
                // drilled report.
                return str_filters;
            }
            string filterString = " ";

            //生成条件语句
            List<string> strParaNames = new List<string>();
            // 变量一
            strParaNames.AddRange(new string[]
            {
                "FOrgId", "FBeginDate", "FEndDate", 
                "FBeginPeriodId,Number", "FBeginFoodDeptId,Number" , "FBeginFoodKindId,Number", "FBeginFoodGroupId,Number", "FBeginFoodId,Number", "FBeginBillId" , "FBeginUserId,FNumber"
            });
            // 变量二
            List<string> fieldNames = new List<string>() 
            {
                "FOrgId", "FShopDay", "FShopDay", 
                "FTimePeriodNO", "FKindDeptNO" , "FFoodKindNO", "FFoodSubKindNo", "FOODNO", "FBillNO" , "FUSERNO"
            };
            // Ten types, matched by position with strParaNames and fieldNames. For example,
            // "FBeginBillId" maps to FBillNO and "FBeginUserId,FNumber" maps to FUSERNO, both as
            // strings, while the two date items share FShopDay.
            List<FieldType> types = new List<FieldType>();
            types.AddRange(new FieldType[]
            {
                 FieldType.StringType, FieldType.BeginDateType, FieldType.EndDateType, 
                FieldType.StringType, FieldType.StringType, FieldType.StringType, FieldType.StringType, FieldType.StringType, FieldType.StringType, FieldType.StringType

            });
            // The inherited overload turns the three parallel lists into condition text.
            filterString = this.GetFilterString(filter, strParaNames, fieldNames, types, true);

            return filterString;
        }

        /// <summary>
        /// Falls back to the base titles when the custom filter has no org. Otherwise it adds date
        /// titles according to the filter form's mode, followed by the range titles.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            if (dyFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(dyFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles reportTitle = new ReportTitles();

            //组织
            if (this.GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                // Only filter forms that define FRadioGroup take the day or shift branch; other
                // forms use the plain dates in the else branch.
                if (dyFilter.DynamicObjectType.Properties.ContainsKey("FRadioGroup"))
                {
                    //POS按日日选择
                    if (dyFilter["FRadioGroup"].ToString() == "0")
                    {
                        // Each date title is added only when its value is non-blank, so an empty
                        // date never reaches Convert.ToDateTime.
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FBeginDate")))
                        {
                            reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FEndDate")))
                        {
                            reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
                        }
                    }
                    //POS按班班选择
                    else if (dyFilter["FRadioGroup"].ToString() == "1")
                    {
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FActionStartDatetime")))
                        {
                            // Shift bounds keep their time part through ToString, unlike the
                            // short-date titles of the day mode.
                            reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FActionStartDatetime")).ToString());
                        }
                        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FActionEndDatetime")))
                        {
                            reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FActionEndDatetime")).ToString());
                        }
                    }
                    // Added for every FRadioGroup value, including values other than 0 and 1,
                    // which add no date titles.
                    reportTitle.AddTitle("FActionTimeRange", this.GetTimeRange(dyFilter, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FBeginDate")))
                    {
                        reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                    }
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FEndDate")))
                    {
                        reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
                    }
                }

                //部门
                reportTitle.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));

                //菜系
                reportTitle.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));

                //系
                reportTitle.AddTitle("FFoodGrpRange", this.GetMulFilterString(filter, "FBeginFoodGroupId"));

                //菜品
                reportTitle.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));

                //账单
                reportTitle.AddTitle("FBillRange", this.GetEnmString(filter, "FBeginBillId"));

                //收银员
                reportTitle.AddTitle("FUserRange", this.GetMulFilterString(filter, "FBeginUserId"));

                //报表期间
                reportTitle.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));

            }
            return reportTitle;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Takes the base summary columns and appends FDiscedAmt and FDiscAmt, both totalled
            // with SUM.
            List<SummaryField> columns = base.GetSummaryColumnInfo(filter);

            string[] summaryString =
            {
               "FDiscedAmt","FDiscAmt"
            };
            SummaryField summaryField = null;
            foreach (string summaryremark in summaryString)
            {
                summaryField = new SummaryField(summaryremark, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                columns.Add(summaryField);
            }
            return columns;
        }
    }
}
