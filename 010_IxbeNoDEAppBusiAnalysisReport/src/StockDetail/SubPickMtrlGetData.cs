/*
 * Builds the SQL that loads outsourcing pick-material bills into the stock detail report's work
 * tables. It follows the same two-statement pattern as SubFeedMtrlGetData: a per-entry INSERT ...
 * SELECT for the period, then a grouped opening-balance statement. Unlike that class, it reads
 * price, amount, keeper and owner from T_SUB_PICKMTRLDATA_A (alias TSEQ) and keeps quantities on
 * the entry table TSE. InitialFullField points the owner fields at TSEQ, and the opening query
 * rewrites the inherited GROUP BY text so its keeper and owner columns also name TSEQ.
 */
using System;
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
    /// 委外领料单——报表取数类
    /// </summary>
    public class SubPickMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base defaults run first, so the owner fields and entry table set below override
            // whatever the base assigns.
            base.InitialFullField();
            //生产过程 必备
            this.FFullOwnerType = "TSEQ.FOWNERTYPEID";
            // Both owner expressions name TSEQ, the alias of T_SUB_PICKMTRLDATA_A. Any SQL built
            // from them depends on that table being joined under that alias.
            this.FFullOwnerId = "TSEQ.FOWNERID";
            //分录表名
            this.FEntryTable = "T_SUB_PICKMTRLDATA";
        }

        /// <summary>
        /// 获取期间发生数数据Sql
        /// </summary>
        /// <returns></returns>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // All values are concatenated into the text, so the SqlObject gets an empty parameter
            // list.
            StringBuilder bldSql = new StringBuilder();
            // INSERT ... SELECT is positional, so the select list must keep the order of the
            // columns GetInsertSql returns.
            bldSql.AppendLine(this.GetInsertSql());
            bldSql.AppendLine(" SELECT ");
            bldSql.AppendLine(SelListFieldSql());
            bldSql.AppendLine(" ,0 AS FORDERBY, ");
            bldSql.AppendLine(" 'O' AS FSTOCKIO, ");
            // Price and amount come from TSEQ rather than from the entry row.
            bldSql.AppendLine(" ISNULL(TSEQ.FPRICE,0) AS FIOPRICE, ");
            bldSql.AppendLine(" ISNULL(TSEQ.FAMOUNT,0) AS FIOAMOUNT, ");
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
            // The keeper columns come from TSEQ, while production date, expiry date and BOM stay
            // on TSE. These five unaliased columns land by position.
            bldSql.AppendLine(" TSEQ.FKEEPERTYPEID,TSEQ.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            bldSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SUB_PickMtrl"));
            bldSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("委外领料单", "004021030005506", SubSystemType.SCM)));
            bldSql.AppendLine(" TS.FID AS FBILLID, ");
            bldSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            bldSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            bldSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            bldSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            bldSql.AppendLine(" ' ' AS FCUSTID, ");
            bldSql.AppendLine(" ' ' AS FRECDEPTID, ");
            bldSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            bldSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            bldSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            bldSql.AppendLine(" 0 AS FBASEQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            bldSql.AppendLine(" 0 AS FSECQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINPRICE, ");
            bldSql.AppendLine(" 0 AS FSECINQTY, ");
            // The out quantity is taken unchanged from the entry, so picking 10 base units shows
            // FBASEOUTQTY 10.
            bldSql.AppendLine(" TSE.FBASESTOCKACTUALQTY AS FBASEOUTQTY, ");
            bldSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            bldSql.AppendLine(" TSE.FSECACTUALQTY AS FSECOUTQTY ");
            bldSql.AppendLine(" FROM T_SUB_PICKMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");
            bldSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // TSEQ is an inner join on FID and FENTRYID, so any entry without a row in
            // T_SUB_PICKMTRLDATA_A drops out of the report.
            bldSql.AppendLine(" INNER JOIN T_SUB_PICKMTRLDATA_A TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            // The literal locale id is used only when Context is null.
            bldSql.AppendLine(string.Format(" LEFT JOIN T_SUB_PICKMTRLDATA_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            // The period filter comes first, and the common filter is parenthesised so its own ORs
            // stay inside it.
            bldSql.AppendLine(this.qzDateFilter);
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
            // The opening-balance statement is appended after the period statement.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Sums quantities of pick entries that qcDateFilter places before the period, one opening
        /// row per group.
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
            bldSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            bldSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            bldSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            bldSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // The keeper columns are selected from TSEQ here, so the GROUP BY built below must
            // name TSEQ too.
            bldSql.AppendLine(" TSEQ.FKEEPERTYPEID,TSEQ.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Picks issued before the period reduce the opening balance, so quantities are
            // negated: picks of 10 and 2 give FBASEQCQTY = -12.
            bldSql.AppendLine(" SUM(0-TSE.FBASESTOCKACTUALQTY) AS FBASEQCQTY, ");
            bldSql.AppendLine(" SUM(0-TSE.FSECACTUALQTY) AS FSECQCQTY ");
            bldSql.AppendLine(" FROM T_SUB_PICKMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_PICKMTRLDATA TSE ON TSE.FID=TS.FID ");
            bldSql.AppendLine(" INNER JOIN T_SUB_PICKMTRLDATA_A TSEQ ON TSE.FID=TSEQ.FID AND TSE.FENTRYID=TSEQ.FENTRYID ");
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            bldSql.AppendLine(this.qcDateFilter);
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // The inherited GROUP BY text names TSE keeper and owner columns. Plain string
            // replacements swap them to TSEQ so the grouping matches the select list and the owner
            // fields set in InitialFullField. Each pattern must match the base text exactly,
            // commas included, or the TSE column is left in place.
            bldSql.AppendLine(GetGroupbyQcSql().Replace(",TSE.FKEEPERTYPEID,", ",TSEQ.FKEEPERTYPEID,").Replace("TSE.FKEEPERID,", "TSEQ.FKEEPERID,").Replace(",TSE.FOWNERTYPEID,", ",TSEQ.FOWNERTYPEID,").Replace(",TSE.FOWNERID,", ",TSEQ.FOWNERID,"));
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
