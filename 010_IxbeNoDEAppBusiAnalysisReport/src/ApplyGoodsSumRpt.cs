/*
 * Builds a summary of store goods requisitions: for each dispatch organization, material and
 * requesting store it shows the requested quantity converted to the stock unit, the dispatch
 * organization's total request and stock on hand, the resulting shortfall, and the store's own
 * stock. Initialize creates a per-instance scratch table whose name is kept in tmpRptTbl, so it
 * must run before any data build. BuilderReportSqlAndTempTable then runs one SQL batch from
 * GetRptDataSql, which stages rows in session temp tables, fills and tidies the scratch table, and
 * copies numbered rows into the table named by the caller. GetWhere and getAdvancedWhere supply
 * the WHERE clause of the first staging query, and CloseReportInstance calls DropTmpTbl before the
 * base close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.HS.App.Report;
 

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report plugin whose data build is one SQL batch; column headers come from BuildRptHeader and
    /// titles from the inherited BuildRptTitle.
    /// </summary>
    [Description("门店要货申请汇总服务端插件")]
    [DisplayName("门店要货申请汇总报表")]
    public  class ApplyGoodsSumRpt : ApplyGoodsSumRptCommon
    {


        /// <summary>
        /// ORDER BY list for the ROW_NUMBER that fills FIDENTITYID; GetRptDataSql sets it twice,
        /// first with T1 prefixes for the join query, then without prefixes for the copy out of the
        /// scratch table.
        /// </summary>
        string sumOrderby = string.Empty;
        string tempStatusTable = string.Empty;
        string tOrderTable = string.Empty;
        string tReciveTable = string.Empty;
        string tInStockTable = string.Empty;
        string tReturnTable = string.Empty;
        string tFilterOrderTable = string.Empty;
        string tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();
        bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private DynamicObject custFilter = null;
        string orderBy;

        /// <summary>
        /// Sets the report as a normal report with a localized name. SetDecimalControl and
        /// CreateDataTable run before base.Initialize, so tmpRptTbl already exists when data is
        /// first built.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("门店要货申请汇总报表", "016053000000032", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            SetDecimalControl();
            this.CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Title building is left entirely to the inherited BuildRptTitle.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// Columns come from BuildRptHeader; their keys must match column names in the table
        /// produced by GetRptDataSql.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// tableName is created by the last SELECT ... INTO of the batch, so it must not exist yet
        /// when this runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SetRptDate(tableName, filter);
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// DropTmpTbl runs before the base close, while this instance still holds tmpRptTbl.
        /// </summary>
        public override void CloseReportInstance()
        {
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// Each key is a column of the scratch table and of the output table. Columns are added in
        /// display order: dispatch organization and material attributes, then per-group totals,
        /// then per-store values. The quantity columns are declared SqlDecimal and passed true as
        /// an extra flag, unlike the text columns.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FDISPATCHORGNAME", new LocaleValue(ResManager.LoadKDString("配送组织", "016003000000043", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类型", "016003000000044", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FISPROCESS", new LocaleValue(ResManager.LoadKDString("属加工品", "016003000000045", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FUNITNAME", new LocaleValue(ResManager.LoadKDString("计量单位", "016053000000036", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FAPPTOTALQTY", new LocaleValue(ResManager.LoadKDString("申请总数量", "016003000000047", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FHQSTOCKQTY", new LocaleValue(ResManager.LoadKDString("总部库存", "016003000000048", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FSTOCKOUTQTY", new LocaleValue(ResManager.LoadKDString("缺货数量", "016003000000049", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAPPLICATIONORGNAME", new LocaleValue(ResManager.LoadKDString("申请门店", "016003000000050", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FAPPLICATIONQTY", new LocaleValue(ResManager.LoadKDString("申请数量", "016003000000051", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FOUTLETSTOCKQTY", new LocaleValue(ResManager.LoadKDString("门店库存量", "016003000000052", SubSystemType.BASE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// Wraps the whole generated text as a single SqlObject with no parameters, so every
        /// statement, including the creation and use of the # temp tables, goes to the database as
        /// one batch. The local list and builder are new on each call; the same-named fields are
        /// not touched.
        /// </summary>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(base.Context, lstSql);
        }

        /// <summary>
        /// Gets a fresh temporary table name from IDBService for this report instance and creates
        /// the scratch table. Every column has a default, so the INSERT in GetRptDataSql can leave
        /// out FGUID and FORDER: FGUID gets NEWID() and FORDER stays empty. The CREATE runs in its
        /// own RequiresNew transaction and is completed at once, independent of any surrounding
        /// transaction.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(base.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sb.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sb.AppendLine("     FID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FAPPLICATIONORGID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FAPPLICATIONORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FDISPATCHORGID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FDISPATCHORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FISPROCESS NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FUNITID INT NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sb.AppendLine("     FAPPTOTALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FHQSTOCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FSTOCKOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FAPPLICATIONQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FOUTLETSTOCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sb.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sb.AppendLine("     FIDENTITYID int not null default(0),");
            // GetRptDataSql only ever writes 0 here, so every row it produces is a detail row.
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sb.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Returns one T-SQL batch in order: requisition lines grouped into #TMPAPPLYGOODS;
        /// headquarters stock into #TMPSTOCK; store stock into #TMPSTOCKAPPLY; totals per dispatch
        /// organization and material into #TMPAPPLYGOODSSUM; an INSERT into tmpRptTbl; an UPDATE
        /// that blanks repeated group values; a numbered SELECT INTO tableName; and cleanup. Later
        /// steps read the # tables built by earlier ones, so the order cannot change.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            // Groups requisition entries by requesting organization, dispatch organization,
            // material, its descriptive columns, stock unit and unit precision. FID is always 0.
            sbSql.AppendLine(" SELECT 0 AS FID, ");
            sbSql.AppendLine(" T1.FAPPLICATIONORGID,                                                                                --申请组织ID");
            sbSql.AppendLine(" TORGL.FNAME AS FAPPLICATIONORGNAME,                                                                  --申请组织Name");
            sbSql.AppendLine(" T1.FDISPATCHORGID,                                                                                   --配送组织ID");
            sbSql.AppendLine(" TDORGL.FNAME AS FDISPATCHORGNAME,                                                                    --配送组织Name");
            sbSql.AppendLine(" T2.FMATERIALID,                                                                                      --物料ID");
            sbSql.AppendLine(" TM.FNUMBER AS FMATERIALNO,                                                                           --物料NUMBER");
            sbSql.AppendLine(" TML.FName AS FMATERIALNAME,                                                                          --物料名称");
            sbSql.AppendLine(" TML.FSPECIFICATION AS FMATERIALMODEL,                                                                --规格型号");
            sbSql.AppendLine(" TMB.FCATEGORYID AS FMATERIALTYPEID,                                                                  --物料类别");
            sbSql.AppendLine(" TMCL.FName AS FMATERIALTYPENAME,                                                                     --物料类别名称");
            // ERP class '2' shows the localized "yes" text, any other value "no". The same CASE is
            // repeated in the GROUP BY, and the two must stay identical or the query fails.
            sbSql.AppendLine(" CASE TMB.FERPCLSID WHEN '2' THEN '" + ResManager.LoadKDString("是", "016003000000397", SubSystemType.BASE, new object[0]) + "' ELSE '" + ResManager.LoadKDString("否", "016003000000398", SubSystemType.BASE, new object[0]) + "' END AS FISPROCESS,");
            sbSql.AppendLine(" TMS.FSTOREUNITID AS FUNITID,                                                                         --库存单位");
            sbSql.AppendLine(" TBU.FNAME AS FUNITNAME,                                                                              --库存单位名称");
            sbSql.AppendLine(" SUM(T2.FBASEUNITQTY) AS FBASEUNITQTY,                                                                --基本单位数量");
            sbSql.AppendLine(" MAX(TBUC.FCONVERTDENOMINATOR) AS FCONVERTDENOMINATOR,                                                                     ");
            sbSql.AppendLine(" MAX(TBUC.FCONVERTNUMERATOR) AS FCONVERTNUMERATOR,");
            // Converts the summed base quantity to the stock unit. Example: base quantity 24 with
            // denominator 1 and numerator 12 gives 24 * 1 / 12 = 2. If no conversion row joins,
            // the MAX values are NULL, the result is NULL, and the final INSERT turns it into 0
            // with ISNULL.
            sbSql.AppendLine(" SUM(T2.FBASEUNITQTY) * MAX(TBUC.FCONVERTDENOMINATOR) / MAX(TBUC.FCONVERTNUMERATOR) AS FAPPLICATIONQTY,          --申请数量（库存单位）");
            sbSql.AppendLine(" 2 AS FPriceDecimal, ");
            sbSql.AppendLine(" 2 AS FAmountDecimal, ");
            // Quantity precision comes from the stock unit; price and amount precision are fixed
            // at 2.
            sbSql.AppendLine(" TU.FPRECISION AS FQtyDecimal, ");
            sbSql.AppendLine(" 0 AS FSUMSORT");
            sbSql.AppendLine(" INTO #TMPAPPLYGOODS");
            sbSql.AppendLine(" FROM T_SCMS_ApplyGools T1");
            sbSql.AppendLine(" INNER JOIN T_SCMS_ApplyGoolsEntry T2 ON T1.FID = T2.FID");
            sbSql.AppendLine(" --申请组织");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON T1.FAPPLICATIONORGID = TORG.FORGID");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + " ");
            sbSql.AppendLine(" --配送组织");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TDORG ON T1.FDISPATCHORGID = TDORG.FORGID");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations_L TDORGL ON TDORG.FORGID = TDORGL.FORGID AND TDORGL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + " ");
            sbSql.AppendLine(" --物料");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON T2.FMATERIALID = TM.FMATERIALID");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + " ");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALBASE TMB ON TML.FMATERIALID = TMB.FMATERIALID");
            // The stock table is joined only so the stock number range filters from GetWhere
            // (TBS.FNUMBER) have a column to test.
            sbSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TM.FMATERIALID = TMS.FMATERIALID");
            sbSql.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON TMS.FSTOCKID = TBS.FSTOCKID");
            sbSql.AppendLine(" --物料类别");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMB.FCATEGORYID = TMC.FCATEGORYID");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + " ");
            sbSql.AppendLine(" --单位");
            sbSql.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID --单位表 获取精度 ");           
            sbSql.AppendLine(" LEFT JOIN t_BD_Unit_L TBU ON TBU.FUNITID=TMS.FSTOREUNITID  AND  TBU.FLOCALEID=" + base.Context.UserLocale.LCID.ToString() + " ");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID  --基本计量单位换算成库存计量单位");
            // "1=1" lets every fragment from GetWhere and getAdvancedWhere begin with AND, even
            // when the advanced filter is empty.
            sbSql.AppendLine(" WHERE 1=1 " + GetWhere(filter) + " " + getAdvancedWhere(filter));
            sbSql.AppendLine(" GROUP BY T1.FAPPLICATIONORGID, TORG.FNUMBER, TORGL.FNAME, ");
            sbSql.AppendLine(" T1.FDISPATCHORGID, TDORG.FNUMBER, TDORGL.FNAME, ");
            sbSql.AppendLine(" T2.FMATERIALID, TM.FNUMBER, TML.FNAME, TML.FSPECIFICATION, TMB.FCATEGORYID, TMC.FNUMBER, TMCL.FName,");
            sbSql.AppendLine(" CASE TMB.FERPCLSID WHEN '2' THEN '" + ResManager.LoadKDString("是", "016003000000397", SubSystemType.BASE, new object[0]) + "' ELSE '" + ResManager.LoadKDString("否", "016003000000398", SubSystemType.BASE, new object[0]) + "' END, TMS.FSTOREUNITID, TBU.FNAME, TU.FPRECISION");
            #region 汇总
            // Headquarters stock: inventory of each requested material held by the dispatch
            // organization. Conversion factors are taken once per material and dispatch
            // organization with MAX, then applied per inventory row. Example: 120 base units with
            // denominator 1 and numerator 12 give 10.
            sbSql.AppendLine(" SELECT TSI.FMATERIALID, TSI.FSTOCKORGID, ");
            sbSql.AppendLine(" SUM(FBASEQTY * T1.FCONVERTDENOMINATOR / T1.FCONVERTNUMERATOR) AS FHQSTOCKQTY ");
            sbSql.AppendLine(" INTO #TMPSTOCK");
            sbSql.AppendLine(" FROM T_STK_INVENTORY TSI");
            sbSql.AppendLine(" INNER JOIN (SELECT FMATERIALID, FDISPATCHORGID, MAX(FCONVERTDENOMINATOR) AS FCONVERTDENOMINATOR, MAX(FCONVERTNUMERATOR) AS FCONVERTNUMERATOR FROM #TMPAPPLYGOODS GROUP BY FMATERIALID, FDISPATCHORGID) T1 ON T1.FMATERIALID = TSI.FMATERIALID AND T1.FDISPATCHORGID = TSI.FSTOCKORGID");
            sbSql.AppendLine(" GROUP BY TSI.FMATERIALID, TSI.FSTOCKORGID");
            
            // Store stock: inventory whose stock organization is the requesting organization,
            // converted with that row's factors from #TMPAPPLYGOODS.
            sbSql.AppendLine(" SELECT TSIM.FMATERIALID, TSIM.FSTOCKORGID, ");
            sbSql.AppendLine(" SUM(FBASEQTY * T1.FCONVERTDENOMINATOR / T1.FCONVERTNUMERATOR) AS FOUTLETSTOCKQTY ");
            sbSql.AppendLine(" INTO #TMPSTOCKAPPLY");
            sbSql.AppendLine(" FROM T_STK_INVENTORY TSIM"); 
            sbSql.AppendLine(" INNER JOIN #TMPAPPLYGOODS T1 ON T1.FMATERIALID = TSIM.FMATERIALID AND T1.FAPPLICATIONORGID = TSIM.FSTOCKORGID");
            sbSql.AppendLine(" GROUP BY TSIM.FMATERIALID, TSIM.FSTOCKORGID");
            #endregion

            // Total request per dispatch organization and material across all stores. Example:
            // store A asks 2 and store B asks 3 stock units, giving FAPPTOTALQTY 5 on both store
            // rows.
            sbSql.AppendLine(" SELECT FMATERIALID, FDISPATCHORGID, ");
            sbSql.AppendLine(" SUM(FBASEUNITQTY * FCONVERTDENOMINATOR / FCONVERTNUMERATOR) AS FAPPTOTALQTY");
            sbSql.AppendLine(" INTO #TMPAPPLYGOODSSUM");
            sbSql.AppendLine(" FROM #TMPAPPLYGOODS");
            sbSql.AppendLine(" GROUP BY FMATERIALID, FDISPATCHORGID");

            // Orders by dispatch organization, then material, then requesting organization, so the
            // rows of one dispatch organization and material are consecutive and get consecutive
            // FIDENTITYID values. The UPDATE below depends on this numbering.
            this.sumOrderby = " T1.FDISPATCHORGID ASC, T1.FMATERIALID ASC, T1.FAPPLICATIONORGID ASC, T1.FMATERIALTYPEID ASC, T1.FMATERIALID ASC, T1.FSUMSORT";
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (");
            sbSql.AppendLine("     FID, ");
            sbSql.AppendLine("     FAPPLICATIONORGID, ");
            sbSql.AppendLine("     FAPPLICATIONORGNAME, ");
            sbSql.AppendLine("     FDISPATCHORGID, ");
            sbSql.AppendLine("     FDISPATCHORGNAME, ");
            sbSql.AppendLine("     FMATERIALID, ");
            sbSql.AppendLine("     FMATERIALNO, ");
            sbSql.AppendLine("     FMATERIALNAME, ");
            sbSql.AppendLine("     FMATERIALMODEL, ");
            sbSql.AppendLine("     FMATERIALTYPEID, ");
            sbSql.AppendLine("     FMATERIALTYPENAME, ");
            sbSql.AppendLine("     FISPROCESS, ");
            sbSql.AppendLine("     FUNITID, ");
            sbSql.AppendLine("     FUNITNAME, ");
            sbSql.AppendLine("     FAPPTOTALQTY, ");
            sbSql.AppendLine("     FHQSTOCKQTY, ");
            sbSql.AppendLine("     FSTOCKOUTQTY, ");
            sbSql.AppendLine("     FAPPLICATIONQTY, ");
            sbSql.AppendLine("     FOUTLETSTOCKQTY, ");
            sbSql.AppendLine("     FPriceDecimal,");
            sbSql.AppendLine("     FAmountDecimal, ");
            sbSql.AppendLine("     FQtyDecimal, ");
            sbSql.AppendLine("     FSUMSORT,");
            sbSql.AppendLine("     FIDENTITYID");
            sbSql.AppendLine(" )");
            sbSql.AppendLine(" SELECT T1.FID, ");
            sbSql.AppendLine(" T1.FAPPLICATIONORGID,											--申请组织ID");
            sbSql.AppendLine(" T1.FAPPLICATIONORGNAME,											--申请组织Name");
            sbSql.AppendLine(" T1.FDISPATCHORGID,												--配送组织ID");
            sbSql.AppendLine(" T1.FDISPATCHORGNAME,												--配送组织Name");
            sbSql.AppendLine(" T1.FMATERIALID,													--物料ID");
            sbSql.AppendLine(" T1.FMATERIALNO,													--物料NUMBER");
            sbSql.AppendLine(" T1.FMATERIALNAME,												--物料名称");
            sbSql.AppendLine(" T1.FMATERIALMODEL,												--规格型号");
            sbSql.AppendLine(" T1.FMATERIALTYPEID,												--物料类别");
            sbSql.AppendLine(" T1.FMATERIALTYPENAME,											--物料类别名称");
            sbSql.AppendLine(" T1.FISPROCESS,                                                   --属加工品");
            sbSql.AppendLine(" T1.FUNITID,														--库存单位");
            sbSql.AppendLine(" T1.FUNITNAME,                                                    --库存单位名称");
            // Missing joins count as 0, so a material with no stock row shows 0 headquarters stock
            // instead of NULL.
            sbSql.AppendLine(" ISNULL(T3.FAPPTOTALQTY,0) AS FAPPTOTALQTY,						--申请总数量");
            sbSql.AppendLine(" ISNULL(T2.FHQSTOCKQTY,0) AS FHQSTOCKQTY,							--库存剩余数量");
            // Shortfall is total request minus headquarters stock, floored at 0. Example: total 5
            // and stock 3 give 2; total 5 and stock 8 give 0.
            sbSql.AppendLine(" CASE WHEN ISNULL(T3.FAPPTOTALQTY,0) - ISNULL(T2.FHQSTOCKQTY,0) < 0 THEN 0 ELSE ISNULL(T3.FAPPTOTALQTY,0) - ISNULL(T2.FHQSTOCKQTY,0) END AS FSTOCKOUTQTY,				--缺货数量");
            sbSql.AppendLine(" ISNULL(T1.FAPPLICATIONQTY,0) AS FAPPLICATIONQTY,					--申请数量");
            // Store stock comes from the store's own organization, unlike FHQSTOCKQTY, which comes
            // from the dispatch organization.
            sbSql.AppendLine(" ISNULL(T4.FOUTLETSTOCKQTY,0) AS FOUTLETSTOCKQTY,														--门店库存量");
            sbSql.AppendLine(" T1.FPriceDecimal, ");
            sbSql.AppendLine(" T1.FAmountDecimal, ");
            sbSql.AppendLine(" T1.FQtyDecimal, ");
            sbSql.AppendLine(" T1.FSUMSORT");
            sbSql.AppendLine(string.Format(" , {0} ", KSQL_SEQ));
            sbSql.AppendLine(" FROM #TMPAPPLYGOODS T1");
            sbSql.AppendLine(" LEFT JOIN #TMPSTOCK T2 ON T1.FMATERIALID = T2.FMATERIALID AND T1.FDISPATCHORGID = T2.FSTOCKORGID");
            sbSql.AppendLine(" LEFT JOIN #TMPSTOCKAPPLY T4 ON T1.FMATERIALID = T4.FMATERIALID AND T1.FAPPLICATIONORGID = T4.FSTOCKORGID");
            sbSql.AppendLine(" LEFT JOIN #TMPAPPLYGOODSSUM T3 ON T1.FMATERIALID = T3.FMATERIALID AND T1.FDISPATCHORGID = T3.FDISPATCHORGID");
            // Keeps group values only on the row with the lowest FIDENTITYID for each dispatch
            // organization and material. Names, material attributes, total request, headquarters
            // stock and shortfall are blanked or zeroed on the other rows, so the shared figures
            // appear once per group. Requesting store, its quantity and its stock stay on every
            // row.
            sbSql.AppendLine(string.Format(" UPDATE {0} SET FDISPATCHORGNAME = '', FMATERIALNO = '', FMATERIALNAME = '', FMATERIALMODEL = '',", tmpRptTbl));
            sbSql.AppendLine(" FMATERIALTYPENAME = '', FISPROCESS = '', FUNITNAME = '', FAPPTOTALQTY = 0, FHQSTOCKQTY = 0, FSTOCKOUTQTY = 0");
            sbSql.AppendLine(string.Format(" WHERE fidentityid NOT IN (SELECT MIN(fidentityid) FROM {0} GROUP BY FDISPATCHORGID, FMATERIALID)", tmpRptTbl));

            // Same sort keys without the T1 prefix, because this SELECT reads tmpRptTbl directly.
            // The rows keep the order from the INSERT, and FIDENTITYID is renumbered for the
            // output table. The old FIDENTITYID is not selected, so the alias does not clash.
            this.sumOrderby = " FDISPATCHORGID ASC, FMATERIALID ASC, FAPPLICATIONORGID ASC, FMATERIALTYPEID ASC, FMATERIALID ASC, FSUMSORT";
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbSql.AppendLine(" SELECT FID,FAPPLICATIONORGID,FAPPLICATIONORGNAME,FDISPATCHORGID, FDISPATCHORGNAME, ");
            sbSql.AppendLine(" FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
            sbSql.AppendLine(" FMATERIALTYPENAME,FISPROCESS,FUNITID,FUNITNAME,FAPPTOTALQTY,FHQSTOCKQTY,FSTOCKOUTQTY,FAPPLICATIONQTY,FOUTLETSTOCKQTY,");
            sbSql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FORDER,FSUMSORT");
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            // Empties the scratch table but keeps it, so a later build in the same instance starts
            // with no rows. The # tables are dropped so the next batch's SELECT ... INTO can
            // create them again.
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            sbSql.AppendLine(" DROP TABLE #TMPAPPLYGOODS");
            sbSql.AppendLine(" DROP TABLE #TMPSTOCK");
            sbSql.AppendLine(" DROP TABLE #TMPAPPLYGOODSSUM");
            sbSql.AppendLine(" DROP TABLE #TMPSTOCKAPPLY");
            return sbSql.ToString();
        }
        //获取过滤数据
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (GetDataByKey(customFilter, "ApplyOrgId").Length > 0)
            {
                // ToIdList rebuilds the comma list from parsed numbers, so only numeric ids go
                // inside IN.
                sbSql.AppendLine(string.Format(" AND T1.FDISPATCHORGID IN ({0})", ToIdList(customFilter["DispatchOrgId"].ToString())));
                sbSql.AppendLine(string.Format(" AND T1.FAPPLICATIONORGID IN ({0})", ToIdList(customFilter["ApplyOrgId"].ToString())));
                // Both dates are cut to their short date text and BETWEEN includes both ends.
                sbSql.AppendLine(string.Format(" AND T1.FAPPLICATIONDATE BETWEEN '{0}' AND '{1}' ", System.Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString(), System.Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
            }
            else
            {
                sbSql.AppendLine(" AND 1<>1");
            }
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND TBS.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginStockId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND TBS.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndStockId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["BillStatus"].ToString().ToUpper() != "ALL")
            {
                sbSql.AppendLine(string.Format(" AND T1.FDOCUMENTSTATUS = '{0}'", customFilter["BillStatus"].ToString().Replace("'", "''")));
            }
            return sbSql.ToString();
        }

        /// <summary>
        /// Splits on commas, skips blank parts, and writes each part back as a plain long. Example:
        /// " 101, ,205" becomes "101,205". long.Parse throws FormatException on a non-numeric part
        /// and OverflowException on a value outside the long range.
        /// </summary>
        private static string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                string item = part.Trim();
                if (item.Length == 0)
                {
                    continue;
                }
                ids.Add(long.Parse(item, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(",", ids.ToArray());
        }
        /// <summary>
        /// 高级过滤器
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // Renames report field keys in the advanced filter text to the table aliases of the
            // first staging query, where this fragment is appended.
            string advanceFilterString = "";
            advanceFilterString = filter.FilterParameter.FilterString.Trim(); //高级过滤
            advanceFilterString = advanceFilterString.Replace("FRECORGNO", "TORG.FNUMBER");
            advanceFilterString = advanceFilterString.Replace("FRECORGNANE", "TORGL.FNAME");
            advanceFilterString = advanceFilterString.Replace("FMATERIALTYPENO", "TMC.FNUMBER");
            advanceFilterString = advanceFilterString.Replace("FMATERIALTYPENAME", "TMCL.FName");
            advanceFilterString = advanceFilterString.Replace("FMATERIALNO", "TM.FNUMBER");
            advanceFilterString = advanceFilterString.Replace("FMATERIALNAME", "TML.FNAME");
            advanceFilterString = advanceFilterString.Replace("FMATERIALMODEL", "TML.FSPECIFICATION");
            advanceFilterString = advanceFilterString.Replace("FCOSTAMOUNT", "T3.FPrice");
            // An empty filter returns an empty string; otherwise the text is prefixed with AND to
            // follow the "WHERE 1=1" clause.
            if (advanceFilterString != "")
            {
                advanceFilterString = " AND " + advanceFilterString;
            }
            return advanceFilterString;
        }
    }
}
