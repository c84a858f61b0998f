/*
 * Supplies the food gift detail report as a specialisation of FoodRpt_New. It names the report,
 * uses FBillNo as the bill key, and reads from the gift rows that CAUSEFORMAT builds for
 * CauseType_New.Free. QryString picks the detail columns and formats the business day and two
 * elapsed times as text. DecimalControlList adds five price, quantity and amount fields to the
 * base precision list. GetFilterString chooses its condition by where the report was opened from:
 * the refund bill report, the food gift summary report, another parent with a quick filter, or the
 * report's own filter form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    /// <summary>
    /// 食品赠送明细报表—服务端插件（新）
    /// </summary>
    [Description("食品赠送明细报表—服务端插件（新）")]
    public class FoodFreeRpt_New : FoodRpt_New
    {
        protected override string Caption
        {
            get {
                return "食品赠送明细报表";
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                return "FBillNo";
            }
        }

        protected override string ViewTable
        {
            get
            {
                // Wraps the generated gift query as derived table tmpTbl so it can be selected
                // from like a table.
                return string.Format("({0}) tmpTbl", CAUSEFORMAT(CauseType_New.Free));
            }
        }
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Appends to the list from FoodRpt_New, so base fields keep their precision; the
                // five new fields also read FDecimal.
                List<DecimalControlField> list = base.DecimalControlList;
                DecimalControlField item = null;
                //设置数量、金额小数精度
                List<string> fieldList = new List<string>()
                {
                    "FPrice","FCauseQty","FCauseAmt","FFreeQty","FFreeAmt"
                };
                foreach (var field in fieldList)
                {
                    item = new DecimalControlField();
                    item.ByDecimalControlFieldName = field;
                    item.DecimalControlFieldName = "FDecimal";
                    list.Add(item);
                }
                return list;
            }
        }

        protected override string QryString
        {
            get {
                StringBuilder sb = new StringBuilder();
                // FGOrder comes first, then the detail columns. FDecimal must stay in the list
                // because DecimalControlList refers to it.
                sb.Append(FGOrder);
                sb.Append(",FOrgName");
                sb.Append(",FFoodNo");
                sb.Append(",FFoodName");
                sb.Append(",FKindName");
                sb.Append(",FDeptNo");
                sb.Append(",FDeptName");
                // Style 11 renders the business day as yy/mm/dd text.
                sb.Append(",CONVERT(varchar(100),FShopDay,11) FShopDay");//营业日期
                sb.Append(",FBillID");
                sb.Append(",FBillNo");
                sb.Append(",FFloorNo");
                sb.Append(",FFloorName");
                sb.Append(",FRoomNo");
                sb.Append(",FRoomName");
                sb.Append(",FPrice");
                sb.Append(",FOrderENo");
                sb.Append(",FOrderEName");
                sb.Append(",FOrderTime");
                // Style 8 keeps only the hh:mi:ss part of the time between order and cancel.
                sb.Append(",CONVERT(varchar(100),FOrderCauseDiffTime,8) FOrderCauseDiffTime");//下单取消时长
                sb.Append(",FCauseENo");
                sb.Append(",FCauseEName");
                sb.Append(",FCauseTime");
                sb.Append(",FCauseName");
                sb.Append(",FCauseQty");
                sb.Append(",FCauseAmt");
                sb.Append(",FFreeENo");
                sb.Append(",FFreeEName");
                sb.Append(",FFreeTime");
                // Style 8 keeps only the hh:mi:ss part of the time between order and gift.
                sb.Append(",CONVERT(varchar(100),FOrderFreeDiffTime,8) FOrderFreeDiffTime");//下单赠送时长
                sb.Append(",FFreeName");
                sb.Append(",FFreeQty");
                sb.Append(",FFreeAmt");
                sb.Append(",FDecimal");
                return sb.ToString();
            }
        }

        protected override string GetFilterString(IRptParams filter)
        {
            //点击转几次，判断是第几层报表过滤
            FilterParameter pFilter = filter.GetParentReportFilter();
            // Opened from the refund bill report: restrict to the organization, business day and
            // bill of the clicked parent row. Each condition is built by GetSingleByKey from that
            // row.
            if (pFilter != null && pFilter.SchemeEntity.FormID == "JALMEREN_POS_RefundBillRpt")
            {
                //父报表的数据行
                var currentRowData = filter.GetParentReportCurrentRow();
                string sFilter = string.Format("{0} And {1} and {2}",
                    this.GetSingleByKey(currentRowData, "FORGID"),
                    this.GetSingleByKey(currentRowData, "FShopDay"),
                    this.GetSingleByKey(currentRowData, "FBillID"));
                // Custom parameters are cleared before returning, as in the other two drill-down
                // branches.
                filter.CustomParams.Clear();
                return sFilter;
            }
            else if (pFilter != null && pFilter.SchemeEntity.FormID =="JALMEREN_TALNOVEL_FoodFreeSummaryRpt_New")
            {
                //父报表的数据行
                var currentRowData = filter.GetParentReportCurrentRow();
                // The summary report's quick filter names the shop column FSHOPID, so it is
                // renamed to FORGID for this report. An empty quick filter is left out, so the
                // result then starts with the organization condition.
                string sFilter = pFilter.QuickFilterString.Replace("FSHOPID", "FORGID");
                sFilter = string.Format("{0}{1} and {2}",
                     string.IsNullOrWhiteSpace(sFilter) ? "" : sFilter + " And ",
                    this.GetSingleByKey(currentRowData, "ForgID"),
                    this.GetSingleByKey(currentRowData, "FFoodNo"));
                filter.CustomParams.Clear();
                return sFilter;
            }
            else
            {
                // Any other parent with a quick filter keeps that filter unchanged, unlike the
                // branch above. It then adds the organization and food of the clicked row.
                if (pFilter != null && !string.IsNullOrWhiteSpace(pFilter.QuickFilterString))
                {
                    //父报表的数据行
                    var currentRowData = filter.GetParentReportCurrentRow();
                    string sFilter = string.Format("{0} And {1} and {2}",
                        pFilter.QuickFilterString,
                        this.GetSingleByKey(currentRowData, "ForgID"),
                        this.GetSingleByKey(currentRowData, "FFoodNo"));
                    filter.CustomParams.Clear();
                    return sFilter;
                }
                else
                {
                    // Opened directly, or from a parent without a quick filter. The eight filter
                    // fields map by index onto columns and types; the organization maps to FOrgId,
                    // and department and kind map to FDeptNO and FKindNO.
                    List<string> fNameList = new List<string>()
                    {
                        "FOrgId","FBeginDate","FEndDate",
                        "FBeginFloorId,Number",
                        "FBeginRoomId,Number",
                        "FBeginFoodDeptId,Number",
                        "FBeginFoodKindId,Number","FBeginFoodId,Number"
                    };
                    List<string> columnList = new List<string>()
                    {
                        "FOrgId","FShopDay","FShopDay","FFloorNO","FRoomNO","FDeptNO","FKindNO","FFoodNO"
                    };
                    List<FieldType> typeList = new List<FieldType>()
                    {
                        FieldType.Item,FieldType.BeginDate,FieldType.EndDate,FieldType.Item,
                        FieldType.Item,FieldType.Item,FieldType.Item,FieldType.Item
                    };
                    return this.GetFilterString(filter, fNameList, columnList, typeList);
                }
            }
        }

        /// <summary>
        /// 返回报表抬头（查询条件）
        /// 默认返回：日期范围
        /// 可根据业务需求，重载此方法
        /// </summary>
        /// <param name="filter">界面过滤参数</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject objFilter = filter.FilterParameter.CustomFilter;
            // Without an organization the base titles are used.
            if (objFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(objFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(objFilter, "FOrgId").Length > 0)
            {
                // Each date is added only when set and is shown as a short date; the five range
                // titles are always added.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objFilter, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(objFilter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objFilter, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(objFilter, "FEndDate")).ToShortDateString());
                }
                titles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                titles.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                titles.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                titles.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                titles.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
            }
            return titles;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            // Only the cause and gift quantities and amounts are summed; FPrice and the other
            // columns get no summary entry.
            var sumFileds = new string[] { "FCauseQty","FCauseAmt","FFreeQty","FFreeAmt"};
            SummaryField summaryField = null;
            foreach (var sf in sumFileds)
            {
                summaryField = new SummaryField(sf, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFields.Add(summaryField);
            }
            return summaryFields;
        }
    }
}
