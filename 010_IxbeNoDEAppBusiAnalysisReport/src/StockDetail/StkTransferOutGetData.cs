/*
 * Builds the SQL that feeds a stock detail report with rows from the distributed transfer-out
 * bill, adding each statement to the caller's list without running it. GetFullSql appends, in a
 * fixed order, six statements. First come a detail query and an opening-balance query over the
 * source-side columns. Then comes a detail and opening pair limited to headers whose FVESTONWAY is
 * 'A', and last a pair limited to 'B' that reads the destination-side material, stock, lot and
 * owner columns. Detail statements start with the base class's GetInsertSql text and opening ones
 * with GetInsertQcSql, and all of them share the base date filters, comFilter and stock-join test.
 * InitialFullField must run before GetFullSql, since it sets the owner and entry-table columns and
 * builds the destination-side select list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 分布式调出单:取序时簿数据
    /// </summary>
    public class StkTransferOutGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Destination-side column expressions. The 'B' queries put these where the base FFull*
        /// columns would appear, both in their select list and, by text replacement, inside
        /// comFilter.
        /// </summary>
        string FInOwnerId = "TSE.FOWNERINID";

        string FInOwnerType = "TSE.FOWNERTYPEINID";

        string FInStockOrgId = "TS.FSTOCKINORGID";

        /// <summary>
        /// Stays empty until InitialFullField runs. GetVBSubDateSql and GetVBSubQcDataSql put it
        /// straight into the SELECT list, so InitialFullField must come first.
        /// </summary>
        string selListFieldInSql = "";

        /// <summary>
        /// 初始化自定义字段
        /// </summary>
        public override void InitialFullField()
        {
            // Runs the base setup first so the assignments below override any values it gives
            // these fields. FFullOwnerType and FFullOwnerId are also the exact text that the 'B'
            // queries search for in comFilter.
            base.InitialFullField();
            this.FFullOwnerType = "TSE.FOWNERTYPEID";
            this.FFullOwnerId = "TSE.FOWNERID";
            this.FEntryTable = "T_STK_STKTRANSFEROUTENTRY";
            // Aliases the destination org and owner columns to FSTOCKORGID, FOWNERTYPEID and
            // FOWNERID, so 'B' rows come out under the same names as the other queries. The
            // surrounding spaces keep it from running into neighbouring SQL text.
            selListFieldInSql = string.Format(" {0} AS FSTOCKORGID, {1} AS FOWNERTYPEID, {2} AS FOWNERID ",
                this.FInStockOrgId, this.FInOwnerType, this.FInOwnerId);
        }
        /// <summary>
        /// 获取取数单据的取数SQL
        /// </summary>
        /// <returns></returns>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 取分布式调出单的数据
            // Main detail query: one row per transfer-out line inside qzDateFilter. Nothing runs
            // here; the text goes into lstSql with an empty parameter list, so every value is
            // written inline into the SQL.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");//排序
            // Only direction 'GENERAL' (matched case-insensitively through UPPER) counts as
            // outbound. 'RETURN', any other value and NULL all fall through to 'I'.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 'O' ");//出入库标记
            strSql.AppendLine(" ELSE 'I' END AS FSTOCKIO, ");
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");//进出价格
            // The amount is negated only for 'RETURN'. For example, amount 300 on a return line
            // gives -300, and on a general or any other line gives 300. A NULL amount becomes 0
            // first.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN 0-ISNULL(TSE.FAMOUNT,0) ELSE ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");//进出金额
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");//本位币内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));//进出日期
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//单据创建日期
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" 0 AS FDEPARTMENTID, ");//部门
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态 
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFEROUT"));//单据的FormId
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调出单", "004021030005500", SubSystemType.SCM)));//单据类型中文名
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//行号
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编码
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");//客户
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");//采购部门
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");//单据类型
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//业务批次号      
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");//备注
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//期初数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//期初辅数量
            // Quantities are split by direction. A 'RETURN' line with base quantity 5 gives
            // FBASEINQTY -5 and FBASEOUTQTY 0, and a 'GENERAL' line gives 0 and 5. A line with any
            // other direction gives 0 in both while still carrying its amount.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN (0-TSE.FBASEQTY) ELSE 0 END AS FBASEINQTY, ");//进货数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//进货单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN (0-TSE.FSECQTY)  ELSE 0 END AS FSECINQTY, ");//辅数量
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");//发货数量
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");//发货单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY  ELSE 0 END AS FSECOUTQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUT TS ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY TSE ON TSE.FID=TS.FID ");
            // The inner join drops lines that have no row in the _R table. The source bill type
            // name comes through a left join on the user's locale id, so a missing translation
            // leaves FSRCBILLTYPE NULL but keeps the row.
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            // Here the base helper LinkMaterialTable is used, while the 'B' queries join
            // T_BD_MATERIAL on FDESTMATERIALID themselves.
            LinkMaterialTable(strSql);
            if (this.FilterIncludeStock())
            {
                // T_BD_STOCK is joined on the source stock only when FilterIncludeStock is true,
                // which gives the WHERE clause the alias TBS.
                strSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            // qzDateFilter comes right after WHERE, so it must be a complete condition. comFilter
            // is wrapped in parentheses so any OR inside it cannot escape the AND chain.
            strSql.AppendLine(this.qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            // SQL treats NULL<>'1' as unknown, so headers whose flag is NULL are excluded along
            // with those flagged '1'.
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");//通过顶层库存操作单据引用不执行
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
            #region 取期初数据
            // The order of these calls is the order the statements land in lstSql: source-side
            // opening, then the 'A' pair, then the 'B' pair.
            GetQcDataSql(lstSql);
            #endregion
            #region  分布式调出单出入库独立核算的出库记录
            #region 里外顺序
            GetVASubDateSql(lstSql);
            #endregion
            #region 期初数据
            GetVASubQcDataSql(lstSql);
            #endregion
            #endregion
            #region  虚拟仓委外调拨单出入库独立核算的入库记录
            #region 里外顺序
            GetVBSubDateSql(lstSql);
            #endregion
            #region 期初数据
            GetVBSubQcDataSql(lstSql);
            #endregion
            #endregion
        }
        /// <summary>
        /// 取期初数据
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Source-side opening balance. Lines inside qcDateFilter are summed into one row per
            // org, owner, material, lot, MTO number, stock, location, status, keeper, dates, BOM
            // and FFullDate value.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.QCSelListFieldSql());
            strSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));//进出日期
            // -200 keeps opening rows apart from the 0 that detail rows carry in FORDERBY.
            strSql.AppendLine(" -200 AS FORDERBY, ");//排序
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标记
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//业务批次号
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态 
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15
            // Every line is subtracted whatever its direction, and the row is still flagged 'I'.
            // For example, two lines of 4 and 6 in one group give FBASEQCQTY -10.
            strSql.AppendLine(" SUM(0-TSE.FBASEQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(0-TSE.FSECQTY)  AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUTENTRY TSE ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUT TS ON TSE.FID=TS.FID ");
            LinkMaterialTable(strSql);
            if (this.FilterIncludeStock())
            {
                // This is an INNER JOIN, so when the stock filter is on, a line whose source stock
                // has no T_BD_STOCK row is left out of the sum.
                strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(this.qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");//通过顶层库存操作单据引用不执行
            //根据多个维度表达式过滤 加速 2012-03-22
            strSql.AppendLine(string.Format(" GROUP BY TS.FSTOCKORGID,{0},{1},TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ",
                this.FFullOwnerType, this.FFullOwnerId));
            // The grouping repeats the ISNULL expressions exactly as selected. SQL needs
            // non-aggregated select items to match grouping expressions, so a change on one side
            // must be mirrored on the other.
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FSRCSTOCKID,ISNULL(TSE.FSRCSTOCKLOCID,0),TSE.FSRCSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            // FFullDate goes last with no trailing comma, closing the list that the previous line
            // leaves open.
            strSql.AppendLine(FFullDate);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 虚拟仓委外调拨单出入库独立核算的出库记录(独立核算日期)
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetVASubDateSql(List<SqlObject> lstSql)
        {
            // Detail rows for headers with FVESTONWAY 'A'. They use the same source stock and
            // material as the main query, but the status is the destination status and every row
            // is flagged 'I'. The full base quantity lands in the inbound columns, and the amount
            // is not negated.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");//排序
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标记
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");//进出价格
            strSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");//进出金额
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");//本位币内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));//进出日期
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//单据创建日期
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" 0 AS FDEPARTMENTID, ");//部门
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态 
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFEROUT"));//单据的FormId
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调出单", "004021030005500", SubSystemType.SCM)));//单据类型中文名
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//行号
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编码
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");//客户
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");//采购部门
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");//单据类型
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//业务批次号      
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");//备注
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//期初数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//期初辅数量
            // There is no direction test here, so a return line with quantity 5 still gives
            // FBASEINQTY 5.
            strSql.AppendLine(" TSE.FBASEQTY AS FBASEINQTY, ");//进货数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//进货单价
            strSql.AppendLine(" TSE.FSECQTY AS FSECINQTY, ");//进货辅数量
            strSql.AppendLine(" 0 AS FBASEOUTQTY, ");//发货数量 
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");//发货单价
            strSql.AppendLine(" 0 AS FSECOUTQTY ");//发货辅助数量
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUT TS ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY TSE ON TSE.FID=TS.FID ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            LinkMaterialTable(strSql);
            if (this.FilterIncludeStock())
            {
                strSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(this.qzDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            // The main query has no FVESTONWAY condition and the same date, filter and joins, so
            // each 'A' line yields a row there and another row here.
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY='A' ");//通过顶层库存操作单据引用不执行
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 虚拟仓委外调拨单出入库独立核算的出库记录的期初余额(期初往来日期)
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetVASubQcDataSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.QCSelListFieldSql());
            strSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));//进出日期
            strSql.AppendLine(" -200 AS FORDERBY, ");//排序
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标记
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//业务批次号
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态 
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15     
            strSql.AppendLine(" SUM(TSE.FBASEQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FSECQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUT TS ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY TSE ON TSE.FID=TS.FID ");
            LinkMaterialTable(strSql);
            if (this.FilterIncludeStock())
            {
                strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(this.qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter));

            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY='A' ");//通过顶层库存操作单据引用不执行
            //根据多个维度表达式过滤 加速 2012-03-22
            strSql.AppendLine(string.Format(" GROUP BY {0},{1},{2},TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ",
                this.FFullStockOrgId, this.FFullOwnerType, this.FFullOwnerId));
            // The grouping takes the org from the base FFullStockOrgId and the status from
            // FDESTSTOCKSTATUSID, matching what is selected above.
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FSRCSTOCKID,ISNULL(TSE.FSRCSTOCKLOCID,0),TSE.FDESTSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            strSql.AppendLine(FFullDate);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 虚拟仓委外调拨单出入库独立核算的入库记录(独立核算日期)
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetVBSubDateSql(List<SqlObject> lstSql)
        {
            // Detail rows for headers with FVESTONWAY 'B', read from the destination side. These
            // include destination material, stock, location, lot, MTO number, keeper, dates and
            // BOM, plus the org and owner from selListFieldInSql.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.selListFieldInSql);
            // SelListFieldSql is not used here. The destination org and owner columns come first,
            // and the entry table name and entry id are written out after them.
            strSql.AppendLine(",'T_STK_STKTRANSFEROUTENTRY' AS FENTRYTABLE,TSE.FENTRYID AS FBILLENTRYID ");
            strSql.AppendLine(" ,0 AS FORDERBY, ");//排序
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标记
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");//进出价格
            strSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");//进出金额
            strSql.AppendLine(" TSE.FDESTMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");//本位币内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));//出入库日期
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//单据创建日期
            strSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" 0 AS FDEPARTMENTID, ");//部门
            strSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态   
            // ISNULL turns a missing destination BOM into 0, whereas the source-side queries pass
            // FBOMID through unchanged.
            strSql.AppendLine(" TSE.FKEEPERTYPEINID AS FKEEPERTYPEID,TSE.FKEEPERINID AS FKEEPERID,TSE.FDESTPRODUCEDATE AS FPRODUCEDATE,TSE.FDESTEXPIRYDATE AS FEXPIRYDATE,ISNULL(TSE.FDESTBOMID,0) AS FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TRANSFEROUT"));//单据的FormId
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("分步式调出单", "004021030005500", SubSystemType.SCM)));//单据类型中文名
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//行号
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编码
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            strSql.AppendLine(" ' ' AS FCUSTID, ");//客户
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");//采购部门
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");//单据类型
            strSql.AppendLine(" ISNULL(TSE.FDESTMTONO, ' ') AS FMTONO, ");//业务批次号      
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");//备注
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//期初数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//期初辅数量
            strSql.AppendLine(" TSE.FBASEQTY AS FBASEINQTY, ");//进货数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//进货单价
            strSql.AppendLine(" TSE.FSECQTY AS FSECINQTY, ");//进货辅数量
            strSql.AppendLine(" 0 AS FBASEOUTQTY, ");//发货数量 
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");//发货单价
            strSql.AppendLine(" 0 AS FSECOUTQTY ");//发货辅助数量
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUT TS ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY TSE ON TSE.FID=TS.FID ");//调出单明细
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", base.Context.UserLocale.LCID));
            // The material join is built here so that it matches on FDESTMATERIALID, the material
            // this query reports.
            if (this.FilterIncludeMaterial())
            {
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FDESTMATERIALID=TM.FMATERIALID ");
            }
            if (this.FilterIncludeStock())
            {
                strSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(this.qzDateFilter);
            // comFilter is rewritten by plain text replacement. Each occurrence of the base org
            // column, TSE.FOWNERTYPEID and TSE.FOWNERID becomes its destination counterpart; for
            // example, 'TSE.FOWNERID IN (100)' becomes 'TSE.FOWNERINID IN (100)'. Owner type is
            // replaced before owner id, and any other text matching these strings is rewritten
            // too.
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace(this.FFullStockOrgId, this.FInStockOrgId)
                .Replace(this.FFullOwnerType, this.FInOwnerType).Replace(this.FFullOwnerId, this.FInOwnerId)));

            // Only 'B' headers are taken here. As in the 'A' case, the main query also picks up
            // these lines on the source side.
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY='B' ");//通过顶层库存操作单据引用不执行
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 虚拟仓委外调拨单出入库独立核算的入库记录的期初余额(期初往来日期)
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetVBSubQcDataSql(List<SqlObject> lstSql)
        {
            // Opening balance for the 'B' destination side. It is summed positively per
            // destination org, owner, material, lot, MTO number, stock, location, status, keeper,
            // dates, BOM and FFullDate value.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            // This starts with selListFieldInSql rather than QCSelListFieldSql, so the leading
            // columns of each opening row are the destination org and owner.
            strSql.AppendLine(this.selListFieldInSql);
            strSql.AppendLine(string.Format(", {0} AS FDATE, ", this.FFullDate));//进出日期
            strSql.AppendLine(" -200 AS FORDERBY, ");//排序
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//出入库标记
            strSql.AppendLine(" TSE.FDESTMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' ') AS FLOTNO, ");//批号
            strSql.AppendLine(" ISNULL(TSE.FDESTMTONO, ' ') AS FMTONO, ");//业务批次号
            strSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态 
            strSql.AppendLine(" TSE.FKEEPERTYPEINID AS FKEEPERTYPEID,TSE.FKEEPERINID AS FKEEPERID,TSE.FDESTPRODUCEDATE AS FPRODUCEDATE,TSE.FDESTEXPIRYDATE AS FEXPIRYDATE,ISNULL(TSE.FDESTBOMID,0) AS FBOMID,");//保管人,生产日期,到期日期,BOM,2014-08-15
            strSql.AppendLine(" SUM(TSE.FBASEQTY) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(TSE.FSECQTY) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFEROUT TS ");
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFEROUTENTRY TSE ON TSE.FID=TS.FID ");//调出单明细
            if (this.FilterIncludeMaterial())
            {
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FDESTMATERIALID=TM.FMATERIALID ");
            }
            if (this.FilterIncludeStock())
            {
                strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");
            strSql.AppendLine(this.qcDateFilter);
            // This is the same source-to-destination rewrite of comFilter as in GetVBSubDateSql.
            strSql.AppendLine(string.Format(" AND ({0}) ", this.comFilter.Replace(this.FFullStockOrgId, this.FInStockOrgId)
                .Replace(this.FFullOwnerType, this.FInOwnerType).Replace(this.FFullOwnerId, this.FInOwnerId)));

            // The date condition is ANDed a second time, in parentheses. Since it is the same
            // text, the rows selected do not change.
            strSql.AppendLine(string.Format(" AND ({0}) ", this.qcDateFilter));

            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') AND TS.FVESTONWAY='B' ");//通过顶层库存操作单据引用不执行
            //根据多个维度表达式过滤 加速 2012-03-22
            strSql.AppendLine(string.Format(" GROUP BY {0},{1},{2},TSE.FDESTMATERIALID,ISNULL(TSE.FAUXPROPID,0), ",
                this.FInStockOrgId, this.FInOwnerType, this.FInOwnerId));
            // The grouping uses the FIn* columns so it lines up with selListFieldInSql. Each
            // expression, including ISNULL(TSE.FDESTBOMID,0), must match its selected form
            // exactly.
            strSql.AppendLine(" ISNULL(TSE.FDESTLOT_TEXT,' '),ISNULL(TSE.FDESTMTONO, ' '),TSE.FDESTSTOCKID,ISNULL(TSE.FDESTSTOCKLOCID,0),TSE.FDESTSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEINID,TSE.FKEEPERINID,TSE.FDESTPRODUCEDATE,TSE.FDESTEXPIRYDATE,ISNULL(TSE.FDESTBOMID,0),");
            // FFullDate closes the grouping list, as in the other opening queries, giving one row
            // per date value.
            strSql.AppendLine(FFullDate);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
