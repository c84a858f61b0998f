/*
 * Builds and runs the SQL Server queries behind a closing-summary report, and stores that report
 * as a flat export table. GetBaseData must be called first on an instance. Through GetBaseData1 it
 * resolves the POS table expressions for the date range and fills the shared filter strings and
 * LCID. The settlement, department, kind and bill-source queries then reuse those fields. The
 * member, blind-hand-over and subscription queries build their own WHERE text from dyFilter
 * instead. SaveExportData lays out captions and copied data rows under FIndex positions,
 * GetExportData reads them back in FIndex order, and DeleteData purges rows last modified before
 * today.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Instance fields carry table names, filter text and the locale between calls, so results
    /// depend on the order methods are called on the same instance. A method that uses these fields
    /// before GetBaseData1 has filled them gets empty table names and filters.
    /// </summary>
    public class ClearMachine_NewService : IClearMachine_NewService
    {
        #region private field
        /// <summary>
        /// One shared buffer holds the SQL text of whichever query is being built; each builder
        /// clears it before appending, so the previous statement's text never leaks into the next
        /// query.
        /// </summary>
        private StringBuilder sbSql = new StringBuilder();    //储存sql
        /// <summary>
        /// Statements queued for one DBUtils.ExecuteBatch call; SaveExportData and DeleteData clear
        /// it before filling it, so a batch never re-runs the statements of an earlier call.
        /// </summary>
        private List<SqlObject> lstSql = new List<SqlObject>();  //储存批量执行的SQL
        /// <summary>
        /// These five fields hold the table expressions returned by
        /// SysReportBaseServiceExt.GetSplitTableSQL for the current begin and end dates; they stay
        /// empty strings until GetBaseData1 runs, and every POS query pastes them straight after
        /// FROM or JOIN.
        /// </summary>
        private string Pos_Bill_Table = "";
        private string POS_BillState_Table = "";
        private string POS_BillBalance_Table = "";
        private string POS_BillFood_Table = "";
        private string POS_BillFoodFeel_Table = "";

        /// <summary>
        /// WHERE fragment from GetWhere, starting with " AND"; it refers to the aliases b, bs, f
        /// and s, so each query that appends it must join tables under those names.
        /// </summary>
        private string strWhere;
        /// <summary>
        /// Extra user filter from getAdvancedWhere, either empty or starting with " AND", appended
        /// right after strWhere in the same queries.
        /// </summary>
        private string strAdvancedWhere;
        /// <summary>
        /// Locale id kept as the text of an int, pasted into the FLocaleID conditions of the *_L
        /// name-table joins so captions come back in one language.
        /// </summary>
        private string LCID;
        #endregion


        #region 过滤条件

        /// <summary>
        /// Returns three collections in a fixed order: index 0 holds payment totals, index 1 holds
        /// finished-bill totals and index 2 holds totals for bills in state 50. Index 1 is null
        /// when the database is not SQL Server. GetBaseData1 must stay first, because it sets the
        /// table names, strWhere, strAdvancedWhere and LCID that the other two queries read.
        /// </summary>
        public List<Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection> GetBaseData(
          Context ctx, Dictionary<string, object> dctFilter)
        {
            List<Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection> rst = new List<DynamicObjectCollection>();
            DynamicObjectCollection Data = GetBaseData1(ctx, dctFilter);
            rst.Add(Data);
            Data = GetBaseData2(ctx, dctFilter);
            rst.Add(Data);
            Data = GetBaseData3(ctx, dctFilter);
            rst.Add(Data);
            return rst;
        }

        private Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetBaseData1(Context ctx, Dictionary<string, object> dctFilter)
        {

            // dctFilter must contain the keys "dyFilter", "moreFilter" and "LCID"; the Dictionary
            // indexer throws KeyNotFoundException for a missing key.
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];

            // GetDataByKey returns an empty string for an unset date, and Convert.ToDateTime
            // cannot parse an empty string, so both dates must be filled before this report runs.
            var Begin = Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"));
            var End = Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"));
            // Only the date part is passed on, so the split-table lookup works on whole days
            // whatever time of day the filter holds.
            string BeginDate = Begin.ToString("yyyy-MM-dd");
            string EndDate = End.ToString("yyyy-MM-dd");
            // The resolved expressions are kept in fields, so later queries on this instance read
            // from the same date range without calling GetSplitTableSQL again.
            Pos_Bill_Table = SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_Bill", BeginDate, EndDate);
            POS_BillState_Table = SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillState", BeginDate, EndDate);
            POS_BillBalance_Table = SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillBalance", BeginDate, EndDate);
            POS_BillFood_Table = SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillFood", BeginDate, EndDate);
            POS_BillFoodFeel_Table = SysReportBaseServiceExt.GetSplitTableSQL(ctx, "POS_BillFoodFeel", BeginDate, EndDate);

            // The filter text is built once here and reused by the other report queries on this
            // instance; changing dyFilter afterwards has no effect until this method runs again.
            strWhere = GetWhere(dyFilter);
            var moreFilter = dctFilter["moreFilter"].ToString();
            strAdvancedWhere = getAdvancedWhere(moreFilter);
            // Converting through Int32 and back keeps the locale value purely numeric before it is
            // pasted into SQL, and a non-numeric value throws here instead of in the database.
            LCID = Convert.ToInt32(dctFilter["LCID"]).ToString();
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/SELECT ");
            // Example: a bill paid with debit 120 and change credit 20 gives FActualAmt 120,
            // FCredit 20 and FIncome 100. FCashAmt is also 100 only when that payment's settle
            // type has FSettleCategory 1. Each sum is cast to decimal(11,2).
            sbSql.AppendLine(@"convert(decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FActualAmt --实收金额");
            sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bl.Credit,0)))   AS  FCredit --找赎");
            sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bl.Debit,0))- SUM(ISNULL(bl.Credit,0)))  AS  FIncome --收入净额");
            sbSql.AppendLine(@",convert(decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 1 THEN ISNULL(bl.Debit,0)-ISNULL(bl.Credit,0) ELSE 0 END))   AS FCashAmt --现金净额 ");
            sbSql.AppendLine($"FROM {POS_BillBalance_Table} bl ");
            // Balance rows are joined to their bill on both BillID and FShopID, because bill ids
            // are only matched together with their shop.
            sbSql.AppendLine($@"INNER JOIN {Pos_Bill_Table} b ON bl.BillID = b.BillID AND bl.FShopID = b.FShopID");
            // The organization and its localized name are joined so that getAdvancedWhere's
            // org.FNUMBER and orgl.FNAME references resolve.
            sbSql.AppendLine(@"inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($@" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            sbSql.AppendLine($@"INNER JOIN {POS_BillState_Table} bs ON b.BillStateID = bs.BillStateID AND bs.FShopID = b.FShopID");
            // Room, floor and station tables are left-joined so bills without a room or station
            // are kept; their columns then become null, and floor or station filters in strWhere
            // drop those bills.
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@"LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            // The inner join to T_BD_SettleType drops any balance row whose BlncType has no
            // matching settle-type number.
            sbSql.AppendLine(@"INNER JOIN T_BD_SettleType  bt ON bl.blnctype = bt.FNumber ");
            // Balance rows of type 'BAMT' and revoked bills are excluded before the shared store,
            // date, shift, floor, station and advanced filters are added.
            sbSql.AppendLine(@"WHERE bl.BlncType <> 'BAMT' AND b.IsRevoked = 0");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        private Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetBaseData2(Context ctx, Dictionary<string, object> dctFilter)
        {

            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            var moreFilter = dctFilter["moreFilter"].ToString();
            // The query below uses SQL Server functions such as convert style 121, substring and
            // right, so it is built only for that database type.
            if (ctx.DatabaseType == DatabaseType.MS_SQL_Server)
            {

                sbSql.Clear();
                sbSql.AppendLine(@"/*dialect*/SELECT  ");
                // Style 121 renders DoneTime as "yyyy-mm-dd hh:mi:ss.mmm", and characters 12 to 16
                // are the "hh:mi" part. Earliest and latest done times of 11:05 and 21:40
                // therefore yield "11:05-21:40".
                sbSql.AppendLine(@"MIN(substring(convert(varchar(50),bs.DoneTime,121), 12,5)) + '-' +  MAX(substring(convert(varchar(50),bs.DoneTime,121), 12,5))  AS  FCheckTime --结帐时间,  ");
                // Stream ids are left-padded to five digits: ids 37 and 1204 give "00037-01204".
                // RIGHT keeps only the last five characters, so longer ids show their last five
                // digits.
                sbSql.AppendLine(@",right('00000' + CONVERT(varchar,MIN(bs.StreamID)),5) +'-' +  RIGHT('00000'+CONVERT(varchar,MAX(bs.StreamID)),5) AS  FBillNo --账单号,  ");
                sbSql.AppendLine(@",COUNT(*)      AS FBillNum -- 账单数");
                sbSql.AppendLine(@",SUM(ISNULL(bs.PersonNum,0) )   AS FPersonQty --人数, ");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.OrderAmt,0)))     AS FFoodAmt --食品费, ");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.DiscPerAmt,0)))   AS FDiscPerAmt --单折扣, ");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.DiscAmt,0)))      AS FDiscPrice --折扣价,");
                // FDiscountsAmt adds the per-bill discount, the bill discount and the scheme
                // deductions summed from the food lines. Example: 5 + 12 + 3 gives 20.
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.DiscPerAmt,0)) + SUM(ISNULL(bs.DiscAmt,0))+SUM(FSchemeDeductedAmt)) AS FDiscountsAmt --优惠金额,");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.ServAmt,0)))      AS FServAmt --服务费, ");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.RoomAmt,0)))      AS FRoomAmt --房台费, ");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt,0)))      AS FBillAmt --应收金额,");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bi.InvAmt,0)))       AS FInvAmt --发票金额");
                // The tax amount is the bill amount minus the bill amount excluding tax; for
                // BillAmt 106 and TaxNotBillAmt 100 it is 6.
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt -  bs.TaxNotBillAmt,0)))       AS FTAXAMOUNT --税额");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotOrderAmt ,0)))       AS FNOTAXFOOD --不含税食品费");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotServAmt,0)))       AS FNOTAXSERVICE --不含税服务费");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotBillAmt,0)))       AS FNOBILLAMT --不含税账单金额");
                sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotOrderAmt,0)))       AS FNOBILLINCOME --不含税收入净额");
                sbSql.AppendLine($@"FROM {Pos_Bill_Table} b ");
                // Food lines are pre-summed per shop and bill, so each bill joins to at most one
                // row. Without that, the bill-state sums above would be repeated once per food
                // line.
                sbSql.AppendLine($@"LEFT JOIN (select FShopID,BillID,SUM(ISNULL(FSchemeDeductedAmt,0)) as FSchemeDeductedAmt from {POS_BillFood_Table} pbf group by FShopID,BillID ) bf On b.BillID = bf.BillID AND bf.FShopID = b.FShopID ");
                sbSql.AppendLine(@"inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID ");
                sbSql.AppendLine($@"inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine($@"INNER JOIN {POS_BillState_Table} bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID ");
                sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($@" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID} ");
                sbSql.AppendLine(@" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID} ");
                // Invoices are left-joined, so bills without an invoice still count; their InvAmt
                // becomes 0 through ISNULL.
                sbSql.AppendLine(@"LEFT JOIN POS_BillINVOICE bi ON b.BillID = bi.BillID AND bi.FShopID = b.FShopID ");
                // Only bill states with BillState 49 on non-revoked bills are totalled, plus the
                // shared filters.
                sbSql.AppendLine(@"WHERE bs.BillState = 49 AND  b.IsRevoked = 0 ");
                sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
                return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
            }
            // On other database types the second slot of GetBaseData's list is null, so consumers
            // of that list must check it.
            return null;
        }
        private Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetBaseData3(Context ctx, Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            var moreFilter = dctFilter["moreFilter"].ToString();

            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/SELECT");
            // Both counts use COUNT(*) over the same rows, so FCancelQty and FResupplyQty are
            // always equal here. FTatalCanelQty sums BillAmt of those bills.
            sbSql.AppendLine(@"COUNT(*)           AS  FCancelQty --消单数,");
            sbSql.AppendLine(@",COUNT(*)            AS  FResupplyQty --补单数");
            sbSql.AppendLine(@",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt,0)))      AS FTatalCanelQty --消单金额");
            sbSql.AppendLine(@"FROM " + Pos_Bill_Table + " b ");
            sbSql.AppendLine(@"inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($@" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            // This join pairs bill and state on BillID and FShopID.
            sbSql.AppendLine(@"INNER JOIN " + POS_BillState_Table + " bs ON b.BillID = bs.BillID AND b.FShopID = bs.FShopID");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            // Only non-revoked bills with BillState 50 are counted, under the same shared filters
            // as the other base queries.
            sbSql.AppendLine(@"WHERE bs.BillState = 50 AND  b.IsRevoked = 0");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 结算统计
        /// <summary>
        /// Builds a settlement table from #TempDetail rows (per settle type and rate), #TempSummary
        /// subtotals, one #TempTotal row and two section header rows, returned in one ordered
        /// result. It reads the table fields, strWhere, strAdvancedWhere and LCID, so GetBaseData
        /// must have run first on this instance. dctFilter must also hold "sortString".
        /// </summary>
        public DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            var moreFilter = dctFilter["moreFilter"].ToString();
            var sortString = dctFilter["sortString"].ToString();

            sbSql.Clear();
            // Any temp tables left in the session are dropped first, because SELECT ... INTO fails
            // when the target temp table already exists.
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempSummary')) ");
            sbSql.AppendLine(@"DROP TABLE #TempSummary");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempTotal'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempTotal");
            // #TempDetail is filled by a UNION ALL of two parts. The first holds settle types with
            // NotTaking 0 and FOrder 1. The second holds NotTaking 1 and FOrder 10.
            sbSql.AppendLine(@" SELECT * INTO #TempDetail");
            sbSql.AppendLine(@"FROM (");
            sbSql.AppendLine(@"SELECT");
            sbSql.AppendLine(@"isnull(bt.NotTaking,0) AS NotTaking,");
            sbSql.AppendLine(@"1 As FOrder,");
            sbSql.AppendLine(@"convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
            sbSql.AppendLine(@"btl.FNAME                   AS FSettleType, -- 结算方式");
            sbSql.AppendLine(@"COUNT(*)                     AS FQty, --笔数");
            sbSql.AppendLine(@"SUM(ISNULL(bl.ORGAMT,0)) AS FActualAmt, --客付金额(原币)");
            sbSql.AppendLine(@"bl.Rate    AS FExchangeRate, --汇率 ");
            // The first part multiplies the debit sum by the group's rate. For example, debits of
            // 100 and 50 at rate 6.5 give FTotalAmt 975. FActualAmt here sums ORGAMT instead of
            // Debit.
            sbSql.AppendLine(@" SUM(ISNULL(bl.Debit,0))*bl.Rate  AS FTotalAmt,--客付金额 (换算) ");
            sbSql.AppendLine($@" SUM(ISNULL(bl.Credit,0))       AS FCredit, --找赎");
            sbSql.AppendLine(@"SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0))  AS FBusinessAmt, --结算金额");
            // Member principal and present amounts count only for settle types whose
            // FSettleCategory is 49; other types contribute 0.
            sbSql.AppendLine(@"SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END)   AS FPrincipalAmt, --会员本金");
            sbSql.AppendLine(@"SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END)   AS FPresentAmt --会员赠金");
            sbSql.AppendLine("FROM  " + Pos_Bill_Table + " b ");
            sbSql.AppendLine(@"inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($@" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            sbSql.AppendLine(@"INNER JOIN " + POS_BillState_Table + " bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine(@"INNER JOIN " + POS_BillBalance_Table + " bl ON bl.BillID = b.BillID AND b.FShopID = bl.FShopID");
            sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber  ");
            sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID AND btl.FLocaleID = {LCID}");
            // NotTaking null is treated as 0, so settle types without the flag land in this first
            // section.
            sbSql.AppendLine("WHERE bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 0 AND bl.BlncType <>'BAMT' ");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            // Grouping also by bl.Rate gives one detail row per settle type and rate. A type paid
            // at two rates therefore shows twice.
            sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate, bt.NotTaking,bt.BlncTypeIndex"); // ,bt.NotTaking 增加营业、非营业分组
            sbSql.AppendLine(@"UNION ALL");
            sbSql.AppendLine("SELECT");
            sbSql.AppendLine("isnull(bt.NotTaking,0) AS NotTaking,");
            sbSql.AppendLine(@"10 AS FOrder ,");
            sbSql.AppendLine(@"convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
            sbSql.AppendLine(@"btl.FNAME                   AS FSettleType, -- 结算方式");
            sbSql.AppendLine(@"COUNT(*)                     AS FQty, --笔数");
            // The second part sums raw debits and casts to decimal(11,2) without applying the
            // rate, so its FTotalAmt equals FActualAmt.
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FActualAmt, --客付实收");
            sbSql.AppendLine(@"bl.Rate                      AS FExchangeRate, --汇率 "); //汇率Rate
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FTotalAmt,--客付汇总 ");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(ISNULL(bl.Credit,0)))   AS FCredit, --找赎");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0)))   AS FBusinessAmt, --结算金额");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END))   AS FPrincipalAmt, --会员本金");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END))   AS FPresentAmt --会员赠金");
            sbSql.AppendLine("FROM  " + Pos_Bill_Table + " b ");
            sbSql.AppendLine(@"inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($@" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            sbSql.AppendLine(@"INNER JOIN " + POS_BillState_Table + " bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine(@"INNER JOIN " + POS_BillBalance_Table + " bl ON bl.BillID = b.BillID AND b.FShopID = bl.FShopID");
            sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber ");
            sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID AND btl.FLocaleID = {LCID} ");
            sbSql.AppendLine("WHERE ");
            // Only settle types flagged NotTaking = 1 reach this second section. The other
            // conditions match the first part.
            sbSql.AppendLine("bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 1  AND bl.BlncType <>'BAMT'");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate,bt.NotTaking,bt.BlncTypeIndex"); // ,bt.NotTaking 增加营业、非营业分组
            sbSql.AppendLine(") t");
            // Subtotals are grouped by NotTaking and FOrder, so each section gets one subtotal
            // row.
            sbSql.AppendLine(@" SELECT");
            sbSql.AppendLine("NotTaking, --是否营收");
            // FOrder + 1 places each subtotal just after its details: detail order 1 gives
            // subtotal 2, and detail order 10 gives subtotal 11.
            sbSql.AppendLine("FOrder + 1 as FOrder, --排序");
            // The localized caption is pasted inside a SQL string literal, so it fills both the
            // index and the settle-type column of the subtotal row.
            sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.HR)}' FBlncTypeIndex ,   --结算方式排序");
            sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.HR, new object[0])}'   as FSettleType,--结算方式");
            sbSql.AppendLine(@"SUM(FQty) as FQty, --笔数");
            sbSql.AppendLine(@"SUM (FActualAmt) as FActualAmt,");
            sbSql.AppendLine(@"NULL as FExchangeRate,");
            sbSql.AppendLine(@"SUM(FTotalAmt)   as FTotalAmt,");
            sbSql.AppendLine(@"SUM (FCredit)   as FCredit,");
            sbSql.AppendLine(@"SUM (FBusinessAmt)    as FBusinessAmt,");
            sbSql.AppendLine(@"SUM (FPrincipalAmt)    as FPrincipalAmt,");
            sbSql.AppendLine(@"SUM (FPresentAmt)    as FPresentAmt");
            sbSql.AppendLine(@"INTO #TempSummary");
            sbSql.AppendLine(@"FROM #TempDetail");
            sbSql.AppendLine(@"GROUP BY NotTaking,FOrder");
            // The grand total sums both subtotal rows, so it includes the NotTaking sections alike
            // and gets FOrder 20.
            sbSql.AppendLine(@"SELECT");
            sbSql.AppendLine(@"NULL as NotTaking,");
            sbSql.AppendLine(@"20 as FOrder,");
            sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.HR)}' FBlncTypeIndex ,       --结算方式排序,");
            sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.HR)}' as FSettleType,");
            sbSql.AppendLine(@"SUM(FQty) as FQty,");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM (FActualAmt))    as FActualAmt,");
            sbSql.AppendLine(@"NULL as FExchangeRate,");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(FTotalAmt))    as FTotalAmt,");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(FCredit))    as FCredit,");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(FBusinessAmt))    as FBusinessAmt,");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(FPrincipalAmt))   AS FPrincipalAmt, --会员本金");
            sbSql.AppendLine(@"Convert(Decimal(11,2),SUM(FPresentAmt))   AS FPresentAmt --会员赠金");
            sbSql.AppendLine(@"INTO  #TempTotal");
            sbSql.AppendLine(@"FROM #TempSummary");
            // Every branch of this UNION ALL must list the same twelve columns in the same order,
            // from NotTaking through FPresentAmt. A column added to #TempDetail has to be added to
            // the summary, total and header selects too.
            sbSql.AppendLine(@"SELECT * FROM");
            sbSql.AppendLine(@"(SELECT * FROM  #TempTotal");
            sbSql.AppendLine(@"UNION ALL");
            sbSql.AppendLine(@"SELECT * FROM  #TempSummary ");
            sbSql.AppendLine(@"UNION ALL");
            sbSql.AppendLine(@"SELECT * FROM  #TempDetail ");
            sbSql.AppendLine(@"UNION ALL");
            // Two caption-only rows with FOrder 0 and 9 act as section headers; all their amount
            // columns are null.
            sbSql.AppendLine($"SELECT NULL AS NotTaking,0 As FOrder, '' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("营业收入", "016002000000787", SubSystemType.HR)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --营业实收");
            sbSql.AppendLine(@"UNION ALL ");
            sbSql.AppendLine($"SELECT NULL AS NotTaking,9 As FOrder,'' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("非营业收入", "016002000000788", SubSystemType.HR)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --非营业实收");
            sbSql.AppendLine(@") tt");
            // The result comes out in FOrder order 0, 1, 2, 9, 10, 11, 20: header, details and
            // subtotal for each section, then the grand total. Extra sort columns can follow.
            sbSql.AppendLine(@"ORDER BY FOrder");

            // sortString is a comma-separated list of entries. Only entries whose "_Settle" suffix
            // appears after position 0 are used for this table.
            var IsSelectExcel = sortString.Split(',');
            string strExcelSql = string.Empty;
            foreach (var k in IsSelectExcel)
            {
                // Example: the entry "FQty_Settle DESC" becomes "FQty DESC". It passes
                // IsSortColumn and is appended as ",FQty DESC". "FName_Dept" is skipped because it
                // has no "_Settle".
                if (k.IndexOf("_Settle") > 0 && IsSortColumn(k.Replace("_Settle", "")))
                {
                    strExcelSql += ",";
                    strExcelSql += k.Replace("_Settle", "");
                }
            }
            if (strExcelSql.Length > 0)
            {
                // The collected text starts with a comma on its own line, so it extends the ORDER
                // BY FOrder clause as secondary sort keys.
                sbSql.AppendLine(strExcelSql);
            }

            // The temp tables are dropped again after the final SELECT, so the session does not
            // keep them once the batch ends.
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempSummary')) ");
            sbSql.AppendLine(@"DROP TABLE #TempSummary");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempTotal'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempTotal");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion
        #region 部门统计
        /// <summary>
        /// Builds a product table grouped by department or by food kind, depending on
        /// FProductSumTypeId. Each group gets quantities, amounts, discount and service shares and
        /// income, followed by a grand-total row. It reads the shared table fields and filters, so
        /// GetBaseData must have run first. A system option switches how discounts, income and the
        /// extra FTakingAmt column are computed.
        /// </summary>
        public DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            var moreFilter = dctFilter["moreFilter"].ToString();
            var sortString = dctFilter["sortString"].ToString();
            // Reads the option "OptFoodNetInCome" for organization 1 as an int, defaulting to 0
            // when no row exists. A value of 1 selects the variant with FoodNotTakingAmt
            // adjustments and adds the FTakingAmt column.
            var productSumTypeId = DBUtils.ExecuteScalar<int>(ctx, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptFoodNetInCome' AND FUSEORGID = 1", 0);//1 按营收金额计算，0 按本金计算

            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");
            #region 汇总
            sbSql.AppendLine(@"SELECT");
            // A FProductSumTypeId of "1" groups by department through the food kind's DEPTID. Any
            // other value groups by food kind. The same test picks the joins and the GROUP BY
            // below, so the three checks must stay in step.
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                sbSql.AppendLine(@" d.FNumber  as FNumber  --编码");
                sbSql.AppendLine(@" ,dl.FName  as FName  --名称");
            }
            else
            {
                sbSql.AppendLine(@" fk.FNumber  as FNumber  --编码");
                sbSql.AppendLine(@" ,fkl.FName as FName -- 名称");
            }
            // Only positive quantities count as ordered, cancelled or free amounts, so negative or
            // zero values add nothing to those columns.
            sbSql.AppendLine(@",Sum(Case When(bf.qty > 0)Then(bf.qty )Else(0)End) As  FOrderQty   --下单数量 ");
            sbSql.AppendLine(@",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End) As FOrderAmt --下单金额");
            sbSql.AppendLine(@",Sum(Case When(bf.CancelQty > 0)Then(bf.CancelQty)Else(0)End) As FCancelQty  --取消数量 ");
            // Cancelled and free amounts use ABS, so they are subtracted as positive amounts
            // whatever sign TotalAmt has on those lines.
            sbSql.AppendLine(@",Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt)Else(0)End)) As FCancelAmt --取消金额   ");
            // Produced quantity is ordered minus cancelled; for 10 ordered and 2 cancelled it is
            // 8. Produced amount is derived the same way.
            sbSql.AppendLine(@",Sum(Case When(bf.qty > 0)Then(bf.qty )Else(0)End) -Sum(Case When(bf.CancelQty > 0)Then(bf.CancelQty)Else(0)End) As  FProductQty --出品数量        ");
            sbSql.AppendLine(@",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End) -Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt )Else(0)End)) As FProductAmt --出品金额 ");
            sbSql.AppendLine(@",Sum(Case When(bf.FreeQty > 0)Then(bf.FreeQty )Else(0)End) As FFreeQty  --招待数量 ");
            sbSql.AppendLine(@",Sum(ABS(Case When(bf.FreeQty > 0)Then(bf.TotalAmt)Else(0)End)) As FFreeAmt  --招待金额 ");
            sbSql.AppendLine(@",Sum(bf.FSchemeDeductedAmt) As FSchemeDeductedAmt  --分项优惠金额 ");
            // DiscType2 picks the percentage to apply. Plain types multiply the line's IsDisc or
            // IsDiscAll flag by the bill's or the kind's percent. Types 52 and 90 derive a percent
            // from FDiscFoodAmt. Unlisted types give 0.
            sbSql.AppendLine(@",Sum((Case When bs.DiscType2 = 0 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 10 Then(bf.IsDiscAll * bs.DiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 20 Then(bf.IsDisc * bf.KindDiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 21 Then(bf.IsDiscAll * bf.KindDiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 30 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 31 Then(bf.IsDiscAll * bs.DiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 32 Then(bf.IsDisc * bf.KindDiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 33 Then(bf.IsDiscAll * bf.KindDiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 40 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine(@"           When bs.DiscType2 = 51 Then(bs.DiscPercent)");
            // For types 52 and 90 the percent is quantity × FDiscFoodAmt × 100 / (TotalAmt −
            // scheme deduction). The branch is guarded against a zero denominator, otherwise it
            // falls to Else 0.
            sbSql.AppendLine(@"           When bs.DiscType2 = 52 and (bf.TotalAmt - bf.FSchemeDeductedAmt <>0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt)");
            sbSql.AppendLine(@"           When bs.DiscType2 = 53 Then(bf.IsDisc * bs.DiscPercent)");
            sbSql.AppendLine(@"           When bs.DiscType2 = 90 and (bf.TotalAmt - bf.FSchemeDeductedAmt <>0) Then (bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt) Else (0) ");
            // The percent counts only on lines without a scheme (SchemeNum 0), except for types 10
            // and 51, and never on negative SchemeNum. A coupon shrinks the base proportionally.
            // Example: base 100, DiscPercent 10, coupon 20 gives (100 − 20) × 10 / 100 = 8, or 10
            // without the coupon.
            sbSql.AppendLine(@"          End) * CASE WHEN (ISNULL(BF.SchemeNum, 0) = 0) or (bs.DiscType2 = 10) or (bs.DiscType2 = 51) THEN 1 ELSE 0 END * CASE WHEN ISNULL(BF.SchemeNum,0)>=0 THEN 1 ELSE 0 END * Case When ((fk.IsCanUseCoupon = 1) And (IsNull(bf.TotalAmt, 0) <> 0) And (IsNull(bs.DiscCouponAmt, 0) <> 0)) Then ( (bf.TotalAmt - bf.FSchemeDeductedAmt) - (bf.TotalAmt - bf.FSchemeDeductedAmt)/bf.TotalAmt*bs.DiscCouponAmt) Else (bf.TotalAmt - bf.FSchemeDeductedAmt) End / 100 ) As FDiscPerAmtSum --单折扣分计");
            // Service share is (TotalAmt − scheme deduction) × IsServ × ServPercent / 100. For
            // 100, flag 1 and 10 percent it is 10; lines with negative SchemeNum give 0.
            sbSql.AppendLine(@",Sum((bf.TotalAmt- ISNULL(FSChemeDeductedAmt,0))*(CASE WHEN ISNULL(BF.SchemeNum, 0) >= 0 THEN 1 ELSE 0 END) * bf.IsServ * bs.ServPercent / 100)  As  FServiceAmtSum  --服务费分计");
            sbSql.AppendLine(@",Sum(bf.Qty) As  FCateTotalQty --分类合计数量        ");
            sbSql.AppendLine(@",0 As FCateTotalAmt --分类合计金额。 先赋值0，后面通过界面直接计算。");
            // FDiscedAmt is the net sale after cancel, free and scheme amounts, minus the
            // discounted food and feel amounts. Example: 100 − 0 − 0 − 5 − 80 = 15.
            sbSql.AppendLine(@",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End-ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt)Else(0)End)-ABS(Case When(bf.FreeQty > 0)Then(bf.TotalAmt)Else(0)End)-FSchemeDeductedAmt)-Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt )Else(0)End ,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt  --折扣金额");
            sbSql.AppendLine(@",Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt )Else(0)End ,0)+isnull(FFeelDiscAmt,0)) FDiscAmt --折后金额");
            // With option 0, FDiscountsAmt1 is the net sale plus service minus income. With option
            // 1, FoodNotTakingAmt is added on top. Example: 100 + 10 − 90 = 20, or 23 when 3 is
            // not taking.
            if (productSumTypeId == 0)
                sbSql.AppendLine(@",Sum(Case When(bf.qty > 0) Then (bf.TotalAmt) Else (0) End - ABS(Case When(bf.CancelQty > 0) Then (bf.TotalAmt )Else (0) End) - ABS(Case When(bf.FreeQty > 0) Then (bf.TotalAmt )Else (0) End) + isnull(Case When(bf.qty > 0)Then(bf.FSERVAMT) Else (0) End,0) + isnull(FEELSERVAMT,0)) - Sum(isnull(Case When(bf.qty > 0) Then (bf.FINCOMEAMT) Else (0) End,0) + isnull(FFEELINCOMEAMT,0)) FDiscountsAmt1  --优惠金额");
            else sbSql.AppendLine(@",Sum(Case When(bf.qty > 0) Then (bf.TotalAmt) Else (0) End - ABS(Case When(bf.CancelQty > 0) Then (bf.TotalAmt )Else (0) End) - ABS(Case When(bf.FreeQty > 0) Then (bf.TotalAmt )Else (0) End) + isnull(Case When(bf.qty > 0)Then(bf.FSERVAMT) Else (0) End,0) + isnull(FEELSERVAMT,0)) - Sum(isnull(Case When(bf.qty > 0) Then (bf.FINCOMEAMT) Else (0) End,0) + isnull(FFEELINCOMEAMT,0)) + Sum(isnull(bf.FoodNotTakingAmt,0)) FDiscountsAmt1  --优惠金额");
            sbSql.AppendLine(@",Sum(isnull(Case When(bf.qty + bf.cancelqty + bf.freeqty > 0)Then(bf.FSERVAMT )Else(0)End ,0)+isnull(FEELSERVAMT,0)) FServAmt --服务费金额");
            // With option 1, FoodNotTakingAmt is subtracted from income, mirroring the amount
            // added to FDiscountsAmt1 above.
            if (productSumTypeId == 0)
                sbSql.AppendLine(@",Sum(isnull(Case When(bf.qty > 0)Then(bf.FINCOMEAMT )Else(0)End ,0)+isnull(FFEELINCOMEAMT,0)) FIncomeAmt --收益金额");
            else sbSql.AppendLine(@",Sum(isnull(Case When(bf.qty > 0)Then(bf.FINCOMEAMT )Else(0)End ,0)+isnull(FFEELINCOMEAMT,0)-isnull(bf.FoodNotTakingAmt,0)) FIncomeAmt --收益金额");
            // FTakingAmt exists only with option 1. The total row below adds its SUM under the
            // same condition, so both selects keep equal column counts.
            if (productSumTypeId == 1) sbSql.AppendLine(@",Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt)Else(0)End ,0)+isnull(FFeelDiscAmt,0)-IsNull(bf.FoodNotTakingAmt,0)) FTakingAmt --营收金额");
            sbSql.AppendLine(@",1  as FOrder  --排序");
            sbSql.AppendLine(@"INTO #TempDetail");
            sbSql.AppendLine("FROM " + Pos_Bill_Table + " b ");
            sbSql.AppendLine(@"LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN " + POS_BillState_Table + " bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID AND bs.BillState = 49 ");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@"LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            // Food lines are joined per bill, so one bill produces one row per food line, and all
            // sums here are taken at line level.
            sbSql.AppendLine("LEFT JOIN " + POS_BillFood_Table + " bf On b.BillID = bf.BillID AND bf.FShopID = b.FShopID ");
            // Feel amounts are pre-summed per order and shop, so each food line joins to at most
            // one feel row.
            sbSql.AppendLine("left join (select sum(FFeelDiscAmt) as FFeelDiscAmt,sum(FSERVAMT) as FEELSERVAMT,sum(FFEELINCOMEAMT) as FFEELINCOMEAMT,orderID,FShopID from " + POS_BillFoodFeel_Table + " pbf group by orderID,FShopID) bff on bf.OrderID = bff.OrderID and bf.FShopID=bff.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_FoodKind fk ON bf.KindNo = fk.FNUMBER  AND bf.FShopID = fk.FUSEORGID  ");
            sbSql.AppendLine("LEFT JOIN POS_FoodKind_L fkl ON fkl.FID = fk.FID ");
            // Department tables are joined only in department mode, matching the columns chosen at
            // the top of the select.
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                sbSql.AppendLine(@" LEFT JOIN T_BD_DEPARTMENT D ON D.FDEPTID = fk.DEPTID AND  D.FUseOrgId=fk.FUseOrgId ");
                sbSql.AppendLine(@" LEFT JOIN T_BD_DEPARTMENT_L DL ON DL.FDEPTID = D.FDEPTID ");
            }
            sbSql.AppendLine("WHERE b.IsRevoked = 0");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            // The GROUP BY must name the same two columns as the select list chosen at the top.
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                sbSql.AppendLine("GROUP BY d.FNumber,dl.FName ");
            }
            else
            {
                sbSql.AppendLine("GROUP BY fk.FNumber,fkl.FName ");
            }
            // The total row carries the localized total caption in FNumber and an empty FName. It
            // sums every group in #TempDetail, including the group with a null number.
            sbSql.AppendLine($@" SELECT  '{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.HR)}' as FNumber, '' AS FName");
            sbSql.AppendLine(@",SUM(FOrderQty) AS FOrderQty , SUM(FOrderAmt) AS FOrderAmt   --下单数量,下单金额");
            sbSql.AppendLine(@",SUM(FCancelQty) AS FCancelQty, SUM(FCancelAmt) AS FCancelAmt   --取消数量,取消金额");
            sbSql.AppendLine(@",SUM(FProductQty) AS FProductQty, SUM(FProductAmt) AS FProductAmt   --出品数量,出品金额");
            sbSql.AppendLine(@",SUM(FFreeQty) AS FFreeQty, SUM(FFreeAmt) AS FFreeAmt   --招待数量,招待金额");
            sbSql.AppendLine(@",SUM(FSchemeDeductedAmt) AS FSchemeDeductedAmt   --分项优惠金额");
            sbSql.AppendLine(@",SUM(FDiscPerAmtSum) AS FDiscPerAmtSum, SUM(FServiceAmtSum) AS FServiceAmtSum   --单折扣分计,服务费分计");
            sbSql.AppendLine(@",SUM(FCateTotalQty) AS FCateTotalQty, SUM(FCateTotalAmt) AS FCateTotalAmt -- 净售数量,净售金额");
            sbSql.AppendLine(@",SUM(FDiscedAmt) AS FDiscedAmt, SUM(FDiscAmt) AS FDiscAmt -- 折扣金额,折后金额");
            sbSql.AppendLine(@",SUM(FDiscountsAmt1) AS FDiscountsAmt1, SUM(FServAmt) AS FServAmt, SUM(FIncomeAmt) AS FIncomeAmt --优惠金额,服务费金额,收益金额");
            if (productSumTypeId == 1) sbSql.AppendLine(@",SUM(FTakingAmt) AS FTakingAmt --营收金额");
            sbSql.AppendLine(@",100  as FOrder  --排序");
            sbSql.AppendLine(@"FROM  #TempDetail");
            // UNION removes duplicate rows. The total's FOrder 100 sorts after the detail rows'
            // FOrder 1. Groups whose FNumber is null are left out of the listing but remain in the
            // total.
            sbSql.AppendLine(@"UNION ");
            sbSql.AppendLine(@"SELECT * FROM #TempDetail WHERE FNUMBER IS NOT NULL order by FOrder ASC ");

            #endregion
            // Same sort handling as the settlement table, using the "_Dept" suffix. Accepted
            // columns are appended after "order by FOrder ASC".
            var IsSelectExcel = sortString.Split(',');
            string strExcelSql = string.Empty;
            foreach (var k in IsSelectExcel)
            {
                if (k.IndexOf("_Dept") > 0 && IsSortColumn(k.Replace("_Dept", "")))
                {
                    strExcelSql += ",";
                    strExcelSql += k.Replace("_Dept", "");
                }
            }
            if (strExcelSql.Length > 0)
            {
                sbSql.AppendLine(strExcelSql);
            }

            // Drops #TempDetail after the result has been selected, so the session does not keep
            // it.
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))  ");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");

            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());


        }



        /// <summary>
        /// Computes rounding differences between bill-level totals and the sums rebuilt from food
        /// lines. It also returns the discount price and room fee. The result is a single row of
        /// sums over #TempDetail. It relies on the table fields and filters set by GetBaseData and
        /// uses the dctFilter argument for nothing.
        /// </summary>
        public DynamicObjectCollection GetDeptSummaryKindData(
          Context ctx, Dictionary<string, object> dctFilter)
        {
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBalance'))");
            sbSql.AppendLine(@"DROP TABLE #TempBalance");
            // #TempBalance holds one row per shop with the bill-state totals of BillState 49 bills
            // that pass the shared filters. These are the reference values each difference is
            // measured against.
            sbSql.AppendLine(@"Select b.FShopID,Sum(ISNULL(bs.OrderAmt,0)) As NowOrderAmt, Sum(ISNULL(bs.DiscAmt,0)) As NowDiscAmt	");
            sbSql.AppendLine(@",Sum(ISNULL(bs.DiscPerAmt,0)) As NowDiscPerAmt, Sum(ISNULL(bs.ServAmt,0)) As NowServAmt	");
            sbSql.AppendLine(@",Sum(ISNULL(bs.DiscCouponAmt,0)) As NowDiscCouponAmt, Sum(ISNULL(bs.BillAmt,0)) As NowBillAmt,Sum(ISNULL(bs.RoomAmt,0)) AS NowRoomAmt	");
            sbSql.AppendLine(@"into #TempBalance ");
            sbSql.AppendLine(@"From " + Pos_Bill_Table + " b 	");
            sbSql.AppendLine(@"INNER JOIN " + POS_BillState_Table + " bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID AND bs.BillState = 49	");
            sbSql.AppendLine(@"INNER JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@"LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@"LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@"LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine(@"Where b.IsRevoked = 0     	");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            sbSql.AppendLine(@"GROUP BY b.FShopID	");
            sbSql.AppendLine(@"  Select  ");
            // FCateTotalAmt is the net food amount: ordered minus cancelled, free and
            // scheme-deducted amounts.
            sbSql.AppendLine(@" Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )	Else(0)End	) ");
            sbSql.AppendLine(@"- Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt) Else(0)End))");
            sbSql.AppendLine(@"- Sum(ABS(Case When(bf.FreeQty > 0)   Then(bf.TotalAmt) Else(0)End))  ");
            sbSql.AppendLine(@"- Sum(bf.FSchemeDeductedAmt)  As FCateTotalAmt --分类合计金额 ");
            sbSql.AppendLine(@",BillBalance.NowDiscAmt  AS FDiscPrice --折扣价 ");
            sbSql.AppendLine(@",BillBalance.NowRoomAmt  AS FRoomAmt --房台费 	");
            // FFoodCap is the shop's OrderAmt minus the line-level net. For OrderAmt 300.00 and
            // lines netting 299.96 it is 0.04.
            sbSql.AppendLine(@",BillBalance.NowOrderAmt - (Sum(Case 	When(bf.qty > 0)Then(bf.TotalAmt - bf.FSchemeDeductedAmt)	Else(0)End	) - Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt) Else(0)End))- Sum(ABS(Case When(bf.FreeQty > 0)   Then(bf.TotalAmt) Else(0)End))  ) As FFoodCap --食品进位差  ");
            // FDiscCap uses the same per-line discount formula as GetDeptSummaryData. A change to
            // one formula should be mirrored in the other so the difference stays meaningful.
            sbSql.AppendLine(@",BillBalance.NowDiscPerAmt - Sum((Case When bs.DiscType2 =  0 Then(bf.IsDisc    * bs.DiscPercent)");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 10 Then(bf.IsDiscAll * bs.DiscPercent)      	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 20 Then(bf.IsDisc    * bf.KindDiscPercent)  	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 21 Then(bf.IsDiscAll * bf.KindDiscPercent)  	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 30 Then(bf.IsDisc    * bs.DiscPercent)      	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 31 Then(bf.IsDiscAll * bs.DiscPercent)      	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 32 Then(bf.IsDisc    * bf.KindDiscPercent)  	");
            sbSql.AppendLine(@"	              When bs.DiscType2 = 33 Then(bf.IsDiscAll * bf.KindDiscPercent)  	");
            sbSql.AppendLine(@"                When bs.DiscType2 = 40 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine(@"                When bs.DiscType2 = 51 Then(bs.DiscPercent)");
            sbSql.AppendLine(@"                When bs.DiscType2 = 52 and (bf.TotalAmt - bf.FSchemeDeductedAmt <> 0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt)");
            sbSql.AppendLine(@"                When bs.DiscType2 = 53 Then(bf.IsDisc * bs.DiscPercent)");
            sbSql.AppendLine(@"                When bs.DiscType2 = 90 and (bf.TotalAmt - bf.FSchemeDeductedAmt <> 0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt) Else (0) ");
            sbSql.AppendLine(@"               End) * CASE WHEN (ISNULL(BF.SchemeNum, 0) = 0) or (bs.DiscType2 = 10) or (bs.DiscType2 = 51) THEN 1 ELSE 0 END * CASE WHEN ISNULL(BF.SchemeNum,0)>=0 THEN 1 ELSE 0 END * Case When ((fk.IsCanUseCoupon = 1) And (IsNull(bf.TotalAmt, 0) <> 0) And (IsNull(bs.DiscCouponAmt, 0) <> 0)) Then ( (bf.TotalAmt - bf.FSchemeDeductedAmt) - (bf.TotalAmt - bf.FSchemeDeductedAmt)/bf.TotalAmt*bs.DiscCouponAmt) Else (bf.TotalAmt - bf.FSchemeDeductedAmt) End / 100 ) As FDiscCap --单折扣进位差");
            // FServAmtCap compares the bill service amount with the line service shares. For
            // example, 30.00 against 29.97 gives 0.03.
            sbSql.AppendLine(@",BillBalance.NowServAmt - Sum((bf.TotalAmt- ISNULL(FSChemeDeductedAmt,0))*(CASE WHEN ISNULL(BF.SchemeNum, 0) >= 0 THEN 1 ELSE 0 END) * bf.IsServ * bs.ServPercent / 100) As FServAmtCap --服务费进位差  ");
            // FBillCap compares BillAmt with the amount rebuilt from its parts: order − per-bill
            // discount − discount − coupon + service + room. For 300, 30, 0, 0, 27 and 0 the
            // rebuilt amount is 297, so a BillAmt of 297.50 gives 0.50.
            sbSql.AppendLine(@",ISNULL(BillBalance.NowBillAmt,0) - (ISNULL(BillBalance.NowOrderAmt,0)- ISNULL(BillBalance.NowDiscPerAmt,0)- ISNULL(BillBalance.NowDiscAmt,0)- ISNULL(BillBalance.NowDiscCouponAmt,0)+ ISNULL(BillBalance.NowServAmt,0)+ISNULL(BillBalance.NowRoomAmt,0)) As FBillCap --账单进位差  ");
            sbSql.AppendLine(@" ,0 as FInCome  --收入净额。先赋值0，后面通过界面直接计算。");
            sbSql.AppendLine(@"INTO #TempDetail");
            sbSql.AppendLine(@"From " + Pos_Bill_Table + " b 	");
            sbSql.AppendLine(@"LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN " + POS_BillState_Table + " bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID	");
            sbSql.AppendLine(@"LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine(@"LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($@" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine(@"LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($@" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine(@"LEFT JOIN " + POS_BillFood_Table + " bf On b.BillID = bf.BillID  AND bf.FShopID = b.FShopID	");
            sbSql.AppendLine(@"LEFT JOIN POS_FoodDef fd On fd.FoodID = bf.FoodID AND fd.FUseOrgID = bf.FShopID 	");
            sbSql.AppendLine(@"LEFT JOIN POS_FoodKind fk ON fk.FID = fd.KindNo AND fk.FUseOrgID = fd.FUseOrgID	");
            // Each line row picks up its own shop's reference totals, so the differences are
            // computed against the matching shop.
            sbSql.AppendLine(@"LEFT JOIN #TempBalance BillBalance ON b.FShopID = BillBalance.FShopID	");
            sbSql.AppendLine(@"Where bs.BillState = 49 AND  b.IsRevoked = 0     	");
            sbSql.AppendLine($@" {strWhere} {strAdvancedWhere}");
            // Grouping by the reference values yields one row per distinct set of shop totals. The
            // final select then sums those rows into one.
            sbSql.AppendLine(@"Group BY BillBalance.NowOrderAmt, BillBalance.NowDiscAmt, BillBalance.NowDiscPerAmt, BillBalance.NowServAmt, BillBalance.NowDiscCouponAmt, BillBalance.NowBillAmt,BillBalance.NowRoomAmt		  ");
            // FIncome is carried through as 0 from #TempDetail, so its sum is always 0.
            sbSql.AppendLine(@"  SELECT SUM(FDiscPrice) as FDiscPrice,SUM(FRoomAmt) as FRoomAmt,SUM(FFoodCap) as FFoodCap,SUM(FDiscCap) as FDiscCap,SUM(FServAmtCap) as FServAmtCap ,SUM(FBillCap) as FBillCap,SUM(FIncome) as FIncome  FROM #TempDetail ");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempDetail'))");
            sbSql.AppendLine(@"DROP TABLE #TempDetail");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBalance'))");
            sbSql.AppendLine(@"DROP TABLE #TempBalance");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        #endregion

        #region 会员统计
        /// <summary>
        /// Totals member card deposits per settle type from T_CRM_CARDJOURNALACCOUNT. A total row
        /// follows with FINDEX 1. It reads only dyFilter and GetWhereGuestData, so the shared
        /// fields from GetBaseData are not used here.
        /// </summary>
        public DynamicObjectCollection GetGuestData(Context ctx,
          Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempGuest'))");
            sbSql.AppendLine(@"DROP TABLE #TempGuest");
            sbSql.AppendLine(@" SELECT STL.FNAME FSETTLETYPENAME,");
            sbSql.AppendLine(@"SUM(C.FREALFILLINGAMOUNT) FREALFILLINGAMOUNT,");
            sbSql.AppendLine(@"SUM(C.FPRESENTAMOUNT) FPRESENTAMOUNT ,");
            // FTOTALAMOUNT is the filled amount plus the present amount; 100 filled with 20
            // present gives 120.
            sbSql.AppendLine(@"SUM(C.FREALFILLINGAMOUNT) + SUM(C.FPRESENTAMOUNT)  FTOTALAMOUNT");
            sbSql.AppendLine(@"INTO #TempGuest ");
            sbSql.AppendLine(@"FROM T_CRM_CARDJOURNALACCOUNT C");
            sbSql.AppendLine(@"LEFT JOIN POS_STATIONMACIP S ON S.FID = C.FWORKSPACEID AND S.FUSEORGID = C.FORGID ");
            sbSql.AppendLine(@"INNER JOIN T_BD_SETTLETYPE ST ON ST.FID = C.FRECEIPTID  ");
            sbSql.AppendLine(@"INNER JOIN T_BD_SETTLETYPE_L STL ON STL.FID = ST.FID");
            // Only journal rows with a non-empty FPOSFLOWID and the fixed FBILLTYPEID shown are
            // counted.
            sbSql.AppendLine("WHERE (FPOSFLOWID <> '' AND FBILLTYPEID = 'f3d3e2e688c441abb293c80a83666f76') ");
            // string.Format with no arguments returns the where text unchanged as long as it
            // contains no brace characters.
            sbSql.AppendLine(string.Format(GetWhereGuestData(dyFilter)));
            sbSql.AppendLine("GROUP BY STL.FNAME ");
            sbSql.AppendLine(" SELECT * FROM ");
            sbSql.AppendLine("(SELECT FSETTLETYPENAME,");
            sbSql.AppendLine("0 AS FINDEX,");
            sbSql.AppendLine("FREALFILLINGAMOUNT,");
            sbSql.AppendLine("FPRESENTAMOUNT,");
            sbSql.AppendLine("FTOTALAMOUNT");
            sbSql.AppendLine("FROM #TempGuest  ");
            sbSql.AppendLine("UNION ALL");
            // The total row is added with FINDEX 1 and the details with 0, so ORDER BY FINDEX
            // always puts the total last.
            sbSql.AppendLine($"SELECT '{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.HR)}',");
            sbSql.AppendLine("1 AS FINDEX,");
            sbSql.AppendLine("SUM(FREALFILLINGAMOUNT) ,");
            sbSql.AppendLine("SUM(FPRESENTAMOUNT),");
            sbSql.AppendLine("SUM(FTOTALAMOUNT)");
            sbSql.AppendLine("FROM #TempGuest ) A");
            sbSql.AppendLine(@"ORDER BY FINDEX");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempGuest'))");
            sbSql.AppendLine(@"DROP TABLE #TempGuest");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion
        #region 盲交统计
        /// <summary>
        /// Sums blind hand-over amounts from POS_BlindGiveInfo per shift (FMORECOUNT) for the
        /// stores, dates and stations chosen in dyFilter. It returns one row per shift and has no
        /// total row.
        /// </summary>
        public DynamicObjectCollection GetBlindGiveInfoData(Context ctx,
          Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBlindGiveInfo')) ");
            sbSql.AppendLine(@"DROP TABLE #TempBlindGiveInfo");
            sbSql.AppendLine(@" SELECT ");
            // FAmt is the input amount plus the difference amount; 500 input with −5 difference
            // gives 495.
            sbSql.AppendLine(@"SUM(C.FInputAmt+FSubAmt) FAmt,");
            sbSql.AppendLine(@"SUM(C.FInputAmt) FInputAmt,");
            sbSql.AppendLine(@"SUM(C.FSubAmt) FSubAmt,");
            sbSql.AppendLine(@"C.FMORECOUNT ");
            sbSql.AppendLine(@"INTO #TempBlindGiveInfo ");
            sbSql.AppendLine(@"FROM POS_BlindGiveInfo C");
            sbSql.AppendLine(@"LEFT JOIN POS_STATIONMACIP S ON S.FNUMBER = C.FStationNo AND S.FUSEORGID = C.FShopID ");
            sbSql.AppendLine("WHERE 1=1 ");
            // The GROUP BY is appended to the end of the where text, so it always follows the last
            // filter condition.
            sbSql.AppendLine(string.Format(GetWhereBlindGiveInfo(dyFilter)) + " group by C.FMORECOUNT");
            sbSql.AppendLine(@"SELECT * FROM #TempBlindGiveInfo");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBlindGiveInfo')) ");
            sbSql.AppendLine(@"DROP TABLE #TempBlindGiveInfo");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion
        #region 预付订金统计
        /// <summary>
        /// Sums deposit and cancelled-deposit amounts per settle type from
        /// T_TALNOVEL_SubscriptionInfo. A total row follows with FINDEX 1. The filter text comes
        /// from GetWhereSubscriptionInfoData.
        /// </summary>
        public DynamicObjectCollection GetSubscriptionInfoData(Context ctx,
          Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempSubscriptionInfo')) ");
            sbSql.AppendLine(@"DROP TABLE #TempSubscriptionInfo");
            sbSql.AppendLine(@" SELECT STL.FNAME FSETTLETYPENAME,");
            sbSql.AppendLine(@"SUM(C.FSUBSAMT) + SUM(C.FCANCELSUBSAMT)  FSUBSTOTALAMT");
            sbSql.AppendLine(@"INTO #TempSubscriptionInfo ");
            sbSql.AppendLine(@"FROM T_TALNOVEL_SubscriptionInfo C");
            sbSql.AppendLine(@"LEFT JOIN POS_STATIONMACIP S ON S.FNUMBER = C.FSTATIONNO AND S.FUSEORGID = C.FUSEORGID ");
            sbSql.AppendLine(@"INNER JOIN T_BD_SETTLETYPE ST ON ST.FID = C.FBLNCTYPE  ");
            sbSql.AppendLine(@"INNER JOIN T_BD_SETTLETYPE_L STL ON STL.FID = ST.FID");
            // Rows whose deposit plus cancelled deposit is not above zero are excluded, before the
            // store, date, shift and station filters are added.
            sbSql.AppendLine("WHERE (C.FSUBSAMT + C.FCANCELSUBSAMT > 0) ");
            sbSql.AppendLine(string.Format(GetWhereSubscriptionInfoData(dyFilter)));
            sbSql.AppendLine("GROUP BY STL.FNAME ");
            sbSql.AppendLine("  SELECT * FROM ");
            sbSql.AppendLine("(SELECT FSETTLETYPENAME,");
            sbSql.AppendLine("0 AS FINDEX,");
            sbSql.AppendLine("FSUBSTOTALAMT");
            sbSql.AppendLine("FROM #TempSubscriptionInfo  ");
            sbSql.AppendLine("UNION ALL");
            sbSql.AppendLine($"SELECT '{ResManager.LoadKDString("合计", "016002000000778", SubSystemType.HR)}',");
            sbSql.AppendLine("1 AS FINDEX,");
            sbSql.AppendLine("SUM(FSUBSTOTALAMT)");
            sbSql.AppendLine("FROM #TempSubscriptionInfo ) A");
            sbSql.AppendLine(@"ORDER BY FINDEX");
            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempSubscriptionInfo')) ");
            sbSql.AppendLine(@"DROP TABLE #TempSubscriptionInfo");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 客单源统计
        /// <summary>
        /// Counts finished bills and sums their BillAmt per bill source channel. A total row
        /// follows. It uses the split table fields from GetBaseData but builds its own filter with
        /// GetWhereBillSourceData, not strAdvancedWhere.
        /// </summary>
        public DynamicObjectCollection GetBillSourceData(Context ctx,
          Dictionary<string, object> dctFilter)
        {
            var dyFilter = (DynamicObject)dctFilter["dyFilter"];
            sbSql.Clear();
            sbSql.AppendLine(@"/*dialect*/IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBillSource')) ");
            sbSql.AppendLine(@" DROP TABLE #TempBillSource ");

            // Bills with no source entry, or with a source number missing from the lookup, get a
            // fixed default channel name. Because they share a null FSOURCENAME, they also fall
            // into one group.
            sbSql.AppendLine(@"SELECT  isnull(bt.FSOURCENAME,'默认渠道') as FSOURCENAME,COUNT(b.BillID) AS FSOURCENUM,SUM(bs.BillAmt) AS FSOURCEAMT ");
            sbSql.AppendLine(@"INTO #TempBillSource ");
            sbSql.AppendLine(@"FROM " + Pos_Bill_Table + " b INNER JOIN " + POS_BillState_Table + " bs ");
            sbSql.AppendLine(@"ON b.BILLSTATEID = bs.BILLSTATEID AND b.FSHOPID = bs.FSHOPID ");
            sbSql.AppendLine(@"LEFT JOIN POS_StationMacIP s ON s.FNumber = bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine(@"LEFT JOIN POS_BillSource pbs ");
            sbSql.AppendLine(@"ON b.BILLID = pbs.FBillID AND b.FSHOPID = pbs.FShopID ");
            // Channel names come from the assistant-data entries of the one group whose FID is
            // given here. Its localized FDATAVALUE is used as the channel name.
            sbSql.AppendLine(@"LEFT JOIN (SELECT a.FNUMBER,b.FDATAVALUE as FSOURCENAME FROM T_BAS_ASSISTANTDATAENTRY a ");
            sbSql.AppendLine(@"INNER JOIN T_BAS_ASSISTANTDATAENTRY_L b ");
            sbSql.AppendLine(@"ON a.FENTRYID = b.FENTRYID WHERE a.FID = '5b4fffeb224e45') bt ");
            sbSql.AppendLine(@"ON pbs.FBillSourceNo = bt.FNUMBER ");
            // Only non-revoked bills with BillState 49 are counted.
            sbSql.AppendLine(@"WHERE b.IsRevoked = 0 AND bs.BillState = 49 ");
            sbSql.AppendLine(string.Format(GetWhereBillSourceData(dyFilter)));
            sbSql.AppendLine(@"GROUP BY bt.FSOURCENAME ");

            sbSql.AppendLine(@" SELECT * FROM ");
            sbSql.AppendLine(@"(SELECT FSOURCENAME,");
            sbSql.AppendLine(@"0 AS FINDEX,");
            sbSql.AppendLine(@"FSOURCENUM,");
            sbSql.AppendLine(@"FSOURCEAMT");
            sbSql.AppendLine(@"FROM #TempBillSource ");
            sbSql.AppendLine(@"UNION ALL");
            sbSql.AppendLine($@"SELECT '{ResManager.LoadKDString("合计", "016002000000779", SubSystemType.HR)}',");
            sbSql.AppendLine(@"1 AS FINDEX,");
            sbSql.AppendLine(@"SUM(FSOURCENUM),");
            sbSql.AppendLine(@"SUM(FSOURCEAMT)");
            sbSql.AppendLine(@"FROM #TempBillSource ) A");
            sbSql.AppendLine(@"ORDER BY FINDEX");

            sbSql.AppendLine(@"IF EXISTS ( select 1 from tempdb..sysobjects where id=object_id('tempdb..#TempBillSource')) ");
            sbSql.AppendLine(@" DROP TABLE #TempBillSource ");

            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        /// <summary>
        /// Rebuilds the export rows for one report FID in a single batch. The first statement
        /// deletes that FID's old rows. Fixed caption and blank spacer rows follow, then data rows
        /// copied from the saved report tables. Each row's FIndex fixes its position when
        /// GetExportData sorts.
        /// </summary>
        public void SaveExportData(Context ctx, long Id)
        {
            string strSqlDetail = string.Empty;

            lstSql.Clear();
            #region 表头
            // Deleting first makes a repeated export for the same FID replace its rows instead of
            // duplicating them.
            strSqlDetail = string.Format(@"DELETE FROM T_TALNOVEL_ClearMachineExport WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 结算统计
            // The INSERTs have no column list, so each one must supply FID, FIndex, fifteen value
            // columns and the date in that order. Rows that only contain NULLs, such as 13 and 14,
            // serve as blank spacer lines.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},13 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},14 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},18 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},19 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            // Section title rows put a localized caption in the first value column; here FIndex 20
            // titles the settlement section.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},20 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("营业结算统计", "016002000000789", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            // Column caption rows put one localized caption per value column. Row 21 supplies the
            // headers for the settlement data copied in at FIndex 30.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},21 as FIndex, N'{1}',N'{2}',N'{3}',N'{4}',N'{5}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("结算方式", "016002000000791", SubSystemType.HR),
                ResManager.LoadKDString("笔数", "016002000000792", SubSystemType.HR),
                ResManager.LoadKDString("客付金额", "016002000000795", SubSystemType.HR),
                ResManager.LoadKDString("找赎", "016002000000796", SubSystemType.HR),
                ResManager.LoadKDString("收款金额", "016002000000797", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},40 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},41 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            #endregion
            #region 出品数量
            // The product-quantity section uses title 43, caption row 44 and data at 50. Its six
            // captions line up with FNUMBER1 through FCATETOTALQTY1.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},43 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("出品数量分析", "016002000000778", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},44 as FIndex, N'{1}',N'{2}',N'{3}',N'{4}',N'{5}',N'{6}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("编码", "016002000000800", SubSystemType.HR),
                ResManager.LoadKDString("名称", "016002000000801", SubSystemType.HR),
                ResManager.LoadKDString("下单数量", "016002000000802", SubSystemType.HR),
                ResManager.LoadKDString("取消数量", "016002000000803", SubSystemType.HR),
                ResManager.LoadKDString("赠送数量", "016002000000804", SubSystemType.HR),
                ResManager.LoadKDString("销售数量", "016002000000805", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},51 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},52 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 营业金额
            // The sales-amount section uses title 53, caption row 54 and data at 60. Its eight
            // captions line up with FNumber2 through FIncomeAmt2.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},53 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("营业金额分析", "016002000000813", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},54 as FIndex, N'{1}',N'{2}',N'{3}',N'{4}',N'{5}',N'{6}',N'{7}',N'{8}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("编码", "016002000000814", SubSystemType.HR),
                ResManager.LoadKDString("名称", "016002000000815", SubSystemType.HR),
                ResManager.LoadKDString("下单金额", "016002000000816", SubSystemType.HR),
                ResManager.LoadKDString("取消金额", "016002000000817", SubSystemType.HR),
                ResManager.LoadKDString("赠送金额", "016002000000818", SubSystemType.HR),
                ResManager.LoadKDString("优惠金额", "016002000000819", SubSystemType.HR),
                ResManager.LoadKDString("服务费", "016002000000820", SubSystemType.HR),
                ResManager.LoadKDString("销售收入", "016002000000821", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 会员统计
            // Member sections: deposits use title 70, captions 71 and data 72; spending uses title
            // 75, captions 76 and data 77.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},70 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("会员存款", "016002000000836", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},71 as FIndex, N'{1}',N'{2}',N'{3}',N'{4}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("结算方式", "016002000000791", SubSystemType.HR),
                ResManager.LoadKDString("本金存款", "016002000000829", SubSystemType.HR),
                ResManager.LoadKDString("赠送存款", "016002000000830", SubSystemType.HR),
                ResManager.LoadKDString("存款金额", "016002000000831", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},75 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("会员消费", "016002000000832", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},76 as FIndex, N'{1}',N'{2}',N'{3}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id,
                ResManager.LoadKDString("本金消费", "016002000000833", SubSystemType.HR),
                ResManager.LoadKDString("赠送消费", "016002000000834", SubSystemType.HR),
                ResManager.LoadKDString("总金额", "016002000000835", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 盲交统计
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},78 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},79 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            // The blind hand-over section uses title 80, captions 81 and data 82. The subscription
            // section below follows with 85, 86 and 87.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},80 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("盲交统计", "016002000000836", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},81 as FIndex, N'{1}',N'{2}',N'{3}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id
              , ResManager.LoadKDString("盲交金额", "016002000000837", SubSystemType.HR),
                ResManager.LoadKDString("盲交差额", "016002000000838", SubSystemType.HR),
                ResManager.LoadKDString("实际金额", "016002000000839", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 预付定金统计
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},83 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},84 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},85 as FIndex, N'{1}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("预付订金统计", "016002000000840", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},86 as FIndex, N'{1}',N'{2}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id, ResManager.LoadKDString("结算方式", "016002000000841", SubSystemType.HR), ResManager.LoadKDString("预付金额", "016002000000842", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            #endregion
            #region 表体
            // Rows 10, 11 and 12 read the report header from t_TALNOVEL_ClearMachine. They pair
            // each caption with its saved value, so they appear only if a header row exists for
            // this FID.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,10 as FIndex, N'{1}',FBEGINDATE,N'{2}',FENDDATE,N'{3}',FREPORTTYPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {0}", Id,
                                          ResManager.LoadKDString("起始日期", "016002000000822", SubSystemType.HR),
                                          ResManager.LoadKDString("截止日期", "016002000000823", SubSystemType.HR),
                                          ResManager.LoadKDString("报表类型", "016002000000824", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,11 as FIndex, N'{1}',FMORECONTSCOPE,N'{2}',FFLOORSCOPE,N'{3}',FPRODUCTSUMTYPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {0}", Id,
                ResManager.LoadKDString("班次范围", "016002000000825", SubSystemType.HR),
                ResManager.LoadKDString("楼层范围", "016002000000826", SubSystemType.HR),
                ResManager.LoadKDString("出品统计类型", "016002000000827", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,12 as FIndex, N'{1}',FSTATIONSCOPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {0}", Id,
                ResManager.LoadKDString("工作站范围", "016002000000828", SubSystemType.HR));
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            // Row 15 copies each saved name and value pair from t_TALNOVEL_ClearMachineBase, so
            // every base figure shares FIndex 15.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,15 as FIndex, FCOLUMNNAME,FVALUE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineBase WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            // Every settlement line shares FIndex 30, so the ORDER BY in GetExportData does not
            // fix their order among themselves.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,30 as FIndex, FSETTLETYPE,FQTY,FTOTALAMT,FCREDIT,FBUSINESSAMT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()  FROM t_TALNOVEL_ClearMachineSettle WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            // Product-quantity rows are copied from t_TALNOVEL_ClearMachineDept1 into FIndex 50,
            // between caption row 44 and spacer row 51.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,50 as FIndex, FNUMBER1,FNAME1,FORDERQTY1,FCANCELQTY1,FFREEQTY1,FCATETOTALQTY1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineDept1 WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            // Sales-amount rows are copied from t_TALNOVEL_ClearMachineDept2 into FIndex 60,
            // followed by spacer rows 61 and 62.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,60 as FIndex, FNumber2,FName2,FOrderAmt2,FCancelAmt2,FFreeAmt2,FDiscAmt2,FServAmt2,FIncomeAmt2,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineDept2  WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));


            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},61 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},62 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));



            // Member deposit rows are copied from T_TALNOVEL_ClearMachineGuest into FIndex 72,
            // followed by spacer rows 73 and 74.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,72 as FIndex, FSETTLETYPENAME,FREALFILLINGAMOUNT,FPRESENTAMOUNT,FTOTALAMOUNT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineGuest WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},73 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {0},74 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            // Member spending totals are copied from T_TALNOVEL_ClearMachineGuest1 into FIndex 77,
            // under caption row 76.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,77 as FIndex, FPrincipalAmt1,FPresentAmt1,FGuestTotalAmt1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineGuest1 WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            // Blind hand-over rows are copied from T_TALNOVEL_ClearMachineBlind into FIndex 82,
            // under caption row 81.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,82 as FIndex, FAmt,FInputAmt,FSubAmt,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineBlind WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            // Subscription rows are copied from T_TALNOVEL_ClearMachineSubInfo into FIndex 87, the
            // last block of the export.
            strSqlDetail = string.Format(@"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,87 as FIndex, FSETTLETYPENAME1,FSUBSTOTALAMT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineSubInfo WHERE FID = {0}", Id);
            lstSql.Add(new SqlObject(strSqlDetail, new List<SqlParam>()));

            #endregion



            //执行SQL
            DBUtils.ExecuteBatch(ctx, lstSql);

        }

        /// <summary>
        /// Reads all export rows of one FID sorted by FIndex and returns the first table of the
        /// data set. The result is empty until SaveExportData has run for that FID.
        /// </summary>
        public DataTable GetExportData(Context ctx, long Id)
        {
            sbSql.Clear();
            // Sorting only by FIndex keeps section order. Rows sharing an FIndex come back in
            // whatever order the database returns them.
            sbSql.AppendLine(string.Format(@"SELECT * FROM T_TALNOVEL_ClearMachineExport WHERE FID = {0} Order By FIndex ", Id));
            return DBUtils.ExecuteDataSet(ctx, sbSql.ToString()).Tables[0];
        }

        /// <summary>
        /// 删除当天之前的数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        public void DeleteData(Context ctx, long Id)
        {
            // Id is not used; the method removes data for every report whose FModifyDate lies on a
            // day before today. DateDiff(day, …) > 0 compares calendar days, so rows modified
            // earlier today stay.
            sbSql.Clear();
            lstSql.Clear();
            // Child tables are cleared first because their deletes find old rows by joining to
            // T_TALNOVEL_ClearMachine; deleting the parent first would leave nothing for them to
            // match.
            sbSql.AppendLine("DELETE cb FROM T_TALNOVEL_ClearMachineBase cb INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = cb.FID WHERE DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE cs FROM T_TALNOVEL_ClearMachineSettle cs INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = cs.FID WHERE DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE cd FROM T_TALNOVEL_ClearMachineDept cd INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = cd.FID WHERE DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE cd FROM T_TALNOVEL_ClearMachineDept1 cd INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = cd.FID WHERE DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE cd FROM T_TALNOVEL_ClearMachineDept2 cd INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = cd.FID WHERE DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE ck FROM T_TALNOVEL_ClearMachineKind ck INNER JOIN T_TALNOVEL_ClearMachine c on c.FID = ck.FID WHERE  DateDiff(day,c.FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            // The parent rows and the export rows are deleted last, each by its own FModifyDate.
            sbSql.AppendLine("DELETE T_TALNOVEL_ClearMachine WHERE DateDiff(day,FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.AppendLine("DELETE T_TALNOVEL_ClearMachineExport WHERE DateDiff(day,FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            // All queued statements are sent in one batch call.
            DBUtils.ExecuteBatch(ctx, lstSql);
        }

        #region function

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <returns></returns>
        private string GetWhere(DynamicObject dyFilter)
        {
            // Builds the shared bill filter from dyFilter using the aliases b, bs, f and s. Each
            // condition starts with " AND", so the result can follow any WHERE clause that already
            // has a condition.
            StringBuilder sbWhere = new StringBuilder();

            // GetOrgIdList turns the selected store ids into a numeric list. For example, "100001,
            // 100002," becomes "100001,100002".
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(@" AND b.FShopID IN ({0})", GetOrgIdList(dyFilter["FOrgId"])));
            }
            else
            {
                sbWhere.AppendLine(@" AND 1<>1");//未选择门店，则查不出数据
            }

            // A date value that is null or the text "0" counts as unset and adds no bound.
            // Otherwise the date is written in DateTime's default string form and compared with
            // SHOPDAY.
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND b.SHOPDAY >= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))));
            }

            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND b.SHOPDAY <= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))));
            }
            
            // Report type "1" keeps only bills flagged ISENDDAY = 1. Type "2" with a chosen shift
            // restricts bs.MoreCont, and any other case adds no shift condition.
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
                sbWhere.AppendLine(" AND b.ISENDDAY = 1 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2"
              && dyFilter["FBeginMoreCont"].ToString() != "0")//选择报表类型为班次，并且班次不为空
            {
                // Single quotes in the shift value are doubled before it is wrapped in quotes, so
                // the whole value stays one string literal.
                sbWhere.AppendLine(string.Format(@" AND bs.MoreCont in ('{0}') ",
                  dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            // The floor filter applies only when a floor is selected and GetNumberByKey returns a
            // non-empty list of quoted numbers.
            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginFloorId")))
            {
                string floorno = this.GetNumberByKey(dyFilter, "FBeginFloorId", "number");
                if (floorno != "")
                {
                    sbWhere.AppendLine(string.Format(@" AND f.FNumber in ({0}) ",
                      floorno));
                }
            }

            // Stations are matched by number through alias s, so bills without a matching station
            // row drop out once a station is chosen.
            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginStationId")))
            {
                var StationCode = this.GetNumberByKey(dyFilter, "FBeginStationId", "NUMBER");
                if (StationCode != "")
                    sbWhere.AppendLine(string.Format(@" AND s.FNUMBER in ({0}) ",
                      StationCode));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Same pattern as GetWhere, but on card journal alias C and its FORGID, FSHOPDAY and
        /// FMORECOUNT columns. It has no floor condition.
        /// </summary>
        private string GetWhereGuestData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();

            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(@" AND C.FORGID IN ({0})", GetOrgIdList(dyFilter["FOrgId"])));
            }
            else
            {
                sbWhere.AppendLine(@" AND 1<>1");//未选择门店，则查不出数据
            }

            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY >= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))));
            }

            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY <= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))));
            }

            // Report type "1" adds no condition for member data; only type "2" with a chosen shift
            // restricts the rows.
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2"
              && dyFilter["FBeginMoreCont"].ToString() != "0")//选择报表类型为班次，并且班次不为空
            {
                sbWhere.AppendLine(string.Format(@" AND C.FMORECOUNT in ('{0}') ",
                  dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginStationId")))
            {
                var StationCode = this.GetNumberByKey(dyFilter, "FBeginStationId", "NUMBER");
                if (StationCode != "")
                    sbWhere.AppendLine(string.Format(@" AND s.FNUMBER in ({0}) ",
                      StationCode));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Same pattern on POS_BlindGiveInfo alias C, with the store held in FShopID.
        /// </summary>
        private string GetWhereBlindGiveInfo(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();

            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(@" AND C.FShopID IN ({0})", GetOrgIdList(dyFilter["FOrgId"])));
            }
            else
            {
                sbWhere.AppendLine(@" AND 1<>1");//未选择门店，则查不出数据
            }

            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY >= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))));
            }

            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY <= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))));
            }

            // For report type "1", rows whose FMORECOUNT is 9999 are excluded instead of filtering
            // on an end-of-day flag.
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
                sbWhere.AppendLine(" AND C.FMORECOUNT <> 9999 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2"
              && dyFilter["FBeginMoreCont"].ToString() != "0")//选择报表类型为班次，并且班次不为空
            {
                sbWhere.AppendLine(string.Format(@" AND C.FMORECOUNT in ('{0}') ",
                  dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginStationId")))
            {
                var StationCode = this.GetNumberByKey(dyFilter, "FBeginStationId", "NUMBER");
                if (StationCode != "")
                    sbWhere.AppendLine(string.Format(@" AND s.FNUMBER in ({0}) ",
                      StationCode));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Same pattern on the subscription table alias C, with the store held in FUSEORGID. Report
        /// type "1" adds nothing.
        /// </summary>
        private string GetWhereSubscriptionInfoData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();

            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(@" AND C.FUSEORGID IN ({0})", GetOrgIdList(dyFilter["FOrgId"])));
            }
            else
            {
                sbWhere.AppendLine(@" AND 1<>1");//未选择门店，则查不出数据
            }

            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY >= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))));
            }

            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND C.FSHOPDAY <= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))));
            }

            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2"
              && dyFilter["FBeginMoreCont"].ToString() != "0")//选择报表类型为班次，并且班次不为空
            {
                sbWhere.AppendLine(string.Format(@" AND C.FMORECOUNT in ('{0}') ",
                  dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginStationId")))
            {
                var StationCode = this.GetNumberByKey(dyFilter, "FBeginStationId", "NUMBER");
                if (StationCode != "")
                    sbWhere.AppendLine(string.Format(@" AND s.FNUMBER in ({0}) ",
                      StationCode));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Same conditions as GetWhere, on aliases b and bs, but without the floor condition, since
        /// the bill-source query joins no floor table.
        /// </summary>
        private string GetWhereBillSourceData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();

            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(@" AND b.FShopID IN ({0})", GetOrgIdList(dyFilter["FOrgId"])));
            }
            else
            {
                sbWhere.AppendLine(@" AND 1<>1");//未选择门店，则查不出数据
            }

            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND b.SHOPDAY >= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))));
            }

            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(@" AND b.SHOPDAY <= '{0}'",
                  Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))));
            }

            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
              sbWhere.AppendLine(" AND b.ISENDDAY = 1 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2"
              && dyFilter["FBeginMoreCont"].ToString() != "0")//选择报表类型为班次，并且班次不为空
            {
                sbWhere.AppendLine(string.Format(@" AND bs.MoreCont in ('{0}') ",
                  dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            if (!string.IsNullOrEmpty(GetDataByKey(dyFilter, "FBeginStationId")))
            {
                var StationCode = this.GetNumberByKey(dyFilter, "FBeginStationId", "NUMBER");
                if (StationCode != "")
                    sbWhere.AppendLine(string.Format(@" AND s.FNUMBER in ({0}) ",
                      StationCode));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 根据key获取动态对象单据编码字符串（one or mutil）
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="sFidldID"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        protected string GetNumberByKey(DynamicObject dyFilter, string sFidldID, string sKey)
        {
            // Returns quoted, comma-separated values of sKey for a multi-select field, or one
            // quoted value for a single reference. Callers check GetDataByKey first, so
            // dyFilter[sFidldID] is not null when GetType is called.
            DynamicObject obj = null;

            // 多个
            if (dyFilter[sFidldID].GetType() == typeof(DynamicObjectCollection))
            {
                StringBuilder sbCodes = new StringBuilder();
                DynamicObjectCollection collectionObj = (DynamicObjectCollection)dyFilter[sFidldID];
                foreach (DynamicObject item in collectionObj)
                {
                    // Each entry of a multi-select collection holds the referenced object under
                    // the same field name, and the key is read from that object.
                    DynamicObject fCheckedCountstockObj = item[sFidldID] as DynamicObject;
                    if (sbCodes.Length != 0)
                    {
                        sbCodes.Append(",");
                    }

                    // Quotes are doubled and each value is wrapped in single quotes. Two floors
                    // F01 and F02 produce "'F01','F02'", ready for an IN list.
                    sbCodes.Append(string.Format(@"'{0}'", Convert.ToString(fCheckedCountstockObj[sKey]).Replace("'", "''")));
                }

                return sbCodes.ToString();
            }
            else// 单个
            {
                // A single reference is cast directly, and a null reference yields an empty
                // string, which the callers treat as no filter.
                obj = (DynamicObject)dyFilter[sFidldID];

                if (obj != null)
                {
                    return string.Format(@"'{0}'", obj[sKey].ToString().Replace("'", "''"));
                }

                return "";
            }
        }

        /// <summary>
        /// Maps the advanced filter's field names to SQL aliases by plain text replacement. Any
        /// query that appends the result needs joins under org, orgl, f, fl, s and sl.
        /// </summary>
        private string getAdvancedWhere(string moreFilter)
        {
            moreFilter = moreFilter.Replace("FOrgNumber", "org.FNUMBER");
            moreFilter = moreFilter.Replace("FOrgName", "orgl.FNAME");
            moreFilter = moreFilter.Replace("FFloorNumber", "f.FNUMBER");
            moreFilter = moreFilter.Replace("FFloorName", "fl.FNAME");
            moreFilter = moreFilter.Replace("FStationNumber", "s.FNUMBER");
            moreFilter = moreFilter.Replace("FStationName", "sl.FNAME");
            // An empty filter stays empty, so queries can append the result unconditionally.
            if (moreFilter != "") { moreFilter = " AND " + moreFilter; }
            return moreFilter;
        }
        /// <summary>
        /// Splits on commas, drops empty entries and trims each id. Convert.ToInt64 throws a
        /// FormatException for any non-numeric entry, so only digits reach the IN list.
        /// </summary>
        private static string GetOrgIdList(object orgIds)
        {
            return string.Join(",", Convert.ToString(orgIds)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => Convert.ToInt64(x.Trim()).ToString())
                .ToArray());
        }

        /// <summary>
        /// Accepts a single identifier, optionally followed by whitespace and ASC or DESC in any
        /// case. "FQty desc" passes, while "FQty,FName" or "FQty;x" fails and is not appended.
        /// </summary>
        private static bool IsSortColumn(string column)
        {
            return Regex.IsMatch(column.Trim(), @"^[A-Za-z_][A-Za-z0-9_]*(\s+(ASC|DESC))?$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns the value's text, or an empty string when the object is null, the value is null,
        /// or its text is only whitespace.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }

            return string.Empty;
        }
        #endregion

    }
}
