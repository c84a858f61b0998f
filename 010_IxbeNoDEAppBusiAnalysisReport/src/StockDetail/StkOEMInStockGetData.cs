/*
 * Produces the stock detail report's SQL for entrusted processing material receipt bills
 * (T_STK_OEMINSTOCK and its entry table). GetFullSql adds one inbound row per entry within
 * qzDateFilter. It then calls GetQcDataSql, which adds summed opening-balance quantities filtered
 * by qcDateFilter, so both statements land in the caller's list in that order. Both queries use
 * the base class's select-list prefix, date expression, shared filter and material and stock
 * joins. Price, amount, currency and department are written as constant 0, so these rows carry
 * quantities only.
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
    public class StkOEMInStockGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base setup runs before the entry table is assigned, so this assignment is the
            // one that stays.
            base.InitialFullField();
            FEntryTable = "T_STK_OEMINSTOCKENTRY";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder builder = new StringBuilder();
            // If GetInsertSql opens an INSERT, the SELECT columns below fill its targets by
            // position, so their order must be kept, including the unaliased keeper, date and BOM
            // columns.
            builder.AppendLine(GetInsertSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(SelListFieldSql());
            // The comma joins onto SelListFieldSql's list. The value 0 marks detail rows, against
            // -200 for the opening-balance rows.
            builder.AppendLine(" ,0 AS FORDERBY, ");
            builder.AppendLine(" 'I' AS FSTOCKIO, ");
            // These constant zeros mean receipt rows add nothing to the report's price or amount
            // columns.
            builder.AppendLine(" 0 AS FIOPRICE, ");
            builder.AppendLine(" 0 AS FIOAMOUNT, ");
            builder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            builder.AppendLine(" 0 AS FCURRID, ");
            builder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            builder.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            builder.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            builder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            builder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            builder.AppendLine(" 0 AS FDEPARTMENTID, ");
            builder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            builder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            builder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            builder.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_OEMInStock"));
            builder.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("受托加工材料入库单", "004021030005479", SubSystemType.SCM)));
            builder.AppendLine(" TS.FID AS FBILLID, ");
            builder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            builder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            builder.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            builder.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            builder.AppendLine(" ' ' AS FCUSTID, ");
            builder.AppendLine(" ' ' AS FRECDEPTID, ");
            builder.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FNOTE AS FNOTES, ");
            builder.AppendLine(" 0 AS FBASEQCQTY, ");
            builder.AppendLine(" 0 AS FBASEQCPRICE, ");
            builder.AppendLine(" 0 AS FSECQCQTY, ");
            // Quantities go into the inbound columns unchanged, and the outbound ones stay 0. For
            // example, an entry of 8 base units gives FBASEINQTY 8 and FBASEOUTQTY 0.
            builder.AppendLine(" FBASEQTY AS FBASEINQTY, ");
            builder.AppendLine(" 0 AS FBASEINPRICE, ");
            builder.AppendLine(" FSECQTY AS FSECINQTY, ");
            builder.AppendLine(" 0 AS FBASEOUTQTY, ");
            builder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            builder.AppendLine(" 0 AS FSECOUTQTY ");
            builder.AppendLine(" FROM T_STK_OEMINSTOCK TS ");
            builder.AppendLine(" INNER JOIN T_STK_OEMINSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // The INNER JOIN drops entries that have no _R row. The LEFT JOIN keeps entries whose
            // source bill type has no name in the user's locale, leaving FSRCBILLTYPE null.
            builder.AppendLine(" INNER JOIN T_STK_OEMINSTOCKENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            builder.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            LinkMaterialTable(builder);
            LinkStockTable(builder);
            builder.AppendLine(" WHERE ");
            builder.AppendLine(qzDateFilter);
            // The parentheses keep any OR inside comFilter from escaping the AND with the date
            // filter.
            builder.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // The detail statement is added before the opening-balance statement that the next
            // call adds.
            lstSql.Add(new SqlObject(builder.ToString(), new List<SqlParam>()));

            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Sums every entry that matches qcDateFilter into a positive opening balance for each
        /// group, since receipts only add stock. For example, receipts of 8 and 2 in one group give
        /// FBASEQCQTY 10.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetInsertQcSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(QCSelListFieldSql());
            // Every non-aggregated expression here, FFullDate included, must be covered by the
            // GROUP BY from GetGroupbyQcSql.
            builder.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            builder.AppendLine(" -200 AS FORDERBY, ");
            builder.AppendLine(" 'I' AS FSTOCKIO, ");
            builder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            builder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            builder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            builder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            builder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            builder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            builder.AppendLine(" SUM(FBASEQTY) AS FBASEQCQTY, ");
            builder.AppendLine(" SUM(FSECQTY) AS FSECQCQTY ");
            builder.AppendLine(" FROM T_STK_OEMINSTOCK TS ");
            // Without the _R join, an entry counts toward the balance even if it would be dropped
            // from the detail rows.
            builder.AppendLine(" INNER JOIN T_STK_OEMINSTOCKENTRY TSE ON TSE.FID=TS.FID ");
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
