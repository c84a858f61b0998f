/*
 * Produces stock-ledger rows for assembly/disassembly bills. It turns the headers, product entries
 * and subitem entries into SQL insert statements that the base stock-detail class runs. GetFullSql
 * adds four statements to the caller's list in this order: product movements, product opening
 * balances, subitem movements and subitem opening balances. Product rows and subitem rows always
 * move stock in opposite directions. On an assembly the product comes in and its subitems go out;
 * on a disassembly the reverse happens. The subitem statements reuse the base select list and
 * filter text by rewriting column references to point at the subitem table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report.StockDetail
{
    /// <summary>
    /// 库存明细账-组装拆卸单
    /// </summary>
    public class StkAssembledAppGetData : AbstractStockDetailGetData
    {
        /// <summary>
        /// 组装拆卸单子项分录字段
        /// </summary>
        private string FSubOwnerId = "TSE.FOWNERID";        // 货主
        /// <summary>
        /// FSubOwnerId and FSubOwnerType are the subitem owner columns. The subitem statements put
        /// them in place of the base owner columns when they rewrite comFilter by text replacement.
        /// Their alias is TSE, the same alias the subitem table gets in those statements.
        /// </summary>
        private string FSubOwnerType = "TSE.FOWNERTYPEID";    // 货主类型

        public override void InitialFullField()
        {
            // The base initializer runs first so that the FEntryTable value set on the next line
            // is not overwritten by a base default.
            base.InitialFullField();
            FEntryTable = "T_STK_ASSEMBLYPRODUCT";
        }

        #region 明细账
        /// <summary>
        /// 查询组装拆卸单的sql
        /// </summary>
        /// <param name="lstSql"></param>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            // Builds product-entry movement rows: one row per product entry of a bill, joined
            // through the header (TS) and the entry's _R extension row (TSER).
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(SelListFieldSql());
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            // UPPER makes the FAFFAIRTYPE comparison case-insensitive. Only 'ASSEMBLY' marks a
            // product row as incoming; every other value, disassembly included, marks it as
            // outgoing.
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN 'I' ELSE 'O' END AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");                                          //FIOPRICE
            sbSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");                                         //FIOAMOUNT
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));                                  //FDATE
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");                                                     //FDEPARTMENTID
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_AssembledApp"));   //FFORMID
            // The localized bill name is loaded for the current language and embedded as a quoted
            // literal, so every row from this bill type carries the same display name.
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("组装拆卸单", "004021030005461", SubSystemType.SCM)));//FBILLNAME
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");                                                                   //FCUSTID
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");                                                                //FRECDEPTID
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FDESCRIPTION AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");													  //期初基本
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");												  //期初基本
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");													  //期初辅助
            //借方
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN TSE.FBASEQTY ELSE 0 END AS FBASEINQTY, ");            //借方基本
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");												  //借方基本
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN TSE.FSECQTY ELSE 0 END AS FSECINQTY, ");               //借方辅助
            //贷方
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN TSE.FBASEQTY ELSE 0 END AS FBASEOUTQTY, ");           //贷方基本
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");																				  //贷方基本
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN TSE.FSECQTY ELSE 0 END AS FSECOUTQTY ");            //贷方辅助

            sbSql.AppendLine(" FROM T_STK_ASSEMBLY TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT TSE ON TSE.FID=TS.FID ");
            // This is an inner join, so a product entry with no _R row is left out of the ledger.
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT_R TSER ON TSER.FENTRYID=TSE.FENTRYID ");
            // The left join keeps rows whose source bill type has no localized name for the user's
            // locale; FSRCBILLTYPE is null for them. The locale id is formatted straight into the
            // SQL text.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            this.LinkMaterialTable(sbSql);
            this.LinkStockTable(sbSql);
            sbSql.AppendLine(" WHERE ");
            // Movement rows are limited by qzDateFilter, while the opening-balance statements use
            // qcDateFilter instead.
            sbSql.AppendLine(qzDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // All values are already formatted into the SQL text, which is why the parameter list
            // is empty.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            // The order of these calls sets the order of the statements in lstSql, right after the
            // product movement statement.
            this.GetQcDataSql(lstSql);
            this.GetSubDateSql(lstSql);
            this.GetSubQcDataSql(lstSql);
        }

        /// <summary>
        /// 期初数据处理
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetQcDataSql(List<SqlObject> lstSql)
        {
            // Aggregates product entries into opening-balance rows. FORDERBY is -200 here against
            // 0 on movement rows, so opening rows have the lower FORDERBY value.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(QCSelListFieldSql());
            sbSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));    //FDATE
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // The signed sum nets assembly inflows against all other affair types. Example:
            // assembling 5 and later disassembling 2 of the same product gives an opening
            // FBASEQCQTY of 5 - 2 = 3. The same sign rule applies to the secondary quantity on the
            // next line.
            sbSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");

            sbSql.AppendLine(" FROM T_STK_ASSEMBLY TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT TSE ON TSE.FID=TS.FID ");
            this.LinkMaterialTable(sbSql);
            this.LinkStockTable(sbSql);
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilter));
            // The grouping comes from the base class GetGroupbyQcSql. The subitem version below
            // writes its own GROUP BY instead.
            sbSql.AppendLine(this.GetGroupbyQcSql());

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 新增子单拆装的数据
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetSubDateSql(List<SqlObject> lstSql)
        {
            // Builds subitem movement rows. Each subitem is reached through its parent product
            // entry (TSEH), and the subitem table itself takes the alias TSE.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetInsertSql());
            sbSql.AppendLine(" SELECT ");
            // The base select list is reused by text replacement. Every mention of the product
            // table becomes the subitem table, and TSE.FENTRYID becomes TSE.FDETAILID, the
            // subitem's own row key.
            string selectFied = SelListFieldSql().Replace("T_STK_ASSEMBLYPRODUCT", "T_STK_ASSEMBLYSUBITEM");
            selectFied = selectFied.Replace("TSE.FENTRYID", "TSE.FDETAILID");
            sbSql.AppendLine(selectFied);
            sbSql.AppendLine(" ,0 AS FORDERBY, ");
            // The direction is the reverse of the product rows. A disassembly brings subitems in;
            // any other affair type sends them out.
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN 'I' ELSE 'O' END AS FSTOCKIO, ");
            sbSql.AppendLine(" ISNULL(TSE.FPRICE,0) AS FIOPRICE, ");                                          //FIOPRICE
            sbSql.AppendLine(" ISNULL(TSE.FAMOUNT,0) AS FIOAMOUNT, ");                                         //FIOAMOUNT
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" TS.FBASECURRID AS FCURRID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(string.Format(" {0} AS FDATE, ", FFullDate));                                  //FDATE
            sbSql.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" TS.FDEPTID AS FDEPARTMENTID, ");                                                     //FDEPARTMENTID
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            sbSql.AppendLine(string.Format(" '{0}' AS FFORMID, ", "STK_AssembledApp"));   //FFORMID
            sbSql.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("组装拆卸单", "004021030005461", SubSystemType.SCM)));//FBILLNAME
            sbSql.AppendLine(" TS.FID AS FBILLID, ");
            sbSql.AppendLine(" TSE.FSEQ AS FBILLSEQID, ");
            sbSql.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sbSql.AppendLine(" TSER.FSRCBILLNO FSRCBILLNO, ");
            sbSql.AppendLine(" TPE.FNAME FSRCBILLTYPE, ");
            sbSql.AppendLine(" ' ' AS FCUSTID, ");                                                                   //FCUSTID
            sbSql.AppendLine(" ' ' AS FRECDEPTID, ");                                                                //FRECDEPTID
            sbSql.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FDESCRIPTION AS FNOTES, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY, ");													  //期初基本
            sbSql.AppendLine(" 0 AS FBASEQCPRICE, ");												  //期初基本
            sbSql.AppendLine(" 0 AS FSECQCQTY, ");													  //期初辅助
            //借方
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN 0 ELSE TSE.FBASEQTY END AS FBASEINQTY, ");            //借方基本
            sbSql.AppendLine(" 0 AS FBASEINPRICE, ");												  //借方基本
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='ASSEMBLY' THEN 0 ELSE TSE.FSECQTY END AS FSECINQTY, ");               //借方辅助
            //贷方
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN 0 ELSE TSE.FBASEQTY END AS FBASEOUTQTY, ");           //贷方基本
            sbSql.AppendLine(" 0 AS FBASEOUTPRICE, ");																				  //贷方基本
            sbSql.AppendLine(" CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN 0 ELSE TSE.FSECQTY END AS FSECOUTQTY ");            //贷方辅助

            sbSql.AppendLine(" FROM T_STK_ASSEMBLY TS");
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT TSEH ON TSEH.FID=TS.FID ");
            // Source bill number and source type come from the parent product entry's _R row. A
            // subitem therefore shows its product entry's source.
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT_R TSER ON TSER.FENTRYID=TSEH.FENTRYID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_META_OBJECTTYPE_L TPE ON TPE.FID = TSER.FSRCBILLTYPEID AND TPE.FLOCALEID={0}", Context.UserLocale.LCID));
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYSUBITEM TSE ON TSE.FENTRYID=TSEH.FENTRYID  ");
            // Material and stock are joined inline on the subitem columns, so the ledger reports
            // the subitem's material and warehouse, not the product's.
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID=TM.FMATERIALID ");
            sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSTOCKID=TBS.FSTOCKID ");
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(qzDateFilter);
            // The owner-type expression is replaced before the owner-id expression. After both
            // replacements, owner conditions in comFilter test the subitem owner columns.
            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilter.Replace(this.FFullOwnerType, this.FSubOwnerType).Replace(FFullOwnerId, this.FSubOwnerId)));

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 期初数据，子单的期初数据处理
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetSubQcDataSql(List<SqlObject> lstSql)
        {
            // Aggregates subitems into opening-balance rows with the product sign rule reversed.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetInsertQcSql());
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(QCSelListFieldSql());
            sbSql.AppendLine(string.Format(" ,{0} AS FDATE, ", FFullDate));    //FDATE
            sbSql.AppendLine(" -200 AS FORDERBY, ");
            sbSql.AppendLine(" 'I' AS FSTOCKIO, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sbSql.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TSE.FMTONO,' ') AS FMTONO, ");
            sbSql.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sbSql.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sbSql.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sbSql.AppendLine(" TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // Disassembly adds subitem quantity and every other affair type subtracts it. Example:
            // an assembly that consumed 20 units and a disassembly that returned 8 give an opening
            // of -20 + 8 = -12.
            sbSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN TSE.FBASEQTY ELSE (0-TSE.FBASEQTY) END) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(CASE WHEN UPPER(TS.FAFFAIRTYPE)='DASSEMBLY' THEN TSE.FSECQTY ELSE (0-TSE.FSECQTY) END) AS FSECQCQTY ");

            sbSql.AppendLine(" FROM T_STK_ASSEMBLY TS ");
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYPRODUCT TSEH ON TSEH.FID=TS.FID ");
            sbSql.AppendLine(" INNER JOIN T_STK_ASSEMBLYSUBITEM TSE ON TSE.FENTRYID=TSEH.FENTRYID");
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TSE.FMATERIALID=TM.FMATERIALID ");
            sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON TSE.FSTOCKID=TBS.FSTOCKID ");
            sbSql.AppendLine(" WHERE ");
            sbSql.AppendLine(this.qcDateFilter);
            // The owner columns are rewritten here the same way as in the subitem movement
            // statement.
            sbSql.AppendLine(string.Format(" AND ({0}) ", comFilter.Replace(FFullOwnerType, FSubOwnerType).Replace(FFullOwnerId, FSubOwnerId)));
            // The explicit GROUP BY lists the subitem key columns, including the subitem owner
            // columns, so the sums are kept apart per subitem owner.
            sbSql.AppendLine(" GROUP BY TS.FSTOCKORGID,TSE.FOWNERTYPEID,TSE.FOWNERID,TSE.FMATERIALID,ISNULL(TSE.FAUXPROPID,0), ");
            sbSql.AppendLine(" ISNULL(TSE.FLOT_TEXT,' '),ISNULL(TSE.FMTONO,' '),TSE.FSTOCKID,ISNULL(TSE.FSTOCKLOCID,0),TSE.FSTOCKSTATUSID ");
            sbSql.AppendLine(",TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,ISNULL(TSE.FBOMID,0),");
            // FFullDate must be grouped too, because it is selected as FDATE in this aggregate.
            sbSql.AppendLine(FFullDate);

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        #endregion
    }
}
