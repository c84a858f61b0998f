/*
 * Builds two INSERT ... SELECT statements over T_PRD_RETURNMTRL, its entry table TSE and the _A
 * table TSEA, and appends them to the caller's list. GetFullSql emits one detail row per entry
 * passing qzDateFilter and comFilter. These rows are marked 'O' but carry negated quantity and
 * amount, so a return reduces the issued totals. GetQcDataSql then sums entries passing
 * qcDateFilter into grouped opening rows with positive quantities, which add back to the balance.
 * Shared columns, joins, the date expression and the filters come from base-class members.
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
    public class PrdReturnMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // Base defaults run first; FEntryTable is then set to the return entry table.
            base.InitialFullField();
            this.FEntryTable = "T_PRD_RETURNMTRLENTRY";
        }

        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertSql());
            SBuilder.AppendLine(" SELECT ");
            // The comma on the next line continues SelListFieldSql's output. Columns map by
            // position to the statement from GetInsertSql.
            SBuilder.AppendLine(SelListFieldSql());
            // Detail rows get FORDERBY 0, opening rows get -200.
            SBuilder.AppendLine(" ,0 AS FORDERBY, ");
            // Returns sit in the out columns with negative values instead of in the in columns.
            SBuilder.AppendLine(" 'O' AS FSTOCKIO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // Only the amount is negated and the price stays positive. For example, 3 units
            // returned at price 2 with amount 6 give FIOPRICE 2, FIOAMOUNT -6 and FBASEOUTQTY -3.
            SBuilder.AppendLine(" 0-ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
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
            // These five unaliased expressions map to their target columns by position.
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            SBuilder.AppendLine(String.Format(" '{0}' AS FFORMID, ", "PRD_ReturnMtrl"));
            // The localized bill name is resolved for the current user and inlined as a literal.
            SBuilder.AppendLine(String.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("生产退料单", "004021030005437", SubSystemType.SCM)));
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
            // The base quantity comes from TSEA and the secondary quantity from TSE; both are
            // negated so they offset issued quantities.
            SBuilder.AppendLine(" (0-TSEA.FBASESTOCKQTY) AS FBASEOUTQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            SBuilder.AppendLine(" (0-TSE.FSECSTOCKQTY) AS FSECOUTQTY ");
            SBuilder.AppendLine(" FROM T_PRD_RETURNMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");
            // The LEFT JOIN keeps entries without a source bill type, giving NULL FSRCBILLTYPE.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // This INNER JOIN drops any entry that has no _A row, in both the detail and the
            // opening query.
            SBuilder.AppendLine(" INNER JOIN T_PRD_RETURNMTRLENTRY_A TSEA ON TSE.FENTRYID=TSEA.FENTRYID ");
            // A fixed locale id applies when there is no context. A missing note row yields NULL
            // FNOTES.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_PRD_RETURNMTRLENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            // Detail rows use qzDateFilter; opening rows use qcDateFilter.
            SBuilder.AppendLine(this.qzDateFilter);
            // The parentheses keep comFilter's ORs inside the AND.
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // No parameters are passed; all values are in the text.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
            // The opening statement is added after the detail statement.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            // Collapses return entries into one row per group from GetGroupbyQcSql, with summed
            // quantities only.
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertQcSql());
            SBuilder.AppendLine(" SELECT ");
            SBuilder.AppendLine(this.QCSelListFieldSql());
            SBuilder.AppendLine(String.Format(" ,{0} AS FDATE, ", this.FFullDate));
            SBuilder.AppendLine(" -200 AS FORDERBY, ");
            // The 'I' marker matches the positive sums: returned material adds to the opening
            // balance.
            SBuilder.AppendLine(" 'I' AS FSTOCKIO, ");
            SBuilder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            SBuilder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Summed without negation. For example, returns of 3 and 1 base units in one group
            // give FBASEQCQTY 4, the mirror of the negated detail columns.
            SBuilder.AppendLine(" SUM(TSEA.FBASESTOCKQTY) AS FBASEQCQTY, ");
            SBuilder.AppendLine(" SUM(TSE.FSECSTOCKQTY) AS FSECQCQTY ");
            SBuilder.AppendLine(" FROM T_PRD_RETURNMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_RETURNMTRLENTRY_A TSEA ON TSE.FENTRYID=TSEA.FENTRYID ");
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            SBuilder.AppendLine(this.qcDateFilter);
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            // The grouping must cover every non-aggregated column selected above, including FDATE
            // and the columns from QCSelListFieldSql.
            SBuilder.AppendLine(GetGroupbyQcSql());
            // An empty parameter list is passed because the statement is fully inlined.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
        }
    }
}
