/*
 * Builds two INSERT ... SELECT statements over T_PRD_PICKMTRL, its entry table TSE and the _A
 * table aliased TSED, and appends them to the caller's list. InitialFullField redirects the owner
 * columns to TSED, so both queries must join that alias. GetFullSql emits one detail row per entry
 * passing qzDateFilter and comFilter, marked 'O' with quantities in the out columns. GetQcDataSql
 * then sums entries passing qcDateFilter into negated opening rows. This class writes its own
 * GROUP BY that includes the TSED owner and keeper columns.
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
    public class PrdPickMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // Base defaults come first; the owner and entry-table fields below then override them.
            base.InitialFullField();
            // Owner type and owner id are read from the TSED alias instead of the base default.
            // Both queries below join T_PRD_PICKMTRLDATA_A as TSED so these expressions resolve.
            this.FFullOwnerType = "TSED.FOWNERTYPEID";
            this.FFullOwnerId = "TSED.FOWNERID";
            this.FEntryTable = "T_PRD_PICKMTRLDATA";
        }

        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertSql());
            SBuilder.AppendLine(" SELECT ");
            // The comma on the next line continues SelListFieldSql's output. Columns map by
            // position to the statement from GetInsertSql, so keep both in the same order.
            SBuilder.AppendLine(SelListFieldSql());
            // Detail rows get FORDERBY 0, above the -200 used for opening rows.
            SBuilder.AppendLine(" ,0 AS FORDERBY, ");
            // Picks are outflows: quantities fill the out columns, and opening and in columns are
            // zero.
            SBuilder.AppendLine(" 'O' AS FSTOCKIO, ");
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
            // The keeper type and keeper come from TSED, the same table as the owner. These five
            // expressions have no aliases and map by position.
            SBuilder.AppendLine(" TSED.FKEEPERTYPEID,TSED.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            SBuilder.AppendLine(String.Format(" '{0}' AS FFORMID, ", "PRD_PickMtrl"));
            // The localized bill name is resolved for the current user and inlined as a quoted
            // literal.
            SBuilder.AppendLine(String.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("生产领料单", "004021030005434", SubSystemType.SCM)));
            SBuilder.AppendLine(" TS.FID AS FBILLID, ");
            SBuilder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            SBuilder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            SBuilder.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            SBuilder.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            SBuilder.AppendLine(" ' ' AS FCUSTID, ");
            SBuilder.AppendLine(" ' ' AS FRECDEPTID, ");
            SBuilder.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            SBuilder.AppendLine(" 0 AS FBASEQCQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEQCPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECQCQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEINQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEINPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECINQTY, ");
            // The base quantity is read from TSED, while the secondary quantity on FSECOUTQTY is
            // read from TSE.
            SBuilder.AppendLine(" TSED.FBASESTOCKACTUALQTY AS FBASEOUTQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            SBuilder.AppendLine(" TSE.FSECACTUALQTY AS FSECOUTQTY ");
            SBuilder.AppendLine(" FROM T_PRD_PICKMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");
            // The LEFT JOIN keeps entries with no source bill type, leaving FSRCBILLTYPE NULL.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // This INNER JOIN matches on FENTRYID only. An entry with no _A row is dropped, and
            // that also removes it from the owner and keeper columns.
            SBuilder.AppendLine(" INNER JOIN T_PRD_PICKMTRLDATA_A TSED ON TSED.FENTRYID = TSE.FENTRYID ");
            // A fixed locale id is used when there is no context. A missing note row leaves FNOTES
            // NULL.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_PRD_PICKMTRLDATA_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            // Detail rows are selected by qzDateFilter; the opening statement uses qcDateFilter.
            SBuilder.AppendLine(this.qzDateFilter);
            // The parentheses stop ORs inside comFilter from escaping the AND.
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // An empty parameter list is passed because everything is inlined.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
            // The detail statement is queued first, then the opening statement.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            // Collapses pick entries into grouped opening rows, using the explicit GROUP BY below.
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertQcSql());
            SBuilder.AppendLine(" SELECT ");
            SBuilder.AppendLine(this.QCSelListFieldSql());
            SBuilder.AppendLine(String.Format(" ,{0} AS FDATE, ", this.FFullDate));
            SBuilder.AppendLine(" -200 AS FORDERBY, ");
            // Opening rows are marked 'I'; the negative sums carry the outflow.
            SBuilder.AppendLine(" 'I' AS FSTOCKIO, ");
            SBuilder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            SBuilder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            SBuilder.AppendLine(" TSED.FKEEPERTYPEID,TSED.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Negating before summing makes picks reduce the opening balance. For example, picks
            // of 6 and 2 base units in one group give FBASEQCQTY -8.
            SBuilder.AppendLine(" SUM(0-TSED.FBASESTOCKACTUALQTY) AS FBASEQCQTY, ");
            SBuilder.AppendLine(" SUM(0-TSE.FSECACTUALQTY) AS FSECQCQTY ");
            SBuilder.AppendLine(" FROM T_PRD_PICKMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_PICKMTRLDATA_A TSED ON TSED.FENTRYID = TSE.FENTRYID ");
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            SBuilder.AppendLine(this.qcDateFilter);
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // The group list is written out here so it uses the TSED owner and keeper columns. It
            // ends with a comma because FFullDate, the expression selected as FDATE, is appended
            // on the next line to complete it.
            SBuilder.AppendLine(
"GROUP BY TS.FSTOCKORGID,TSED.FOWNERTYPEID,TSED.FOWNERID,TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0),\r\n                ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID,TSED.FKEEPERTYPEID\r\n                ,TSED.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Without this the GROUP BY would end in a dangling comma, and FDATE would be an
            // ungrouped column.
            SBuilder.AppendLine(this.FFullDate);

            // No parameters are passed; the statement text is complete.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
        }
    }
}
