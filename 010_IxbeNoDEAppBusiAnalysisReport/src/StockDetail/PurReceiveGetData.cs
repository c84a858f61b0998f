/*
 * Builds the SQL that feeds receiving bill lines into the stock detail report as inbound rows with
 * positive quantities, priced at the pricing price and local amount. GetFullSql adds the in-period
 * detail statement first and then the opening balance statement from GetQcDataSql. The detail
 * statement keeps only lines whose stock id is above 0 and whose material is flagged as inventory.
 * The opening statement keeps lines with a stock and sums their quantities per group. Both
 * statements reuse the base class's insert prefixes, select lists, join helpers, date filters and
 * comFilter.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    //收料单
    public class PurReceiveGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 取完整物料历史分录表
        /// </summary>
        public override void InitialFullField()
        {
            // The base initialisation runs first, and FEntryTable is then set to the receiving
            // entry table, overriding anything the base left there.
            base.InitialFullField();
            FEntryTable = "T_PUR_RECEIVEENTRY";
        }
        /// <summary>
        /// 收料单 库存明细获取相关数据
        /// </summary>
        public override void GetFullSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            //1.普通物料 
            StringBuilder stb = new StringBuilder();

            // The SELECT built below must keep the column order the insert prefix expects, because
            // each value is placed by position.
            stb.AppendLine(GetInsertSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(SelListFieldSql()); //移动平均特殊列,基本单位出库数量为负数
            stb.AppendLine(" ,0 AS FORDERBY, "); //排序标识
            stb.AppendLine(" 'I' AS FSTOCKIO, "); //标志出入对象
            // The price is turned into local currency by the bill's exchange rate, to match the
            // local amount and currency beside it.
            stb.AppendLine(" ISNULL(TSEF.FPRICE,0)*ISNULL(TSF.FEXCHANGERATE,1) AS FIOPRICE, "); //取单价 取计价价
            // The amount is the local-currency pricing amount, kept positive for receipts, and a
            // null becomes 0.
            stb.AppendLine(" ISNULL(TSEF.FAMOUNT_LC,0) AS FIOAMOUNT, "); //取金额 取计价金额
            stb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, "); //基本单位实收数量增加时为正，减少时为负数
            stb.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            stb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            stb.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));
            stb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            stb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            stb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            // The department comes from the purchasing department on the bill header.
            stb.AppendLine(" TS.FPURDEPTID AS FDEPARTMENTID, ");
            stb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            stb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // These five columns carry no alias and depend on their position; a null BOM id
            // becomes 0.
            stb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // The fixed form id marks every row from this statement as coming from the receiving
            // bill.
            stb.AppendLine(string.Format(" '{0}' AS FFORMID, ", "PUR_ReceiveBill"));
            stb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("收料单", "004021030005443", SubSystemType.SCM, new object[0])));
            stb.AppendLine(" TS.FID AS FBILLID, ");
            stb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            stb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            stb.AppendLine(" TSE.FSRCBILLNO FSRCBILLNO, ");
            stb.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            stb.AppendLine(" ' ' AS FCUSTID, ");
            stb.AppendLine(" ' ' AS FRECDEPTID, ");
            stb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            stb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            stb.AppendLine(" TSE.FDESCRIPTION AS FNOTES, ");
            stb.AppendLine(" 0 AS FBASEQCQTY, ");
            stb.AppendLine(" 0 AS FBASEQCPRICE, ");
            stb.AppendLine(" 0 AS FSECQCQTY, ");
            // Received quantities go in unchanged as inbound: 10 received gives FBASEINQTY 10,
            // while all out columns stay 0.
            stb.AppendLine(" TSE.FBASEUNITQTY AS FBASEINQTY, ");
            stb.AppendLine(" 0 AS FBASEINPRICE, ");
            stb.AppendLine(" TSE.FAUXUNITQTY AS FSECINQTY, ");
            stb.AppendLine(" 0 AS FBASEOUTQTY, ");
            stb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            stb.AppendLine(" 0 AS FSECOUTQTY ");
            stb.AppendLine(" FROM T_PUR_RECEIVE TS ");
            stb.AppendLine(" INNER JOIN T_PUR_RECEIVEENTRY TSE ON TSE.FID=TS.FID ");
            // The source type name is found through the entry's FSRCFORMID in the user's locale,
            // and the LEFT JOIN keeps lines that have no source.
            stb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSE.FSRCFORMID AND TPE.FLOCALEID={0}", this.Context.UserLocale.LCID));
            // Finance entry rows are matched on bill id and entry id together, so each line gets
            // only its own price and amount.
            stb.AppendLine(" INNER JOIN T_PUR_RECEIVEENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            stb.AppendLine(" INNER JOIN T_PUR_RECEIVEFIN TSF ON TSE.FID=TSF.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            // The material base table is joined so that the WHERE clause can test the inventory
            // flag.
            stb.AppendLine(" INNER JOIN T_BD_MATERIALBASE TMB ON TMB.FMaterialId = TSE.FMaterialId");
            stb.AppendLine(" WHERE ");
            stb.AppendLine(qzDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // Only materials whose FISINVENTORY is '1' produce detail rows; other materials on the
            // bill are skipped.
            stb.AppendLine(" AND TMB.FISINVENTORY = '1'");
            stb.AppendLine(" AND TSE.FSTOCKID>0 ");
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));

            //2.期初数据 
            GetQcDataSql(lstSql);
        }

        /// <summary>
        ///   收料单 库存明细获取期初数据
        /// </summary>
        private void GetQcDataSql(List<Kingdee.BOS.App.Data.SqlObject> lstSql)
        {
            StringBuilder stb = new StringBuilder();

            // The opening statement has its own insert prefix and grouping, so any column selected
            // here without SUM must also appear in GetGroupbyQcSql.
            stb.AppendLine(GetInsertQcSql());
            stb.AppendLine(" SELECT ");
            stb.AppendLine(QCSelListFieldSql());
            stb.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            // FORDERBY -200 tells opening rows apart from the detail rows, which use 0.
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
            // Earlier receipts are summed as they are: receipts of 4 and 6 before the period give
            // an opening quantity of 10.
            stb.AppendLine(" SUM(TSE.FBASEUNITQTY) AS FBASEQCQTY, ");
            stb.AppendLine(" SUM(TSE.FAUXUNITQTY) AS FSECQCQTY ");
            stb.AppendLine(" FROM T_PUR_RECEIVE TS ");
            // Only the header, the entry and the helper joins are used here, because no price or
            // amount is read.
            stb.AppendLine(" INNER JOIN T_PUR_RECEIVEENTRY TSE ON TSE.FID=TS.FID ");
            LinkMaterialTable(stb);
            LinkStockTable(stb);
            stb.AppendLine(" WHERE ");
            // qcDateFilter limits the sum to bills in the opening window rather than the report
            // period.
            stb.AppendLine(qcDateFilter);
            stb.AppendLine(string.Format(" AND ({0}) ", comFilter));
            stb.AppendLine(" AND TSE.FSTOCKID>0 ");
            stb.AppendLine(GetGroupbyQcSql());
            lstSql.Add(new SqlObject(stb.ToString(), new List<Kingdee.BOS.SqlParam>()));
        }
    }
}
