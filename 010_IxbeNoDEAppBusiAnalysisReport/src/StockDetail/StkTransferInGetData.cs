/*
 * Builds the SQL that loads stock-transfer-in bill lines into the stock detail report's data.
 * GetFullSql appends six INSERT…SELECT statements to the caller's list, in this order: period
 * lines, opening balances, then a line set and an opening set for bills with FVESTONWAY 'A', then
 * the same pair for bills with FVESTONWAY 'B'. Each statement takes its insert prefix, date
 * filters, common filter and several select lists from inherited members. Every value is written
 * into the SQL text, so each parameter list is empty. InitialFullField must run first, because the
 * 'A' queries read the out-side select list it builds.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// Supplies the transfer-in tables and column expressions to the base stock-detail builder, and
    /// adds the out-side columns used by the 'A' queries.
    /// </summary>
    public class StkTransferInGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// The base runs first so these assignments override anything it set: owner type and id
        /// come from the entry alias TSE, and the entry table name is kept for the FENTRYTABLE
        /// column. selListFieldOutSql is then formatted from the three out-side fields, which
        /// already hold their initializer values at this point. If GetFullSql runs without this
        /// step, the 'A' queries get an empty select list.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            this.FFullOwnerType = "TSE.FOWNERTYPEID";
            this.FFullOwnerId = "TSE.FOWNERID";
            this.FEntryTable = "T_STK_STKTRANSFERINENTRY";
            this.selListFieldOutSql = string.Format(" {0} AS FSTOCKORGID, {1} AS FOWNERTYPEID, {2} AS FOWNERID ", this.FOutStockOrgId, this.FoutOwnerType, this.FOutOwnerId);
        }

        /// <summary>
        /// 查询单据行业示数据集sql语句
        /// </summary>
        /// <param name="lstSql">单据行insert into 语句数组</param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            // The SELECT that follows supplies the values for the prefix from GetInsertSql, so its
            // column order must match that prefix; GetVASubDateSql and GetVBSubDateSql use the
            // same prefix and must stay in step.
            sbSql.AppendLine(GetInsertSql());

            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(SelListFieldSql());
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            // Only a 'GENERAL' direction is marked 'I'; every other value, 'RETURN' included, is
            // marked 'O'. UPPER makes the match ignore case.
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 'I' ");
            sbSql.AppendLine(" ELSE 'O' END AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // A RETURN line with FAMOUNT 100 gives -100, a GENERAL line gives 100, and a null
            // amount gives 0 either way. A direction that is neither value keeps the positive
            // amount.
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN 0-ISNULL(TSE.FAMOUNT,0) ELSE ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            //日期
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            // Lot, stock, location and keeper columns come from the destination side of the entry.
            // A null lot becomes ' ' and a null location becomes 0.
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFERIN"));
            // The bill name is loaded from resources by key, so the user's language decides the
            // text written into each row.
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调入单", "004021030005497", SubSystemType.SCM)));
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");
            // Quantities are split by direction: a GENERAL line with FBASEQTY 5 gives FBASEINQTY 5
            // and FBASEOUTQTY 0, and a RETURN line with 5 gives 0 in and -5 out. Any other
            // direction gives 0 in both, but the row is still inserted.
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY  ELSE 0 END AS FSECINQTY, ");
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN'  THEN (0-TSE.FBASEQTY) ELSE 0 END AS FBASEOUTQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN'  THEN (0-TSE.FSECQTY) ELSE 0 END AS FSECOUTQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            // Because this is an INNER JOIN, an entry with no row in the _R table is left out of
            // the result.
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID");
            // The LEFT JOIN keeps entries whose source bill type has no name in the user's locale;
            // FSRCBILLTYPE is then null. The LCID is written into the text as a number.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}"
                                                , Context.UserLocale.LCID));
            // The base helper appends its material join here, before the optional stock join and
            // the WHERE clause.
            this.LinkMaterialTable(sbSql);

            // The stock table is joined only when FilterIncludeStock returns true. It is joined on
            // the destination stock, so conditions on alias TBS match the receiving warehouse.
            if (this.FilterIncludeStock())
            {
                sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            // WHERE is followed directly by qzDateFilter, so that text must be a complete
            // condition. comFilter is wrapped in parentheses so an OR inside it cannot escape the
            // AND chain.
            sbSql.AppendLine(this.qzDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ",this. comFilter));
            // Bills with FISGENFORIOS '1' are excluded. A null FISGENFORIOS also fails the <> test
            // in SQL, so those bills are excluded too. FOBJECTTYPEID keeps only STK_TRANSFERIN
            // bills, which matches the FFORMID written above.
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')","STK_TRANSFERIN");
            // The parameter list is empty because every value is already inlined.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            // The five builders below each append exactly one statement, so lstSql gains six in
            // all, in call order.
            this.GetQcDataSql(lstSql);

            this.GetVASubDateSql(lstSql);
            this.GetVASubQcDataSql(lstSql);
            this.GetVBSubDateSql(lstSql);
            this.GetVBSubQcDataSql(lstSql);
        }

        /// <summary>
        /// 查询期初数据集sql语句
        /// </summary>
        /// <param name="lstSql">单据行insert into 语句数组</param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            // Opening-balance statement: it uses GetInsertQcSql and qcDateFilter, sets FORDERBY to
            // -200 and FSTOCKIO to 'I', and writes one summed row per group instead of one row per
            // line.
            sbSql.AppendLine(this.GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.QCSelListFieldSql());
            //日期
            sbSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            // These sums ignore FTRANSFERDIRECT. A RETURN line with FBASEQTY 5 adds +5 here, while
            // the line query shows it as -5 out.
            sbSql.AppendLine(" SUM(TSE.FBASEQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(TSE.FSECQTY) AS FSECQCQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            // Only the entry table is joined, because no source-bill columns are selected.
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            this.LinkMaterialTable(sbSql);

            if (this.FilterIncludeStock())
            {
                // This stock join is INNER. When FilterIncludeStock is true, entries whose
                // destination stock has no T_BD_STOCK row are dropped, whereas the line query
                // keeps them through a LEFT JOIN.
                sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            // AppendFormat adds no line break, but the GROUP BY text starts with a space, so the
            // two still join correctly.
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')","STK_TRANSFERIN");
            //分组
            sbSql.AppendLine(string.Format(" GROUP BY TS.FSTOCKORGID,{0},{1},TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ", this.FFullOwnerType, this.FFullOwnerId));
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FDESTSTOCKID,ISNULL(TSE.FDESTSTOCKLOCID,0),TSE.FDESTSTOCKSTATUSID ");
            sbSql.AppendLine(" , TSE.FKEEPERTYPEID, TSE.FKEEPERID, TSE.FPRODUCEDATE, TSE.FEXPIRYDATE, TSE.FBOMID,");
            sbSql.AppendLine(this.FFullDate);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }
        
        /// <summary>
        /// Writes 'A' bills as rows on the source side. Organization and owner come from the out
        /// columns in selListFieldOutSql. Material, lot, MTO number, stock, location, status,
        /// keeper, dates and BOM come from the source columns. Rows are flagged 'I' but carry
        /// negated quantities and amounts.
        /// </summary>
        private void GetVASubDateSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            // FENTRYTABLE and FBILLENTRYID are appended after selListFieldOutSql; FEntryIdKey
            // comes from the base.
            sbSql.AppendLine(this.selListFieldOutSql);
            sbSql.AppendLine(string.Format(" , '{0}' AS FENTRYTABLE, ", this.FEntryTable));
            sbSql.AppendLine(string.Format(" {0} AS FBILLENTRYID ", this.FEntryIdKey));
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // The amount is negated for every 'A' line, whatever FTRANSFERDIRECT holds.
            sbSql.AppendLine(" 0-ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            sbSql.AppendLine(" TSE.FSRCMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            //日期
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEOUTID AS FKEEPERTYPEID,TSE.FKEEPEROUTID AS FKEEPERID,TSE.FSRCPRODUCEDATE AS FPRODUCEDATE,TSE.FSRCEXPIRYDATE AS FEXPIRYDATE,TSE.FSRCBOMID AS FBOMID,");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFERIN"));
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调入单", "004021030005497", SubSystemType.SCM)));
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FSRCMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");
            // Path loss is subtracted too: FBASEQTY 10 with FBASEPATHLOSSQTY 2 gives FBASEINQTY
            // -12. The secondary quantity is worked the same way. A null in either operand makes
            // the SQL result null.
            sbSql.AppendLine(" 0-TSE.FBASEQTY-TSET.FBASEPATHLOSSQTY AS FBASEINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            sbSql.AppendLine(" 0-TSE.FSECQTY-TSET.FSECPATHLOSSQTY AS FSECINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sbSql.AppendLine(" 0 AS FSECOUTQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}"
                                                , Context.UserLocale.LCID));
            // Because the _T join is INNER, an entry with no _T row produces no 'A' row.
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_T TSET ON TSE.FENTRYID=TSET.FENTRYID");

            // Here the material table is joined on FSRCMATERIALID instead of through
            // LinkMaterialTable, so conditions on alias TM check the source material that this
            // query selects.
            if (this.FilterIncludeMaterial())
            {
                sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FSRCMATERIALID=TM.FMATERIALID ");
            }

            if (this.FilterIncludeStock())
            {
                // The stock join uses the source stock, so conditions on TBS match the warehouse
                // the rows are written against.
                sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qzDateFilter);
            // The Replace calls turn the receiving-side expressions into out-side ones. For
            // example, a condition on TSE.FOWNERID becomes one on TSE.FOWNEROUTID. The replacement
            // is plain text, so matching text inside a literal in comFilter changes as well.
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace(this.FFullStockOrgId, this.FOutStockOrgId).Replace(this.FFullOwnerType, this.FoutOwnerType).Replace(this.FFullOwnerId, this.FOutOwnerId)));
            // Only 'A' bills are read here, and only 'B' bills are read by the VB builders, so a
            // bill with any other FVESTONWAY adds no rows beyond the first two statements.
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY ='A' ");
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TRANSFERIN");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 查询期初数据集sql语句
        /// </summary>
        /// <param name="lstSql">单据行insert into 语句数组</param>
        private void GetVASubQcDataSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            // Opening balances for 'A' bills: the same source-side columns as GetVASubDateSql,
            // summed per group under qcDateFilter.
            sbSql.AppendLine(this.GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.selListFieldOutSql);
            //日期
            sbSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FSRCMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FSRCMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEOUTID AS FKEEPERTYPEID,TSE.FKEEPEROUTID AS FKEEPERID,TSE.FSRCPRODUCEDATE AS FPRODUCEDATE,TSE.FSRCEXPIRYDATE AS FEXPIRYDATE,TSE.FSRCBOMID AS FBOMID,");
            // Two lines of 10 with path losses of 2 and 3 sum to -25.
            sbSql.AppendLine(" SUM(0-TSE.FBASEQTY-TSET.FBASEPATHLOSSQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(0-TSE.FSECQTY-TSET.FSECPATHLOSSQTY) AS FSECQCQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_T TSET ON TSE.FENTRYID=TSET.FENTRYID");

            if (this.FilterIncludeMaterial())
            {
                sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FSRCMATERIALID=TM.FMATERIALID ");
            }

            if (this.FilterIncludeStock())
            {
                // This join is INNER, while the 'A' line query uses a LEFT JOIN for the same
                // table.
                sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace(this.FFullStockOrgId, this.FOutStockOrgId).Replace(this.FFullOwnerType, this.FoutOwnerType).Replace(this.FFullOwnerId, this.FOutOwnerId)));
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY ='A' ");
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TRANSFERIN");
            //分组
            sbSql.AppendLine(string.Format(" GROUP BY {0},{1},{2},TSE.FSRCMATERIALID,ISNULL(TSE.FAUXPROPID,0), ", this.FOutStockOrgId, this.FoutOwnerType, this.FOutOwnerId));
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FSRCMTONO, ' '),TSE.FSRCSTOCKID,ISNULL(TSE.FSRCSTOCKLOCID,0),TSE.FSRCSTOCKSTATUSID ");
            sbSql.AppendLine(" ,TSE.FKEEPERTYPEOUTID,TSE.FKEEPEROUTID,TSE.FSRCPRODUCEDATE,TSE.FSRCEXPIRYDATE,TSE.FSRCBOMID,");
            sbSql.AppendLine(this.FFullDate);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Writes 'B' bills on the receiving side: destination stock, location and lot, entry
        /// owner, and unchanged comFilter. Quantities are negated after path loss is added, as in
        /// the 'A' query.
        /// </summary>
        private void GetVBSubDateSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.SelListFieldSql());
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            sbSql.AppendLine(" 0-ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            //日期
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID ,TSE.FKEEPERID ,TSE.FPRODUCEDATE ,TSE.FEXPIRYDATE ,TSE.FBOMID,");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFERIN"));
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调入单", "004021030005497", SubSystemType.SCM)));
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");
            sbSql.AppendLine(" 0-TSE.FBASEQTY-TSET.FBASEPATHLOSSQTY AS FBASEINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            sbSql.AppendLine(" 0-TSE.FSECQTY-TSET.FSECPATHLOSSQTY AS FSECINQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTQTY, ");
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sbSql.AppendLine(" 0 AS FSECOUTQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}"
                                                , Context.UserLocale.LCID));
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_T TSET ON TSE.FENTRYID=TSET.FENTRYID");
            
             // Unlike the 'A' query, the material join comes from the base helper and the selected
             // material is FMATERIALID.
             this.LinkMaterialTable(sbSql);

            if (this.FilterIncludeStock())
            {
                sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qzDateFilter);
            // comFilter is used as given, because these rows keep the receiving-side organization
            // and owner columns.
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY ='B' ");
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TRANSFERIN");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 查询期初数据集sql语句
        /// </summary>
        /// <param name="lstSql">单据行insert into 语句数组</param>
        private void GetVBSubQcDataSql(List<SqlObject> lstSql)
        {
            //基本数据
            StringBuilder sbSql = new StringBuilder();
            // Opening balances for 'B' bills: receiving-side columns with negated quantities,
            // summed under qcDateFilter.
            sbSql.AppendLine(this.GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(this.QCSelListFieldSql());
            //日期
            sbSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            sbSql.AppendLine(" SUM(0-TSE.FBASEQTY-TSET.FBASEPATHLOSSQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(0-TSE.FSECQTY-TSET.FSECPATHLOSSQTY) AS FSECQCQTY ");
            sbSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID");
            sbSql.AppendLine(" INNER JOIN " + "T_STK_STKTRANSFERINENTRY_T TSET ON TSE.FENTRYID=TSET.FENTRYID");
            
            
             this.LinkMaterialTable(sbSql);

            if (this.FilterIncludeStock())
            {
                sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            //查询条件
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            sbSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY ='B' ");
            sbSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TRANSFERIN");
            //分组
            sbSql.AppendLine(string.Format(" GROUP BY {0},{1},{2},TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ", this.FFullStockOrgId, this.FFullOwnerType, this.FFullOwnerId));
            sbSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FDESTSTOCKID,ISNULL(TSE.FDESTSTOCKLOCID,0),TSE.FSRCSTOCKSTATUSID ");
            sbSql.AppendLine(" ,TSE.FKEEPERTYPEID, TSE.FKEEPERID, TSE.FPRODUCEDATE, TSE.FEXPIRYDATE, TSE.FBOMID,");
            sbSql.AppendLine(this.FFullDate);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        #region 需要单独处理的字段定义
        #region 调出信息
        //调出库存组织
        private string FOutStockOrgId = "TS.FSTOCKOUTORGID";
        //调出货主
        private string FOutOwnerId = "TSE.FOWNEROUTID";
        /// <summary>
        /// The out-side expressions take the organization from header TS and the owner type and id
        /// from entry TSE. InitialFullField formats them into selListFieldOutSql, and the 'A'
        /// queries put them into comFilter and GROUP BY, so they must keep using the TS and TSE
        /// aliases.
        /// </summary>
        private string FoutOwnerType = "TSE.FOWNERTYPEOUTID";
        #endregion
        #region sql
        //查询表头附加出库库存组织笖出库货主的select字段（vmi时使用）
        private string selListFieldOutSql = "";
        #endregion
        #endregion
    }
}
