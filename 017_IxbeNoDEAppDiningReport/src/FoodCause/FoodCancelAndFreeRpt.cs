/*
 * Builds a server-side report that lists food rows with a cancelled quantity or a free quantity
 * greater than zero. ViewTable wraps the base class's cause query template as a derived table
 * named tmpTbl. QryString picks the columns to read from it. GetFilterString builds the WHERE
 * text, either from the parent report's current row or from the filter form's range parameters.
 * GetReportHeaders sets which of those columns are shown and how they are labelled.
 * DecimalControlList and GetSummaryColumnInfo format and total the numeric columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    /// <summary>
    /// 食品取消\招待明细
    /// </summary>
    [Description("食品取消\\招待明细报表—服务端插件")]
    public class FoodCancelAndFreeRpt : FoodRpt
    {
        protected override string Caption
        {
            get { return "食品取消\\招待明细报表"; }
        }
        protected override string BillKeyFieldName
        {
            get { return "FBillNo"; }
        }
        // 视图表
        protected override string ViewTable
        {
            get
            {
                // The template from CAUSEFORMAT(CauseType.All) is filled in two ways: {0} gets the
                // row condition, which keeps rows with a cancelled or free quantity above zero,
                // and {1} gets the user's locale LCID. The result is wrapped in parentheses and
                // aliased tmpTbl, so QryString and the filter can name its columns directly.
                return String.Format("({0}) tmpTbl", String.Format(CAUSEFORMAT(CauseType.All), "(BF.FCAUSEQTY > 0 OR BF.FFREEQTY > 0)", Context.UserLocale.LCID));
            }
        }
        /// <summary>
        /// 将指定的列做小数位数控制
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Starts from the base list, so any decimal controls the base class defines stay
                // in place and these are added after them.
                List<DecimalControlField> decimalControlFieldList = base.DecimalControlList;
                DecimalControlField dcField = null;
                // 以下是针对金额数量的特殊字段进行控制，
                // 如果新添加了字段有特殊的小数位数控制，可写在以下代码后面
                List<String> fieldNames = new List<string>()
                {
                    "FPrice",
                    "FCauseQty",
                    "FCauseAmt",
                    "FFreeQty",
                    "FFreeAmt"
                };
                // Each listed column takes its number of decimal places from the same row's
                // FDecimal value. This is why QryString must keep selecting FDecimal; without it
                // these five columns have no precision source.
                foreach (String fieldName in fieldNames)
                {
                    dcField = new DecimalControlField();
                    dcField.ByDecimalControlFieldName = fieldName;
                    dcField.DecimalControlFieldName = "FDecimal";
                    decimalControlFieldList.Add(dcField);
                }
                return decimalControlFieldList;
            }
        }
        protected override string QryString
        {
            // The aliases here must match the keys used in GetReportHeaders and
            // GetSummaryColumnInfo. FGOrder comes from the base class and is appended first, with
            // no leading comma. The other columns are read from tmpTbl. FBillID and FDecimal are
            // selected but have no header.
            get
            {
                // 替换查询列表数据语句
                var strSql = new StringBuilder();
                // 取到序列号
                strSql.Append(FGOrder);
                // 组织
                strSql.Append(",FOrgName");
                // 食品编号
                strSql.Append(",FFoodNo");
                // 食品名称
                strSql.Append(",FFoodName");
                // 食品类别
                strSql.Append(",FKindName");
                // 部门编码
                strSql.Append(",FDeptNo");
                // 部门名称
                strSql.Append(",FDeptName");
                // 营业日期
                strSql.Append(",CONVERT(varchar(100),FShopDay,11) FShopDay");
                // 账单ID
                strSql.Append(",FBillID");
                // 账单编号
                strSql.Append(",FBillNo");
                // 楼层编码
                strSql.Append(",FFloorNo");
                // 楼层名称
                strSql.Append(",FFloorName");
                // 房台编码
                strSql.Append(",FRoomNo");
                // 房台名称
                strSql.Append(",FRoomName");
                // 平均单价
                strSql.Append(",FPrice");				
                // 下单员工编码
                strSql.Append(",FOrderENo");
                // 下单员工名称
                strSql.Append(",FOrderEName");
                // 下单时间
                strSql.Append(",FOrderTime");
                // 下单与取消时间差
                strSql.Append(",CONVERT(varchar(100),FOrderCauseDiffTime,8) FOrderCauseDiffTime");
                // 取消员工编码
                strSql.Append(",FCauseENo");
                // 取消员工名称
                strSql.Append(",FCauseEName");
                // 取消时间
                strSql.Append(",FCauseTime");
                // 取消原因
                strSql.Append(",FCauseName");
                // 取消数量
                strSql.Append(",FCauseQty");
                // 取消金额
                strSql.Append(",FCauseAmt");
                // 招待员工编码
                strSql.Append(",FFreeENo");
                // 招待员工名称
                strSql.Append(",FFreeEName");
                // 招待时间
                strSql.Append(",FFreeTime");
                // 下单与招待时间差
                strSql.Append(",CONVERT(varchar(100),FOrderFreeDiffTime,8) FOrderFreeDiffTime");
                // 招待原因
                strSql.Append(",FFreeName");
                // 招待数量
                strSql.Append(",FFreeQty");
                // 招待金额
                strSql.Append(",FFreeAmt");
                // 小数位数控制
                strSql.Append(",FDecimal");
                // CONVERT style 11 turns FShopDay into yy/mm/dd text, e.g. 24/03/05. Style 8 turns
                // the two time differences into hh:mi:ss text, e.g. 00:12:30. That is why
                // GetReportHeaders types these three columns as varchar.
                return strSql.ToString();
            }
        }

        /// <summary>
        /// Gives the WHERE text in one of three ways, checked in order: a drill-down from the
        /// refund bill report, then a drill-down from a parent report that has a quick filter, and
        /// otherwise the ranges from this report's own filter form.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            var reportFilter = filter.GetParentReportFilter();
            if (reportFilter != null)
            {
                // When opened from the refund bill report, the results are limited to the org,
                // business day and bill of the parent's current row. The three parts from
                // GetSingleByKey are joined with And, so each must already be a complete
                // condition.
                if (reportFilter.SchemeEntity.FormID == "JALMEREN_POS_RefundBillRpt")
                {
                    var dictionary = filter.GetParentReportCurrentRow();
                    var fOrgId = this.GetSingleByKey(dictionary, "FORGID");
                    var fShopDay = this.GetSingleByKey(dictionary, "FShopDay");
                    var fBillId = this.GetSingleByKey(dictionary, "FBillID");
                    var where = string.Format("{0} And {1} and {2}", fOrgId, fShopDay, fBillId);
                    filter.CustomParams.Clear();

                    return where;
                }

                // For any other parent report with a quick filter, the parent's filter is kept and
                // narrowed to the current row's org and food number. The org key here is spelled
                // ForgID, which differs in case from the FORGID used above.
                if (!string.IsNullOrWhiteSpace(reportFilter.QuickFilterString))
                {
                    //寻找上级表单、当前行的主键，如果有其他的，要用相应的SQL操作来获取
                    var dictionary = filter.GetParentReportCurrentRow();
                    var fOrgId = this.GetSingleByKey(dictionary, "ForgID");
                    var fFoodNo = this.GetSingleByKey(dictionary, "FFoodNo");
                    string where = string.Format("{0} And {1} and {2}", reportFilter.QuickFilterString, fOrgId, fFoodNo);
                    filter.CustomParams.Clear();

                    return where;
                }
            }

            // 参数集
            var paramters = new List<string>()
            {
                "FOrgId",
                "FBeginDate",
                "FEndDate",
                "FBeginFloorId,Number",
                "FEndFloorId,Number",
                "FBeginRoomId,Number",
                "FEndRoomId,Number",
                "FBeginFoodDeptId,Number",
                "FEndFoodDeptId,Number",
                "FBeginFoodKindId,Number",
                "FEndFoodKindId,Number",
                "FBeginFoodId,Number",
                "FEndFoodId,Number",
            };
            // 查询字段集
            var fields = new List<string>()
            {
                "FOrgId",
                "FShopDay",
                "FShopDay",
                "FFloorNO",
                "FFloorNO",
                "FRoomNO",
                "FRoomNO",
                "FDeptNO",
                "FDeptNO",
                "FKindNO",
                "FKindNO",
                "FFoodNO",
                "FFoodNO"
            };
            // 查询字段类型集
            var fieldTypes = new List<FieldType>()
            {
                FieldType.Normal, //部门
                FieldType.GtEq, //开始营业日期
                FieldType.LtEq, //结束营业日期
                FieldType.NumberGtEq, //开始楼层
                FieldType.NumberLtEq, //结束楼层
                FieldType.NumberGtEq, //开始房台
                FieldType.NumberLtEq, //结束房台
                FieldType.NumberGtEq, //开始部门
                FieldType.NumberLtEq, //结束部门
                FieldType.NumberGtEq, //开始食品类别
                FieldType.NumberLtEq, //结束食品类别
                FieldType.NumberGtEq, //开始食品
                FieldType.NumberLtEq //结束食品
            };
            // The three lists are matched by index and must stay the same length and order (13
            // entries each). Parameter i is compared against field i using operator i. For
            // example, FBeginDate gives FShopDay >= the start date, and "FBeginFloorId,Number"
            // gives FFloorNO >= the Number of the chosen start floor.
            return this.GetFilterString(filter, paramters, fields, fieldTypes, true);
        }
        /// <summary>
        /// 设置查询页面头部
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // If no organization is chosen in the custom filter, the base titles are returned and
            // no range titles are built.
            DynamicObject filterParameter = filter.FilterParameter.CustomFilter;
            if (filterParameter["FOrgId"] == null || string.IsNullOrWhiteSpace(filterParameter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            // 新建表头
            var titles = new ReportTitles();
            // 取基本参数
            if (this.GetDataByKey(filterParameter, "FOrgId").Length > 0)
            {
                // The date titles are added only when a date is set. Convert.ToDateTime and
                // ToShortDateString use the current thread culture, so the date format depends on
                // the server's culture.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterParameter, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterParameter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterParameter, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterParameter, "FEndDate")).ToShortDateString());
                }
                // Each range title is built by GetObjRange from the begin and end base-data
                // objects, using their Number and Name properties. The five ranges match the
                // floor, room, department, category and food ranges applied in GetFilterString.
                titles.AddTitle("FFloorRange", this.GetObjRange(filterParameter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                titles.AddTitle("FRoomRange", this.GetObjRange(filterParameter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                titles.AddTitle("FFoodDeptRange", this.GetObjRange(filterParameter, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                titles.AddTitle("FFoodKindRange", this.GetObjRange(filterParameter, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                titles.AddTitle("FFoodRange", this.GetObjRange(filterParameter, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
            }
            return titles;
        }
        /// <summary>
        /// 设置列表显示列及列名
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys must be aliases selected in QryString. FGOrder, FBillID and FDecimal are
            // left out, so they stay hidden. Columns appear in the order they are added here, so
            // cancel time comes before the order-to-cancel gap even though QryString selects them
            // the other way round. Each caption is a LocaleValue for the user's LCID.
            var header = new ReportHeader();
            header.AddChild("FOrgName", new LocaleValue("组织机构", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFoodNo", new LocaleValue("食品编号", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFoodName", new LocaleValue("食品名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FKindName", new LocaleValue("食品类别", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDeptNo", new LocaleValue("部门编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDeptName", new LocaleValue("部门名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDay", new LocaleValue("营业日期", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBillNo", new LocaleValue("账单编号", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorNo", new LocaleValue("楼层编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorName", new LocaleValue("楼层名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomNo", new LocaleValue("房台编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomName", new LocaleValue("房台名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FPrice", new LocaleValue("平均单价", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FOrderENo", new LocaleValue("下单员工编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FOrderEName", new LocaleValue("下单员工名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FOrderTime", new LocaleValue("下单时间", Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FCauseENo", new LocaleValue("取消员工编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCauseEName", new LocaleValue("取消员工名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCauseTime", new LocaleValue("取消时间", Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FOrderCauseDiffTime", new LocaleValue("下单与取消时间差", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCauseName", new LocaleValue("取消原因", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCauseQty", new LocaleValue("取消数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCauseAmt", new LocaleValue("取消金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeENo", new LocaleValue("招待员工编码", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeEName", new LocaleValue("招待员工名称", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeTime", new LocaleValue("招待时间", Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FOrderFreeDiffTime", new LocaleValue("下单与招待时间差", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeName", new LocaleValue("招待原因", Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFreeQty", new LocaleValue("招待数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFreeAmt", new LocaleValue("招待金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }
        /// <summary>
        /// 合计列
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only the cancelled and free quantity and amount columns get a SUM total. FPrice is
            // not totalled.
            var result = new List<SummaryField>();
            var lists = new string[] {
                "FCauseQty", "FCauseAmt", "FFreeQty", "FFreeAmt"
            };
            SummaryField sumfield = null;
            foreach (var item in lists)
            {
                sumfield = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                result.Add(sumfield);
            }
            return result;
        }
    }
}
