/*
 * Builds the SQL that pulls food material consumption bills into the stock detail report by
 * overriding the hooks of AbstractStockDetailGetData. GetFullSql writes an INSERT…SELECT that
 * reads each entry as an outbound ('O') row. Amount and quantities keep their sign when the
 * header's FSTOCKDIRECT is 'GENERAL' and are negated otherwise. Only entries with a base quantity
 * above zero are kept. When IncludeQcData is set, GetQcDataSql adds a grouped statement that turns
 * earlier entries into opening balances with the opposite sign, because consumption reduces stock.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using IxbeNo.SCM.App.Stock.Report.StockDetail;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.SCM.App.Report.StockDetail
{
    /// <summary>
    /// 材料耗用单-报表取数
    /// </summary>
    public class SPMatCustGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 初始化全字段
        /// </summary>
        public override void InitialFullField()
        {
            // Base initialisation runs first, so the FEntryTable value set below wins over
            // anything the base assigns.
            base.InitialFullField();

            FEntryTable = "DE_SP_MATCUST";
        }

        /// <summary>
        /// 构建获取数据的SQL
        /// </summary>
        /// <param name="lstSql">需要返回SQL列表</param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());//公共字段

            #region 业务字段

            // FORDERBY 0 marks detail rows, while GetQcDataSql uses -200 for opening rows.
            strSql.AppendLine(" ,0 AS FORDERBY, ");//固定0
            strSql.AppendLine(" 'O' AS FSTOCKIO, ");//出入库标识

            //单据上的出入库单价，注意为正数
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");
            //单据上的出入库金额,红字退货为负数，其他为正
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN ISNULL(TSE.FAMOUNT,0) ELSE 0-ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");

            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料ID
            strSql.AppendLine(" TS.FCURRID AS FCURRID, ");//币别
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性ID

            // The date column text comes from the shared FFullDate expression, so this statement
            // and the opening statement use the same date.
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));//日期，各类表达式组合

            //下面是交易水平字段
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//创建日期
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批次
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");//仓库ID
            strSql.AppendLine(" TS.FWORKSHOPID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位值ID
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");//仓库状态
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),"); //保管者类型，保管者，生产日期，有效期至，BOM编号

            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "DE_SP_MATCUST"));//FFORMID
            // The bill name is a fixed literal, so every locale sees the same text.
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", "食品材料耗用单"));//FBILLNAME
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//单据分录内码
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编码
            strSql.AppendLine(" TS.FBILLTYPE AS FBILLTYPE, TS.FDOCUMENTSTATUS AS FDOCUMENTSTATUS,");// 业务类型，单据状态

            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//计划跟踪号

            //后面是金额账数量数
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//期初基本单位数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//期初辅单位数量

            strSql.AppendLine(" 0 AS FBASEINQTY, ");//入库基本单位数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//入库单价
            strSql.AppendLine(" 0 AS FSECINQTY, ");//入库辅单位数量

            //下面的出库数量要处理正负，考虑可能是红字退货
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END AS FBASEOUTQTY, ");//出库基本单位数量
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FSECACTUALQTY ELSE (0-TSE.FSECACTUALQTY) END AS FSECOUTQTY ");//出库辅单位数量

            // The note comes from the left-joined localized table, so an entry without text for
            // the current locale still appears, with a single space as its note.
            strSql.AppendLine(" ,ISNULL(TSL.FMEMO,' ') AS FNOTE ");//备注
            strSql.AppendLine(" ,TS.FAPPROVEDATE AS FAPPROVEDATE ");// 单据审核日期
            strSql.AppendLine(" ,ISNULL(TSE.FSRCBILLTYPE,' ') AS FSRCBILLTYPE,ISNULL(TSE.FSRCBILLNO,' ') AS FSRCBILLNO "); //源单类型，源单编号可以考虑从下游单据的来源单据追溯得到
            strSql.AppendLine(" ,0 AS FCUSTID,0 AS FSUPPLIERID ");//客户供应商
            strSql.AppendLine(",ISNULL(TS.FCREATORID,0) AS FCREATORID,ISNULL(TS.FMODIFIERID,0) AS FMODIFIERID,ISNULL(TS.FAPPROVERID,0) AS FAPPROVERID ");//制单人ID，修改人ID，审核人ID
            strSql.AppendLine(",TSE.FSTOCKFLAG AS FSTOCKFLAG ");//库存状态
            //计量单位视图方案
            if (ReadBillUnitAndQty)
            {
                // The bill-unit quantities use the same direction rule, and the inbound bill-unit
                // columns are fixed at 0.
                strSql.AppendLine(string.Format(@" ,TSE.FUNITID AS FUNITID,TSE.FEXTAUXUNITID AS FAUXUNITID,0 AS FINQTY,0 AS FAUXINQTY,
                    CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FQTY ELSE (0-TSE.FQTY) END AS FOUTQTY,
                    CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN TSE.FEXTAUXUNITQTY ELSE (0-TSE.FEXTAUXUNITQTY) END AS FAUXOUTQTY "));
            }

            #endregion

            strSql.AppendLine(" FROM T_SP_MATCUST TS ");
            strSql.AppendLine(" INNER JOIN T_SP_MATCUSTDATA TSE ON TSE.FID=TS.FID ");
            // This is a LEFT JOIN, so a missing localized row does not drop the entry. FLocaleId
            // is written straight into the SQL text.
            strSql.AppendFormat(" LEFT JOIN T_SP_MATCUSTDATA_L TSL ON TSE.FENTRYID=TSL.FENTRYID AND FLOCALEID={0} ", FLocaleId);

            // The material and stock joins must be appended after the FROM and entry joins and
            // before WHERE.
            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);//期间日期过滤
            // The parentheses keep any OR inside comFilter bound to the common conditions only.
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//其他公共过滤
            // Entries with a base quantity of zero or less are excluded from the detail rows.
            strSql.AppendLine(" AND TSE.FBASEQTY > 0  ");//业务特殊：基本单位数量大于０

            // The parameter list is empty because every value is already written into the SQL
            // text.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            if (IncludeQcData)
            {
                // The opening-balance statement is queued second, and only when IncludeQcData is
                // true.
                GetQcDataSql(lstSql);
            }
        } 

        /// <summary>
        /// 获取期初数据的
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Builds the opening-balance statement. It uses qcDateFilter and groups by the columns
            // that GetGroupbyQcSql lists.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());//公共字段

            #region 业务字段

            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            // -200 separates opening rows from the detail rows, which use 0.
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // The signs are the reverse of the detail rows because consumption reduces stock. A
            // 'GENERAL' entry of 4 adds -4 to FBASEQCQTY, and any other direction adds +4, summed
            // per group.
            strSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FBASEQTY) ELSE TSE.FBASEQTY END) AS FBASEQCQTY, ");//期初栏位与单据无关，都是数量，正负取决于库存方向
            strSql.AppendLine(" SUM(CASE WHEN TS.FSTOCKDIRECT='GENERAL' THEN (0-TSE.FSECACTUALQTY) ELSE TSE.FSECACTUALQTY END) AS FSECQCQTY ");

            #endregion

            strSql.AppendLine(" FROM T_SP_MATCUST TS ");
            // This statement does not join the localized table, because the opening rows carry no
            // note.
            strSql.AppendLine(" INNER JOIN T_SP_MATCUSTDATA TSE ON TSE.FID=TS.FID ");

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);//期间日期过滤
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//其他公共过滤
            // The GROUP BY follows the WHERE clause and must match the non-aggregated columns
            // selected above.
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
