/*
 * Builds the SQL that loads outsourcing return-material bills into the stock detail report's work
 * tables. It adds a per-entry period INSERT ... SELECT and then a grouped opening-balance
 * statement to the caller's list, in that order. Returns are reported as negative outbound rows
 * rather than as inbound ones, and their opening contribution is a positive sum. Source bill
 * number, source type and MTO number are read from T_SUB_RETURNMTRLENTRY_A (alias TSEA), so the
 * common filter and the inherited GROUP BY text are rewritten from TSE.FMTONO to TSEA.FMTONO
 * before use.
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
    /// 委外退料单——报表取数类
    /// </summary>
    public class SubReturnMtrlGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base defaults run first, so the entry table set next is the one that stays.
            base.InitialFullField();
            //分录表名
            this.FEntryTable = "T_SUB_RETURNMTRLENTRY";
        }

        /// <summary>
        /// 获取期间发生数数据Sql
        /// </summary>
        /// <returns></returns>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Values are written into the SQL text, so no parameters are passed with it.
            StringBuilder bldSql = new StringBuilder();
            // The select list must keep the column order of GetInsertSql, because INSERT ...
            // SELECT matches by position.
            bldSql.AppendLine(this.GetInsertSql());
            bldSql.AppendLine(" SELECT ");
            bldSql.AppendLine(SelListFieldSql());
            bldSql.AppendLine(" ,0 AS FORDERBY, ");
            // Rows keep the 'O' marker. The return is expressed by negating amount and quantities
            // below, while FIOPRICE keeps its sign.
            bldSql.AppendLine(" 'O' AS FSTOCKIO, ");
            bldSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // The amount is negated: a return worth 200 is stored as -200.
            bldSql.AppendLine(" 0-ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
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
            // These five unaliased columns are placed by position alone.
            bldSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            bldSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SUB_RETURNMTRL"));
            bldSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("委外退料单", "004021030005509", SubSystemType.SCM)));
            bldSql.AppendLine(" TS.FID AS FBILLID, ");
            bldSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            bldSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // The source bill number and MTO number come from TSEA, not from the entry row.
            bldSql.AppendLine(" TSEA.FSRCBILLNO FSRCBILLNO, ");
            bldSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            bldSql.AppendLine(" ' ' AS FCUSTID, ");
            bldSql.AppendLine(" ' ' AS FRECDEPTID, ");
            bldSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            bldSql.AppendLine(" ISNULL(TSEA.FMTONO, ' ') AS FMTONO, ");
            bldSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            bldSql.AppendLine(" 0 AS FBASEQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            bldSql.AppendLine(" 0 AS FSECQCQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINQTY, ");
            bldSql.AppendLine(" 0 AS FBASEINPRICE, ");
            bldSql.AppendLine(" 0 AS FSECINQTY, ");
            // Return quantities use FBASESTOCKQTY and FSECQTY, negated: a return of 4 base units
            // gives FBASEOUTQTY -4, which cuts the period's outflow.
            bldSql.AppendLine(" (0-TSE.FBASESTOCKQTY) AS FBASEOUTQTY, ");
            bldSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            bldSql.AppendLine(" (0-TSE.FSECQTY) AS FSECOUTQTY ");
            bldSql.AppendLine(" FROM T_SUB_RETURNMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");
            // TSEA is an inner join on FENTRYID alone, so any entry without an _A row is left out.
            bldSql.AppendLine(" INNER JOIN T_SUB_RETURNMTRLENTRY_A TSEA ON TSE.FENTRYID=TSEA.FENTRYID ");
            // The source bill type is looked up from TSEA.FSRCBILLTYPE in the user's locale, and
            // it stays NULL when no name exists.
            bldSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSEA.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // The literal locale id is used only when Context is null.
            bldSql.AppendLine(string.Format(" LEFT JOIN T_SUB_RETURNMTRLENTRY_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", this.Context == null ? "2052" : this.Context.UserLocale.LCID.ToString()));
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            bldSql.AppendLine(this.qzDateFilter);
            // comFilter names TSE.FMTONO, which this bill holds on TSEA. Replace rewrites every
            // occurrence of that text before the filter is wrapped in parentheses.
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FMTONO", "TSEA.FMTONO")));
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
            // The opening-balance statement follows the period statement in lstSql.
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Sums quantities of return entries that qcDateFilter places before the period into one
        /// opening row per group.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder bldSql = new StringBuilder();
            bldSql.AppendLine(GetInsertQcSql());
            bldSql.AppendLine(" SELECT ");
            bldSql.AppendLine(QCSelListFieldSql());
            bldSql.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));
            bldSql.AppendLine(" -200 AS FORDERBY, ");
            bldSql.AppendLine(" 'I' AS FSTOCKIO, ");
            bldSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            bldSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            bldSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            bldSql.AppendLine(" ISNULL(TSEA.FMTONO, ' ') AS FMTONO, ");
            bldSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            bldSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            bldSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            bldSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Returns made before the period add back to the opening balance, so the sum is
            // positive, the reverse of the feed and pick opening queries: returns of 4 and 6 give
            // FBASEQCQTY 10.
            bldSql.AppendLine(" SUM(TSE.FBASESTOCKQTY) AS FBASEQCQTY, ");
            bldSql.AppendLine(" SUM(TSE.FSECQTY) AS FSECQCQTY ");
            bldSql.AppendLine(" FROM T_SUB_RETURNMTRL TS ");
            bldSql.AppendLine(" INNER JOIN T_SUB_RETURNMTRLENTRY TSE ON TSE.FID=TS.FID ");
            bldSql.AppendLine(" INNER JOIN T_SUB_RETURNMTRLENTRY_A TSEA ON TSE.FENTRYID=TSEA.FENTRYID ");
            this.LinkMaterialTable(bldSql);
            this.LinkStockTable(bldSql);
            bldSql.AppendLine(" WHERE ");
            bldSql.AppendLine(this.qcDateFilter);
            bldSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FMTONO", "TSEA.FMTONO")));
            // The GROUP BY must name the same TSEA.FMTONO column that is selected above, so the
            // inherited text is rewritten the same way as the filter.
            bldSql.AppendLine(GetGroupbyQcSql().Replace("TSE.FMTONO", "TSEA.FMTONO"));
            lstSql.Add(new SqlObject(bldSql.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
