/*
 * Builds the SQL that fills a stock-detail report for four kinds of stock bill: sales return,
 * simple production receipt, simple production issue and simple production material return. Each
 * bill gets one row per entry in the query period, plus opening quantities summed from entries
 * before it. Each class names its entry table in InitialFullField. Its GetFullSql appends two
 * INSERT…SELECT statements to the caller's list: the period rows first, then the opening rows from
 * its private GetQcDataSql. The inherited base supplies the insert heads, select-list prefixes,
 * material and stock joins, grouping clause and the filters qzDateFilter, qcDateFilter and
 * comFilter, which are read into the text when GetFullSql runs. Direction is carried by sign:
 * returns are written as negative outflows, and in the opening sums issues are subtracted while
 * receipts and returns are added.
 */
using System.Collections.Generic;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    #region 业务处理类扩展
    /// <summary>
    /// 销售退货
    /// </summary>
    public class SalReturnStockGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Runs the base setup first and sets FEntryTable afterwards, so this entry table is the
        /// value left in place once InitialFullField returns.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_SAL_RETURNSTOCKENTRY";
        }

        /// <summary>
        /// Builds the period statement for sales returns, then the opening statement, and adds both
        /// to lstSql in that order. Each carries an empty parameter list, because every value,
        /// including the locale ID and the filters, is formatted straight into the SQL text.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 正式数据
            // 单据数据SQL
            StringBuilder strSql = new StringBuilder();
            // The SELECT below feeds the statement from GetInsertSql. Unaliased columns such as
            // ISNULL(TSE.FBOMID,0) show that values are matched by position, so a column added
            // here must be added at the same place in the insert list and in the other three
            // classes, which share that insert head.
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            // Starts with a comma because it continues the list returned by SelListFieldSql; 0
            // marks a bill row, while opening rows use -200.
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            // Although the row is flagged 'O', the return lowers the outflow rather than adding an
            // inflow: quantities and amount below are negated, so returning 5 base units gives
            // FBASEOUTQTY -5.
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            // Cost price converted by the bill's exchange rate, with a missing rate treated as 1:
            // cost price 10 at rate 6.5 gives 65, and with no rate it stays 10.
            strSql.AppendLine(" ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1) AS FIOPRICE, ");
            // Local-currency cost amount negated to match the negative quantity; 120 becomes -120,
            // and a null amount gives 0.
            strSql.AppendLine(" 0-ISNULL(TSEF.FCOSTAMOUNT_LC,0) AS FIOAMOUNT, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            // Currency is the local currency from the finance record, which agrees with the
            // local-currency amount chosen above.
            strSql.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            // ISNULL turns a missing auxiliary property, lot, location or MTO value into 0 or a
            // single blank, so every row carries a non-null value in these key columns.
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            // FFullDate is inserted unquoted, so it must already be valid SQL text, such as a
            // column reference or a quoted value.
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" TS.FSTOCKDEPTID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // Keeper, production date, expiry date and BOM have no aliases; only their position
            // ties them to the insert columns.
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Form ID is a fixed literal that identifies the bill type of every row; the bill name
            // beside it is localized display text.
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SAL_RETURNSTOCK"));
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("销售退货单", "004021030005449", SubSystemType.SCM)));
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            strSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            // Source bill type name and customer name come from LEFT JOINs below. Where no name
            // exists in the user's locale they are null, and the row is still kept.
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" TCRL.FNAME FCUSTID, ");
            // Columns that do not apply to this bill are filled with a blank or 0 so the column
            // count still lines up with the insert list.
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            // Opening and inflow columns are zero on bill rows; opening quantities come only from
            // the separate statement built in GetQcDataSql.
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            strSql.AppendLine(" 0-TSE.FBASEUNITQTY AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" 0-TSE.FAUXUNITQTY AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_SAL_RETURNSTOCK TS ");
            strSql.AppendLine(" INNER JOIN T_SAL_RETURNSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // Both name tables are filtered by the user's locale ID. This line reads
            // Context.UserLocale directly, so Context must be set before GetFullSql runs.
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE " +
                                            "AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_CUSTOMER_L TCRL ON TCRL.FCUSTID = TS.FRETCUSTID " +
                                            "AND TCRL.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // Inner joins to the entry finance table and the bill finance table keep only entries
            // that have both records.
            strSql.AppendLine(" INNER JOIN T_SAL_RETURNSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            strSql.AppendLine(" INNER JOIN T_SAL_RETURNSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            
            // The shared material and stock joins are appended after the bill's own joins and
            // before WHERE, so whatever they add lands in the FROM clause.
            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            // qzDateFilter limits rows to the report period. comFilter is wrapped in parentheses
            // so an OR inside it cannot escape the surrounding AND.
            strSql.AppendLine(qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // Only returns whose FISGENFORIOS flag is 0 are read; the opening statement applies
            // the same condition, so both parts cover the same bills.
            strSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion

            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Builds the opening statement for sales returns: entries matching qcDateFilter are summed
        /// per key combination, with positive sign because a return puts stock back.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            #region 初始数据
            // 初始数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            // FDATE follows the QCSelListFieldSql prefix here, so its position must match the
            // column order of GetInsertQcSql, not GetInsertSql.
            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            // -200 is below the 0 used on bill rows, so ascending order on FORDERBY puts opening
            // rows first.
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Positive sums: returns of 2, 3 and 5 units under one key give an opening quantity of
            // 10.
            strSql.AppendLine(" SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FAUXUNITQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_SAL_RETURNSTOCK TS ");
            strSql.AppendLine(" INNER JOIN T_SAL_RETURNSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // No name tables are joined here, since opening rows select no names, but the finance
            // join stays because the flag filter below needs it.
            strSql.AppendLine(" INNER JOIN T_SAL_RETURNSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            
            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            strSql.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            // Every non-aggregated column above must appear in the GROUP BY appended here, or SQL
            // Server rejects the statement; SUM then collapses matching entries into one row per
            // key.
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
        }
    }

    /// <summary>
    /// 简单生产入库单
    /// </summary>
    public class SPInStockGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Same setup as the other classes: the base runs first, then FEntryTable is set to the
        /// receipt entry table.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_SP_INSTOCKENTRY";
        }

        /// <summary>
        /// Receipts are inflows: real base and secondary quantities go into the inflow columns, and
        /// price and amount come straight from the entry, with nulls read as 0.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 正式数据
            // 单据数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE, 0) AS FIOPRICE, ");
            strSql.AppendLine(" ISNULL(TSE.FAMOUNT, 0) AS FIOAMOUNT, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" TS.FCURRID AS FCURRID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            // The department here is the entry's workshop, while the issue and material-return
            // classes take the header's workshop.
            strSql.AppendLine(" TSE.FWORKSHOPID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SP_InStock"));
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("简单生产入库单", "004021030005452", SubSystemType.SCM)));
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // This bill has no source bill, customer or receiving department in the row, so these
            // columns are blank.
            strSql.AppendLine(" ' ' AS FSRCBILLNO, ");
            strSql.AppendLine(" ' ' AS FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            // Notes come from the entry's localized table joined below.
            strSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" TSE.FBASEREALQTY AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" TSE.FSECREALQTY AS FSECINQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" 0 AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_SP_INSTOCK TS ");
            strSql.AppendLine(" INNER JOIN T_SP_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // The notes table is matched on the user's locale ID, or on a fixed 2052 when Context
            // is null. The LEFT JOIN keeps entries that have no note in that locale, leaving
            // FNOTES null.
            strSql.AppendLine(string.Format(" LEFT JOIN T_SP_INSTOCKENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);
            // No finance flag is checked for this bill; only the date and common filters apply.
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion

            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Opening statement for receipts: real quantities before the period are summed with
        /// positive sign, so receipts of 4 and 6 under one key open at 10.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            #region 初始数据
            // 初始数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(" SUM(TSE.FBASEREALQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FSECREALQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_SP_INSTOCK TS ");
            strSql.AppendLine(" INNER JOIN T_SP_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // The grouping must cover every non-aggregated column selected above, as in the other
            // opening statements.
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
        }
    }

    /// <summary>
    /// 简单生产领料单
    /// </summary>
    public class SPPickMtrlGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// The issue's detail table is used as its entry table and appears as alias TSE in both
        /// statements.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_SP_PICKMTRLDATA";
        }

        /// <summary>
        /// Issues are plain outflows: actual quantities go into the outflow columns with positive
        /// sign, unlike the two return classes, which negate theirs. Price and amount are taken
        /// from the entry, with nulls read as 0.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 正式数据
            // 单据数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            strSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" TS.FCURRID AS FCURRID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            // The department comes from the header's workshop.
            strSql.AppendLine(" TS.FWORKSHOPID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SP_PickMtrl"));
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("简单生产领料单", "004021030005455", SubSystemType.SCM)));
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            strSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            strSql.AppendLine(" TSE.FBASEACTUALQTY AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" TSE.FSECACTUALQTY AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_SP_PICKMTRL TS ");
            strSql.AppendLine(" INNER JOIN T_SP_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");
            // Source bill type name and notes come from two LEFT JOINs on the user's locale.
            // Missing names or notes leave nulls rather than dropping entries.
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE " +
                                            "AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            strSql.AppendLine(string.Format(" LEFT JOIN T_SP_PICKMTRLDATA_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion

            // The opening statement is added second, after the period statement.
            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Opening statement for issues: each actual quantity is negated before summing, so issues
        /// lower the opening balance; issues of 3 and 5 under one key give -8.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            #region 初始数据
            // 初始数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" -200 AS FORDERBY, ");
            // Flagged 'I' like every opening row, even though the sums here come out negative.
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(" SUM(0-TSE.FBASEACTUALQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(0-TSE.FSECACTUALQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_SP_PICKMTRL TS ");
            strSql.AppendLine(" INNER JOIN T_SP_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
        }
    }

    /// <summary>
    /// 简单生产退料单
    /// </summary>
    public class SPReturnMtrlGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// The base setup runs first, then FEntryTable is set to the material-return entry table.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_SP_RETURNMTRLENTRY";
        }

        /// <summary>
        /// Material returns are written as negative outflows: base quantity, secondary stock
        /// quantity and amount are negated, while the price keeps its sign.
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 正式数据
            // 单据数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE, 0) AS FIOPRICE, ");
            // An entry amount of 50 gives -50; a null amount gives 0.
            strSql.AppendLine(" 0-ISNULL(TSE.FAMOUNT, 0) AS FIOAMOUNT, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" TS.FCURRID AS FCURRID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" TS.FWORKSHOPID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SP_ReturnMtrl"));
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("简单生产退料单", "004021030005458", SubSystemType.SCM)));
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            strSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" 0 AS FSECINQTY, ");
            // Returning 4 units gives FBASEOUTQTY -4, so adding it to an issue of 4 under the same
            // key nets the outflow to 0.
            strSql.AppendLine(" (0 - TSE.FBASEQTY) AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" (0 - TSE.FSECSTOCKQTY) AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_SP_RETURNMTRL TS ");
            strSql.AppendLine(" INNER JOIN T_SP_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");
            // Both lookups use the user's locale. The first reads Context.UserLocale directly, so
            // Context must be set when this runs.
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            strSql.AppendLine(string.Format(" LEFT JOIN T_SP_RETURNMTRLENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion

            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Opening statement for material returns: quantities are summed with positive sign, the
        /// reverse of the issue class. If both sets of opening rows are added together, an issue of
        /// 5 (summed there as -5) and a return of 2 net to -3.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            #region 初始数据
            // 初始数据SQL
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine("  SUM(TSE.FBASEQTY) AS FBASEQCQTY, ");
            strSql.AppendLine("  SUM(TSE.FSECSTOCKQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_SP_RETURNMTRL TS ");
            strSql.AppendLine(" INNER JOIN T_SP_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // As in the other opening statements, the appended grouping must list every
            // non-aggregated column above.
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
        }
    }
    #endregion
}
