/*
 * Builds the SQL that pulls store return bills into the stock detail report by filling in the
 * hooks of AbstractStockDetailGetData. GetFullSql writes one INSERT…SELECT that starts with the
 * base class's insert text and common columns, then adds this bill's columns. Each entry is read
 * as an inbound ('I') row whose quantity and amount are negated, so a return lowers stock. When
 * IncludeQcData is set, GetQcDataSql adds a second statement that sums entries from before the
 * period into opening-balance rows. Both statements take their filters from the shared fields
 * qzDateFilter, qcDateFilter and comFilter.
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
    /// 门店退货单-报表取数
    /// </summary>
    public class DRBGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 初始化全字段
        /// </summary>
        public override void InitialFullField()
        {
            // Base initialisation runs first, so the entry-table name assigned below overrides any
            // value the base sets.
            base.InitialFullField();

            FEntryTable = "T_SCMS_DRBETY";
        }

        /// <summary>
        /// 构建获取数据的SQL
        /// </summary>
        /// <param name="lstSql">需要返回SQL列表</param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();

            // The SELECT begins with the common columns from SelListFieldSql, so every business
            // column after it starts or ends with a comma.
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());//公共字段
            #region 业务字段

            // Detail rows get FORDERBY 0, while the opening-balance rows built in GetQcDataSql get
            // -200, so the two kinds of row stay apart.
            strSql.AppendLine(" ,0 AS FORDERBY, ");//固定0
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标识
           
            // The "--" notes inside these SQL fragments end only at the line break that AppendLine
            // adds. Writing them with AppendFormat would comment out the SQL that follows.
            strSql.AppendLine(" ISNULL(TSEF.FPRICE,0) AS FIOPRICE,\t\t\t--单据上的出入库单价 ");
            // The price stays positive but the amount is negated, for example FAMOUNT_LC 100
            // becomes -100. ISNULL wraps the negation, so a NULL amount yields 0.
            strSql.AppendLine(" ISNULL(0-TSEF.FAMOUNT_LC,0) AS FIOAMOUNT,\t\t\t--单据上的出入库金额 ");

            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID,\t\t\t\t--物料ID ");
            strSql.AppendLine(" ISNULL(TSF.FSETTLECURRID,0) AS FCURRID,\t\t--币别 ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,\t\t--辅助属性ID ");

            // AppendFormat adds no line break. The fragment ends with ", " and the next fragment
            // starts with a space, which keeps the tokens apart.
            strSql.AppendFormat(" {0} AS FDATE, ", FFullDate);//日期，各类表达式组合

            //下面是交易水平字段
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE,\t\t\t\t--创建日期 ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO,\t\t--批次 ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID,\t\t\t\t\t--仓库ID ");
            strSql.AppendLine(" TS.FMRDEPTID AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID,\t--仓位值ID ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID,\t\t--仓库状态 ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0), --保管者类型，保管者，生产日期，有效期至，BOM编号 ");

            strSql.AppendFormat(" '{0}' AS FFORMID, ", "DE_SCMS_DRB");//单据标识
            strSql.AppendFormat(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("门店退货单", "016003000000331", (SubSystemType)13));//单据类型名
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//单据分录内码
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编码
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, TS.FDOCUMENTSTATUS AS FDOCUMENTSTATUS,");// 业务类型，单据状态

            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//计划跟踪号

            //后面是金额账数量数
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//期初基本单位数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//期初辅单位数量

            // A return counts as negative inbound quantity. An entry with FBASEUNITQTY 5 gives
            // FBASEINQTY -5, and the auxiliary quantity is negated the same way, while the out
            // columns stay 0.
            strSql.AppendLine(" 0-TSE.FBASEUNITQTY AS FBASEINQTY, ");//入库基本单位数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//入库单价
            strSql.AppendLine(" 0-TSE.FExtAuxUnitQty AS FSECINQTY, ");//入库辅单位数量

            strSql.AppendLine(" 0 AS FBASEOUTQTY, ");//出库基本单位数量
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");
            strSql.AppendLine(" 0 AS FSECOUTQTY ");//出库辅单位数量

            strSql.AppendLine(" ,TSE.FNOTE AS FNOTE ");//备注
            strSql.AppendLine(" ,TS.FAPPROVEDATE AS FAPPROVEDATE ");// 单据审核日期
            strSql.AppendLine(" ,TSE.FSRCBILLTYPEID ");//源单类型
            strSql.AppendLine(" ,TSE.FSRCBILLNO  "); //源单编号可以考虑从下游单据的来源单据追溯得到
            strSql.AppendLine(" ,0 AS FCUSTID,TSE.FDETAILSUPPLIERID ");//客户供应商
            strSql.AppendLine(",ISNULL(TS.FCREATORID,0) AS FCREATORID,ISNULL(TS.FMODIFIERID,0) AS FMODIFIERID,ISNULL(TS.FAPPROVERID,0) AS FAPPROVERID ");//制单人ID，修改人ID，审核人ID
            strSql.AppendLine(",TSE.FSTOCKFLAG AS FSTOCKFLAG ");//库存状态

            //计量单位视图方案
            if (ReadBillUnitAndQty)
            {
                // The bill-unit quantities follow the same sign rule: inbound values are negated
                // and outbound values are fixed at 0.
                strSql.AppendLine(" ,TSE.FUNITID AS FUNITID,TSE.FEXTAUXUNITID AS FAUXUNITID,0-TSE.FRMREALQTY AS FINQTY,0-TSE.FEXTAUXUNITQTY AS FAUXINQTY,0 AS FOUTQTY,0 AS FAUXOUTQTY ");
            }

            #endregion
            
            strSql.AppendLine(" FROM T_SCMS_DRB TS  ");//表头表
            // All joins are inner, so an entry appears only if it has rows in the header, header
            // finance, entry and entry finance tables.
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TS.FID = TSF.FID ");
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBETY TSE ON TSE.FID=TS.FID  ");//表体表
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID ");

            // These helpers append their joins to the same builder, so they must run after the
            // FROM clause and before WHERE.
            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qzDateFilter);//期间日期过滤
            // The parentheses keep any OR inside comFilter from escaping the AND with the date
            // filter.
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//其他公共过滤

            // The parameter list is empty because every value is already written into the SQL
            // text.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            // The opening-balance statement is added after the detail statement, and only when
            // IncludeQcData is true.
            if (IncludeQcData)
            {
                GetQcDataSql(lstSql);
            }
        }

        /// <summary>
        /// 获取期初数据的
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Builds the opening-balance statement. It uses the same joins as GetFullSql but
            // applies qcDateFilter and groups the rows.
            StringBuilder strSql = new StringBuilder();

            // QCSelListFieldSql supplies the leading columns, which is why the first business
            // column below starts with a comma.
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());//公共字段

            #region 业务字段

            strSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");
            strSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID, 0),");
            // Quantities are summed after negation. Two earlier entries of 3 and 2 base units give
            // FBASEQCQTY -5 for their group.
            strSql.AppendLine(" SUM(0-TSE.FBASEUNITQTY) AS FBASEQCQTY,   --期初基本单位数量 ");
            strSql.AppendLine(" SUM(0-TSE.FExtAuxUnitQty) AS FSECQCQTY   --期初单位数量 ");

            #endregion

            strSql.AppendLine(" FROM T_SCMS_DRB TS  ");
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TS.FID = TSF.FID ");
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBETY TSE ON TSE.FID=TS.FID  ");
            strSql.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID ");

            LinkMaterialTable(strSql);
            LinkStockTable(strSql);

            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(qcDateFilter);//期间日期过滤
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//其他公共过滤
            // The GROUP BY must come after WHERE, and it has to cover the non-aggregated columns
            // selected above. Adding a plain column here means the grouping text must change too.
            strSql.AppendLine(GetGroupbyQcSql());

            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
