/*
 * Base report service with shared helpers for out-stock reports and a temporary detail table.
 * GetDataByKey reads filter values as strings, GetTitleScrope formats from-to range titles,
 * JoinFilterString chains WHERE fragments and GetKsqlDatetime formats timestamp literals.
 * CreateDetailDataTable stores the table name in tmpRptDetailTbl and creates the table in its own
 * transaction. GetRptDetailDataSql then returns a script that empties the table and refills it
 * with sales out-stock rows followed by return rows whose quantities and amounts are negated.
 * DropTmpTbl releases that same name, so CreateDetailDataTable has to run before the other two.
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
    public class OutStockRptCommon : SysReportBaseService
    {
        #region 变量
        /// <summary>
        /// 命中单据时间(取每张单据最早的，临时存放)
        /// </summary>
        protected DataTable RecAchieveTime;
        protected DateTime sysDate;
        protected bool optionFlag1;
        protected bool optionFlag2;
        protected bool optionFlag3;
        protected DynamicObject customFilter;
        #endregion
        protected List<AbstractBADetailGetData> Funcs = new List<AbstractBADetailGetData>();
        /// <summary>
        /// Holds the detail table's name. CreateDetailDataTable sets it, and GetRptDetailDataSql
        /// and DropTmpTbl read it, so it stays empty until the table has been created.
        /// </summary>
        protected string tmpRptDetailTbl = string.Empty;
        protected string tmpTableName1 = string.Empty;
        protected string tmpTableName2 = string.Empty;
        protected string tmpTableName3 = string.Empty;
        protected string tmpTableName4 = string.Empty;
        protected string tmpTableName5 = string.Empty;
        protected string tmpTableName6 = string.Empty;
        protected bool enableFlag = true;
        protected string filterString = string.Empty;
        protected Dictionary<string, string> parameterDict = new Dictionary<string, string>();
        protected Dictionary<long, DateTime> achieveTimeDict = new Dictionary<long, DateTime>();

        /// <summary>
        /// 按关键字取值，为空时返回空字符串
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's ToString() only when the object, the value and its text are all
            // present and not whitespace, and returns "" in every other case. The text is not
            // trimmed, so " 5 " comes back as " 5 " while "  " becomes "".
            return dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()) ?
               dy[key].ToString() : string.Empty;
        }

        /// <summary>
        /// 获取范围标题
        /// </summary>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Picks one of four shapes from whether each side has a Number. Both sides give
            // "A01(North)--B02(South)", only the from side gives "A01(North)--", only the to side
            // gives "--B02(South)", and neither gives "全部". A missing Name leaves empty
            // parentheses, as in "A01()".
            string _titleScope = string.Empty;

            if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
            {
                _titleScope = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                _titleScope += "--";
                _titleScope += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                _titleScope = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                _titleScope += "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                _titleScope = "--";
                _titleScope += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else
            {
                _titleScope = "全部";
            }
            return _titleScope;
        }
       
        /// <summary>
        /// 连接过滤条件 加括号，单独条件不加括号
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // Emptiness is judged by StringUtils.IsEmpty, so when either side is empty the other
            // is returned unchanged, with no AND and no parentheses.
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            // Only filter2 is wrapped in parentheses: ("A=1", "B=2 OR C=3") gives "A=1 \n AND (B=2
            // OR C=3)". Feeding the result back in as filter1 adds further conditions without
            // re-wrapping the earlier ones.
            return string.Format("{0} \n AND ({1})", filter1, filter2); ;
        }

        /// <summary>
        /// 获取KSQL格式的日期时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Wraps the value as an ODBC-style {ts '...'} literal with a 24-hour clock (HH) and
            // whole seconds, so any fraction of a second is dropped.
            string _str = "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";

            return _str;
        }

        /// <summary>
        ///  删除临时表的方法
        /// </summary>
        protected void DropTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Releases the temporary table name stored by CreateDetailDataTable through the
            // platform's IDBService. Calling this before CreateDetailDataTable passes an empty
            // name.
            dbService.DeleteTemporaryTableName(base.Context, new string[] { this.tmpRptDetailTbl });
        }

        /// <summary>
        /// 创建明细数据临时表
        /// </summary>
        /// <param name="tmpRptTbl"></param>
        protected void CreateDetailDataTable(string tmpRptTbl)
        {
            // The name is stored before the table is built so that GetRptDetailDataSql and
            // DropTmpTbl later target this same table.
            this.tmpRptDetailTbl = tmpRptTbl;
            var sb = new StringBuilder(4096);
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptDetailTbl));
            // Most columns are NOT NULL with defaults (0 or ''), while names looked up from master
            // data (organization, department, stock, unit group) may be NULL.
            sb.AppendLine(" 	FID             INT NOT NULL DEFAULT(0),   --单据ID");
            sb.AppendLine(" 	FCDORGID        INT NOT NULL DEFAULT(0),   --配送组织ID");
            sb.AppendLine(" 	FCDORGNAME      NVARCHAR(100) NOT NULL DEFAULT(''),   --配送组织名称");
            sb.AppendLine(" 	FDATE           DATETIME NULL,	--日期");
            sb.AppendLine(" 	FRECORGID       INT NOT NULL DEFAULT(0),   --收货组织ID");
            sb.AppendLine(" 	FRECORGNAME     NVARCHAR(100) NULL,   --收货组织名称");
            sb.AppendLine(" 	FRECDEPTID      INT NOT NULL DEFAULT(0),   --收货部门ID");
            sb.AppendLine(" 	FRECDEPTNO      NVARCHAR(100) NULL,   --收货部门编码");
            sb.AppendLine(" 	FRECDEPTNAME    NVARCHAR(100) NULL,   --收货部门名称");
            sb.AppendLine(" 	FBILLTYPEID     NVARCHAR(100) NOT NULL DEFAULT(''),   --单据类型");
            sb.AppendLine(" 	FBILLTYPENAME   NVARCHAR(100) NULL,   --单据类型名称");
            sb.AppendLine(" 	FBILLNO         NVARCHAR(50) NOT NULL DEFAULT(''),   --单据编号");
            sb.AppendLine(" 	FBILLNAME       NVARCHAR(30) NOT NULL DEFAULT(''),   --单据名称");
            sb.AppendLine(" 	FFORMID         VARCHAR(50) NOT NULL DEFAULT(''),   --FORMID");
            sb.AppendLine(" 	FSTOCKID        INT NOT NULL DEFAULT(0),   --仓库ID");
            sb.AppendLine(" 	FSTOCKNO        NVARCHAR(100) NULL,   --仓库编码");
            sb.AppendLine("   FSTOCKNAME      NVARCHAR(100) NULL,   --仓库名称");
            sb.AppendLine("   FMATERIALID     INT NOT NULL DEFAULT(0),   --物料ID");
            sb.AppendLine("   FMATERIALNO     NVARCHAR(100) NOT NULL DEFAULT(''),   --物料编码");
            sb.AppendLine("   FMATERIALNAME   NVARCHAR(100) NOT NULL DEFAULT(''),   --物料名称");
            sb.AppendLine(" 	FMATERIALGROUP  INT NOT NULL DEFAULT(0),   --物料分组ID");
            sb.AppendLine(" 	FMATERIALGROUPNAME NVARCHAR(100) NULL,   --物料分组名称");
            sb.AppendLine(" 	FLOT_TEXT       NVARCHAR(100) NOT NULL DEFAULT(''),   --批号");
            sb.AppendLine("   FUNITID         INT NOT NULL DEFAULT(0),   --单位ID");
            sb.AppendLine("   FUNITNAME       NVARCHAR(100) NOT NULL DEFAULT(''),   --单位名称");
            sb.AppendLine("   FAUXUNITID      INT NOT NULL DEFAULT(0),   --辅助单位ID");
            sb.AppendLine("   FAUXUNITNAME    NVARCHAR(100) NULL,   --辅助单位名称");
            // Quantities and money use DECIMAL(23,10). The three *Decimal columns below carry the
            // display precision of each row's currency and unit.
            sb.AppendLine("   FREALQTY        DECIMAL(23, 10) NOT NULL DEFAULT(0),   --数量");
            sb.AppendLine("   FAUXUNITQTY     DECIMAL(23, 10) NOT NULL DEFAULT(0),   --辅助数量");
            sb.AppendLine(" 	FPRICE          DECIMAL(23, 10) NOT NULL DEFAULT(0),   --单价");
            sb.AppendLine(" 	FAMOUNT         DECIMAL(23, 10) NOT NULL DEFAULT(0),   --金额");
            sb.AppendLine(" 	FALLAMOUNT      DECIMAL(23, 10) NOT NULL DEFAULT(0),   --价税合计");
            sb.AppendLine(" 	FCOSTPRICE      DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本价");
            sb.AppendLine(" 	FCOSTAMOUNT     DECIMAL(23, 10) NOT NULL DEFAULT(0),   --成本");
            sb.AppendLine("   FPriceDecimal   int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("   FAmountDecimal  int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("   FQtyDecimal     int  null default (0), --数量精度控制字段");
            sb.AppendLine("   FORDER          VARCHAR(10) not null default(''), --排序");
            // FIDENTITYID is not in the insert column list of GetRptDetailDataSql, so inserted
            // rows get its default of 0.
            sb.AppendLine("   FIDENTITYID     int not null default(0),");
            sb.AppendLine("   FSUMSORT        INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");

            // The scope is opened with RequiresNew, so the CREATE TABLE runs in a transaction of
            // its own rather than inside a surrounding one, and Complete marks that transaction to
            // be committed when the scope is disposed.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, sb.ToString());
                scope.Complete();
            }
        }

        /// <summary>
        /// 获取明细数据SQL
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDetailDataSql(IRptParams filter)
        
        {
            // Builds the script as text only; the caller is expected to run it.
            var sb = new StringBuilder(4096);
            // The user's locale id is put into every *_L join, so names and bill type names come
            // out in the user's language.
            string localeId = base.Context.UserLocale.LCID.ToString();
            //删除当前的数据
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptDetailTbl));

            //插入到FIELDTablNAME 默认字段
            sb.AppendLine(string.Format(" INSERT INTO {0} (", this.tmpRptDetailTbl));
            // The column list drives both SELECTs below by position, so each SELECT must keep
            // exactly this order and count of columns.
            sb.AppendLine(" 	FID,   --单据ID");
            sb.AppendLine(" 	FCDORGID,   --配送组织ID");
            sb.AppendLine(" 	FCDORGNAME,   --配送组织名称");
            sb.AppendLine(" 	FDATE,	--日期");
            sb.AppendLine(" 	FRECORGID,   --收货组织ID");
            sb.AppendLine(" 	FRECORGNAME,   --收货组织名称");
            sb.AppendLine(" 	FRECDEPTID,   --收货部门ID");
            sb.AppendLine(" 	FRECDEPTNO,   --收货部门编码");
            sb.AppendLine(" 	FRECDEPTNAME,   --收货部门名称");
            sb.AppendLine(" 	FBILLTYPEID,   --单据类型");
            sb.AppendLine(" 	FBILLTYPENAME,   --单据类型名称");
            sb.AppendLine(" 	FBILLNO,   --单据编号");
            sb.AppendLine(" 	FBILLNAME,   --单据名称");
            sb.AppendLine(" 	FFORMID,   --FORMID");
            sb.AppendLine(" 	FSTOCKID,   --仓库ID");
            sb.AppendLine(" 	FSTOCKNO,   --仓库编码");
            sb.AppendLine("   FSTOCKNAME,   --仓库名称");
            sb.AppendLine("   FMATERIALID,   --物料ID");
            sb.AppendLine("   FMATERIALNO,   --物料编码");
            sb.AppendLine("   FMATERIALNAME,   --物料名称");
            sb.AppendLine(" 	FMATERIALGROUP,   --物料分组ID");
            sb.AppendLine(" 	FMATERIALGROUPNAME,   --物料分组名称");
            sb.AppendLine(" 	FLOT_TEXT,   --批号");
            sb.AppendLine("   FUNITID,   --单位ID");
            sb.AppendLine("   FUNITNAME,   --单位名称");
            sb.AppendLine("   FAUXUNITID,   --辅助单位ID");
            sb.AppendLine("   FAUXUNITNAME,   --辅助单位名称");
            sb.AppendLine("   FREALQTY,   --数量");
            sb.AppendLine("   FAUXUNITQTY,   --辅助数量");
            sb.AppendLine(" 	FPRICE,   --单价");
            sb.AppendLine(" 	FAMOUNT,   --金额");
            sb.AppendLine(" 	FALLAMOUNT,   --价税合计");
            sb.AppendLine(" 	FCOSTPRICE,   --成本价");
            sb.AppendLine(" 	FCOSTAMOUNT,   --成本");
            sb.AppendLine("   FPriceDecimal,--单价精度控制字段 ");
            sb.AppendLine("   FAmountDecimal,--金额精度控制字段 ");
            sb.AppendLine("   FQtyDecimal, --数量精度控制字段");
            sb.AppendLine("   FORDER, --排序");
            sb.AppendLine("   FSUMSORT --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");
            #region insert into

            // Out-stock rows are detail rows: the bill name and FFORMID are fixed literals, FORDER
            // is '0' and FSUMSORT is 0. Quantities and amounts keep their stored signs. All
            // lookups are LEFT JOINs, so a line without a localized name or a material group is
            // kept rather than dropped, and ISNULL turns a missing group into 0 or ''. Price and
            // amount precision come from the settlement currency on the FIN table, and quantity
            // precision comes from the entry's unit.
            sb.AppendLine(string.Format(@"SELECT  TS.FID ,
                                    TS.FSTOCKORGID AS FCDORGID ,
                                    TORGL.FNAME AS FCDORGNAME ,
                                    TS.FDATE ,
                                    TS.FRECORGID ,
                                    TORGL_R.FNAME AS FRECORGNAME ,
                                    TS.FRECDEPTID ,
                                    TDEPT.FNUMBER AS FRECDEPTNO ,
                                    TDEPTL.FNAME AS FRECDEPTNAME ,
                                    TS.FBILLTYPEID ,
                                    TBTL.FNAME AS FBILLTYPENAME ,
                                    TS.FBILLNO ,
                                    '配送出库单' AS FBILLNAME ,
                                    'SAL_OUTSTOCK' AS FFORMID ,
                                    TSE.FSTOCKID ,
                                    TSTK.FNUMBER AS FSTOCKNO ,
                                    TSTKL.FNAME AS FSTOCKNAME ,
                                    TSE.FMATERIALID ,
                                    TM.FNUMBER AS FMATERIALNO ,
                                    TML.FNAME AS FMATERIALNAME ,
                                    ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP ,
                                    ISNULL(TMGL.FNAME, '') AS FMATERIALGROUPNAME ,
                                    TSE.FLOT_TEXT ,
                                    TSE.FUNITID ,
                                    TUL.FNAME AS FUNITNAME ,
                                    TSE.FAUXUNITID ,
                                    TAUL.FNAME AS FAUXUNITNAME ,
                                    TSE.FREALQTY ,
                                    TSE.FAUXUNITQTY ,
                                    TSEF.FPRICE ,
                                    TSEF.FAMOUNT ,
                                    TSEF.FALLAMOUNT ,
                                    TSEF.FCOSTPRICE ,
                                    TSEF.FCOSTAMOUNT ,
                                    TCU.FPRICEDIGITS AS FPRICEDECIMAL ,
                                    TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL ,
                                    TU.FPRECISION AS FQTYDECIMAL,
                                    '0' AS FORDER ,
                                    0 AS FSUMSORT
                            FROM    T_SAL_OUTSTOCK TS
                                    LEFT JOIN T_SAL_OUTSTOCKFIN TSF ON TS.FID = TSF.FID
                                    LEFT JOIN T_SAL_OUTSTOCKENTRY TSE ON TS.FID = TSE.FID
                                    LEFT JOIN T_SAL_OUTSTOCKENTRY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID
--配送组织 
                                    LEFT JOIN T_ORG_Organizations TORG ON TS.FSTOCKORGID = TORG.FORGID
                                    LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FSTOCKORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0}
--收货组织
                                    LEFT JOIN T_ORG_Organizations TORG_R ON TS.FRECORGID = TORG_R.FORGID
                                    LEFT JOIN T_ORG_Organizations_L TORGL_R ON TS.FRECORGID = TORGL_R.FORGID AND TORGL_R.FLOCALEID = {0}
--部门
                                    LEFT JOIN T_BD_DEPARTMENT TDEPT ON TS.FRECDEPTID = TDEPT.FDEPTID
                                    LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TS.FRECDEPTID = TDEPTL.FDEPTID AND TDEPTL.FLOCALEID = {0}
--仓库
                                    LEFT JOIN T_BD_STOCK TSTK ON TSE.FSTOCKID = TSTK.FSTOCKID
                                    LEFT JOIN T_BD_STOCK_L TSTKL ON TSE.FSTOCKID = TSTKL.FSTOCKID  AND TSTKL.FLOCALEID = {0}
--物料
                                    LEFT JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID
                                    LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0}
                                    LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP = TMG.FID
                                    LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = {0}
--单位
                                    LEFT JOIN T_BD_UNIT TU ON TU.FUNITID = TSE.FUNITID
                                    LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID = TSE.FUNITID AND TUL.FLOCALEID = {0}
--辅助单位
                                    LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID = TSE.FAUXUNITID AND TAUL.FLOCALEID = {0}
--币别
                                    LEFT JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID
--单据类型
                                    LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID = {0}", localeId));
            sb.AppendLine(" WHERE 1=1 {GetWhere(filter)} {getAdvancedWhere(filter)}");
            sb.AppendLine(" ");
            // UNION ALL keeps every row from both SELECTs, and the return rows are appended after
            // the out-stock rows.
            sb.AppendLine(" UNION ALL");
            sb.AppendLine(" ");

            // Return rows use the same column layout, but quantities, amounts, all-in amounts and
            // cost amounts are negated, so sums net returns against out-stock. Prices stay
            // positive: returning 5 units at price 2 (amount 10) gives FREALQTY -5, FPRICE 2 and
            // FAMOUNT -10. The department comes from FRECEDEPTID here and still lands in
            // FRECDEPTID because columns match by position.
            sb.AppendLine(string.Format(@"SELECT  TS.FID ,
                                    TS.FSTOCKORGID AS FCDORGID ,
                                    TORGL.FNAME AS FCDORGNAME ,
                                    TS.FDATE ,
                                    TS.FRECORGID ,
                                    TORGL_R.FNAME AS FRECORGNAME ,
                                    TS.FRECEDEPTID ,
                                    TDEPT.FNUMBER AS FRECDEPTNO ,
                                    TDEPTL.FNAME AS FRECDEPTNAME ,
                                    TS.FBILLTYPEID ,
                                    TBTL.FNAME AS FBILLTYPENAME ,
                                    TS.FBILLNO ,
                                    '配送退库单' AS FBILLNAME ,
                                    'SAL_RETURNSTOCK' AS FFORMID ,
                                    TSE.FSTOCKID ,
                                    TSTK.FNUMBER AS FSTOCKNO ,
                                    TSTKL.FNAME AS FSTOCKNAME ,
                                    TSE.FMATERIALID ,
                                    TM.FNUMBER AS FMATERIALNO ,
                                    TML.FNAME AS FMATERIALNAME ,
                                    ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUP ,
                                    ISNULL(TMGL.FNAME, '') AS FMATERIALGROUPNAME ,
                                    TSE.FLOT_TEXT ,
                                    TSE.FUNITID ,
                                    TUL.FNAME AS FUNITNAME ,
                                    TSE.FAUXUNITID ,
                                    TAUL.FNAME AS FAUXUNITNAME ,
                                    0 - TSE.FREALQTY AS FREALQTY ,
                                    0 - TSE.FAUXUNITQTY AS FAUXUNITQTY ,
                                    TSEF.FPRICE AS FPRICE ,
                                    0 - TSEF.FAMOUNT AS FAMOUNT ,
                                    0 - TSEF.FALLAMOUNT AS FALLAMOUNT ,
                                    TSEF.FCOSTPRICE AS FCOSTPRICE ,
                                    0 - TSEF.FCOSTAMOUNT AS FCOSTAMOUNT ,
                                    TCU.FPRICEDIGITS AS FPRICEDECIMAL ,
                                    TCU.FAMOUNTDIGITS AS FAMOUNTDECIMAL ,
                                    TU.FPRECISION AS FQTYDECIMAL,
                                    '0' AS FORDER ,
                                    0 AS FSUMSORT
                            FROM    T_SAL_RETURNSTOCK TS
                                    LEFT JOIN T_SAL_RETURNSTOCKFIN TSF ON TS.FID = TSF.FID
                                    LEFT JOIN T_SAL_RETURNSTOCKENTRY TSE ON TS.FID = TSE.FID
                                    LEFT JOIN T_SAL_RETURNSTOCKENTRY_F TSEF ON TSE.FENTRYID = TSEF.FENTRYID
--配送组织 
                                    LEFT JOIN T_ORG_Organizations TORG ON TS.FSTOCKORGID = TORG.FORGID
                                    LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FSTOCKORGID = TORGL.FORGID  AND TORGL.FLOCALEID = {0}
--收货组织 
                                    LEFT JOIN T_ORG_Organizations TORG_R ON TS.FRECORGID = TORG_R.FORGID
                                    LEFT JOIN T_ORG_Organizations_L TORGL_R ON TS.FRECORGID = TORGL_R.FORGID AND TORGL_R.FLOCALEID = {0}
--部门
                                    LEFT JOIN T_BD_DEPARTMENT TDEPT ON TS.FRECEDEPTID = TDEPT.FDEPTID
                                    LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TS.FRECEDEPTID = TDEPTL.FDEPTID  AND TDEPTL.FLOCALEID = {0}
--仓库
                                    LEFT JOIN T_BD_STOCK TSTK ON TSE.FSTOCKID = TSTK.FSTOCKID
                                    LEFT JOIN T_BD_STOCK_L TSTKL ON TSE.FSTOCKID = TSTKL.FSTOCKID  AND TSTKL.FLOCALEID = {0}
--物料
                                    LEFT JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID
                                    LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID  AND TML.FLOCALEID = {0}
                                    LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP = TMG.FID
                                    LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = {0}
--单位
                                    LEFT JOIN T_BD_UNIT TU ON TU.FUNITID = TSE.FUNITID
                                    LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID = TSE.FUNITID  AND TUL.FLOCALEID = {0}
--辅助单位
                                    LEFT   JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID = TSE.FAUXUNITID  AND TAUL.FLOCALEID = {0}
--币别
                                    LEFT  JOIN T_BD_CURRENCY TCU ON TSF.FSETTLECURRID = TCU.FCURRENCYID
--单据类型
                                    LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TS.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID = {0}", localeId));
            sb.AppendLine(" WHERE 1=1 {GetWhere(filter)} {getAdvancedWhere(filter)}");
            #endregion
            // Returns the whole script as one string containing the TRUNCATE plus the INSERT ...
            // SELECT ... UNION ALL SELECT.
            return sb.ToString();
        }
    }
}
