/*
 * Builds the two SQL statements that bring stock-status conversion entries into the stock detail
 * report. GetFullSql adds a statement that inserts one detail row per entry under qzDateFilter. It
 * then calls GetQcDataSql, which adds a statement that inserts quantities summed per grouping key
 * under qcDateFilter as opening stock, so lstSql gains the two statements in that order. Both
 * statements use the table prefixes, select lists, date filters and common filter supplied by the
 * base class. Both also derive stock direction and quantity sign from the entry's conversion type.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 状态转换单数据提取实现类
    /// </summary>
    public class StkStockConvertGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// The assignment comes after base.InitialFullField so that it overrides whatever the base
        /// call leaves in FEntryTable.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            //换算单分录
            this.FEntryTable = "T_STK_STOCKCONVERTENTRY";
        }

        /// <summary>
        /// 组织全量数据提取的SQL
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 数据提取
            //数据提取，一定会用来取入库数
            StringBuilder sb = new StringBuilder();
            // The SELECT columns below follow the prefix from GetInsertSql and are matched by
            // position; the unaliased ISNULL(TSE.FBOMID,0) column shows this. Adding, removing or
            // reordering a column must be mirrored in that prefix.
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            // Detail rows get order key 0, while the opening rows built in GetQcDataSql use -200.
            sb.AppendLine(" ,0 AS FORDERBY, ");
            // Conversion type 'A', compared case-insensitively through UPPER, marks the row as
            // outgoing. Every other value, including 'B' and NULL, marks it incoming.
            sb.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN 'O' ELSE 'I' END AS FSTOCKIO, ");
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
            sb.AppendLine(" 'STK_StockConvert' AS FFORMID, ");
            sb.AppendLine(" '" + ResManager.LoadKDString("库存状态转换单", "004021030005485", SubSystemType.SCM)+ "' AS FBILLNAME, ");
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
			sb.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sb.AppendLine(" ' ' AS FCUSTID, ");
            sb.AppendLine(" ' ' AS FRECDEPTID, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FNOTE AS FNOTES, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");//基本单位期初数量
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");//基本单位期初成本
            sb.AppendLine(" 0 AS FSECQCQTY, ");//辅单位期初数量
            // Type 'B' puts the base and secondary quantities in the inbound columns and type 'A'
            // puts them in the outbound ones. For example, an 'A' entry of 5 gives FBASEINQTY 0
            // and FBASEOUTQTY 5. A type that is neither gets 0 in both, although FSTOCKIO still
            // says 'I'.
            sb.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");//基本单位入库数量
            sb.AppendLine(" 0 AS FBASEINPRICE, ");//基本单位入库成本
            sb.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE 0 END AS FSECINQTY, ");//辅单位入库数量
            sb.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");//基本单位出库数量
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");//基本单位出库成本
            sb.AppendLine(" CASE WHEN UPPER(TSE.FCONVERTTYPE)='A' THEN TSE.FSECQTY ELSE 0 END AS FSECOUTQTY ");//辅单位出库数量
            sb.AppendLine(" FROM T_STK_STOCKCONVERT TS ");
            sb.AppendLine(" INNER JOIN T_STK_STOCKCONVERTENTRY TSE ON TSE.FID=TS.FID ");
            // The inner join drops any entry without a matching row in the _R table. The left join
            // keeps entries whose source bill type has no name in the user's locale, which leaves
            // FSRCBILLTYPE null.
            sb.AppendLine(" INNER JOIN T_STK_STOCKCONVERTENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            sb.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPE AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            sb.AppendLine(this.qzDateFilter);
            // comFilter is wrapped in parentheses so that an OR inside it cannot escape the AND
            // with the date filter.
            sb.AppendLine(" AND (" + this.comFilter + ") ");
            // All values are inlined into the SQL text, so the parameter list is empty.
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            #endregion
            // This runs after the detail statement is added, so the opening statement comes second
            // in lstSql.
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
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // The opening quantity is a signed sum: 'B' adds and every other type, NULL included,
            // subtracts. For example, entries B 10 and A 4 under the same grouping key give
            // FBASEQCQTY 10 - 4 = 6.
            sb.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            sb.AppendLine(" SUM(CASE WHEN UPPER(TSE.FCONVERTTYPE)='B' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");
            sb.AppendLine(" FROM T_STK_STOCKCONVERT TS ");
            sb.AppendLine(" INNER JOIN T_STK_STOCKCONVERTENTRY TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(" WHERE ");
            // The opening statement filters with qcDateFilter, while the detail statement uses
            // qzDateFilter.
            sb.AppendLine(this.qcDateFilter);
            sb.AppendLine(" AND (" + this.comFilter + ") ");
            // The grouping clause must cover every non-aggregated column selected above, or the
            // SUMs are rejected. One row is inserted per distinct combination of those columns.
            sb.AppendLine(this.GetGroupbyQcSql());
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            #endregion
        }
    }
}
