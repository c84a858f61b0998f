/*
 * Builds a dining bill query report on the Kingdee BOS report framework, with rows drawn from
 * POS_BillState and joined to bill, organisation, floor, room, cashier, workstation, food,
 * discount, invoice and tax data. Initialize creates a private temporary staging table once per
 * report instance. Each query run fills the staging table with one native INSERT ... SELECT built
 * from the custom and advanced filters. It then copies those rows, plus a sequence column, into
 * the result table the framework supplies, and truncates the staging table so the next run starts
 * empty. When the report is opened without a parent report, the filter can instead come from a
 * comma-separated open parameter; the staging table is dropped when the report instance closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{

    /// <summary>
    /// Server-side report plugin; relies on DiningRptCommon for tmpRptTbl, KSQL_SEQ,
    /// billStatusEnum, canViewAmount and helpers such as SetFilter, CreateTable, GetDataByKey and
    /// DropTmpTbl.
    /// </summary>
    [Description("账单查询报表服务端插件")]
    public class BillQueryRpt : DiningRptCommon
    {
        /// <summary>
        /// Temporary table names that DropTable hands to the DB service for deletion after every
        /// query run.
        /// </summary>
        private string tempStatusTable = string.Empty;

        private string tOrderTable = string.Empty;

        private string tReturnTable = string.Empty;

        private string tFilterOrderTable = string.Empty;

        private string tSummaryTable = string.Empty;
        /// <summary>
        /// Sequence column expression built from KSQL_SEQ and the sort order on each run;
        /// SetRptData appends it to the SELECT ... INTO of the result table.
        /// </summary>
        private string seqSql;

        /// <summary>
        /// Statements collected by CreateTable on each run; cleared first so statements from an
        /// earlier run are not kept.
        /// </summary>
        List<SqlObject> lstSql2 = new List<SqlObject>();
        /// <summary>
        /// Batch run by BuilderReportSqlAndTempTable; GetFinalRptData adds exactly one INSERT
        /// statement to it per run.
        /// </summary>
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        /// <summary>
        /// Shared builder for GetFinalRptData, cleared before the build and again after the
        /// statement is added to lstSql, so it is empty between runs.
        /// </summary>
        StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// DB service resolved once per instance and used by DropTable to release temporary table
        /// names.
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// Custom filter object captured after SetFilter has run; used for the organisation check
        /// in the same run.
        /// </summary>
        DynamicObject custFilter;
        /// <summary>
        /// User-chosen sort string from the filter dialog; when blank, a fixed default order is
        /// used.
        /// </summary>
        string orderBy;

        /// <summary>
        /// Configures the report as a normal (non-tree) report with a drill-down detail report and
        /// group summaries. It keys rows on FBillNumber, then creates the staging table before
        /// handing over to the base class.
        /// </summary>
        public override void Initialize()
        {
            ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.DetailReportId = "DE_TALNOVEL_BillFoodQueryRpt";
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("账单查询", "016003000000028", SubSystemType.POS, new object[0]), Context.UserLocale.LCID);
            ReportProperty.PrimaryKeyFieldName = "FBillNumber";
            ReportProperty.SimpleAllCols = false;
            ReportProperty.IsGroupSummary = true;
            // CreateDataTable assigns tmpRptTbl, which GetFinalRptData and SetRptData both use, so
            // it has to run here, once per instance, before any query.
            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Builds the title strip above the grid from the custom filter; titles are added only when
        /// an organisation is chosen, otherwise an empty title set is returned.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject fltr = filter.FilterParameter.CustomFilter;
            ReportTitles rtTitle = new ReportTitles();
            if (GetDataByKey(fltr, "FOrgId").Length > 0)
            {
                rtTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(fltr, "FBeginDate")).ToShortDateString());
                rtTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(fltr, "FEndDate")).ToShortDateString());
                // Range titles are built from the raw begin/end values; date values are shown in
                // short date form, and the bill status code is turned into text by
                // GetTitleBillStatus.
                rtTitle.AddTitle("FMoreCont", GetTitleScropeInt(Convert.ToInt64(fltr["FBeginMoreCont"]), Convert.ToInt64(fltr["FEndMoreCont"])));
                rtTitle.AddTitle("FBillNumber", GetTitleScropeStr(Convert.ToString(fltr["FBeginBillNumber"]), Convert.ToString(fltr["FEndBillNumber"])));
                rtTitle.AddTitle("FFloorNumber", GetTitleScrope((DynamicObject)fltr["FBeginFloorId"], (DynamicObject)fltr["FEndFloorId"]));
                rtTitle.AddTitle("FRoomNumber", GetTitleScrope((DynamicObject)fltr["FBeginRoomId"], (DynamicObject)fltr["FEndRoomId"]));
                rtTitle.AddTitle("FCashierNumber", GetTitleScropeUser((DynamicObject)fltr["FBeginCashierId"], (DynamicObject)fltr["FEndCashierId"]));
                rtTitle.AddTitle("FStationNumber", GetTitleScrope((DynamicObject)fltr["FBeginStationId"], (DynamicObject)fltr["FEndStationId"]));
                rtTitle.AddTitle("FBillStatus", GetTitleBillStatus(fltr["FBillStatus"].ToString()));
            }
            return rtTitle;
        }

        /// <summary>
        /// Entry point for each query. It resolves the filter, fixes the sort order, builds and
        /// runs the insert into the staging table, releases scratch tables, and finally
        /// materialises tableName from the staging rows.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, String tableName)
        {
            FilterParameter mailFilter = filter.GetParentReportFilter();
            // A null parent filter means the report was opened on its own rather than drilled
            // into, so the filter may arrive through the open parameters instead.
            if (mailFilter == null)
            {
                // Expects OpenParameter to hold a ListRegularFilterParameter whose Filter string
                // is "org,billNumber,date", for example "1,00042,<date>". The bill number becomes
                // both the begin and end bill number, and the date becomes both the begin and end
                // date, narrowing the report to one bill on one day.
                object objSource = (filter.CustomParams["OpenParameter"] as Dictionary<string, object>)["sysreportfilterparameter"];
                var sysReportObj = objSource as ListRegularFilterParameter;
                var filtStr = sysReportObj.Filter;
                var filter_Byweek = filtStr.Split(',');
                // A Filter string with no comma leaves the custom filter as it was.
                if (filter_Byweek.Count() > 1)
                {
                    filter.FilterParameter.CustomFilter["FOrgID"] = filter_Byweek[0];
                    filter.FilterParameter.CustomFilter["FBeginBillNumber"] = filter_Byweek[1];
                    filter.FilterParameter.CustomFilter["FEndBillNumber"] = filter_Byweek[1];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = Convert.ToDateTime(filter_Byweek[2]);
                    filter.FilterParameter.CustomFilter["FEndDate"] = Convert.ToDateTime(filter_Byweek[2]);
                }
            }
            //过滤  
            SetFilter(filter);
            // Read only after SetFilter so that any values it sets are the ones used for the
            // organisation check below.
            custFilter = filter.FilterParameter.CustomFilter;
            orderBy = filter.FilterParameter.SortString;
            //自定义排序方式，以排序条件为主
            string strSeq = string.Empty;
            // FSUMSORT always leads the order so that detail rows (0) sort ahead of subtotal (100)
            // and total (101) rows; the user's sort, or the default
            // cashier/bill/floor/room/station order, follows it.
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                strSeq = string.Format(" FSUMSORT,{0} ", orderBy);
            }
            else
            {
                strSeq = "  FSUMSORT,FCASHIERNUMBER,FBILLNUMBER,FFLOORNUMBER,FROOMNUMBER,FSTATIONNUMBER";
            }


            seqSql = string.Format(KSQL_SEQ, strSeq);

            // With no organisation chosen, no insert is run and the result table is built from the
            // staging table, which is empty because it is new or was truncated by the previous
            // run; the report shows no rows.
            if (custFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(custFilter["FOrgId"].ToString()))
            {
                SetRptData(tableName, filter);
                return;
            }
            // Reset per-run buffers so statements from a previous query are never replayed.
            tempSql.Clear();
            lstSql2.Clear();
            CreateTable(lstSql2);
            lstSql.Clear();
            sbSql.Clear();
            GetFinalRptData(tableName, filter);
            // The single INSERT from GetFinalRptData runs here; it must finish before SetRptData
            // reads the staging table.
            DBUtils.ExecuteBatch(Context, lstSql);
            DropTable();
            // Copies staged rows into the framework table and then truncates the staging table.
            SetRptData(tableName, filter);
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// Drops the staging table created in Initialize before the base class releases the
        /// instance.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }

        
        /// <summary>
        /// Declares the visible grid columns with localized captions; the key strings must match
        /// columns that GetRptFieldSql writes to the result table. The amount permission is
        /// refreshed first for use elsewhere in the report.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {

            //是否查看金额
            canViewAmount = IsCanViewAmount("DE_TALNOVEL_BillQueryRpt");
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            // Columns passed a SqlStorageType and true are typed explicitly, such as dates,
            // integers and decimals; the others use the default text handling.
            header.AddChild("FBUSINESSDATE", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000030", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FMORECONT", new LocaleValue(ResManager.LoadKDString("更次", "016003000000031", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlint, true);
            header.AddChild("FBILLNUMBER", new LocaleValue(ResManager.LoadKDString("账单编号", "016003000000060", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FFLOORNUMBER", new LocaleValue(ResManager.LoadKDString("楼层编码", "016003000000061", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FFLOORNAME", new LocaleValue(ResManager.LoadKDString("楼层名称", "016003000000062", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FROOMNUMBER", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FROOMNAME", new LocaleValue(ResManager.LoadKDString("房台名称", "016003000000064", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FPersonQty", new LocaleValue(ResManager.LoadKDString("人数", "016003000000076", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlint, true);
            header.AddChild("FBillStatusName", new LocaleValue(ResManager.LoadKDString("账单状态", "016003000000065", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FFoodAmt", new LocaleValue(ResManager.LoadKDString("食品费", "016003000000077", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // Net food sales, derived per bill state in GetFinalRptData; FTotalAmtCap below is
            // food fee minus this value.
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("食品净售金额", "016003000000078", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FTotalAmtCap", new LocaleValue(ResManager.LoadKDString("食品进位差", "016003000000079", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDISCPRICE", new LocaleValue(ResManager.LoadKDString("折扣价", "016003000000080", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDISCRATE", new LocaleValue(ResManager.LoadKDString("折扣率(%)", "016003000000081", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDISCRATEAMOUNT", new LocaleValue(ResManager.LoadKDString("单折扣", "016003000000082", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSERVICEEXPENSE", new LocaleValue(ResManager.LoadKDString("服务费", "016003000000083", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016003000000084", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016003000000085", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FISENDDAY", new LocaleValue(ResManager.LoadKDString("已清机", "016003000000086", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FActionTime", new LocaleValue(ResManager.LoadKDString("开台时间", "016003000000086", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FCHECKOUTTIME", new LocaleValue(ResManager.LoadKDString("结账时间", "016003000000087", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FCASHIERNUMBER", new LocaleValue(ResManager.LoadKDString("收银员编码", "016003000000088", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FCASHIERNAME", new LocaleValue(ResManager.LoadKDString("收银员名称", "016003000000089", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FSTATIONNUMBER", new LocaleValue(ResManager.LoadKDString("工作站编号", "016003000000090", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FTAXAMOUNT", new LocaleValue(ResManager.LoadKDString("税额", "016003000000091", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNOTAXBILLAMT", new LocaleValue(ResManager.LoadKDString("不含税账单金额", "016003000000092", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNOTAXFOODAMT", new LocaleValue(ResManager.LoadKDString("不含税食品费", "016003000000094", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNOTAXSERVAMT", new LocaleValue(ResManager.LoadKDString("不含税服务费", "016003000000096", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FDISCUserName", new LocaleValue(ResManager.LoadKDString("折扣授权人", "016003000000097", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            header.AddChild("FDISCTYPE", new LocaleValue(ResManager.LoadKDString("折扣类型", "016003000000098", SubSystemType.POS, new object[0]), Context.UserLocale.LCID));
            // Scheme discount total summed from the bill's food lines (BK subquery).
            header.AddChild("FSchemeDeductedAmt", new LocaleValue(ResManager.LoadKDString("方案优惠金额", "016003000000099", SubSystemType.POS, new object[0]), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;

        }
        /// <summary>
        /// 获取最终数据
        /// </summary>
        public void GetFinalRptData(String tableName, IRptParams filter)
        {
            // Builds one native SQL Server statement (NEWID, isnull, STUFF, FOR XML PATH) that
            // inserts every matching bill state row into the staging table. The inner query
            // applies the custom filter through GetWhere, and the outer SELECT over alias T
            // applies the advanced filter, so advanced conditions refer to output column names.
            sbSql.AppendLine(string.Format("/*dialect*/ INSERT INTO {0} ", tmpRptTbl));
            sbSql.AppendLine(" (FGUID,FOrgID,FOrgNumber,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbSql.AppendLine(" FRoomNumber,FRoomName,FPersonQty,FBillStatusID,FBillStatusName,FDiscPrice,FDiscRateAmount,FDiscRate,");
            sbSql.AppendLine(" FServiceExpense,FFoodAmt,FTotalAmt,FTotalAmtCap,FBillAmt,FInvAmt,FIsEndDay,FDiscGuestNumber,FDiscGuestName,FActionTime,FCheckoutTime,");
            sbSql.AppendLine(" FPayTime,FCashierNumber,FCashierName,FStationNumber");
            sbSql.AppendLine(" ,FPriceDecimal,FAmountDecimal,FQtyDecimal,FTAXAMOUNT,FNOTAXBILLAMT,FNOTAXFOODAMT,FNOTAXSERVAMT");
            sbSql.AppendLine(" ,FDISCUserName,FDISCTYPE,FSchemeDeductedAmt)");
            // The outer SELECT repeats the column list so that FDISCTYPE can be rewritten and the
            // advanced WHERE can test the aliased columns.
            sbSql.AppendLine(" SELECT FGUID,FOrgID,FOrgNumber,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbSql.AppendLine(" FRoomNumber,FRoomName,FPersonQty,FBillStatusID,FBillStatusName,FDiscPrice,FDiscRateAmount,FDiscRate,");
            sbSql.AppendLine(" FServiceExpense,FFoodAmt,FTotalAmt,FTotalAmtCap,FBillAmt,FInvAmt,FIsEndDay,FDiscGuestNumber,FDiscGuestName,FActionTime,FCheckoutTime,");
            sbSql.AppendLine(" FPayTime,FCashierNumber,FCashierName,FStationNumber");
            sbSql.AppendLine(" ,FPriceDecimal,FAmountDecimal,FQtyDecimal,FTAXAMOUNT,FNOTAXBILLAMT,FNOTAXFOODAMT,FNOTAXSERVAMT");
            // Appends the scheme entry names to the discount type, for example a scheme discount
            // with entries "A,B" gives the type text followed by " A,B"; isnull keeps a missing
            // name from nulling the whole value.
            sbSql.AppendLine(" ,FDISCUserName,FDISCTYPE+' '+isnull(FSchemeEntryName,'') AS FDISCTYPE,FSchemeDeductedAmt from (");
            // A fresh GUID per row fills FGUID, which is not copied on to the result table.
            sbSql.AppendLine(" SELECT  NEWID() as FGUID,");
            sbSql.AppendLine("b.FShopID as FOrgID,o.FNumber as FOrgNumber,ol.FName as FOrgName, --组织");
            sbSql.AppendLine("b.ShopDay as FBusinessDate,  --营业日期");
            sbSql.AppendLine("isnull(bs.MoreCont,0) as FMoreCont, --更次");
            // Pads the stream ID to five digits: 42 becomes 100042, converted to text, and
            // characters 2–6 give "00042". GetWhere compares bill number ranges on this same
            // expression.
            sbSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,  --账单号");
            sbSql.AppendLine("f.FNumber as FFloorNumber,fl.FName as FFloorName,--楼层");
            sbSql.AppendLine("b.RoomNo as FRoomNumber, rl.FName as FRoomName,--房台");
            sbSql.AppendLine("isnull(bs.PersonNum,0) as FPersonQty,--人数");
            sbSql.AppendLine("bs.BillState as FBillStatusID , bsd.StateName AS FBillStatusName,--账单状态");
            sbSql.AppendLine("isnull(bs.DiscAmt,0) AS FDiscPrice, isnull(bs.DiscPerAmt,0) AS FDiscRateAmount, isnull(bs.DiscPercent,0) AS FDiscRate,--折扣价，折扣率金额，折扣率");
            sbSql.AppendLine("isnull(bs.ServAmt,0) AS FServiceExpense,--服务费");
            sbSql.AppendLine("isnull(bs.orderamt,0) AS FFoodAmt,--食品费");
            // Net food sales by state: for state 51 the bill's total is negated; for 50 the full
            // total is used; otherwise the total minus cancelled and free amounts. Example: total
            // 100, cancelled 10, free 5 gives 85. A bill with no food rows gives 0 through isnull.
            sbSql.AppendLine("isnull(case bs.BillState when 51 then  0-bf.TotalAmt else (case bs.billstate when 50 then bf.TotalAmt else bf.totalamt - bf.cancelamt-bf.freeamt end) end,0) AS FTotalAmt,--食品净售金额");
            // Rounding difference is the bill's order amount minus the same net sales expression;
            // order amount 86 with net sales 85 gives 1.
            sbSql.AppendLine("isnull(bs.orderamt,0) - isnull(case bs.BillState when 51 then  0-bf.TotalAmt else (case bs.billstate when 50 then bf.TotalAmt else bf.totalamt - bf.cancelamt-bf.freeamt end) end,0) AS FTotalAmtCap,--食品进位差");
            sbSql.AppendLine("isnull(bs.BillAmt,0) AS FBillAmt,isnull(bi.InvAmt,0) as FInvAmt,--账单金额，发票金额");
            // Shows the localized yes/no text according to b.IsEndDay being 1 or not.
            sbSql.AppendLine(string.Format("case b.IsEndDay when 1 then '{0} 'else '{1}'end AS FIsEndDay,", ResManager.LoadKDString("是", "016003000000397", SubSystemType.POS, new object[0]), ResManager.LoadKDString("否", "016003000000398", SubSystemType.POS, new object[0])));
            sbSql.AppendLine("g.GuestNo as FDiscGuestNumber,g.Name AS FDiscGuestName,--折扣会员");
            sbSql.AppendLine("bs.ActionTime as FActionTime,bs.DoneTime as FCheckoutTime, bs.DoneTime as FPayTime,--开台时间，结账时间，付款时间");
            sbSql.AppendLine("e.FNumber as FCashierNumber,e.FName as FCashierName,--收银员");
            sbSql.AppendLine("isnull(s.FNumber,'' ) as FStationNumber,--工作站编号,");
            // Price, amount and quantity precision are fixed at 2 for every row.
            sbSql.AppendLine("2  as FPriceDecimal,--单价精度,");
            sbSql.AppendLine("2  as FAmountDecimal,--金额精度,");
            sbSql.AppendLine("2  as FQtyDecimal,--数量精度");
            // Tax is the bill amount minus the untaxed bill amount; if either is null the result
            // becomes 0.
            sbSql.AppendLine("isnull(bs.BillAmt-bs.TaxNotBillAmt,0) as FTAXAMOUNT,--税额");
            sbSql.AppendLine("isnull(bs.TaxNotBillAmt,0) as FNOTAXBILLAMT,--不含税账单金额");
            sbSql.AppendLine("isnull(bs.TaxNotOrderAmt,0) as FNOTAXFOODAMT,--不含税食品费");
            sbSql.AppendLine("isnull(bs.TaxNotServAmt,0) as FNOTAXSERVAMT,--不含税服务费");
            // Takes the percentage-discount approver whenever DiscPerEmpID is positive. The
            // amount-discount approver (U2) is used only when DiscPerEmpID is 0 or null and
            // DiscAmtEmpID is positive; otherwise the U1 lookup is used.
            sbSql.Append("CASE WHEN (isnull(b.DiscPerEmpID,0) > 0 and isnull(b.DiscAmtEmpID,0) > 0) THEN U1.FDISCPERUserName WHEN (isnull(b.DiscPerEmpID,0) > 0 and isnull(b.DiscAmtEmpID,0) = 0) THEN U1.FDISCPERUserName WHEN (isnull(b.DiscPerEmpID,0) = 0 and isnull(b.DiscAmtEmpID,0) > 0) THEN U2.FDISCAMTUserName ELSE U1.FDISCPERUserName END AS FDISCUserName,");
            // Classifies the discount in this order: member discount when a percent amount exists
            // with zero percent and DiscType2 90; then manual discount when a percent amount and a
            // percent both exist, or when DiscAmt is positive (AND binds before OR); then scheme
            // discount when the food lines carry a scheme deduction; otherwise an empty string.
            sbSql.Append("CASE WHEN (bs.DiscPerAmt > 0 AND bs.DiscPercent = 0 AND bs.DiscType2 = 90) THEN '会员折扣' WHEN (bs.DiscPerAmt > 0 AND bs.DiscPercent > 0 OR bs.DiscAmt > 0) THEN '人工折扣' WHEN BK.FSchemeDeductedAmt > 0 THEN '分项优惠' ELSE '' END AS FDISCTYPE, ");
            sbSql.Append("BK1.FSchemeEntryName,");
            sbSql.Append("BK.FSchemeDeductedAmt ");
            // Bill state rows drive the result; every other table is left-joined on bill ID and
            // shop, so missing lookups give nulls rather than dropped rows.
            sbSql.AppendLine("FROM POS_BillState bs ");
            sbSql.AppendLine("LEFT JOIN POS_Bill b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID ");
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS o ON o.FORGID=b.FShopID ");
            // Name tables are joined for the current user's locale only, so names missing in that
            // locale come out null.
            sbSql.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L ol ON ol.FORGID=o.FORGID and ol.FLocaleID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN T_SEC_USER e ON e.FUserID = b.CashEmpID ");
            sbSql.AppendLine("LEFT JOIN POS_BillStateDef bsd ON bsd.BillState = bs.BillState  and bsd.FShopID=b.FShopID ");
            // The room is matched by number within the bill's shop, and the floor is then found
            // through the room.
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber  and r.FUseOrgID = b.FShopID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FlocaleID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo and r.FUseOrgID = f.FUseOrgID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FLocaleID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN CRM_Guests g ON b.GuestDiscID = g.GuestID ");
            // Per-bill food totals: each of three branches sums one kind of line (qty > 0 for sold
            // total, freeqty > 0 for free, cancelqty > 0 for cancelled) and fills zero for the
            // other two. The outer GROUP BY then collapses them into one row per bill. Free and
            // cancelled sums use abs so they can be subtracted as positive amounts.
            sbSql.AppendLine("LEFT JOIN ( select billid,fshopid,sum(totalamt) as totalamt,sum(cancelamt) as cancelamt, sum(freeamt) as freeamt");
            sbSql.AppendLine(" from (SELECT b.BillID,b.FShopID,sum(bf.totalamt) as totalamt,0 as cancelamt,0 as freeamt ");
            sbSql.AppendLine(" FROM POS_Bill b INNER JOIN POS_BillFood bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID");
            sbSql.AppendLine("  where  qty > 0  GROUP BY b.BillID,b.FShopID  ");
            sbSql.AppendLine(" union all ");
            sbSql.AppendLine(" SELECT b.BillID,b.FShopID,0 as totalamt,0 as cancelamt,abs(sum(bf.totalamt)) as freeamt ");
            sbSql.AppendLine("    FROM POS_Bill b INNER JOIN POS_BillFood bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ");
            sbSql.AppendLine("   where freeqty > 0 GROUP BY b.BillID,b.FShopID");
            sbSql.AppendLine(" union all ");
            sbSql.AppendLine(" SELECT b.BillID,b.FShopID,0 as totalamt,abs(sum(bf.totalamt)) as cancelamt,0 as freeamt ");
            sbSql.AppendLine("    FROM POS_Bill b INNER JOIN POS_BillFood bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ");
            sbSql.AppendLine("   where cancelqty > 0 GROUP BY b.BillID,b.FShopID) r group by billid,fshopid ) bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ");
            sbSql.Append("	LEFT JOIN (SELECT FShopID,BILLID");
            // Sums scheme deductions over all food lines of a bill for the discount type test and
            // the FSchemeDeductedAmt column.
            sbSql.Append(",sum(TotalAmt) FTotal,sum(FSchemeDeductedAmt) FSchemeDeductedAmt,sum(FFoodDiscAmt) FFoodDiscAmt FROM POS_BILLFOOD GROUP BY FShopID,BILLID) BK ON B.FShopID=BK.FShopID AND B.BillID=BK.BillID");
            // Builds one comma-separated list of distinct non-empty scheme entry names per bill:
            // FOR XML PATH gives ",A,B" and STUFF removes the leading comma, giving "A,B".
            sbSql.Append("	LEFT JOIN (SELECT FShopID,BILLID,FSchemeEntryName = (STUFF((SELECT DISTINCT ',' + FSchemeEntryName FROM POS_BILLFOOD WHERE FSchemeEntryName <> '' AND FSHOPID = A.FSHOPID AND BILLID = A.BILLID FOR XML PATH('')),1,1,'')) FROM POS_BILLFOOD A where A.FSchemeEntryName <> '' GROUP BY FShopID,BILLID) BK1 ON B.FShopID=BK1.FShopID AND B.BillID=BK1.BillID");
            // Two separate user lookups so that the percentage and amount discount approvers can
            // both be resolved on the same row.
            sbSql.Append("	LEFT JOIN (SELECT FUSERID,FNUMBER FDISCUSERNO,FNAME FDISCPERUserName FROM T_SEC_USER) U1 ON U1.FUserID=B.DISCPEREMPID ");
            sbSql.Append("	LEFT JOIN (SELECT FUSERID,FNUMBER FDISCUSERNO,FNAME FDISCAMTUserName FROM T_SEC_USER) U2 ON U2.FUserID=B.DiscAmtEmpID ");
            sbSql.AppendLine("LEFT JOIN POS_BillInvoice bi ON bi.BillID = b.BillID and bi.FShopID = b.FShopID ");
            // The workstation is matched by its number within the bill state's shop; an unmatched
            // station shows an empty number through isnull.
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber = bs.CashStation and s.FUseOrgID = bs.FShopID");
            // Revoked bills are always excluded, whatever the filter.
            sbSql.AppendLine(" where b.isrevoked = 0 ");
            // GetWhere output starts with " AND" and so continues the inner WHERE; the advanced
            // filter comes after alias T and begins its own WHERE.
            sbSql.AppendLine(string.Format(" {0} ) T {1} ", GetWhere(filter), getAdvancedWhere(filter)));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();
        }
        /// <summary>
        /// 删除表
        /// </summary>
        public void DropTable()
        {
            // Releases the scratch table names through the DB service; the staging table itself is
            // kept and only truncated.
            service.DeleteTemporaryTableName(Context, new string[] { tempStatusTable, tOrderTable, tFilterOrderTable, tSummaryTable });
        }
        /// <summary>
        /// 获取过滤条件下where
        /// </summary>
        private String GetWhere(IRptParams filter)
        {
            // Builds the inner WHERE suffix from the custom filter. Each clause starts with "
            // AND", and text values go through SqlText and ID lists through SqlIdList before being
            // placed in the SQL.
            StringBuilder where = new StringBuilder();
            DynamicObject fltr = filter.FilterParameter.CustomFilter;

            // No organisation adds "1<>1", so the query returns no rows instead of rows for every
            // shop.
            if (GetDataByKey(fltr, "FOrgId").Length > 0)
            {
                where.AppendLine(string.Format(" AND b.FShopID IN ({0})", SqlIdList(fltr["FOrgId"].ToString())));
            }
            else
            {
                where.AppendLine(" AND 1<>1");
            }
            // Floor, room, cashier and workstation bounds are compared as text on their numbers,
            // so "10" sorts before "9"; each bound is applied only when set.
            if (GetDataByKey(fltr, "FBeginFloorId").Length > 0)
            {
                where.AppendLine(string.Format(" AND f.FNumber >= '{0}'", SqlText(((DynamicObject)fltr["FBeginFloorId"])["Number"].ToString())));
            }
            if (GetDataByKey(fltr, "FEndFloorId").Length > 0)
            {
                where.AppendLine(string.Format(" AND f.FNumber <= '{0}'", SqlText(((DynamicObject)fltr["FEndFloorId"])["Number"].ToString())));
            }
            if (GetDataByKey(fltr, "FBeginRoomId").Length > 0)
            {
                where.AppendLine(string.Format(" AND b.RoomNo >= '{0}'", SqlText(((DynamicObject)fltr["FBeginRoomId"])["Number"].ToString())));
            }
            if (GetDataByKey(fltr, "FEndRoomId").Length > 0)
            {
                where.AppendLine(string.Format(" AND b.RoomNo <= '{0}'", SqlText(((DynamicObject)fltr["FEndRoomId"])["Number"].ToString())));
            }
            // Cashier objects are read through the "FNumber" key, unlike floors, rooms and
            // stations, which use "Number"; a cashier without a number adds no bound.
            if (GetDataByKey(fltr, "FBeginCashierId").Length > 0 && ((DynamicObject)fltr["FBeginCashierId"])["FNumber"] != null)
            {
                where.AppendLine(string.Format(" AND e.FNumber >= '{0}'", SqlText(((DynamicObject)fltr["FBeginCashierId"])["FNumber"].ToString())));
            }
            if (GetDataByKey(fltr, "FEndCashierId").Length > 0 && ((DynamicObject)fltr["FEndCashierId"])["FNumber"] != null)
            {
                where.AppendLine(string.Format(" AND e.FNumber <= '{0}'", SqlText(((DynamicObject)fltr["FEndCashierId"])["FNumber"].ToString())));
            }
            if (GetDataByKey(fltr, "FBeginStationId").Length > 0)
            {
                where.AppendLine(string.Format(" AND s.FNUMBER >= '{0}'", SqlText(((DynamicObject)fltr["FBeginStationId"])["Number"].ToString())));
            }
            if (GetDataByKey(fltr, "FEndStationId").Length > 0)
            {
                where.AppendLine(string.Format(" AND s.FNUMBER <= '{0}'", SqlText(((DynamicObject)fltr["FEndStationId"])["Number"].ToString())));
            }
            // Business date bounds are skipped when null or "0"; the date is written in the
            // server's default DateTime string form inside quotes.
            if (fltr["FBeginDate"] != null && fltr["FBeginDate"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(fltr, "FBeginDate"))));
            }
            if (fltr["FEndDate"] != null && fltr["FEndDate"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(fltr, "FEndDate"))));
            }
            // Bill number bounds use the same five-digit padded expression as the output column,
            // so "00042" matches stream ID 42.
            if (GetDataByKey(fltr, "FBeginBillNumber").Length > 0)
            {
                where.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) >= '{0}'", SqlText(GetDataByKey(fltr, "FBeginBillNumber").ToString())));
            }
            if (GetDataByKey(fltr, "FEndBillNumber").Length > 0)
            {
                where.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) <= '{0}'", SqlText(GetDataByKey(fltr, "FEndBillNumber").ToString())));
            }
            // A MoreCont bound of 0 means no bound on that side.
            if (fltr["FBeginMoreCont"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND bs.MoreCont>='{0}' ", SqlText(fltr["FBeginMoreCont"].ToString())));
            }
            if (fltr["FEndMoreCont"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND bs.MoreCont<='{0}' ", SqlText(fltr["FEndMoreCont"].ToString())));
            }
            // An empty status adds no condition; a value outside the four cases below also adds
            // none.
            if (fltr["FBillStatus"].ToString() != "")
            {
                // Stored in the inherited billStatusEnum field as well as being used for the
                // switch.
                billStatusEnum = (DiningRptEnums.BillStatusEnum)Convert.ToInt64(fltr["FBillStatus"]);
                switch (billStatusEnum)
                {
                    // Status mapping: normal is 49, cancelled is 50, resupplied is 51, and all is
                    // any of the three.
                    case DiningRptEnums.BillStatusEnum.KdBillNormal:
                        where.AppendLine(" AND bs.BillState=49 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillCancel:
                        where.AppendLine(" AND bs.BillState=50 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillResupply:
                        where.AppendLine(" AND bs.BillState=51 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillALL:
                        where.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                }
            }
            return where.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
        /// becomes O''Neil; null gives an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits, commas and spaces so the value can go into an IN list, for example
        /// "1, 2;x" becomes "1, 2"; null gives an empty string.
        /// </summary>
        private static string SqlIdList(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return new string(value.Where(c => char.IsDigit(c) || c == ',' || c == ' ').ToArray());
        }

        /// <summary>
        /// Turns the advanced filter string into a WHERE clause over the outer alias T; a blank
        /// string yields no clause.
        /// </summary>
        private String getAdvancedWhere(IRptParams filter)
        {
            string WhereStr = "";
            WhereStr = filter.FilterParameter.FilterString.Trim();
            if (WhereStr != "")
            {
                WhereStr = " where " + WhereStr;
            }
            return WhereStr;
        }
        /// <summary>
        /// 生成最终查询报表数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // Creates tableName with SELECT ... INTO from the staging table and adds the sequence
            // column from seqSql. It then truncates the staging table so the next query, or an
            // empty-organisation run, starts with no rows.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(GetRptFieldSql());

            // SELECT ... INTO creates the target table, so tableName must not already exist when
            // this runs.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));

            DBUtils.Execute(Context, sbSql.ToString());
            sbSql.Clear();

            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(Context, sbSql.ToString());

        }
        /// <summary>
        /// Column list copied from the staging table into the result table; it omits FGUID and the
        /// ID columns, and every name here must exist in the table created by CreateDataTable.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine(" FOrgID,FOrgNumber,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            result.AppendLine(" FRoomNumber,FRoomName,FPersonQty,FBillStatusID,FBillStatusName,FDiscPrice,FDiscRateAmount,FDiscRate,");
            result.AppendLine(" FServiceExpense,FFoodAmt,FTotalAmt,FTotalAmtCap,FBillAmt,FInvAmt,FIsEndDay,FDiscGuestNumber,FDiscGuestName,FActionTime,FCheckoutTime,");
            result.AppendLine(" FPayTime,FCashierNumber,FCashierName,FStationNumber,FQtyDecimal,FPriceDecimal,FAmountDecimal,FTAXAMOUNT,FNOTAXBILLAMT,FNOTAXFOODAMT,FNOTAXSERVAMT,FDISCUserName,FSchemeDeductedAmt,FDISCTYPE");

            return result.ToString();
        }

        /// <summary>
        /// 获取汇总项信息
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns>汇总项</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Columns summed for group subtotals and the grand total; each key must match a header
            // column.
            List<SummaryField> summaryFieldList = new List<SummaryField>();

            summaryFieldList.Add(new SummaryField("FPersonQty", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FBillAmt", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FFoodAmt", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FTotalAmt", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FTotalAmtCap", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FDISCPRICE", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FDISCRATEAMOUNT", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FInvAmt", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FSERVICEEXPENSE", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FTAXAMOUNT", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FNOTAXBILLAMT", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FNOTAXFOODAMT", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FNOTAXSERVAMT", BOSEnums.Enu_SummaryType.SUM));
            summaryFieldList.Add(new SummaryField("FSchemeDeductedAmt", BOSEnums.Enu_SummaryType.SUM));

            return summaryFieldList;
        }



        #region 数据填充
        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // Gets a temporary table name from the DB service, stores it in the inherited
            // tmpRptTbl, and creates the staging table with every column the insert writes, plus
            // some that it leaves at their defaults.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(Context);
            StringBuilder strSqlTable = new StringBuilder();
            strSqlTable.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            strSqlTable.AppendLine("     FGUID varchar(36) null, ");
            strSqlTable.AppendLine("     FORGID  int  null default(0), ");
            strSqlTable.AppendLine("     FOrgNumber  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FORGNAME  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FBusinessDate   datetime  null,");
            strSqlTable.AppendLine("     FMoreCont  int  null default(0), ");
            strSqlTable.AppendLine("     FBillNumber  nvarchar(100)  null, ");
            // FFloorID, FRoomID, FDiscGuestID, FCashierID, FStationID and FStationName are not in
            // the insert column list, so they keep their defaults (0 or null).
            strSqlTable.AppendLine("     FFloorID  int  null default(0), ");
            strSqlTable.AppendLine("     FFloorNumber nvarchar(100)  null,");
            strSqlTable.AppendLine("     FFloorName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FRoomID  int  null default(0), ");
            strSqlTable.AppendLine("     FRoomNumber  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FRoomName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FPersonQty  int  null default(0), ");
            strSqlTable.AppendLine("     FBillStatusID  int  null default(0), ");
            strSqlTable.AppendLine("     FBillStatusName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FDiscPrice  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FDiscRateAmount  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FDiscRate  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FServiceExpense  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FFoodAmt  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FTotalAmt  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FTotalAmtCap  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FBillAmt  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FInvAmt  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FIsEndDay   nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FDiscGuestID  int  null default(0), ");
            strSqlTable.AppendLine("     FDiscGuestNumber  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FDiscGuestName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FActionTime    datetime  null,");
            strSqlTable.AppendLine("     FCheckoutTime    datetime  null,");
            strSqlTable.AppendLine("     FPayTime    datetime  null,");
            strSqlTable.AppendLine("     FCashierID  int  null default(0), ");
            strSqlTable.AppendLine("     FCashierNumber  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FCashierName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FStationID  int  null default(0), ");
            strSqlTable.AppendLine("     FStationNumber  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FStationName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FNOTAXBILLAMT  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FNOTAXFOODAMT  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FNOTAXSERVAMT  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FDISCTYPE  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FDISCUserName  nvarchar(100)  null, ");
            strSqlTable.AppendLine("     FSchemeDeductedAmt  decimal(23,10)  null default(0), ");
            strSqlTable.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            strSqlTable.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            strSqlTable.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // Rows from the insert do not set this column, so they all take the default 0 and sort
            // as detail rows.
            strSqlTable.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            strSqlTable.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction, so it commits
            // independently of any surrounding transaction.
            using (var transaction = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSqlTable.ToString());
                transaction.Complete();
            }
        }


        #endregion

    }
}
