/*
 * Builds a dining report that lists food lines of POS bills, each with its organization, business
 * date, shift, floor, room, bill status, quantities, cancel cause, ordering user, times and tax
 * figures. Initialize creates a staging table once per report instance. On each query,
 * BuilderReportSqlAndTempTable first copies drill-down values from a parent report, on the first
 * call only, and then runs one SQL batch. That batch fills the staging table from the POS tables,
 * copies it with a sequence column into the platform-supplied result table, and truncates the
 * staging table again. GetWhere turns the custom filter into range conditions, and
 * getAdvancedWhere rewrites report column names in the advanced filter into source columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using static Kingdee.BOS.Core.Enums.BOSEnums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side report plugin built on DiningRptCommon, which supplies the staging table name
    /// tmpRptTbl, the filter-reading helpers and the sequence template used below.
    /// </summary>
    [Description("账单食品明细查询报表服务端插件")]
    public class BillFoodQueryRpt : DiningRptCommon
    {
        bool onlyShowSummary;
        DynamicObject custFilter;
        string orderBy;

        public override void Initialize()
        {
            // A normal (non-tree) report with group summaries turned on, so the platform computes
            // the SUM columns listed in GetSummaryColumnInfo.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("账单食品明细查询", "016003000000059", SubSystemType.BASE), base.Context.UserLocale.LCID);
            this.ReportProperty.IsGroupSummary = true;
            // The staging table has to exist before any query runs, because GetRptDataSql inserts
            // into tmpRptTbl without checking for it.
            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Produces the title line above the grid by echoing the custom filter's ranges back as
        /// text.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject custFilter = filter.FilterParameter.CustomFilter;
            ReportTitles result = new ReportTitles();
            // Titles are added only when at least one organization is chosen. Without one,
            // GetWhere forces an empty result, so an empty title set is returned.
            if (GetDataByKey(custFilter, "FOrgId").Length > 0)
            {
                //自定义过滤条件通过filter.FilterParameter.CustomFilter获得
                result.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(custFilter, "FBeginDate")).ToShortDateString());
                result.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(custFilter, "FEndDate")).ToShortDateString());
                // Shift bounds are converted with Convert.ToInt64, so a shift value that is not
                // numeric throws here instead of producing a title.
                result.AddTitle("FMoreCont", GetTitleScropeInt(Convert.ToInt64(custFilter["FBeginMoreCont"]), Convert.ToInt64(custFilter["FEndMoreCont"])));
                result.AddTitle("FBillNumber", GetTitleScropeStr(GetDataByKey(custFilter, "FBeginBillNumber").ToString(), GetDataByKey(custFilter, "FEndBillNumber").ToString()));
                result.AddTitle("FFloorNumber", GetTitleScrope((DynamicObject)custFilter["FBeginFloorNumber"], (DynamicObject)custFilter["FEndFloorNumber"]));
                result.AddTitle("FRoomNumber", GetTitleScrope((DynamicObject)custFilter["FBeginRoomNumber"], (DynamicObject)custFilter["FEndRoomNumber"]));
                result.AddTitle("FFoodNo", GetTitleScrope((DynamicObject)custFilter["FBeginFoodNo"], (DynamicObject)custFilter["FEndFoodNo"]));
                result.AddTitle("FCancel", GetTitleScrope((DynamicObject)custFilter["FBeginCancelNumb"], (DynamicObject)custFilter["FEndCancelNumber"]));
                result.AddTitle("FOrderEmp", GetTitleScropeUser((DynamicObject)custFilter["FBeginOrderEmpNumber"], (DynamicObject)custFilter["FEndOrderEmpNumber"]));
                result.AddTitle("FBillStatus", GetTitleBillStatus(custFilter["FBillStatus"].ToString()));
            }
            return result;
        }

        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Columns are rebuilt on every request, which also refreshes the amount-view
            // permission flag set in BuildRptHeader.
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// Marks whether the parent report's drill-down values have already been copied into this
        /// instance's custom filter. It starts at 0 and is set to 1 after the first copy.
        /// </summary>
        int flag = 0;

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // A non-null parent filter means this report was opened by drilling down from another
            // report row.
            FilterParameter filterParameter = filter.GetParentReportFilter();
            // The copy happens only on the first build. Later refreshes keep whatever the custom
            // filter then holds, including edits the user made after drilling down.
            if (filterParameter != null && flag == 0)
            {
                Dictionary<string, object> dicParentRowValues = filter.GetParentReportCurrentRow();
                filter.FilterParameter.CustomFilter["FOrgID"] = dicParentRowValues["FOrgID"];
                // The parent row's single business date and bill number become both ends of their
                // ranges. For example, a parent row for bill 00042 on one date narrows this report
                // to exactly that bill on that date.
                filter.FilterParameter.CustomFilter["FBeginDate"] = dicParentRowValues["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FEndDate"] = dicParentRowValues["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FBeginBillNumber"] = dicParentRowValues["FBillNumber"];
                filter.FilterParameter.CustomFilter["FEndBillNumber"] = dicParentRowValues["FBillNumber"];
                // Floor and room bounds come from the parent's filter, not from its row, and are
                // read under the parent's key names (FBeginFloorId and so on) but stored under
                // this report's names.
                filter.FilterParameter.CustomFilter["FBeginFloorNumber"] = filterParameter.CustomFilter["FBeginFloorId"];
                filter.FilterParameter.CustomFilter["FEndFloorNumber"] = filterParameter.CustomFilter["FEndFloorId"];
                filter.FilterParameter.CustomFilter["FBeginRoomNumber"] = filterParameter.CustomFilter["FBeginRoomId"];
                filter.FilterParameter.CustomFilter["FEndRoomNumber"] = filterParameter.CustomFilter["FEndRoomId"];
                filter.FilterParameter.CustomFilter["FBillStatus"] = filterParameter.CustomFilter["FBillStatus"];
                filter.FilterParameter.CustomFilter["FBeginMoreCont"] = filterParameter.CustomFilter["FBeginMoreCont"];
                filter.FilterParameter.CustomFilter["FEndMoreCont"] = filterParameter.CustomFilter["FEndMoreCont"];
                flag = 1;
            }

            // The platform passes in tableName as the table the grid will read; SetRptData fills
            // it.
            SetRptData(tableName, filter);
        }

        //关闭报表时的系统函数
        public override void CloseReport()
        {            
            base.CloseReport();
        }
        //关闭报表实例的系统函数
        public override void CloseReportInstance()
        {
            // The staging table is created in Initialize for the lifetime of the report instance,
            // so it is handed to DropTmpTbl only when the instance itself closes.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// Defines the grid columns. Each key has to match a column name produced by the SELECT …
        /// INTO in GetRptDataSql, or that column shows no data.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            //是否有查看金额的权限
            this.canViewAmount = this.IsCanViewAmount("DE_TALNOVEL_BillFoodQueryRpt");
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.BASE), base.Context.UserLocale.LCID));
            // Each column takes a storage type from SqlStorageType (date, int, decimal and so on),
            // and the columns with none given fall back to the platform default.
            header.AddChild("FBUSINESSDATE", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000030", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime);
            header.AddChild("FMORECONT", new LocaleValue(ResManager.LoadKDString("更次", "016003000000031", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlInt);
            header.AddChild("FBILLNUMBER", new LocaleValue(ResManager.LoadKDString("账单编号", "016003000000060", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FFLOORNUMBER", new LocaleValue(ResManager.LoadKDString("楼层编码", "016003000000061", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FFLOORNAME", new LocaleValue(ResManager.LoadKDString("楼层名称", "016003000000062", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FROOMNUMBER", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FROOMNAME", new LocaleValue(ResManager.LoadKDString("房台名称", "016003000000064", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FBillStatus", new LocaleValue(ResManager.LoadKDString("账单状态", "016003000000065", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FFOODNO", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FFOODNAME", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.BASE), base.Context.UserLocale.LCID));

            header.AddChild("FCAUSENAME", new LocaleValue(ResManager.LoadKDString("取消原因", "016003000000068", SubSystemType.BASE), base.Context.UserLocale.LCID));
            header.AddChild("FFEEL", new LocaleValue(ResManager.LoadKDString("口味", "016003000000069", SubSystemType.BASE), base.Context.UserLocale.LCID));

            // The quantity and amount columns here are the same six that GetSummaryColumnInfo
            // totals, plus the rate column, which is not totalled.
            header.AddChild("FQTY", new LocaleValue(ResManager.LoadKDString("下单数量", "016003000000070", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FFREEQTY", new LocaleValue(ResManager.LoadKDString("招待数量", "016003000000071", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FCANCELQTY", new LocaleValue(ResManager.LoadKDString("取消数量", "016003000000072", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FTOTALAMT", new LocaleValue(ResManager.LoadKDString("销售金额", "016003000000073", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FActionTime", new LocaleValue(ResManager.LoadKDString("开台时间", "016003000000073", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            header.AddChild("FCHECKOUTTIME", new LocaleValue(ResManager.LoadKDString("结账时间", "016003000000073", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            header.AddChild("FORDEREMPNO", new LocaleValue(ResManager.LoadKDString("操作员工编码", "016003000000074", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlChar);
            header.AddChild("FORDEREMPNAME", new LocaleValue(ResManager.LoadKDString("操作员工名称", "016003000000075", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlChar);

            header.AddChild("FFEEL", new LocaleValue(ResManager.LoadKDString("口味", "016003000000069", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            header.AddChild("FRateAMOUNT", new LocaleValue(ResManager.LoadKDString("税率", "016003000000072", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FTAXAMOUNT", new LocaleValue(ResManager.LoadKDString("税额", "016003000000077", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FNOTAXSALEAMT", new LocaleValue(ResManager.LoadKDString("不含税销售金额", "016003000000078", SubSystemType.BASE), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            return header;
        }

        //获取报表数据SQL
        private void SetRptData(string tableName, IRptParams filter)
        {

            List<SqlObject> lstSqlBuilder = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSqlBuilder.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(base.Context, lstSqlBuilder);
        }

        /// <summary>
        /// Holds the ORDER BY list for the sequence column. It is rebuilt on every GetRptDataSql
        /// call, starting from FSUMSORT.
        /// </summary>
        string sumOrderby = string.Empty;
     
        string tempStatusTable = string.Empty;
        string tOrderTable = string.Empty;
        string tReciveTable = string.Empty;
        string tInStockTable = string.Empty;
        string tReturnTable = string.Empty;
        string tFilterOrderTable = string.Empty;
        string tSummaryTable = string.Empty;

        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSqlData = new StringBuilder();

        IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

        //建临时表
        protected void CreateDataTable()
        {
            IDBService idbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The generated name is stored in tmpRptTbl. Every later insert, select and truncate
            // in this class goes through that one name.
            tmpRptTbl = idbService.CreateTemporaryTableName(base.Context);

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sbSql.AppendLine("     FGUID varchar(36) null, ");
            sbSql.AppendLine("     FORGNUMBER varchar(30),");
            sbSql.AppendLine("     FORGNAME   nvarchar(100) , "); 
            sbSql.AppendLine("     FBUSINESSDATE  datetime  null, ");
            sbSql.AppendLine("     FMORECONT  int null default(0), ");
            sbSql.AppendLine("     FBILLNUMBER  varchar(30)  null,");

            sbSql.AppendLine("     FFLOORNUMBER  varchar(30)  null , ");
            sbSql.AppendLine("     FFLOORNAME nvarchar(100)  null,");
            sbSql.AppendLine("     FROOMNUMBER  varchar(30)  null, ");
            sbSql.AppendLine("     FROOMNAME  nvarchar(100)  null , ");
            sbSql.AppendLine("     FBillStatus  nvarchar(30)  null, ");
            sbSql.AppendLine("     FFOODNO  nvarchar(30)  null, ");
            sbSql.AppendLine("     FFOODNAME  nvarchar(100)  null, ");
            sbSql.AppendLine("     FQTY  decimal(23,10)  null default(0), ");
            sbSql.AppendLine("     FFREEQTY  decimal(23,10) null default(0), ");
            sbSql.AppendLine("     FCANCELQTY decimal(23,10) null default(0), ");
            sbSql.AppendLine("     FCAUSEID   int  null default(0), ");
            sbSql.AppendLine("     FCAUSENAME  nvarchar(100)  null, ");
            sbSql.AppendLine("     FTOTALAMT decimal(23,10) null default(0), ");
            sbSql.AppendLine("     FORDEREMPNO nvarchar(30)  null , ");
            sbSql.AppendLine("     FORDEREMPNAME nvarchar(100) null , ");
            sbSql.AppendLine("     FActionTime    datetime  null,");
            sbSql.AppendLine("     FCheckoutTime    datetime  null,");
            sbSql.AppendLine("     FFEEL nvarchar(100) null , ");
            sbSql.AppendLine("     FRateAMOUNT  decimal(23,10)  null default(0), ");
            sbSql.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            sbSql.AppendLine("     FNOTAXSALEAMT  decimal(23,10)  null default(0), ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // FORDER is not filled by the INSERT in GetRptDataSql, so every staged row gets its
            // default empty string.
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own committed transaction, so the table
            // exists regardless of any ambient transaction around Initialize.
            using (KDTransactionScope tran = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                tran.Complete();
            }
        }

        //得到报表数据汇总sql
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();

            // The INSERT is positional. Each SELECT expression below fills the column at the same
            // place in this list, whatever its alias; for example, the bill state name aliased
            // FStatusName lands in FBillStatus.
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (FGUID,FORGNUMBER,FORGNAME,FBUSINESSDATE,FMORECONT,FBILLNUMBER,FFLOORNUMBER");
            sbSql.AppendLine(" ,FFLOORNAME,FROOMNUMBER,FROOMNAME,FBillStatus,FFOODNO,FFOODNAME,FQTY,FFREEQTY");
            sbSql.AppendLine(" ,FCANCELQTY,FCAUSEID,FCAUSENAME,FTOTALAMT,FORDEREMPNO,FORDEREMPNAME,FActionTime,FCheckoutTime,FFEEL,FRateAMOUNT,FTAXAMOUNT,FNOTAXSALEAMT,");
            sbSql.AppendLine("     FPriceDecimal,");//单价精度
            sbSql.AppendLine("     FAmountDecimal, ");//金额精度
            sbSql.AppendLine("     FQtyDecimal, ");//数量精度
            sbSql.AppendLine("     FSUMSORT");
            sbSql.AppendLine(" )");
            sbSql.AppendLine(" SELECT  NEWID()");
            sbSql.AppendLine(",TORG.FNUMBER as FORGNUMBER,T5.FNAME as FORGNAME --组织");
            sbSql.AppendLine(",b.ShopDay as FBUSINESSDATE,  --营业日期");
            sbSql.AppendLine("bs.MoreCont as FMoreCont --更次");
            // Makes a five-character bill number from streamID. For example, streamID 42 gives
            // 100042, whose characters 2 to 6 are "00042". GetWhere and getAdvancedWhere repeat
            // this exact expression so that filters compare the same text.
            sbSql.AppendLine(",substring(convert(char(6),100000 + bs.streamID),2,5) as FBillNumber");
            sbSql.AppendLine(",f.FNumber as FFloorNumber,fl.FName as FFloorName--楼层");
            sbSql.AppendLine(",b.RoomNo as FRoomNumber, rl.FName as FRoomName--房台");


            sbSql.AppendLine(", bsd.StateName AS FStatusName--账单状态");
            sbSql.AppendLine(",bf.FoodNo as FFOODNO,bf.FoodName--食品");
            sbSql.AppendLine(",bf.qty FQTY --下单数量");
            sbSql.AppendLine(",bf.FreeQty --招待数量");
            sbSql.AppendLine(",bf.CancelQty --取消数量");
            sbSql.AppendLine(",bf.CauseID as FCAUSEID,T5C.FNAME as FCAUSENAME --取消原因");

            sbSql.AppendLine(",isnull(bf.TotalAmt,0) FTOTALAMT--销售金额");
            sbSql.AppendLine(",TST.FNUMBER FORDEREMPNO --下单员工编码");
            sbSql.AppendLine(",TST.FNAME FORDEREMPNAME ");

            sbSql.AppendLine(",bs.ActionTime as FActionTime,bs.DoneTime as FCheckoutTime --开台时间，结账时间");
            sbSql.AppendLine(",bf.Feel FFEEL --口味 ");
            // Missing rate and tax values are stored as 0 rather than NULL, so the SUM columns and
            // the decimal defaults stay numeric.
            sbSql.AppendLine(",isnull(bf.FoodRate,0) as FRateAMOUNT --税率 ");
            sbSql.AppendLine(",isnull(bf.RateAmt,0) as FTAXAMOUNT--税额");
            sbSql.AppendLine(",isnull(bf.RateNotTotalAmt,0) as FNOTAXSALEAMT--不含税销售金额 ");
            // Price, amount and quantity precision are fixed at 2 decimals for every row.
            sbSql.AppendLine(" ,2 AS FPriceDecimal, ");
            sbSql.AppendLine(" 2 AS FAmountDecimal, ");
            sbSql.AppendLine(" 2 AS FQtyDecimal, ");
            // Every inserted row is a detail row (FSUMSORT 0). Subtotal and total rows come from
            // the platform's group summary, not from this SQL.
            sbSql.AppendLine(" 0 AS FSUMSORT");

            // Starts from bill state rows and left-joins food lines. The organization condition in
            // GetWhere tests bf.FShopID, which is NULL for a state without food lines, so those
            // rows drop out whenever an organization is chosen.
            sbSql.AppendLine("FROM POS_BillState bs ");
            sbSql.AppendLine("LEFT JOIN POS_BillFood bf ON bf.BillID = bs.BillID and bf.FShopID = bs.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_Bill b ON b.BillID = bf.BillID  and b.FShopID = bf.FShopID ");

            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS TORG ON bf.fshopid=TORG.FORGID");
            // The organization, room, floor and cause names are joined in the user's locale
            // through LCID, so a missing translation leaves the name NULL rather than removing the
            // row.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L T5  ON T5.FORGID=bf.fshopid AND T5.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));

            sbSql.AppendLine("LEFT JOIN POS_BillStateDef bsd ON bsd.BillState = bs.BillState and bsd.FShopID = bs.FShopID ");

            // Rooms are matched by room number within the bill's shop, and the floor is then
            // reached through the room. Floor filters therefore apply only to bills whose room is
            // found.
            sbSql.AppendLine("LEFT OUTER JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN POS_Floor f ON f.FID   = r.FFloorInfo ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FlocaleID = {0}", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_Cause C ON C.FNUMBER = bf.CauseID AND C.FUSEORGID = bf.FShopID  ");
            sbSql.AppendLine(string.Format(" LEFT JOIN POS_Cause_L T5C ON T5C.fid=C.FID AND T5C.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            // The ordering employee is resolved against T_SEC_USER, so FORDEREMPNO and
            // FORDEREMPNAME hold that user's number and name.
            sbSql.AppendLine("LEFT OUTER JOIN T_SEC_USER TST ON BF.OrderEmpID=TST.FUserID ");


            // WHERE 1=1 lets every generated condition, basic and advanced, start with AND without
            // tracking whether it comes first.
            sbSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            //如果前段有排序字段，则need--加上前段的排序字段
            sumOrderby = "FSUMSORT";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                // For example, a grid sort string "FQTY DESC" gives "FSUMSORT,FQTY DESC", so
                // detail rows always come before summary rows and the user's sort applies within
                // them.
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }

            // KSQL_SEQ is a format template from the base class; the order list is placed into it,
            // and the result becomes an extra column of the SELECT … INTO.
            string seqSql = string.Format(KSQL_SEQ, sumOrderby);

            sbSql.AppendLine(" SELECT FORGNUMBER,FORGNAME,FBUSINESSDATE,FMoreCont,FBILLNUMBER,FFLOORNUMBER");
            sbSql.AppendLine(",FFLOORNAME,FROOMNUMBER,FROOMNAME,FBillStatus,FFOODNO,FFOODNAME,FQTY,FFREEQTY");
            sbSql.AppendLine(",FCANCELQTY,FCAUSEID,FCAUSENAME,FTOTALAMT,FORDEREMPNO,FORDEREMPNAME,FActionTime,FCheckoutTime,FFEEL,FRateAMOUNT,FTAXAMOUNT,FNOTAXSALEAMT,");
            sbSql.AppendLine(" FPriceDecimal, FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT ");
            // SELECT … INTO creates tableName from the staged rows. tableName therefore must not
            // exist yet when the batch runs.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", seqSql, tableName, tmpRptTbl));
            //清空表
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            return sbSql.ToString();
        }

        //对汇总行部分只计算这几个字段
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            var SummaryField = new SummaryField("FQTY", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            SummaryField = new SummaryField("FFREEQTY", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            SummaryField = new SummaryField("FCANCELQTY", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            SummaryField = new SummaryField("FTOTALAMT", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            SummaryField = new SummaryField("FTAXAMOUNT", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            SummaryField = new SummaryField("FNOTAXSALEAMT", Enu_SummaryType.SUM);
            lstSummaryField.Add(SummaryField);
            return lstSummaryField;
        }

        //获取过滤条件：WHERE...
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject custFilter = filter.FilterParameter.CustomFilter;
            //组织
            if (GetDataByKey(custFilter, "FOrgId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND bf.FShopID in ({0})", ToIdList(custFilter["FOrgId"].ToString())));
                // The business date range is inclusive at both ends. It is written with
                // ToShortDateString, so the literal follows the server culture's short date
                // format.
                sbSql.AppendLine(string.Format(" AND b.ShopDay BETWEEN '{0}' AND '{1}' ", Convert.ToDateTime(GetDataByKey(custFilter, "FBeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(custFilter, "FEndDate")).ToShortDateString()));
            }
            else
                sbSql.AppendLine(" AND 1<>1");

            //更次
            if (custFilter["FBeginMoreCont"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND bs.MoreCont >='{0}' ", Convert.ToInt64(custFilter["FBeginMoreCont"]).ToString(CultureInfo.InvariantCulture)));
            }
            if (custFilter["FEndMoreCont"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND bs.MoreCont <= '{0}' ", Convert.ToInt64(custFilter["FEndMoreCont"]).ToString(CultureInfo.InvariantCulture)));
            }
            //账单编号
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FBeginBillNumber")))
            {
                // Bill number bounds are compared as text against the zero-padded five-character
                // form. For example, bounds "00010" to "00050" keep streamIDs 10 to 50. Single
                // quotes in the input are doubled before being placed in the literal.
                sbSql.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5)>='{0}' ", GetDataByKey(custFilter, "FBeginBillNumber").ToString().Replace("'", "''")));
            }
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FEndBillNumber")))
            {
                sbSql.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5)<='{0}' ", GetDataByKey(custFilter, "FEndBillNumber").ToString().Replace("'", "''")));
            }
            //楼层
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FBeginFloorNumber")))
            {
                // Floor, room and food bounds are read from the selected base-data object's
                // "number" property through getNumberByKey, and compared as text.
                sbSql.AppendLine(string.Format(" AND f.FNUMBER>='{0}' ", getNumberByKey(custFilter, "FBeginFloorNumber", "number").Replace("'", "''")));
            }
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FendFloorNumber")))
            {
                sbSql.AppendLine(string.Format(" AND f.FNUMBER<='{0}' ", getNumberByKey(custFilter, "FEndFloorNumber", "number").Replace("'", "''")));
            }

            //房台
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FBeginRoomNumber")))
            {
                sbSql.AppendLine(string.Format(" AND  r.FNUMBER>='{0}' ", getNumberByKey(custFilter, "FBeginRoomNumber", "number").Replace("'", "''")));
            }
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FEndRoomNumber")))
            {
                sbSql.AppendLine(string.Format(" AND  r.FNUMBER<='{0}' ", getNumberByKey(custFilter, "FEndRoomNumber", "number").Replace("'", "''")));
            }


            //食品
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FBeginFoodNo")))
            {
                sbSql.AppendLine(string.Format(" AND  bf.FoodNo>='{0}' ", getNumberByKey(custFilter, "FBeginFoodNo", "number").Replace("'", "''")));
            }
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FEndFoodNo")))
            {
                sbSql.AppendLine(string.Format(" AND  bf.FoodNo<='{0}' ", getNumberByKey(custFilter, "FEndFoodNo", "number").Replace("'", "''")));
            }


            //取消原因
            if (GetDataByKey(custFilter, "FBeginCancelNumb").Length > 0)
            {
                // Cancel cause bounds are compared as numbers without quotes. ToNumberText parses
                // the cause's Number, so a number that is not numeric throws instead of reaching
                // the SQL.
                sbSql.AppendLine(string.Format(" AND  bf.CauseID>={0} ", ToNumberText(((DynamicObject)custFilter["FBeginCancelNumb"])["Number"].ToString())));
            }
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FEndCancelNumber")))
            {
                sbSql.AppendLine(string.Format(" AND  bf.CauseID<={0} ", ToNumberText(((DynamicObject)custFilter["FEndCancelNumber"])["Number"].ToString())));
            }

            //操作员工
            if (GetDataByKey(custFilter, "FBeginOrderEmpNumber").Length > 0 && ((DynamicObject)custFilter["FBeginOrderEmpNumber"])["FNumber"] != null)
            {
                sbSql.AppendLine(string.Format(" AND  TST.FNUMBER>='{0}' ", ((DynamicObject)custFilter["FBeginOrderEmpNumber"])["FNumber"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(custFilter, "FEndOrderEmpNumber").Length > 0 && ((DynamicObject)custFilter["FEndOrderEmpNumber"])["FNumber"] != null)
            {
                sbSql.AppendLine(string.Format(" AND TST.FNUMBER<='{0}' ", ((DynamicObject)custFilter["FEndOrderEmpNumber"])["FNumber"].ToString().Replace("'", "''")));
            }

            // 账单状态
            if (!string.IsNullOrEmpty(GetDataByKey(custFilter, "FBillStatus")))
            {
                // The selected status is cast to the enum. Each of the four known values maps to a
                // BillState code, ALL keeps all three codes, and any other value adds no
                // condition.
                this.billStatusEnum = (DiningRptEnums.BillStatusEnum)(Convert.ToInt64(custFilter["FBillStatus"]));
                switch (this.billStatusEnum)
                {
                    case DiningRptEnums.BillStatusEnum.KdBillNormal:
                        sbSql.AppendLine(" AND bs.BillState=49 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillCancel:
                        sbSql.AppendLine(" AND bs.BillState=50 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillResupply:
                        sbSql.AppendLine(" AND bs.BillState=51 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillALL:
                        sbSql.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                }

            }


            return sbSql.ToString();
        }

        //得到高级过滤的语句
        private string getAdvancedWhere(IRptParams filter)
        {

            string filterWhere = "";

            // The filter is upper-cased first so that the upper-case names below match however the
            // platform spelled them. Literal values in the filter are upper-cased too.
            filterWhere = filter.FilterParameter.FilterString.ToUpper().Trim();

            // Each Replace is a plain substring replacement over the whole filter string, so a
            // name that appears inside another name or inside a literal is rewritten as well.
            filterWhere = filterWhere.Replace("FORGNUMBER", "TORG.FNUMBER");
            filterWhere = filterWhere.Replace("FORGNAME", "T5.FNAME");
            filterWhere = filterWhere.Replace("FBUSINESSDATE", "B.SHOPDAY");
            filterWhere = filterWhere.Replace("FMORECONT", "BS.MORECONT");
            // The bill number maps to the same padded streamID expression as the SELECT, so
            // advanced filters compare the displayed five-character text.
            filterWhere = filterWhere.Replace("FBILLNUMBER", "substring(convert(char(6),100000 + bs.streamID),2,5)");
            filterWhere = filterWhere.Replace("FFLOORNUMBER", "F.FNUMBER");
            filterWhere = filterWhere.Replace("FFLOORNAME", "FL.FNAME");
            // The room number maps to the bill's RoomNo, the same source the SELECT uses for
            // FRoomNumber, rather than to the rooms table.
            filterWhere = filterWhere.Replace("FROOMNUMBER", "B.ROOMNO");
            filterWhere = filterWhere.Replace("FROOMNAME", "RL.FNAME");

            filterWhere = filterWhere.Replace("FFOODNO", "BF.FOODNO");
            filterWhere = filterWhere.Replace("FFOODNAME", "BF.FOODNAME");
            filterWhere = filterWhere.Replace("FQTY", "BF.QTY");
            filterWhere = filterWhere.Replace("FFREEQTY", "BF.FREEQTY");
            filterWhere = filterWhere.Replace("FCANCELQTY", "BF.CANCELQTY");
            filterWhere = filterWhere.Replace("FCAUSEID", "BF.CAUSEID");
            filterWhere = filterWhere.Replace("FCAUSENAME", "T5C.FNAME");

            filterWhere = filterWhere.Replace("FORDEREMPNO", "TST.FNUMBER");
            filterWhere = filterWhere.Replace("FORDEREMPNAME", "TST.FNAME");
            filterWhere = filterWhere.Replace("FFEEL", "BF.FEEL"); 


            // An empty filter stays empty, so nothing is appended after WHERE 1=1 and the basic
            // conditions.
            if (filterWhere != "")
            {
                filterWhere = " AND " + filterWhere;
            }

            return filterWhere;

        }

        /// <summary>
        /// Normalizes a comma-separated ID list for an IN clause. For example, " 1, 2,,3" gives
        /// "1,2,3". Empty entries are skipped, and a non-integer entry makes Convert.ToInt64 throw,
        /// so only integers reach the SQL.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> lstIds = new List<string>();
            foreach (string id in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                lstIds.Add(Convert.ToInt64(id.Trim()).ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", lstIds.ToArray());
        }

        private static string ToNumberText(string value)
        {
            // Parses with the invariant culture and writes the value back the same way. For
            // example, " 1,000.50 " gives "1000.50", because NumberStyles.Number accepts thousands
            // separators and decimal keeps the trailing zero.
            return decimal.Parse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads one property, sKey, from the base-data object stored under sFidldID in the filter,
        /// and returns an empty string when nothing is selected there.
        /// </summary>
        private string getNumberByKey(DynamicObject dyFilter, string sFidldID, string sKey)
        {
            DynamicObject dobj = null;
            dobj = (DynamicObject)dyFilter[sFidldID];
            if (dobj != null)
            {
                return dobj[sKey].ToString();
            }
            else
                return "";
        }

    }
}
