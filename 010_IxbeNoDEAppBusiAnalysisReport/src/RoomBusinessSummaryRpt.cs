/*
 * Builds a per-room sales summary from point-of-sale bills, totalling openings, guests, food,
 * discount, service, room and payment amounts by organization, room type, floor and room.
 * Initialize creates a staging table. When data is requested, BuilderReportSqlAndTempTable runs
 * one SQL batch from GetRptDataSql that fills the staging table from the bill tables, filtered by
 * GetWhere and getAdvancedWhere, copies the rows with row numbers into the framework's table, then
 * truncates the staging table. GetReportData reads that table back and recomputes the per-guest,
 * per-opening and seat-use ratios from each row's own totals, while GetSummaryColumnInfo and
 * GetSummaryColumsSQL give grouped summaries the same ratio-of-sums rules. The inclusive day count
 * taken from the filter dates is held in a field set by GetRptDataSql and reused by the later
 * steps, so the query must be built before data or summaries are read; CloseReportInstance drops
 * the staging table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 房台营业汇总报表
    /// </summary>
    [Description("房台营业汇总报表服务端插件")]
    public class RoomBusinessSummaryRpt : RoomBusinessSummaryRptCommon
    {

        #region  变量
        private bool onlyShowSummary;

        //汇总依据
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        //排序
        private string sumOrderby = string.Empty;

        //过滤的状态表
        private string tempStatusTable = string.Empty;

        //销售订单表
        private string tOrderTable = string.Empty;

        //销售发票表
        private string tReciveTable = string.Empty;

        //销售出库
        private string tInStockTable = string.Empty;

        //退货通知
        private string tReturnTable = string.Empty;

        //过滤后的销售订单
        private string tFilterOrderTable = string.Empty;

        //汇总表
        private string tSummaryTable = string.Empty;

        //客户过滤条件
        private DynamicObject custFilter;

        //动态sql
        private List<SqlObject> lstSql2 = new List<SqlObject>();

        private List<SqlObject> lstSql = new List<SqlObject>();

        private StringBuilder tempSql = new StringBuilder();

        private StringBuilder sbSql = new StringBuilder();

        //排序
        private string orderBy;

        //服务
        private IDBService service = ServiceHelper.GetService<IDBService>();

        //天数
        private int dayCount = 1;

        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // After base initialization, IsGroupSummary below turns on grouped subtotals, which is
            // why GetSummaryColumnInfo and GetSummaryColumsSQL are overridden, and CreateDataTable
            // makes the staging table here once, to be reused by every query until
            // CloseReportInstance drops it.
            base.Initialize();
            // 设置报表类型:普通报表/分析报表
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            // 设置报表名称
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("房台营业汇总报表", "016003000000320", SubSystemType.BD), base.Context.UserLocale.LCID);
            // 简单字段类型(即所有字段均为可以group by的类型)
            this.ReportProperty.SimpleAllCols = false;
            //是否显示小计
            this.ReportProperty.IsGroupSummary = true;
            // 创建临时表
            this.CreateDataTable();
            SetDecimalControl();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// The framework passes the name of the table it will read; SetRptData creates that table,
        /// because the generated script fills it with SELECT INTO.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 报表界面关闭时，会调用此事件
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表实体(FormId)时会调用此方法(缓存也会清)
        /// </summary>
        public override void CloseReportInstance()
        {
            // Drops the staging table made in Initialize before base cleanup; CloseReport does not
            // drop it, so it survives between queries of the same report instance.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 构建报表表头
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Each header key must match a column of the result table produced by GetRptDataSql;
            // counts are typed Sqlint and money and ratio columns SqlDecimal, while
            // FRoomTypeNumber, FFloorNumber, FOrgID and the precision and sort columns exist in
            // the table but get no header here.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.BD), base.Context.UserLocale.LCID));
            header.AddChild("FRoomNumber", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", SubSystemType.BD)));
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016003000000064", SubSystemType.BD)));
            header.AddChild("FRoomTypeName", new LocaleValue(ResManager.LoadKDString("房台类型", "016003000000321", SubSystemType.BD)));
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层", "016003000000322", SubSystemType.BD)));
            header.AddChild("FSeatPersonNum", new LocaleValue(ResManager.LoadKDString("座位数", "016003000000323", SubSystemType.BD)), SqlStorageType.Sqlint);
            header.AddChild("FOpenNum", new LocaleValue(ResManager.LoadKDString("开台次数", "016003000000324", SubSystemType.BD)), SqlStorageType.Sqlint);
            header.AddChild("FRoomPersonNum", new LocaleValue(ResManager.LoadKDString("人数", "016003000000076", SubSystemType.BD)), SqlStorageType.Sqlint);
            header.AddChild("FFoodAmt", new LocaleValue(ResManager.LoadKDString("食品费", "016003000000077", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FTotalAmt", new LocaleValue(ResManager.LoadKDString("食品净售金额", "016003000000078", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FTotalAmtCap", new LocaleValue(ResManager.LoadKDString("食品进位差", "016003000000079", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FServAmt", new LocaleValue(ResManager.LoadKDString("服务费", "016003000000083", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FRoomAmt", new LocaleValue(ResManager.LoadKDString("房费", "016003000000325", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FDiscPrice", new LocaleValue(ResManager.LoadKDString("折扣价", "016003000000080", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FDiscPerAmt", new LocaleValue(ResManager.LoadKDString("单折扣", "016003000000082", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FCap", new LocaleValue(ResManager.LoadKDString("账单进位差", "016003000000326", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016003000000084", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FActualAmt", new LocaleValue(ResManager.LoadKDString("实收金额", "016003000000102", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016003000000098", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FIncome", new LocaleValue(ResManager.LoadKDString("收入净额", "016003000000103", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016003000000104", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016003000000085", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FBusinessAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016003000000105", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FNoBusinessAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016003000000106", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FAverageAmt", new LocaleValue(ResManager.LoadKDString("人均消费", "016003000000327", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FSingleAmt", new LocaleValue(ResManager.LoadKDString("单消费", "016003000000330", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            header.AddChild("FAttendance", new LocaleValue(ResManager.LoadKDString("上座率", "016003000000328", SubSystemType.BD)), SqlStorageType.SqlDecimal);
            return header;
        }

        /// <summary>
        /// 设置报表数据
        /// </summary>
        /// <param name="tableName">报表临时表</param>
        /// <param name="filter">过滤条件</param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole generated script runs as one batch with an empty parameter list, since
            // GetRptDataSql writes every value, filter text included, straight into the SQL
            // string.
            List<SqlObject> stdParams = new List<SqlObject>();
            StringBuilder strSql = new StringBuilder();
            // 拼写销售报表SQL并写入临时报表
            strSql.AppendLine(this.GetRptDataSql(tableName, filter));
            //取得SQL语句
            stdParams.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, stdParams);
        }

        /// <summary>     
        /// 创建临时表   
        /// </summary>
        protected void CreateDataTable()
        {
            // The staging table gets a fresh temporary name from the database service and is kept
            // in tmpRptTbl, which GetRptDataSql inserts into, copies from and truncates.
            IDBService iDBService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = iDBService.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpRptTbl));
            // FGUID and FORDER are not in GetRptDataSql's insert list, so FGUID stays NULL and
            // FORDER takes its empty-string default, which keeps its NOT NULL rule satisfied.
            strSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            strSql.AppendLine("     FRoomNumber  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FRoomName  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FSeatPersonNum  INT  NULL, ");
            strSql.AppendLine("     FRoomTypeNumber  VARCHAR(36)  NULL, ");
            strSql.AppendLine("     FRoomTypeName  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FFloorNumber  VARCHAR(36)  NULL, ");
            strSql.AppendLine("     FFloorName  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FOrgID  INT  NULL, ");
            strSql.AppendLine("     FOrgName  NVARCHAR(100)  NULL, ");
            strSql.AppendLine("     FOpenNum  INT  NULL DEFAULT(0), ");
            strSql.AppendLine("     FRoomPersonNum INT  NULL DEFAULT(0), ");
            // DECIMAL(23,10) keeps ten fractional digits for amounts and ratios; the AVG summary
            // in GetSummaryColumsSQL rounds to the same ten places.
            strSql.AppendLine("     FFoodAmt DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FTotalAmt  decimal(23,10)  null default(0), ");
            strSql.AppendLine("     FTotalAmtCap  decimal(23,10)  null default(0), ");
            strSql.AppendLine("     FDiscPerAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FDiscPrice  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FServAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FRoomAmt DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FCap  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FBillAmt DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FActualAmt DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FCredit DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FIncome  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FCashAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FInvAmt DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FBusinessAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FNoBusinessAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FAverageAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FSingleAmt  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FAttendance  DECIMAL(23,10) DEFAULT(0), ");
            strSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            strSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            strSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            strSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            strSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行,100:小计 101：总计，");
            strSql.AppendLine(" ) ");
            // The CREATE TABLE runs in its own RequiresNew scope, so it commits on its own and is
            // not rolled back with any transaction the caller has open.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// 拼写取报表数据的SQL
        /// 默认的不用"select distinct 要保证取出报表中的所有数据行"
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            // The returned script has three statements in order: an INSERT...SELECT writing one
            // aggregated row per room group into the staging table, a SELECT INTO copying those
            // rows with a ROW_NUMBER identity into tableName, and a TRUNCATE emptying the staging
            // table for the next query.
            StringBuilder strSql = new StringBuilder();
            DynamicObject defaultFilter = filter.FilterParameter.CustomFilter;
            // Inclusive days between the filter's begin and end dates: equal dates give 0 + 1 = 1,
            // and an end three days after the begin gives 3 + 1 = 4; TimeSpan.Days drops any
            // partial day. It is kept in the field because the attendance formulas here, in
            // GetReportData and in GetSummaryColumsSQL all divide by it.
            this.dayCount = (Convert.ToDateTime(GetDataByKey(defaultFilter, "FEndDate")) - Convert.ToDateTime(GetDataByKey(defaultFilter, "FBeginDate"))).Days + 1;

            //首先将报表数据写到临时表里
            strSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            // This column list must stay in the same order as the SELECT expressions below,
            // because INSERT...SELECT matches columns by position, not by alias.
            strSql.AppendLine(" (");
            strSql.AppendLine("     FRoomNumber, ");
            strSql.AppendLine("     FRoomName  , ");
            strSql.AppendLine("     FSeatPersonNum  , ");
            strSql.AppendLine("     FRoomTypeNumber  , ");
            strSql.AppendLine("     FRoomTypeName , ");
            strSql.AppendLine("     FFloorNumber  , ");
            strSql.AppendLine("     FFloorName , ");
            strSql.AppendLine("     FOrgID  , ");
            strSql.AppendLine("     FOrgName  , ");
            strSql.AppendLine("     FOpenNum  , ");
            strSql.AppendLine("     FRoomPersonNum , ");
            strSql.AppendLine("     FFoodAmt , ");
            strSql.AppendLine("     FTotalAmt , ");
            strSql.AppendLine("     FTotalAmtCap , ");
            strSql.AppendLine("     FDiscPerAmt , ");
            strSql.AppendLine("     FDiscPrice , ");
            strSql.AppendLine("     FServAmt  , ");
            strSql.AppendLine("     FRoomAmt, ");
            strSql.AppendLine("     FCap  , ");
            strSql.AppendLine("     FBillAmt , ");
            strSql.AppendLine("     FActualAmt , ");
            strSql.AppendLine("     FCredit , ");
            strSql.AppendLine("     FIncome , ");
            strSql.AppendLine("     FCashAmt , ");
            strSql.AppendLine("     FInvAmt , ");
            strSql.AppendLine("     FBusinessAmt  , ");
            strSql.AppendLine("     FNoBusinessAmt , ");
            strSql.AppendLine("     FAverageAmt , ");
            strSql.AppendLine("     FSingleAmt , ");
            strSql.AppendLine("     FAttendance , ");
            strSql.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            strSql.AppendLine("     FAmountDecimal ,--金额精度控制字段 ");
            strSql.AppendLine("     FQtyDecimal, --数量精度控制字段");
            strSql.AppendLine("     FSUMSORT   --0：明细行，100:小计 101：总计，");
            strSql.AppendLine(" )");
            strSql.AppendLine("select b.roomno as FRoomNumber,");
            strSql.AppendLine("rsl.FNAME  as FRoomName ,");
            strSql.AppendLine("isnull(rs.personnum,0) as FSeatPersonNum,");
            strSql.AppendLine("rt.FNUMBER  as FRoomTypeNumber,");
            strSql.AppendLine("rtl.FNAME as FRoomTypeName,");
            strSql.AppendLine("f.FNUMBER  as FFloorNumber,");
            strSql.AppendLine("fl.FNAME as FFloorName,");
            strSql.AppendLine("orgl.FORGID as FOrgID,");
            strSql.AppendLine("orgl.FNAME as FOrgName,");
            // FOpenNum counts the non-null bill IDs among the joined rows of each room group, i.e.
            // the bills that passed every filter.
            strSql.AppendLine("isnull(count(b.billid),0) as  FOpenNum ,");
            strSql.AppendLine("isnull(sum(bs.personnum),0)  as  FRoomPersonNum,");
            strSql.AppendLine("sum(bs.orderamt) as FFoodAmt ,"); //食品费
            strSql.AppendLine("isnull(sum(bf.TotalAmt),0) AS FTotalAmt,--食品净售金额");
            // The food rounding difference is the ordered amount less the absolute sum of the
            // bill's food lines; orderamt 100.40 against food lines summing to -100.00 gives
            // 100.40 - 100.00 = 0.40.
            strSql.AppendLine("isnull(sum(bs.orderamt - bf.TotalAmt),0) AS FTotalAmtCap,--食品进位差");
            strSql.AppendLine("isnull(sum(bs.discperamt),0) as FDiscPerAmt,");
            strSql.AppendLine("isnull(sum(bs.discamt),0) as  FDiscPrice,");
            strSql.AppendLine("isnull(sum(bs.servamt),0) as FServAmt,");
            strSql.AppendLine("isnull(sum( bs.roomamt),0) as FRoomAmt,");
            // FCap is how far billamt exceeds orderamt less discamt, discperamt and disccouponamt
            // plus servamt and roomamt: with 100, 5, 0, 0, 8 and 0 the rebuilt total is 103, so a
            // billamt of 104 gives FCap 1.
            strSql.AppendLine("isnull(sum( bs.billamt-(bs.orderamt-bs.discamt-bs.discperamt-bs.disccouponamt+bs.servamt+bs.roomamt)),0) as  FCap,");
            strSql.AppendLine("sum(billamt) as  FBillAmt,");
            strSql.AppendLine("sum(pb.debit) as FActualAmt,");
            strSql.AppendLine("sum(pb.credit) as  FCredit,");
            strSql.AppendLine("sum(pb.debit-pb.credit) as  FIncome,");
            strSql.AppendLine("sum(Cash.CashAmt) as  FCashAmt,");
            strSql.AppendLine("sum(invamt)  as FInvAmt,");
            strSql.AppendLine("isnull(sum( ba.FBusinessAmt),0) as  FBusinessAmt,");
            strSql.AppendLine("isnull(sum( nba.FNoBusinessAmt),0) as  FNoBusinessAmt,");
            // Guest and per-row ratios are computed per group, with 0 for a group of zero guests
            // or rows instead of a divide-by-zero error; FSingleAmt divides here by Count(*) of
            // joined rows, and GetReportData later overwrites both from the summed columns.
            strSql.AppendLine("case when isnull(sum(bs.personnum),0) = 0 then 0 else isnull(sum(bs.billamt),0)/ isnull(sum(bs.personnum),0) end as FAverageAmt,");
            strSql.AppendLine("case when Count(*) = 0 then 0 else isnull(sum(bs.billamt),0)/Count(*) end as FSingleAmt,");
            // Attendance divides guests by the room's seat count and by dayCount; rs.personnum is
            // in the GROUP BY, so it can be used unaggregated. Ten seats and 15 guests over
            // dayCount 3 gives 15 / 10 / 3 = 0.5, while a room with no seat data or 0 seats gets
            // 0.
            strSql.AppendLine("isnull(case when (rs.personnum)*" + this.dayCount + " =0 then 0 else sum(convert(decimal(8,2),bs.personnum)) / convert(decimal(8,2),(rs.personnum)) / " + this.dayCount + "  end,0) as FAttendance,");
            // Price, amount and quantity precision are fixed at two places, and FSUMSORT 0 marks
            // every inserted row as a detail row.
            strSql.AppendLine(" 2 AS FPriceDecimal, ");   //单价精度
            strSql.AppendLine(" 2 AS FAmountDecimal, ");  //金额精度
            strSql.AppendLine(" 2 AS FQtyDecimal, ");     //数量精度 
            strSql.AppendLine(" 0 AS FSUMSORT");

            // Bills drive the query. Organization, room, floor, room type and shop period lookups
            // are LEFT joins, so a bill without a matching master row is still counted. The bill
            // state join is INNER, so a bill with no state row for its current state is dropped.
            strSql.AppendLine("from pos_bill b ");
            strSql.AppendLine("LEFT JOIN T_ORG_Organizations ORG ON ORG.FORGID = B.FSHOPID");
            strSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L orgl ON orgl.FORGID = ORG.FORGID AND orgl.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            // Joining on billstateID ties each bill to the state row of its current state, which
            // the WHERE clause then requires to be 49.
            strSql.AppendLine("inner join pos_billstate bs on b.fshopid=bs.fshopid and b.billid=bs.billid and b.billstateID=bs.billstateID and b.FShopID = bs.FShopID ");
            // Food lines are summed per bill in a subquery before the join, so a bill with many
            // food lines still adds one row and does not multiply the other sums.
            strSql.AppendLine("LEFT OUTER JOIN (SELECT b.BillID,b.FShopID, ABS(SUM(bf.TotalAmt)) AS TotalAmt");
            strSql.AppendLine("                 FROM POS_Bill b INNER JOIN POS_BillFood bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID");
            strSql.AppendLine("                 GROUP BY b.BillID,b.FShopID ) bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID ");
            // Rooms are matched on shop organization and room number, and floor and room type are
            // reached through the room row; a bill whose room number has no master row gets NULL
            // floor, type and name, and FSeatPersonNum 0.
            strSql.AppendLine("left join pos_rooms rs on b.FSHOPID =rs.FUSEORGID  and b.roomno=rs.FNUMBER   ");
            strSql.AppendLine(string.Format("left join POS_ROOMS_L rsl  on rsl.FID=rs.FID and rsl.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left outer join POS_Floor f ON f.FID   = rs.FFloorInfo");
            strSql.AppendLine(string.Format("left outer join POS_Floor_L fl ON fl.FID = f.FID and fl.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join pos_roomtype rt on rs.FUSEORGID  = rt.FUSEORGID  and rs.roomtype = rt.FNumber ");
            strSql.AppendLine(string.Format("left join POS_ROOMTYPE_L rtl on rtl.FID=rt.FID and rtl.FLocaleID={0} ", base.Context.UserLocale.LCID.ToString()));
            // Debit and credit are summed per shop and bill first, so each bill joins at most one
            // balance row.
            strSql.AppendLine("left outer join (select FShopID,BillID,sum(Credit) as Credit ,sum(Debit) as Debit from V_Pos_sum_billbalance group by  FShopID,BillID) pb on b.fshopid=pb.fshopid and b.BillID=pb.BillID ");
            strSql.AppendLine("left outer join POS_BillInvoice bi on b.fshopid=bi.fshopid and b.billid=bi.billid ");
            strSql.AppendLine("left join V_Pos_sum_Cash cash on b.BillID=cash.BillID and b.FShopID=cash.FShopID");
            strSql.AppendLine("left join V_Pos_sum_BusinessAmt ba on ba.FShopID=b.FShopID and ba.BillID=b.BillID");
            strSql.AppendLine("left join V_Pos_sum_NoBusinessAmt nba on nba.FShopID=b.FShopID and nba.BillID=b.BillID");
            // A bill falls into the shop period whose begin and end times, moved forward by the
            // whole days between BeginTime and DoneTime, enclose DoneTime; in dateadd the y (day
            // of year) part adds days just as d does. This join is what lets the period filters
            // test T.FNUMBER and TL.FName.
            strSql.AppendLine("LEFT JOIN POS_ShopPeriod T ON bs.DoneTime BETWEEN dateadd(d,Datediff(d,T.BeginTime,bs.DoneTime),T.BeginTime) AND dateadd(y,Datediff(d,T.BeginTime,bs.DoneTime),T.endtime) AND B.FShopID=T.FUseOrgId");
            strSql.AppendLine(string.Format("LEFT JOIN POS_ShopPeriod_L TL ON T.FID=TL.FID  AND TL.FLOCALEID={0}", base.Context.UserLocale.LCID.ToString()));
            // Only bills in state 49 with isrevoked 0 are reported; GetWhere and getAdvancedWhere
            // append further AND clauses right after this.
            strSql.AppendLine("where bs.billstate=49 and b.isrevoked=0     ");
            strSql.AppendLine(string.Format(" {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            // Grouping gives one row per organization, room type, room, floor and seat count;
            // keeping rs.personnum in the key is what lets the attendance expression use it
            // directly.
            strSql.AppendLine("Group by orgl.FOrgID,  orgl.FNAME,rt.FNUMBER , rtl.FNAME ,b.roomno,rsl.FNAME ,f.FNumber,fl.FName, rs.personnum ");
            strSql.AppendLine("order by orgl.FOrgID,  orgl.FNAME,rt.FNUMBER , rtl.FNAME ,b.roomno,rsl.FNAME ,f.FNumber,fl.FName, rs.personnum; ");


            // Row numbers always order by FSUMSORT first, then by the user's sort string if set;
            // every inserted row has FSUMSORT 0, so the user sort decides the order, e.g.
            // "FRoomNumber DESC" gives "ORDER BY  FSUMSORT,FRoomNumber DESC".
            sumOrderby = " FSUMSORT";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby += "," + filter.FilterParameter.SortString;
            }
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            //最后将刚才取到的数据插入到报表表中，并添加上行号
            strSql.AppendLine(" SELECT FRoomNumber,FRoomName,FSeatPersonNum,FRoomTypeNumber,FRoomTypeName,FFloorNumber,FFloorName,FOrgID,FOrgName,FOpenNum,FRoomPersonNum, ");
            strSql.AppendLine(" FFoodAmt,FTotalAmt,FTotalAmtCap,FDiscPerAmt,FDiscPrice,FServAmt,FRoomAmt,FCap,FBillAmt,FActualAmt, ");
            strSql.AppendLine(" FCredit,FIncome,FCashAmt,FInvAmt,FBusinessAmt,FNoBusinessAmt,FAverageAmt,FSingleAmt,FAttendance,FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // SELECT INTO creates tableName from these columns plus FIDENTITYID, so tableName must
            // not exist yet and its column types follow the staging table.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            strSql.AppendLine(string.Format(" {0}", orderBy));
            //写入后把临时表数据删除
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            return strSql.ToString();
        }

        /// <summary>
        /// 拼装条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Every clause starts with AND, so the text can follow the fixed WHERE condition in
            // GetRptDataSql directly.
            var returnSQL = new StringBuilder();

            var formFilter = filter.FilterParameter.CustomFilter;

            //单据基本条件
            if (GetDataByKey(formFilter, "FOrgId").Length > 0)
            {
                // The organization list is split on commas, empty entries are dropped, and each
                // part is parsed as a 64-bit integer before the parts are rejoined, so "101, 102,"
                // becomes "101,102"; a part that is not a number throws FormatException.
                returnSQL.AppendLine(string.Format(" AND b.FShopID IN ({0})", string.Join(",", formFilter["FOrgId"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToInt64(x.Trim())))));
            }
            else
            {
                // With no organization chosen, an always-false condition returns no rows instead
                // of every shop's bills.
                returnSQL.AppendLine(" AND 1<>1");
            }
            //营业日
            if (formFilter["FBeginDate"] != null && formFilter["FBeginDate"].ToString() != "0")
            {
                // Date bounds apply to the bill's SHOPDAY; a missing value or one stored as "0"
                // adds no bound.
                returnSQL.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(formFilter, "FBeginDate"))));
            }

            if (formFilter["FEndDate"] != null && formFilter["FEndDate"].ToString() != "0")
            {
                returnSQL.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(formFilter, "FEndDate"))));
            }

            if (GetDataByKey(formFilter, "FBeginPeriodId").Length > 0)
            {
                // Range bounds compare the chosen item's Number as text, with single quotes
                // doubled to stay inside the literal; because the comparison is textual, "10"
                // sorts before "9".
                returnSQL.AppendLine(string.Format(" AND T.FNUMBER >= '{0}'", ((DynamicObject)formFilter["FBeginPeriodId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(formFilter, "FEndPeriodId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND T.FNUMBER <= '{0}'", ((DynamicObject)formFilter["FEndPeriodId"])["Number"].ToString().Replace("'", "''")));
            }

            // Floor, room type and room ranges follow the same pattern; the room range tests
            // b.RoomNo, the number on the bill, not the room master's number.
            if (GetDataByKey(formFilter, "FBeginFloorId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND f.FNUMBER >= '{0}'", ((DynamicObject)formFilter["FBeginFloorId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(formFilter, "FEndFloorId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND f.FNUMBER <= '{0}'", ((DynamicObject)formFilter["FEndFloorId"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(formFilter, "FBeginRoomTypeId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND rt.FNUMBER >= '{0}'", ((DynamicObject)formFilter["FBeginRoomTypeId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(formFilter, "FEndRoomTypeId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND rt.FNUMBER <= '{0}'", ((DynamicObject)formFilter["FEndRoomTypeId"])["Number"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(formFilter, "FBeginRoomId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND b.RoomNo >= '{0}'", ((DynamicObject)formFilter["FBeginRoomId"])["Number"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(formFilter, "FEndRoomId").Length > 0)
            {
                returnSQL.AppendLine(string.Format(" AND b.RoomNo <= '{0}'", ((DynamicObject)formFilter["FEndRoomId"])["Number"].ToString().Replace("'", "''")));
            }

            // FBillStatus "1" keeps only bills with an invoice row and "2" only bills without one;
            // any other value adds no invoice condition.
            if (formFilter["FBillStatus"].ToString().ToUpper() == "1")
            {
                returnSQL.AppendLine(" AND bi.BillID is not null  ");
            }
            else if (formFilter["FBillStatus"].ToString().ToUpper() == "2")
            {
                returnSQL.AppendLine(" AND bi.BillID is null ");
            }
            return returnSQL.ToString();
        }



        /// <summary>
        /// 取高级条件设定的条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // The advanced filter text is rewritten from report field names to the query's aliased
            // columns, e.g. "FFloorName = 'A'" becomes "FL.FNAME = 'A'". Replace is plain text, so
            // every occurrence of a name is changed. An empty filter returns an empty string, so
            // nothing is appended.
            string returnVal = "";
            //取高级过滤的条件
            returnVal = filter.FilterParameter.FilterString.Trim();
            returnVal = returnVal.Replace("FOrgNumber", "org.FNUMBER");
            returnVal = returnVal.Replace("FOrgName", "orgl.FNAME");
            returnVal = returnVal.Replace("FPeriodNumber", "T.FNUMBER");
            returnVal = returnVal.Replace("FPeriodName", "TL.FName");
            returnVal = returnVal.Replace("FFloorNumber", "F.FNUMBER");
            returnVal = returnVal.Replace("FFloorName", "FL.FNAME");
            returnVal = returnVal.Replace("FRoomTypeNumber", "rt.FNUMBER");
            returnVal = returnVal.Replace("FRoomTypeName", "rtl.FNAME");
            returnVal = returnVal.Replace("FRoomNumber", "rs.FNUMBER");
            returnVal = returnVal.Replace("FRoomName", "rsl.FNAME");
            if (returnVal != "")
            {
                returnVal = " AND " + returnVal;
            }
            return returnVal;
        }

        /// <summary>
        /// 取出报表展现的记录集，提供给界面显示数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            string strSql = "";
            string groupField = this.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string groupingFieldName = this.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            // Every row of the table built by GetRptDataSql is read, and the ordering is done
            // afterwards in memory by the identity column.
            strSql = string.Format(" SELECT * FROM {0} ", tablename, this.ReportProperty.IdentityFieldName);//防止甩单
            DataTable copy = DBUtils.ExecuteDataSet(this.Context, strSql).Tables[0];
            DataTable newTable = copy.Clone();
            // An empty result is returned as read, with no recalculation or renumbering.
            if (copy == null || copy.Rows.Count == 0)
            {
                return copy;
            }
            // Sorting by the identity field keeps the ROW_NUMBER order produced in SQL.
            DataRow[] rows = copy.Select("", this.ReportProperty.IdentityFieldName);

            //分组为空时，使用默认
            if (!copy.Columns.Contains(groupField))
            {
                groupField = "";
            }
            //总计行也要，人均消费=账单金额汇总/人数汇总
            //小计时上座率，单消费要重新计算
            for (int i = 0; i < rows.Length; i++)
            {
                // Rows with identity 1 or more get their ratios rebuilt from their own summed
                // columns, so any row covering several rooms shows a ratio of sums: bill 600 over
                // 4 guests gives FAverageAmt 150, and 600 over 3 openings gives FSingleAmt 200.
                if (Convert.ToInt32(rows[i][this.ReportProperty.IdentityFieldName]) >= 1)
                {
                    rows[i]["FAverageAmt"] = Convert.ToDecimal(rows[i]["FRoomPersonNum"]) == 0 ? 0 : Convert.ToDecimal(rows[i]["FBillAmt"]) / Convert.ToDecimal(rows[i]["FRoomPersonNum"]);
                    rows[i]["FSingleAmt"] = Convert.ToDecimal(rows[i]["FOpenNum"]) == 0 ? 0 : Convert.ToDecimal(rows[i]["FBillAmt"]) / Convert.ToDecimal(rows[i]["FOpenNum"]);
                    // Attendance uses the row's own FSeatPersonNum, so for a summed row the
                    // divisor is the total seat count; 15 guests over 10 seats with dayCount 3
                    // gives 0.5.
                    rows[i]["FAttendance"] = Convert.ToDecimal(rows[i]["FSeatPersonNum"]) == 0 ? 0 : (Convert.ToDecimal(rows[i]["FRoomPersonNum"]) / Convert.ToDecimal(rows[i]["FSeatPersonNum"]) / this.dayCount);
                    //汇总按照座位数求得，原来计算公式=人数/座位数/营业天数
                    //比如座位数3，两位顾客来吃两天，那上座率为50%而不是100
                    //还可能存在实际上座率大于100，那比如以上顾客做了3位，那上座率为2/3/2=33%
                }
            }

            // Identity values are rewritten as 1, 2, 3... in sorted order and the rows are copied
            // into a clone of the schema, so the returned table numbers rows continuously from 1.
            long rowID = 1;
            foreach (DataRow row in rows)
            {
                row[this.ReportProperty.IdentityFieldName] = rowID;
                newTable.ImportRow(row);
                rowID++;
            }
            return newTable;
        }

        /// <summary>
        /// 取汇总列SQL
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds the select list for grouped summary rows, one comma-separated expression per
            // field; SUM fields FFoodAmt and FOpenNum give "SUM(FFoodAmt) AS
            // FFoodAmt,SUM(FOpenNum) AS FOpenNum".
            StringBuilder selectSql = new StringBuilder();

            foreach (var item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    // NotSupport columns cannot be summed, so the three ratio columns get
                    // expressions that divide summed totals, matching GetReportData; any other
                    // NotSupport key adds nothing.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NotSupport:// 不支持的
                        if (item.Key == "FAverageAmt")
                        {
                            selectSql.AppendFormat(" case when isnull(sum(FRoomPersonNum),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FRoomPersonNum),0) end AS {0}", item.Key);
                            selectSql.Append(",");
                        }
                        else if (item.Key == "FAttendance")
                        {
                            // Subtotal attendance divides total guests by total seats and
                            // dayCount: rooms with 4 and 6 seats and 6 and 9 guests over 3 days
                            // give 15 / 10 / 3 = 0.5, not the average of each room's own ratio.
                            selectSql.AppendFormat(" case when isnull(sum(FSeatPersonNum),0) =0 then 0 else sum(convert(decimal(8,2),FRoomPersonNum)) / sum(convert(decimal(8,2),FSeatPersonNum)) / " + this.dayCount + "  end  AS {0}", item.Key);
                            selectSql.Append(",");
                        }
                        else if (item.Key == "FSingleAmt")
                        {
                            selectSql.AppendFormat("case when sum(FOpenNum) = 0 then 0 else isnull(sum(FBillAmt),0)/sum(FOpenNum) end  AS {0}", item.Key);
                            selectSql.Append(",");
                        }
                        continue;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:// 不需要汇总
                        continue;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:// SUM汇总
                        selectSql.AppendFormat("SUM({0}) AS {0}", item.Key);
                        selectSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:// COUNT汇总
                        selectSql.AppendFormat("Count(*) AS {0}", item.Key);
                        selectSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:// MAX汇总
                        selectSql.AppendFormat("MAX({0}) AS {0}", item.Key);
                        selectSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:// MIN 汇总
                        selectSql.AppendFormat("MIN({0}) AS {0}", item.Key);
                        selectSql.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG:// AVG 汇总
                        // AVG is rounded to ten decimals to fit the DECIMAL(23,10) columns.
                        selectSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", item.Key);
                        selectSql.Append(",");
                        break;
                }
            }
            //去掉尾部逗号
            selectSql.Remove(selectSql.Length - 1, 1);

            return selectSql.ToString();
        }

        // 取出报表列类型(这个方法可以不重写)
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Every count and amount column is summed in group rows, FSeatPersonNum included,
            // since that seat total is the divisor of the attendance summary. The three ratio
            // columns are marked NotSupport, so GetSummaryColumsSQL replaces them with
            // ratio-of-sums expressions.
            List<SummaryField> columns = new List<SummaryField>();
            //FSeatPersonNum  
            SummaryField field = new SummaryField("FSeatPersonNum", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);

            //FOpenNum   FRoomPersonNum
            field = new SummaryField("FOpenNum", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FRoomPersonNum", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            //FFoodAmt FTotalAmt FTotalAmtCap FServAmt
            field = new SummaryField("FFoodAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FTotalAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FTotalAmtCap", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FServAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);

            //FRoomAmt FDiscPrice  FDiscPerAmt  FCap 
            field = new SummaryField("FRoomAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FDiscPrice", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FDiscPerAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FCap", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);

            //FBillAmt  FActualAmt  FCredit  FIncome FCashAmt FInvAmt 
            field = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FActualAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FCredit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FIncome", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FCashAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FInvAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);

            field = new SummaryField("FBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FNoBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);

            //FAverageAmt  FAttendance  FSingleAmt  
            field = new SummaryField("FAverageAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NotSupport);
            columns.Add(field);
            field = new SummaryField("FAttendance", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NotSupport);
            columns.Add(field);
            field = new SummaryField("FSingleAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NotSupport);
            columns.Add(field);
            return columns;
        }
    }
}
