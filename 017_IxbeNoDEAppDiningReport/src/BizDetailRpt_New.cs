/*
 * Builds a per-bill dining business detail report on top of BizRpt_New. QryString supplies the
 * select list for each bill, including derived amounts and one column per entry in
 * CrossBlncTypeInfo.Item1. GetFilterString turns either a drill-down parent row or the user's
 * custom filter into a condition. The same CrossBlncTypeInfo.Item1 list is walked again for
 * headers, decimal precision and summary fields, so those dynamic columns line up everywhere.
 * After the base class fills the temp table, GetReportData recomputes the per-bill ratios and
 * renumbers rows, and GetSummaryColumsSQL totals the ratio columns as ratios of sums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using System.ComponentModel;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 业务明细报表
    /// </summary>
    [Description("营业明细报表—服务端插件（新）")]
    public class BizDetailRpt_New : BizRpt_New
    {
        /// <summary>
        /// The report title comes from the resource table, so it follows the user's language.
        /// </summary>
        protected override string Caption
        {
            get { return ResManager.LoadKDString("营业明细报表", "016032000000622", SubSystemType.TALNOVEL); }
        }

        /// <summary>
        /// Names the column the base report uses as the bill key; FBillID is also selected in
        /// QryString and is the last key of DefaultOrder.
        /// </summary>
        protected override string BillKeyFieldName
        {
            get { return "FBillID"; }
        }

        /// <summary>
        /// 营业查询账单——所有台位子SQL
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The list starts with a literal 0 aliased by the name held in FGOrder, so every
                // row carries that column with value zero.
                sb.AppendFormat("0 {0}", FGOrder);
                sb.Append(",FOrgID");
                sb.Append(",FOrgNumber");
                sb.Append(",FOrgName");
                sb.Append(",FShopDay");
                // Pads the month to two digits, e.g. March gives '03' and December gives '12', so
                // the text sorts in calendar order.
                sb.Append(",RIGHT('00'+CAST(MONTH(FShopDay) AS VARCHAR(2)),2) as FMONTH");
                // Maps the weekday number to a Chinese day character; treating 1 as Sunday matches
                // SQL Server's default DATEFIRST of 7.
                sb.Append(",case datepart(weekday, FShopDay) when 1 then '日' when 2 then '一' when 3 then '二' when 4 then '三' when 5 then '四' when 6 then '五' when 7 then '六' end FDateName");
                sb.Append(",FTimePeriodName");
                sb.Append(",FBillID");
                sb.Append(",FBillNO");
                sb.Append(",FFloorNo");
                sb.Append(",FFloorName");
                sb.Append(",FRoomNo");
                sb.Append(",FRoomName");
                sb.Append(",FRoomTypeNo");
                sb.Append(",FRoomTypeName");
                sb.Append(",FCookerName");
                sb.Append(",FPersonNum");
                sb.Append(",FActionTime,FDoneTime");
                // The open time is selected a second time as FStartDate, which is the column the
                // header shows as the opening date.
                sb.Append(",FActionTime FStartDate");
                // Keeps only the first eight characters, so a time text such as '18:05:33.123'
                // becomes '18:05:33'.
                sb.Append(",left(FActionTimeTime,8) FActionTimeTime");
                sb.Append(",left(FDoneTimeTime,8) FDoneTimeTime");
                sb.Append(",FUSERID");
                sb.Append(",FUSERNO");
                sb.Append(",FUserName");
                // FTotal is selected twice, once under the alias FTotalAmt, so both names exist
                // for headers, precision and totals.
                sb.Append(",FTotal FTotalAmt");
                sb.Append(",FTotal");
                sb.Append(",FFoodDiscAmt");
                sb.Append(",FSchemeDeductedAmt");
                // Difference between order amount and total, e.g. 120 - 100 gives 20.
                sb.Append(",FOrderAmt-FTotal FOrderMTotal");
                sb.Append(",FOrderAmt");
                sb.Append(",FServAmt");
                sb.Append(",FRoomAmt");
                // The output FDiscAmt folds three discount parts into one, e.g. 10 + 5 + 3 gives
                // 18; the raw FDiscAmt is still read inside the expression.
                sb.Append(",(FDiscAmt+FDiscPerAmt+FSchemeDeductedAmt) FDiscAmt");
                sb.Append(",FDiscPerAmt");
                sb.Append(",FDiscPercent");
                sb.Append(",FDiscCouponAmt");
                sb.Append(",FDiscCouponAmtDisplay");
                // Inside one select list SQL cannot see aliases, so FDiscAmt here is the raw
                // column and not the combined value above. Example: order 100, service 10, room 0,
                // discounts 5 and 0, coupon 5 give 100; a bill of 98 yields -2.
                sb.Append(",(FBillAmt-(FOrderAmt+FServAmt+FRoomAmt-FDiscAmt-FDiscPerAmt-FDiscCouponAmt)) FBillMTotal");
                sb.Append(",FBillAmt");
                sb.Append(",FDebit");
                sb.Append(",FCredit");
                sb.Append(",FRealAmt");
                sb.Append(",FCashAmt");
                // Adds one column per settlement entry, using Item2 as the column name (Item1 is
                // its caption in GetReportHeaders). Header, precision and summary code walk the
                // same list, so the lists stay in step.
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    sb.AppendFormat(",{0}", item.Item2);
                }
                // The real amount is selected again as the settlement-total column.
                sb.Append(",FRealAmt FblncTotalAmt");
                sb.Append(",FInvAmt");
                sb.Append(",FTakingAmt");
                sb.Append(",FNotTakingAmt");
                // Per-person spend, e.g. 300 over 4 people gives 75; zero people gives 0 instead
                // of a division error.
                sb.Append(",Case FPersonNum when 0 then 0 else FBillAmt/FPersonNum end FAvgAmt");
                // Converting the person count to DECIMAL makes this a decimal division, so 6
                // people at 8 seats give 0.75 rather than integer 0. A null or zero seat count
                // gives 0.
                sb.Append(",Case isnull(FTableSeatNum,0) when 0 then 0 else CONVERT(DECIMAL(10),FPersonNum)/FTableSeatNum end FAttendance");
                // FDecimal is the precision column that DecimalControlList points every amount
                // column at.
                sb.Append(",FDecimal");
                // A null seat count becomes 0, so the per-row zero check in GetReportData and the
                // summed seat count in the totals get a number.
                sb.Append(",isnull( FTableSeatNum,0) FTableSeatNum ");
                sb.Append(",FTAXAMOUNT");
                sb.Append(",TaxNotBillAmt");
                sb.Append(",TaxNotOrderAmt");
                sb.Append(",TaxNotServAmt");
                sb.Append(",FObjNote");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Has two paths: a drill-down from a parent report builds its condition from the clicked
        /// row, and the normal path maps the custom filter through three parallel lists.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            #region 跳转过滤条件

            // A non-null parent filter means this report was opened by drilling into a row of
            // another report.
            FilterParameter parentReportFilter = filter.GetParentReportFilter();

            if (parentReportFilter != null)//跳转过滤条件
            {
                // Drill-down rows are shown ungrouped. The next line renames the quick filter's
                // columns (FOrgNo to FOrgNumber, FShopID to FOrgID) to match this report's column
                // names.
                filter.FilterParameter.GroupbyString = "";                      //跳转时 不要分组
                //跳转过滤替换
                filter.FilterParameter.QuickFilterString = filter.FilterParameter.QuickFilterString.Replace("FOrgNo", "FOrgNumber").Replace("FShopID", "FOrgID");

                Dictionary<string, object> parentCurrentRow = filter.GetParentReportCurrentRow();
                // Each GetSingleByKey call gives a condition fragment taken from the parent row
                // for organization and business day. The quick filter, if present, is appended
                // with a leading "and".
                string result = string.Format("{0}  and {1} {2}"
                                              , this.GetSingleByKey(parentCurrentRow, "FOrgID")
                                              , this.GetSingleByKey(parentCurrentRow, "FShopDay")
                                              , string.IsNullOrEmpty(filter.FilterParameter.QuickFilterString) ? "" : string.Format(" and {0}", filter.FilterParameter.QuickFilterString)
                                              );
                // Custom params are cleared. The custom filter is then set to the parent row's
                // organization and a one-day range, so GetReportTitles shows the drill-down scope.
                // The parent row must contain FOrgID and FShopDay, or the dictionary lookup
                // throws.
                filter.CustomParams.Clear();
                filter.FilterParameter.CustomFilter["FOrgId"] = parentCurrentRow["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = parentCurrentRow["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = parentCurrentRow["FShopDay"];

                return result;
            }

            #endregion 跳转过滤条件

            //普通级显示查询
            string strSql = " ";

            DynamicObject CustomFilter = filter.FilterParameter.CustomFilter;

            // KeyMap, FielMap and FieldTypeMap are matched by position and each holds ten entries.
            // For example, index 1 maps FBeginDate to FShopDay as a begin date and index 2 maps
            // FEndDate to FShopDay as an end date. A ",Number" or ",FNumber" suffix names the
            // sub-field read from the chosen object. Adding a filter means adding one entry to
            // each list at the same index.
            List<string> KeyMap = new List<string>()
                {
                    "FOrgId","FBeginDate","FEndDate",
                  "FActionTimeTimeFrom","FActionTimeTimeTo",
                  "FBeginPeriodId,Number",
                  "FBeginFloorId,Number","FBeginUserId,FNumber",
                  "FBeginBillId","FMulBillSource,FNumber",
                };
            List<string> FielMap = new List<string>()
                {                    
                    "FOrgId","FShopDay","FShopDay",
                  "FActionTimeTime","FActionTimeTime",
                  "FTimePeriodNo","FFloorNO","FUSERNO","FBillNO","FSOURCENO",};
            List<FieldType> FieldTypeMap = new List<FieldType>()
                {
                    FieldType.FIELD_DYNAMICOBJECT,FieldType.FIELD_BEGINDATE,FieldType.FIELD_ENDDATE,
                  FieldType.FIELD_BEGINTIME,FieldType.FIELD_ENDTIME,
                  FieldType.FIELD_DYNAMICOBJECT,FieldType.FIELD_DYNAMICOBJECT,FieldType.FIELD_DYNAMICOBJECT,
                  FieldType.FILED_ENUM,FieldType.FIELD_DYNAMICOBJECT,
                };

            // The overload inherited from the base class turns the three lists into the condition
            // string.
            strSql = this.GetFilterString(filter, KeyMap, FielMap, FieldTypeMap, true);

            return strSql;
        }
        /// <summary>
        /// Takes the base list and adds one entry per amount column, with FDecimal as that column's
        /// precision source. Person and seat counts are left out, while the ratio columns FAvgAmt
        /// and FAttendance are included.
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                List<DecimalControlField> fields = base.DecimalControlList;
                DecimalControlField field = null;

                List<string> lstStrFiels = new List<string>() { "FTotal", "FSchemeDeductedAmt", "FTotalAmt", "FOrderMTotal", "FOrderAmt", "FServAmt", "FRoomAmt", "FDiscAmt", "FDiscPerAmt", "FDiscCouponAmt", "FDiscCouponAmtDisplay", "FBillMTotal", "FBillAmt", "FDebit", "FCredit", "FRealAmt", "FCashAmt", "FInvAmt", "FTakingAmt", "FNotTakingAmt", "FblncTotalAmt", "FAvgAmt", "FAttendance", "FFoodDiscAmt", "FTAXAMOUNT", "TaxNotBillAmt", "TaxNotOrderAmt", "TaxNotServAmt" };
                foreach (var item in lstStrFiels)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = item;
                    field.DecimalControlFieldName = "FDecimal";
                    fields.Add(field);
                }
                // The dynamic settlement columns get the same precision rule, keyed by their Item2
                // column name.
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = item.Item2;
                    field.DecimalControlFieldName = "FDecimal";
                    fields.Add(field);
                }
                return fields;
            }
        }

        #region 报表信息：表格查询信息
        /// <summary>
        /// Without an organization in the custom filter the base titles are returned unchanged.
        /// Otherwise, titles for the date range, time range, floor, period, bill, cashier and bill
        /// source are built from the filter.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // A missing value and a blank value both count as "no organization chosen".
            if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles reportTitles = new ReportTitles();
            #region 过滤条件
            //组织
            if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                // A date title is added only when that date is set. It is shown in the current
                // culture's short date format.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                {
                    reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                }

                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                {
                    reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                }

                //时间
                reportTitles.AddTitle("FActionTimeRange", this.GetTimeRange(customFilter, "FActionTimeTimeFrom", "FActionTimeTimeTo"));
                //楼层
                reportTitles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                //市段
                reportTitles.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));
                //账单
                reportTitles.AddTitle("FBillRange", this.GetEnmString(filter, "FBeginBillId"));
                //收银员
                reportTitles.AddTitle("FUserRange", this.GetMulFilterString(filter, "FBeginUserId"));
                //账单来源
                reportTitles.AddTitle("FMulBillSourceRange", this.GetMulFilterAssistString(filter, "FMulBillSource"));
            }

            #endregion 过滤条件

            // With the organization path taken this holds only the titles added above and none
            // from the base class.
            return reportTitles;
        }

        #endregion 报表信息：表格查询信息

        #region 数据：业务报表临时表

        /// <summary>
        /// Sorting on FDateName would order by the weekday character, so it is swapped for the
        /// numeric weekday of FShopDay, Sunday 1 through Saturday 7. The swap must run before the
        /// base call, which builds the SQL from SortString. Only "FDateName " with a trailing space
        /// matches, e.g. "FDateName ASC".
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //本方法主要用于获取报表数据，并且创建临时表存储，返回临时表的名称

            //修改日期排序，使用星期几的乱码1、2、3、4、5、6转换成日期顺序的乱码
            filter.FilterParameter.SortString = filter.FilterParameter.SortString.Replace("FDateName ", "Datepart(DW, FShopDay) ");

            base.BuilderReportSqlAndTempTable(filter, tableName); //动态创建临时表，并循环将数据插入到临时表
        }
        #endregion
        #region 报表信息：表格表头
        /// <summary>
        /// The order of AddChild calls is the column order on screen. Columns selected in QryString
        /// but not added here, such as FDecimal or FTableSeatNum, get no header of their own.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FOrgNumber", new LocaleValue(ResManager.LoadKDString("组织编号", "016032000000621", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织名称", "016032000000622", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000623", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FMONTH", new LocaleValue(ResManager.LoadKDString("月份", "016032000000624", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDateName", new LocaleValue(ResManager.LoadKDString("星期", "016032000000625", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            //市段
            header.AddChild("FTimePeriodName", new LocaleValue(ResManager.LoadKDString("市段", "016032000000626", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FBillNO", new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorNo", new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomNo", new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FRoomTypeName", new LocaleValue(ResManager.LoadKDString("房台类型", "016032000000731", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            //厨师
            header.AddChild("FCookerName", new LocaleValue(ResManager.LoadKDString("厨师", "016032000000632", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FPersonNum", new LocaleValue(ResManager.LoadKDString("人数", "016032000000633", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FStartDate", new LocaleValue(ResManager.LoadKDString("开台日期", "016032000000634", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FActionTimeTime", new LocaleValue(ResManager.LoadKDString("开台时间", "016032000000635", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDoneTimeTime", new LocaleValue(ResManager.LoadKDString("结帐时间", "016032000000636", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserNO", new LocaleValue(ResManager.LoadKDString("收银员编号", "016032000000637", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FUserName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016032000000638", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            //食品
            header.AddChild("FOrderAmt", new LocaleValue(ResManager.LoadKDString("原价食品金额", "016032000000641", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FServAmt", new LocaleValue(ResManager.LoadKDString("服务费", "016032000000642", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRoomAmt", new LocaleValue(ResManager.LoadKDString("房费", "016032000000643", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //优惠
            header.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016032000000644", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("结账金额", "016032000000648", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //实付金额
            header.AddChild("FDebit", new LocaleValue(ResManager.LoadKDString("客付金额", "016032000000649", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016032000000650", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //开票金额
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("开票金额", "016032000000653", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //营收金额
            header.AddChild("FTakingAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016032000000654", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //非营收金额
            header.AddChild("FNotTakingAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016032000000655", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //人均消费
            header.AddChild("FAvgAmt", new LocaleValue(ResManager.LoadKDString("人均消费", "016032000000663", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //上座率
            header.AddChild("FAttendance", new LocaleValue(ResManager.LoadKDString("上座率", "016032000000671", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            //转台日志
            header.AddChild("FObjNote", new LocaleValue(ResManager.LoadKDString("转台日志", "016032000000660", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            // Settlement columns are captioned with Item1 and placed after the transfer log and
            // before the settlement total.
            foreach (Tuple<string, string> item in CrossBlncTypeInfo.Item1)
            {
                header.AddChild(item.Item2, new LocaleValue(item.Item1, Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            header.AddChild("FblncTotalAmt", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016032000000658", SubSystemType.TALNOVEL), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        #endregion

        /// <summary>
        /// Rows sort by organization, then business day, then bill unless another order is given.
        /// </summary>
        public BizDetailRpt_New()
        {
            DefaultOrder = "FOrgID,FShopDay,FBillID";
        }

       

        /// <summary>
        /// 当账单是当天结束或跨日开启时，会出现一个账单一方式多条的情况，在分组合并序号时，这种情况需要重排一次序号
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {          
            string subGroupName = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string groupName = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            //表格数据          
            DataTable dt = base.GetReportData(tablename,filter);
            DataTable resultTable = dt.Clone();

            if (dt == null || dt.Rows.Count == 0)
            {
                return dt ;
            }

            // Rows are taken sorted ascending by the identity field, so the renumbering below
            // keeps that order.
            DataRow[] dataRows = dt.Select("", base.ReportProperty.IdentityFieldName);

            if (!dt.Columns.Contains(subGroupName))
            {
                subGroupName = "";
            }

            for (int i = 0; i < dataRows.Length; i++)
            {
                // For rows with identity 1 or more, the ratios are recomputed from that row's own
                // values, e.g. 450 over 6 people gives 75 and 6 over 8 seats gives 0.75. A zero
                // divisor gives 0. FPersonNum, FBillAmt and FTableSeatNum must not be null, or
                // Convert.ToDecimal throws.
                if (Convert.ToInt32(dataRows[i][base.ReportProperty.IdentityFieldName]) >= 1) //重新计算平均消费/人和上座率
                {
                    dataRows[i]["FAvgAmt"] = (System.Convert.ToDecimal(dataRows[i]["FPersonNum"]) == 0 ? 0 :(Convert.ToDecimal(dataRows[i]["FBillAmt"]) / Convert.ToDecimal(dataRows[i]["FPersonNum"])));
                    dataRows[i]["FAttendance"]=(Convert.ToDecimal(dataRows[i]["FTableSeatNum"]) == 0 ? 0 : (Convert.ToDecimal(dataRows[i]["FPersonNum"]) / Convert.ToDecimal(dataRows[i]["FTableSeatNum"])));
                }
            }
            //处理完重排序
            long ReportRowsID = 1;
            // Identities are rewritten as 1..n in sorted order, e.g. 3, 5, 9 become 1, 2, 3. Rows
            // are imported into a clone of the table, so the result keeps the same columns.
            foreach (DataRow item in dataRows)
            {
                item[base.ReportProperty.IdentityFieldName] = ReportRowsID;
                resultTable.ImportRow(item);
                ReportRowsID++;
            }
            return resultTable;
        }

        /// <summary>
        /// 默认gr*合计的所有取和，显示不需要处理的表达进行处理。如平均值
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds a comma-separated list of aggregate expressions, one per summary field, each
            // aliased with the field key.
            StringBuilder sumSql = new StringBuilder();
            foreach (SummaryField item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    case BOSEnums.Enu_SummaryType.PRIVATESQL:
                        // The total row uses a ratio of sums, not a sum of per-bill ratios. Bills
                        // of 300 for 4 people and 100 for 2 people give 400/6 ≈ 66.67, not 75 +
                        // 50. A PRIVATESQL key other than these two adds nothing.
                        if (item.Key == "FAvgAmt")
                        {
                            sumSql.AppendFormat("case when isnull(sum(FPersonNum),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FPersonNum),0) end AS {0}", item.Key);
                            sumSql.Append(",");
                        }
                        else if (item.Key == "FAttendance")
                        { 
                            // Both sums are converted to DECIMAL(8,2) before dividing so the
                            // attendance ratio keeps its fraction; zero total seats give 0.
                            sumSql.AppendFormat("case when isnull(sum(FTableSeatNum),0) = 0 then 0 else isnull(CONVERT(DECIMAL(8,2),sum(FPersonNum)),0)/ isnull(CONVERT(DECIMAL(8,2),sum(FTableSeatNum)),0) end AS {0}", item.Key);
                            sumSql.Append(",");
                        }
                        break;
                    // Fields of this type get no aggregate expression at all.
                    case BOSEnums.Enu_SummaryType.UNGROUP: //默认不进行计算
                        break;
                    case BOSEnums.Enu_SummaryType.SUM: //SUM
                        sumSql.AppendFormat("SUM({0}) AS {0}", item.Key);
                        sumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.COUNT: //COUNT
                        sumSql.AppendFormat("Count(*) AS {0}", item.Key);
                        sumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MAX: //MAX
                        sumSql.AppendFormat("MAX({0}) AS {0}", item.Key);
                        sumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MIN: //MIN
                        sumSql.AppendFormat("MIN({0}) AS {0}", item.Key);
                        sumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.AVG: //AVG
                        // The average is rounded to 10 decimal places.
                        sumSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", item.Key);
                        sumSql.Append(",");
                        break;
                    default:
                        break;
                }
            }
            // Drops the trailing comma. At least one field must have produced an expression, or
            // the length is 0 and Remove throws.
            sumSql.Remove(sumSql.Length - 1, 1);
            return sumSql.ToString();
        }

        /// <summary>
        /// 合计列的合计方式
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Every fixed amount and count column is summed, each settlement column is summed too,
            // and the two ratio columns are marked PRIVATESQL. GetSummaryColumsSQL turns those
            // PRIVATESQL fields into ratio-of-sums expressions.
            List<SummaryField> lstSummaryField = new List<SummaryField>();

            // FPersonNum and FTableSeatNum are summed as well, so their totals exist for the
            // person and seat counts on the total row.
            string[] sumFields = new string[] { "FPersonNum", "FTotal", "FFoodDiscAmt", "FSchemeDeductedAmt", "FTotalAmt", "FOrderMTotal", "FOrderAmt", "FServAmt", "FRoomAmt", "FDiscAmt", "FDiscPerAmt", "FDiscCouponAmt", "FDiscCouponAmtDisplay", "FBillMTotal", "FBillAmt", "FDebit", "FCredit", "FRealAmt", "FCashAmt", "FInvAmt", "FTakingAmt", "FNotTakingAmt", "FblncTotalAmt", "FTableSeatNum", "FTAXAMOUNT", "TaxNotBillAmt", "TaxNotOrderAmt", "TaxNotServAmt" }; //求和
            string[] sumPrivate = new string[] { "FAvgAmt", "FAttendance" };

            SummaryField summaryField = null;

            foreach (string item in sumFields)
            {
                summaryField = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);
                lstSummaryField.Add(summaryField);
            }
            foreach (Tuple<string, string> item in CrossBlncTypeInfo.Item1)
            {
                summaryField = new SummaryField(item.Item2, BOSEnums.Enu_SummaryType.SUM);
                lstSummaryField.Add(summaryField);
            }
            // Ratio columns are added last, after all summed columns.
            foreach (string item in sumPrivate)
            {
                summaryField = new SummaryField(item, BOSEnums.Enu_SummaryType.PRIVATESQL);
                lstSummaryField.Add(summaryField);
            }
            return lstSummaryField;
        }
    }
}
