/*
 * Adds damage out-stock bills to a stock detail report built on AbstractStockDetailGetData.
 * GetFullSql appends outbound detail rows, and GetQcDataSql, only when IncludeQcData is set,
 * appends negated sums as opening quantities. This bill keeps its lot number in FLOT_TEXT_TEXT.
 * Every shared filter and grouping fragment is therefore rewritten from TSE.FLOT_TEXT to
 * TSE.FLOT_TEXT_TEXT before use.
 */
using System;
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
    public class DamageOutStockGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 初始化全字段
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();

            // FEntryTable tells the base class which entry table this bill uses.
            this.FEntryTable = "t_SCMH_DamageOutStockEntry";
        }

        /// <summary>
        /// 组织单据类型SQL
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder sb = new StringBuilder();

            // 增加插入表语句
            sb.AppendLine(this.GetInsertSql());

            sb.AppendLine(" SELECT ");
            // 单据字段
            sb.AppendLine(this.SelListFieldSql());

            // Damage rows are outbound: FSTOCKIO is 'O', and the base and auxiliary quantities
            // fill the OUT columns. The IN and opening columns are 0.
            sb.AppendLine(" ,0 AS FORDERBY, ");
            sb.AppendLine(" 'O' AS FSTOCKIO, ");
            // Price is the entry price and amount the entry's base amount. Currency comes from the
            // header; missing values become 0.
            sb.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE,			--单据上的出入库单价 ");
            sb.AppendLine(" ISNULL(TSE.FAMOUNTBASE,0) AS FIOAMOUNT,			--单据上的出入库金额 ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID,				--物料ID ");
            sb.AppendLine(" ISNULL(TS.FSETTLECURRID,0) AS FCURRID,		--币别 ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,		--辅助属性ID ");
            sb.AppendFormat(" {0} AS FDATE, ", this.FFullDate);
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,				--创建日期 ");
            // The lot is read from FLOT_TEXT_TEXT here, unlike the FLOT_TEXT column used by the
            // store receipt bill.
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT_TEXT,' ') AS FLOTNO,		--批次 ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID,					--仓库ID ");
            sb.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,	--仓位值ID ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,		--仓库状态 ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),  --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            sb.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMH_DamageOutStock");
            // The bill name is loaded as a localized resource string, so it follows the user's
            // language.
            sb.AppendFormat(" '{0}' AS FBILLNAME, ", Kingdee.BOS.Resource.ResManager.LoadKDString("报损出库单", "016003000000340", SubSystemType.SCM));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, TS.FDOCUMENTSTATUS AS FDOCUMENTSTATUS,");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            sb.AppendLine(" 0 AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" 0 AS FSECINQTY, ");
            sb.AppendLine(" TSE.FBASEQTY AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" TSE.FExtAuxQty AS FSECOUTQTY ");
            sb.AppendLine(" ,TSE.FNOTE AS FNOTE");
            sb.AppendLine(" ,TS.FAPPROVEDATE AS FAPPROVEDATE ");
            // Source bill type and number come from the _R entry table, joined below on FENTRYID.
            sb.AppendLine(" ,TSER.FSRCBILLTYPEID ");
            sb.AppendLine(" ,TSER.FSRCBILLNO  ");
            // Damage bills carry neither customer nor supplier, so both positions are 0.
            sb.AppendLine(" ,0 AS FCUSTID,0 AS FSUPPLIERID ");
            sb.AppendLine(",ISNULL(TS.FCREATORID,0) AS FCREATORID,ISNULL(TS.FMODIFIERID,0) AS FMODIFIERID,ISNULL(TS.FAPPROVERID,0) AS FAPPROVERID ");
            sb.AppendLine(",TSE.FSTOCKFLAG AS FSTOCKFLAG ");
            if (this.ReadBillUnitAndQty)
            {
                // With ReadBillUnitAndQty set, bill quantities go into FOUTQTY and FAUXOUTQTY,
                // while the IN quantities are 0.
                sb.AppendLine(" ,TSE.FUNITID AS FUNITID,TSE.FEXTAUXUNITID AS FAUXUNITID,0 AS FINQTY,0 AS FAUXINQTY,TSE.FQTY AS FOUTQTY,TSE.FEXTAUXQTY AS FAUXOUTQTY ");
            }
            sb.AppendLine(" FROM t_SCMH_DamageOutStock TS  ");
            sb.AppendLine(" INNER JOIN t_SCMH_DamageOutStockEntry TSE ON TSE.FID=TS.FID  ");
            sb.AppendLine(" INNER JOIN T_SCMH_DAMAGEOUTSTOCKENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID  ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qzDateFilter);
            // Each TSE.FLOT_TEXT in the shared filter becomes TSE.FLOT_TEXT_TEXT. For example,
            // TSE.FLOT_TEXT = 'L1' turns into TSE.FLOT_TEXT_TEXT = 'L1'.
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT")));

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
            // Negates quantities with 0-qty before summing, so earlier damage lowers the opening
            // balance. Outflows of 5 and 2 base units for one key give FBASEQCQTY -7.
            StringBuilder sb = new StringBuilder();

            // 增加插入表语句
            sb.AppendLine(this.GetInsertQcSql());

            sb.AppendLine(" SELECT ");
            // 期初字段
            sb.AppendLine(this.QCSelListFieldSql());

            sb.AppendLine(string.Format(" ,{0} AS FDATE, ", this.FFullDate));

            // FORDERBY -200 separates these opening rows from detail rows at 0.
            sb.AppendLine(" -200 AS FORDERBY, ");
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            // This reads FLOT_TEXT_TEXT, the same lot column the filter and GROUP BY below use.
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");

            sb.AppendLine(" SUM(0-TSE.FBASEQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            sb.AppendLine(" SUM(0-TSE.FExtAuxQty) AS FSECQCQTY   --期初单位数量 ");

            // Unlike the detail query, this one does not join the _R table, because no source bill
            // columns are selected.
            sb.AppendLine(" FROM t_SCMH_DamageOutStock TS  ");
            sb.AppendLine(" INNER JOIN t_SCMH_DamageOutStockEntry TSE ON TSE.FID=TS.FID  ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);

            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT")));
            // The GROUP BY gets the same lot-column rewrite as the filter, so the grouped column
            // matches the selected FLOTNO expression.
            sb.AppendLine(this.GetGroupbyQcSql().Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT"));

            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
        }

        #endregion
    }
}
