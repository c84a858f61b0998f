/*
 * Builds a stock distribution report from on-hand inventory for the selected stock organizations.
 * Initialize creates one scratch table per report instance. Each query run fills that table with
 * detail rows that carry organization, material, category, warehouse and unit names, and can add
 * subtotal and total rows. The rows are then copied with a row number into the table the framework
 * supplies, and the scratch table is truncated so the next run starts empty. GetWhere and
 * getAdvancedWhere turn the custom filter and the scheme filter string into WHERE clauses, and
 * CloseReportInstance calls DropTmpTbl before the base close.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using System.Transactions;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// The framework calls Initialize once, then BuilderReportSqlAndTempTable for each query, then
    /// CloseReportInstance. The base-class field tmpRptTbl names the scratch table that all of
    /// these steps share.
    /// </summary>
    [Description("物料存储分布情况服务端插件"), DisplayName("物料存储分布情况")]
    public class StockDistributeRpt: StockDistributeRptCommon
    {
        //多语言资源所属子系统
        private const SubSystemType ResSubSystem = (SubSystemType)13;
        /// <summary>
        /// Sort key for the ROW_NUMBER held in KSQL_SEQ; GetRptDataSql assigns it again on every
        /// run before building that expression.
        /// </summary>
        private string sumOrderby = string.Empty;
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        private IDBService service = ServiceHelper.GetService<IDBService>();
        //是否纯显示小计合计
        private bool onlyShowSummary = false;
        //单价计算 汇总规则
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        //客户/全集
        private DynamicObject custFilter;
        /// <summary>
        /// Appended after the final SELECT ... INTO. It starts as null, which string.Format renders
        /// as empty text, and only the SummaryBasis "1" branch sets it, to an empty string.
        /// </summary>
        private string orderBy;
        #region 报表生成
        //报表初始化
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("物料存储分布情况", "016003000000370", ResSubSystem), Context.UserLocale.LCID);
            ReportProperty.SimpleAllCols = false;
            SetDecimalControl();
            // Creating the table here means it exists before the first query, and every later run
            // reuses the same tmpRptTbl until the instance closes.
            this.CreateDataTable();
            base.Initialize();
        }
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title building is left entirely to BuildRptTitle in the base class.
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The filter and the framework's target table name go to SetRptDate, which runs the
            // whole fill as a single SQL batch built by GetRptDataSql.
            this.SetRptDate(tableName, filter);
        }
        /// <summary>
        /// 关闭查询页面
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // Called before the base close, and pairs with CreateDataTable in Initialize, which is
            // the only place the scratch table is created.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 定义报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Each key must equal a column name in the table that GetRptDataSql fills. FPRICE,
            // FAMOUNT and the precision columns are filled there but get no header column here,
            // and only FQTY is declared as SqlDecimal, with the extra flag set to true.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织机构", "016003000000278", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库", "016003000000223", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FSTOCKPROPERTY", new LocaleValue(ResManager.LoadKDString("仓库属性", "016003000000371", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FSTOCKUNITNAME", new LocaleValue(ResManager.LoadKDString("库存单位", "016003000000175", ResSubSystem), Context.UserLocale.LCID));
            header.AddChild("FQTY", new LocaleValue(ResManager.LoadKDString("数量", "016053000000038", ResSubSystem), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 执行插入报表数据
        /// </summary>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            // The batch carries an empty parameter list. Every filter value is formatted into the
            // SQL text by GetWhere, ToIdList and getAdvancedWhere, so that text is all
            // ExecuteBatch receives.
            List<SqlObject> sqlParamList = new List<SqlObject>();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(GetRptDataSql(tableName, filter));
            sqlParamList.Add(new SqlObject(sqlBuilder.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlParamList);
        }

        /// <summary>
        /// 通用临时报表创建
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            // The name comes from the platform's temp-table service and is kept in tmpRptTbl,
            // which GetRptDataSql later inserts into, copies from and truncates.
            tmpRptTbl = dBService.CreateTemporaryTableName(base.Context);
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            // FGUID and FID both default to NEWID(). The detail insert supplies FID from the
            // inventory row and the summary inserts supply 999999999, so only FGUID ever keeps its
            // default.
            sql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sql.AppendLine("     FID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sql.AppendLine("     FORGID INT NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FSTOCKID INT NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FSTOCKNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FSTOCKPROPERTY NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FUNTIID INT NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FSTOCKUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sql.AppendLine("     FQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 "); //精度处理
            sql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");

            // The detail insert leaves FORDER out, so detail rows hold '' here unless the
            // SummaryBasis "1" branch overwrites it with the material ID.
            sql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            // Besides the values named in the SQL comment, GetRptDataSql also writes 102 for the
            // single grand-total row.
            sql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sql.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction, so it commits apart from
            // any surrounding transaction.
            using (KDTransactionScope kDTransactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sql.ToString());
                kDTransactionScope.Complete();
            }
        }

        /// <summary>
        /// 执行报表数据填充
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sql.AppendLine(" (");
            // FGUID is not listed, so it takes its NEWID() default.
            sql.AppendLine("     FID, ");
            sql.AppendLine("     FORGID, ");
            sql.AppendLine("     FORGNAME, ");
            sql.AppendLine("     FMATERIALID, ");
            sql.AppendLine("     FMATERIALNO, ");
            sql.AppendLine("     FMATERIALNAME, ");
            sql.AppendLine("     FMATERIALMODEL, ");
            sql.AppendLine("     FMATERIALTYPEID, ");
            sql.AppendLine("     FMATERIALTYPENAME, ");
            sql.AppendLine("     FSTOCKID, ");
            sql.AppendLine("     FSTOCKNAME, ");
            sql.AppendLine("     FSTOCKPROPERTY, ");
            sql.AppendLine("     FUNTIID, ");
            sql.AppendLine("     FSTOCKUNITNAME, ");
            sql.AppendLine("     FQTY, ");
            sql.AppendLine("     FPRICE, ");
            sql.AppendLine("     FAMOUNT, ");
            sql.AppendLine("     FPriceDecimal,");
            sql.AppendLine("     FAmountDecimal, ");
            sql.AppendLine("     FQtyDecimal, ");
            sql.AppendLine("     FSUMSORT");
            sql.AppendLine(" )");

            // Each row of T_STK_INVENTORY becomes one detail row with FSUMSORT 0. Every join is
            // LEFT except the final enum-name join, and warehouse name and property are wrapped in
            // ISNULL so a missing localized row gives ''.
            sql.AppendLine(" SELECT T1.FID, T1.FSTOCKORGID AS FORGID, TORGL.FNAME AS FORGNAME,");
            sql.AppendLine(" T1.FMATERIALID,																--物料ID");
            sql.AppendLine(" TM.FNUMBER AS FMATERIALNO,													--物料NUMBER");
            sql.AppendLine(" TML.FName AS FMATERIALNAME,													--物料名称");
            sql.AppendLine(" TML.FSPECIFICATION AS FMATERIALMODEL,													--规格型号");
            sql.AppendLine(" TMB.FCATEGORYID AS FMATERIALTYPEID,										--物料类别");
            sql.AppendLine(" TMCL.FName AS FMATERIALTYPENAME,											--物料类别名称");
            sql.AppendLine(" T1.FSTOCKID,													            --仓库ID");
            sql.AppendLine(" ISNULL(TBSL.FNAME,'') AS FSTOCKNAME,												--仓库名称");
            sql.AppendLine(" ISNULL(TMFIL.FCAPTION,'') AS FSTOCKPROPERTY,												--仓库属性");
            // The alias here is FUNITID while the target column is FUNTIID. INSERT ... SELECT maps
            // values by position, so the value still lands in FUNTIID.
            sql.AppendLine(" T1.FSTOCKUNITID AS FUNITID,															--库存单位ID");
            sql.AppendLine(" TBU.FNAME AS FSTOCKUNITNAME,													--库存单位名称");
            // When no conversion row joins, the product is NULL and ISNULL falls back to the base
            // quantity. Example: FBaseQty 120 with denominator 1 and numerator 12 gives 10; with
            // no rate row the value stays 120.
            sql.AppendLine(" ISNULL(T1.FBaseQty * TBUC.FCONVERTDENOMINATOR / TBUC.FCONVERTNUMERATOR, T1.FBaseQty) AS FQTY,								--库存数量");
            sql.AppendLine(" 0 AS FPRICE,																--单价");
            sql.AppendLine(" 0 AS FAMOUNT,																--金额");
            // Price and amount precision are fixed at 2, while quantity precision comes from the
            // stock unit's FPRECISION.
            sql.AppendLine(" 2 AS FPriceDecimal, ");
            sql.AppendLine(" 2 AS FAmountDecimal, ");
            sql.AppendLine(" TU.FPRECISION AS FQtyDecimal, ");
            sql.AppendLine(" 0 AS FSUMSORT");
            sql.AppendLine(" FROM T_STK_INVENTORY T1");
            sql.AppendLine(" --组织");
            sql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON T1.FSTOCKORGID = TORG.FORGID");
            // Each _L join is limited to the user's LCID, so names come back in the user's
            // language. The LCID is an integer formatted straight into the SQL.
            sql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(" --物料");
            sql.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON T1.FMATERIALID = TM.FMATERIALID");
            sql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(" LEFT JOIN T_BD_MATERIALBASE TMB ON TML.FMATERIALID = TMB.FMATERIALID");
            sql.AppendLine(" --物料类别");
            sql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMB.FCATEGORYID = TMC.FCATEGORYID");
            sql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(" --仓库");
            sql.AppendLine(" LEFT JOIN t_BD_Stock TBS ON TBS.FSTOCKID=T1.FSTOCKID");
            sql.AppendLine(string.Format(" LEFT JOIN t_BD_Stock_L TBSL ON TBSL.FSTOCKID=T1.FSTOCKID AND TBSL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sql.AppendLine(" --单位");
            sql.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=T1.FSTOCKUNITID --单位表 获取精度 ");
            sql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TBU ON TBU.FUNITID=T1.FSTOCKUNITID  AND  TBU.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // A rate row tied to the material's master ID is preferred. The generic row with
            // FMATERIALID 0 joins only when NOT EXISTS finds no material-specific row for the same
            // unit pair, so a specific and a generic rate never both join for that pair.
            sql.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID AND TBUC.FDESTUNITID = TMB.FBASEUNITID AND (TBUC.FMATERIALID = TM.FMASTERID OR (TBUC.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE X WHERE X.FUNITID = TU.FUNITID AND X.FDESTUNITID = TMB.FBASEUNITID AND X.FMATERIALID = TM.FMASTERID)))  --基本计量单位换算成库存计量单位");

            sql.AppendLine(" LEFT JOIN T_META_FORMENUMITEM TMFI ON TMFI.FVALUE = TBS.FSTOCKPROPERTY  ");
            sql.AppendLine(string.Format(" LEFT JOIN T_META_FORMENUMITEM_L TMFIL ON TMFIL.FENUMID = TMFI.FENUMID AND TMFIL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // Turns the warehouse's stock-property value into its caption. Enum items match on
            // FVALUE, and this INNER JOIN keeps only items whose enum name row equals the given
            // text, so an inventory row whose property matches no such item drops out of the
            // report. The whole fragment passes through LoadKDString, so the resource may supply a
            // localized version of it.
            sql.AppendLine(ResManager.LoadKDString(" INNER JOIN T_META_FORMENUM_L TMFL ON TMFL.FNAME = '仓库属性' AND TMFI.FID = TMFL.FID ", "016003000000372", ResSubSystem));
            // GetWhere always contributes at least one clause, and the scheme filter adds an AND
            // only when it is non-empty.
            sql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));//方案过滤

            /*单据过滤*/
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // Summary rows are built only when GradeSummary reads TRUE in any letter case and a
            // stock organization is selected; otherwise only detail rows reach the result. These
            // statements follow the detail insert in the same batch, so they aggregate the rows
            // just inserted.
            if (customFilter["GradeSummary"].ToString().ToUpper() == "TRUE")
            {
                if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
                {
                    // Only SummaryBasis "1" adds per-material subtotals. Any other value skips
                    // straight to the organization and grand totals.
                    switch (customFilter["SummaryBasis"].ToString().ToUpper())
                    {
                        case "1":
                            // FORDER becomes the material ID as text. Detail and subtotal rows of
                            // one material share the category and material IDs, so FORDER decides
                            // their order: for material 1024, '1024' sorts ahead of the subtotal's
                            // 'ZZZZZZZZZZ'.
                            sql.AppendLine(string.Format(" UPDATE {0} SET FORDER = FMATERIALID", tmpRptTbl));
                            sql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                            sql.AppendLine(" (FID,FORGID, FORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
                            sql.AppendLine(" FMATERIALTYPENAME,FSTOCKID,FSTOCKNAME, FSTOCKPROPERTY, FUNTIID,FSTOCKUNITNAME,FQTY,FPRICE,FAMOUNT,");
                            sql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FORDER,FSUMSORT)");
                            // Inserts one subtotal row per organization, material and stock unit.
                            // The organization-name column carries the material name plus the
                            // localized subtotal suffix, and the warehouse fields are blanked
                            // because all warehouses are summed: stock of 10 and 5 of one material
                            // in one organization gives a subtotal of 15. Only detail rows exist
                            // at this point, so no FSUMSORT condition is applied.
                            sql.AppendLine(string.Format(" SELECT 999999999 AS FID, FORGID, CONCAT(FMATERIALNAME, '（{0}）') AS FORGNAME, ", ResManager.LoadKDString("小计", "016003000000711", ResSubSystem)));
                            sql.AppendLine(" FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, ");
                            sql.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, ");
                            sql.AppendLine(" 0 AS FSTOCKID,'' AS FSTOCKNAME, '' AS FSTOCKPROPERTY, FUNTIID, FSTOCKUNITNAME, ");
                            sql.AppendLine(" SUM(FQTY) AS FQTY, ");
                            sql.AppendLine(" SUM(FPRICE) AS FPRICE, ");
                            sql.AppendLine(" SUM(FAMOUNT) AS FAMOUNT, ");
                            // MAX keeps the largest precision among the grouped rows, so a total
                            // shows as many decimals as its most precise detail row.
                            sql.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                            sql.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                            sql.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                            sql.AppendLine(" 'ZZZZZZZZZZ' AS FORDER, 100 AS FSUMSORT");
                            sql.AppendLine(string.Format(" FROM {0}", tmpRptTbl));//从临时表更新数据
                            sql.AppendLine(" GROUP BY FORGID, FORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL,");
                            sql.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, FUNTIID, FSTOCKUNITNAME");
                            orderBy = "";
                            break;
                        default: break;
                    }

                    //更新第1级合计信息为：XXX（合计）=====按照组织维度
                    sql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                    sql.AppendLine(" (FID,FORGID, FORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
                    sql.AppendLine(" FMATERIALTYPENAME,FSTOCKID,FSTOCKNAME,FSTOCKPROPERTY, FUNTIID,FSTOCKUNITNAME,FQTY,FPRICE,FAMOUNT,");
                    sql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FORDER,FSUMSORT)");
                    sql.AppendLine(string.Format(" SELECT 999999999 AS FID, FORGID, CONCAT(FORGNAME, '（{0}）') AS FORGNAME, ", "合计"));
                    sql.AppendLine(" 999999999 AS FMATERIALID, '' AS FMATERIALNO, '' AS FMATERIALNAME, '' AS FMATERIALMODEL,");
                    sql.AppendLine(" 999999999 AS FMATERIALTYPEID, '' AS FMATERIALTYPENAME, ");
                    sql.AppendLine(" 0 AS FSTOCKID,'' AS FSTOCKNAME, '' AS FSTOCKPROPERTY, 0 AS FUNTIID, '' AS FSTOCKUNITNAME, ");
                    sql.AppendLine(" SUM(FQTY) AS FQTY, ");
                    sql.AppendLine(" SUM(FPRICE) AS FPRICE, ");
                    sql.AppendLine(" SUM(FAMOUNT) AS FAMOUNT, ");
                    sql.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                    sql.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                    sql.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                    sql.AppendLine(" 'ZZZZZZZZZZ' AS FORDER, 101 AS FSUMSORT");
                    sql.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                    sql.AppendLine(" WHERE FSUMSORT = 0");
                    sql.AppendLine(" GROUP BY FORGID, FORGNAME");
                    //更新第2级合计信息为：总计
                    sql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                    sql.AppendLine(" (FID,FORGID,FORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
                    sql.AppendLine(" FMATERIALTYPENAME,FSTOCKID,FSTOCKNAME,FSTOCKPROPERTY, FUNTIID,FSTOCKUNITNAME,FQTY,FPRICE,FAMOUNT,");
                    sql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FORDER,FSUMSORT)");
                    sql.AppendLine(string.Format(" SELECT 999999999 AS FID, 999999999 AS FORGID, '{0}' AS FORGNAME, ", "总计"));
                    sql.AppendLine(" 999999999 AS FMATERIALID, '' AS FMATERIALNO, '' AS FMATERIALNAME, '' AS FMATERIALMODEL,");
                    sql.AppendLine(" 999999999 AS FMATERIALTYPEID, '' AS FMATERIALTYPENAME, ");
                    sql.AppendLine(" 0 AS FSTOCKID,'' AS FSTOCKNAME, '' AS FSTOCKPROPERTY, 0 AS FUNTIID, '' AS FSTOCKUNITNAME, ");
                    sql.AppendLine(" SUM(FQTY) AS FQTY, ");
                    sql.AppendLine(" SUM(FPRICE) AS FPRICE, ");
                    sql.AppendLine(" SUM(FAMOUNT) AS FAMOUNT, ");
                    sql.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                    sql.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                    sql.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                    sql.AppendLine(" 'ZZZZZZZZZZ' AS FORDER, 102 AS FSUMSORT");
                    sql.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                    sql.AppendLine(" WHERE FSUMSORT = 0");
                }
            }

            // Detail rows sort by category, then material. Subtotals follow their material's
            // details through FORDER and FSUMSORT, and the 999999999 total rows come last, 101
            // before 102. Rows of different organizations for the same material therefore sit
            // together instead of being grouped by organization.
            sumOrderby = " FMATERIALTYPEID ASC, FMATERIALID ASC, FORDER ASC, FSUMSORT";

            // KSQL_SEQ is a base-class field; here it adds the FIDENTITYID column, numbering rows
            // in the sumOrderby order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            //插入报表临时表的最终结果集
            sql.AppendLine(" SELECT FID,FORGID,FORGNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
            sql.AppendLine(" FMATERIALTYPENAME,FSTOCKID,FSTOCKNAME,FSTOCKPROPERTY,FUNTIID,FSTOCKUNITNAME,FQTY,FPRICE,FAMOUNT,");
            sql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FORDER,FSUMSORT ");
            // SELECT ... INTO creates tableName from the scratch rows. It gets the listed columns
            // plus FIDENTITYID, and FGUID is left out.
            sql.AppendLine(string.Format(" , {2} INTO {0} FROM {1}", tableName, tmpRptTbl, KSQL_SEQ));

            /*只汇总显示*/
            if (customFilter["OnlyShowSummary"].ToString().ToUpper() == "TRUE")//1
            {
                sql.AppendLine(" WHERE FSUMSORT IN (100,101,102)");
            }
            sql.AppendLine(string.Format(" {0}", orderBy));
            //清空临时表数据
            sql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            return sql.ToString();
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With no stock organization selected, the clause becomes 1<>1, so the report returns
            // no rows rather than the stock of every organization.
            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                where.AppendLine(string.Format(" AND T1.FSTOCKORGID IN ({0})", ToIdList(customFilter["StockOrgId"])));
            }
            else
            {
                where.AppendLine(" AND 1<>1");
            }
            // An _id value of "0" means no bound was picked. The bounds compare numbers as strings
            // and include both ends, so bounds 'A01' and 'A05' also let 'A010' through. Single
            // quotes are doubled before the value goes into the literal.
            if (customFilter["BeginMaterialId_id"].ToString()!="0")
            {
            //物料起始编码
                where.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }     
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                //物料截止编码
                where.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                //仓库起始编码
                where.AppendLine(string.Format(" AND TBS.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginStockId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                //仓库截止编码
                where.AppendLine(string.Format(" AND TBS.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndStockId"])["Number"].ToString().Replace("'", "''")));
            }
            return where.ToString();
        }

        /// <summary>
        /// 将逗号分隔的ID串规范为整数列表
        /// </summary>
        private static string ToIdList(object value)
        {
            // Each trimmed, non-empty part is parsed with Convert.ToInt64 and written back, so
            // only integers reach the SQL, and a non-numeric part throws. Example: " 5, 12,,007"
            // yields "5,12,7", and a null or empty value yields an empty string.
            List<string> ids = new List<string>();
            foreach (string part in Convert.ToString(value).Split(','))
            {
                string item = part.Trim();
                if (item.Length > 0)
                {
                    ids.Add(Convert.ToInt64(item).ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }
        /// <summary>
        /// 方案过滤
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string strSql = "";
            //定义过滤信息
            strSql = filter.FilterParameter.FilterString.Trim();

            #region 替换表名

            strSql = strSql.Replace("FORGNO", "TORG.FNUMBER");
            strSql = strSql.Replace("FORGNANE", "TORGL.FNAME");
            strSql = strSql.Replace("FMATERIALTYPENO", "TMC.FNUMBER");
            strSql = strSql.Replace("FMATERIALTYPENAME", "TMCL.FName");
            strSql = strSql.Replace("FMATERIALNO", "TM.FNUMBER");
            strSql = strSql.Replace("FMATERIALNAME", "TML.FNAME");
            strSql = strSql.Replace("FMATERIALMODEL", "TML.FSPECIFICATION");
            strSql = strSql.Replace("FSTOCKNO", "TBS.FNUMBER");
            strSql = strSql.Replace("FSTOCKNAME", "TBSL.FNAME");
            strSql = strSql.Replace("FQTY", "(T1.FBaseQty * TBUC.FCONVERTDENOMINATOR / TBUC.FCONVERTNUMERATOR)");
            #endregion

            // An empty or whitespace-only filter returns "" and adds nothing to the WHERE.
            if (strSql != "") { strSql = " AND " + strSql; }

            return strSql;
        }


        /// <summary>
        /// 执行按批次期初汇总获取单价
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getPrice(IRptParams filter)
        {
           StringBuilder sql = new StringBuilder();
           DynamicObject customFilter = filter.FilterParameter.CustomFilter;
           if (GetDataByKey(customFilter, "PriceSource").Length > 0 && GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                switch (customFilter["PriceSource"].ToString().ToUpper())
                {
                    case "1"://按核算组织批次出库
                        sql.AppendLine(string.Format(" AND T1.FSTOCKORGID = {0}", ToIdList(customFilter["StockOrgId"])));
                        break;
                    case "2"://按核算组织期初
                        sql.AppendLine(string.Format(" AND T1.FSTOCKORGID = {0}", ToIdList(customFilter["StockOrgId"])));
                        break;
                    case "3"://按核算组织期初汇总
                        sql.AppendLine("LEFT JOIN");
                        sql.AppendLine("(");
                        sql.AppendLine("SELECT NEWID() AS FGUID,CASE WHEN SUM(ISNULL(THIB.FQTY,0))=0 THEN 0 ELSE SUM(THIB.FAMOUNT)/SUM(THIB.FQTY) END AS FIOPRICE, ");
                        sql.AppendLine("TM.FMASTERID AS FMATERIALID ");
                        sql.AppendLine("FROM T_HS_STOCKDIMENSION THS "); 
                        sql.AppendLine("INNER JOIN T_HS_INIVBALANCE THIB ON THS.FENTRYID=THIB.FDIMEENTRYID AND THIB.FISBEGIN='0' ");
                        sql.AppendLine("INNER JOIN T_HS_OUTACCTG THO ON THIB.FID=THO.FID "); 
                        sql.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL TM ON THS.FMASTERID=TM.FMASTERID AND TM.FUSEORGID={0}",ToIdList(customFilter["StockOrgId"])));
                        sql.AppendLine(string.Format("LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(THS.FLOT,0)=TBLM.FMASTERID AND TBLM.FUSEORGID={0}", ToIdList(customFilter["StockOrgId"])));
                        sql.AppendLine("INNER JOIN ");
                        sql.AppendLine("(");
                        sql.AppendLine("    SELECT TBK.FACCTSYSTEMID,TBK.FMAINORGID,AP.FYEAR,AP.FPERIOD, 1 AS FSTOCKORGID,GETDATE() AS FBEGINDATE ");
                        sql.AppendLine("    FROM T_BD_ACCOUNTCALENDAR AC ");
                        sql.AppendLine("    INNER JOIN T_BD_ACCOUNTPERIOD AP ON AC.FID=AP.FID ");
                        sql.AppendLine("    INNER JOIN ");
                        sql.AppendLine("    ( ");
                        sql.AppendLine("        SELECT BOOK.FBOOKID,BOOK.FPERIODID,TAS.FACCTSYSTEMID,TAS.FMAINORGID ");
                        sql.AppendLine("        FROM T_BD_ACCOUNTBOOK BOOK ");
                        sql.AppendLine("        INNER JOIN ");
                        sql.AppendLine("        ( ");
                        sql.AppendLine("            SELECT TOAE.FACCTSYSTEMID,TOAE.FMAINORGID,TOAE.FFORBIDORID ");
                        sql.AppendLine("            FROM T_ORG_ACCTSYSENTRY TOAE ");
                        sql.AppendLine("            INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOAE.FACCTSYSTEMID=TOA.FACCTSYSTEMID ");
                        sql.AppendLine("            LEFT JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAE.FENTRYID=TOAD.FENTRYID ");
                        sql.AppendLine(string.Format("            WHERE TOA.FISDEFAULT=1 AND TOAD.FSUBORGID={0}",ToIdList(customFilter["StockOrgId"])));
                        sql.AppendLine("        )");
                        sql.AppendLine("        TAS ON BOOK.FACCTSYSTEMID=TAS.FACCTSYSTEMID AND BOOK.FACCOUNTORGID=TAS.FMAINORGID ");
                        sql.AppendLine("        AND TAS.FFORBIDORID=0 AND BOOK.FFORBIDDERID=0 AND BOOK.FBOOKTYPE=1 ");
                        sql.AppendLine("    ) ");
                        sql.AppendLine("    TBK ON AC.FID=TBK.FPERIODID ");
                        sql.AppendLine("    AND AP.FPERIODSTARTDATE<=GETDATE() AND AP.FPERIODENDDATE>=GETDATE()");
                        sql.AppendLine(") TAC ON THO.FACCTGSYSID=TAC.FACCTSYSTEMID AND THO.FACCTGORGID=TAC.FMAINORGID AND THO.FYEAR=TAC.FYEAR AND THO.FPERIOD=TAC.FPERIOD");
                        sql.AppendLine("GROUP BY TM.FMASTERID " );
                        sql.AppendLine(") TP ON TP.FMASTERID = T1.FMATERIALID");
                        break;
                    default: break;
                }
            }

            return sql.ToString();
        }

        #endregion 报表生成 



    }
}
