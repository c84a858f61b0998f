/*
 * Builds the SQL that feeds damage outbound bills into the stock detail report. InitialFullField
 * points the base class at the damage-out entry table, and GetFullSql appends two statements to
 * the caller's list in a fixed order. The first inserts one outbound row per bill entry that
 * passes the period date filter. The second inserts opening balances from entries that pass the
 * opening date filter, summed per stock dimension as negative quantities. Both reuse the base
 * class's insert text, shared column lists, material and stock joins and common filter, and both
 * map the lot column to the entry table's FLOT_TEXT_TEXT column.
 */
using System;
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
    public class CDDamageOutStockGetData : AbstractStockDetailGetData
    {
        #region override

        public override void InitialFullField()
        {
            // The entry table is assigned after base initialisation, so this value is the one in
            // effect when the SQL is built.
            base.InitialFullField();

            FEntryTable = "t_SCMH_DamageOutStockEntry";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder stbSql = new StringBuilder();

            //插入明细数据(期间的记录)
            stbSql.AppendLine(GetInsertSql());
            //明细数据查询
            stbSql.AppendLine(" SELECT ");
            //公共字段
            stbSql.AppendLine(SelListFieldSql());

            //排序
            stbSql.AppendLine(" ,0 AS FORDERBY, ");
            // Each row from this bill is marked outbound, and only FBASEOUTQTY and FSECOUTQTY
            // carry quantities; the opening and inbound columns below are fixed at zero.
            stbSql.AppendLine(" 'O' AS FSTOCKIO, ");  //出入库

            // Missing price or amount becomes 0 rather than NULL, so later arithmetic on these
            // columns does not yield NULL.
            stbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE,			--单据上的出入库单价 ");
            stbSql.AppendLine(" ISNULL(TSE.FAMOUNTBASE,0) AS FIOAMOUNT,			--单据上的出入库金额 ");

            stbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID,				--物料ID ");
            stbSql.AppendLine(" ISNULL(TS.FSETTLECURRID,0) AS FCURRID,		--币别 ");
            stbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,		--辅助属性ID ");
            stbSql.AppendFormat(" {0} AS FDATE, ", this.FFullDate);
            stbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,				--创建日期 ");
            stbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT_TEXT,' ') AS FLOTNO,		--批次 ");
            stbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID,					--仓库ID ");
            stbSql.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");

            stbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,	--仓位值ID ");
            stbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,		--仓库状态 ");
            stbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID, --保管者类型，保管者，生产日期，有效期至，BOM编号 ");
            stbSql.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMH_DamageOutStock");
            // The localized bill name is inlined as a quoted SQL literal.
            stbSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("报损出库单", "016003000000340"));
            stbSql.AppendLine(" TS.FID AS FBILLID, ");
            stbSql.AppendLine(" TSE.FSEQ FBILLSEQID, ");
            stbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            stbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            // FSRCBILLTYPE comes from the localized type name joined below and is NULL when no
            // name exists for the user's locale.
            stbSql.AppendLine(" TPE.FNAME AS FSRCBILLTYPE, ");
            stbSql.AppendLine(" ' ' AS FCUSTID, ");
            stbSql.AppendLine(" ' ' AS FRECDEPTID, ");
            stbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            stbSql.AppendLine(" ' ' AS FMOTONO, ");
            stbSql.AppendLine(" TSE.FNOTE AS FNOTES, ");
            stbSql.AppendLine(" 0 AS FBASEQCQTY, ");
            stbSql.AppendLine(" 0 AS FBASEQCPRICE, ");
            stbSql.AppendLine(" 0 AS FSECQCQTY, ");
            stbSql.AppendLine(" 0 AS FBASEINQTY, ");
            stbSql.AppendLine(" 0 AS FBASEINPRICE, ");
            stbSql.AppendLine(" 0 AS FSECINQTY, ");
            stbSql.AppendLine(" TSE.FBASEQTY AS FBASEOUTQTY, ");
            stbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            stbSql.AppendLine(" TSE.FExtAuxQty AS FSECOUTQTY ");
            stbSql.AppendLine(" FROM t_SCMH_DamageOutStock TS  ");
            stbSql.AppendLine(" INNER JOIN t_SCMH_DamageOutStockEntry TSE ON TSE.FID=TS.FID  ");
            // Inner join: an entry with no matching row in this table produces no detail row.
            stbSql.AppendLine(" INNER JOIN T_SCMH_DAMAGEOUTSTOCKENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID  ");
            // The user's locale LCID is inlined, so source bill type names follow the current
            // user's language.
            stbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));

            //物料
            LinkMaterialTable(stbSql);

            //仓库
            LinkStockTable(stbSql);

            stbSql.AppendLine(" WHERE ");
            // qzDateFilter restricts detail rows to the report period; opening rows use
            // qcDateFilter instead.
            stbSql.AppendLine(this.qzDateFilter); //日期
            // The shared filter refers to TSE.FLOT_TEXT, which is rewritten to this table's
            // FLOT_TEXT_TEXT before the filter is applied.
            stbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT")));

            // All values are inlined into the text, so the statement carries an empty parameter
            // list.
            lstSql.Add(new SqlObject(stbSql.ToString(), new List<SqlParam>()));

            //调用查询期初记录(所有期初数据都取,否则会引起前期报损出库单单起始期初金额不对)
            this.GetQcDataSql(lstSql);
        }

        /// <summary>
        /// Appends the insert of opening quantities: entries matching the opening date filter and
        /// the common filter are grouped by the base class's GROUP BY and summed.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder stbSql = new StringBuilder();

            //插入期初数据
            stbSql.AppendLine(GetInsertQcSql());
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
            stbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT_TEXT,' ') AS FLOTNO, ");
            //生产任务单号
            stbSql.AppendLine(" ' ' AS FMOTONO, ");
            //仓库
            stbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            //仓位
            stbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            //仓库状态
            stbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");

            stbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");

            // Damage outbound lowers stock, so quantities are negated before summing; two earlier
            // entries of 4 and 6 for one dimension give an opening quantity of -10.
            stbSql.AppendLine(" SUM(0-TSE.FBASEQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            stbSql.AppendLine(" SUM(0-TSE.FExtAuxQty) AS FSECQCQTY   --期初单位数量 ");

            stbSql.AppendLine(" FROM t_SCMH_DamageOutStock TS  ");
            stbSql.AppendLine(" INNER JOIN t_SCMH_DamageOutStockEntry TSE ON TSE.FID=TS.FID  ");

            //物料
            LinkMaterialTable(stbSql);

            //仓库
            LinkStockTable(stbSql);

            stbSql.AppendLine(" WHERE ");
            stbSql.AppendLine(this.qcDateFilter);
            stbSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT")));

            // This bill's select list outputs no MTO column, so the MTO expression is removed from
            // the shared GROUP BY, and the lot column is mapped to FLOT_TEXT_TEXT as in the select
            // list.
            stbSql.AppendLine(GetGroupbyQcSql().Replace("ISNULL(TSE.FMTONO, ' '),", "").Replace("TSE.FLOT_TEXT", "TSE.FLOT_TEXT_TEXT"));

            lstSql.Add(new SqlObject(stbSql.ToString(), new List<SqlParam>()));
        }
        #endregion override
    }
}
