/*
 * Gives dining report subclasses a SQL view of settled, non-revoked POS bills, one row per bill,
 * with shop, time period, room, cashier, food totals, settlement sums, payment fees, invoice,
 * room-change notes and cooker columns. GetPayWayFilterString builds a shop and GIVEDATE filter
 * from the report or parent-report filter and clears the cached settle-type columns.
 * CrossBlncTypeInfo then finds the settle types used in that filter's range and builds one header
 * entry and one SUM expression for each. ViewTable reads those entries for the outer column list
 * and the SQL for the balance subquery. The SYS_OPTION value OptClearReport, read on each access,
 * adds or changes several columns when it equals 1.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Linq;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// Abstract base class: subclasses inherit the bill view and the dynamic settle-type columns,
    /// and may override DefaultOrder.
    /// </summary>
    public abstract class BizRpt : SimpleRptBase
    {

        /// <summary>
        /// Comma-separated settle-type numbers that restrict the next CrossBlncTypeInfo rebuild; an
        /// empty value means no restriction. The getter clears it after a rebuild, so each value
        /// takes effect only once.
        /// </summary>
        protected string PayWayType = "";

        /// <summary>
        /// SQL fragment that starts with " and ", appended inside the EXISTS over POS_BILLBALANCE
        /// in CrossBlncTypeInfo. GetPayWayFilterString sets it.
        /// </summary>
        protected string PayWayTypefilterStr = "";

        /// <summary>
        /// 报表默认排序，子类如需要不同排序需重载
        /// </summary>
        protected override string DefaultOrder { get; set; }

        /// <summary>
        /// Calls the base setup first, then turns on group summaries and the report property that
        /// uses all columns.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.SimpleAllCols = true;
        }

        /// <summary>
        /// Alias of the constant-zero column placed first in the view by format placeholder {1}.
        /// </summary>
        public string FGOrder { get { return "FGOrder"; } }

        /// <summary>
        /// Built again on every access, so the option values and fee rates are always read fresh
        /// from the database.
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // When OptClearReport is 1, the view gets the discount-user columns, FDISCTYPE,
                // the BK1 join and FJDYCashAmt, and settle-type totals use debits only. Any other
                // value, including the default 0, leaves them out.
                var clearReportOption = DBUtils.ExecuteScalar<int>(Context,
                            "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0);

                // Alipay and WeChat fee rates, with 0.002 passed as the default value. They fill
                // placeholders {3} and {2} in the fee subquery.
                var wxRate = DBUtils.ExecuteScalar<decimal>(Context,
                            "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptWxSxfl' AND FUSEORGID = 1", 0.002m);

                var zfbRate = DBUtils.ExecuteScalar<decimal>(Context,
                            "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptZfbSxfl' AND FUSEORGID = 1", 0.002m);

                StringBuilder builder = new StringBuilder();
                builder.Append("select * from ( ");
                // The builder text holds four format placeholders, filled at the end: {0} user
                // locale LCID, {1} FGOrder, {2} Alipay rate, {3} WeChat rate.
                builder.Append("SELECT 0 {1}, B.FShopID FOrgID,O.FOrgNumber,O.FOrgName");
                builder.Append("\t,B.SHOPDAY FShopDay");
                builder.Append("\t,T.FTimePeriodID,T.FTimePeriodNo,T.FTimePeriodName");
                builder.Append("\t,B.BillID FBillID, B.FBILLNO");
                builder.Append("\t,FRoomID,FRoomNo,FRoomName,FRoomTypeNo,FRoomTypeName,FFloorID,FFloorNo,FFloorName");
                builder.Append("\t,B.PersonNum FPersonNum");
                builder.Append(" ,B.ActionTime FActionTime");
                builder.Append("\t,B.DoneTime FDoneTime" );
                builder.Append(" ,Convert(time,convert(varchar,ActionTime,24)) FActionTimeTime");
                builder.Append("\t,Convert(time,convert(varchar,DoneTime,24)) FDoneTimeTime");
                builder.Append("\t,U.FUSERID,U.FUSERNO,U.FUserName");

                if (clearReportOption == 1)
                {
                    builder.Append("\t,U1.FDISCUSERNO,U1.FDISCUserName");
                }

                builder.Append(" ,BK.FTotal ");
                builder.Append(" ,BK.FFoodDiscAmt ");
                builder.Append(" ,BK.FSchemeDeductedAmt ");
                builder.Append(" ,B.OrderAmt FOrderAmt,B.ServAmt FServAmt,B.RoomAmt FRoomAmt,B.DiscAmt FDiscAmt,B.DiscPerAmt FDiscPerAmt,B.DiscPercent FDiscPercent,B.DiscCouponAmt FDiscCouponAmt,B.FDiscCouponAmtDisplay");
                builder.Append(" ,B.BillAmt FBillAmt");
                builder.Append(" ,BS.FDebit,BS.FCredit,BS.FRealAmt");
                // FInvState is 1 when the bill has no invoice row, or its amount is NULL, and 2
                // otherwise.
                builder.Append(" ,BI.INVAMT FInvAmt,CASE WHEN BI.INVAMT is NULL THEN 1 ELSE 2 END FInvState");
                builder.Append("\t,BS.FTakingAmt,BS.FNotTakingAmt");
                builder.Append(" ,BS.FCashAmt");
                builder.Append(" ,B.FTAXAMOUNT");
                builder.Append(" ,B.TaxNotBillAmt");
                builder.Append(" ,B.TaxNotOrderAmt");
                builder.Append(" ,B.TaxNotServAmt");
                builder.Append(" ,B.TakeOutFavourableAmt as FTakeOutFavourableAmt");
                builder.Append(" ,B.TakeOutCommissionAmt as FTakeOutCommissionAmt");
                builder.Append(" ,bs1.FZfbsxf,bs1.FWxsxf");

                if (clearReportOption == 1)
                {
                    // Discount type label, checked in this order: a percent-discount amount with
                    // zero percent and DiscType2 90 gets the member label. Any other percent or
                    // amount discount gets the manual label. A scheme deduction gets a label with
                    // the names from BK1. Otherwise the label is empty.
                    builder.Append(" ,CASE WHEN (B.DiscPerAmt > 0 AND B.DiscPercent = 0 AND B.DiscType2 = 90) THEN '会员折扣' WHEN (B.DiscPerAmt > 0 AND B.DiscPercent > 0 OR B.DiscAmt > 0) THEN '人工折扣' WHEN BK.FSchemeDeductedAmt > 0 THEN '分项优惠 '+BK1.FSchemeEntryName ELSE '' END AS FDISCTYPE ");
                }
                // Uses the cached CrossBlncTypeInfo. Its first access may rebuild and clear
                // PayWayType, so the later Item2 access returns the same tuple, and these column
                // names match the aliases in the BS subquery.
                foreach (var item in CrossBlncTypeInfo.Item1)
                {
                    builder.AppendFormat(",BS.{0}", item.Item2);
                }
                builder.Append(" ,C.FCookerID,C.FCookerNo,C.FCookerName ");
                builder.Append(" ,R.FTableSeatNum ");
                builder.Append(" ,TS.FTableNumSum,TS.FTableSeatNumSum ");

                if (clearReportOption == 1)
                {
                    builder.Append(" ,BS.FJDYCashAmt ");
                }

                builder.Append(" ,pcrdi.FObjNote");
                builder.Append(" ,2 FDecimal ");
                // Only bills with ISREVOKED 0 whose state is 49 are included. FBILLNO is the last
                // five digits of streamID padded with zeros: streamID 42 becomes 100042 as
                // char(6), and substring from position 2 gives "00042".
                builder.Append(" FROM (SELECT B.FShopID,B.BillID,substring(convert(char(6),100000 + BS.streamID),2,5) AS FBILLNO, B.RoomNo,B.CashEmpID,"
                                            + "B.ShopDay,B.DISCPEREMPID,BS.PersonNum,BS.ActionTime,BS.DoneTime,BS.OrderAmt,BS.ServAmt,ISNull(BS.RoomAmt,0.0) RoomAmt,"
                                            + "BS.DiscAmt,BS.DiscPerAmt,BS.DiscType2,BS.DiscPercent,BS.DiscCouponAmt,B.DiscCouponAmt FDiscCouponAmtDisplay,BS.BillAmt," +
                                            "isnull(BS.BillAmt-BS.TaxNotBillAmt,0) as FTAXAMOUNT ,BS.TaxNotBillAmt ,BS.TaxNotOrderAmt ,BS.TaxNotServAmt"
                                            +",BS.TakeOutFavourableAmt,BS.TakeOutCommissionAmt"
                                            +" FROM POS_Bill B INNER JOIN POS_BillState BS ON B.FShopID=BS.FShopID AND B.BillStateID=BS.BillStateID "
                                            + "AND B.ISREVOKED = 0 AND BS.BillState=49 ) B");//已结账

                builder.Append("\tLEFT JOIN (SELECT a.FORGID,FNUMBER FOrgNumber,FNAME FOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON B.FShopId=O.FOrgID");
                // A bill belongs to the shop period whose FTimeStart–FTimeEnd range holds
                // DoneTime's hh:mi:ss text. If no period matches, the period columns are NULL.
                builder.Append("\tLEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,B.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
                builder.Append("\tLEFT JOIN (SELECT a.FID FRoomID,a.FNUMBER FRoomNo,al.FNAME FRoomName,rt.FNUMBER FRoomTypeNo ,rtl.FNAME FRoomTypeName,b.FID FFloorID,b.FNumber FFloorNo,bl.FName FFloorName,a.FUSEORGID,a.PERSONNUM FTableSeatNum FROM POS_ROOMS a LEFT JOIN POS_ROOMS_L al ON (a.FID=al.FID  AND AL.FLocaleID={0}) LEFT JOIN POS_FLOOR b ON a.FFLOORINFO = b.FID AND a.FUSEORGID=b.FUSEORGID LEFT JOIN POS_FLOOR_L bl ON (b.FID = bl.FID  AND BL.FLocaleID={0}) " +
                                                            " LEFT JOIN pos_roomtype rt on a.FUSEORGID  = rt.FUSEORGID  and a.roomtype = rt.FNumber LEFT JOIN POS_ROOMTYPE_L rtl on rt.FID=rtl.FID and rtl.FLOCALEID={0} ) R ON B.FShopID =R.FUseOrgID AND R.FRoomNo=B.RoomNo");
                // Per organisation, counts rooms and sums their seat counts, joined through the
                // room's own organisation.
                builder.Append(" LEFT JOIN (SELECT FUSEORGID,COUNT(*) FTableNumSum,SUM(PERSONNUM) FTableSeatNumSum FROM POS_ROOMS GROUP BY FUSEORGID)TS ON R.FUSEORGID=TS.FUSEORGID\t");
                builder.Append("\tLEFT JOIN (SELECT FUSERID,FNUMBER FUSERNO,FNAME FUserName FROM T_SEC_USER) U ON U.FUserID=B.CashEmpID");
                builder.Append("\tLEFT JOIN (SELECT FUSERID,FNUMBER FDISCUSERNO,FNAME FDISCUserName FROM T_SEC_USER) U1 ON U1.FUserID=B.DISCPEREMPID");
                builder.Append("\tLEFT JOIN (SELECT FShopID,BILLID");
                // Food totals per bill: total amount, food discount and scheme-deducted amount.
                builder.Append(",sum(TotalAmt) FTotal,sum(FSchemeDeductedAmt) FSchemeDeductedAmt,sum(FFoodDiscAmt) FFoodDiscAmt FROM POS_BILLFOOD GROUP BY FShopID,BILLID) BK ON B.FShopID=BK.FShopID AND B.BillID=BK.BillID");

                if (clearReportOption == 1)
                {
                    // Joins the distinct non-empty scheme entry names of each bill's food rows
                    // with commas. STUFF removes the leading comma left by FOR XML PATH.
                    builder.Append("\tLEFT JOIN (SELECT FShopID,BILLID,FSchemeEntryName = (STUFF((SELECT DISTINCT ',' + FSchemeEntryName FROM POS_BILLFOOD WHERE FSchemeEntryName <> '' AND FSHOPID = A.FSHOPID AND BILLID = A.BILLID FOR XML PATH('')),1,1,'')) FROM POS_BILLFOOD A where A.FSchemeEntryName <> '' GROUP BY FShopID,BILLID) BK1 ON B.FShopID=BK1.FShopID AND B.BillID=BK1.BillID");
                }

                builder.Append("\tLEFT JOIN (SELECT FShopID,BillID");
                // Adds the dynamic FBlncTypeN SUM columns, so this subquery must keep grouping by
                // FShopID and BillID.
                builder.Append(CrossBlncTypeInfo.Item2);

                if (clearReportOption == 1)
                {
                    // Settlement sums per bill exclude BAMT rows. FRealAmt is debit minus credit.
                    // FCashAmt counts settle category 1. FTakingAmt counts types whose NOTTAKING
                    // is NULL or '0', and FNotTakingAmt counts the rest. This branch also sums
                    // JSFS01_SYS debits as FJDYCashAmt.
                    builder.Append(",sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt," +
                                    "sum(CASE BS.FSETTLECATEGORY WHEN 1 THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FCashAmt," +
                                    "sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')='0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FTakingAmt," +
                                    "sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')<>'0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FNotTakingAmt," +
                                    "sum(case BLNCTYPE when 'JSFS01_SYS' then ISNULL(debit,0.0) else 0 end) FJDYCashAmt" +
                                    " FROM POS_BillBalance BB LEFT JOIN T_BD_SETTLETYPE BS ON BB.BLNCTYPE=BS.FNUMBER WHERE BlncType<>'BAMT'" +
                                    " GROUP BY FShopID,BillID) BS ON B.FShopID=BS.FShopID AND B.BillID=BS.BillID");
                }
                else
                {
                    builder.Append(",sum(ISNULL(Debit,0.0)) FDebit,sum(ISNULL(Credit,0.0)) FCredit,sum(ISNULL(Debit,0.0)-ISNULL(Credit,0.0)) FRealAmt," +
                                    "sum(CASE BS.FSETTLECATEGORY WHEN 1 THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FCashAmt," +
                                    "sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')='0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FTakingAmt," +
                                    "sum(CASE WHEN ISNULL(BS.NOTTAKING,'0')<>'0' THEN ISNULL(debit,0.0) - ISNULL(credit,0.0) ELSE 0.00 END) FNotTakingAmt" +
                                    " FROM POS_BillBalance BB LEFT JOIN T_BD_SETTLETYPE BS ON BB.BLNCTYPE=BS.FNUMBER WHERE BlncType<>'BAMT'" +
                                    " GROUP BY FShopID,BillID) BS ON B.FShopID=BS.FShopID AND B.BillID=BS.BillID");
                }

                // Fees are net amounts times the rate: category 110 uses the Alipay rate and 111
                // the WeChat rate. For example, a net 500 at rate 0.002 gives 1.000.
                builder.Append(" LEFT JOIN (SELECT FShopID,BILLID,SUM(CASE WHEN BT.FSETTLECATEGORY = 110 THEN (ISNULL(BB.DEBIT,0) - ISNULL(BB.CREDIT,0)) * {2} ELSE 0 END) AS FZfbsxf," +
                                          "SUM(CASE WHEN BT.FSETTLECATEGORY = 111 THEN (ISNULL(BB.DEBIT,0) - ISNULL(BB.CREDIT,0)) * {3} ELSE 0 END) AS FWxsxf " +
                                          "FROM POS_BILLBALANCE BB LEFT JOIN T_BD_SETTLETYPE BT ON BB.BLNCTYPE = BT.FNUMBER WHERE BB.BLNCTYPE <> 'BAMT' GROUP BY FSHOPID,BILLID) BS1 ON B.FShopID=BS1.FShopID AND B.BillID=BS1.BillID");
                builder.Append(" LEFT JOIN POS_BillInvoice BI" +
                               " ON B.FShopID=BI.FShopID AND B.BillID=BI.BillID");
                // Builds a comma-joined note of the distinct room-change records whose target is
                // the bill: FFlag 0 is a transfer, 1 a merge and 2 a split, each naming the source
                // and target room. Other flags give an empty piece.
                builder.Append(" LEFT JOIN (SELECT FShopID,FObjBillID,FObjNote = (STUFF((SELECT DISTINCT ',' + FObjNote");
                builder.Append(" FROM (SELECT FShopID,FObjBillID,");
                builder.Append(" CASE WHEN FFlag = 0 THEN '从'+FSourceRoomNo+'转到'+FObjRoomNo");
                builder.Append(" WHEN FFlag = 1 THEN '从'+FSourceRoomNo+'并到'+FObjRoomNo");
                builder.Append(" WHEN FFlag = 2 THEN '从'+FSourceRoomNo+'分单'+FObjRoomNo ELSE '' END");
                builder.Append(" AS FObjNote FROM POS_ChgRoomDvdInfo) A WHERE FSHOPID = A1.FSHOPID");
                builder.Append(" AND FObjBillID = A1.FObjBillID FOR XML PATH('')),1,1,''))");
                builder.Append(" FROM (SELECT FShopID,FObjBillID,");
                builder.Append(" CASE WHEN FFlag = 0 THEN '从'+FSourceRoomNo+'转到'+FObjRoomNo");
                builder.Append(" WHEN FFlag = 1 THEN '从'+FSourceRoomNo+'并到'+FObjRoomNo");
                builder.Append(" WHEN FFlag = 2 THEN '从'+FSourceRoomNo+'分单'+FObjRoomNo ELSE '' END");
                builder.Append(" AS FObjNote FROM POS_ChgRoomDvdInfo) A1 GROUP BY FShopID,FObjBillID) pcrdi");
                builder.Append(" ON B.FShopID = pcrdi.FShopID AND B.BillID = pcrdi.FObjBillID");
                // Cooker is found through the room-cooker map entry for the bill's room on its
                // shop day. If there are several map rows, the bill row repeats.
                builder.Append(" LEFT JOIN (select a.FDate,al.FRoomNo FCookerRoomID,al.FCookerID from t_TALNOVEL_RoomCookerMap a Left join t_TALNOVEL_RoomCookerMapDetail al on a.FID=al.fid) CRM on R.FRoomID=CRM.FCookerRoomID And B.ShopDay = CRM.FDATE");
                builder.Append(" LEFT JOIN (select a.FID FCookerID,a.FNumber FCookerNo,al.FName FCookerName from T_HR_EMPINFO a left join T_HR_EMPINFO_L al on a.FID=al.FID and FLOCALEID={0}) C on CRM.FCOOKERID = C.FCookerID");
                builder.Append(") aaaaa");

                // The outer select lets callers filter and sort on the aliased columns. The whole
                // text goes through string.Format, so the builder may contain only the four
                // placeholders and no other braces.
                return string.Format("({0}) tmpTbl", string.Format(builder.ToString(), Context.UserLocale.LCID, FGOrder, zfbRate, wxRate));
            }
        }

        protected override string GetOrgFilterString(IRptParams filter)
        {
            // Passes the filter with the names "FOrgId" and "FUseOrgID" to the base filter
            // builder.
            return this.GetFilterString(filter, "FOrgId", "FUseOrgID");
        }

        protected override void GetPayWayFilterString(IRptParams filter)
        {
            // Without a parent report, the shop list and date range come from the custom filter.
            // The shop clause is left out when no shop is chosen.
            FilterParameter parentRptFilter = filter.GetParentReportFilter();
            if (parentRptFilter == null)
            {
                string shopIds = ToIdList(filter.FilterParameter.CustomFilter["FOrgId"]);
                PayWayTypefilterStr = String.Format("{0} and  GIVEDATE >= '{1}'  and  GIVEDATE <= '{2}' ", string.IsNullOrEmpty(shopIds) ? string.Empty : string.Format(" and  Fshopid in ({0})", shopIds), ToDateLiteral(filter.FilterParameter.CustomFilter["FBeginDate"]), ToDateLiteral(filter.FilterParameter.CustomFilter["FEndDate"]));
            }
            else
            {
                Dictionary<string, object> parentRptCurrentRow = filter.GetParentReportCurrentRow();
                // In a drill-down, the parent row's shop and shop day fill the shop list and both
                // date bounds.
                PayWayTypefilterStr = String.Format(" and  Fshopid in ({0}) and  GIVEDATE >= '{1}'  and  GIVEDATE <= '{2}' ", ToIdList(parentRptCurrentRow["FOrgID"]), ToDateLiteral(parentRptCurrentRow["FShopDay"]), ToDateLiteral(parentRptCurrentRow["FShopDay"]));
            }
            // Clears the cache so the next CrossBlncTypeInfo access runs its query again with the
            // new filter.
            crossBlncTypeInfo = null;
        }

        private static string ToIdList(object value)
        {
            // Rebuilds a comma list from the value's text, parsing each entry as a long. For
            // example, "101, 102," becomes "101,102". A null value gives an empty string, and a
            // non-numeric entry throws FormatException.
            var ids = Convert.ToString(value, CultureInfo.InvariantCulture)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            return string.Join(",", ids.ToArray());
        }

        private static string ToDateLiteral(object value)
        {
            // Null, DBNull and empty text all give an empty literal.
            if (value == null || value == DBNull.Value || string.IsNullOrEmpty(Convert.ToString(value)))
            {
                return string.Empty;
            }
            // Formats with the invariant culture as eight date digits, a space and a 24-hour time.
            return Convert.ToDateTime(value).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Cached result of CrossBlncTypeInfo. Null means it must be built again.
        /// </summary>
        private System.Tuple<List<Tuple<string, string>>, string> crossBlncTypeInfo;

        protected System.Tuple<List<Tuple<string, string>>, string> CrossBlncTypeInfo //结账方式
        {
            get
            {
                // Read on every access, even when the cached value is returned.
                var clearReportOption = DBUtils.ExecuteScalar<int>(Context,
                            "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptClearReport' AND FUSEORGID = 1", 0);

                // Rebuilds when nothing is cached or a PayWayType restriction is waiting.
                // Otherwise it returns the tuple built earlier.
                if (crossBlncTypeInfo == null || !string.IsNullOrEmpty(PayWayType))
                {
                    // Selects the settle types, other than BAMT, that appear in POS_BILLBALANCE
                    // rows matching PayWayTypefilterStr. When no localized name exists, the number
                    // is used as the name. PayWayType "A,B" becomes the list 'A','B', with any
                    // single quotes doubled. Sorting by number keeps the FBlncType indexes stable
                    // between rebuilds.
                    string sql = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT' {2} ) {1}  order by A.FNUMBER ", Context.UserLocale.LCID,
                        string.IsNullOrEmpty(PayWayType) ? string.Empty : string.Format("  AND  A.FNUMBER IN ({0}) ", "'" + PayWayType.Replace("'", "''").Replace(",", "','") + "'"), PayWayTypefilterStr);

                    var dt = DBServiceHelper.ExecuteDataSet(Context, sql).Tables[0];

                    var header = new List<Tuple<string, string>>();
                    var builder = new StringBuilder();
                    int columnIndex = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A settle type of category 49 gets two extra columns, principal and
                        // present, before its total column. columnIndex is advanced on every alias, so
                        // header names and SQL aliases stay in the same order. For example, a
                        // category-49 type first gives FBlncType0, 1 and 2, and the next type gets
                        // FBlncType3.
                        if (dr["FSETTLECATEGORY"].ToString().Trim() == "49")
                        {
                            header.Add(new Tuple<string, string>(string.Format(ResManager.LoadKDString("{0}(本金)", "016082000000659", SubSystemType.COMMON), dr["FName"]), string.Format("FBlncType{0}", columnIndex)));
                            builder.AppendFormat(",sum(case BLNCTYPE when '{1}' then FPrincipalAmt else 0 end) FBlncType{0}", columnIndex++, dr["BLNCTYPE"]);

                            header.Add(new Tuple<string, string>(string.Format(ResManager.LoadKDString("{0}(赠送)", "016082000000660", SubSystemType.COMMON), dr["FName"]), string.Format("FBlncType{0}", columnIndex)));
                            builder.AppendFormat(",sum(case BLNCTYPE when '{1}' then FPresentAmt else 0 end) FBlncType{0}", columnIndex++, dr["BLNCTYPE"]);
                        }

                        // The total column of every settle type has the same FBlncType index as
                        // the SUM alias appended just after it.
                        header.Add(new Tuple<string, string>(string.Format("{0}", dr["FName"]), string.Format("FBlncType{0}", columnIndex)));

                        if (clearReportOption == 1)
                        {
                            // With the option on, only JSFS01_SYS nets credits against debits.
                            // Every other type sums debits only.
                            if (dr["BLNCTYPE"].ToString() == "JSFS01_SYS")
                            {
                                builder.AppendFormat(",sum(case BLNCTYPE when '{1}' then ISNULL(debit,0.0) - ISNULL(credit,0.0) else 0 end) FBlncType{0}", columnIndex++, dr["BLNCTYPE"]);
                            }
                            else
                            {
                                builder.AppendFormat(",sum(case BLNCTYPE when '{1}' then ISNULL(debit,0.0) else 0 end) FBlncType{0}", columnIndex++, dr["BLNCTYPE"]);
                            }
                        }
                        else
                        {
                            // With the option off, every type's total is debit minus credit.
                            builder.AppendFormat(",sum(case BLNCTYPE when '{1}' then ISNULL(debit,0.0) - ISNULL(credit,0.0) else 0 end) FBlncType{0}", columnIndex++, dr["BLNCTYPE"]);
                        }
                    }
                    // Item1 lists (header text, column alias) pairs for the report columns, and
                    // Item2 is the SUM text spliced into ViewTable's balance subquery.
                    crossBlncTypeInfo = new Tuple<List<Tuple<string, string>>, string>(header, builder.ToString());
                    // Clears the restriction so later accesses return this cached tuple until
                    // GetPayWayFilterString clears it.
                    PayWayType = "";
                }

                return crossBlncTypeInfo;
            }
        }

    }
}
