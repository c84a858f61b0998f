/*
 * Builds and runs the SQL behind a multi-section POS closing report: bill totals, settlement-type
 * totals, product quantity and amount analysis, rounding-difference totals, card journal deposits,
 * POS_BlindGiveInfo amounts, subscription amounts and bill-source channel totals. Each query is
 * assembled in the shared sbSql builder from fixed text plus filter fragments and run through
 * DBUtils, and most return a DynamicObjectCollection. GetBaseData must run first on an instance.
 * Its first query stores the bill WHERE fragment, the query-scheme condition and the locale id in
 * fields, and every other report query except GetBlindGiveInfoData and GetBillSourceData reads
 * those fields. SaveExportData copies saved report rows into T_TALNOVEL_ClearMachineExport at
 * fixed FIndex positions, GetExportData reads them back in that order, and DeleteData removes
 * report rows last modified before today.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Keeps query state in instance fields, so the methods of one instance depend on call order.
    /// The filter fields below are written only inside GetBaseData1, and every query method works
    /// through the one sbSql builder.
    /// </summary>
    public class ClearMachineService : IClearMachineService, IClearMachine_StaticService
    {
        /// <summary>
        /// Bill filter built by GetWhere from the form's dyFilter object. It consists only of " AND
        /// ..." clauses, so it can follow any fixed WHERE head. The settlement, product and
        /// reconciliation queries append it as it stands, and it keeps its value until GetBaseData1
        /// runs again.
        /// </summary>
        private string strWhere;
        /// <summary>
        /// Query-scheme condition after getAdvancedWhere has mapped field names to table aliases.
        /// It is either empty or starts with " AND ". Like strWhere, it is set only by GetBaseData1
        /// and read by the later queries.
        /// </summary>
        private string strAdvancedWhere;
        /// <summary>
        /// Locale id text from dctFilter["LCID"], interpolated unquoted into every FLocaleID join
        /// condition to pick the localized name rows. Where a localized table is INNER joined,
        /// source rows that lack a row for this locale drop out of the result.
        /// </summary>
        private string LCID;
        /// <summary>
        /// One builder shared by every query method, and each method clears it before appending.
        /// Every fragment goes through AppendLine, and the newline it adds also ends the inline
        /// "--" SQL comments. Without it, those comments would swallow the rest of the statement.
        /// </summary>
        private StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Statement batch used by SaveExportData and DeleteData. Each of them clears it first and
        /// then hands the whole list to DBUtils.ExecuteBatch in a single call.
        /// </summary>
        private List<SqlObject> lstSql = new List<SqlObject>();

        #region 加载默认数据

        /// <summary>
        /// 获取基础数据（汇总、分类、杂项）
        /// </summary>
        public List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // The three collections are added in a fixed order: totals from balance lines, the
            // summary of BillState 49 bills, then the BillState 50 counts. Callers read them at
            // index 0, 1 and 2. GetBaseData1 has to run first because it is the only place that
            // fills strWhere, strAdvancedWhere and LCID, and the next two queries interpolate
            // those fields.
            List<DynamicObjectCollection> lstResult = new List<DynamicObjectCollection>();

            // 基础信息+营业汇总
            DynamicObjectCollection dycResult = GetBaseData1(ctx, dctFilter);
            lstResult.Add(dycResult);

            // 分类汇总
            dycResult = GetBaseData2(ctx, dctFilter);
            // On a database other than SQL Server, GetBaseData2 returns null. The null is still
            // added, so the third result stays at index 2 and callers must expect a null entry at
            // index 1.
            lstResult.Add(dycResult);

            // 杂项信息
            dycResult = GetBaseData3(ctx, dctFilter);
            lstResult.Add(dycResult);

            return lstResult;
        }

        /// <summary>
        /// 获取基础信息+营业信息
        /// </summary>
        private DynamicObjectCollection GetBaseData1(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];
            // The fragment is stored in the field rather than a local because GetBaseData2,
            // GetBaseData3 and the later report methods append the stored text instead of building
            // their own.
            strWhere = GetWhere(dyFilter);
            // 获取前端查询方案传过来的条件
            string moreFilter = dctFilter["moreFilter"].ToString();
            // Turns the scheme text into SQL. For example, "FOrgNumber = '001'" becomes " AND
            // org.FNUMBER = '001'", and an empty scheme stays empty so nothing is appended.
            strAdvancedWhere = getAdvancedWhere(moreFilter);

            // Kept as text and interpolated without quotes, so a numeric id such as 2052 produces
            // "FLocaleID = 2052" in each localized join.
            LCID = dctFilter["LCID"].ToString();

            sbSql.Clear();
            sbSql.AppendLine("SELECT ");
            // Each aggregate is wrapped in convert(decimal(11,2)), which rounds to two decimals
            // and leaves room for nine integer digits. SQL Server raises an arithmetic overflow
            // error for a larger total. ISNULL sits inside SUM so that a null debit or credit
            // counts as 0 instead of being skipped.
            sbSql.AppendLine("convert(decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FActualAmt --实收金额");
            sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bl.Credit,0)))   AS  FCredit --找赎");
            // Net income is total debit minus total credit over all matched balance lines. For
            // example, lines with debits 300 and 50 and one credit of 20 give 350 − 20 = 330.
            sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bl.Debit,0))- SUM(ISNULL(bl.Credit,0)))  AS  FIncome --收入净额");
            // Only lines whose settlement type has FSettleCategory 1 add their debit minus credit
            // here; every other line adds 0. The result is therefore a subset of FIncome taken
            // from the same rows.
            sbSql.AppendLine(",convert(decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 1 THEN ISNULL(bl.Debit,0)-ISNULL(bl.Credit,0) ELSE 0 END))   AS FCashAmt --现金净额 ");
            sbSql.AppendLine("FROM   POS_BillBalance bl ");
            // Every join matches the shop column as well as the id. A balance line therefore pairs
            // only with a bill, state row, room or station of the same shop.
            sbSql.AppendLine("INNER JOIN POS_Bill b ON bl.BillID = b.BillID AND bl.FShopID = b.FShopID");
            sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            sbSql.AppendLine("INNER JOIN pos_BillState bs ON b.BillStateID = bs.BillStateID AND bs.FShopID = b.FShopID");
            // Room, floor and station are LEFT joins, so bills without a room or cash station are
            // still counted. Once a floor or station range is set in strWhere, the comparison on
            // their null numbers is not true, and those bills are left out.
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            // This join is INNER, so balance lines whose BlncType has no matching T_BD_SettleType
            // number are left out of every total, including FCashAmt.
            sbSql.AppendLine("INNER JOIN T_BD_SettleType  bt ON bl.blnctype = bt.FNumber ");
            // Fixed WHERE head that drops BAMT balance lines and revoked bills. The stored bill
            // filter and scheme condition follow on the next line as " AND ..." clauses, so this
            // head must stay a complete condition.
            sbSql.AppendLine("WHERE bl.BlncType <> 'BAMT' AND b.IsRevoked = 0");
            sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");


            // There is no GROUP BY, so the result always has exactly one row. When no lines match,
            // the sums in that row are null rather than 0.
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        /// <summary>
        /// 获取分类信息
        /// </summary>
        private DynamicObjectCollection GetBaseData2(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];
            string moreFilter = dctFilter["moreFilter"].ToString();

            if (ctx.DatabaseType == DatabaseType.MS_SQL_Server)
            {
                sbSql.Clear();
                sbSql.AppendLine("/*dialect*/SELECT  ");
                // Style 121 renders DoneTime with the hours and minutes at characters 12–16, so
                // the column reads as earliest–latest check-out time of day, for example
                // "09:15-22:40". MIN and MAX work on that text, which orders correctly because it
                // is zero-padded.
                sbSql.AppendLine("MIN(substring(convert(varchar(50),bs.DoneTime,121), 12,5)) + '-' +  MAX(substring(convert(varchar(50),bs.DoneTime,121), 12,5))  AS  FCheckTime --结帐时间,  ");
                // The stream ids are left-padded with zeros to five characters: 37 and 125 give
                // "00037-00125". right() keeps only the last five digits, so 123456 shows as
                // "23456".
                sbSql.AppendLine(",right('00000' + CONVERT(varchar,MIN(bs.StreamID)),5) +'-' +  RIGHT('00000'+CONVERT(varchar,MAX(bs.StreamID)),5) AS  FBillNo --账单号,  ");
                sbSql.AppendLine(",COUNT(*)      AS FBillNum -- 账单数");
                sbSql.AppendLine(",SUM(ISNULL(bs.PersonNum,0) )   AS FPersonQty --人数, ");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.OrderAmt,0)))     AS FFoodAmt --食品费, ");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.DiscPerAmt,0)))   AS FDiscPerAmt --单折扣, ");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.DiscAmt,0)))      AS FDiscPrice --折扣价,");
                // The discount total adds the per-bill discount, the discount amount and the
                // scheme deductions from the bf subquery. For example, 5 + 3 + 2 gives 10.
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.DiscPerAmt,0)) + SUM(ISNULL(bs.DiscAmt,0))+SUM(FSchemeDeductedAmt)) AS FDiscountsAmt --优惠金额,");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.ServAmt,0)))      AS FServAmt --服务费, ");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.RoomAmt,0)))      AS FRoomAmt --房台费, ");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt,0)))      AS FBillAmt --应收金额,");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bi.InvAmt,0)))       AS FInvAmt --发票金额");
                // Tax is the bill amount minus its tax-exclusive amount. For example, BillAmt 106
                // and TaxNotBillAmt 100 give 6.
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt -  bs.TaxNotBillAmt,0)))       AS FTAXAMOUNT --税额");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotOrderAmt ,0)))       AS FNOTAXFOOD --不含税食品费");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotServAmt,0)))       AS FNOTAXSERVICE --不含税服务费");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotBillAmt,0)))       AS FNOBILLAMT --不含税账单金额");
                sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.TaxNotOrderAmt,0)))       AS FNOBILLINCOME --不含税收入净额");

                sbSql.AppendLine("FROM POS_Bill b ");
                // POS_BillFood is summed per shop and bill before the join. Each bill therefore
                // gains at most one row here, however many food lines it has, and the bill-level
                // sums are not repeated per food line.
                sbSql.AppendLine("LEFT JOIN (select FShopID,BillID,SUM(ISNULL(FSchemeDeductedAmt,0)) as FSchemeDeductedAmt from  POS_BillFood group by FShopID,BillID ) bf On b.BillID = bf.BillID AND bf.FShopID = b.FShopID ");
                sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
                sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
                sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
                sbSql.AppendLine($" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
                sbSql.AppendLine("LEFT JOIN POS_BillINVOICE bi ON b.BillID = bi.BillID AND bi.FShopID = b.FShopID");
                // Only bills whose state row has BillState 49 are summarized, and revoked bills
                // are excluded. The stored filters follow as extra AND clauses.
                sbSql.AppendLine("WHERE bs.BillState = 49 AND  b.IsRevoked = 0");
                sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");


                return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
            }


            // Reached only for non-SQL Server databases. The caller receives null instead of an
            // empty collection.
            return null;
        }

        /// <summary>
        /// 获取杂项信息
        /// </summary>
        private DynamicObjectCollection GetBaseData3(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];
            string moreFilter = dctFilter["moreFilter"].ToString();

            // Same filters and joins as the other bill queries, but it counts bills in BillState
            // 50, and its join to POS_BillState matches on BillID instead of BillStateID. The
            // builder is cleared here because GetBaseData2 may have left its text in it.
            sbSql.Clear();
            sbSql.AppendLine("SELECT");
            sbSql.AppendLine("COUNT(*)           AS  FCancelQty --消单数,");
            sbSql.AppendLine(",COUNT(*)            AS  FResupplyQty --补单数");
            sbSql.AppendLine(",convert(decimal(11,2),SUM(ISNULL(bs.BillAmt,0)))      AS FTatalCanelQty --消单金额");
            sbSql.AppendLine("FROM POS_Bill b ");
            sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
            sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillID = bs.BillID AND b.FShopID = bs.FShopID");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine($" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID");
            sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine("WHERE bs.BillState = 50 AND  b.IsRevoked = 0");
            sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");


            // Without a GROUP BY this also yields a single row. Both counts are COUNT(*) over the
            // same rows, so they always carry the same number.
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }



        #endregion

        #region 营业结算统计表
        /// <summary>
        /// Builds the settlement-type report. Detail rows go into #TempDetail, per-section
        /// subtotals into #TempSummary and a grand total into #TempTotal, and all three are unioned
        /// with two heading rows and ordered by FOrder. The user's column sort keys are appended
        /// after that order.
        /// </summary>
        public DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];
            string moreFilter = dctFilter["moreFilter"].ToString();
            string sortString = dctFilter["sortString"].ToString();

            // Reads the OptClearReport option of organization 1 as an int, passing 0 as the
            // fallback value. Value 0 selects the plain balance-line query, and value 1 selects
            // the variant that moves change onto its own settlement line.
            int optIsStatINAssistantData = DBUtils.ExecuteScalar<int>(ctx, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0);
            if (optIsStatINAssistantData == 0)
            {
                sbSql.Clear();
                // Any temp tables left on the connection by an earlier run are dropped first.
                // Otherwise the SELECT ... INTO statements below would fail because the tables
                // already exist.
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
                sbSql.AppendLine("DROP TABLE #TempDetail");
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempSummary') ");
                sbSql.AppendLine("DROP TABLE #TempSummary");
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempTotal') ");
                sbSql.AppendLine("DROP TABLE #TempTotal");
                sbSql.AppendLine("SELECT * INTO #TempDetail");
                sbSql.AppendLine("FROM (");
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("isnull(bt.NotTaking,0) AS NotTaking,");
                // FOrder fixes the layout after the final ORDER BY. The order is: heading 0,
                // revenue details 1, revenue subtotal 2, heading 9, non-revenue details 10,
                // non-revenue subtotal 11, and grand total 20. NotTaking 0 rows get 1, and
                // NotTaking 1 rows get 10 in the second half of the union.
                sbSql.AppendLine("1 As FOrder,");
                sbSql.AppendLine("convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
                sbSql.AppendLine("btl.FNAME                   AS FSettleType, -- 结算方式");
                sbSql.AppendLine("COUNT(*)                     AS FQty, --笔数");
                sbSql.AppendLine("SUM(ISNULL(bl.ORGAMT,0)) AS FActualAmt, --客付金额(原币)");
                sbSql.AppendLine("bl.Rate    AS FExchangeRate, --汇率 ");
                // The converted amount multiplies the summed original amount by the rate. For
                // example, lines of 10, 20 and 30 at rate 7 give 60 × 7 = 420. This works because
                // Rate is part of the GROUP BY, so every line in a group has the same rate.
                sbSql.AppendLine(" SUM(ISNULL(bl.OrgAmt,0))*bl.Rate  AS FTotalAmt,--客付金额 (换算) ");
                sbSql.AppendLine(" SUM(ISNULL(bl.Credit,0))       AS FCredit, --找赎");
                sbSql.AppendLine("SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0))  AS FBusinessAmt, --结算金额");
                // Member principal and bonus amounts are summed only for settlement types with
                // FSettleCategory 49. Lines of any other type add 0 to both columns.
                sbSql.AppendLine("SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END)   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END)   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("FROM  POS_Bill b ");
                sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
                sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
                sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
                sbSql.AppendLine(" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
                sbSql.AppendLine("INNER JOIN POS_BillBalance bl ON bl.BillID = b.BillID AND b.FShopID = bl.FShopID");
                sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber  ");
                sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = {LCID}  ");
                sbSql.AppendLine($"WHERE bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 0 AND bl.BlncType <>'BAMT' ");
                sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
                // Grouping includes bl.Rate, so one settlement type paid at two different rates
                // produces two detail rows, each with its own FExchangeRate.
                sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate, bt.NotTaking,bt.BlncTypeIndex");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("isnull(bt.NotTaking,0) AS NotTaking,");
                sbSql.AppendLine("10 AS FOrder ,");
                sbSql.AppendLine("convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
                sbSql.AppendLine("btl.FNAME                   AS FSettleType, -- 结算方式");
                sbSql.AppendLine("COUNT(*)                     AS FQty, --笔数");
                // The non-revenue half reports Debit as both the paid amount and the converted
                // amount, rather than OrgAmt × Rate. Each column is rounded with
                // Convert(Decimal(11,2)) before it reaches #TempDetail.
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FActualAmt, --客付实收");
                sbSql.AppendLine("bl.Rate                      AS FExchangeRate, --汇率 ");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FTotalAmt,--客付汇总 ");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Credit,0)))   AS FCredit, --找赎");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0)))   AS FBusinessAmt, --结算金额");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END))   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END))   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("FROM  POS_Bill b ");
                sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
                sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
                sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
                sbSql.AppendLine(" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
                sbSql.AppendLine("INNER JOIN POS_BillBalance bl ON bl.BillID = b.BillID AND b.FShopID = bl.FShopID");
                sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber ");
                sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = {LCID}  ");
                sbSql.AppendLine("WHERE ");
                sbSql.AppendLine("bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 1  AND bl.BlncType <>'BAMT'");
                sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
                sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate,bt.NotTaking,bt.BlncTypeIndex");
                sbSql.AppendLine(") t");
                //小计
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("NotTaking, --是否营收");
                // Subtotals group #TempDetail by NotTaking and FOrder and shift the order by one,
                // so detail order 1 becomes 2 and 10 becomes 11. A section without detail rows
                // gets no subtotal row.
                sbSql.AppendLine("FOrder + 1 as FOrder, --排序");
                // The localized subtotal label fills both FBlncTypeIndex and FSettleType, so the
                // label appears in whichever of the two columns the report shows.
                sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.WEB)}' FBlncTypeIndex ,   --结算方式排序");
                sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.WEB)}'   as FSettleType,--结算方式");
                sbSql.AppendLine("SUM(FQty) as FQty, --笔数");
                sbSql.AppendLine("SUM (FActualAmt) as FActualAmt,");
                sbSql.AppendLine("NULL as FExchangeRate,");
                sbSql.AppendLine("SUM(FTotalAmt)   as FTotalAmt,");
                sbSql.AppendLine("SUM (FCredit)   as FCredit,");
                sbSql.AppendLine("SUM (FBusinessAmt)    as FBusinessAmt,");
                sbSql.AppendLine("SUM (FPrincipalAmt)    as FPrincipalAmt,");
                sbSql.AppendLine("SUM (FPresentAmt)    as FPresentAmt");
                sbSql.AppendLine("INTO #TempSummary");
                sbSql.AppendLine("FROM #TempDetail");
                sbSql.AppendLine("GROUP BY NotTaking,FOrder");
                //合计
                sbSql.AppendLine("SELECT");
                // The grand total sums every row of #TempSummary, which is both section subtotals.
                // With FOrder 20, it sorts after all other rows.
                sbSql.AppendLine("NULL as NotTaking,");
                sbSql.AppendLine("20 as FOrder,");
                sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}' FBlncTypeIndex ,       --结算方式排序,");
                sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}' as FSettleType,");
                sbSql.AppendLine("SUM(FQty) as FQty,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM (FActualAmt))    as FActualAmt,");
                sbSql.AppendLine("NULL as FExchangeRate,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FTotalAmt))    as FTotalAmt,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FCredit))    as FCredit,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FBusinessAmt))    as FBusinessAmt,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FPrincipalAmt))   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FPresentAmt))   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("INTO  #TempTotal");
                sbSql.AppendLine("FROM #TempSummary");
                // The three temp tables are unioned with the two heading rows, and ORDER BY FOrder
                // produces the report layout. Rows that share an FOrder have no defined order
                // among themselves unless sort keys are appended below.
                sbSql.AppendLine("SELECT * FROM");
                sbSql.AppendLine("(SELECT * FROM  #TempTotal");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT * FROM  #TempSummary ");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT * FROM  #TempDetail ");
                sbSql.AppendLine("UNION ALL");
                // Heading rows carry only the localized "***label***" text in FSettleType. Every
                // amount column is NULL, so they add nothing if the result is summed again.
                sbSql.AppendLine($"SELECT NULL AS NotTaking,0 As FOrder, '' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("营业收入", "016002000000787", SubSystemType.WEB)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --营业实收");

                sbSql.AppendLine("UNION ALL ");
                sbSql.AppendLine($"SELECT NULL AS NotTaking,9 As FOrder,'' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("非营业收入", "016002000000788", SubSystemType.WEB)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --非营业实收");
                sbSql.AppendLine(") tt");
                sbSql.AppendLine("ORDER BY FOrder");
            }
            // Same report as above, except that each balance line's change (Credit) is moved onto
            // a separate JSFS01_SYS line before grouping. That line carries no debit and is not
            // counted in FQty.
            if (optIsStatINAssistantData == 1)
            {
                sbSql.Clear();
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
                sbSql.AppendLine("DROP TABLE #TempDetail");
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempSummary') ");
                sbSql.AppendLine("DROP TABLE #TempSummary");
                sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempTotal') ");
                sbSql.AppendLine("DROP TABLE #TempTotal");
                sbSql.AppendLine("SELECT * INTO #TempDetail");
                sbSql.AppendLine("FROM (");
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("isnull(bt.NotTaking,0) AS NotTaking,");
                sbSql.AppendLine("1 As FOrder,");
                sbSql.AppendLine("convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
                sbSql.AppendLine("btl.FNAME                   AS FSettleType, -- 结算方式");
                //找赎单独作为一条结算记录，不计入笔数
                sbSql.AppendLine("sum(case when bl.blnctype = 'JSFS01_SYS' and bl.debit = 0 then 0 else 1 end) AS FQty, --笔数");
                sbSql.AppendLine("SUM(ISNULL(bl.OrgAmt,0)) AS FActualAmt, --客付金额(原币)");
                sbSql.AppendLine("bl.Rate    AS FExchangeRate, --汇率 ");
                sbSql.AppendLine(" SUM(ISNULL(bl.OrgAmt,0))*bl.Rate  AS FTotalAmt,--客付金额 (换算) ");
                sbSql.AppendLine(" SUM(ISNULL(bl.Credit,0))       AS FCredit, --找赎");
                sbSql.AppendLine("SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0))  AS FBusinessAmt, --结算金额");
                sbSql.AppendLine("SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END)   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END)   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("FROM  POS_Bill b ");
                sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
                sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
                sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
                sbSql.AppendLine(" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
                // The derived bl table emits each non-BAMT balance line twice over a UNION ALL.
                // The first copy keeps its own type, amount, rate and debit with CREDIT forced to
                // 0. The second copy, produced only when CREDIT ≠ 0, has type JSFS01_SYS, rate 1,
                // no debit and the credit. Rows are then summed per shop, bill, type and rate.
                sbSql.AppendLine("INNER JOIN (SELECT FSHOPID,BILLID,BLNCTYPE,RATE,SUM(ORGAMT) AS ORGAMT,SUM(DEBIT) AS DEBIT,SUM(CREDIT) AS CREDIT,");
                sbSql.AppendLine("SUM(FPrincipalAmt) AS FPrincipalAmt,SUM(FPresentAmt) AS FPresentAmt");
                sbSql.AppendLine(" FROM ");
                sbSql.AppendLine("(SELECT FSHOPID,BILLID,BLNCTYPE,ORGAMT,RATE,DEBIT,0 AS CREDIT,FPrincipalAmt,FPresentAmt FROM POS_BILLBALANCE WHERE BLNCTYPE <> 'BAMT' ");
                sbSql.AppendLine(" UNION ALL ");
                // Worked example: a line of type X with OrgAmt 120, Debit 120 and Credit 20
                // becomes (X, debit 120, credit 0) and (JSFS01_SYS, debit 0, credit 20). The
                // change then shows on the JSFS01_SYS detail row rather than on X.
                sbSql.AppendLine("SELECT FSHOPID,BILLID,'JSFS01_SYS' AS BLNCTYPE,0,1 AS RATE,0,CREDIT,0,0 FROM POS_BILLBALANCE WHERE BLNCTYPE <> 'BAMT' AND CREDIT <> 0) tmp ");
                sbSql.AppendLine("GROUP BY FSHOPID,BILLID,BLNCTYPE,RATE) bl ON b.BillID = bl.BillID AND b.FShopID = bl.FShopID");
                sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber  ");
                sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = {LCID}  ");
                // Only the revenue half uses the split table. The WHERE keeps NotTaking 0 types,
                // and the repeated BlncType <> 'BAMT' test matches the filter already inside the
                // derived table.
                sbSql.AppendLine($"WHERE bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 0 AND bl.BlncType <>'BAMT' ");
                sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
                sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate, bt.NotTaking,bt.BlncTypeIndex");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("isnull(bt.NotTaking,0) AS NotTaking,");
                sbSql.AppendLine("10 AS FOrder ,");
                sbSql.AppendLine("convert(varchar(10),bt.BlncTypeIndex) as FBlncTypeIndex  ,       --结算方式排序");
                sbSql.AppendLine("btl.FNAME                   AS FSettleType, -- 结算方式");
                // The non-revenue half still reads POS_BillBalance directly and counts every line
                // with COUNT(*), so its change stays on the original settlement type. Unlike
                // branch 0, this half reports OrgAmt as FActualAmt.
                sbSql.AppendLine("COUNT(*)                     AS FQty, --笔数");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.OrgAmt,0)))    AS FActualAmt, --客付实收");
                sbSql.AppendLine("bl.Rate                      AS FExchangeRate, --汇率 ");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0)))    AS FTotalAmt,--客付汇总 ");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Credit,0)))   AS FCredit, --找赎");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(ISNULL(bl.Debit,0))-SUM(ISNULL(bl.Credit,0)))   AS FBusinessAmt, --结算金额");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPrincipalAmt,0) ELSE 0 END))   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(CASE WHEN bt.FSettleCategory = 49 THEN ISNULL(bl.FPresentAmt,0) ELSE 0 END))   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("FROM  POS_Bill b ");
                sbSql.AppendLine("inner join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
                sbSql.AppendLine($" inner join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {LCID} ");
                sbSql.AppendLine("INNER JOIN POS_BillState bs ON b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID");
                sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
                sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
                sbSql.AppendLine($" LEFT join POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
                sbSql.AppendLine(" left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
                sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
                sbSql.AppendLine("INNER JOIN POS_BillBalance bl ON bl.BillID = b.BillID AND b.FShopID = bl.FShopID");
                sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE bt ON bl.BlncType = bt.FNumber ");
                sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L btl ON btl.FID = bt.FID and btl.FlocaleID = {LCID}  ");
                sbSql.AppendLine("WHERE ");
                sbSql.AppendLine("bs.BillState = 49 AND b.IsRevoked = 0 AND isnull(bt.NotTaking,0) = 1  AND bl.BlncType <>'BAMT'");
                sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
                sbSql.AppendLine("GROUP BY bt.FID ,btl.FNAME ,bl.Rate,bt.NotTaking,bt.BlncTypeIndex");
                sbSql.AppendLine(") t");
                //小计
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("NotTaking, --是否营收");
                sbSql.AppendLine("FOrder + 1 as FOrder, --排序");
                sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.WEB)}' FBlncTypeIndex ,   --结算方式排序");
                sbSql.AppendLine($"'{ResManager.LoadKDString("小计", "016002000000786", SubSystemType.WEB)}'   as FSettleType,--结算方式");
                sbSql.AppendLine("SUM(FQty) as FQty, --笔数");
                sbSql.AppendLine("SUM (FActualAmt) as FActualAmt,");
                sbSql.AppendLine("NULL as FExchangeRate,");
                sbSql.AppendLine("SUM(FTotalAmt)   as FTotalAmt,");
                sbSql.AppendLine("SUM (FCredit)   as FCredit,");
                sbSql.AppendLine("SUM (FBusinessAmt)    as FBusinessAmt,");
                sbSql.AppendLine("SUM (FPrincipalAmt)    as FPrincipalAmt,");
                sbSql.AppendLine("SUM (FPresentAmt)    as FPresentAmt");
                sbSql.AppendLine("INTO #TempSummary");
                sbSql.AppendLine("FROM #TempDetail");
                sbSql.AppendLine("GROUP BY NotTaking,FOrder");
                //合计
                sbSql.AppendLine("SELECT");
                sbSql.AppendLine("NULL as NotTaking,");
                sbSql.AppendLine("20 as FOrder,");
                sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}' FBlncTypeIndex ,       --结算方式排序,");
                sbSql.AppendLine($"'{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}' as FSettleType,");
                sbSql.AppendLine("SUM(FQty) as FQty,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM (FActualAmt))    as FActualAmt,");
                sbSql.AppendLine("NULL as FExchangeRate,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FTotalAmt))    as FTotalAmt,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FCredit))    as FCredit,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FBusinessAmt))    as FBusinessAmt,");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FPrincipalAmt))   AS FPrincipalAmt, --会员本金");
                sbSql.AppendLine("Convert(Decimal(11,2),SUM(FPresentAmt))   AS FPresentAmt --会员赠金");
                sbSql.AppendLine("INTO  #TempTotal");
                sbSql.AppendLine("FROM #TempSummary");
                sbSql.AppendLine("SELECT * FROM");
                sbSql.AppendLine("(SELECT * FROM  #TempTotal");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT * FROM  #TempSummary ");
                sbSql.AppendLine("UNION ALL");
                sbSql.AppendLine("SELECT * FROM  #TempDetail ");
                sbSql.AppendLine("UNION ALL");
                //引用平台的字符资源 营业收入
                sbSql.AppendLine($"SELECT NULL AS NotTaking,0 As FOrder, '' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("营业收入", "016002000000787", SubSystemType.WEB)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --营业实收");

                sbSql.AppendLine("UNION ALL ");
                sbSql.AppendLine($"SELECT NULL AS NotTaking,9 As FOrder,'' AS   FBlncTypeIndex,  '***{ResManager.LoadKDString("非营业收入", "016002000000788", SubSystemType.WEB)}***' AS FSettleType, NULL AS FQty, NULL AS FActualAmt, NULL AS FExchangeRate, NULL  AS FTotalAmt,NULL AS FCredit, NULL AS FBusinessAmt,NULL AS FPrincipalAmt, NULL AS FPresentAmt --非营业实收");
                sbSql.AppendLine(") tt");
                sbSql.AppendLine("ORDER BY FOrder");
            }

            //组装报表设计器的sql           
            string[] arrString = sortString.Split(',');
            string query = string.Empty;
            foreach (var item in arrString)
            {
                // IndexOf > 0 requires at least one character before the suffix. An item that
                // starts with "_Settle", or that does not contain it, is skipped.
                if (item.IndexOf("_Settle") > 0)
                {
                    query += ",";
                    query += item.Replace("_Settle", "");
                }
            }
            if (query.Length > 0)
            {
                sbSql.AppendLine(query);
            }
            //最后删除临时表
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
            sbSql.AppendLine("DROP TABLE #TempDetail");
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempSummary')");
            sbSql.AppendLine("DROP TABLE #TempSummary");
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempTotal') ");
            sbSql.AppendLine("DROP TABLE #TempTotal");


            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 出品数量分析、营业金额分析
        /// <summary>
        /// Builds the product quantity and amount analysis into #TempDetail, grouped by department
        /// or by food kind. It then returns a total row (FOrder 100) and the detail rows (FOrder
        /// 1), followed by optional sort keys. Option OptFoodNetInCome decides whether
        /// FoodNotTakingAmt is moved from income to discounts, and whether the FTakingAmt column
        /// exists.
        /// </summary>
        public DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];
            string moreFilter = dctFilter["moreFilter"].ToString();
            string sortString = dctFilter["sortString"].ToString();
            // Reads the option as an int for organization 1, with 0 as the fallback. The value is
            // tested three times below, and the total SELECT adds FTakingAmt under the same
            // value-1 test, so the two halves of the UNION keep the same column count.
            int optIsStatFoodAmt = DBUtils.ExecuteScalar<int>(ctx, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptFoodNetInCome' AND FUSEORGID = 1", 0);

            sbSql.Clear();
            #region 出品数量分析
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
            sbSql.AppendLine("DROP TABLE #TempDetail");
            sbSql.AppendLine("SELECT");
            // FProductSumTypeId "1" groups by department through fk.DEPTID, and any other value
            // groups by food kind. The same test selects the department joins and the GROUP BY
            // below, and all three must agree or the SELECT names columns that are not joined or
            // grouped.
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                sbSql.AppendLine(" d.FNumber  as FNumber  --编码");
                sbSql.AppendLine(" ,dl.FName  as FName  --名称");
            }
            else
            {
                sbSql.AppendLine(" fk.FNumber  as FNumber  --编码");
                sbSql.AppendLine(" ,fkl.FName as FName -- 名称");
            }

            // Ordered quantity and amount count only lines with qty > 0. Cancelled and free
            // amounts use ABS(TotalAmt) of the lines where those quantities are positive, so they
            // are always subtracted as positive values.
            sbSql.AppendLine(",Sum(Case When(bf.qty > 0)Then(bf.qty )Else(0)End) As  FOrderQty   --下单数量 ");
            sbSql.AppendLine(",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End) As FOrderAmt --下单金额");
            sbSql.AppendLine(",Sum(Case When(bf.CancelQty > 0)Then(bf.CancelQty)Else(0)End) As FCancelQty  --取消数量 ");
            sbSql.AppendLine(",Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt)Else(0)End)) As FCancelAmt --取消金额   ");
            // Produced quantity is ordered minus cancelled. For example, qty 5 and CancelQty 2
            // give 3. The amount follows the same pattern: 100 ordered and a cancelled line of −40
            // give 100 − 40 = 60.
            sbSql.AppendLine(",Sum(Case When(bf.qty > 0)Then(bf.qty )Else(0)End) -Sum(Case When(bf.CancelQty > 0)Then(bf.CancelQty)Else(0)End) As  FProductQty --出品数量        ");
            sbSql.AppendLine(",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End) -Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt )Else(0)End)) As FProductAmt --出品金额 ");
            sbSql.AppendLine(",Sum(Case When(bf.FreeQty > 0)Then(bf.FreeQty )Else(0)End) As FFreeQty  --招待数量 ");
            sbSql.AppendLine(",Sum(ABS(Case When(bf.FreeQty > 0)Then(bf.TotalAmt)Else(0)End)) As FFreeAmt  --招待金额 ");
            sbSql.AppendLine(",Sum(bf.FSchemeDeductedAmt) As FSchemeDeductedAmt  --分项优惠金额 ");
            // DiscType2 picks the percent for each line. Most cases multiply the line's IsDisc or
            // IsDiscAll flag by the bill's DiscPercent or the line's KindDiscPercent. Type 51 uses
            // DiscPercent without a flag, and types 52 and 90 derive a percent from FDiscFoodAmt.
            // Unlisted types give 0.
            sbSql.AppendLine(",Sum((Case When bs.DiscType2 = 0 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 10 Then(bf.IsDiscAll * bs.DiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 20 Then(bf.IsDisc * bf.KindDiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 21 Then(bf.IsDiscAll * bf.KindDiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 30 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 31 Then(bf.IsDiscAll * bs.DiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 32 Then(bf.IsDisc * bf.KindDiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 33 Then(bf.IsDiscAll * bf.KindDiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 40 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine("           When bs.DiscType2 = 51 Then(bs.DiscPercent)");
            // The percent is (qty + Cancelqty + FreeQty) × FDiscFoodAmt × 100 divided by the net
            // line amount. The "<> 0" test stops a zero divisor and falls through to the next
            // WHEN, or to 0 for type 90.
            sbSql.AppendLine("           When bs.DiscType2 = 52 and (bf.TotalAmt - bf.FSchemeDeductedAmt <>0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt)");
            sbSql.AppendLine("           When bs.DiscType2 = 53 Then(bf.IsDisc * bs.DiscPercent)");
            sbSql.AppendLine("           When bs.DiscType2 = 90 and (bf.TotalAmt - bf.FSchemeDeductedAmt <>0) Then (bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt) Else (0) ");
            // The percent is scaled by two 0/1 factors and then applied to the net line amount.
            // Lines with a scheme count only for types 10 and 51, and negative SchemeNum lines
            // always give 0. When coupons apply, the base is cut by the line's share of
            // DiscCouponAmt. Example: net 100, IsDisc 1, DiscPercent 10 gives 10, and with
            // SumCanCoupon 200 and DiscCouponAmt 20 the base is 100 − 100/200×20 = 90, giving 9.
            sbSql.AppendLine("          End) * CASE WHEN (ISNULL(BF.SchemeNum, 0) = 0) or (bs.DiscType2 = 10) or (bs.DiscType2 = 51) THEN 1 ELSE 0 END * CASE WHEN ISNULL(BF.SchemeNum,0)>=0 THEN 1 ELSE 0 END * Case When ((fk.IsCanUseCoupon = 1) And (IsNull(CouponAmt.SumCanCoupon, 0) <> 0) And (IsNull(bs.DiscCouponAmt, 0) <> 0)) Then ( (bf.TotalAmt - bf.FSchemeDeductedAmt) - (bf.TotalAmt - bf.FSchemeDeductedAmt)/CouponAmt.SumCanCoupon*bs.DiscCouponAmt) Else (bf.TotalAmt - bf.FSchemeDeductedAmt) End / 100 ) As FDiscPerAmtSum --单折扣分计");
            // Service per line is the net amount × IsServ × ServPercent / 100, and negative
            // SchemeNum lines count 0. For example, 100 × 1 × 10 / 100 gives 10.
            sbSql.AppendLine(",Sum((bf.TotalAmt- ISNULL(FSChemeDeductedAmt,0))*(CASE WHEN ISNULL(BF.SchemeNum, 0) >= 0 THEN 1 ELSE 0 END) * bf.IsServ * bs.ServPercent / 100)  As  FServiceAmtSum  --服务费分计");
            sbSql.AppendLine(",Sum(bf.Qty) As  FCateTotalQty --分类合计数量        ");
            sbSql.AppendLine(",0 As FCateTotalAmt --分类合计金额。 先赋值0，后面通过界面直接计算。");
            //计算折扣金额
            sbSql.AppendLine(",Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )Else(0)End-ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt)Else(0)End)-ABS(Case When(bf.FreeQty > 0)Then(bf.TotalAmt)Else(0)End)-FSchemeDeductedAmt)-Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt )Else(0)End ,0)+isnull(FFeelDiscAmt,0)) FDiscedAmt  --折扣金额");
            sbSql.AppendLine(",Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt )Else(0)End ,0)+isnull(FFeelDiscAmt,0)) FDiscAmt --折后金额");
            // Both branches compute gross sales plus service minus income. Option 1 also adds
            // FoodNotTakingAmt, and FIncomeAmt below subtracts the same amount. FDiscountsAmt1 +
            // FIncomeAmt therefore equals gross plus service in either mode. For example, gross
            // 110, income 95 and not-taking 5 give 15 + 95 or 20 + 90.
            if (optIsStatFoodAmt == 0)
            {
                //计算优惠金额
                sbSql.AppendLine(",Sum(Case When(bf.qty > 0) Then (bf.TotalAmt) Else (0) End - ABS(Case When(bf.CancelQty > 0) Then (bf.TotalAmt )Else (0) End) - ABS(Case When(bf.FreeQty > 0) Then (bf.TotalAmt )Else (0) End) + isnull(Case When(bf.qty > 0)Then(bf.FSERVAMT) Else (0) End,0) + isnull(FEELSERVAMT,0)) - Sum(isnull(Case When(bf.qty > 0) Then (bf.FINCOMEAMT) Else (0) End,0) + isnull(FFEELINCOMEAMT,0)) FDiscountsAmt1  --优惠金额");
            }
            else
            {
                //计算优惠金额
                sbSql.AppendLine(",Sum(Case When(bf.qty > 0) Then (bf.TotalAmt) Else (0) End - ABS(Case When(bf.CancelQty > 0) Then (bf.TotalAmt )Else (0) End) - ABS(Case When(bf.FreeQty > 0) Then (bf.TotalAmt )Else (0) End) + isnull(Case When(bf.qty > 0)Then(bf.FSERVAMT) Else (0) End,0) + isnull(FEELSERVAMT,0)) - Sum(isnull(Case When(bf.qty > 0) Then (bf.FINCOMEAMT) Else (0) End,0) + isnull(FFEELINCOMEAMT,0)) + Sum(isnull(bf.FoodNotTakingAmt,0)) FDiscountsAmt1  --优惠金额");
            }
            // Service here includes every line with any ordered, cancelled or free quantity,
            // unlike the income columns, which use only qty > 0 lines.
            sbSql.AppendLine(",Sum(isnull(Case When(bf.qty + bf.cancelqty + bf.freeqty > 0)Then(bf.FSERVAMT )Else(0)End ,0)+isnull(FEELSERVAMT,0)) FServAmt --服务费金额");
            if (optIsStatFoodAmt == 0)
            {
                sbSql.AppendLine(",Sum(isnull(Case When(bf.qty > 0)Then(bf.FINCOMEAMT )Else(0)End ,0)+isnull(FFEELINCOMEAMT,0)) FIncomeAmt --收益金额");
            }
            else
            {
                sbSql.AppendLine(",Sum(isnull(Case When(bf.qty > 0)Then(bf.FINCOMEAMT )Else(0)End ,0)+isnull(FFEELINCOMEAMT,0)-isnull(bf.FoodNotTakingAmt,0)) FIncomeAmt --收益金额");
            }

            // FTakingAmt is emitted only when the option is 1. The total row adds SUM(FTakingAmt)
            // under the same condition, because the UNION matches columns by position.
            if (optIsStatFoodAmt == 1)
            {
                sbSql.AppendLine(",Sum(isnull(Case When(bf.qty > 0)Then(bf.FFoodDiscAmt)Else(0)End ,0)+isnull(FFeelDiscAmt,0)-IsNull(bf.FoodNotTakingAmt,0)) FTakingAmt --营收金额");
            }
            // Detail rows get FOrder 1 and the total row gets 100, so the final ORDER BY puts the
            // total last.
            sbSql.AppendLine(",1  as FOrder  --排序");
            sbSql.AppendLine("INTO #TempDetail");
            sbSql.AppendLine("FROM POS_Bill b ");
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            // The BillState 49 test is in the join condition, not the WHERE clause. This LEFT JOIN
            // therefore does not remove bills itself, but conditions in strWhere on bs columns
            // still apply to the joined values.
            sbSql.AppendLine("LEFT JOIN POS_BillState bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID AND bs.BillState = 49 ");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_BillFood bf On b.BillID = bf.BillID AND bf.FShopID = b.FShopID ");
            // Feel amounts are summed per order and shop before joining. Each food line then meets
            // at most one row, and its own amounts are not repeated.
            sbSql.AppendLine("left join (select sum(FFeelDiscAmt) as FFeelDiscAmt,sum(FSERVAMT) as FEELSERVAMT,sum(FFEELINCOMEAMT) as FFEELINCOMEAMT,orderID,FShopID from POS_BillFoodFeel group by orderID,FShopID) bff on bf.OrderID = bff.OrderID and bf.FShopID=bff.FShopID ");
            // Food kinds match by number within the line's shop. Lines whose KindNo has no kind
            // keep null kind columns and end up in a group with a null FNumber.
            sbSql.AppendLine("LEFT JOIN POS_FoodKind fk ON bf.KindNo = fk.FNUMBER  AND bf.FShopID = fk.FUSEORGID  ");
            sbSql.AppendLine($" LEFT JOIN POS_FoodKind_L fkl ON fkl.FID = fk.FID and fkl.FLocaleID = {LCID}  ");
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                // The department joins are added only in department mode, matching the d/dl
                // columns chosen in the SELECT above.
                sbSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT D ON D.FDEPTID = fk.DEPTID AND  D.FUseOrgId=fk.FUseOrgId ");
                sbSql.AppendLine($" LEFT JOIN T_BD_DEPARTMENT_L DL ON DL.FDEPTID = D.FDEPTID and DL.FLocaleID = {LCID}  ");
            }
            sbSql.AppendLine("LEFT JOIN V_POS_Coupon CouponAmt On b.BillID = CouponAmt.BillID AND b.FShopID = CouponAmt.FShopID ");
            // Only revoked bills are excluded here. The stored bill filter and scheme condition
            // follow as AND clauses.
            sbSql.AppendLine("WHERE b.IsRevoked = 0");
            sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
            if (dyFilter["FProductSumTypeId"].ToString() == "1")
            {
                sbSql.AppendLine("GROUP BY d.FNumber,dl.FName ");
            }
            else
            {
                sbSql.AppendLine("GROUP BY fk.FNumber,fkl.FName ");
            }

            // The total row must list its columns in the same order and number as the #TempDetail
            // SELECT, ending with FOrder, because the UNION below matches by position. The FNumber
            // column carries the localized total label.
            sbSql.AppendLine($"SELECT  '{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}' as FNumber, '' AS FName");
            sbSql.AppendLine(",SUM(FOrderQty) AS FOrderQty , SUM(FOrderAmt) AS FOrderAmt   --下单数量,下单金额");
            sbSql.AppendLine(",SUM(FCancelQty) AS FCancelQty, SUM(FCancelAmt) AS FCancelAmt   --取消数量,取消金额");
            sbSql.AppendLine(",SUM(FProductQty) AS FProductQty, SUM(FProductAmt) AS FProductAmt   --出品数量,出品金额");
            sbSql.AppendLine(",SUM(FFreeQty) AS FFreeQty, SUM(FFreeAmt) AS FFreeAmt   --招待数量,招待金额");
            sbSql.AppendLine(",SUM(FSchemeDeductedAmt) AS FSchemeDeductedAmt   --分项优惠金额");
            sbSql.AppendLine(",SUM(FDiscPerAmtSum) AS FDiscPerAmtSum, SUM(FServiceAmtSum) AS FServiceAmtSum   --单折扣分计,服务费分计");
            sbSql.AppendLine(",SUM(FCateTotalQty) AS FCateTotalQty, SUM(FCateTotalAmt) AS FCateTotalAmt -- 净售数量,净售金额");
            sbSql.AppendLine(",SUM(FDiscedAmt) AS FDiscedAmt, SUM(FDiscAmt) AS FDiscAmt -- 折扣金额,折后金额");
            sbSql.AppendLine(",SUM(FDiscountsAmt1) AS FDiscountsAmt1, SUM(FServAmt) AS FServAmt, SUM(FIncomeAmt) AS FIncomeAmt --优惠金额,服务费金额,收益金额");
            if (optIsStatFoodAmt == 1)
            {
                sbSql.AppendLine(",SUM(FTakingAmt) AS FTakingAmt --营收金额");
            }
            sbSql.AppendLine(",100  as FOrder  --排序");
            sbSql.AppendLine("FROM  #TempDetail");
            // UNION, not UNION ALL, so exact duplicate rows collapse. The closing "order by FOrder
            // ASC" applies to the whole union result.
            sbSql.AppendLine("UNION ");
            // Detail rows whose grouping number is null are left out of the listing, but the total
            // row above sums every #TempDetail row, including those.
            sbSql.AppendLine("SELECT * FROM #TempDetail WHERE FNUMBER IS NOT NULL order by FOrder ASC ");

            // Same sort-key handling as the settlement report, but items must contain "_Dept",
            // which is removed. For example, "FOrderQty_Dept DESC" appends ",FOrderQty DESC" after
            // the FOrder sort.
            string[] arrString = sortString.Split(',');
            string query = string.Empty;
            foreach (var item in arrString)
            {
                if (item.IndexOf("_Dept") > 0)
                {
                    query += ",";
                    query += item.Replace("_Dept", "");
                }
            }
            if (query.Length > 0)
            {
                sbSql.AppendLine(query);
            }
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
            sbSql.AppendLine("DROP TABLE #TempDetail");
            #endregion


            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        /// <summary>
        /// 营业金额分析
        /// </summary>
        public DynamicObjectCollection GetDeptSummaryKindData(Context ctx, Dictionary<string, object> dctFilter)
        {
            sbSql.Clear();
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
            sbSql.AppendLine("DROP TABLE #TempDetail");
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBalance') ");
            sbSql.AppendLine("DROP TABLE #TempBalance");
            // #TempBalance holds one row per shop with the bill-level totals stored on the state
            // rows. The per-line figures recomputed below are compared against these totals.
            sbSql.AppendLine(" Select b.FShopID,Sum(ISNULL(bs.OrderAmt,0)) As NowOrderAmt, Sum(ISNULL(bs.DiscAmt,0)) As NowDiscAmt\t");
            sbSql.AppendLine(",Sum(ISNULL(bs.DiscPerAmt,0)) As NowDiscPerAmt, Sum(ISNULL(bs.ServAmt,0)) As NowServAmt\t");
            sbSql.AppendLine(",Sum(ISNULL(bs.DiscCouponAmt,0)) As NowDiscCouponAmt, Sum(ISNULL(bs.BillAmt,0)) As NowBillAmt,Sum(ISNULL(bs.RoomAmt,0)) AS NowRoomAmt\t");
            sbSql.AppendLine("into #TempBalance ");

            sbSql.AppendLine("From POS_Bill b \t");
            sbSql.AppendLine("INNER JOIN POS_BillState bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID AND bs.BillState = 49\t");

            sbSql.AppendLine("INNER JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($"LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($"LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");

            sbSql.AppendLine("Where b.IsRevoked = 0     \t");
            sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
            sbSql.AppendLine("GROUP BY b.FShopID\t");


            // The category amount is net food sales recomputed from food lines: ordered −
            // |cancelled| − |free| − scheme deduction. It is stored in #TempDetail, but the final
            // SELECT does not return it.
            sbSql.AppendLine("Select  ");
            sbSql.AppendLine(" Sum(Case When(bf.qty > 0)Then(bf.TotalAmt )\tElse(0)End\t) ");
            sbSql.AppendLine("- Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt) Else(0)End))");
            sbSql.AppendLine("- Sum(ABS(Case When(bf.FreeQty > 0)   Then(bf.TotalAmt) Else(0)End))  ");
            sbSql.AppendLine("- Sum(bf.FSchemeDeductedAmt)  As FCateTotalAmt --分类合计金额 ");
            sbSql.AppendLine(",BillBalance.NowDiscAmt  AS FDiscPrice --折扣价 ");
            sbSql.AppendLine(",BillBalance.NowRoomAmt  AS FRoomAmt --房台费 \t");
            // The food rounding difference is the stored order total minus the recomputed food
            // amount. For example, NowOrderAmt 100.05 against 100.00 from the lines gives 0.05.
            sbSql.AppendLine(",BillBalance.NowOrderAmt - (Sum(Case \tWhen(bf.qty > 0)Then(bf.TotalAmt - bf.FSchemeDeductedAmt)\tElse(0)End\t) - Sum(ABS(Case When(bf.CancelQty > 0)Then(bf.TotalAmt) Else(0)End))- Sum(ABS(Case When(bf.FreeQty > 0)   Then(bf.TotalAmt) Else(0)End))  ) As FFoodCap --食品进位差  ");
            sbSql.AppendLine(",BillBalance.NowDiscPerAmt - Sum((Case When bs.DiscType2 =  0 Then(bf.IsDisc    * bs.DiscPercent)");
            sbSql.AppendLine("\t              When bs.DiscType2 = 10 Then(bf.IsDiscAll * bs.DiscPercent)      \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 20 Then(bf.IsDisc    * bf.KindDiscPercent)  \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 21 Then(bf.IsDiscAll * bf.KindDiscPercent)  \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 30 Then(bf.IsDisc    * bs.DiscPercent)      \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 31 Then(bf.IsDiscAll * bs.DiscPercent)      \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 32 Then(bf.IsDisc    * bf.KindDiscPercent)  \t");
            sbSql.AppendLine("\t              When bs.DiscType2 = 33 Then(bf.IsDiscAll * bf.KindDiscPercent)  \t");
            sbSql.AppendLine("                When bs.DiscType2 = 40 Then(bf.IsDisc * bs.DiscPercent) ");
            sbSql.AppendLine("                When bs.DiscType2 = 51 Then(bs.DiscPercent)");
            sbSql.AppendLine("                When bs.DiscType2 = 52 and (bf.TotalAmt - bf.FSchemeDeductedAmt <> 0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt)");
            sbSql.AppendLine("                When bs.DiscType2 = 53 Then(bf.IsDisc * bs.DiscPercent)");
            sbSql.AppendLine("                When bs.DiscType2 = 90 and (bf.TotalAmt - bf.FSchemeDeductedAmt <> 0) Then(bf.qty+bf.Cancelqty+bf.FreeQty)*FDiscFoodAmt*100/(bf.TotalAmt - bf.FSchemeDeductedAmt) Else (0) ");
            // The discount rounding difference subtracts the same per-line discount sum used for
            // FDiscPerAmtSum from the stored per-bill discount total. Example: stored 10.00
            // against computed 9.98 gives 0.02.
            sbSql.AppendLine("               End) * CASE WHEN (ISNULL(BF.SchemeNum, 0) = 0) or (bs.DiscType2 = 10) or (bs.DiscType2 = 51) THEN 1 ELSE 0 END * CASE WHEN ISNULL(BF.SchemeNum,0)>=0 THEN 1 ELSE 0 END * Case When ((fk.IsCanUseCoupon = 1) And (IsNull(CouponAmt.SumCanCoupon, 0) <> 0) And (IsNull(bs.DiscCouponAmt, 0) <> 0)) Then ( (bf.TotalAmt - bf.FSchemeDeductedAmt) - (bf.TotalAmt - bf.FSchemeDeductedAmt)/CouponAmt.SumCanCoupon*bs.DiscCouponAmt) Else (bf.TotalAmt - bf.FSchemeDeductedAmt) End / 100 ) As FDiscCap --单折扣进位差");
            // The service rounding difference subtracts the per-line service sum from the stored
            // service total. Example: stored 10.00 against 100 × 10 / 100 = 10 gives 0.
            sbSql.AppendLine(",BillBalance.NowServAmt - Sum((bf.TotalAmt- ISNULL(FSChemeDeductedAmt,0))*(CASE WHEN ISNULL(BF.SchemeNum, 0) >= 0 THEN 1 ELSE 0 END) * bf.IsServ * bs.ServPercent / 100) As FServAmtCap --服务费进位差  ");
            // The bill rounding difference compares the stored bill total with order − per-bill
            // discount − discount − coupon + service + room. Example: 100 − 10 − 0 − 0 + 9 + 0 =
            // 99, and NowBillAmt 99.5 gives 0.5.
            sbSql.AppendLine(",ISNULL(BillBalance.NowBillAmt,0) - (ISNULL(BillBalance.NowOrderAmt,0)- ISNULL(BillBalance.NowDiscPerAmt,0)- ISNULL(BillBalance.NowDiscAmt,0)- ISNULL(BillBalance.NowDiscCouponAmt,0)+ ISNULL(BillBalance.NowServAmt,0)+ISNULL(BillBalance.NowRoomAmt,0)) As FBillCap --账单进位差  ");
            sbSql.AppendLine(" ,0 as FInCome  --收入净额。先赋值0，后面通过界面直接计算。");
            sbSql.AppendLine("INTO #TempDetail");
            sbSql.AppendLine("From POS_Bill b \t");
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_BillState bs On b.BillStateID = bs.BillStateID AND b.FShopID = bs.FShopID\t");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo AND F.FUSEORGID = R.FUSEORGID ");
            sbSql.AppendLine($" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine($" LEFT JOIN POS_StationMacIP_L sl ON sl.FID =s.FID and sl.FLocaleID = {LCID}  ");
            sbSql.AppendLine("LEFT JOIN POS_BillFood bf On b.BillID = bf.BillID  AND bf.FShopID = b.FShopID\t");
            sbSql.AppendLine("LEFT JOIN POS_FoodDef fd On fd.FoodID = bf.FoodID AND fd.FUseOrgID = bf.FShopID \t");
            sbSql.AppendLine("LEFT JOIN POS_FoodKind fk ON fk.FID = fd.KindNo AND fk.FUseOrgID = fd.FUseOrgID\t");
            sbSql.AppendLine("LEFT JOIN V_POS_Coupon  CouponAmt On b.BillID = CouponAmt.BillID AND b.FShopID = CouponAmt.FShopID");
            // The balance table joins on shop only, so every food line carries its shop's totals.
            // Grouping by those total columns turns each shop's lines into one row with its
            // differences.
            sbSql.AppendLine("LEFT JOIN #TempBalance BillBalance ON b.FShopID = BillBalance.FShopID\t");
            sbSql.AppendLine($"Where bs.BillState = 49 AND  b.IsRevoked = 0     \t");
            sbSql.AppendLine($" {strWhere} {strAdvancedWhere}");
            sbSql.AppendLine("Group BY BillBalance.NowOrderAmt, BillBalance.NowDiscAmt, BillBalance.NowDiscPerAmt, BillBalance.NowServAmt, BillBalance.NowDiscCouponAmt, BillBalance.NowBillAmt,BillBalance.NowRoomAmt\t\t  ");

            // The returned row sums the per-shop differences. FIncome is always 0 here, as set
            // when #TempDetail was built.
            sbSql.AppendLine("SELECT SUM(FDiscPrice) as FDiscPrice,SUM(FRoomAmt) as FRoomAmt,SUM(FFoodCap) as FFoodCap,SUM(FDiscCap) as FDiscCap,SUM(FServAmtCap) as FServAmtCap ,SUM(FBillCap) as FBillCap,SUM(FIncome) as FIncome  FROM #TempDetail ");

            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempDetail') ");
            sbSql.AppendLine("DROP TABLE #TempDetail");
            sbSql.AppendLine("IF  EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBalance') ");
            sbSql.AppendLine("DROP TABLE #TempBalance");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 会员存款消费统计
        /// <summary>
        /// Summarizes card journal entries by settlement type name and adds a total row. Filters
        /// come from GetWhereGuestData, while LCID comes from the field set by GetBaseData1.
        /// </summary>
        public DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempGuest') ");
            sbSql.AppendLine("DROP TABLE #TempGuest");
            // Grouping by the localized name means two settlement types with the same name in this
            // locale are merged into one row.
            sbSql.AppendLine("SELECT STL.FNAME FSETTLETYPENAME,");
            sbSql.AppendLine("SUM(C.FREALFILLINGAMOUNT) FREALFILLINGAMOUNT,");
            sbSql.AppendLine("SUM(C.FPRESENTAMOUNT) FPRESENTAMOUNT ,");
            sbSql.AppendLine("SUM(C.FREALFILLINGAMOUNT) + SUM(C.FPRESENTAMOUNT)  FTOTALAMOUNT");
            sbSql.AppendLine("INTO #TempGuest ");
            sbSql.AppendLine("FROM T_CRM_CARDJOURNALACCOUNT C");
            sbSql.AppendLine("LEFT JOIN POS_STATIONMACIP S ON S.FID = C.FWORKSPACEID AND S.FUSEORGID = C.FORGID ");
            sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE ST ON ST.FID = C.FRECEIPTID  ");
            sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L STL ON STL.FID = ST.FID and STL.FlocaleID = {LCID}  ");
            // Only journal rows with a non-empty FPOSFLOWID and this exact FBILLTYPEID value are
            // summed. The filter from GetWhereGuestData follows as AND clauses.
            sbSql.AppendLine("WHERE (FPOSFLOWID <> '' AND FBILLTYPEID = 'f3d3e2e688c441abb293c80a83666f76') ");
            sbSql.AppendLine($" {GetWhereGuestData(dyFilter)}");
            sbSql.AppendLine("GROUP BY STL.FNAME ");

            // Detail rows get FINDEX 0 and the total gets 1, so ORDER BY FINDEX puts the total
            // last. The UNION ALL takes column names from the first SELECT, so the total row's
            // unnamed columns line up by position.
            sbSql.AppendLine("SELECT * FROM ");
            sbSql.AppendLine("(SELECT FSETTLETYPENAME,");
            sbSql.AppendLine("0 AS FINDEX,");
            sbSql.AppendLine("FREALFILLINGAMOUNT,");
            sbSql.AppendLine("FPRESENTAMOUNT,");
            sbSql.AppendLine("FTOTALAMOUNT");
            sbSql.AppendLine("FROM #TempGuest  ");
            sbSql.AppendLine("UNION ALL");
            sbSql.AppendLine($"SELECT '{ResManager.LoadKDString("合计", "016002000000777", SubSystemType.WEB)}',");
            sbSql.AppendLine("1 AS FINDEX,");
            sbSql.AppendLine("SUM(FREALFILLINGAMOUNT) ,");
            sbSql.AppendLine("SUM(FPRESENTAMOUNT),");
            sbSql.AppendLine("SUM(FTOTALAMOUNT)");
            sbSql.AppendLine("FROM #TempGuest ) A");
            sbSql.AppendLine("ORDER BY FINDEX");

            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempGuest') ");
            sbSql.AppendLine("DROP TABLE #TempGuest");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 盲交信息统计
        /// <summary>
        /// Sums POS_BlindGiveInfo amounts per FMORECOUNT value through a temp table. It uses only
        /// its own filter builder and no localized join.
        /// </summary>
        public DynamicObjectCollection GetBlindGiveInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBlindGiveInfo') ");
            sbSql.AppendLine("DROP TABLE #TempBlindGiveInfo");
            sbSql.AppendLine("SELECT ");
            // FAmt adds input and sub amounts row by row before summing. For example, rows with
            // FInputAmt 100/FSubAmt −5 and 50/0 give 145.
            sbSql.AppendLine("SUM(C.FInputAmt+FSubAmt) FAmt,");
            sbSql.AppendLine("SUM(C.FInputAmt) FInputAmt,");
            sbSql.AppendLine("SUM(C.FSubAmt) FSubAmt,");
            sbSql.AppendLine("C.FMORECOUNT ");
            sbSql.AppendLine("INTO #TempBlindGiveInfo ");
            sbSql.AppendLine("FROM POS_BlindGiveInfo C");
            sbSql.AppendLine("LEFT JOIN POS_STATIONMACIP S ON S.FNUMBER = C.FStationNo AND S.FUSEORGID = C.FShopID ");
            sbSql.AppendLine("WHERE 1=1 ");
            // The filter fragment is followed directly by the GROUP BY, so each FMORECOUNT value
            // becomes one result row. No total row is added.
            sbSql.AppendLine($" {GetWhereBlindGiveInfo(dyFilter)} group by C.FMORECOUNT");

            sbSql.AppendLine("SELECT * FROM #TempBlindGiveInfo");

            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBlindGiveInfo') ");
            sbSql.AppendLine("DROP TABLE #TempBlindGiveInfo");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 预付订金统计

        /// <summary>
        /// Sums subscription amounts per localized settlement type name and appends a total row
        /// with FINDEX 1.
        /// </summary>
        public DynamicObjectCollection GetSubscriptionInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempSubscriptionInfo') ");
            sbSql.AppendLine("DROP TABLE #TempSubscriptionInfo");
            sbSql.AppendLine("SELECT STL.FNAME FSETTLETYPENAME,");
            // The per-type total is deposits plus cancelled deposits. The WHERE keeps only rows
            // where that row-level sum is positive, so a row with 100 and −100 is left out.
            sbSql.AppendLine("SUM(C.FSUBSAMT) + SUM(C.FCANCELSUBSAMT)  FSUBSTOTALAMT");
            sbSql.AppendLine("INTO #TempSubscriptionInfo ");
            sbSql.AppendLine("FROM T_TALNOVEL_SubscriptionInfo C");
            sbSql.AppendLine("LEFT JOIN POS_STATIONMACIP S ON S.FNUMBER = C.FSTATIONNO AND S.FUSEORGID = C.FUSEORGID ");
            sbSql.AppendLine("INNER JOIN T_BD_SETTLETYPE ST ON ST.FID = C.FBLNCTYPE  ");
            sbSql.AppendLine($"INNER JOIN T_BD_SETTLETYPE_L STL ON STL.FID = ST.FID and STL.FlocaleID = {LCID}  ");
            sbSql.AppendLine("WHERE (C.FSUBSAMT + C.FCANCELSUBSAMT > 0) ");
            sbSql.AppendLine($" {GetWhereSubscriptionInfoData(dyFilter)}");
            sbSql.AppendLine("GROUP BY STL.FNAME ");


            sbSql.AppendLine("SELECT * FROM ");
            sbSql.AppendLine("(SELECT FSETTLETYPENAME,");
            sbSql.AppendLine("0 AS FINDEX,");
            sbSql.AppendLine("FSUBSTOTALAMT");
            sbSql.AppendLine("FROM #TempSubscriptionInfo  ");
            sbSql.AppendLine("UNION ALL");
            sbSql.AppendLine($"SELECT '{ResManager.LoadKDString("合计", "016002000000778", SubSystemType.WEB)}',");
            sbSql.AppendLine("1 AS FINDEX,");
            sbSql.AppendLine("SUM(FSUBSTOTALAMT)");
            sbSql.AppendLine("FROM #TempSubscriptionInfo ) A");
            sbSql.AppendLine("ORDER BY FINDEX");

            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempSubscriptionInfo') ");
            sbSql.AppendLine("DROP TABLE #TempSubscriptionInfo");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        #endregion

        #region 房台营销渠道统计
        /// <summary>
        /// Counts bills and sums their bill amounts per source channel name for BillState 49,
        /// non-revenue-voided bills, with a total row.
        /// </summary>
        public DynamicObjectCollection GetBillSourceData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // 获取前端传过来的数据。
            DynamicObject dyFilter = (DynamicObject)dctFilter["dyFilter"];

            sbSql.Clear();
            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBillSource') ");
            sbSql.AppendLine("DROP TABLE #TempBillSource ");
            // Bills without a source row or a matching channel entry have a null name. They group
            // together under the literal default-channel label, which is not passed through
            // ResManager like the other labels.
            sbSql.AppendLine("SELECT  isnull(bt.FSOURCENAME,'默认渠道') as FSOURCENAME,COUNT(b.BillID) AS FSOURCENUM,SUM(bs.BillAmt) AS FSOURCEAMT ");
            sbSql.AppendLine("INTO #TempBillSource ");
            sbSql.AppendLine("FROM POS_BILL b INNER JOIN POS_BILLSTATE bs ");
            sbSql.AppendLine("ON b.BILLSTATEID = bs.BILLSTATEID AND b.FSHOPID = bs.FSHOPID ");
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber = bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_BillSource pbs ");
            sbSql.AppendLine("ON b.BILLID = pbs.FBillID AND b.FSHOPID = pbs.FShopID ");
            sbSql.AppendLine($"LEFT JOIN (SELECT a.FNUMBER,b.FDATAVALUE as FSOURCENAME FROM T_BAS_ASSISTANTDATAENTRY a ");
            sbSql.AppendLine($"INNER JOIN T_BAS_ASSISTANTDATAENTRY_L b ");
            sbSql.AppendLine("ON a.FENTRYID = b.FENTRYID WHERE a.FID = '5b4fffeb224e45') bt "); //固定id为CRM的渠道实体的id 忽略语言，多语言字段取值错误
            sbSql.AppendLine("ON pbs.FBillSourceNo = bt.FNUMBER ");
            sbSql.AppendLine("WHERE b.IsRevoked = 0 AND bs.BillState = 49 ");
            sbSql.AppendLine($" {GetWhereBillSourceData(dyFilter)}");
            // Grouping is by the raw channel name, so channels with the same name share one row.
            // COUNT(b.BillID) counts one per joined source row.
            sbSql.AppendLine("GROUP BY bt.FSOURCENAME ");

            sbSql.AppendLine("SELECT * FROM ");
            sbSql.AppendLine("(SELECT FSOURCENAME,");
            sbSql.AppendLine("0 AS FINDEX,");
            sbSql.AppendLine("FSOURCENUM,");
            sbSql.AppendLine("FSOURCEAMT");
            sbSql.AppendLine("FROM #TempBillSource ");
            sbSql.AppendLine("UNION ALL");
            sbSql.AppendLine($"SELECT '{ResManager.LoadKDString("合计", "016002000000779", SubSystemType.WEB)}',");
            sbSql.AppendLine("1 AS FINDEX,");
            sbSql.AppendLine("SUM(FSOURCENUM),");
            sbSql.AppendLine("SUM(FSOURCEAMT)");
            sbSql.AppendLine("FROM #TempBillSource ) A");
            sbSql.AppendLine("ORDER BY FINDEX");

            sbSql.AppendLine("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '#TempBillSource') ");
            sbSql.AppendLine("DROP TABLE #TempBillSource");
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }
        #endregion

        #region 保存基础数据
        /// <summary>
        /// Rebuilds the export rows of report Id. It first deletes the old rows, then inserts blank
        /// spacer rows, localized title and heading rows, and data rows copied from the saved
        /// report tables. FIndex fixes each row's position when GetExportData reads them back.
        /// </summary>
        public void SaveExportData(Context ctx, long Id)
        {
            string sqlString = string.Empty;
            lstSql.Clear();

            // Deleting first makes the export repeatable: a second call for the same Id replaces
            // the rows instead of adding a second copy.
            sqlString = $"DELETE FROM T_TALNOVEL_ClearMachineExport WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            // Spacer rows hold only Id, FIndex and NULLs. Every INSERT lists the same number of
            // columns in table order, ending with GetDate() as the modify date that DeleteData
            // later tests.
            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},13 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},14 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},18 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},19 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            // FIndex bands group each section as a title, a heading row, then data. For example,
            // 20 is the title, 21 the column headings and 30 the settlement rows. Other blocks
            // follow the same pattern: 43/44/50, 53/54/60, 70/71/72, 75/76/77, 80/81/82 and
            // 85/86/87.
            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},20 as FIndex, N'{ResManager.LoadKDString("营业结算统计", "016002000000789", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},21 as FIndex, N'{ResManager.LoadKDString("结算方式", "016002000000791", SubSystemType.WEB)}',N'{ResManager.LoadKDString("笔数", "016002000000792", SubSystemType.WEB)}',N'{ResManager.LoadKDString("客付金额", "016002000000795", SubSystemType.WEB)}',N'{ResManager.LoadKDString("找赎", "016002000000796", SubSystemType.WEB)}',N'{ResManager.LoadKDString("收款金额", "016002000000797", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},40 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},41 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},43 as FIndex, N'{ResManager.LoadKDString("出品数量分析", "016002000000778", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},44 as FIndex, N'{ResManager.LoadKDString("编码", "016002000000800", SubSystemType.WEB)}',N'{ResManager.LoadKDString("名称", "016002000000801", SubSystemType.WEB)}',N'{ResManager.LoadKDString("下单数量", "016002000000802", SubSystemType.WEB)}',N'{ResManager.LoadKDString("取消数量", "016002000000803", SubSystemType.WEB)}',N'{ResManager.LoadKDString("赠送数量", "016002000000804", SubSystemType.WEB)}',N'{ResManager.LoadKDString("销售数量", "016002000000805", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},51 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},52 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},53 as FIndex, N'{ResManager.LoadKDString("营业金额分析", "016002000000813", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},54 as FIndex, N'{ResManager.LoadKDString("编码", "016002000000814", SubSystemType.WEB)}',N'{ResManager.LoadKDString("名称", "016002000000815", SubSystemType.WEB)}',N'{ResManager.LoadKDString("下单金额", "016002000000816", SubSystemType.WEB)}',N'{ResManager.LoadKDString("取消金额", "016002000000817", SubSystemType.WEB)}',N'{ResManager.LoadKDString("赠送金额", "016002000000818", SubSystemType.WEB)}',N'{ResManager.LoadKDString("优惠金额", "016002000000819", SubSystemType.WEB)}',N'{ResManager.LoadKDString("服务费", "016002000000820", SubSystemType.WEB)}',N'{ResManager.LoadKDString("销售收入", "016002000000821", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},70 as FIndex, N'{ResManager.LoadKDString("会员存款", "016002000000836", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},71 as FIndex, N'{ResManager.LoadKDString("结算方式", "016002000000791", SubSystemType.WEB)}',N'{ResManager.LoadKDString("本金存款", "016002000000829", SubSystemType.WEB)}',N'{ResManager.LoadKDString("赠送存款", "016002000000830", SubSystemType.WEB)}',N'{ResManager.LoadKDString("存款金额", "016002000000831", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},75 as FIndex, N'{ResManager.LoadKDString("会员消费", "016002000000832", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},76 as FIndex, N'{ResManager.LoadKDString("本金消费", "016002000000833", SubSystemType.WEB)}',N'{ResManager.LoadKDString("赠送消费", "016002000000834", SubSystemType.WEB)}',N'{ResManager.LoadKDString("总金额", "016002000000835", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},78 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},79 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},80 as FIndex, N'{ResManager.LoadKDString("盲交统计", "016002000000836", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},81 as FIndex, N'{ResManager.LoadKDString("盲交金额", "016002000000837", SubSystemType.WEB)}',N'{ResManager.LoadKDString("盲交差额", "016002000000838", SubSystemType.WEB)}',N'{ResManager.LoadKDString("实际金额", "016002000000839", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},83 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},84 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},85 as FIndex, N'{ResManager.LoadKDString("预付订金统计", "016002000000840", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},86 as FIndex, N'{ResManager.LoadKDString("结算方式", "016002000000841", SubSystemType.WEB)}',N'{ResManager.LoadKDString("预付金额", "016002000000842", SubSystemType.WEB)}',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));


            // Filter summary rows 10–12 are read from the saved report header. If
            // t_TALNOVEL_ClearMachine has no row with this FID, these rows are simply not
            // inserted.
            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,10 as FIndex, N'{ResManager.LoadKDString("起始日期", "016002000000822", SubSystemType.WEB)}',FBEGINDATE,N'{ResManager.LoadKDString("截止日期", "016002000000823", SubSystemType.WEB)}',FENDDATE,N'{ResManager.LoadKDString("报表类型", "016002000000824", SubSystemType.WEB)}',FREPORTTYPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,11 as FIndex, N'{ResManager.LoadKDString("班次范围", "016002000000825", SubSystemType.WEB)}',FMORECONTSCOPE,N'{ResManager.LoadKDString("楼层范围", "016002000000826", SubSystemType.WEB)}',FFLOORSCOPE,N'{ResManager.LoadKDString("出品统计类型", "016002000000827", SubSystemType.WEB)}',FPRODUCTSUMTYPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,12 as FIndex, N'{ResManager.LoadKDString("工作站范围", "016002000000828", SubSystemType.WEB)}',FSTATIONSCOPE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachine WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));


            // Data rows are copied from the saved section tables. A table with several rows for
            // the Id inserts them all under one FIndex, and their order within that index is not
            // fixed by the later ORDER BY.
            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,15 as FIndex, FCOLUMNNAME,FVALUE,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineBase WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,30 as FIndex, FSETTLETYPE,FQTY,FTOTALAMT,FCREDIT,FBUSINESSAMT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()  FROM t_TALNOVEL_ClearMachineSettle WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,50 as FIndex, FNUMBER1,FNAME1,FORDERQTY1,FCANCELQTY1,FFREEQTY1,FCATETOTALQTY1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineDept1 WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,60 as FIndex, FNumber2,FName2,FOrderAmt2,FCancelAmt2,FFreeAmt2,FDiscAmt2,FServAmt2,FIncomeAmt2,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM t_TALNOVEL_ClearMachineDept2  WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},61 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},62 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));


            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,72 as FIndex, FSETTLETYPENAME,FREALFILLINGAMOUNT,FPRESENTAMOUNT,FTOTALAMOUNT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineGuest WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},73 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT {Id},74 as FIndex, NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate()";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,77 as FIndex, FPrincipalAmt1,FPresentAmt1,FGuestTotalAmt1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineGuest1 WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,82 as FIndex, FAmt,FInputAmt,FSubAmt,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineBlindGive WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            sqlString = $"INSERT INTO T_TALNOVEL_ClearMachineExport SELECT FID,87 as FIndex, FSETTLETYPENAME1,FSUBSTOTALAMT,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,GetDate() FROM T_TALNOVEL_ClearMachineSubInfo WHERE FID = {Id}";
            lstSql.Add(new SqlObject(sqlString, new List<SqlParam>()));

            // All statements run as one batch through DBUtils.ExecuteBatch, in list order, so the
            // delete always comes before the inserts.
            DBUtils.ExecuteBatch(ctx, lstSql);


        }
        #endregion

        #region 获取导出数据
        /// <summary>
        /// 获取上一次的导出数据
        /// </summary>
        public DataTable GetExportData(Context ctx, long Id)
        {
            sbSql.Clear();
            sbSql.AppendLine($"SELECT * FROM T_TALNOVEL_ClearMachineExport WHERE FID = {Id} Order By FIndex ");

            DataSet dsResult = DBUtils.ExecuteDataSet(ctx, sbSql.ToString());

            return dsResult.Tables[0];
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        public void DeleteData(Context ctx, long Id)
        {
            sbSql.Clear();
            lstSql.Clear();

            // DateDiff(day, ...) counts calendar-day boundaries. A row modified at 23:59 yesterday
            // gives 1 and is deleted, and one modified earlier today gives 0 and stays.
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

            // The header table is deleted after its child tables, because each child DELETE finds
            // its rows through a join to these header rows.
            sbSql.AppendLine("DELETE T_TALNOVEL_ClearMachine WHERE DateDiff(day,FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            // Export rows are aged by their own FModifyDate, which SaveExportData stamps with
            // GetDate().
            sbSql.AppendLine("DELETE T_TALNOVEL_ClearMachineExport WHERE DateDiff(day,FModifyDate,GetDate())>0");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(ctx, lstSql);
        }
        #endregion

        #region 构建过滤条件
        /// <summary>
        /// 营业数据过滤条件
        /// </summary>
        private string GetWhere(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();
            // FOrgId is placed inside IN ( ) as it stands, so it must already be a comma-separated
            // id list. "100001,100002" gives b.FShopID IN (100001,100002). With no shop, "1<>1"
            // makes every query return no bill rows.
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine($" AND b.FShopID IN ({dyFilter["FOrgId"].ToString()})");
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }
            // A date value that is null or "0" counts as unset and adds no bound. Otherwise the
            // date goes into a quoted literal compared with b.SHOPDAY.
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND b.SHOPDAY >= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))}'");
            }
            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND b.SHOPDAY <= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))}'");
            }
            // Report type "1" keeps only bills flagged ISENDDAY = 1. Type "2" adds a MoreCont
            // range, where "0" leaves that end open. Any other type adds neither.
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
                sbWhere.AppendLine(" AND b.ISENDDAY = 1 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2")
            {
                if (dyFilter["FBeginMoreCont"].ToString() != "0")
                {
                    // Shift values are quoted as text with single quotes doubled, so an input of
                    // O'1 becomes 'O''1'.
                    sbWhere.AppendLine($" AND bs.MoreCont>='{dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (dyFilter["FEndMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND bs.MoreCont<='{dyFilter["FEndMoreCont"].ToString().Replace("'", "''")}' ");
                }
            }
            if (GetDataByKey(dyFilter, "FBeginFloorId").Length > 0)
            {
                // The floor bounds are DynamicObjects, and their Number field is compared with
                // f.FNumber. Because f is LEFT joined, any bound excludes bills without a floor.
                sbWhere.AppendLine($" AND f.FNumber >= '{((DynamicObject)dyFilter["FBeginFloorId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FEndFloorId").Length > 0)
            {
                sbWhere.AppendLine($" AND f.FNumber <= '{((DynamicObject)dyFilter["FEndFloorId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FBeginStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND s.FNUMBER >= '{((DynamicObject)dyFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FEndStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND s.FNUMBER <= '{((DynamicObject)dyFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 会员存款消费过滤条件
        /// </summary>
        private string GetWhereGuestData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine($" AND C.FORGID IN ({dyFilter["FOrgId"].ToString()})");
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY >= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))}'");
            }
            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY <= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))}'");
            }
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2")
            {
                if (dyFilter["FBeginMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT>='{dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (dyFilter["FEndMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT<='{dyFilter["FEndMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (GetDataByKey(dyFilter, "FBeginStationId").Length > 0)
                {
                    sbWhere.AppendLine($" AND S.FNUMBER >= '{((DynamicObject)dyFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")}'");
                }
                if (GetDataByKey(dyFilter, "FEndStationId").Length > 0)
                {
                    sbWhere.AppendLine($" AND S.FNUMBER <= '{((DynamicObject)dyFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")}'");
                }
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 盲交信息过滤条件
        /// </summary>
        private string GetWhereBlindGiveInfo(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine($" AND C.FShopID IN ({dyFilter["FOrgId"].ToString()})");
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY >= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))}'");
            }
            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY <= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))}'");
            }
            // The 9999 test is the only clause type "1" adds here. Type "2" uses the shift bounds
            // below, where "0" leaves that end open.
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
                sbWhere.AppendLine(" AND C.FMORECOUNT <> 9999 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2")
            {
                if (dyFilter["FBeginMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT>='{dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (dyFilter["FEndMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT<='{dyFilter["FEndMoreCont"].ToString().Replace("'", "''")}' ");
                }
            }
            if (GetDataByKey(dyFilter, "FBeginStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER >= '{((DynamicObject)dyFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FEndStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER <= '{((DynamicObject)dyFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 预付订金过滤条件
        /// </summary>
        private string GetWhereSubscriptionInfoData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine($" AND C.FUSEORGID IN ({dyFilter["FOrgId"].ToString()})");
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY >= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))}'");
            }
            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND C.FSHOPDAY <= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))}'");
            }
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2")
            {
                if (dyFilter["FBeginMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT>='{dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (dyFilter["FEndMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND C.FMORECOUNT<='{dyFilter["FEndMoreCont"].ToString().Replace("'", "''")}' ");
                }
            }
            if (GetDataByKey(dyFilter, "FBeginStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER >= '{((DynamicObject)dyFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FEndStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER <= '{((DynamicObject)dyFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 房台营销渠道过滤条件
        /// </summary>
        private string GetWhereBillSourceData(DynamicObject dyFilter)
        {
            StringBuilder sbWhere = new StringBuilder();
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                sbWhere.AppendLine($" AND b.FShopID IN ({dyFilter["FOrgId"].ToString()})");
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }
            if (dyFilter["FBeginDate"] != null && dyFilter["FBeginDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND b.SHOPDAY >= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"))}'");
            }
            if (dyFilter["FEndDate"] != null && dyFilter["FEndDate"].ToString() != "0")
            {
                sbWhere.AppendLine($" AND b.SHOPDAY <= '{Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"))}'");
            }
            if (dyFilter["FReportTypeId"].ToString().ToUpper() == "1")
            {
                sbWhere.AppendLine(" AND b.ISENDDAY = 1 ");
            }
            else if (dyFilter["FReportTypeId"].ToString().ToUpper() == "2")
            {
                if (dyFilter["FBeginMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND bs.MoreCont>='{dyFilter["FBeginMoreCont"].ToString().Replace("'", "''")}' ");
                }
                if (dyFilter["FEndMoreCont"].ToString() != "0")
                {
                    sbWhere.AppendLine($" AND bs.MoreCont<='{dyFilter["FEndMoreCont"].ToString().Replace("'", "''")}' ");
                }
            }
            if (GetDataByKey(dyFilter, "FBeginStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER >= '{((DynamicObject)dyFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            if (GetDataByKey(dyFilter, "FEndStationId").Length > 0)
            {
                sbWhere.AppendLine($" AND S.FNUMBER <= '{((DynamicObject)dyFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")}'");
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// 将查询方案中的字段替换为数据库列
        /// </summary>
        private string getAdvancedWhere(string moreFilter)
        {
            moreFilter = moreFilter.Replace("FOrgNumber", "org.FNUMBER");
            moreFilter = moreFilter.Replace("FOrgName", "orgl.FNAME");
            moreFilter = moreFilter.Replace("FFloorNumber", "f.FNUMBER");
            moreFilter = moreFilter.Replace("FFloorName", "fl.FNAME");
            moreFilter = moreFilter.Replace("FStationNumber", "s.FNUMBER");
            moreFilter = moreFilter.Replace("FStationName", "sl.FNAME");
            // Only non-empty text gets the " AND " prefix, so an empty scheme adds nothing after
            // the fixed WHERE head.
            if (moreFilter != "")
            {
                moreFilter = " AND " + moreFilter;
            }
            return moreFilter;
        }

        /// <summary>
        /// 按键取值，为空时返回空字符串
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
