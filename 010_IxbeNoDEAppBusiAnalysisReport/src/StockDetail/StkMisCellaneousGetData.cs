/*
 * Adds miscellaneous receipt bills to the stock detail report as two INSERT ... SELECT statements.
 * The first gives one inbound row per entry dated inside the report period. The second gives one
 * summed opening row per dimension set for earlier entries. Bills whose FSTOCKDIRECT is 'GENERAL'
 * count positive, while any other direction negates quantity and amount, so those bills reduce
 * stock while still marked 'I'. InitialFullField points FEntryTable at the entry table, and the
 * insert heads, shared field lists, date expression, filters and grouping come from the base
 * class.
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
    /// 其他入库
    /// </summary>
    public class StkMisCellaneousGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Base initialization runs first, so the entry table set here is not replaced by it.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FEntryTable = "T_STK_MISCELLANEOUSENTRY";
        }

        /// <summary>
        /// 取数据SQL
        /// </summary>
        /// <param name="lstSql"></param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // Example: a GENERAL bill with amount 50 gives 50, and a bill with any other direction
            // gives -50. A NULL amount counts as 0 either way, and FIOPRICE above stays unsigned.
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN ISNULL(TSE.FAMOUNT,0) ELSE 0-ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");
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
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_MISCELLANEOUS"));//表单标识
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("其他入库单", "004021030005473", SubSystemType.SL)));//单据类型名称
            strSql.AppendLine(" TS.FID AS FBILLID, ");
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // The source bill number comes from the _R entry row, and the source type name comes
            // from the localized object type. With no matching type name, FSRCBILLTYPE is left
            // NULL.
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            strSql.AppendLine(" 0 AS FSECQCQTY, ");
            // Quantities always land in the inbound columns, negative for non-GENERAL bills; the
            // outbound columns below stay 0.
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END AS FBASEINQTY, ");
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END AS FSECINQTY, ");         
            strSql.AppendLine(" 0 AS FBASEOUTQTY, ");
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" 0 AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_STK_MISCELLANEOUS TS ");
            strSql.AppendLine(" INNER JOIN T_STK_MISCELLANEOUSENTRY TSE ON TSE.FID=TS.FID ");
            // This INNER JOIN keeps only entries that have a row in T_STK_MISCELLANEOUSENTRY_R.
            strSql.AppendLine(" INNER JOIN T_STK_MISCELLANEOUSENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            // The user's locale id is inserted as a number, which picks the type name in the
            // user's language.
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            this.LinkMaterialTable(strSql);
            this.LinkStockTable(strSql);
            strSql.AppendLine(" WHERE ");
            // qzDateFilter follows WHERE directly, so it must be a bare condition. comFilter is
            // always added inside AND (...).
            strSql.AppendLine(qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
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
            // Earlier entries fold into one opening row per dimension set using the same sign
            // rule. GENERAL entries of 10 and 4 plus a non-GENERAL entry of 3 give an opening
            // quantity of 11. This statement does not join the _R table, so entries without that
            // row still count toward the opening balance.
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
            strSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_MISCELLANEOUS TS ");
            strSql.AppendLine(" INNER JOIN T_STK_MISCELLANEOUSENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(strSql);
            this.LinkStockTable(strSql);
            strSql.AppendLine(" WHERE ");
            // qcDateFilter selects the pre-period entries, and GetGroupbyQcSql has to group by
            // each non-summed column of this SELECT.
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
