/*
 * Builds the SQL statements that load inbound stock bill lines into a stock detail report, adding
 * them to the caller's list without running them. GetFullSql adds four statements in a fixed
 * order: detail rows at each entry's stock, opening-balance sums at that stock, and then a
 * matching pair keyed on the entry's receive stock, owner, lot, location and status columns. The
 * receive pair mirrors the first pair with opposite direction or sign. As a result, an entry
 * naming a receive stock moves its quantity out of that stock and into its own stock. All
 * statements reuse base-class state: the shared comFilter, the date filters, the entry key and the
 * entry table name that InitialFullField sets.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    public class StkInStockGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // Base setup runs first, then the entry table name is assigned, so it holds the
            // inbound entry table when GetReceiveDataSql writes it into FENTRYTABLE.
            base.InitialFullField();
            FEntryTable = "T_STK_INSTOCKENTRY";
        }

        /// <summary>
        /// lstSql is only appended to, and any statements already in it stay in place ahead of
        /// these four.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Detail rows for each inbound entry at its own stock, flagged 'I'. The columns after
            // the common field list keep the same order as in GetReceiveDataSql, since both follow
            // the text from GetInsertSql.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(this.GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.SelListFieldSql());
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            // The cost price is multiplied by the bill's exchange rate, with a missing price
            // counted as 0 and a missing rate as 1. A price of 5 at rate 7 gives 35, and a price
            // of 5 with no rate stays 5. The amount beside it is read as stored in local currency.
            sbSql.AppendLine(" ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1) AS FIOPRICE, ");
            sbSql.AppendLine(" ISNULL(TSEF.FCOSTAMOUNT_LC,0) AS FIOAMOUNT, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" TS.FPURCHASEDEPTID AS FDEPARTMENTID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            // Every row carries the same form id and a bill name loaded through the resource
            // manager for the user's language.
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_InStock"));
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("入库单", "004021030005464", SubSystemType.SCM, new object[] { })));
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            // Customer and receiving department are left blank for inbound bills.
            sbSql.AppendLine(" ' ' AS FCUSTID, ");
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            // Only the inbound quantity columns carry values; opening, outbound and all price
            // columns are zero. An entry of 10 base units adds 10 to FBASEINQTY and nothing
            // elsewhere.
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");
            sbSql.AppendLine(" TSE.FBASEUNITQTY AS FBASEINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            sbSql.AppendLine(" TSE.FAUXUNITQTY AS FSECINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sbSql.AppendLine(" 0 AS FSECOUTQTY ");
            sbSql.AppendLine(" FROM T_STK_INSTOCK TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // A left join, so entries with no source bill type still appear, with a null
            // FSRCBILLTYPE. The type name is picked in the current user's locale.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // These inner joins drop any entry lacking a finance entry row or a bill finance row.
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            this.LinkMaterialTable(sbSql);
            this.LinkStockTable(sbSql);
            // Detail queries use qzDateFilter and opening queries use qcDateFilter. The shared
            // comFilter is wrapped in parentheses so an OR inside it stays within the AND chain.
            // Only bills with FISGENFORIOS equal to 0 are read.
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qzDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            sbSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<Kingdee.BOS.SqlParam>()));

            GetQcDataSql(lstSql);//期初子函数

            // The two receive-stock statements come after the stock-side pair and reuse comFilter
            // with its column names rewritten.
            GetReceiveDataSql(lstSql);

            GetReceiveQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初辅助函数
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Opening balances: entries inside qcDateFilter are summed per the grouping from
            // GetGroupbyQcSql, with FORDERBY -200 against 0 for detail rows. Because the list ends
            // in SUM columns, every other selected column has to be covered by that group-by text.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.QCSelListFieldSql());
            sbSql.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            // Summed in both base and secondary units. Two entries of 4 and 6 base units sharing
            // stock, lot and owner give one opening row of 10.
            sbSql.AppendLine(" SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(TSE.FAUXUNITQTY) AS FSECQCQTY ");
            sbSql.AppendLine(" FROM T_STK_INSTOCK TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            this.LinkMaterialTable(sbSql);
            this.LinkStockTable(sbSql);
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            sbSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            sbSql.AppendLine(this.GetGroupbyQcSql());
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }

        /// <summary>
        /// 收货分录存放的信息是实际入库的库存信息。
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetReceiveDataSql(List<SqlObject> lstSql)
        {
            // Receive-side detail rows. Here the first columns are written out instead of coming
            // from the common field list, so owner type and owner come from the receive owner
            // fields. The rest of the list follows the main detail query's order.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" TS.FSTOCKORGID AS FSTOCKORGID, ");
            sbSql.AppendLine(" TSE.FRECEIVEOWNERTYPEID AS FOWNERTYPEID, ");
            sbSql.AppendLine(" TSE.FRECEIVEOWNERID AS FOWNERID ");
            sbSql.AppendLine(string.Format(" , '{0}' AS FENTRYTABLE, ", FEntryTable));
            sbSql.AppendLine(string.Format(" {0} AS FBILLENTRYID ", FEntryIdKey));
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            // Flagged 'O' at the receive stock, lot, location and status. Together with the main
            // query, an entry of 10 units with receive stock R and stock S gives R an outflow of
            // 10 and S an inflow of 10.
            sbSql.AppendLine(" 'O' AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1) AS FIOPRICE, ");
            sbSql.AppendLine(" ISNULL(TSEF.FCOSTAMOUNT_LC,0) AS FIOAMOUNT, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVEAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVELOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FRECEIVESTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" TS.FPURCHASEDEPTID AS FDEPARTMENTID, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVESTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FRECEIVESTOCKSTATUS AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_InStock"));
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("入库单", "004021030005464", SubSystemType.SCM, new object[] { })));
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            sbSql.AppendLine(" 0 AS FSECINQTY, ");
            // These are the same entry quantities the main query puts in FBASEINQTY and FSECINQTY,
            // placed in the outbound columns instead; inbound and opening columns are zero.
            sbSql.AppendLine(" TSE.FBASEUNITQTY AS FBASEOUTQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sbSql.AppendLine(" TSE.FAUXUNITQTY AS FSECOUTQTY ");
            sbSql.AppendLine(" FROM T_STK_INSTOCK TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            this.LinkMaterialTable(sbSql);
            // When FilterIncludeStock returns true, the stock table is joined on the receive stock
            // instead of calling LinkStockTable, so conditions on TBS are checked against the
            // receive stock. Otherwise no stock table is joined.
            if (FilterIncludeStock()) {
                sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FRECEIVESTOCKID=TBS.FSTOCKID ");
            }
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qzDateFilter);
            // Entries whose receive stock or receive status is null, zero or negative give no
            // receive rows.
            sbSql.AppendLine(" AND TSE.FRECEIVESTOCKID > 0 AND TSE.FRECEIVESTOCKSTATUS > 0");
            // The shared filter is upper-cased so the case-sensitive Replace calls match, then
            // each stock-side column is swapped for its receive counterpart. For example,
            // TSE.FSTOCKID IN (5) becomes TSE.FRECEIVESTOCKID IN (5). TSE.FSTOCKID is not a prefix
            // of TSE.FSTOCKLOCID or TSE.FSTOCKSTATUSID, so these swaps do not overlap.
            string comFilterRece = this.comFilter.ToUpper();
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKID", "TSE.FRECEIVESTOCKID");
            comFilterRece = comFilterRece.Replace(this.FLotNo, "TSE.FRECEIVELOT_TEXT");
            comFilterRece = comFilterRece.Replace(this.FFullOwnerType, "TSE.FRECEIVEOWNERTYPEID");
            comFilterRece = comFilterRece.Replace(this.FFullOwnerId, "TSE.FRECEIVEOWNERID");
            comFilterRece = comFilterRece.Replace("TSE.FAUXPROPID", "TSE.FRECEIVEAUXPROPID");
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKLOCID", "TSE.FRECEIVESTOCKLOCID");
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKSTATUSID", "TSE.FRECEIVESTOCKSTATUS");
            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilterRece));
            // The same bill flag condition as the main query, so both sides of an entry are read
            // or skipped together.
            sbSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }


        /// <summary>
        /// 处理收货仓库的期初
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetReceiveQcDataSql(List<SqlObject> lstSql)
        {
            // Opening balances at the receive stock, grouped on the receive columns. Sums are
            // negated and flagged 'I', so an entry of 10 units inside qcDateFilter lowers the
            // receive stock's opening by 10, while GetQcDataSql raises its own stock's opening by
            // 10.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            // Owner columns come from the receive owner fields, written out as in
            // GetReceiveDataSql in place of the QCSelListFieldSql output.
            sbSql.AppendLine(" TS.FSTOCKORGID AS FSTOCKORGID, ");
            sbSql.AppendLine(" TSE.FRECEIVEOWNERTYPEID AS FOWNERTYPEID, ");
            sbSql.AppendLine(" TSE.FRECEIVEOWNERID AS FOWNERID ");
            sbSql.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVEAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVELOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FRECEIVESTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FRECEIVESTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FRECEIVESTOCKSTATUS AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            // Subtracting each sum from 0 gives the negated total, so entries of 4 and 6 units
            // give -10.
            sbSql.AppendLine(" 0-SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0-SUM(TSE.FAUXUNITQTY) AS FSECQCQTY ");
            sbSql.AppendLine(" FROM T_STK_INSTOCK TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            sbSql.AppendLine(" INNER JOIN T_STK_INSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            this.LinkMaterialTable(sbSql);
            // The same conditional join on the receive stock as in GetReceiveDataSql.
            if (FilterIncludeStock()) {
                sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FRECEIVESTOCKID=TBS.FSTOCKID ");
            }
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(" AND TSE.FRECEIVESTOCKID > 0 AND TSE.FRECEIVESTOCKSTATUS > 0");
            // The same filter rewrite as in GetReceiveDataSql, so both receive statements select
            // the same entries.
            string comFilterRece = this.comFilter.ToUpper();
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKID", "TSE.FRECEIVESTOCKID");
            comFilterRece = comFilterRece.Replace(this.FLotNo, "TSE.FRECEIVELOT_TEXT");
            comFilterRece = comFilterRece.Replace(this.FFullOwnerType, "TSE.FRECEIVEOWNERTYPEID");
            comFilterRece = comFilterRece.Replace(this.FFullOwnerId, "TSE.FRECEIVEOWNERID");
            comFilterRece = comFilterRece.Replace("TSE.FAUXPROPID", "TSE.FRECEIVEAUXPROPID");
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKLOCID", "TSE.FRECEIVESTOCKLOCID");
            comFilterRece = comFilterRece.Replace("TSE.FSTOCKSTATUSID", "TSE.FRECEIVESTOCKSTATUS");

            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilterRece));
            sbSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            // The group-by text gets the same upper-casing and column swaps, so it groups on the
            // receive columns the select list reads. Without the swaps, the select list would name
            // columns that are not grouped.
            string sbGroupbSql = this.GetGroupbyQcSql().ToUpper();
            sbGroupbSql = sbGroupbSql.Replace("TSE.FSTOCKID", "TSE.FRECEIVESTOCKID");
            sbGroupbSql = sbGroupbSql.Replace(this.FLotNo, "TSE.FRECEIVELOT_TEXT");
            sbGroupbSql = sbGroupbSql.Replace(this.FFullOwnerType, "TSE.FRECEIVEOWNERTYPEID");
            sbGroupbSql = sbGroupbSql.Replace(this.FFullOwnerId, "TSE.FRECEIVEOWNERID");
            sbGroupbSql = sbGroupbSql.Replace("TSE.FAUXPROPID", "TSE.FRECEIVEAUXPROPID");
            sbGroupbSql = sbGroupbSql.Replace("TSE.FSTOCKLOCID", "TSE.FRECEIVESTOCKLOCID");
            sbGroupbSql = sbGroupbSql.Replace("TSE.FSTOCKSTATUSID", "TSE.FRECEIVESTOCKSTATUS");
            sbSql.AppendLine(sbGroupbSql);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
