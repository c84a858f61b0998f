/*
 * Builds the server side of a report of food that was given free, on top of the FoodRpt base
 * class. ViewTable fills the base CAUSEFORMAT template for CauseType.Free with the condition
 * "(BF.FFREEQTY > 0)" and the user's locale ID, and wraps the result as the derived table tmpTbl.
 * QryString picks the columns to read from that table. GetFilterString builds the row condition
 * either from a parent report's current row or from the report's own filter form. GetReportTitles,
 * GetReportHeaders, GetSummaryColumnInfo and DecimalControlList then describe how those columns
 * are titled, shown, summed and rounded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;

using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    /// <summary>
    /// 食品赠送明细报表
    /// </summary>
    [Description("食品赠送明细报表—服务端插件")]
    public class FoodFreeRpt : FoodRpt
    {
        #region protected

        protected override string Caption { get { return "食品赠送明细报表"; } }

        protected override string BillKeyFieldName { get { return "FBillNo"; } }

        /// <summary>
        /// The template comes back from CAUSEFORMAT and is used as a format string, so its {0} gets
        /// the free-quantity condition and its {1} gets the LCID. The " tmpTbl" alias lets the base
        /// query treat the result as a plain table.
        /// </summary>
        protected override string ViewTable { get { return string.Format("({0}) tmpTbl", string.Format(CAUSEFORMAT(CauseType.Free), "(BF.FFREEQTY > 0)", Context.UserLocale.LCID)); } }

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // This adds to the list returned by the base class rather than replacing it, so
                // the base's decimal rules stay in force.
                List<DecimalControlField> fieldList = base.DecimalControlList;
                DecimalControlField add_field = null;
                List<string> add_filters = new List<string>() { "FPrice", "FCauseQty", "FCauseAmt", "FFreeQty", "FFreeAmt" };
                foreach (string filter in add_filters)
                {
                    add_field = new DecimalControlField();
                    add_field.ByDecimalControlFieldName = filter;
                    // Each price, quantity and amount column takes its precision from the FDecimal
                    // column of the same row. For that reason QryString must keep selecting
                    // FDecimal.
                    add_field.DecimalControlFieldName = "FDecimal";
                    fieldList.Add(add_field);
                }
                return fieldList;
            }
        }

        protected override string QryString
        {
            get
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // FGOrder from the base class comes first and has no leading comma. That is why
                // every later column is appended with a comma in front of it.
                sqlBuilder.Append(FGOrder);
                sqlBuilder.Append(",FOrgName");
                sqlBuilder.Append(",FFoodNo");
                sqlBuilder.Append(",FFoodName");
                sqlBuilder.Append(",FKindName");
                sqlBuilder.Append(",FDeptNo");
                sqlBuilder.Append(",FDeptName");
                // SQL Server style 11 turns the date into yy/mm/dd text. The header therefore
                // declares FShopDay as Sqlvarchar, not as a date.
                sqlBuilder.Append(",CONVERT(varchar(100),FShopDay,11) FShopDay");
                sqlBuilder.Append(",FBillID");
                sqlBuilder.Append(",FBillNo");
                sqlBuilder.Append(",FFloorNo");
                sqlBuilder.Append(",FFloorName");
                sqlBuilder.Append(",FRoomNo");
                sqlBuilder.Append(",FRoomName");
                sqlBuilder.Append(",FPrice");
                sqlBuilder.Append(",FOrderENo");
                sqlBuilder.Append(",FOrderEName");
                sqlBuilder.Append(",FOrderTime");
                // Style 8 renders the time difference as hh:mi:ss text. The column keeps the same
                // alias so it still matches its header key.
                sqlBuilder.Append(",CONVERT(varchar(100),FOrderCauseDiffTime,8) FOrderCauseDiffTime");
                sqlBuilder.Append(",FCauseENo");
                sqlBuilder.Append(",FCauseEName");
                sqlBuilder.Append(",FCauseTime");
                sqlBuilder.Append(",FCauseName");
                sqlBuilder.Append(",FCauseQty");
                sqlBuilder.Append(",FCauseAmt");
                sqlBuilder.Append(",FFreeENo");
                sqlBuilder.Append(",FFreeEName");
                sqlBuilder.Append(",FFreeTime");
                sqlBuilder.Append(",CONVERT(varchar(100),FOrderFreeDiffTime,8) FOrderFreeDiffTime");
                sqlBuilder.Append(",FFreeName");
                sqlBuilder.Append(",FFreeQty");
                sqlBuilder.Append(",FFreeAmt");
                sqlBuilder.Append(",FDecimal");
                return sqlBuilder.ToString();
            }
        }

        /// <summary>
        /// Three sources are tried in order. A drill-down from the refund bill report comes first,
        /// then a drill-down from any parent report that has a quick filter, and last the report's
        /// own filter fields.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            //获取其他报表显示此报表时sql条件
            FilterParameter pf = filter.GetParentReportFilter();
            // A refund-bill parent is checked before the quick-filter case. Such a parent never
            // reaches the next branch, even when it has a quick filter.
            if (pf != null && pf.SchemeEntity.FormID == "JALMEREN_POS_RefundBillRpt")
            {
                Dictionary<string, object> row = filter.GetParentReportCurrentRow();
                // The organisation, business day and bill ID of the parent's selected row are
                // joined with AND, which narrows the report to that single bill.
                string qtyFilterString = string.Format("{0} And {1} and {2}", this.GetSingleByKey(row, "FORGID"), this.GetSingleByKey(row, "FShopDay"), this.GetSingleByKey(row, "FBillID"));

                // The custom parameters are cleared before the drill-down condition is returned.
                filter.CustomParams.Clear();
                return qtyFilterString;
            }
            if (pf != null && !string.IsNullOrWhiteSpace(pf.QuickFilterString))
            {
                Dictionary<string, object> row = filter.GetParentReportCurrentRow();
                // The parent's quick filter is kept, and the row's organisation and food number
                // are ANDed onto it. The result shows the free lines behind that one food in the
                // parent row.
                string qtyFilterString = string.Format("{0} And {1} and {2}", pf.QuickFilterString, this.GetSingleByKey(row, "ForgID"), this.GetSingleByKey(row, "FFoodNo"));

                filter.CustomParams.Clear();
                return qtyFilterString;
            }

            // These three lists run in parallel and are matched by index, with 13 entries each.
            // For example, index 1 compares FBeginDate to FShopDay with GreaterThanEqualTo. Index
            // 4 compares "FEndFloorId,Number" to FFloorNO with NumberLessThanEqualTo. Adding an
            // entry to one list means adding one at the same position in the other two.
            List<string> filterList = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginFloorId,Number", "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FBeginFoodDeptId,Number", "FEndFoodDeptId,Number", "FBeginFoodKindId,Number", "FEndFoodKindId,Number", "FBeginFoodId,Number", "FEndFoodId,Number" };
            List<string> fieldList = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FFloorNO", "FFloorNO", "FRoomNO", "FRoomNO", "FDeptNO", "FDeptNO", "FKindNO", "FKindNO", "FFoodNO", "FFoodNO" };
            List<FieldType> ftOperaterList = new List<FieldType>() { FieldType.EqualTo, FieldType.GreaterThanEqualTo, FieldType.LessThanEqualTo, FieldType.NumberGreaterThanEqualTo, FieldType.NumberLessThanEqualTo, FieldType.NumberGreaterThanEqualTo, FieldType.NumberLessThanEqualTo, FieldType.NumberGreaterThanEqualTo, FieldType.NumberLessThanEqualTo, FieldType.NumberGreaterThanEqualTo, FieldType.NumberLessThanEqualTo, FieldType.NumberGreaterThanEqualTo, FieldType.NumberLessThanEqualTo };
            return this.GetFilterString(filter, filterList, fieldList, ftOperaterList, true);
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterObject = filter.FilterParameter.CustomFilter;

            // When no organisation is chosen, the base titles are returned and no date or range
            // titles are built.
            if (filterObject["FOrgId"] == null || string.IsNullOrWhiteSpace((filterObject["FOrgId"]).ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles reportTitle = new ReportTitles();
            // Dates are only shown when they are non-blank, while the five range titles are always
            // added. Each range is built by GetObjRange from the begin and end fields' Number and
            // Name.
            if (this.GetDataByKey(filterObject, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterObject, "FBeginDate")))
                {
                    // The stored value is parsed with Convert.ToDateTime and shown as a short date
                    // in the server's current culture.
                    reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterObject, "FBeginDate")).ToShortDateString());
                }

                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterObject, "FEndDate")))
                {
                    reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterObject, "FEndDate")).ToShortDateString());
                }
                reportTitle.AddTitle("FFloorRange", this.GetObjRange(filterObject, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                reportTitle.AddTitle("FRoomRange", this.GetObjRange(filterObject, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                reportTitle.AddTitle("FFoodDeptRange", this.GetObjRange(filterObject, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                reportTitle.AddTitle("FFoodKindRange", this.GetObjRange(filterObject, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                reportTitle.AddTitle("FFoodRange", this.GetObjRange(filterObject, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
            }
            return reportTitle;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each header key matches an alias in QryString, and its storage type must match what
            // the query returns. FPrice, FFreeQty and FFreeAmt are SqlDecimal, and FOrderTime and
            // FFreeTime stay SqlDatetime because they are not converted.
            ReportHeader header = new ReportHeader();
            var fields = filter.FilterParameter.ColumnInfo;

            // Captions are wrapped in LocaleValue under the current user's LCID, the same locale
            // that ViewTable passes into the SQL template.
            header.AddChild("FOrgName", new LocaleValue("组织", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFoodNo", new LocaleValue("食品编号", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFoodName", new LocaleValue("食品名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FKindName", new LocaleValue("食品大类", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDeptNo", new LocaleValue("部门编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDeptName", new LocaleValue("部门名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDay", new LocaleValue("营业日期", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBillNo", new LocaleValue("账单编号", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorNo", new LocaleValue("楼层编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorName", new LocaleValue("楼层名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomNo", new LocaleValue("房台编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomName", new LocaleValue("房台名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FPrice", new LocaleValue("食品销售均价", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FOrderENo", new LocaleValue("下单员工编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FOrderEName", new LocaleValue("下单员工名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FOrderTime", new LocaleValue("下单时间", Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FFreeENo", new LocaleValue("赠送员工编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeEName", new LocaleValue("赠送员工名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeTime", new LocaleValue("赠送时间", Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            // This time difference was converted to text in the query, so it is declared varchar
            // here.
            header.AddChild("FOrderFreeDiffTime", new LocaleValue("下单与赠送时间差", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeName", new LocaleValue("赠送原因", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeQty", new LocaleValue("赠送数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeAmt", new LocaleValue("赠送金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // One SUM summary is made for each of the four quantity and amount fields. Each name
            // must match a selected column alias.
            List<SummaryField> list = new List<SummaryField>();
            //报表合计行(赠送数量、赠送金额)，退款账单报表合计行新增(退菜数量、退菜金额)
            string[] amountFields = new string[] { "FCauseQty", "FCauseAmt", "FFreeQty", "FFreeAmt" };
            SummaryField field = null;
            foreach (string amt in amountFields)
            {
                // Only SUM is used, so the total row adds up quantities and amounts and does not
                // average them.
                field = new SummaryField(amt, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(field);
            }
            return list;
        }


        #endregion
    }
}
