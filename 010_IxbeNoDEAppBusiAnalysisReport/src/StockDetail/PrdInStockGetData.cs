/*
 * Builds two INSERT ... SELECT statements over T_PRD_INSTOCK and T_PRD_INSTOCKENTRY and appends
 * them to the caller's list. GetFullSql emits one detail row per entry passing qzDateFilter and
 * comFilter, marked 'I' with the real quantity in the in columns. It then calls GetQcDataSql,
 * which sums entries passing qcDateFilter into grouped opening rows with positive quantities.
 * Shared column lists, joins, the date expression and the filters come from base-class members.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    public class PrdInStockGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // Base defaults run first, then FEntryTable is set to the entry table used by both
            // statements below.
            base.InitialFullField();
            this.FEntryTable = "T_PRD_INSTOCKENTRY";
        }

        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertSql());
            SBuilder.AppendLine(" SELECT ");
            // The comma on the next line continues SelListFieldSql's output. Columns map by
            // position to the statement from GetInsertSql, so the order here must stay aligned
            // with it.
            SBuilder.AppendLine(SelListFieldSql());
            // Detail rows get FORDERBY 0, above the -200 given to opening rows.
            SBuilder.AppendLine(" ,0 AS FORDERBY, ");
            // Receipts are inflows: quantities land in the in columns, and opening and out columns
            // are zero.
            SBuilder.AppendLine(" 'I' AS FSTOCKIO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            SBuilder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            SBuilder.AppendLine(" ISNULL(TS.FCURRID,0) AS FCURRID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            SBuilder.AppendLine(String.Format(" {0} AS FDATE, ", this.FFullDate));
            SBuilder.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            SBuilder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            SBuilder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            SBuilder.AppendLine(" TSE.FWORKSHOPID AS FDEPARTMENTID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            SBuilder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // These five unaliased expressions reach their target columns purely by position.
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            SBuilder.AppendLine(String.Format(" '{0}' AS FFORMID, ", "PRD_INSTOCK"));
            // The bill name is resolved from resources for the current user while building the SQL
            // and inlined as a literal.
            SBuilder.AppendLine(String.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("生产入库单", "004021030005431", SubSystemType.SCM)));
            SBuilder.AppendLine(" TS.FID AS FBILLID, ");
            SBuilder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            SBuilder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            SBuilder.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            SBuilder.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            SBuilder.AppendLine(" ' ' AS FCUSTID, ");
            SBuilder.AppendLine(" ' ' AS FRECDEPTID, ");
            SBuilder.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            // The note comes from the localized entry table's FMEMO; it is NULL when no row exists
            // for the locale.
            SBuilder.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            SBuilder.AppendLine(" 0 AS FBASEQCQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEQCPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECQCQTY, ");
            // Real quantity is read straight from the entry table, so no quantity side table is
            // joined here.
            SBuilder.AppendLine(" TSE.FBASEREALQTY AS FBASEINQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEINPRICE, ");
            SBuilder.AppendLine(" TSE.FSECREALQTY AS FSECINQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEOUTQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECOUTQTY ");
            SBuilder.AppendLine(" FROM T_PRD_INSTOCK TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // The LEFT JOIN keeps entries without a source bill type, giving a NULL FSRCBILLTYPE.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // A fixed locale id stands in when there is no context, so the note join still has a
            // locale to match.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_PRD_INSTOCKENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            // The detail statement uses qzDateFilter and the opening statement uses qcDateFilter,
            // so each picks entries by its own date condition.
            SBuilder.AppendLine(this.qzDateFilter);
            // Wrapping comFilter in parentheses keeps its internal ORs inside the AND.
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // No SQL parameters are passed; all values are already in the text.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
            // The opening statement is queued after the detail statement.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            // Collapses receipt entries into one row per group from GetGroupbyQcSql, carrying only
            // the summed quantities.
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertQcSql());
            SBuilder.AppendLine(" SELECT ");
            SBuilder.AppendLine(this.QCSelListFieldSql());
            SBuilder.AppendLine(String.Format(" ,{0} AS FDATE, ", this.FFullDate));
            SBuilder.AppendLine(" -200 AS FORDERBY, ");
            // Receipts add to stock, so the 'I' marker and the positive sums agree.
            SBuilder.AppendLine(" 'I' AS FSTOCKIO, ");
            SBuilder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            SBuilder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Quantities are summed as stored. For example, receipts of 10 and 4 base units in one
            // group give FBASEQCQTY 14.
            SBuilder.AppendLine(" SUM(TSE.FBASEREALQTY) AS FBASEQCQTY, ");
            SBuilder.AppendLine(" SUM(TSE.FSECREALQTY) AS FSECQCQTY ");
            SBuilder.AppendLine(" FROM T_PRD_INSTOCK TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_INSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            SBuilder.AppendLine(this.qcDateFilter);
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // The GROUP BY must list every non-aggregated column selected above, including FDATE
            // and the columns from QCSelListFieldSql.
            SBuilder.AppendLine(GetGroupbyQcSql());

            // No parameters are passed; the statement is self-contained text.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
        }
    }
}
