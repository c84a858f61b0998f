/*
 * Builds the SQL that feeds food material consumption bills into the stock detail report.
 * InitialFullField points the base class at the consumption entry table, then GetFullSql appends a
 * period detail insert followed by an opening balance insert. Both statements read the header's
 * FSTOCKDIRECT: 'GENERAL' lines count as outbound consumption, and any other value reverses the
 * sign. Both statements reuse the base class's insert text, column lists, material and stock
 * joins, date filters and common filter. The detail query keeps only lines whose base quantity is
 * positive.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    public class DESPMATCustGetData : AbstractStockDetailGetData
    {
        #region override

        public override void InitialFullField()
        {
            // The entry table is set after base initialisation, so this value is the one in effect
            // when the SQL is built.
            base.InitialFullField();

            this.FEntryTable = "T_SP_MATCUSTDATA";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder stbSql = new StringBuilder();

            //插入明细数据(期间的记录)
            stbSql.AppendLine(this.GetInsertSql());
            //明细数据查询
            stbSql.AppendLine(" SELECT ");
            //公共字段
            stbSql.AppendLine(this.SelListFieldSql());

            //排序
            stbSql.AppendLine(" ,0 AS FORDERBY, ");
            // Every row is labelled outbound even for reversed-direction bills; the direction only
            // affects the sign of the quantity and amount columns.
            stbSql.AppendLine(" 'O' AS FSTOCKIO, ");  //出入库

            stbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            // A 'GENERAL' line keeps its amount, and any other direction negates it; an amount of
            // 50 on a non-GENERAL bill gives FIOAMOUNT -50.
            stbSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN ISNULL(TSE.FAMOUNT,0) ELSE 0-ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");
            stbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            stbSql.AppendLine(" TS.FCURRID AS FCURRID, ");
            stbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stbSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            stbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            stbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            stbSql.AppendLine(" TS.FWORKSHOPID AS FDEPARTMENTID, ");
            stbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            stbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            stbSql.AppendLine(" 'DE_SP_MATCUST' AS FFORMID,");
            // The localized bill name is inlined as a quoted SQL literal.
            stbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("食品材料耗用单", "004021030005455")));
            stbSql.AppendLine(" TS.FID AS FBILLID, ");
            stbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            stbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            stbSql.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            stbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");  
            stbSql.AppendLine(" ' ' AS FCUSTID, ");
            stbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            stbSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, ");
            // Missing MTO numbers become a single space rather than NULL, matching the opening
            // query so rows with and without MTO numbers group consistently.
            stbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stbSql.AppendLine(" TSEL.FMEMO AS FNOTES, ");
            stbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            stbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            stbSql.AppendLine(" 0 AS FSECQCQTY, ");
            stbSql.AppendLine(" 0 AS FBASEINQTY, ");
            stbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            stbSql.AppendLine(" 0 AS FSECINQTY, ");
            // Same sign rule as the amount: FBASEQTY 5 on a non-GENERAL bill reports FBASEOUTQTY
            // -5, so a return reduces the out total.
            stbSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END AS FBASEOUTQTY, ");
            stbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            stbSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FSECACTUALQTY ELSE (0-TSE.FSECACTUALQTY) END AS FSECOUTQTY ");
            stbSql.AppendLine(" FROM T_SP_MATCUST TS ");
            stbSql.AppendLine(" INNER JOIN T_SP_MATCUSTDATA TSE ON TSE.FID=TS.FID ");
            // A left join keeps entries whose source bill type has no name in the user's locale,
            // with FSRCBILLTYPE NULL.
            stbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // Line memos come from the localized entry table in the user's locale, falling back to
            // LCID 2052 when Context is null; a left join keeps entries with no memo row.
            stbSql.AppendLine(string.Format(" LEFT JOIN T_SP_MATCUSTDATA_L TSEL ON TSE.FENTRYID=TSEL.FENTRYID AND TSEL.FLOCALEID = {0} ", (this.Context == null ? 2052 : this.Context.UserLocale.LCID)));

            //物料
            this.LinkMaterialTable(stbSql);

            //仓库
            this.LinkStockTable(stbSql);

            stbSql.AppendLine(" WHERE ");
            // qzDateFilter limits detail rows to the report period.
            stbSql.AppendLine(this.qzDateFilter);
            stbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // Lines with zero or negative base quantity produce no detail row.
            stbSql.AppendLine(" AND TSE.FBASEQTY > 0  ");

            // All values are inlined into the text, so the parameter list is empty.
            lstSql.Add(new SqlObject(stbSql.ToString(), new List<SqlParam>()));

            //调用查询期初记录
            this.GetQcDataSql(lstSql);

        }

        /// <summary>
        /// Appends the insert of opening quantities: lines matching qcDateFilter and the common
        /// filter are summed per stock dimension using the base class's GROUP BY unchanged.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder stbSql = new StringBuilder();

            //插入期初数据
            stbSql.AppendLine(this.GetInsertQcSql());
            //期初数据查询
            stbSql.AppendLine(" SELECT ");
            //公共字段
            stbSql.AppendLine(this.QCSelListFieldSql());

            //同一天的两个单据，期初随便出就行，主要是为了保证正确的数量
            //日期
            stbSql.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));

            //排序
            stbSql.AppendLine(" -200 AS FORDERBY, ");
            //出入库
            stbSql.AppendLine(" 'I' AS FSTOCKIO, ");

            //物料
            stbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            //辅助属性
            stbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            //批次
            stbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            //生产任务单号
            stbSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            //仓库
            stbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            //仓位
            stbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            //仓库状态
            stbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");

            stbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");

            // Signs are the inverse of the detail query: 'GENERAL' consumption lowers opening
            // stock and other directions raise it. For example, 10 consumed on a 'GENERAL' bill
            // and 3 on another direction give an opening quantity of -7.
            stbSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FBASEQTY) ELSE TSE.FBASEQTY END) AS FBASEQCQTY, ");
            stbSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FSECACTUALQTY) ELSE TSE.FSECACTUALQTY END) AS FSECQCQTY ");

            stbSql.AppendLine(" FROM T_SP_MATCUST TS ");
            stbSql.AppendLine(" INNER JOIN T_SP_MATCUSTDATA TSE ON TSE.FID=TS.FID ");

            //物料
            this.LinkMaterialTable(stbSql);

            //仓库
            this.LinkStockTable(stbSql);

            stbSql.AppendLine(" WHERE ");
            stbSql.AppendLine(this.qcDateFilter);
            stbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            stbSql.AppendLine(this.GetGroupbyQcSql());

            lstSql.Add(new SqlObject(stbSql.ToString(), new List<SqlParam>()));
        }
        #endregion override
    }
}
