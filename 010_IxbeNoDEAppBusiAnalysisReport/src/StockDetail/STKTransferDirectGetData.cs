/*
 * Builds the SQL that feeds direct-transfer documents into a stock detail report, as INSERT ...
 * SELECT statements appended to the caller's list. Each transfer line is read from two sides: the
 * destination side (FDEST stock, location and status, the in keeper, the material, the entry
 * owner) and the source side (FSRC stock, material and BOM, the out keeper, the out org and out
 * owner). Each side gets a detail statement for lines inside the query period and a grouped
 * opening-balance statement for lines before it. GetFullSql appends all four in the order
 * destination detail, destination opening, source detail, source opening. All four use the base
 * class's insert prefixes, date filters and shared comFilter, and rely on InitialFullField having
 * pointed the owner and entry-table fields at this document's columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.HS.App.Report;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    // 直接调拨
    public class STKTransferDirectGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// Source-side column expressions. The two source-side methods select these in place of the
        /// destination org and owner columns, and swap them into comFilter for those columns.
        /// </summary>
        private string FOutOwnerId = "TSE.FOWNEROUTID";
        private string FoutOwnerType = "TSE.FOWNERTYPEOUTID";
        private string FOutStockOrgId = "TS.FSTOCKOUTORGID";

        /// <summary>
        /// Runs the base defaults first, then points the shared owner and entry-table fields at the
        /// destination side of the transfer entry. The source side uses the three private fields
        /// above instead.
        /// </summary>
        public override void InitialFullField()
        {
            base.InitialFullField();
            FFullOwnerType = "TSE.FOWNERTYPEID";
            FFullOwnerId = "TSE.FOWNERID";
            FEntryTable = "T_STK_STKTRANSFERINENTRY";
        }

        public override void GetFullSql(List<SqlObject> lstSql)
        {
            #region 单据数据
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(SelListFieldSql());
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            // On the destination side, only GENERAL lines are inbound. Every other direction
            // value, RETURN included, gives 'O'.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 'I' ");
            strSql.AppendLine(" ELSE 'O' END AS FSTOCKIO, ");//进出库方向
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");//成本
            // Only RETURN negates the amount and the out quantity. A RETURN line of 5 base units
            // gives FSTOCKIO 'O', FBASEINQTY 0 and FBASEOUTQTY -5. A line whose direction is
            // neither GENERAL nor RETURN gives 'O', zero quantities and a positive amount.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN 0-ISNULL(TSE.FAMOUNT,0) ELSE ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");//成本金额
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");//币别
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            // FFullDate is a base-class expression. The opening statements group by the same
            // expression, so detail and opening rows carry comparable dates.
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));//日期
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//创建时间
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批次
            // Stock, location and status are the destination columns, which match the destination
            // owner columns set in InitialFullField.
            strSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");//调入仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID AS FBOMID,");//入库保管者
            // This form id literal is the same value the WHERE clause uses to keep only
            // direct-transfer rows.
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TransferDirect"));//单据表单标识
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("直接调拨单", "004021030005494", SubSystemType.SCM)));//单据名称
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//行号
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编号
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");//源单编号
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");//源单类型
            strSql.AppendLine(" ' ' AS FCUSTID, ");//往来单位
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");//领料部门
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");//单据类型
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//MTO号
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");//备注
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//基本单位期初数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//基本单位期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//辅助单位期初数量
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");//基本单位入库数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//基本单位入库单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY ELSE 0 END AS FSECINQTY, ");//辅助单位入库数量
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN 0-TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");//基本单位出库数量
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");//基本单位出库单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='RETURN' THEN (0-TSE.FSECQTY) ");//辅助单位出库数量
            strSql.AppendLine(" ELSE 0 END AS FSECOUTQTY ");//辅助单位出库数量
            strSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");//调拨单主表
            strSql.AppendLine(" INNER JOIN  T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID ");
            // Inner join: an entry with no row in the _R table produces no detail row.
            strSql.AppendLine(" INNER JOIN  T_STK_STKTRANSFERINENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            // The left join keeps lines whose source bill type has no name in the user's locale,
            // leaving FSRCBILLTYPE null. The locale id is formatted straight into the text.
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            LinkMaterialTable(strSql);
            // The stock table is joined only when FilterIncludeStock returns true. Detail
            // statements use a LEFT JOIN here, while the opening statements use an INNER JOIN.
            if (FilterIncludeStock())
            {
                strSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");//条件
            strSql.AppendLine(qzDateFilter);//开始日期到结束日期内发生的业务
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//条件
            // The <> test also drops documents whose FISGENFORIOS is NULL, because the comparison
            // is not true for NULL. The object-type test keeps only direct transfers among the
            // rows of the transfer-in tables.
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            strSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TransferDirect");
            // No parameters are passed, because every value, filters and locale id included, is
            // already part of the text.
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion

            //期初数量
            GetQcDataSql(lstSql);
            //调出
            GetSubDateSql(lstSql);
            GetSubQcDataSql(lstSql);
        }

        /// <summary>
        /// Sums destination-side lines matched by qcDateFilter into one opening row per org, owner,
        /// material, auxiliary property, lot, MTO, stock, location, status, keeper, production and
        /// expiry dates, BOM and date expression.
        /// </summary>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // 取得期初数据
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(QCSelListFieldSql());
            strSql.AppendLine(string.Format(", {0} AS FDATE, ", FFullDate));//日期
            // -200 sets opening rows apart from the 0 used by detail rows. They are all flagged
            // 'I' because the summed quantity carries its own sign.
            strSql.AppendLine(" -200 AS FORDERBY, ");
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//进出库方向
            strSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批次
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//MTO号
            strSql.AppendLine(" TSE.FDESTSTOCKID AS FSTOCKID, ");//调入仓库
            strSql.AppendLine(" ISNULL(TSE.FDESTSTOCKLOCID,0) AS FSTOCKLOCID, ");//调入仓位
            strSql.AppendLine(" TSE.FDESTSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态
            strSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID AS FBOMID,");//入库保管者
            // Each CASE pair reduces to adding the line quantity whatever the direction: GENERAL
            // gives qty - 0, any other value gives 0 - (0 - qty). A GENERAL line of 10 and a
            // RETURN line of 3 sum to 13, the same net that the detail rows give (in 10 minus out
            // -3).
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END ");//基本数量
            strSql.AppendLine("  - CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0 ELSE 0-TSE.FBASEQTY END ) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY ELSE 0 END ");//辅助数量
            strSql.AppendLine("  - CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0 ELSE 0-TSE.FSECQTY END ) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");//调拨单主表
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID ");
            LinkMaterialTable(strSql);
            if (FilterIncludeStock())
            {
                // Inner join: lines whose destination stock has no T_BD_STOCK row are left out of
                // the opening balance.
                strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FDESTSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");//条件
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter));//条件
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            // AppendFormat adds no line break. The GROUP BY text that follows starts with a space,
            // so the two clauses stay apart.
            strSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TransferDirect");
            // Owner grouping columns come from FFullOwnerType and FFullOwnerId, so they follow
            // InitialFullField. FFullDate is grouped as well because it is selected as FDATE.
            strSql.AppendLine(string.Format(" GROUP BY TS.FSTOCKORGID,{0},{1},TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ",
                FFullOwnerType, FFullOwnerId));
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FDESTSTOCKID,ISNULL(TSE.FDESTSTOCKLOCID,0),TSE.FDESTSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID,");
            strSql.AppendLine(FFullDate);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }

        // 调出
        private void GetSubDateSql(List<SqlObject> lstSql)
        {
            // Source-side detail rows. Instead of SelListFieldSql it writes its own org, owner,
            // entry-table and entry-id columns, so each row is booked against the out org and out
            // owner.
            StringBuilder strSql = new StringBuilder();
            #region 单据数据
            strSql.AppendLine(GetInsertSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(string.Format(" {0} AS FSTOCKORGID, ", FOutStockOrgId));
            strSql.AppendLine(string.Format(" {0} AS FOWNERTYPEID, ", FoutOwnerType));
            strSql.AppendLine(string.Format(" {0} AS FOWNERID ", FOutOwnerId));
            strSql.AppendLine(string.Format(" , '{0}' AS FENTRYTABLE, ", FEntryTable));
            strSql.AppendLine(string.Format(" {0} AS FBILLENTRYID ", FEntryIdKey));
            strSql.AppendLine(" ,0 AS FORDERBY, ");
            // Directions flip relative to the destination side: GENERAL is outbound from the
            // source stock, and any other value is inbound.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 'O' ");
            strSql.AppendLine(" ELSE 'I' END AS FSTOCKIO, ");//进出库方向
            strSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");//成本
            // As with the in quantity below, the amount is negated for lines other than GENERAL.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN ISNULL(TSE.FAMOUNT,0) ELSE 0-ISNULL(TSE.FAMOUNT,0) END AS FIOAMOUNT, ");//成本金额
            // From here the material, stock, location, status, keeper and BOM come from the FSRC
            // and OUT columns of the same entry.
            strSql.AppendLine(" TSE.FSRCMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");//币别
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));//日期
            strSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");//创建时间
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批次
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");
            strSql.AppendLine(" 0 AS FDEPARTMENTID, ");
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");
            strSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            strSql.AppendLine(" TSE.FKEEPERTYPEOUTID,TSE.FKEEPEROUTID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FSRCBOMID,");//出库保管者
            strSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_TransferDirect"));//单据表单标识
            strSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("直接调拨单", "004021030005821", SubSystemType.SCM)));//单据名称
            strSql.AppendLine(" TS.FID AS FBILLID, ");//单据内码
            strSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");//行号
            strSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");//单据编号
            strSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");//源单编号
            strSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");//源单类型
            strSql.AppendLine(" ' ' AS FCUSTID, ");//往来单位
            strSql.AppendLine(" ' ' AS FRECDEPTID, ");//领料部门
            strSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");//单据类型
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//MTO号
            strSql.AppendLine(" TSE.FNOTE AS FNOTES, ");//备注
            strSql.AppendLine(" 0 AS FBASEQCQTY, ");//基本单位期初数量
            strSql.AppendLine(" 0 AS FBASEQCPRICE, ");//基本单位期初单价
            strSql.AppendLine(" 0 AS FSECQCQTY, ");//辅助单位期初数量
            // Any direction other than GENERAL lands as a negative in-quantity: a RETURN line of 5
            // gives FBASEINQTY -5 and FBASEOUTQTY 0. A GENERAL line of 5 gives FBASEINQTY 0 and
            // FBASEOUTQTY 5. Unlike the destination side, other direction values are not zeroed.
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0  ELSE (0-TSE.FBASEQTY) END AS FBASEINQTY, ");//基本单位入库数量
            strSql.AppendLine(" 0 AS FBASEINPRICE, ");//基本单位入库单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0  ELSE (0-TSE.FSECQTY) END AS FSECINQTY, ");//辅助单位入库数量
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");//基本单位出库数量
            strSql.AppendLine(" 0 AS FBASEOUTPRICE, ");//基本单位出库单价
            strSql.AppendLine(" CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY ELSE 0 END AS FSECOUTQTY ");//辅助单位出库数量
            strSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");//调拨单主表
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID ");
            strSql.AppendLine(" INNER JOIN  T_STK_STKTRANSFERINENTRY_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0} ", Context.UserLocale.LCID));
            // The material join is written out here on FSRCMATERIALID, so material filters apply
            // to the source material.
            if (FilterIncludeMaterial())
            {
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FSRCMATERIALID=TM.FMATERIALID ");
            }
            if (FilterIncludeStock())
            {
                strSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");//条件
            strSql.AppendLine(qzDateFilter);//开始日期到结束日期内发生的业务
            // comFilter names the destination org and owner columns. Replacing them with the out
            // columns makes org and owner conditions test the source side. The owner-type text is
            // not contained in the owner-id text or the other way round, so the two replacements
            // do not interfere.
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter.Replace(FFullStockOrgId, FOutStockOrgId)
                .Replace(FFullOwnerType, FoutOwnerType).Replace(FFullOwnerId, FOutOwnerId)));//条件
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            strSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TransferDirect");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            #endregion
        }

        /// <summary>
        /// Opening balance for the source side. It uses the same rewritten filter as GetSubDateSql,
        /// but the pre-period date filter and a GROUP BY on the out org, out owner and source
        /// dimensions.
        /// </summary>
        private void GetSubQcDataSql(List<SqlObject> lstSql)
        {
            // 取得期初数据
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetInsertQcSql());
            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(string.Format(" {0} AS FSTOCKORGID, ", FOutStockOrgId));
            strSql.AppendLine(string.Format(" {0} AS FOWNERTYPEID, ", FoutOwnerType));
            strSql.AppendLine(string.Format(" {0} AS FOWNERID ", FOutOwnerId));
            strSql.AppendLine(string.Format(", {0} AS FDATE, ", FFullDate));//日期
            strSql.AppendLine(" -200 AS FORDERBY, ");
            // Still 'I' even on the source side, because the summed quantity below is negative and
            // carries the direction.
            strSql.AppendLine(" 'I' AS FSTOCKIO, ");//进出库方向
            strSql.AppendLine(" TSE.FSRCMATERIALID AS FMATERIALID, ");//物料内码
            strSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");//辅助属性
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");//批次
            strSql.AppendLine(" ISNULL(TSE.FMTONO, ' ') AS FMTONO, ");//MTO号
            strSql.AppendLine(" TSE.FSRCSTOCKID AS FSTOCKID, ");//仓库
            strSql.AppendLine(" ISNULL(TSE.FSRCSTOCKLOCID,0) AS FSTOCKLOCID, ");//仓位
            strSql.AppendLine(" TSE.FSRCSTOCKSTATUSID AS FSTOCKSTATUSID, ");//库存状态
            strSql.AppendLine(" TSE.FKEEPERTYPEOUTID,TSE.FKEEPEROUTID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FSRCBOMID,");//保管者
            // Both directions reduce to subtracting the line quantity: GENERAL gives 0 - qty, any
            // other value gives (0 - qty) - 0. A GENERAL line of 10 and a RETURN line of 3 give
            // -13, matching the detail rows (in -3 minus out 10).
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0 ELSE (0-TSE.FBASEQTY) END ");//基本数量
            strSql.AppendLine(" - CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FBASEQTY ELSE 0 END) AS FBASEQCQTY, ");
            strSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN 0 ELSE (0-TSE.FSECQTY) END ");//辅助数量
            strSql.AppendLine(" - CASE WHEN UPPER(TS.FTRANSFERDIRECT)='GENERAL' THEN TSE.FSECQTY ELSE 0 END) AS FSECQCQTY ");
            strSql.AppendLine(" FROM T_STK_STKTRANSFERIN TS ");//调拨单主表
            strSql.AppendLine(" INNER JOIN T_STK_STKTRANSFERINENTRY TSE ON TSE.FID=TS.FID ");
            if (FilterIncludeMaterial())
            {
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FSRCMATERIALID=TM.FMATERIALID ");
            }
            if (FilterIncludeStock())
            {
                // Inner join, as on the destination opening side: a source stock missing from
                // T_BD_STOCK drops the line.
                strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSRCSTOCKID=TBS.FSTOCKID ");
            }
            strSql.AppendLine(" WHERE ");//条件
            strSql.AppendLine(qcDateFilter);
            strSql.AppendLine(string.Format(" AND ({0}) ", comFilter.Replace(FFullStockOrgId, FOutStockOrgId)
                .Replace(FFullOwnerType, FoutOwnerType).Replace(FFullOwnerId, FOutOwnerId)));//条件
            strSql.AppendLine(" AND (TS.FISGENFORIOS<>'1') ");
            strSql.AppendFormat(" AND (TS.FOBJECTTYPEID='{0}')", "STK_TransferDirect");
            // Groups on the out expressions themselves, so the grouping matches the FSTOCKORGID,
            // FOWNERTYPEID and FOWNERID columns selected at the top.
            strSql.AppendLine(string.Format(" GROUP BY {0},{1},{2},TSE.FSRCMATERIALID,ISNULL(TSE.FAUXPROPID,0), ", FOutStockOrgId, FoutOwnerType, FOutOwnerId));
            strSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO, ' '),TSE.FSRCSTOCKID,ISNULL(TSE.FSRCSTOCKLOCID,0),TSE.FSRCSTOCKSTATUSID ");
            strSql.AppendLine(" ,TSE.FKEEPERTYPEOUTID,TSE.FKEEPEROUTID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FSRCBOMID,");
            strSql.AppendLine(FFullDate);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
    }
}
