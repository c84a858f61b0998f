/*
 * Produces the stock detail SQL for store receipt documents. GetFullSql appends one INSERT ...
 * SELECT that records each entry in the report period as an inbound row with cost price and
 * amount. GetQcDataSql then appends one that sums entry quantities before the begin date as
 * opening rows. Both read the filters and column expressions kept on the base class, so
 * InitialFullField, InitialOrgDate and BuildFullFilter must run first.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 调入单相关取数用的类
    /// </summary>
    public class CDAllotReceiptGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Besides the base defaults, names the entry table written into FENTRYTABLE.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            this.FEntryTable = "T_SCMS_ALLOTRECEIPTENTRY";
        }

        /// <summary>
        /// 返回调入单相关的库存明细取数SQL语句
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // The period statement goes into the list ahead of the opening statement; each
            // SqlObject has its values inline and an empty parameter list.
            StringBuilder sb = new StringBuilder();
            //插入
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            // Period rows carry 0 here, while opening rows carry -200.
            sb.AppendLine(" ,0 AS FORDERBY, ");//整数【业务大类ID1移库2其他出入库3】
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            // Price and amount come from the entry finance row, and ISNULL turns a missing value
            // into 0.
            sb.AppendLine(" ISNULL(TSEF.FCostPrice,0) AS FIOPRICE,		--成本价 ");
            sb.AppendLine(" ISNULL(TSEF.FCostAmount_LC,0) AS FIOAMOUNT,	--成本金额 ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID,				--物料ID ");
            sb.AppendLine(" ISNULL(TSF.FSETTLECURRID,0) AS FCURRID,		--币别 ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,		--辅助属性ID ");
            // AppendFormat adds no line break; the next fragment starts with a space, which keeps
            // the SQL tokens separate.
            sb.AppendFormat(" {0} AS FDATE, ", FFullDate);
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,				--创建日期 ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO,		    --批次 ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID,					--仓库ID ");
            sb.AppendLine(" TS.FSTOCKDEPTID AS FDEPARTMENTID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,	--仓位值ID ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,		--仓库状态 ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            sb.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMS_ALLOTRECEIPT");//别名，用于过滤
            sb.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("门店收货单", "016003000000330", Kingdee.BOS.Resource.SubSystemType.SCM));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine("TSE.FSRCBILLNO FSRCBILLNO, ");
            sb.AppendLine("TPE.FNAME FSRCBILLTYPE, ");
            sb.AppendLine(" ' ' AS FCUSTID, ");
            sb.AppendLine(" TDP.FNAME AS FRECDEPTID, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            // The alias differs from the FMTONO column, but INSERT ... SELECT maps by position, so
            // this constant lands in FMTONO.
            sb.AppendLine(" ' ' AS FMOTONO, ");
            sb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            // Received quantities go only to the inbound columns; opening and outbound columns are
            // zero.
            sb.AppendLine(" TSE.FBASEUNITQTY AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" TSE.FExtAuxUnitQty AS FSECINQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" 0 AS FSECOUTQTY ");
            sb.AppendLine(" FROM T_SCMS_ALLOTRECEIPT TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSE ON TSE.FID=TS.FID  ");
            // LEFT JOINs keep entries that have no source type or department; names are picked in
            // the user's locale, and an unmatched row gives NULL.
            sb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDP ON TDP.FDEPTID = TS.FSTOCKDEPTID AND TDP.FLOCALEID={0}", Context.UserLocale.LCID));
            // Inner join, so an entry without a matching _F row is left out.
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID  ");

            // Adds the material or stock join only when comFilter references TM. or TBS. columns.
            this.LinkMaterialTable(sb);//物料表需链接
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qzDateFilter);
            // Parentheses keep the ANDs inside comFilter from mixing with the date filter.
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            //处理期初的部分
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
            // The select order must follow GetInsertQcSql's list: organization, owner, date, order
            // value, direction, the dimension columns, and then the two summed quantities.
            sb.AppendLine(this.GetInsertQcSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.QCSelListFieldSql());
            sb.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            // -200 sets opening rows apart from the 0 of period rows.
            sb.AppendLine(" -200 AS FORDERBY, ");
            sb.AppendLine(" 'O' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ' ' AS FMOTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");

            // Quantities are summed per group key; opening rows carry no price or amount.
            sb.AppendLine(" SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            sb.AppendLine(" SUM(TSE.FExtAuxUnitQty) AS FSECQCQTY   --期初单位数量 ");

            sb.AppendLine(" FROM T_SCMS_ALLOTRECEIPT TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSE ON TSE.FID=TS.FID  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID  ");

            this.LinkMaterialTable(sb);//若需使用物料编码作为过滤条件时，应当连接物料表
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            // Covers the earliest organization start date up to, but excluding, the begin date.
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // MTO is selected here as a constant, so its term is removed from the GROUP BY.
            // Otherwise entries differing only in MTO number would produce separate rows with
            // identical selected values.
            sb.AppendLine(this.GetGroupbyQcSql().Replace("ISNULL(TSE.FMTONO, ' '),", ""));

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

        }
        #endregion
    }
}
