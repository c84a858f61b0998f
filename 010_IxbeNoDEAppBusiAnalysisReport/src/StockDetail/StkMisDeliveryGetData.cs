/*
 * Builds the two SQL statements that feed the stock detail report from miscellaneous delivery
 * bills (T_STK_MISDELIVERY and its entry table). GetFullSql first adds a per-entry detail query
 * filtered by qzDateFilter. It then calls GetQcDataSql, which adds an aggregated opening-balance
 * query filtered by qcDateFilter, so the caller's list holds both in that order. Both queries
 * reuse the base class's select-list prefix, date expression, shared filter and material and stock
 * joins. The header's FSTOCKDIRECT sets the quantity signs: 'GENERAL' counts as a normal outbound
 * movement, and any other value reverses it.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    public class StkMisDeliveryGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base initialization runs first, so the entry table assigned on the next line
            // replaces any default it set instead of being overwritten by it.
            base.InitialFullField();
            FEntryTable = "T_STK_MISDELIVERYENTRY";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // If GetInsertSql opens an INSERT, SQL matches the SELECT columns by position, not by
            // alias. That makes the order of the expressions below significant, and it is also why
            // the unaliased keeper, date and BOM columns still reach their targets.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetInsertSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(SelListFieldSql());
            // The leading comma continues the list returned by SelListFieldSql. FORDERBY 0 marks
            // detail rows, while the opening-balance rows use -200.
            builder.AppendLine(" ,0 AS FORDERBY, ");
            builder.AppendLine(" 'O' AS FSTOCKIO, ");
            builder.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // The amount takes the same sign as the quantity while the price stays as stored. With
            // price 2, amount 10 and FSTOCKDIRECT other than 'GENERAL', the row carries FIOPRICE 2
            // and FIOAMOUNT -10.
            builder.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN ISNULL(TSE.FAMOUNT,0) ELSE 0-ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");
            builder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            builder.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            builder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            builder.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            builder.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            builder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            builder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            builder.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");
            builder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            builder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            builder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            builder.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_MisDelivery"));
            builder.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("其他出库单", "004021030005476", SubSystemType.SCM)));
            builder.AppendLine(" TS.FID AS FBILLID, ");
            builder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            builder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            builder.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            builder.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            builder.AppendLine(" ' ' AS FCUSTID, ");
            builder.AppendLine(" ' ' AS FRECDEPTID, ");
            builder.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FNOTE AS FNOTES, ");
            builder.AppendLine(" 0 AS FBASEQCQTY, ");
            builder.AppendLine(" 0 AS FBASEQCPRICE, ");
            builder.AppendLine(" 0 AS FSECQCQTY, ");
            builder.AppendLine(" 0 AS FBASEINQTY, ");
            builder.AppendLine(" 0 AS FBASEINPRICE, ");
            builder.AppendLine(" 0 AS FSECINQTY, ");
            // An entry of 5 base units yields FBASEOUTQTY 5 when the direction is 'GENERAL' and -5
            // otherwise, so a reversed bill lowers the outbound total instead of adding to it.
            builder.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END AS FBASEOUTQTY, ");
            builder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            builder.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END AS FSECOUTQTY ");
            builder.AppendLine(" FROM T_STK_MISDELIVERY TS ");
            builder.AppendLine(" INNER JOIN T_STK_MISDELIVERYENTRY TSE ON TSE.FID=TS.FID ");
            // The INNER JOIN to the _R table keeps only entries that have a matching row there.
            // The LEFT JOIN after it fetches the source bill type's name in the user's locale and
            // leaves FSRCBILLTYPE null when no name exists.
            builder.AppendLine(" INNER JOIN T_STK_MISDELIVERYENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            builder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            // The material and stock joins are appended after the bill tables and before WHERE,
            // since no join clause may follow the WHERE keyword.
            LinkMaterialTable(builder);
            LinkStockTable(builder);
            builder.AppendLine(" WHERE ");
            builder.AppendLine(qzDateFilter);
            // comFilter is wrapped in parentheses so any OR inside it stays grouped under the AND
            // with the date filter.
            builder.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // No parameters are passed, because every value, including the locale ID, is already
            // written into the SQL text.
            lstSql.Add(new SqlObject(builder.ToString(), new List<SqlParam>()));

            GetQcDataSql(lstSql);
        }


        /// <summary>
        /// Builds the opening-balance rows by summing entries that match qcDateFilter within each
        /// group. The signs are opposite to the detail query, since a 'GENERAL' outbound movement
        /// lowers stock. Example: 3 units 'GENERAL' and 1 unit reversed sum to -2.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetInsertQcSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(QCSelListFieldSql());
            // FFullDate and every other non-aggregated expression in this SELECT must be covered
            // by the GROUP BY that GetGroupbyQcSql appends, or the database rejects the query.
            builder.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            builder.AppendLine(" -200 AS FORDERBY, ");
            builder.AppendLine(" 'I' AS FSTOCKIO, ");
            builder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            builder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            builder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            builder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            builder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            builder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            builder.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FBASEQTY) ELSE TSE.FBASEQTY END) AS FBASEQCQTY, ");
            builder.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FSECQTY) ELSE TSE.FSECQTY END) AS FSECQCQTY ");
            builder.AppendLine(" FROM T_STK_MISDELIVERY TS ");
            // No _R join is made here, so entries count toward the balance whether or not they
            // have a source record.
            builder.AppendLine(" INNER JOIN T_STK_MISDELIVERYENTRY TSE ON TSE.FID=TS.FID ");
            LinkMaterialTable(builder);
            LinkStockTable(builder);
            builder.AppendLine(" WHERE ");
            builder.AppendLine(qcDateFilter);
            builder.AppendLine(string.Format(" AND ({0}) ", comFilter));
            builder.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new SqlObject(builder.ToString(), new List<SqlParam>()));
        }
    }
}
