/*
 * Produces the stock detail SQL for store return documents, recording each returned quantity as a
 * negative inbound movement. GetFullSql appends one INSERT ... SELECT for entries in the report
 * period. GetQcDataSql then appends one that sums negated quantities before the begin date as
 * opening rows. The filters and column expressions come from the base class, so InitialFullField,
 * InitialOrgDate and BuildFullFilter must run first.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 门店退货单相关取数用的类
    /// </summary>
    public class CDScmsDRBGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Names the return entry table written into FENTRYTABLE.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            this.FEntryTable = "T_SCMS_DRBETY";
        }

        /// <summary>
        /// 返回门店退货单相关的库存明细取数SQL语句
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // The period statement goes into the list ahead of the opening statement.
            StringBuilder sb = new StringBuilder();
            //插入
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,0 AS FORDERBY, ");//整数【业务大类ID1移库2其他出入库3】
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            // The price keeps its stored sign while the amount is negated; negating NULL gives
            // NULL, which ISNULL turns into 0.
            sb.AppendLine(" ISNULL(TSEF.FPRICE,0) AS FIOPRICE,			--单据上的出入库单价 ");
            sb.AppendLine(" ISNULL(0-TSEF.FAMOUNT_LC,0) AS FIOAMOUNT,			--单据上的出入库金额 ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID,				--物料ID ");
            sb.AppendLine(" ISNULL(TSF.FSETTLECURRID,0) AS FCURRID,		--币别 ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,		--辅助属性ID ");
            sb.AppendFormat(" {0} AS FDATE, ", FFullDate);
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,				--创建日期 ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO,		--批次 ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID,					--仓库ID ");
            // The department comes from the header's FMRDEPTID; no department name is joined here,
            // so FRECDEPTID below is a blank.
            sb.AppendLine(" TS.FMRDEPTID AS FDEPARTMENTID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,	--仓位值ID ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,		--仓库状态 ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            sb.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMS_DRB");//别名，用于过滤
            sb.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("门店退货单", "016003000000331", Kingdee.BOS.Resource.SubSystemType.SCM));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            sb.AppendLine(" TPE.FNAME AS FSRCBILLTYPE, ");
            sb.AppendLine(" ' ' AS FCUSTID, ");
            sb.AppendLine(" ' ' AS FRECDEPTID, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            // INSERT ... SELECT maps by position, so this constant fills FMTONO despite the
            // differing alias.
            sb.AppendLine(" ' ' AS FMOTONO, ");
            sb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            // Returns reduce inbound totals: an entry quantity of 5 is written as FBASEINQTY -5,
            // and the secondary quantity is negated the same way.
            sb.AppendLine(" 0-TSE.FBASEUNITQTY AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" 0-TSE.FExtAuxUnitQty AS FSECINQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" 0 AS FSECOUTQTY ");
            sb.AppendLine(" FROM T_SCMS_DRB TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBETY TSE ON TSE.FID=TS.FID  ");
            // LEFT JOIN keeps entries that have no source type; the name is picked in the user's
            // locale.
            sb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            // Inner join, so entries lacking a finance row are dropped.
            sb.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID ");

            // Joins the material or stock table only when comFilter references their columns.
            this.LinkMaterialTable(sb);//物料表需链接
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qzDateFilter);
            // Parentheses keep the ANDs inside comFilter from mixing with the date filter.
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            //处理期初
            this.GetQcDataSql(lstSql);  // 处理期初
        }

        #region PRIVATE

        /// <summary>
        /// 处理期初的部分
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            //处理期初
            StringBuilder sb = new StringBuilder();
            // The select order must follow GetInsertQcSql's column list.
            sb.AppendLine(this.GetInsertQcSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.QCSelListFieldSql());
            sb.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            sb.AppendLine(" -200 AS FORDERBY, ");
            // Opening rows are marked inbound, like the period rows above.
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ' ' AS FMOTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");

            // Each group sums the negated quantities; for example, returns of 3 and 2 with the
            // same date and key give FBASEQCQTY -5.
            sb.AppendLine(" SUM(0-TSE.FBASEUNITQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            sb.AppendLine(" SUM(0-TSE.FExtAuxUnitQty) AS FSECQCQTY   --期初单位数量 ");

            sb.AppendLine(" FROM T_SCMS_DRB TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBETY TSE ON TSE.FID=TS.FID  ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID ");

            this.LinkMaterialTable(sb);//若需使用物料编码作为过滤条件时，应当连接物料表
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            // Covers the earliest organization start date up to, but excluding, the begin date.
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            // MTO is selected as a constant, so its term is removed from the GROUP BY to keep
            // entries that differ only in MTO number merged in one sum.
            sb.AppendLine(this.GetGroupbyQcSql().Replace("ISNULL(TSE.FMTONO, ' '),", ""));

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }
        #endregion
    }
}
