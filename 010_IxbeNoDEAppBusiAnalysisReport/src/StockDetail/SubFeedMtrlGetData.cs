/*
 * Builds the SQL that loads outsourcing feed-material bills into the stock detail report's work
 * tables, as two statements added in order to the caller's list. InitialFullField sets the entry
 * table name after the base defaults. GetFullSql then emits one INSERT ... SELECT that writes each
 * entry inside the period as an outbound row, and calls GetQcDataSql for a grouped opening-balance
 * statement over entries before the period. Both statements join the header, entry and quantity
 * tables, add the inherited material and stock joins, and read qzDateFilter, qcDateFilter and
 * comFilter as they stand when GetFullSql runs.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 委外补料单——报表取数类
    /// </summary>
    public class SubFeedMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base defaults run first, so the entry table assigned next is the value left in
            // place whatever the base sets.
            base.InitialFullField();
            //分录表名
            this.FEntryTable = "T_SUB_FEEDMTRLENTRY";
        }

        /// <summary>
        /// 获取期间发生数数据Sql
        /// </summary>
        /// <returns></returns>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Every value is written straight into the SQL text, which is why the SqlObject added
            // below carries an empty parameter list.
            StringBuilder bldSql = new StringBuilder();
            // INSERT ... SELECT matches columns by position, so each item of the select list below
            // must follow the order of the column list GetInsertSql returns.
            bldSql.AppendLine(this.GetInsertSql());
            bldSql.AppendLine(" SELECT ");
            bldSql.AppendLine(SelListFieldSql());
            bldSql.AppendLine(" ,0 AS FORDERBY, ");
            // Feed entries in the period are outbound rows: quantity goes to the out columns,
            // while the in and opening columns are zero.
            bldSql.AppendLine(" 'O' AS FSTOCKIO, ");
            bldSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            bldSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            bldSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            bldSql.AppendLine(" ISNULL(TS.FCURRID,0) AS FCURRID, ");
            bldSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            bldSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            bldSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            bldSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            bldSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            bldSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            bldSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            bldSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // These five columns have no alias and reach the target column only by their position.
            bldSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            bldSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SUB_FEEDMTRL"));
            bldSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("委外补料单", "004021030005503", SubSystemType.SCM)));
            bldSql.AppendLine(" TS.FID AS FBILLID, ");
            bldSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            bldSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            bldSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            bldSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            bldSql.AppendLine(" ' ' AS FCUSTID, ");
            bldSql.AppendLine(" ' ' AS FRECDEPTID, ");
            bldSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            bldSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            bldSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            bldSql.AppendLine(" 0 AS FBASEQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            bldSql.AppendLine(" 0 AS FSECQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINPRICE, ");
            bldSql.AppendLine(" 0 AS FSECINQTY, ");
            // Out quantities come from the quantity table TSEQ, which is joined on both FID and
            // FENTRYID so each entry meets only its own quantity row.
            bldSql.AppendLine(" TSEQ.FBASESTOCKACTUALQTY AS FBASEOUTQTY, ");
            bldSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            bldSql.AppendLine(" TSEQ.FSECACTUALQTY AS FSECOUTQTY ");
            bldSql.AppendLine(" FROM T_SUB_FEEDMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_FEEDMTRLENTRY TSE ON TSE.FID=TS.FID ");
            // Left joins keep entries that have no source bill type or no memo in the user's
            // locale; FSRCBILLTYPE and FNOTES are then NULL.
            bldSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            bldSql.AppendLine(" INNER JOIN T_SUB_FEEDMTRLENTRY_Q TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            // The literal locale id is used when Context is null, otherwise the user's LCID.
            bldSql.AppendLine(string.Format(" LEFT JOIN T_SUB_FEEDMTRLENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            // qzDateFilter limits this statement to the period, and the common filter is wrapped
            // in parentheses so an OR inside it cannot escape the AND with the date condition.
            bldSql.AppendLine(this.qzDateFilter);
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
            // The opening-balance statement is added after the period statement, so this class
            // appends two entries to lstSql.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Sums quantities of feed entries that qcDateFilter places before the period into one
        /// opening row per group of GetGroupbyQcSql.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder bldSql = new StringBuilder();
            bldSql.AppendLine(GetInsertQcSql());
            bldSql.AppendLine(" SELECT ");
            bldSql.AppendLine(QCSelListFieldSql());
            bldSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));
            bldSql.AppendLine(" -200 AS FORDERBY, ");
            bldSql.AppendLine(" 'I' AS FSTOCKIO, ");
            bldSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            bldSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            bldSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            bldSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            bldSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            bldSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            bldSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            bldSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Feeds issued before the period lower the opening balance, so quantities are negated
            // before summing: entries of 5 and 3 in one group give FBASEQCQTY = -8. The 'I' marker
            // and FORDERBY -200 set these rows apart from the 0 used on period rows.
            bldSql.AppendLine(" SUM(0-TSEQ.FBASESTOCKACTUALQTY) AS FBASEQCQTY, ");
            bldSql.AppendLine(" SUM(0-TSEQ.FSECACTUALQTY) AS FSECQCQTY ");
            bldSql.AppendLine(" FROM T_SUB_FEEDMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_FEEDMTRLENTRY TSE ON TSE.FID=TS.FID ");
            bldSql.AppendLine(" INNER JOIN T_SUB_FEEDMTRLENTRY_Q TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            bldSql.AppendLine(this.qcDateFilter);
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // The GROUP BY must cover every non-aggregated column selected above, including the
            // TSE keeper columns.
            bldSql.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
