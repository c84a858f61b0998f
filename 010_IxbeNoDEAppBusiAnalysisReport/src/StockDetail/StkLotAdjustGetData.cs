/*
 * Adds lot adjustment bills to the stock detail report as two INSERT ... SELECT statements. The
 * first gives one row per bill entry dated inside the report period. The second gives one summed
 * opening row per dimension set for earlier entries. Entries of convert type A count as outbound
 * and type B as inbound, compared case-insensitively. InitialFullField points FEntryTable at the
 * entry table, and the insert heads, shared field lists, date expression, filters and grouping
 * come from the base class, combined here with this bill's own columns.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.Metadata.FieldElement;

using IxbeNo.Core.SCM;


using IxbeNo.SCM.App.Core;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 批号调整单
    /// </summary>
    public class StkLotAdjustGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Sets the entry table after the base initialization, so this value stands even if the
        /// base assigns one.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_STK_LOTADJUSTENTRY";
        }
        /// <summary>
        /// 取数据SQL
        /// </summary>
        /// <param name="lstSql"></param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Detail rows. The leading comma below continues the shared field list from
            // SelListFieldSql, and the columns line up with the insert list by position.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            // Type A is marked 'O' and anything else 'I'. Quantities below are filled only for A
            // (outbound) and B (inbound), so an entry of any other type shows as inbound with zero
            // quantities.
            strSql.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN 'O' ELSE 'I' END AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            strSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_LOTADJUST"));//表单标识
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("批号调整单", "004021030005470", SubSystemType.SL)));//单据类型名称
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            strSql.AppendLine(" ' ' AS FSRCBILLNO, ");
            strSql.AppendLine(" ' ' AS FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            // Opening quantities are zero on detail rows; opening balances come from the separate
            // statement in GetQcDataSql.
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            // Example: a B entry of 10 gives FBASEINQTY 10 and FBASEOUTQTY 0, and an A entry of 4
            // gives 0 and 4.
            strSql.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE 0 END AS FSECINQTY, ");
            strSql.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FSECQTY ELSE 0 END AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_STK_LOTADJUST TS ");
            strSql.AppendLine(" INNER JOIN T_STK_LOTADJUSTENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(strSql);
            this.LinkStockTable(strSql);
            // qzDateFilter sits right after WHERE, so it must be a bare condition without AND.
            // comFilter is always added inside AND (...).
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));

            // The opening statement is always added after the detail statement.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            //期初
            GetQcDataSql(lstSql);
        }
        /// <summary>
        /// 转换为期初数据
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {

            StringBuilder strSql = new StringBuilder();
            // Entries before the period fold into one opening row per dimension set: type B adds
            // and every other type subtracts. With B 10 and A 4 the opening quantity is 6.
            // FORDERBY -200, against 0 on detail rows, marks the row as opening.
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_LOTADJUST TS ");
            strSql.AppendLine(" INNER JOIN T_STK_LOTADJUSTENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(strSql);
            this.LinkStockTable(strSql);
            strSql.AppendLine(" WHERE ");
            // qcDateFilter selects the earlier entries, and GetGroupbyQcSql has to group by each
            // non-summed column of this SELECT.
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
