/*
 * Builds the SQL that feeds sales outbound bill lines into the stock detail report as outbound
 * rows valued at local cost. GetFullSql adds the in-period detail statement first, then the
 * opening balance statement from GetQcDataSql, which sums quantities per group with their sign
 * flipped. The detail statement also joins localised customer and receiving department names. Both
 * statements read only bills whose FISGENFORIOS is 0 and reuse the base class's insert prefixes,
 * select lists, join helpers, date filters and comFilter.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    //销售出库单
    public class SalOutStockGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 取完整物料历史分录表
        /// </summary>
        public override void InitialFullField()
        {
            // The base initialisation runs first, and FEntryTable is then set to the sales
            // outbound entry table.
            base.InitialFullField();
            FEntryTable = "T_SAL_OUTSTOCKENTRY";
        }
        /// <summary>
        /// 销售出库单 库存明细获取相关数据
        /// </summary>
        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            //1.普通物料
            StringBuilder stb = new StringBuilder();

            // The values below follow the insert prefix by position, so the column order must be
            // kept when the list is changed.
            stb.AppendLine(GetInsertSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(SelListFieldSql()); //移动平均特殊列,基本单位出库数量为负数
            stb.AppendLine(" ,0 AS FORDERBY, "); //排序标识
            // 'O' marks the row as outbound, matching the quantities placed in the out columns
            // further down.
            stb.AppendLine(" 'O' AS FSTOCKIO, "); //标志出入对象
            // The actual price is multiplied by the bill's exchange rate: a price of 5 at rate 7
            // gives 35.
            stb.AppendLine(" ISNULL(TSEF.FPRICE,0)*ISNULL(TSF.FEXCHANGERATE,0) AS FIOPRICE, "); //取单价 本位币 取实际价格
            // The amount is the local cost amount rather than the sales amount, and a null becomes
            // 0.
            stb.AppendLine(" ISNULL(TSEF.FCOSTAMOUNT_LC,0) AS FIOAMOUNT, "); //取金额 取成本金额
            stb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, "); //基本单位实收数量增加时为正，减少时为负数
            stb.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            stb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stb.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            stb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            stb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            // The department comes from the delivery department on the header.
            stb.AppendLine(" TS.FDELIVERYDEPTID AS FDEPARTMENTID, ");
            stb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            stb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            stb.AppendLine(string.Format(" '{0}' AS FFORMID, ", "SAL_OUTSTOCK"));
            stb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("销售出库单", "004021030005446", SubSystemType.SCM, new object[0])));
            stb.AppendLine(" TS.FID AS FBILLID, ");
            stb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            stb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // The source bill number is read from the entry's _R row rather than from the entry
            // itself.
            stb.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            stb.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            // FCUSTID holds the customer name in the user's locale, not an id, and is null when no
            // name exists in that locale.
            stb.AppendLine(" TCRL.FNAME FCUSTID, ");
            // FRECDEPTID likewise holds the receiving department's localised name.
            stb.AppendLine(" TDP.FNAME AS FRECDEPTID, ");
            stb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            stb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            stb.AppendLine(" 0 AS FBASEQCQTY, ");
            stb.AppendLine(" 0 AS FBASEQCPRICE, ");
            stb.AppendLine(" 0 AS FSECQCQTY, ");
            stb.AppendLine(" 0 AS FBASEINQTY, ");
            stb.AppendLine(" 0 AS FBASEINPRICE, ");
            stb.AppendLine(" 0 AS FSECINQTY, ");
            // Shipped quantities go in unchanged to the out columns: 10 shipped gives FBASEOUTQTY
            // 10, while the in columns stay 0.
            stb.AppendLine(" TSE.FBASEUNITQTY AS FBASEOUTQTY, ");
            stb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            stb.AppendLine(" TSE.FAUXUNITQTY AS FSECOUTQTY ");
            stb.AppendLine(" FROM T_SAL_OUTSTOCK TS ");
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // This is an INNER JOIN on entry id, so an entry without an _R row drops out of the
            // report.
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            stb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCTYPE AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            stb.AppendLine(string.Format(" LEFT JOIN T_BD_CUSTOMER_L TCRL ON TCRL.FCUSTID = TS.FCUSTOMERID AND TCRL.FLOCALEID={0}", this.Context.UserLocale.LCID));
            stb.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDP ON TDP.FDEPTID = TS.FRECDEPTID AND TDP.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // Finance entry rows are matched on bill id and entry id, so each line gets its own
            // price and cost amount.
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            stb.AppendLine(" WHERE ");
            stb.AppendLine(qzDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            stb.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            //避免重复取数 如果销售出库单全部发货 不计算该数据
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));

            //2.期初数据
            GetQcDataSql(lstSql);
        }
        /// <summary>
        ///  销售出库单 库存明细获取期初数据
        /// </summary>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder stb = new StringBuilder();

            // The opening statement ends with GetGroupbyQcSql, so any column selected here without
            // SUM must be part of that grouping.
            stb.AppendLine(GetInsertQcSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(QCSelListFieldSql());
            stb.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            // FORDERBY -200 separates opening rows from the detail rows, which use 0.
            stb.AppendLine(" -200 AS FORDERBY, ");
            stb.AppendLine(" 'I' AS FSTOCKIO, ");
            stb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            stb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            stb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            stb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Earlier shipments are summed with the sign flipped: shipments of 4 and 6 before the
            // period give an opening quantity of -10, which lowers the balance.
            stb.AppendLine(" SUM(0-TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            stb.AppendLine(" SUM(0-TSE.FAUXUNITQTY) AS FSECQCQTY ");
            stb.AppendLine(" FROM T_SAL_OUTSTOCK TS ");
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKENTRY TSE ON TSE.FID=TS.FID ");
            // The header finance table is joined here only so the FISGENFORIOS filter below can be
            // applied.
            stb.AppendLine(" INNER JOIN T_SAL_OUTSTOCKFIN TSF ON TSE.FID=TSF.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            stb.AppendLine(" WHERE ");
            // qcDateFilter picks the bills in the opening window instead of the report period.
            stb.AppendLine(qcDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            stb.AppendLine(" AND (TSF.FISGENFORIOS = 0) ");
            stb.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
