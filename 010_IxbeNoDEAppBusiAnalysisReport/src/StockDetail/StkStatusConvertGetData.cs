/*
 * Emits the stock detail report SQL for status convert bills (T_STK_STATUSCONVERT and its entry
 * table). Each entry's FCONVERTTYPE, compared case-insensitively, sets its direction: 'A' leaves
 * stock and 'B' enters it. GetFullSql adds per-entry detail rows within qzDateFilter. It then
 * calls GetQcDataSql, which adds opening-balance sums filtered by qcDateFilter. No source-document
 * table is joined, so the source bill number and type are blanks. The base class supplies the
 * select-list prefix, date expression, shared filter and material and stock joins.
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
    public class StkStatusConvertGetData : AbstractStockDetailGetData
    {
        public override void InitialFullField()
        {
            // The base setup runs before this assignment, so the status convert entry table is the
            // value kept.
            base.InitialFullField();
            FEntryTable = "T_STK_STATUSCONVERTENTRY";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder builder = new StringBuilder();
            // If GetInsertSql opens an INSERT, these SELECT columns fill its targets by position,
            // so their order must be kept, unaliased ones included.
            builder.AppendLine(GetInsertSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(SelListFieldSql());
            builder.AppendLine(" ,0 AS FORDERBY, ");
            // Only 'A' maps to 'O'. Both 'B' and any other value map to 'I'.
            builder.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN 'O' ELSE 'I' END AS FSTOCKIO, ");
            builder.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // Price and amount pass through without a sign change, so an outbound 'A' entry still
            // shows a positive amount.
            builder.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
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
            builder.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_StatusConvert"));
            builder.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("形态转换单", "004021030005482", SubSystemType.SCM)));
            builder.AppendLine(" TS.FID AS FBILLID, ");
            builder.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            builder.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // With no source-document join for this bill, these columns are blank literals.
            builder.AppendLine(" ' ' AS FSRCBILLNO, ");
            builder.AppendLine(" ' ' AS FSRCBILLTYPE, ");
            builder.AppendLine(" ' ' AS FCUSTID, ");
            builder.AppendLine(" ' ' AS FRECDEPTID, ");
            builder.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FNOTE AS FNOTES, ");
            builder.AppendLine(" 0 AS FBASEQCQTY, ");
            builder.AppendLine(" 0 AS FBASEQCPRICE, ");
            builder.AppendLine(" 0 AS FSECQCQTY, ");
            // Each entry fills one side only. A 'B' entry of 6 units gives FBASEINQTY 6 and
            // FBASEOUTQTY 0, and an 'A' entry gives the reverse. A type that is neither A nor B is
            // tagged 'I' but leaves both sides 0.
            builder.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");
            builder.AppendLine(" 0 AS FBASEINPRICE, ");
            builder.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE 0 END AS FSECINQTY, ");
            builder.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");
            builder.AppendLine(" 0 AS FBASEOUTPRICE, ");
            builder.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FSECQTY ELSE 0 END AS FSECOUTQTY ");
            builder.AppendLine(" FROM T_STK_STATUSCONVERT TS ");
            builder.AppendLine(" INNER JOIN T_STK_STATUSCONVERTENTRY TSE ON TSE.FID=TS.FID ");
            // The material and stock joins must be appended after the bill tables and before
            // WHERE.
            LinkMaterialTable(builder);
            LinkStockTable(builder);
            builder.AppendLine(" WHERE ");
            builder.AppendLine(qzDateFilter);
            // The parentheses keep any OR inside comFilter bound under the AND with the date
            // filter.
            builder.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // The parameter list is empty because all values are already part of the SQL text.
            lstSql.Add(new SqlObject(builder.ToString(), new List<SqlParam>()));

            GetQcDataSql(lstSql);
        }

        /// <summary>
        /// The balance treats only 'B' as an addition and subtracts everything else, including
        /// types that count as zero in the detail rows. For example, 'A' of 4 and 'B' of 4 in one
        /// group net to FBASEQCQTY 0.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(GetInsertQcSql());
            builder.AppendLine(" SELECT ");
            builder.AppendLine(QCSelListFieldSql());
            // FFullDate and every other non-aggregated expression must be covered by the GROUP BY
            // that GetGroupbyQcSql appends.
            builder.AppendLine(string.Format(", {0} AS FDATE, ", FFullDate));
            builder.AppendLine(" -200 AS FORDERBY, ");
            // All opening rows are tagged 'I', and the net direction shows only in the sign of the
            // summed quantity.
            builder.AppendLine(" 'I' AS FSTOCKIO, ");
            builder.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            builder.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            builder.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            builder.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            builder.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            builder.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            builder.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            builder.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            builder.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            builder.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");
            builder.AppendLine(" FROM T_STK_STATUSCONVERT TS ");
            builder.AppendLine(" INNER JOIN T_STK_STATUSCONVERTENTRY TSE ON TSE.FID=TS.FID ");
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
