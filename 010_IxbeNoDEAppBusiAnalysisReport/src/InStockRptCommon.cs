/*
 * Builds the working data for a stock-receipt detail report on the Kingdee BOS report service. A
 * caller first calls CreateDetailDataTable with a table name, which is stored in tmpFullTbl and
 * created in its own transaction. GetRptDetailDataSql then returns one SQL batch that empties that
 * table and fills it with one row per receipt entry from T_STK_INSTOCK, plus one sign-reversed row
 * per purchase return entry from T_PUR_MRB. DropTmpTbl releases the table through the database
 * service. Small helpers turn DynamicObject values into strings, format range titles, join filter
 * texts and write timestamp literals.
 */
using System;
using System.Data;
using System.Text;
using System.Transactions;
using System.Collections.Generic;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.ServiceHelper;

using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.SqlBuilder;

using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report service base for derived report classes. tmpFullTbl is the only field its own methods
    /// read or write, so CreateDetailDataTable must run before the SQL from GetRptDetailDataSql is
    /// executed, and DropTmpTbl comes after, all on the same instance.
    /// </summary>
    public class InStockRptCommon : SysReportBaseService
    {

        /// <summary>
        /// Created empty for each instance; a derived class that declares a field of the same name
        /// with new holds a separate list.
        /// </summary>
        protected System.Collections.Generic.List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        protected DataTable pageDt;
        protected string tmpRptTbl = string.Empty;
        protected string tmpListTbl = string.Empty;
        protected string tmpQcpTbl = string.Empty;
        protected string tmpFullTbl = string.Empty;
        protected string moreFilter = string.Empty;
        protected DateTime beginDate;
        protected bool isNoHappenNoShow;
        protected bool isNoQtyNoShow;
        protected bool isNoBalanceNoShow;
        protected DynamicObject StkOrgAcctPeriod;
        protected string stockOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        protected bool canViewAmount = true;
        protected string parentFilter = string.Empty;

        /// <summary>
        /// Returns the value's text for key, or an empty string when the object is null, the value
        /// is null, or its text is blank. Callers test Length &gt; 0 on the result, so
        /// whitespace-only values count as absent. Example: a Number of two spaces gives an empty
        /// string, while 01 gives 01.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy,string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Formats a from/to range for a report title as Number(Name) on each side, joined by --,
        /// and drops a side whose Number is empty. It gives 全部 when both are missing. Example: from
        /// Number 01 Name A with to null gives 01(A)--. A side with a Number but no Name gives
        /// 01().
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scrope = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scrope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scrope = "--";
                scrope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                scrope = "全部";
            }
            return scrope;
        }

        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// 合并两个过滤条件
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // An empty filter1 returns filter2 unchanged, and the AND form is only built when both
            // have text. Example: A=1 and B=2 give A=1, a newline, then AND (B=2). Only the second
            // operand is wrapped in parentheses.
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
        /// Wraps the value in the {ts '...'} timestamp escape for embedding in SQL text. The time
        /// is kept to the second and fractions of a second are dropped.
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 删除临时表对象
        /// </summary>
        protected void DropTmpTbl()
        {
            // Only the name held in tmpFullTbl is handed to the service, so this has to follow
            // CreateDetailDataTable on the same instance.
            IDBService dBServiceHelper = ServiceHelper.GetService<IDBService>();
            dBServiceHelper.DeleteTemporaryTableName(this.Context, new string[] { this.tmpFullTbl });
        }

        #region 单据执行临时表创建
        /// <summary>
        /// 创建临时表,执行单据类型临时表
        /// </summary>
        /// <param name="tmpRptTbl"></param>
        protected void CreateDetailDataTable(string tmpRptTbl)
        {
            // The parameter shadows the tmpRptTbl field, so the caller's name goes into tmpFullTbl
            // and the tmpRptTbl field is left as it was. Every later step targets tmpFullTbl.
            this.tmpFullTbl = tmpRptTbl;
            StringBuilder sqlBill = new StringBuilder();
            // The column list and types here must stay in step with the INSERT column list and
            // both SELECT lists in GetRptDetailDataSql, which match by position and not by name.
            sqlBill.AppendLine(string.Format(@" CREATE TABLE {0} ( ", this.tmpFullTbl));
            sqlBill.AppendLine(@" 	FID INT NOT NULL DEFAULT(0),   --单据ID");
            sqlBill.AppendLine(@" 	FSTOCKORGID INT NOT NULL DEFAULT(0),   --库存组织ID");
            sqlBill.AppendLine(@" 	FSTOCKORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --库存组织名称");
            sqlBill.AppendLine(@" 	FDATE DATETIME NULL,	--日期");
            sqlBill.AppendLine(@" 	FSUPPLIERID INT NOT NULL DEFAULT(0),   --供应商ID");
            sqlBill.AppendLine(@" 	FSUPPLIERNO NVARCHAR(100) NOT NULL DEFAULT(''),   --供应商编码");
            sqlBill.AppendLine(@" 	FSUPPLIERNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --供应商名称");
            sqlBill.AppendLine(@" 	FPURCHASERID INT NOT NULL DEFAULT(0),   --采购员ID");
            sqlBill.AppendLine(@" 	FPURCHASERNO NVARCHAR(100) NOT NULL DEFAULT(''),   --采购员编码");
            sqlBill.AppendLine(@" 	FPURCHASERNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --采购员名称");
            sqlBill.AppendLine(@" 	FBILLTYPEID NVARCHAR(100) NOT NULL DEFAULT(''),   --单据类型");
            sqlBill.AppendLine(@" 	FBILLTYPENAME NVARCHAR(100) NULL,   --单据类型名称");
            sqlBill.AppendLine(@" 	FBILLNO NVARCHAR(50) NOT NULL DEFAULT(''),   --单据编号");
            sqlBill.AppendLine(@" 	FBILLNAME NVARCHAR(30) NOT NULL DEFAULT(''),   --单据名称");
            sqlBill.AppendLine(@" 	FFORMID VARCHAR(50) NOT NULL DEFAULT(''),   --FORMID");
            sqlBill.AppendLine(@" 	FSTOCKID INT NOT NULL DEFAULT(0),   --仓库ID");
            sqlBill.AppendLine(@" 	FSTOCKNO NVARCHAR(100) NULL,   --仓库编码");
            sqlBill.AppendLine(@"  FSTOCKNAME NVARCHAR(100) NULL,   --仓库名称");
            sqlBill.AppendLine(@"  FMATERIALID INT NOT NULL DEFAULT(0),   --物料ID");
            sqlBill.AppendLine(@"  FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''),   --物料编码");
            sqlBill.AppendLine(@"  FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --物料名称");
            sqlBill.AppendLine(@" 	FMATERIALGROUP INT NOT NULL DEFAULT(0),   --物料分组ID");
            sqlBill.AppendLine(@" 	FMATERIALGROUPNAME NVARCHAR(100) NULL,   --物料分组名称");
            sqlBill.AppendLine(@" 	FLOT_TEXT NVARCHAR(100) NOT NULL DEFAULT(''),   --批号");
            sqlBill.AppendLine(@"  FUNITID INT NOT NULL DEFAULT(0),   --单位ID");
            sqlBill.AppendLine(@"  FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --单位名称");
            sqlBill.AppendLine(@"  FPRICEUNITID INT NOT NULL DEFAULT(0),   --计价单位ID");
            sqlBill.AppendLine(@"  FPRICEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''),   --计价单位名称");
            sqlBill.AppendLine(@"  FAUXUNITID INT NOT NULL DEFAULT(0),   --辅助单位ID");
            sqlBill.AppendLine(@"  FAUXUNITNAME NVARCHAR(100) NULL,   --辅助单位名称");
            // Quantities and money use DECIMAL(23, 10), so ten fractional digits are stored and
            // display rounding is left to the precision columns below.
            sqlBill.AppendLine(@"  FREALQTY DECIMAL(23, 10) NOT NULL DEFAULT(0),   --数量");
            sqlBill.AppendLine(@"  FPRICEQTY DECIMAL(23, 10) NOT NULL DEFAULT(0),   --计价数量");
            sqlBill.AppendLine(@"  FAUXUNITQTY DECIMAL(23, 10) NOT NULL DEFAULT(0),   --辅助数量");
            sqlBill.AppendLine(@"	FPRICE DECIMAL(23, 10) NOT NULL DEFAULT(0),   --单价");
            sqlBill.AppendLine(@"	FTAXPRICE DECIMAL(23, 10) NOT NULL DEFAULT(0),   --含税单价");
            sqlBill.AppendLine(@"	FAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --金额");
            sqlBill.AppendLine(@"	FALLAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --价税合计");
            sqlBill.AppendLine(@"	FCOSTPRICE DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本价");
            sqlBill.AppendLine(@"	FCOSTAMOUNT DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本");
            // These four columns carry per-row digit counts, taken from the settlement currency
            // and the units, that the report can use for display formatting.
            sqlBill.AppendLine(@"  FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sqlBill.AppendLine(@"  FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sqlBill.AppendLine(@"  FQtyDecimal int  null default (0), --数量精度控制字段");
            sqlBill.AppendLine(@"  FPriceQtyDecimal int  null default (0), --计价数量精度控制字段");
            // FSUMSORT tells detail rows (0) apart from subtotal (100) and total (101) rows.
            // FIDENTITYID is not filled by the INSERT in GetRptDetailDataSql, so it keeps its
            // default of 0.
            sqlBill.AppendLine(@"  FORDER  VARCHAR(10) not null default(''), --排序");
            sqlBill.AppendLine(@"  FIDENTITYID int not null default(0),");
            sqlBill.AppendLine(@"  FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sqlBill.AppendLine(@" ) ");
            // RequiresNew runs the CREATE in its own transaction, independent of any ambient one,
            // and Complete commits it. Without Complete the scope would roll the creation back
            // when it is disposed.
            using (KDTransactionScope tran = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sqlBill.ToString());
                tran.Complete();
            }
        }

        #endregion

        #region 构造外购入库单执行SQL语句
        /// <summary>
        /// 构造采购入库单报表执行语句
        /// </summary>
        /// <returns></returns>
        protected string GetRptDetailDataSql(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            // TRUNCATE first empties rows left by an earlier run on the same table, so rerunning
            // the batch replaces rows rather than appending them. The table must already exist
            // when the batch executes.
            sbSql.AppendLine(string.Format(@" TRUNCATE TABLE {0} ", this.tmpFullTbl));
            sbSql.AppendLine(string.Format(@" INSERT INTO {0} (", this.tmpFullTbl));
            // This column order is matched by position with both SELECT branches below.
            // FIDENTITYID is deliberately left out.
            sbSql.AppendLine(@" 	FID,   --单据ID");
            sbSql.AppendLine(@" 	FSTOCKORGID,   --库存组织ID");
            sbSql.AppendLine(@" 	FSTOCKORGNAME,   --库存组织名称");
            sbSql.AppendLine(@" 	FDATE,	--日期");
            sbSql.AppendLine(@" 	FSUPPLIERID,   --供应商ID");
            sbSql.AppendLine(@" 	FSUPPLIERNO,   --供应商编码");
            sbSql.AppendLine(@" 	FSUPPLIERNAME,   --供应商名称");
            sbSql.AppendLine(@" 	FPURCHASERID,   --采购员ID");
            sbSql.AppendLine(@" 	FPURCHASERNO,   --采购员编码");
            sbSql.AppendLine(@" 	FPURCHASERNAME,   --采购员名称");
            sbSql.AppendLine(@" 	FBILLTYPEID,   --单据类型");
            sbSql.AppendLine(@" 	FBILLTYPENAME,   --单据类型名称");
            sbSql.AppendLine(@" 	FBILLNO,   --单据编号");
            sbSql.AppendLine(@" 	FBILLNAME,   --单据名称");
            sbSql.AppendLine(@" 	FFORMID,   --FORMID");
            sbSql.AppendLine(@" 	FSTOCKID,   --仓库ID");
            sbSql.AppendLine(@" 	FSTOCKNO,   --仓库编码");
            sbSql.AppendLine(@"    FSTOCKNAME,   --仓库名称");
            sbSql.AppendLine(@"    FMATERIALID,   --物料ID");
            sbSql.AppendLine(@"    FMATERIALNO,   --物料编码");
            sbSql.AppendLine(@"    FMATERIALNAME,   --物料名称");
            sbSql.AppendLine(@" 	FMATERIALGROUP,   --物料分组ID");
            sbSql.AppendLine(@" 	FMATERIALGROUPNAME,   --物料分组名称");
            sbSql.AppendLine(@" 	FLOT_TEXT,   --批号");
            sbSql.AppendLine(@"    FUNITID,   --单位ID");
            sbSql.AppendLine(@"    FUNITNAME,   --单位名称");
            sbSql.AppendLine(@"    FPRICEUNITID,   --计价单位ID");
            sbSql.AppendLine(@"	FPRICEUNITNAME,   --计价单位名称");
            sbSql.AppendLine(@"    FAUXUNITID,   --辅助单位ID");
            sbSql.AppendLine(@"    FAUXUNITNAME,   --辅助单位名称");
            sbSql.AppendLine(@"    FREALQTY,   --数量");
            sbSql.AppendLine(@"    FPRICEQTY,   --计价数量");
            sbSql.AppendLine(@"    FAUXUNITQTY,   --辅助数量");
            sbSql.AppendLine(@"	FPRICE,   --单价");
            sbSql.AppendLine(@"	FTAXPRICE,   --含税单价");
            sbSql.AppendLine(@"	FAMOUNT,   --金额");
            sbSql.AppendLine(@"	FALLAMOUNT,   --价税合计");
            sbSql.AppendLine(@"	FCOSTPRICE,   --成本价");
            sbSql.AppendLine(@"	FCOSTAMOUNT,   --成本");
            sbSql.AppendLine(@"    FPriceDecimal,--单价精度控制字段 ");
            sbSql.AppendLine(@"    FAmountDecimal,--金额精度控制字段 ");
            sbSql.AppendLine(@"    FQtyDecimal, --数量精度控制字段");
            sbSql.AppendLine(@"    FPriceQtyDecimal, --数量精度控制字段");
            sbSql.AppendLine(@"    FORDER, --排序");
            sbSql.AppendLine(@"    FSUMSORT --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(@" ) ");
            // First branch is receipts: each entry line of a receipt becomes one row, with
            // quantities and amounts kept positive.
            sbSql.AppendLine(" SELECT TS.FID, TS.FSTOCKORGID, TORGL.FNAME AS FSTOCKORGNAME, TS.FDATE, ");
            sbSql.AppendLine(" TS.FSUPPLIERID, TSUP.FNUMBER AS FSUPPLIERNO, TSUPL.FNAME AS FSUPPLIERNAME, ");
            sbSql.AppendLine(" TS.FPURCHASERID, ISNULL(TBU.FNUMBER,'') AS FPURCHASERNO, ISNULL(TBUL.FNAME,'') AS FPURCHASERNAME, ");
            // FBILLNAME and FFORMID are constants per branch. Every receipt row carries
            // STK_InStock as its form identifier, while the return branch carries PUR_MRB.
            sbSql.AppendLine(" TS.FBILLTYPEID, TBTL.FNAME AS FBILLTYPENAME, TS.FBILLNO, '入库单' AS FBILLNAME, 'STK_InStock' AS FFORMID, ");
            sbSql.AppendLine(" TSE.FSTOCKID, TSTK.FNUMBER AS FSTOCKNO, TSTKL.FNAME AS FSTOCKNAME, ");
            sbSql.AppendLine(" TSE.FMATERIALID, TM.FNUMBER AS FMATERIALNO, TML.FNAME AS FMATERIALNAME, ");
            sbSql.AppendLine(" ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP, ISNULL(TMGL.FNAME,'') AS FMATERIALGROUPNAME, TSE.FLOT_TEXT,  ");
            sbSql.AppendLine(" TSE.FUNITID, TUL.FNAME AS FUNITNAME,TSEF.FPRICEUNITID,TPUL.FNAME AS FPRICEUNITNAME, TSE.FAUXUNITID, TAUL.FNAME AS FAUXUNITNAME, ");
            // The pricing-unit quantity TSEF.FPRICEUNITQTY lands in FPRICEQTY, because the insert
            // matches by position, not by alias.
            sbSql.AppendLine(" TSE.FREALQTY,TSEF.FPRICEUNITQTY, TSE.FAUXUNITQTY, TSEF.FPRICE,TSEF.FTAXPRICE, TSEF.FAMOUNT,TSEF.FALLAMOUNT, TSEF.FCOSTPRICE, TSEF.FCOSTAMOUNT, ");
            // Price and amount digits come from the currency on the header's finance record
            // (TSF.FSETTLECURRID). Quantity digits come from the stock unit, and price-quantity
            // digits from the pricing unit.
            sbSql.AppendLine(" TCU.FPRICEDIGITS AS FPRICEDECIMAL, TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL, TU.FPRECISION AS FQTYDECIMAL,TPU.FPRECISION AS FPriceQtyDecimal, ");
            // Every row inserted by this batch is a detail row, with FORDER '0' and FSUMSORT 0.
            sbSql.AppendLine(" '0' AS FORDER, 0 AS FSUMSORT ");
            sbSql.AppendLine(" FROM T_STK_INSTOCK TS");
            // Header, finance and entry tables are left-joined on FID, and the entry finance row
            // on FENTRYID, so one row comes out per entry line.
            sbSql.AppendLine(" LEFT JOIN T_STK_INSTOCKFIN TSF ON TS.FID = TSF.FID");
            sbSql.AppendLine(" LEFT JOIN T_STK_INSTOCKENTRY TSE ON TS.FID = TSE.FID");
            sbSql.AppendLine(" LEFT JOIN T_STK_INSTOCKENTRY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID");
            sbSql.AppendLine(" --组织");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON TS.FSTOCKORGID = TORG.FORGID ");
            // The user's locale ID is written into each _L join, so names come in the user's
            // language. A record without a translation in that locale joins nothing, and its name
            // is NULL.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FSTOCKORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --供应商");
            sbSql.AppendLine(" LEFT JOIN T_BD_SUPPLIER TSUP ON TS.FSUPPLIERID = TSUP.FSUPPLIERID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_SUPPLIER_L TSUPL ON TS.FSUPPLIERID = TSUPL.FSUPPLIERID AND TSUPL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --采购员");
            // Buyer data is read from the V_BD_BUYER views. A missing buyer becomes '' through the
            // ISNULL in the select list rather than NULL.
            sbSql.AppendLine(" LEFT JOIN V_BD_BUYER TBU ON TS.FPURCHASERID = TBU.FID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN V_BD_BUYER_L TBUL ON TS.FPURCHASERID = TBUL.FID AND TBUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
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
            sbSql.AppendLine(" --计价单位");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TPU ON TPU.FUNITID = TSEF.FPRICEUNITID");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TPUL ON TPUL.FUNITID=TSEF.FPRICEUNITID AND TPUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --辅助单位");
            // The auxiliary unit joins only its name table, so no precision is read for it.
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID=TSE.FAUXUNITID AND TAUL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --币别");
            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID");
            sbSql.AppendLine(" --单据类型");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" WHERE 1=1 {GetWhere(filter)} {getAdvancedWhere(filter)}");
            sbSql.AppendLine(" ");
            // UNION ALL appends the return rows without removing duplicates. Both SELECT lists
            // must keep the same column count and order as the INSERT list.
            sbSql.AppendLine(" UNION ALL");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" SELECT TS.FID, TS.FSTOCKORGID, TORGL.FNAME AS FSTOCKORGNAME, TS.FDATE, ");
            sbSql.AppendLine(" TS.FSUPPLIERID, TSUP.FNUMBER AS FSUPPLIERNO, TSUPL.FNAME AS FSUPPLIERNAME, ");
            sbSql.AppendLine(" TS.FPURCHASERID, ISNULL(TBU.FNUMBER,'') AS FPURCHASERNO, ISNULL(TBUL.FNAME,'') AS FPURCHASERNAME, ");
            // The return branch uses the same FBILLNAME text as receipts, so only FFORMID PUR_MRB
            // tells the two kinds of row apart.
            sbSql.AppendLine(" TS.FBILLTYPEID, TBTL.FNAME AS FBILLTYPENAME, TS.FBILLNO, '入库单' AS FBILLNAME, 'PUR_MRB' AS FFORMID, ");
            sbSql.AppendLine(" TSE.FSTOCKID, TSTK.FNUMBER AS FSTOCKNO, TSTKL.FNAME AS FSTOCKNAME, ");
            sbSql.AppendLine(" TSE.FMATERIALID, TM.FNUMBER AS FMATERIALNO, TML.FNAME AS FMATERIALNAME, ");
            sbSql.AppendLine(" ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP, ISNULL(TMGL.FNAME, '') AS FMATERIALGROUPNAME, TSE.FLOT_TEXT,  ");
            sbSql.AppendLine(" TSE.FUNITID, TUL.FNAME AS FUNITNAME,TSEF.FPRICEUNITID,TPUL.FNAME AS FPRICEUNITNAME, TSE.FAUXUNITID, TAUL.FNAME AS FAUXUNITNAME, ");
            // Quantities, amounts and cost amounts are negated with 0 - x while unit prices stay
            // positive, so summing the table nets returns against receipts. Example: a receipt of
            // 20 units for 200 and a return of 5 units for 50 sum to 15 units and 150. The return
            // quantity is read from FRMREALQTY.
            sbSql.AppendLine(" 0-TSE.FRMREALQTY AS FRMREALQTY,0 - TSEF.FPRICEUNITQTY AS FPRICEUNITQTY, 0-TSE.FAUXUNITQTY AS FAUXUNITQTY, TSEF.FPRICE AS FPRICE,TSEF.FTAXPRICE, 0-TSEF.FAMOUNT AS FAMOUNT, 0-TSEF.FALLAMOUNT AS FALLAMOUNT, TSEF.FCOSTPRICE AS FCOSTPRICE, 0-TSEF.FCOSTAMOUNT AS FCOSTAMOUNT, ");
            sbSql.AppendLine(" TCU.FPRICEDIGITS AS FPRICEDECIMAL, TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL, TU.FPRECISION AS FQTYDECIMAL,TPU.FPRECISION AS FPriceQtyDecimal, ");
            sbSql.AppendLine(" '0' AS FORDER, 0 AS FSUMSORT ");
            // Second branch is purchase returns, joined the same way through the header, finance,
            // entry and entry finance tables of T_PUR_MRB.
            sbSql.AppendLine(" FROM T_PUR_MRB TS");
            sbSql.AppendLine(" LEFT JOIN T_PUR_MRBFIN TSF ON TS.FID = TSF.FID");
            sbSql.AppendLine(" LEFT JOIN T_PUR_MRBENTRY TSE ON TS.FID = TSE.FID ");
            sbSql.AppendLine(" LEFT JOIN T_PUR_MRBENTRY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID");
            sbSql.AppendLine(" --库存组织");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON TS.FSTOCKORGID = TORG.FORGID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FSTOCKORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --供应商");
            sbSql.AppendLine(" LEFT JOIN T_BD_SUPPLIER TSUP ON TS.FSUPPLIERID = TSUP.FSUPPLIERID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_SUPPLIER_L TSUPL ON TS.FSUPPLIERID = TSUPL.FSUPPLIERID AND TSUPL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --采购员");
            sbSql.AppendLine(" LEFT JOIN V_BD_BUYER TBU ON TS.FPURCHASERID = TBU.FID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN V_BD_BUYER_L TBUL ON TS.FPURCHASERID = TBUL.FID AND TBUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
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
            sbSql.AppendLine(" --计价单位");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TPU ON TPU.FUNITID = TSEF.FPRICEUNITID");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TPUL ON TPUL.FUNITID=TSEF.FPRICEUNITID AND TPUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --辅助单位");
            sbSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID=TSE.FAUXUNITID AND TAUL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --币别");
            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID");
            sbSql.AppendLine(" --单据类型");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID =  {0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" WHERE 1=1 {GetWhere(filter)} {getAdvancedWhere(filter)}");
            return sbSql.ToString();
        }
        #endregion

    }
}
