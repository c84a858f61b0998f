/*
 * Adds store receipt bills to a stock detail report built on AbstractStockDetailGetData.
 * InitialFullField names the entry table. GetFullSql appends one insert-select of inbound detail
 * rows, filtered by the base class's period and shared filters. When IncludeQcData is set,
 * GetQcDataSql appends a second, grouped statement that turns earlier receipts into opening
 * quantities. Both statements go into the same caller-supplied list, detail first.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.SCM.App.Stock.Report.StockDetail;

namespace IxbeNo.DE.SCM.App.Report.StockDetail
{
    public class AllotReceiptGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 初始化全字段
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();

            // FEntryTable tells the base class which entry table this bill uses.
            this.FEntryTable = "T_SCMS_ALLOTRECEIPTENTRY";
        }

        /// <summary>
        /// 组织单据类型SQL
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder sb = new StringBuilder();

            // 增加插入表语句
            sb.AppendLine(this.GetInsertSql());

            // The columns after SelListFieldSql are positional and must stay in the order of the
            // insert column list from GetInsertSql. Several of them, such as ISNULL(TSE.FBOMID,0),
            // carry no alias.
            sb.AppendLine(" SELECT ");
            // 单据字段
            sb.AppendLine(this.SelListFieldSql());

            // Detail rows get FORDERBY 0 and FSTOCKIO 'I'. The receipt quantity fills only the IN
            // columns, while the opening and OUT columns are fixed at 0.
            sb.AppendLine(" ,0 AS FORDERBY, ");
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            // Price and amount come from the entry finance table's cost values, and currency from
            // the header finance table's settlement currency. Missing values become 0.
            sb.AppendLine(" ISNULL(TSEF.FCostPrice,0) AS FIOPRICE,		--成本价 ");
            sb.AppendLine(" ISNULL(TSEF.FCostAmount_LC,0) AS FIOAMOUNT,	--成本金额 ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID,				--物料ID ");
            sb.AppendLine(" ISNULL(TSF.FSETTLECURRID,0) AS FCURRID,		--币别 ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,		--辅助属性ID ");
            sb.AppendFormat(" {0} AS FDATE, ", this.FFullDate);
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,				--创建日期 ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO,		    --批次 ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID,					--仓库ID ");
            sb.AppendLine(" TS.FSTOCKDEPTID AS FDEPARTMENTID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,	--仓位值ID ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,		--仓库状态 ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0), --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            sb.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMS_ALLOTRECEIPT");
            sb.AppendFormat(" '{0}' AS FBILLNAME, ", "门店收货单");
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, TS.FDOCUMENTSTATUS AS FDOCUMENTSTATUS,");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            sb.AppendLine(" TSE.FBASEUNITQTY AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" TSE.FExtAuxUnitQty AS FSECINQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" 0 AS FSECOUTQTY ");
            sb.AppendLine(" ,TSE.FNOTE AS FNOTE ");
            sb.AppendLine(" ,TS.FAPPROVEDATE AS FAPPROVEDATE ");
            sb.AppendLine(" ,TSE.FSRCBILLTYPEID ");
            sb.AppendLine(" ,TSE.FSRCBILLNO  ");
            // No customer is carried, and the entry's detail supplier fills the supplier position.
            sb.AppendLine(" ,0 AS FCUSTID,TSE.FDETAILSUPPLIERID ");
            sb.AppendLine(",ISNULL(TS.FCREATORID,0) AS FCREATORID,ISNULL(TS.FMODIFIERID,0) AS FMODIFIERID,ISNULL(TS.FAPPROVERID,0) AS FAPPROVERID ");
            sb.AppendLine(",TSE.FSTOCKFLAG AS FSTOCKFLAG ");
            // When ReadBillUnitAndQty is set, six more columns with bill units and quantities are
            // appended, so the target column list must hold them too.
            if (this.ReadBillUnitAndQty)
            {
                sb.AppendLine(" ,TSE.FUNITID AS FUNITID,TSE.FEXTAUXUNITID AS FAUXUNITID,TSE.FREALQTY AS FINQTY,TSE.FEXTAUXUNITQTY AS FAUXINQTY,0 AS FOUTQTY, 0 AS FAUXOUTQTY ");
            }
            sb.AppendLine(" FROM T_SCMS_ALLOTRECEIPT TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSE ON TSE.FID=TS.FID  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID  ");
            // Material and stock joins are added after the bill tables and before WHERE.
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            // qzDateFilter limits rows to the detail period. comFilter is wrapped in parentheses
            // so that any OR inside it stays under the AND.
            sb.AppendLine(this.qzDateFilter);
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            // 增加全字段sql
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            // 期初情况
            if (this.IncludeQcData)
                this.GetQcDataSql(lstSql);
        }

        #region 提取期初数据

        /// <summary>
        /// 提取期初数据
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Sums receipts matched by qcDateFilter into one row per grouping key from
            // GetGroupbyQcSql. Quantities are added as positive values: entries of 3 and 4 base
            // units for one key give FBASEQCQTY 7.
            StringBuilder sb = new StringBuilder();

            // 增加插入表语句
            sb.AppendLine(this.GetInsertQcSql());

            sb.AppendLine(" SELECT ");
            // 期初字段
            sb.AppendLine(this.QCSelListFieldSql());

            sb.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));

            // FORDERBY -200 separates these opening rows from detail rows, which carry 0.
            sb.AppendLine(" -200 AS FORDERBY, ");
            sb.AppendLine(" 'O' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // Each non-aggregated column listed here has to appear in the GROUP BY that
            // GetGroupbyQcSql appends.
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");

            sb.AppendLine(" SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            sb.AppendLine(" SUM(TSE.FExtAuxUnitQty) AS FSECQCQTY   --期初单位数量 ");

            sb.AppendLine(" FROM T_SCMS_ALLOTRECEIPT TS  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TS.FID = TSF.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSE ON TSE.FID=TS.FID  ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID  ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter));
            // Grouping collapses all earlier receipts for the same material, lot, stock and other
            // key columns into one opening row.
            sb.AppendLine(this.GetGroupbyQcSql());

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }

        #endregion
    }
}
