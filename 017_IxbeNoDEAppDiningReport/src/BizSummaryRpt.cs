/*
 * Builds a restaurant business summary report with one row per organization and business day, on
 * top of the BizRpt base class. QryString supplies the aggregate SELECT list and GroupByString the
 * matching GROUP BY. GetFilterString turns the filter form, or the parent row when the report is
 * opened by drill-down, into the WHERE condition. GetReportData then recomputes the per-row ratios
 * and renumbers the rows. GetSummaryColumnInfo and GetSummaryColumsSQL define the totals rows,
 * where ratios are rebuilt from summed parts instead of averaged. The dynamic settlement-type
 * columns from CrossBlncTypeInfo are added in step to the headers, the query, decimal control and
 * the totals.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.App.Core;
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using System.Data;
using IxbeNo.DE.Core.Report;
using Enu_SummaryType = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;


namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 饭店营业汇总表
    /// </summary>
    [Description("营业汇总报表—服务端插件")]
    public class BizSummaryRpt : BizRpt
    {

        /// <summary>
        /// Sets the drill-down properties before base.Initialize runs. The detail form is then read
        /// per row from the FDetailReportFormID column, which QryString fills with a constant form
        /// id.
        /// </summary>
        public override void Initialize()
        {
            ReportProperty.DetailReportFormIdFieldName = "FDetailReportFormID";
            ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            base.Initialize();
        }
        /// <summary>
        /// Sorts rows by organization and then by business day unless another order is given; both
        /// are columns produced by QryString.
        /// </summary>
        public BizSummaryRpt()
        {
            DefaultOrder = "FOrgID,FShopDay";
        }


        /// <summary>
        /// Reads MulBlncType from the custom filter into PayWayType only when the report is opened
        /// directly. A drill-down instance has a parent filter and leaves PayWayType as it was.
        /// </summary>
        protected override void GetPayWayStyle(IRptParams filter)
        {
            var parentFilter = filter.GetParentReportFilter();
            if (parentFilter == null)
            {
                PayWayType = filter.FilterParameter.CustomFilter["MulBlncType"].ToString();
            }
        }


        /// <summary>
        /// FDecimal, FTableSeatNumSum and FTableNumSum appear unaggregated in QryString, so they
        /// must also be grouped here. Leaving any of them out would make the SQL invalid. Grouping
        /// by them does not split a day as long as each has one value per organization and day.
        /// </summary>
        protected override string GroupByString
        {
            get
            {
                string groupByString = @"Group by ForgID,FOrgName,FShopDay,FDecimal,FTableSeatNumSum,FTableNumSum";
                return groupByString;
            }
        }
        /// <summary>
        /// Each column key must match an alias produced by QryString, or the column shows no data.
        /// </summary>
        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            Kingdee.BOS.Core.Report.ReportHeader header = new Kingdee.BOS.Core.Report.ReportHeader();
            var para = filter.FilterParameter.ColumnInfo;


            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FDateName", new LocaleValue(ResManager.LoadKDString("星期", "016032000000625", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlVarchar, true);
            header.AddChild("FBillCount", new LocaleValue(ResManager.LoadKDString("账单数（TC）", "016032000000662", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);

            header.AddChild("FPersonNum", new LocaleValue(ResManager.LoadKDString("人数", "016032000000633", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlInt, true);
            header.AddChild("FOrderAmt", new LocaleValue(ResManager.LoadKDString("食品费", "016032000000641", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FServAmt", new LocaleValue(ResManager.LoadKDString("服务费", "016032000000642", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRoomAmt", new LocaleValue(ResManager.LoadKDString("房费", "016032000000643", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("优惠金额", "016032000000644", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("收入金额", "016032000000648", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDebit", new LocaleValue(ResManager.LoadKDString("客付金额", "016032000000649", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016032000000650", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("开票金额", "016032000000653", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTakingAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016032000000654", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNotTakingAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016032000000655", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAvgAmt", new LocaleValue(ResManager.LoadKDString("人均消费", "016032000000663", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSingleAmt", new LocaleValue(ResManager.LoadKDString("单均消费（AC）", "016032000000670", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAttendance", new LocaleValue(ResManager.LoadKDString("上座率", "016032000000671", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FRockOverRate", new LocaleValue(ResManager.LoadKDString("翻台率", "016032000000672", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTakeOutFavourableAmt", new LocaleValue(ResManager.LoadKDString("商家活动支出费", "016032000000683", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTakeOutCommissionAmt", new LocaleValue(ResManager.LoadKDString("平台服务费", "016032000000684", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FZfbsxf", new LocaleValue(ResManager.LoadKDString("支付宝手续费", "016032000000685", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FWxsxf", new LocaleValue(ResManager.LoadKDString("微信手续费", "016032000000686", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // Adds one decimal column per settlement type, in CrossBlncTypeInfo order. Item1 is
            // used as the display caption and Item2 as the column key and SQL alias. These columns
            // sit between the fixed columns and the settlement total.
            foreach (var item in CrossBlncTypeInfo.Item1)
            {
                header.AddChild(item.Item2, new LocaleValue(item.Item1, base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }


            header.AddChild("FblncTotalAmt", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016032000000658", SubSystemType.HLBI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }
        /// <summary>
        /// 报表表头说明区域
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var f = filter.FilterParameter.CustomFilter;
            if (f["FOrgId"] == null || string.IsNullOrWhiteSpace(f["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles title = new ReportTitles();
            if (SysReportBaseServiceExt.GetDataByKey(this, f, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(SysReportBaseServiceExt.GetDataByKey(this, f, "FBeginDate")))
                {
                    // Dates are shown with ToShortDateString, so the text follows the culture of
                    // the running thread. A blank begin or end date adds no title at all.
                    title.AddTitle("FBeginDate", Convert.ToDateTime(SysReportBaseServiceExt.GetDataByKey(this, f, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(SysReportBaseServiceExt.GetDataByKey(this, f, "FEndDate")))
                {
                    title.AddTitle("FEndDate", Convert.ToDateTime(SysReportBaseServiceExt.GetDataByKey(this, f, "FEndDate")).ToShortDateString());
                }
                title.AddTitle("FFloorRange", SysReportBaseServiceExt.GetObjRange(this, f, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                title.AddTitle("FRoomRange", SysReportBaseServiceExt.GetObjRange(this, f, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                title.AddTitle("FPeriodRange", SysReportBaseServiceExt.GetObjRange(this, f, "FBeginPeriodId", "FEndPeriodId", "Number", "Name"));
                title.AddTitle("FInvState", SysReportBaseServiceExt.GetEnmString(this, filter, "FInvState"));
            }
            return title;
        }

        /// <summary>
        /// 过滤参数定制处理
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // On drill-down from a summary row, that row's organization and business day replace
            // the filter values. Begin and end date are both set to FShopDay, so the detail covers
            // that single day.
            var parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null)
            {
                var row = filter.GetParentReportCurrentRow();
                filter.FilterParameter.CustomFilter["FOrgId"] = row["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = row["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = row["FShopDay"];
            }
            // The three lists are aligned by index: the key read from the filter, the column it
            // restricts and how it is applied. For example, index 3 pairs "FBeginPeriodId,Number"
            // with FTimePeriodNo as BEGINRANGE, and index 4 gives the matching ENDRANGE. Adding a
            // condition means adding an entry to all three lists at the same position.
            List<string> keyFieldNames = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginPeriodId,Number", "FEndPeriodId,Number", "FBeginFloorId,Number",
                    "FEndFloorId,Number", "FBeginRoomId,Number", "FEndRoomId,Number", "FInvState"};
            List<string> fieldNames = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FTimePeriodNo", "FTimePeriodNo", "FFloorNO",
                    "FFloorNO", "FRoomNO", "FRoomNO", "FInvState"};
            List<FieldType> filedTypes = new List<FieldType>() { FieldType.OBJECT, FieldType.BEGINDATE, FieldType.ENDDATE, FieldType.BEGINRANGE, FieldType.ENDRANGE, FieldType.BEGINRANGE,
                    FieldType.ENDRANGE, FieldType.BEGINRANGE, FieldType.ENDRANGE, FieldType.OBJECT};
            return this.GetFilterString(filter, keyFieldNames, fieldNames, filedTypes, true);
        }

        /// <summary>
        /// 小数点显示控制
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Extends the base list, so decimal rules defined by BizRpt are kept.
                List<DecimalControlField> decimalControlFields = base.DecimalControlList;
                DecimalControlField decimalControlField = null;
                List<string> fieldNames = new List<string>() {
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
                    "FAvgAmt",
                    "FSingleAmt",
                    "FAttendance",
                    "FRockOverRate",
                    "FblncTotalAmt",
                    "FFoodDiscAmt",
                    "FTAXAMOUNT",
                    "TaxNotBillAmt",
                    "TaxNotOrderAmt",
                     "TaxNotServAmt",
                    "FTakeOutFavourableAmt",
                    "FTakeOutCommissionAmt",
                     "FZfbsxf",
                     "FWxsxf"
                };
                // Each listed amount column takes its display precision from the same row's
                // FDecimal column, which QryString selects and GroupByString groups by.
                foreach (var item in fieldNames)
                {
                    decimalControlField = new DecimalControlField()
                    {
                        ByDecimalControlFieldName = item,
                        DecimalControlFieldName = "FDecimal"
                    };
                    decimalControlFields.Add(decimalControlField);
                }

                // The dynamic settlement columns get the same FDecimal precision as the fixed
                // amount columns.
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    decimalControlField = new DecimalControlField()
                    {
                        ByDecimalControlFieldName = item.Item2,
                        DecimalControlFieldName = "FDecimal"
                    };
                    decimalControlFields.Add(decimalControlField);
                }

                return decimalControlFields;
            }
        }
        /// <summary>
        /// 报表标题
        /// </summary>
        protected override string Caption
        {
            get
            {
                return ResManager.LoadKDString("营业汇总报表", "016032000000661", SubSystemType.HLBI, new object[0]);
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                return "FOrgID";
            }
        }

        protected override string QryString
        {
            get
            {
                // Reads the OptClearReport option of organization 1 on each access of this
                // property. The result chooses how the cash settlement column is summed below.
                var IsClearData = DBUtils.ExecuteScalar<int>(base.Context, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0, new SqlParam[0]);
                StringBuilder sb = new StringBuilder();
                // FGOrder is formatted after a literal 0 as the first item of the SELECT list.
                sb.AppendFormat("0 {0}", FGOrder);
                sb.Append(@",FOrgID");
                sb.Append(",FOrgName");
                sb.Append(@",FShopDay");
                // Maps SQL Server weekday numbers 1 to 7 to one-character weekday names, with 1
                // mapped to Sunday. datepart(weekday) depends on the session's DATEFIRST setting,
                // so a different setting shifts these names. FDateNameIndex keeps the raw number.
                sb.Append(",case datepart(weekday, FShopDay) when 1 then '日' when 2 then '一' when 3 then '二' when 4 then '三' when 5 then '四' when 6 then '五' when 7 then '六' end FDateName");
                sb.Append(",Datepart(DW, FShopDay) FDateNameIndex");
                sb.Append(",Count(*) FBillCount");//账单数
                sb.Append(",Sum(FPersonNum) FPersonNum");//人数
                sb.Append(",Sum(FTotal) FTotal");//账单金额（外面的）
                sb.Append(",Sum(FTotal) FTotalAmt");//账单金额
                sb.Append(",Sum(FFoodDiscAmt) FFoodDiscAmt");//账单菜品折扣金额
                sb.Append(",Sum(FSchemeDeductedAmt) FSchemeDeductedAmt");//促销扣减金额
                // FOrderMTotal is the summed difference between the order amount and FTotal. For
                // example, order 500 and total 450 give 50.
                sb.Append(",Sum(FOrderAmt-FTotal) FOrderMTotal");//菜品总额2
                sb.Append(",Sum(FOrderAmt) FOrderAmt");//菜品总额
                sb.Append(",Sum(FServAmt) FServAmt");//服务费
                sb.Append(",Sum(FRoomAmt) FRoomAmt");//房费
                // The discount column shown is the sum of three discount parts, not FDiscAmt
                // alone. For example, 20 + 15 + 10 gives 45.
                sb.Append(",(Sum(FDiscAmt)+Sum(FDiscPerAmt)+Sum(FSchemeDeductedAmt)) FDiscAmt");//优惠金额（含菜品折扣、整单折扣、促销扣减）
                sb.Append(",Sum(FDiscPerAmt) FDiscPerAmt");//菜品折扣
                sb.Append(",Sum(FDiscCouponAmt) FDiscCouponAmt");//优惠券折扣
                sb.Append(",Sum(FDiscCouponAmtDisplay) FDiscCouponAmtDisplay");//优惠券折扣Display
                // FBillMTotal is the part of the receivable not explained by order, service and
                // room amounts less the three discounts. For example, a bill amount of 300 with
                // 250 + 30 + 20 − 10 − 5 − 5 = 280 gives 20.
                sb.Append(",Sum(FBillAmt-(FOrderAmt+FServAmt+FRoomAmt-FDiscAmt-FDiscPerAmt-FDiscCouponAmt)) FBillMTotal");//应收金额---非营业收入
                sb.Append(",Sum(FBillAmt) FBillAmt");//应收金额
                sb.Append(",Sum(FDebit) FDebit");//客付金额
                sb.Append(",Sum(FCredit) FCredit");//找赎
                sb.Append(",Sum(FRealAmt) FRealAmt");//结账金额
                sb.Append(",Sum(FCashAmt) FCashAmt");//现金实收
                // With the option set to 1, the settlement column whose caption is exactly "现金" is
                // summed as FJDYCashAmt minus change given (FCredit), with nulls counted as 0.
                // Every other settlement column is summed as is. With any other option value, all
                // settlement columns are plain sums of the column named by Item2.
                if (IsClearData == 1)//开启清空设置
                {
                    foreach (var item in CrossBlncTypeInfo.Item1)
                    {
                        if (item.Item1 == "现金")
                        {
                            sb.AppendFormat(",Sum(ISNULL(FJDYCashAmt,0)-ISNULL(FCredit,0)) {0}", item.Item2);
                        }
                        else
                        {
                            sb.AppendFormat(",Sum({0}) {0}", item.Item2);
                        }
                    }
                }
                else
                {
                    foreach (var item in CrossBlncTypeInfo.Item1)
                    {
                        sb.AppendFormat(",Sum({0}) {0}", item.Item2);
                    }
                }
                // The settlement total reuses FRealAmt and is not added up from the dynamic
                // settlement columns.
                sb.Append(",Sum(FRealAmt) FblncTotalAmt");//结算方式合计

                sb.Append(",Sum(FInvAmt) FInvAmt");//开票金额
                sb.Append(",Sum(FTakingAmt) FTakingAmt");//营收金额
                sb.Append(",Sum(FNotTakingAmt) FNotTakingAmt");//非营收金额
                sb.Append(",Sum(FTAXAMOUNT) FTAXAMOUNT");//国家基金
                sb.Append(",Sum(TaxNotBillAmt) TaxNotBillAmt");//账单免税金额
                sb.Append(",Sum(TaxNotOrderAmt) TaxNotOrderAmt");//菜品免税金额
                sb.Append(",Sum(TaxNotServAmt) TaxNotServAmt");//服务费免税金额
                // Ratios are computed on the aggregated day, and a zero divisor gives 0 instead of
                // a division error. For example, 1000 billed to 8 people gives FAvgAmt 125.
                sb.Append(",Case Sum(FPersonNum) when 0 then 0 else Sum(FBillAmt)/Sum(FPersonNum) end FAvgAmt");//人均消费=应收金额/人数
                sb.Append(",Case Count(*) when 0 then 0 else Sum(FBillAmt)/Count(*) end FSingleAmt");//单均消费=应收金额/账单数
                // The person count is converted to DECIMAL so the division is not integer
                // division. For example, 90 people over 120 seats gives 0.75. GetReportData
                // recomputes this value for each row anyway.
                sb.Append(",Case isnull(FTableSeatNumSum,0) when 0 then 0 else CONVERT(DECIMAL(10),Sum(FPersonNum))/FTableSeatNumSum end FAttendance");//上座率=人数/总数量
                // FRockOverRate is bills per table minus one, floored at 0. For example, 30 bills
                // on 20 tables gives 1.5 − 1 = 0.5, while 15 bills gives a negative value and so
                // 0. With no table count it is 0.
                sb.Append(",(Case isnull(FTableNumSum,0) when 0 then 0  else (case when (CONVERT(DECIMAL(10),Count(*))/FTableNumSum - 1)<0 then 0 else (CONVERT(DECIMAL(10),Count(*))/FTableNumSum - 1) end) end) FRockOverRate");//翻台率=((账单数 - 总数) / 总数 ) < 0 ? 0:(账单数 - 总数) / 总数
                sb.Append(",Sum(FTakeOutFavourableAmt)  FTakeOutFavourableAmt");//商家活动支出费
                sb.Append(",Sum(FTakeOutCommissionAmt) FTakeOutCommissionAmt");//平台服务费
                sb.Append(",Sum(FZfbsxf) FZfbsxf");//支付宝手续费
                sb.Append(",Sum(FWxsxf) FWxsxf");//微信手续费

                sb.Append(",FDecimal");//区间单价/金额档位
                sb.Append(",isnull(FTableSeatNumSum,0) FTableSeatNumSum ");//总数
                sb.Append(",isnull(FTableNumSum,0) FTableNumSum ");//总数
                // Every row carries the detail report form id, which Initialize names as the
                // drill-down target.
                sb.Append(",'DE_DA_BizDetailRpt'  FDetailReportFormId ");
                return sb.ToString();
            }
        }
        /// <summary>
        /// Loads the base data, then returns the rows in identity order with the identity
        /// renumbered from 1. An empty result is returned as it comes from the base class.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            var LevelName = ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            var GroupName = ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            DataTable reportData = base.GetReportData(tablename, filter);
            DataTable retData = reportData.Clone();
            // When there are no rows, the original table is returned and not the empty clone.
            if (reportData == null || reportData.Rows.Count == 0) return reportData;

            // An empty filter with the identity column as sort string returns all rows in identity
            // order, so the renumbering below follows that order.
            var rows = reportData.Select("", this.ReportProperty.IdentityFieldName);
            if (!reportData.Columns.Contains(LevelName)) LevelName = "";
            for (int i = 0; i < rows.Length; i++)
            {
                // Only rows with an identity of 1 or more have their ratios recomputed in C# from
                // their own columns. A zero divisor again gives 0. For example, FBillAmt 600 over
                // FBillCount 4 gives FSingleAmt 150.
                if (Convert.ToInt32(rows[i][ReportProperty.IdentityFieldName]) >= 1)
                {
                    rows[i]["FAvgAmt"] = Convert.ToDecimal(rows[i]["FPersonNum"]) == 0 ? 0 : Convert.ToDecimal(rows[i]["FBillAmt"]) / Convert.ToDecimal(rows[i]["FPersonNum"]);//人均消费=应收金额/人数
                    rows[i]["FSingleAmt"] = Convert.ToDecimal(rows[i]["FBillCount"]) == 0 ? 0 : Convert.ToDecimal(rows[i]["FBillAmt"]) / Convert.ToDecimal(rows[i]["FBillCount"]);//单均消费=应收金额/账单数
                    rows[i]["FAttendance"] = Convert.ToDecimal(rows[i]["FTableSeatNumSum"]) == 0 ? 0 : Convert.ToDecimal(rows[i]["FPersonNum"]) / Convert.ToDecimal(rows[i]["FTableSeatNumSum"]);//上座率=人数/总数
                }
            }
            // Rows are copied with ImportRow into the clone, which has the same columns, and get
            // consecutive identity values 1, 2, 3 and so on.
            long index = 1;
            foreach (DataRow row in rows)
            {
                row[this.ReportProperty.IdentityFieldName] = index;
                retData.ImportRow(row);
                index++;
            }
            return retData;
        }

        /// <summary>
        /// Builds the comma-separated SELECT list for totals rows from the summary definitions; the
        /// last trailing comma is removed at the end.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder sql = new StringBuilder();
            foreach (SummaryField summaryField in summaryFields)
            {
                switch (summaryField.SummaryType)
                {
                    // An average of per-row ratios would weigh small days like large ones. These
                    // three ratios are rebuilt from summed numerators and denominators instead.
                    // For example, days with 40/50 and 80/150 persons per seat give 120/200 = 0.6,
                    // not the mean of 0.8 and 0.533. Any other key with the Avg type adds nothing
                    // to the SQL.
                    case Enu_SummaryType.Avg:
                        if (summaryField.Key == "FAvgAmt")//人均消费=应收金额/人数
                        {
                            sql.AppendFormat("case when isnull(sum(FPersonNum),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FPersonNum),0) end AS {0}", summaryField.Key);
                            sql.Append(",");
                        }
                        else if (summaryField.Key == "FAttendance")//上座率=人数/总数
                        {
                            // Both sides are cast to DECIMAL(23,2) so seat attendance is not
                            // truncated by integer division.
                            sql.AppendFormat("case when isnull(sum(FTableSeatNumSum),0) = 0 then 0 else isnull(CONVERT(DECIMAL(23,2),sum(FPersonNum)),0)/ isnull(CONVERT(DECIMAL(23,2),sum(FTableSeatNumSum)),0) end AS {0}", summaryField.Key);
                            sql.Append(",");
                        }
                        else if (summaryField.Key == "FSingleAmt")//单均消费=应收金额/账单数
                        {
                            sql.AppendFormat("case when isnull(sum(FBillCount),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FBillCount),0) end AS {0}", summaryField.Key);
                            sql.Append(",");
                        }
                        break;
                    case Enu_SummaryType.None:
                        break;
                    case Enu_SummaryType.Sum:
                        sql.AppendFormat("SUM({0}) AS {0}", summaryField.Key);//汇总时无需计算列的总额
                        sql.Append(",");
                        break;
                    // Count ignores the field's own values and counts rows with Count(*).
                    case Enu_SummaryType.Count:
                        sql.AppendFormat("Count(*) AS {0}", summaryField.Key);
                        sql.Append(",");
                        break;
                    case Enu_SummaryType.Max:
                        sql.AppendFormat("MAX({0}) AS {0}", summaryField.Key);
                        sql.Append(",");
                        break;
                    case Enu_SummaryType.Min:
                        sql.AppendFormat("MIN({0}) AS {0}", summaryField.Key);
                        sql.Append(",");
                        break;
                    // AvgDecimal averages the column and rounds to ten decimal places.
                    // GetSummaryColumnInfo uses it for FRockOverRate, so that total is the plain
                    // mean of the daily rates.
                    case Enu_SummaryType.AvgDecimal:
                        sql.AppendFormat("ROUND(AVG({0}),10) AS {0}", summaryField.Key);
                        sql.Append(",");
                        break;
                    default:
                        break;
                }
            }
            sql.Remove(sql.Length - 1, 1);
            return sql.ToString();
        }
        /// <summary>
        /// Defines the totals for each column, and GetSummaryColumsSQL turns them into SQL. Amounts
        /// and counts are summed, the dynamic settlement columns are summed, three ratios use the
        /// rebuilt Avg formulas and the turnover rate is averaged.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> listSummaryFields = new List<SummaryField>();

            // FTableSeatNumSum and FTableNumSum are summed as well, so the totals row has the
            // summed seat count used by the FAttendance formula.
            string[] strColumns = {
                    "FBillCount",
                    "FPersonNum",
                     "FTotal",
                    "FFoodDiscAmt",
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
                  "FTableSeatNumSum",
                    "FTableNumSum",
                    "FTAXAMOUNT",
                    "TaxNotBillAmt",
                    "TaxNotOrderAmt",
                     "TaxNotServAmt",
                    "FTakeOutFavourableAmt",
                    "FTakeOutCommissionAmt",
                     "FZfbsxf",
                     "FWxsxf"
                  };
            // These keys must match the names tested in GetSummaryColumsSQL. A ratio added here
            // without a branch there gets no totals value.
            string[] strDAVG = { "FAvgAmt", "FSingleAmt", "FAttendance" };
            string[] strMax = { "FRockOverRate" };
            SummaryField summaryField = null;
            foreach (var item in strColumns)
            {
                summaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.Sum);
                listSummaryFields.Add(summaryField);
            }

            foreach (var item in CrossBlncTypeInfo.Item1)
            {
                summaryField = new SummaryField(item.Item2, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.Sum);
                listSummaryFields.Add(summaryField);
            }

            foreach (var item in strDAVG)
            {
                summaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.Avg);
                listSummaryFields.Add(summaryField);
            }
            foreach (var item in strMax)
            {
                summaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AvgDecimal);
                listSummaryFields.Add(summaryField);
            }
            return listSummaryFields;
        }

    }
}
