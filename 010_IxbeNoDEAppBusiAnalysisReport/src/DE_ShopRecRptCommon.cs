/*
 * Base report service for the store receipt reports. It builds a temporary detail table and the
 * SQL that fills it from store receipt and store return documents, and it supplies small helpers
 * for reading filter values, formatting title ranges, joining filter strings and writing KSQL
 * timestamps. The table name is shared state: CreateDetailDataTable stores it in rptTableName,
 * GetRptDetailDataSql reads it to truncate and insert, and DropTmpTbl releases it, so the three
 * must be called in that order. Return lines are stored with negated quantities and amounts, so
 * summing the table nets returns against receipts.
 */
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 报表处理Base类（门店收货）
    /// 说明 : 所有报表类继承该类.
    /// </summary>
    public class DE_ShopRecRptCommon : SysReportBaseService
    {
        /// <summary>
        /// 获取过滤权限后的表格暂存所有行数据
        /// </summary>
        protected DataTable allRowsTable;

        /// <summary>
        /// 单据日期
        /// </summary>
        protected DateTime billDate;

        /// <summary>
        /// 框架：精度  // 金额字段的精度。如取对应精度设置(根据具体汇报方案定 false 取"业务相关字段精度"功能参数设置下的"仓存报表金额精度")
        /// </summary>
        protected bool isAmountPrecision = false;
        /// <summary>
        /// 存货类别取值 false:取物料  true:取父物料
        /// </summary>
        protected bool useParentMaterial;
        /// <summary>
        /// 库存小于 0 是否显示为 0 
        /// </summary>
        protected bool showNegativeAsZero = false;

        /// <summary>
        /// 货主业务参数
        /// </summary>
        protected DynamicObject ownerParameter;

        #region 父类方法
        /// <summary>
        /// Returns the value's string form, or an empty string when the object is null, the value
        /// is null, or its text is empty or whitespace. Callers test Length &gt; 0 to mean the
        /// field is set. Whitespace-only text therefore counts as unset, but any other text is
        /// returned untrimmed.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Formats a from-to range as Number(Name) pairs joined by --, and judges each end only by
        /// whether it has a Number. Example: from 01/Apple and to 09/Pear gives
        /// 01(Apple)--09(Pear); from alone gives 01(Apple)--; to alone gives --09(Pear); neither
        /// gives 全部. A missing Name leaves empty parentheses, as in 01().
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string relValue = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                relValue = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                relValue = relValue + "--";
                relValue = relValue + string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                relValue = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                relValue = relValue + "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                relValue = "--";
                relValue = relValue + string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                relValue = "全部";
            }
            return relValue;
        }

        /// <summary>
        /// Joins two filter fragments with AND and returns the other one unchanged when one is
        /// empty. Only the second fragment gets parentheses. For example, A=1 OR B=2 joined with
        /// C=3 gives A=1 OR B=2 \n AND (C=3), which SQL reads as A=1 OR (B=2 AND C=3), so a first
        /// fragment with a top-level OR needs its own parentheses.
        /// </summary>
        protected string JoinFilterString(string filter1, string filter2)
        {
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }

            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// Wraps the time in the ODBC-style {ts '...'} escape, with 24-hour hours and whole
        /// seconds; any fractional seconds are dropped.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts \'" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "\'}";
        }

        /// <summary>
        /// 删除报表底层数据表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Releases whatever name rptTableName holds, so it only reaches the detail table after
            // CreateDetailDataTable has set that name; before that it passes an empty string.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { rptTableName });
        }

        /// <summary>
        /// 创建报表底层基础数据临时表
        /// </summary>
        protected void CreateDetailDataTable(string tmpRptTbl)
        {
            // The name is kept in the shared field so that GetRptDetailDataSql and DropTmpTbl work
            // on the same table without being passed the name again.
            rptTableName = tmpRptTbl;
            StringBuilder sbSql = new StringBuilder();
            // The name goes into the SQL text exactly as given, so it must be a valid table
            // identifier.
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", rptTableName));
            sbSql.AppendLine(" 	FID INT NOT NULL DEFAULT(0),   --单据ID");
            sbSql.AppendLine(" 	FCDORGID INT NOT NULL DEFAULT(0),   --配送组织ID");
            sbSql.AppendLine(" 	FCDORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --配送组织名称");
            sbSql.AppendLine(" 	FDATE DATETIME NULL,	--日期");
            sbSql.AppendLine(" 	FRECORGID INT NOT NULL DEFAULT(0),   --收货组织ID");
            sbSql.AppendLine(" 	FRECORGNAME NVARCHAR(100) NULL,   --收货组织名称");
            sbSql.AppendLine(" 	FRECDEPTID INT NOT NULL DEFAULT(0),   --收货部门ID");
            sbSql.AppendLine(" 	FRECDEPTNO NVARCHAR(100) NULL,   --收货部门编码");
            sbSql.AppendLine(" 	FRECDEPTNAME NVARCHAR(100) NULL,   --收货部门名称");
            sbSql.AppendLine(" 	FBILLTYPEID NVARCHAR(100) NOT NULL DEFAULT(''),   --单据类型");
            sbSql.AppendLine(" 	FBILLTYPENAME NVARCHAR(100) NULL,   --单据类型名称");
            sbSql.AppendLine(" 	FBILLNO NVARCHAR(50) NOT NULL DEFAULT(''),   --单据编号");
            sbSql.AppendLine(" 	FBILLNAME NVARCHAR(30) NOT NULL DEFAULT(''),   --单据名称");
            sbSql.AppendLine(" 	FFORMID VARCHAR(50) NOT NULL DEFAULT(''),   --FORMID");
            sbSql.AppendLine(" 	FSTOCKID INT NOT NULL DEFAULT(0),   --仓库ID");
            sbSql.AppendLine(" 	FSTOCKNO NVARCHAR(100) NULL,   --仓库编码");
            sbSql.AppendLine("  FSTOCKNAME NVARCHAR(100) NULL,   --仓库名称");
            sbSql.AppendLine("  FMATERIALID INT NOT NULL DEFAULT(0),   --物料ID");
            sbSql.AppendLine("  FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''),   --物料编码");
            sbSql.AppendLine("  FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --物料名称");
            sbSql.AppendLine(" 	FMATERIALGROUP INT NOT NULL DEFAULT(0),   --物料分组ID");
            sbSql.AppendLine(" 	FMATERIALGROUPNAME NVARCHAR(100) NULL,   --物料分组名称");
            sbSql.AppendLine(" 	FLOT_TEXT NVARCHAR(100) NOT NULL DEFAULT(''),   --批号");
            sbSql.AppendLine("  FUNITID INT NOT NULL DEFAULT(0),   --单位ID");
            sbSql.AppendLine("  FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --单位名称");
            sbSql.AppendLine("  FAUXUNITID INT NOT NULL DEFAULT(0),   --辅助单位ID");
            sbSql.AppendLine("  FAUXUNITNAME NVARCHAR(100) NULL,   --辅助单位名称");
            // DECIMAL(23, 10) keeps 10 digits after the point and 13 before it, so values up to
            // 9,999,999,999,999.9999999999 fit.
            sbSql.AppendLine("  FREALQTY DECIMAL(23, 10) NOT NULL DEFAULT(0),   --数量");
            sbSql.AppendLine("  FAUXUNITQTY DECIMAL(23, 10) NOT NULL DEFAULT(0),   --辅助数量");
            sbSql.AppendLine("	FPRICE DECIMAL(23, 10) NOT NULL DEFAULT(0),   --单价");
            sbSql.AppendLine("	FAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --金额");
            sbSql.AppendLine("	FALLAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --价税合计");
            sbSql.AppendLine("	FCOSTPRICE DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本价");
            sbSql.AppendLine("	FCOSTAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本");
            // These three columns hold per-row decimal counts, which SetDecimalControl in the
            // derived class links to the quantity, price and amount columns.
            sbSql.AppendLine("  FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("  FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("  FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("  FORDER  VARCHAR(10) not null default(''), --排序");
            // GetRptDetailDataSql does not list this column, so inserted rows keep the default 0.
            sbSql.AppendLine("  FIDENTITYID int not null default(0),");
            sbSql.AppendLine("  FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            // RequiresNew runs the CREATE in its own transaction, apart from any ambient one the
            // caller holds. If Complete is not reached, disposing the scope rolls the transaction
            // back, so an exception from Execute leaves nothing committed.
            using (KDTransactionScope ts = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                ts.Complete();
            }
        }

        /// <summary>
        /// 生成报表、明细列表基础数据表的SQL
        /// </summary>
        protected string GetRptDetailDataSql(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            // Emptying the table first lets the same table be refilled on every query without
            // piling up rows from earlier runs.
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", rptTableName));
            sbSql.AppendLine(string.Format(" INSERT INTO {0} (", rptTableName));
            sbSql.AppendLine(" 	FID,   --单据ID");
            sbSql.AppendLine(" 	FCDORGID,   --库存组织ID");
            sbSql.AppendLine(" 	FCDORGNAME,   --库存组织名称");
            sbSql.AppendLine(" 	FDATE,	--日期");
            sbSql.AppendLine(" 	FRECORGID,   --收货组织ID");
            sbSql.AppendLine(" 	FRECORGNAME,   --收货组织名称");
            sbSql.AppendLine(" 	FRECDEPTID,   --收货部门ID");
            sbSql.AppendLine(" 	FRECDEPTNO,   --收货部门编码");
            sbSql.AppendLine(" 	FRECDEPTNAME,   --收货部门名称");
            sbSql.AppendLine(" 	FBILLTYPEID,   --单据类型");
            sbSql.AppendLine(" 	FBILLTYPENAME,   --单据类型名称");
            sbSql.AppendLine(" 	FBILLNO,   --单据编号");
            sbSql.AppendLine(" 	FBILLNAME,   --单据名称");
            sbSql.AppendLine(" 	FFORMID,   --FORMID");
            sbSql.AppendLine(" 	FSTOCKID,   --仓库ID");
            sbSql.AppendLine(" 	FSTOCKNO,   --仓库编码");
            sbSql.AppendLine("    FSTOCKNAME,   --仓库名称");
            sbSql.AppendLine("    FMATERIALID,   --物料ID");
            sbSql.AppendLine("    FMATERIALNO,   --物料编码");
            sbSql.AppendLine("    FMATERIALNAME,   --物料名称");
            sbSql.AppendLine(" 	FMATERIALGROUP,   --物料分组ID");
            sbSql.AppendLine(" 	FMATERIALGROUPNAME,   --物料分组名称");
            sbSql.AppendLine(" 	FLOT_TEXT,   --批号");
            sbSql.AppendLine("    FUNITID,   --单位ID");
            sbSql.AppendLine("    FUNITNAME,   --单位名称");
            sbSql.AppendLine("    FAUXUNITID,   --辅助单位ID");
            sbSql.AppendLine("    FAUXUNITNAME,   --辅助单位名称");
            sbSql.AppendLine("    FREALQTY,   --数量");
            sbSql.AppendLine("    FAUXUNITQTY,   --辅助数量");
            sbSql.AppendLine("	FPRICE,   --单价");
            sbSql.AppendLine("	FAMOUNT,   --金额");
            sbSql.AppendLine("	FALLAMOUNT,   --价税合计");
            sbSql.AppendLine("	FCOSTPRICE,   --成本价");
            sbSql.AppendLine("	FCOSTAMOUNT,   --成本");
            sbSql.AppendLine("    FPriceDecimal,--单价精度控制字段 ");
            sbSql.AppendLine("    FAmountDecimal,--金额精度控制字段 ");
            sbSql.AppendLine("    FQtyDecimal, --数量精度控制字段");
            sbSql.AppendLine("    FORDER, --排序");
            sbSql.AppendLine("    FSUMSORT --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            // INSERT ... SELECT matches columns by position, not by alias, so the 39 expressions
            // here must stay in the same order as the column list above. An alias such as
            // FSTOCKORGNAME still lands in FCDORGNAME.
            sbSql.AppendLine(" SELECT TS.FID, TS.FDELIVERYORGID AS FCDORGID, TORGL.FNAME AS FSTOCKORGNAME, TS.FDATE, ");
            sbSql.AppendLine(" TS.FSTOCKORGID AS FRECORGID, TORGL_R.FNAME AS FRECORGNAME, ");
            sbSql.AppendLine(" TS.FSTOCKDEPTID AS FRECDEPTID, TDEPT.FNUMBER AS FRECDEPTNO, TDEPTL.FNAME AS FRECDEPTNAME,");
            // The literal bill name and form id tag every row from this branch as a store receipt,
            // which lets the report tell these rows apart from return rows.
            sbSql.AppendLine(" TS.FBILLTYPEID, TBTL.FNAME AS FBILLTYPENAME, TS.FBILLNO, '门店收货单' AS FBILLNAME, 'DE_SCMS_ALLOTRECEIPT' AS FFORMID, ");
            sbSql.AppendLine(" TSE.FSTOCKID, TSTK.FNUMBER AS FSTOCKNO, TSTKL.FNAME AS FSTOCKNAME, ");
            sbSql.AppendLine(" TSE.FMATERIALID, TM.FNUMBER AS FMATERIALNO, TML.FNAME AS FMATERIALNAME, ");
            // ISNULL turns a material with no group into group 0 with an empty name, so ungrouped
            // materials fall together under 0.
            sbSql.AppendLine(" ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP, ISNULL(TMGL.FNAME,'') AS FMATERIALGROUPNAME, TSE.FLOT_TEXT,  ");
            sbSql.AppendLine(" TSE.FUNITID, TUL.FNAME AS FUNITNAME, TSE.FAUXUNITID, TAUL.FNAME AS FAUXUNITNAME, ");
            // Receipt lines keep their signs: FREALAMOUNT goes into FAMOUNT and FENTRYCOSTAMOUNT
            // into FCOSTAMOUNT.
            sbSql.AppendLine(" TSE.FREALQTY, TSE.FAUXUNITQTY, TSEF.FPRICE, TSE.FREALAMOUNT, TSEF.FALLAMOUNT, TSEF.FCOSTPRICE, TSEF.FENTRYCOSTAMOUNT, ");
            // Price and amount digits come from the settlement currency on the finance table, and
            // quantity digits come from the unit's precision. A row with no matching currency or
            // unit gets NULL here, which the nullable target columns accept.
            sbSql.AppendLine(" TCU.FPRICEDIGITS AS FPRICEDECIMAL, TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL, TU.FPRECISION AS FQTYDECIMAL, ");
            // Every row from both branches is a detail row with order '0'; this SQL produces no
            // subtotal or total rows.
            sbSql.AppendLine(" '0' AS FORDER, 0 AS FSUMSORT ");
            sbSql.AppendLine(" FROM T_SCMS_ALLOTRECEIPT TS ");
            sbSql.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TS.FID = TSF.FID ");
            // Left joins keep a document header even when a lookup finds no match. The entry join
            // yields one row per entry line.
            sbSql.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY TSE ON TS.FID = TSE.FID ");
            // Entry finance rows join per line on FENTRYID and supply the prices, while the header
            // finance table joins on FID and supplies the currency.
            sbSql.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID ");            
            sbSql.AppendLine(" --配送组织 ");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON TS.FDELIVERYORGID = TORG.FORGID ");
            // Each _L join picks the name in the user's locale through LCID. If no translation
            // exists for that locale, the name comes back NULL.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FDELIVERYORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --收货组织 ");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG_R ON TS.FSTOCKORGID = TORG_R.FORGID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL_R ON TS.FSTOCKORGID = TORGL_R.FORGID AND TORGL_R.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --部门 ");
            sbSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDEPT ON TS.FSTOCKDEPTID = TDEPT.FDEPTID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TS.FSTOCKDEPTID = TDEPTL.FDEPTID AND TDEPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --仓库");
            sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TSTK ON TSE.FSTOCKID = TSTK.FSTOCKID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TSTKL ON TSE.FSTOCKID = TSTKL.FSTOCKID AND TSTKL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --物料");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP = TMG.FID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --单位");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TU ON TU.FUNITID = TSE.FUNITID");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID=TSE.FUNITID AND TUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --辅助单位");
            // Only the name of the auxiliary unit is needed, so only its _L table is joined and
            // its precision is not read.
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID=TSE.FAUXUNITID AND TAUL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --币别");
            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID");
            sbSql.AppendLine(" --单据类型");
            sbSql.AppendLine(string.Format("  LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            // 1=1 gives the clause a fixed start, so each further condition can begin with AND.
            sbSql.AppendLine(" WHERE 1=1 {RECGetWhere(filter)} {RECGetAdvancedWhere(filter)}");
            sbSql.AppendLine(" ");
            // UNION ALL keeps every row of both branches, identical ones included. Both SELECTs
            // must produce the same number and order of columns.
            sbSql.AppendLine(" UNION ALL");
            sbSql.AppendLine(" ");
            // For return documents the delivery organization comes from FPURCHASEORGID and the
            // department from FMRDEPTID, and they fill the same columns as in the receipt branch.
            sbSql.AppendLine(" SELECT TS.FID, TS.FPURCHASEORGID AS FCDORGID, TORGL.FNAME AS FSTOCKORGNAME, TS.FDATE, ");
            sbSql.AppendLine(" TS.FSTOCKORGID AS FRECORGID, TORGL_R.FNAME AS FRECORGNAME, ");
            sbSql.AppendLine(" TS.FMRDEPTID AS FRECDEPTID, TDEPT.FNUMBER AS FRECDEPTNO, TDEPTL.FNAME AS FRECDEPTNAME,");
            sbSql.AppendLine(" TS.FBILLTYPEID, TBTL.FNAME AS FBILLTYPENAME, TS.FBILLNO, '门店退货单' AS FBILLNAME, 'DE_SCMS_DRB' AS FFORMID, ");
            sbSql.AppendLine(" TSE.FSTOCKID, TSTK.FNUMBER AS FSTOCKNO, TSTKL.FNAME AS FSTOCKNAME, ");
            sbSql.AppendLine(" TSE.FMATERIALID, TM.FNUMBER AS FMATERIALNO, TML.FNAME AS FMATERIALNAME, ");
            sbSql.AppendLine(" ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP, ISNULL(TMGL.FNAME, '') AS FMATERIALGROUPNAME, TSE.FLOT_TEXT,  ");
            sbSql.AppendLine(" TSE.FUNITID, TUL.FNAME AS FUNITNAME, TSE.FAUXUNITID, TAUL.FNAME AS FAUXUNITNAME, ");
            // Quantities and amounts are negated so that returns subtract when the table is
            // summed. A return of 5 units with amount 50 is stored as -5 and -50, and next to a
            // receipt of 20 units the total is 15. Unit price goes in from FUPRICE and cost price
            // from FPRICE, and both stay positive.
            sbSql.AppendLine(" 0-TSE.FRMREALQTY AS FRMREALQTY, 0-TSE.FAUXUNITQTY AS FAUXUNITQTY, TSEF.FUPRICE AS FUPRICE, 0-TSE.FRTAMOUNT AS FRTAMOUNT,0-TSEF.FALLAMOUNT AS FALLAMOUNT, TSEF.FPRICE AS FCOSTPRICE, 0-TSEF.FAMOUNT AS FCOSTAMOUNT, ");
            sbSql.AppendLine(" TCU.FPRICEDIGITS AS FPRICEDECIMAL, TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL, TU.FPRECISION AS FQTYDECIMAL, ");
            sbSql.AppendLine(" '0' AS FORDER, 0 AS FSUMSORT ");
            sbSql.AppendLine(" FROM T_SCMS_DRB TS ");
            sbSql.AppendLine(" LEFT JOIN T_SCMS_DRBFIN TSF ON TS.FID = TSF.FID ");
            sbSql.AppendLine(" LEFT JOIN T_SCMS_DRBETY TSE ON TS.FID = TSE.FID  ");
            sbSql.AppendLine(" LEFT JOIN T_SCMS_DRBETY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID ");
            sbSql.AppendLine(" --配送组织 ");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON TS.FPURCHASEORGID = TORG.FORGID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FPURCHASEORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --收货组织 ");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG_R ON TS.FSTOCKORGID = TORG_R.FORGID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL_R ON TS.FSTOCKORGID = TORGL_R.FORGID AND TORGL_R.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --部门 ");
            sbSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDEPT ON TS.FMRDEPTID = TDEPT.FDEPTID ");
            sbSql.AppendLine(string.Format("  LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TS.FMRDEPTID = TDEPTL.FDEPTID AND TDEPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --仓库");
            sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TSTK ON TSE.FSTOCKID = TSTK.FSTOCKID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TSTKL ON TSE.FSTOCKID = TSTKL.FSTOCKID AND TSTKL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --物料");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP = TMG.FID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --单位");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TU ON TU.FUNITID = TSE.FUNITID");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID=TSE.FUNITID AND TUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --辅助单位");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID=TSE.FAUXUNITID AND TAUL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --币别");
            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID");
            sbSql.AppendLine(" --单据类型");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" WHERE 1=1 {MRGetWhere(filter)} {MRGetAdvancedWhere(filter)}");
            return sbSql.ToString();
        }

        /// <summary>
        /// 报表底层业务处理类
        /// </summary>
        protected List<AbstractBADetailGetData> rptBillHandlers = new List<AbstractBADetailGetData>();

        /// <summary>
        /// 报表结果表名
        /// </summary>
        protected string rptTableName = string.Empty;
        /// <summary>
        /// “取当前组织数据”过滤
        /// </summary>
        protected string currentOrgFilter = string.Empty;
        /// <summary>
        /// 最大可用仓存库龄范围的起始天数
        /// </summary>
        protected string availAgeBeginDays = string.Empty;
        /// <summary>
        /// 最大可用仓存库龄范围的终止天数
        /// </summary>
        protected string availAgeEndDays = string.Empty;
        /// <summary>
        /// 最大超期仓存库龄范围的起始天数
        /// </summary>
        protected string overdueAgeBeginDays = string.Empty;
        /// <summary>
        /// 最大超期仓存库龄范围的终止天数
        /// </summary>
        protected string overdueAgeEndDays = string.Empty;
        /// <summary>
        /// 起算日期
        /// </summary>
        protected string startDate = string.Empty;
        /// <summary>
        /// 报表是否按照明细查询
        /// </summary>
        protected bool isDetailQuery = true;
        
        /// <summary>
        /// 仓存过滤条件
        /// </summary>
        protected string stockFilter = string.Empty;
        /// <summary>
        /// 缓存库存基本属性
        /// </summary>
        protected Dictionary<string, string> stockPropertyCache = new Dictionary<string, string>();
        /// <summary>
        /// 缓存组织期初日期
        /// </summary>
        protected Dictionary<long, DateTime> orgBeginDateCache = new Dictionary<long, DateTime>();
        #endregion
    }
}
