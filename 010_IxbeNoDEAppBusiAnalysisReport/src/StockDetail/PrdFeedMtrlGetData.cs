/*
 * Builds two INSERT ... SELECT statements over T_PRD_FEEDMTRL and its entry tables and appends
 * them to the caller's list. GetFullSql emits one detail row per entry that passes qzDateFilter
 * and comFilter, marked 'O' with the actual stock quantity in the out columns. It then calls
 * GetQcDataSql, which sums entries passing qcDateFilter into grouped opening rows whose quantities
 * are negated. Select lists, material and stock joins, FFullDate and the filters come from
 * base-class members, so this class only supplies the feed-specific columns and tables.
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
    public class PrdFeedMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // Base defaults are applied first so the FEntryTable value set next is not overwritten
            // by them.
            base.InitialFullField();
            this.FEntryTable = "T_PRD_FEEDMTRLDATA";
        }

        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertSql());
            SBuilder.AppendLine(" SELECT ");
            // The leading comma on the next line continues the list SelListFieldSql returns. The
            // SELECT columns are matched by position to the statement from GetInsertSql, so adding
            // or reordering a column here needs a matching change there.
            SBuilder.AppendLine(SelListFieldSql());
            // Detail rows get FORDERBY 0. Opening rows from GetQcDataSql get -200, so they stay
            // apart from these rows and come first under an ascending sort on that column.
            SBuilder.AppendLine(" ,0 AS FORDERBY, ");
            // Feed entries are outflows: only the out columns carry quantities, and the opening
            // and in columns are zero.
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
            // These five expressions have no aliases and reach their target columns by position
            // alone.
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            SBuilder.AppendLine(String.Format(" '{0}' AS FFORMID, ", "PRD_FeedMtrl"));
            // The bill name is the localized resource text for the current user. It is resolved
            // while the SQL is built and inlined as a quoted literal.
            SBuilder.AppendLine(String.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("生产补料单", "004021030005428", SubSystemType.SCM)));
            SBuilder.AppendLine(" TS.FID AS FBILLID, ");
            SBuilder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            SBuilder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            SBuilder.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            SBuilder.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            SBuilder.AppendLine(" ' ' AS FCUSTID, ");
            SBuilder.AppendLine(" ' ' AS FRECDEPTID, ");
            SBuilder.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSEL.FDESCRIPTION AS FNOTES, ");
            SBuilder.AppendLine(" 0 AS FBASEQCQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEQCPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECQCQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEINQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEINPRICE, ");
            SBuilder.AppendLine(" 0 AS FSECINQTY, ");
            // Quantities come from the _Q table, so the INNER JOIN below drops any entry that has
            // no matching row there.
            SBuilder.AppendLine(" TSEQ.FBASESTOCKACTUALQTY AS FBASEOUTQTY, ");
            SBuilder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            SBuilder.AppendLine(" TSEQ.FSECACTUALQTY AS FSECOUTQTY ");
            SBuilder.AppendLine(" FROM T_PRD_FEEDMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_FEEDMTRLDATA TSE ON TSE.FID=TS.FID ");
            // The LEFT JOIN keeps entries that have no source bill type; FSRCBILLTYPE is then
            // NULL.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            SBuilder.AppendLine(" INNER JOIN T_PRD_FEEDMTRLDATA_Q TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            // The note text is matched on the user's locale, with a fixed locale id when there is
            // no context. A missing localized row leaves FNOTES NULL instead of dropping the
            // entry.
            SBuilder.AppendLine(string.Format(" LEFT JOIN T_PRD_FEEDMTRLDATA_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            // Detail rows use qzDateFilter while the opening query uses qcDateFilter, so the same
            // entries are split between the two statements by different date conditions.
            SBuilder.AppendLine(this.qzDateFilter);
            // The parentheses stop an OR inside comFilter from escaping the AND with the date
            // condition.
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // An empty parameter list is passed because every value is inlined into the SQL text.
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
            // The detail statement is added to lstSql before the opening statement.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            // Collapses matching entries into one row per group defined by GetGroupbyQcSql, with
            // summed quantities and no bill, price or note columns.
            StringBuilder SBuilder = new StringBuilder();
            SBuilder.AppendLine(GetInsertQcSql());
            SBuilder.AppendLine(" SELECT ");
            SBuilder.AppendLine(this.QCSelListFieldSql());
            SBuilder.AppendLine(String.Format(" ,{0} AS FDATE, ", this.FFullDate));
            SBuilder.AppendLine(" -200 AS FORDERBY, ");
            // Opening rows are always marked 'I'; the direction is carried by the sign of the
            // summed quantity instead.
            SBuilder.AppendLine(" 'I' AS FSTOCKIO, ");
            SBuilder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            SBuilder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            SBuilder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            SBuilder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            SBuilder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            SBuilder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Negating before summing turns issued quantity into a reduction of the opening
            // balance. For example, entries of 5 and 3 base units in one group give FBASEQCQTY -8.
            SBuilder.AppendLine(" SUM(0-TSEQ.FBASESTOCKACTUALQTY) AS FBASEQCQTY, ");
            SBuilder.AppendLine(" SUM(0-TSEQ.FSECACTUALQTY) AS FSECQCQTY ");
            SBuilder.AppendLine(" FROM T_PRD_FEEDMTRL TS ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_FEEDMTRLDATA TSE ON TSE.FID=TS.FID ");
            SBuilder.AppendLine(" INNER JOIN T_PRD_FEEDMTRLDATA_Q TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            this.LinkMaterialTable(SBuilder);
            this.LinkStockTable(SBuilder);
            SBuilder.AppendLine(" WHERE ");
            SBuilder.AppendLine(this.qcDateFilter);
            SBuilder.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // The grouping has to cover every non-aggregated expression in the select list,
            // including those from QCSelListFieldSql and the FDATE expression.
            SBuilder.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new Kingdee.BOS.App.Data.SqlObject(SBuilder.ToString(), new List<SqlParam>()));
        }
    }
}
