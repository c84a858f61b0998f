/*
 * Builds the SQL that feeds purchase return bill lines into the stock detail report as inbound
 * rows with negated quantities and a negated cost amount. GetFullSql adds two statements to the
 * caller's list in order. The first holds the in-period detail rows filtered by qzDateFilter, and
 * the second, from GetQcDataSql, holds opening balance rows filtered by qcDateFilter and summed
 * per group. Both statements reuse the base class's insert prefixes, select lists, join helpers
 * and comFilter, so the columns written here must line up with that shared layout.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    //采购退料单
    public class PurMrbGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 取完整物料历史分录表
        /// </summary>
        public override void InitialFullField()
        {
            // The base initialisation runs first, and FEntryTable is then pointed at this bill's
            // entry table, so this value is the one left in place.
            base.InitialFullField();
            FEntryTable = "T_PUR_MRBENTRY";
        }
        /// <summary>
        ///  采购退料单 库存明细获取相关数据
        /// </summary>
        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            //1.普通物料
            StringBuilder stb = new StringBuilder();

            // Everything appended after the insert prefix forms its SELECT in column order, so
            // adding, dropping or moving a column shifts which target column each value lands in.
            stb.AppendLine(GetInsertSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(SelListFieldSql()); //移动平均特殊列,基本单位出库数量为负数
            stb.AppendLine(" ,0 AS FORDERBY, "); //排序标识
            stb.AppendLine(" 'I' AS FSTOCKIO, "); //标志出入对象
            // The cost price is turned into local currency by the bill's exchange rate, and a
            // missing rate counts as 1: a cost price of 5 at rate 7 gives 35, and with no rate it
            // stays 5.
            stb.AppendLine(" ISNULL(TSEF.FCOSTPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1) AS FIOPRICE, "); //取单价 本位币 取成本价
            // The local cost amount is negated, so a return worth 120 is booked as -120 inbound,
            // and a null amount becomes 0.
            stb.AppendLine(" 0-ISNULL(TSEF.FCOSTAMOUNT_LC,0) AS FIOAMOUNT, "); //取金额 取成本金额
            stb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, "); //基本单位实收数量增加时为正，减少时为负数
            stb.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            stb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stb.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            stb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            stb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            stb.AppendLine(" TS.FMRDEPTID AS FDEPARTMENTID, ");
            stb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // These five columns carry no alias and are placed by position alone; a null BOM id
            // becomes 0.
            stb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            stb.AppendLine(string.Format(" '{0}' AS FFORMID, ", "PUR_MRB"));
            // The bill name is a localised resource string loaded by its key.
            stb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("退料单", "004021030005440", SubSystemType.SCM, new object[0])));
            stb.AppendLine(" TS.FID AS FBILLID, ");
            stb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            stb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            stb.AppendLine(" TSE.FSRCBILLNO AS FSRCBILLNO, ");
            stb.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            stb.AppendLine(" ' ' AS FCUSTID, ");
            stb.AppendLine(" ' ' AS FRECDEPTID, ");
            stb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPEID, ");
            stb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            stb.AppendLine(" 0 AS FBASEQCQTY, ");
            stb.AppendLine(" 0 AS FBASEQCPRICE, ");
            stb.AppendLine(" 0 AS FSECQCQTY, ");
            // The return is recorded as negative inbound rather than as outbound: 10 returned in
            // the base unit gives FBASEINQTY -10, and the secondary unit is handled the same way.
            stb.AppendLine(" (0-TSE.FBASEUNITQTY) AS FBASEINQTY, ");
            stb.AppendLine(" 0 AS FBASEINPRICE, ");
            stb.AppendLine(" (0-TSE.FAUXUNITQTY) AS FSECINQTY, ");
            stb.AppendLine(" 0 AS FBASEOUTQTY, ");
            stb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            stb.AppendLine(" 0 AS FSECOUTQTY ");
            stb.AppendLine(" FROM T_PUR_MRB TS ");
            stb.AppendLine(" INNER JOIN T_PUR_MRBENTRY TSE ON TSE.FID=TS.FID ");
            // The source bill type name is looked up in the user's locale, and the LEFT JOIN keeps
            // lines that have no source type, leaving FSRCBILLTYPE null.
            stb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // Finance entry rows are matched on both bill id and entry id, so each line picks up
            // only its own price and amount.
            stb.AppendLine(" INNER JOIN T_PUR_MRBENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            stb.AppendLine(" INNER JOIN T_PUR_MRBFIN TSF ON TSE.FID=TSF.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            stb.AppendLine(" WHERE ");
            stb.AppendLine(qzDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // Lines without a stock (id 0 or below) are left out.
            stb.AppendLine(" AND TSE.FSTOCKID>0 ");
            stb.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            //避免重复取数 如果采购退料单全部出库 不计算该数据
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));
            //2.期初数据
            GetQcDataSql(lstSql);
        }

        /// <summary>
        ///  采购退料单 库存明细获取期初数据
        /// </summary>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder stb = new StringBuilder();

            // The opening statement uses its own insert prefix and ends with GetGroupbyQcSql, so
            // every selected column that is not summed must appear in that grouping.
            stb.AppendLine(GetInsertQcSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(QCSelListFieldSql());
            stb.AppendLine(string.Format(", {0} AS FDATE, ", FFullDate));
            // Opening rows carry FORDERBY -200 against 0 on detail rows, which keeps the two kinds
            // apart in the combined result.
            stb.AppendLine(" -200 AS FORDERBY, ");
            stb.AppendLine(" 'I' AS FSTOCKIO, ");
            stb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            stb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            stb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            stb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            // Earlier returns are summed with the sign flipped: returns of 4 and 6 before the
            // period give an opening quantity of -10.
            stb.AppendLine(" SUM(0-TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            stb.AppendLine(" SUM(0-TSE.FAUXUNITQTY) AS FSECQCQTY ");
            stb.AppendLine(" FROM T_PUR_MRB TS ");
            stb.AppendLine(" INNER JOIN T_PUR_MRBENTRY TSE ON TSE.FID=TS.FID ");
            // No finance entry join is needed here, because only quantities are summed; the header
            // finance table is joined only for the FISGENFORIOS filter.
            stb.AppendLine(" INNER JOIN T_PUR_MRBFIN TSF ON TSE.FID=TSF.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            stb.AppendLine(" WHERE ");
            // qcDateFilter replaces qzDateFilter so that only bills in the opening window are
            // summed.
            stb.AppendLine(qcDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            stb.AppendLine(" AND TSE.FSTOCKID>0 ");
            stb.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            stb.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
