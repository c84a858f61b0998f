/*
 * Builds the SQL that brings stock-count loss entries into the stock detail report.
 * BuildFullFilter sets the bill form id before the shared filter is built, and InitialFullField
 * sets the entry table after the shared field setup. GetFullSql adds a statement that inserts one
 * outgoing row per loss entry under qzDateFilter. It then calls GetQcDataSql, which adds a
 * statement that inserts negated loss quantities summed per grouping key under qcDateFilter as
 * opening stock.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;
namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 盘亏数据提取实现类
    /// </summary>
    public class StkStockCountLossGetData : AbstractStockDetailGetData
    {
        public override void BuildFullFilter()
        {
            // The id is assigned before base.BuildFullFilter, so the value is already in place
            // while the base call runs.
            this.FBillFormId = "STK_StockCountLoss";
            base.BuildFullFilter();
        }
        public override void InitialFullField()
        {
            // The assignment follows the base call so that it overrides whatever the base leaves
            // in FEntryTable.
            base.InitialFullField();
            //盘点单分录
            this.FEntryTable = "T_STK_STKCOUNTLOSSENTRY";
        }
        /// <summary>
        /// 组织全量数据提取的SQL
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 数据提取
            //数据提取，一定会用来取入库数
            StringBuilder sb = new StringBuilder();
            // The SELECT columns are matched to GetInsertSql's prefix by position, which the
            // unaliased ISNULL(TSE.FBOMID,0) column shows. Any change in column order must be
            // mirrored there.
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,0 AS FORDERBY, ");
            // Every loss row is outgoing: FBASELOSSQTY and FSECLOSSQTY fill the outbound columns,
            // and the inbound columns stay 0.
            sb.AppendLine(" 'O' AS FSTOCKIO, ");
            sb.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            sb.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" " + this.FFullDate + " AS FDATE, ");
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            sb.AppendLine(" 'STK_StockCountLoss' AS FFORMID, ");
            sb.AppendLine(" '" + ResManager.LoadKDString("盘亏单", "004021030005491", SubSystemType.SCM) + "' AS FBILLNAME, ");
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            // Loss rows have no source bill, customer or receiving department, so these text
            // columns hold a single space rather than NULL.
            sb.AppendLine(" ' ' AS FSRCBILLNO, ");
            sb.AppendLine(" ' ' AS FSRCBILLTYPE, ");
            sb.AppendLine(" ' ' AS FCUSTID, ");
            sb.AppendLine(" ' ' AS FRECDEPTID, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");//基本单位期初数量
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");//基本单位期初成本
            sb.AppendLine(" 0 AS FSECQCQTY, ");//辅单位期初数量
            sb.AppendLine(" 0 AS FBASEINQTY, ");//基本单位入库数量
            sb.AppendLine(" 0 AS FBASEINPRICE, ");//基本单位入库成本
            sb.AppendLine(" 0 AS FSECINQTY, ");//辅单位入库数量
            sb.AppendLine(" TSE.FBASELOSSQTY AS FBASEOUTQTY, ");//基本单位出库数量
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");//基本单位出库成本
            sb.AppendLine(" TSE.FSECLOSSQTY AS FSECOUTQTY ");//辅单位出库数量
            sb.AppendLine(" FROM T_STK_STKCOUNTLOSS TS ");
            sb.AppendLine(" INNER JOIN T_STK_STKCOUNTLOSSENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qzDateFilter);
            // The parentheses keep any OR inside comFilter from escaping the AND with the date
            // filter.
            sb.AppendLine(" AND (" + this.comFilter + ") ");
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            #endregion
            // This runs after the detail statement is added, so lstSql receives the detail
            // statement first and the opening statement second.
            this.GetQcDataSql(lstSql);
        }
        /// <summary>
        /// 组织期初数据提取的SQL
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            #region 数据提取
            //数据提取，一定会用来取入库数
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetInsertQcSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.QCSelListFieldSql());
            sb.AppendLine(", " + this.FFullDate + " AS FDATE, ");
            sb.AppendLine(" -200 AS FORDERBY, ");
            // Opening rows are flagged 'I' even for losses, because the negative sum below carries
            // the direction. They use order key -200 instead of the 0 on detail rows.
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Losses reduce opening stock. For example, loss entries of 3 and 5 under the same
            // grouping key give FBASEQCQTY (0-3)+(0-5) = -8.
            sb.AppendLine(" SUM(0-TSE.FBASELOSSQTY) AS FBASEQCQTY, ");
            sb.AppendLine(" SUM(0-TSE.FSECLOSSQTY) AS FSECQCQTY ");
            sb.AppendLine(" FROM T_STK_STKCOUNTLOSS TS ");
            sb.AppendLine(" INNER JOIN T_STK_STKCOUNTLOSSENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(" AND (" + this.comFilter + ") ");
            // The grouping clause must list every non-aggregated column above for the SUMs to be
            // valid. One opening row is inserted per distinct key.
            sb.AppendLine(this.GetGroupbyQcSql());
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            #endregion
        }
    }
}
