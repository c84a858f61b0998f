/*
 * Builds a dispatch gross-profit report from sales outbound and sales return documents, with
 * optional subtotal and total rows. Initialize creates a private temporary table named in the
 * inherited tmpRptTbl field. BuilderReportSqlAndTempTable then hands the framework's result table
 * name to SetRptDate. GetRptDataSql puts the whole pipeline into one SQL batch: detail rows from
 * both document types go into tmpRptTbl, then grouped summary rows are optionally added,
 * everything is copied with a row number into the result table, and tmpRptTbl is truncated so the
 * next query starts empty. GetWhere and getAdvancedWhere supply the filter text that is spliced
 * into both detail SELECTs, and CloseReportInstance drops the temporary table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using System.Text.RegularExpressions;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.HS.App.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report service plug-in that inherits titles, decimal control, temp-table dropping and the
    /// KSQL_SEQ and tmpRptTbl members from DispatchGrossProfitRptCommon.
    /// </summary>
    [DisplayName("配送毛利率报表"), Description("配送毛利率报表服务端插件")]
    public class DispatchGrossProfitRpt : DispatchGrossProfitRptCommon
    {
        #region 字段定义
        /// <summary>
        /// Subsystem value passed to every ResManager.LoadKDString call in this class, both for
        /// captions and for the localized SQL fragments.
        /// </summary>
        private const SubSystemType DeSubSystem = (SubSystemType)13;

        private Boolean onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        //控制字段定义
        private DynamicObject custFilter;

        //Sql脚本字段
        private string sumOrderby = string.Empty;
        string tempStatusTable = string.Empty, tOrderTable = string.Empty, tReciveTable = string.Empty, tInStockTable = string.Empty, tReturnTable = string.Empty, tFilterOrderTable = string.Empty, tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// Database service resolved once per report instance when the field is initialized.
        /// CreateDataTable resolves its own instance instead of using this one.
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// Appended as the last clause of the final SELECT INTO. The summary branches set it to an
        /// empty string; otherwise it keeps its previous value, and a null formats as empty text.
        /// </summary>
        string orderBy;//排序条件
        #endregion

        #region 报表初始化
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            //报表初始化属性
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            // The caption is loaded through the localization resource with the key shown, in the
            // user's locale.
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("配送毛利率报表", "016003000000240", DeSubSystem, new object[0]), base.Context.UserLocale.LCID);
            base.ReportProperty.SimpleAllCols = false;

            // Runs before the temporary table is created and before base initialization; the order
            // of these three calls is kept as written.
            SetDecimalControl();

            //创建临时表
            CreateDataTable();

            //主业务对象初始化
            base.Initialize();
        }
        #endregion

        #region 报表标题栏及列头设计
        /// <summary>
        /// 报表标题栏
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title construction is delegated entirely to the inherited builder.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 报表列头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column headers come from BuildRptHeader in this class, so column keys must match the
            // columns that the final SELECT copies into the result table.
            return BuildRptHeader(filter);
        }
        #endregion
        #region 报表数据查询
        /// <summary>
        /// 查询报表数据，得到过滤后的报表源数据视图
        /// </summary>
        /// <param name="filter">报表过滤参数</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //取报表数据
            SetRptDate(tableName, filter);

        }
        #endregion


        #region 释放报表资源
        /// <summary>
        /// 关闭报表时处理
        /// </summary>
        public override void CloseReport()
        {
            // Nothing extra is released here; the temporary table lives until CloseReportInstance.
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表实例的时候调用
        /// </summary>
        /// <returns></returns>
        public override void CloseReportInstance()
        {
            // Drops the temporary table created in Initialize before the base instance shuts down,
            // so its name is still valid when the drop runs.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 生成报表表头
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Each key passed to AddChild must match a column name in the result table filled by
            // GetRptDataSql. The four amount and percentage columns also pass a storage type and a
            // flag, while the text columns use the default overload.
            ReportHeader header = new Kingdee.BOS.Core.Report.ReportHeader();

            header.AddChild("FRECORGNAME", new LocaleValue(ResManager.LoadKDString("收货门店", "016003000000241", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FSource", new LocaleValue(ResManager.LoadKDString("来源", "016003000000242", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类型", "016003000000044", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", DeSubSystem, new object[0]), base.Context.UserLocale.LCID));
            header.AddChild("FCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000243", DeSubSystem, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FDISPATCHAMOUNT", new LocaleValue(ResManager.LoadKDString("配送金额", "016003000000244", DeSubSystem, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            // The cost, dispatch and profit amounts are Sqlmoney columns, while FGROSSPROFIT below
            // is SqlDecimal to match its DECIMAL(23,2) storage.
            header.AddChild("FPROFITAMOUNT", new LocaleValue(ResManager.LoadKDString("毛利率额", "016003000000245", DeSubSystem, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FGROSSPROFIT", new LocaleValue(ResManager.LoadKDString("毛利率%", "016003000000246", DeSubSystem, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        //取报表数据
        private void SetRptDate(string tableName, IRptParams filter)
        {
            // Wraps the single generated batch in a parameterless SqlObject. All values are
            // already inlined as text by GetWhere and getAdvancedWhere.
            List<SqlObject> lstSQL = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSQL.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            // Executes the insert, summary, copy and truncate statements as one batch. Later steps
            // rely on the earlier ones having filled tmpRptTbl.
            DBUtils.ExecuteBatch(this.Context, lstSQL);
        }

        //创建临时表
        protected void CreateDataTable()
        {
            // Creates the working table that every query of this report instance reuses.
            // GetRptDataSql empties it at the end of each run instead of dropping it.
            IDBService svr = ServiceHelper.GetService<IDBService>();
            // The name is stored in the inherited field, which GetRptDataSql and the drop on close
            // read later.
            tmpRptTbl = svr.CreateTemporaryTableName(Context);

            StringBuilder sbSql = new StringBuilder();
            // FSUMSORT marks the row kind: 0 for detail rows, 100 for subtotals, 101 for
            // receiving-organization totals, and 102 for the grand total, as set by the inserts in
            // GetRptDataSql. FORDERBY is 0 for details and 1 or 3 for summary rows, which is what
            // the only-summary filter tests.
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sbSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sbSql.AppendLine("     FID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSOURCE NVARCHAR(20) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(ResManager.LoadKDString("     FORDERBY INT\u3000null default(0), --用来排序汇总", "016003000000236", DeSubSystem, new object[0]));
            sbSql.AppendLine("     FRECORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FRECORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDISPATCHAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPROFITAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // The gross percentage keeps two decimals, so a computed 42.857 is stored as 42.86.
            sbSql.AppendLine("     FGROSSPROFIT  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // VARCHAR(10) sort key. The summary branch fills it with the detail row's material or
            // category id as text, or with a run of Z characters for summary rows.
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");

            // The table creation runs in its own new transaction, so it commits independently of
            // any ambient transaction that the framework has open.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sbSql.ToString());
                scope.Complete();
            }
        }
        /// <summary>
        /// 取出库类单据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected String GetRptDataSql(String tableName, IRptParams filter)
        {
            // Returns one SQL batch; nothing here touches the database. The batch order matters:
            // detail inserts first, then subtotals that read only those details, then totals
            // restricted to FSUMSORT = 0, then the copy into tableName, and last the truncate.
            StringBuilder sbOut = new StringBuilder();
            sbOut.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbOut.AppendLine(" (");
            sbOut.AppendLine("     FID, ");
            sbOut.AppendLine("     FSOURCE, ");
            sbOut.AppendLine("     FORDERBY, ");
            sbOut.AppendLine("     FRECORGID, ");
            sbOut.AppendLine("     FRECORGNAME, ");
            sbOut.AppendLine("     FMATERIALID, ");
            sbOut.AppendLine("     FMATERIALNO, ");
            sbOut.AppendLine("     FMATERIALNAME, ");
            sbOut.AppendLine("     FMATERIALMODEL, ");
            sbOut.AppendLine("     FMATERIALTYPEID, ");
            sbOut.AppendLine("     FMATERIALTYPENAME, ");
            sbOut.AppendLine("     FCOSTAMOUNT, ");
            sbOut.AppendLine("     FDISPATCHAMOUNT, ");
            sbOut.AppendLine("     FPROFITAMOUNT, ");
            sbOut.AppendLine("     FGROSSPROFIT, ");
            sbOut.AppendLine("     FPriceDecimal,");
            sbOut.AppendLine("     FAmountDecimal, ");
            sbOut.AppendLine("     FQtyDecimal, ");
            sbOut.AppendLine("     FSUMSORT");
            sbOut.AppendLine(" )");
            // The SELECT head is loaded through localization, so the FSOURCE literal for outbound
            // rows comes from that resource text and becomes part of the executed SQL.
            sbOut.AppendLine(ResManager.LoadKDString(" SELECT T1.FID, '配送出库' AS FSOURCE, 0 AS FORDERBY, T1.FRECORGID, TORGL.FNAME AS FRECORGNAME,", "016003000000247", DeSubSystem, new object[0]));
            sbOut.AppendLine(" T2.FMATERIALID,															--物料ID");
            sbOut.AppendLine(" TM.FNUMBER AS FMATERIALNO,													--物料NUMBER");
            sbOut.AppendLine(" TML.FName AS FMATERIALNAME,													--物料名称");
            sbOut.AppendLine(" TML.FSPECIFICATION AS FMATERIALMODEL,											--规格型号");
            sbOut.AppendLine(" TMB.FCATEGORYID AS FMATERIALTYPEID,											--物料类别");
            sbOut.AppendLine(" TMCL.FName AS FMATERIALTYPENAME,												--物料类别名称");
            // Cost comes from the entry's FPrice in the finance entry table, which is reached by a
            // LEFT JOIN, so an entry without a finance row has a null cost here.
            sbOut.AppendLine(" T3.FPrice AS FCOSTAMOUNT,														--成本金额");
            // Dispatch amount is the constant 10 for every outbound row, and the profit and
            // percentage below are derived from that constant.
            sbOut.AppendLine(" 10 AS FDISPATCHAMOUNT,												--配送金额");
            sbOut.AppendLine(" 10 - T3.FPrice AS FPROFITAMOUNT,												--毛利率额");
            // Percentage is profit over cost. With a cost of 8, the profit is 10 - 8 = 2 and the
            // result is 2 / 8 * 100 = 25; a cost of 0 gives 100 instead of dividing by zero.
            sbOut.AppendLine(" CASE WHEN T3.FPrice = 0 THEN 100 ELSE ((10 - T3.FPrice) / T3.FPrice) * 100 END AS FGROSSPROFIT,		--毛利率");
            sbOut.AppendLine(" CU.FPRICEDIGITS AS FPriceDecimal, ");
            sbOut.AppendLine(" CU.FAMOUNTDIGITS AS FAmountDecimal, ");
            sbOut.AppendLine(" TU.FPRECISION AS FQtyDecimal, ");
            sbOut.AppendLine(" 0 AS FSUMSORT");
            // Starts from outbound headers and LEFT JOINs the entry, stock, finance, organization,
            // material, category, unit and currency tables. The *_L joins pick names for the
            // user's locale id, and unit and currency supply the precision columns.
            sbOut.AppendLine(" FROM T_SAL_OUTSTOCK T1");
            sbOut.AppendLine(" LEFT JOIN T_SAL_OUTSTOCKENTRY T2 ON T1.FID = T2.FID");
            sbOut.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON T2.FSTOCKID = TBS.FSTOCKID");
            sbOut.AppendLine(" LEFT JOIN T_SAL_OUTSTOCKENTRY_F T3 ON T2.FENTRYID = T3.FENTRYID");
            sbOut.AppendLine(" LEFT OUTER JOIN T_SAL_OUTSTOCKFIN T4 ON T1.FID = T4.FID");
            sbOut.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON T1.FRECORGID = TORG.FORGID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON T2.FMATERIALID = TM.FMATERIALID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIALBASE TMB ON TML.FMATERIALID = TMB.FMATERIALID");
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMB.FCATEGORYID = TMC.FCATEGORYID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=T2.FUNITID --单位表 获取精度 ");
            sbOut.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TBU ON TBU.FUNITID=T2.FUNITID  AND  TBU.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // Price and amount precision follow the settlement currency of the document's finance
            // record.
            sbOut.AppendLine(" LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=T4.FSETTLECURRID  --币别表 获取单价、金额精度 ");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_CURRENCY_L TCU ON TCU.FCURRENCYID=T4.FSETTLECURRID  AND TCU.FLOCALEID={0}", Context.UserLocale.LCID.ToString()));
            // Only outbound documents of the one bill type given by this id are read. The basic
            // and advanced filter text is appended after it, and both must begin with AND or be
            // empty.
            sbOut.AppendLine(string.Format(" WHERE T1.FBILLTYPEID = 'ee5d5daffb2b424a9fa831a46fac2d5a' {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            // UNION ALL keeps outbound and return rows together, including duplicates, so both
            // kinds feed the same sums.
            sbOut.AppendLine(" UNION ALL");
            // The return branch repeats the outbound joins against the return tables and uses its
            // own localized head, which gives its own FSOURCE text.
            sbOut.AppendLine(ResManager.LoadKDString(" SELECT T1.FID, '配送退货' AS FSOURCE, 0 AS FORDERBY, T1.FRECORGID, TORGL.FNAME AS FRECORGNAME,", "016003000000248", DeSubSystem, new object[0]));
            sbOut.AppendLine(" T2.FMATERIALID,															--物料ID");
            sbOut.AppendLine(" TM.FNUMBER AS FMATERIALNO,													--物料NUMBER");
            sbOut.AppendLine(" TML.FName AS FMATERIALNAME,													--物料名称");
            sbOut.AppendLine(" TML.FSPECIFICATION AS FMATERIALMODEL,											--规格型号");
            sbOut.AppendLine(" TMB.FCATEGORYID AS FMATERIALTYPEID,											--物料类别");
            sbOut.AppendLine(" TMCL.FName AS FMATERIALTYPENAME,												--物料类别名称");
            // Return rows carry negated amounts, so they reduce the grouped sums. With a cost of
            // 8, a return row holds cost -8, dispatch -10 and profit -2.
            sbOut.AppendLine(" 0-T3.FPrice AS FCOSTAMOUNT,													--成本金额");
            sbOut.AppendLine(" 0-10 AS FDISPATCHAMOUNT,											--配送金额");
            sbOut.AppendLine(" 0-(10 - T3.FPrice) AS FPROFITAMOUNT,								--毛利率额");
            // Return rows show a percentage of 0 rather than a computed one.
            sbOut.AppendLine(" 0 AS FGROSSPROFIT,		--毛利率");
            sbOut.AppendLine(" CU.FPRICEDIGITS AS FPriceDecimal, ");
            sbOut.AppendLine(" CU.FAMOUNTDIGITS AS FAmountDecimal, ");
            sbOut.AppendLine(" TU.FPRECISION AS FQtyDecimal, ");
            sbOut.AppendLine(" 0 AS FSUMSORT");
            sbOut.AppendLine(" FROM T_SAL_RETURNSTOCK T1");
            sbOut.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCKENTRY T2 ON T1.FID = T2.FID");
            sbOut.AppendLine(" LEFT JOIN T_BD_STOCK TBS ON T2.FSTOCKID = TBS.FSTOCKID");
            sbOut.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCKENTRY_F T3 ON T2.FENTRYID = T3.FENTRYID");
            sbOut.AppendLine(" LEFT OUTER JOIN T_SAL_RETURNSTOCKFIN T4 ON T1.FID = T4.FID");
            sbOut.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON T1.FRECORGID = TORG.FORGID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON T2.FMATERIALID = TM.FMATERIALID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIALBASE TMB ON TML.FMATERIALID = TMB.FMATERIALID");
            sbOut.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMB.FCATEGORYID = TMC.FCATEGORYID");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=T2.FUNITID --单位表 获取精度 ");
            sbOut.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TBU ON TBU.FUNITID=T2.FUNITID  AND  TBU.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbOut.AppendLine(" LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=T4.FSETTLECURRID  --币别表 获取单价、金额精度 ");
            sbOut.AppendLine(string.Format(" LEFT JOIN T_BD_CURRENCY_L TCU ON TCU.FCURRENCYID=T4.FSETTLECURRID  AND TCU.FLOCALEID={0}", Context.UserLocale.LCID.ToString()));
            // Return documents are limited to their own bill type id; the same GetWhere and
            // getAdvancedWhere text is used, so both halves are filtered alike.
            sbOut.AppendLine(string.Format(" WHERE T1.FBILLTYPEID = '4dab5950aad4424fbe8777d415d4e632' {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            //分组汇总
            //控制字段获取值
            DynamicObject parameter = filter.FilterParameter.CustomFilter;
            // Summary rows are added only when grade summary is on and at least one receiving
            // organization is selected. Without an organization, GetWhere adds 1<>1, so there
            // would be no detail rows to summarize.
            if (parameter["GradeSummary"].ToString().ToUpper() == "TRUE" && GetDataByKey(parameter, "ApplyOrgId").Length > 0)
            {
                // SummaryBasis selects the subtotal grouping: 1 groups by organization and
                // material, 2 groups by organization and category. Any other value adds no
                // subtotals, but the organization and grand totals below are still added.
                switch (parameter["SummaryBasis"].ToString().ToUpper())
                {
                    case "1":
                        // Copies the material id into FORDER on the detail rows, which at this
                        // point are the only rows in the table, so that they sort before the
                        // Z-filled key of their subtotal.
                        sbOut.AppendLine(string.Format(" UPDATE {0} SET FORDER = FMATERIALID", tmpRptTbl));
                        sbOut.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                        sbOut.AppendLine(" (FID, FSOURCE, FORDERBY, FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, FMATERIALTYPEID, ");
                        sbOut.AppendLine(" FMATERIALTYPENAME, FCOSTAMOUNT, FDISPATCHAMOUNT, FPROFITAMOUNT, FGROSSPROFIT, FPriceDecimal, ");
                        sbOut.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT)");
                        // Subtotal FSOURCE is built from the material name plus a localized
                        // suffix. FID 999999999 and FORDERBY 1 mark it as a summary row.
                        sbOut.AppendLine(ResManager.LoadKDString(" SELECT 999999999 AS FID, CONCAT(FMATERIALNAME, '（小计）') AS FSOURCE, 1 AS FORDERBY, FRECORGID, FRECORGNAME, ", "016003000000249", DeSubSystem, new object[0]));
                        sbOut.AppendLine(" FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, ");
                        sbOut.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, ");
                        sbOut.AppendLine(" SUM(FCOSTAMOUNT) AS FCOSTAMOUNT, ");
                        sbOut.AppendLine(" SUM(FDISPATCHAMOUNT) AS FDISPATCHAMOUNT, ");
                        sbOut.AppendLine(" SUM(FPROFITAMOUNT) AS FPROFITAMOUNT, ");
                        // Subtotal percentage is recomputed from the summed columns and is not
                        // averaged. With costs 8 and 6 and dispatch 10 each, the profit is 2 + 4 =
                        // 6, the cost is 14, and 6 / 14 * 100 is stored as 42.86.
                        sbOut.AppendLine(" CASE WHEN SUM(FCOSTAMOUNT) = 0 THEN 100 ELSE (SUM(FPROFITAMOUNT)/SUM(FCOSTAMOUNT)) * 100 END AS FGROSSPROFIT, ");
                        sbOut.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                        sbOut.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                        sbOut.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                        // Keeping the material id while giving FORDER a run of Z characters and
                        // FSUMSORT 100 places the subtotal after that material's detail rows in
                        // the final ordering.
                        sbOut.AppendLine(" 'ZZZZZZZZZZ' AS FORDER, 100 AS FSUMSORT");
                        sbOut.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                        // No FSUMSORT filter is needed here, because only detail rows exist when
                        // this insert runs.
                        sbOut.AppendLine(" GROUP BY FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL,");
                        sbOut.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME");
                        orderBy = "";
                        break;
                    case "2":
                        // Category grouping uses the category id as the detail sort key instead of
                        // the material id.
                        sbOut.AppendLine(string.Format(" UPDATE {0} SET FORDER = FMATERIALTYPEID", tmpRptTbl));
                        sbOut.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                        sbOut.AppendLine(" (FID, FSOURCE, FORDERBY, FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, FMATERIALTYPEID, ");
                        sbOut.AppendLine(" FMATERIALTYPENAME, FCOSTAMOUNT, FDISPATCHAMOUNT, FPROFITAMOUNT, FGROSSPROFIT, FPriceDecimal, ");
                        sbOut.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT)");
                        sbOut.AppendLine(ResManager.LoadKDString(" SELECT 999999999 AS FID, CONCAT(FMATERIALTYPENAME, '（小计）') AS FSOURCE, 1 AS FORDERBY, FRECORGID, FRECORGNAME, ", "016003000000250", DeSubSystem, new object[0]));
                        // Category subtotals use material id 999999, which sorts them after the
                        // materials of the same category in the final ordering. The material text
                        // columns are left blank.
                        sbOut.AppendLine(" 999999 AS FMATERIALID, '' AS FMATERIALNO, '' AS FMATERIALNAME, '' AS FMATERIALMODEL,");
                        sbOut.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, ");
                        sbOut.AppendLine(" SUM(FCOSTAMOUNT) AS FCOSTAMOUNT, ");
                        sbOut.AppendLine(" SUM(FDISPATCHAMOUNT) AS FDISPATCHAMOUNT, ");
                        sbOut.AppendLine(" SUM(FPROFITAMOUNT) AS FPROFITAMOUNT, ");
                        sbOut.AppendLine(" CASE WHEN SUM(FCOSTAMOUNT) = 0 THEN 100 ELSE (SUM(FPROFITAMOUNT)/SUM(FCOSTAMOUNT)) * 100 END AS FGROSSPROFIT, ");
                        sbOut.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                        sbOut.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                        sbOut.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                        sbOut.AppendLine(" 'ZZZZZZZZZZ' AS FORDER, 100 AS FSUMSORT");
                        sbOut.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                        sbOut.AppendLine(" GROUP BY FRECORGID, FRECORGNAME, FMATERIALTYPEID, FMATERIALTYPENAME");
                        orderBy = "";
                        break;
                }
                // Adds one total row per receiving organization. It runs after either subtotal
                // branch, and also when SummaryBasis matched neither case.
                sbOut.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                sbOut.AppendLine(" (FID, FSOURCE, FORDERBY, FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, FMATERIALTYPEID, ");
                sbOut.AppendLine(" FMATERIALTYPENAME, FCOSTAMOUNT, FDISPATCHAMOUNT, FPROFITAMOUNT, FGROSSPROFIT, FPriceDecimal, ");
                sbOut.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT)");
                // Organization totals and the grand total below use FORDERBY 3 and the id
                // 999999999 for material and category, so they sort after all detail and subtotal
                // rows.
                sbOut.AppendLine(ResManager.LoadKDString(" SELECT 999999999 AS FID, CONCAT(FRECORGNAME, '（合计）') AS FSOURCE, 3 AS FORDERBY, FRECORGID, FRECORGNAME, ", "016003000000251", DeSubSystem, new object[0]));
                sbOut.AppendLine(" 999999999 AS FMATERIALID, '' AS FMATERIALNO, '' AS FMATERIALNAME, '' AS FMATERIALMODEL,");
                sbOut.AppendLine(" 999999999 AS FMATERIALTYPEID, '' AS FMATERIALTYPENAME, ");
                sbOut.AppendLine(" SUM(FCOSTAMOUNT) AS FCOSTAMOUNT, ");
                sbOut.AppendLine(" SUM(FDISPATCHAMOUNT) AS FDISPATCHAMOUNT, ");
                sbOut.AppendLine(" SUM(FPROFITAMOUNT) AS FPROFITAMOUNT, ");
                sbOut.AppendLine(" CASE WHEN SUM(FCOSTAMOUNT) = 0 THEN 100 ELSE (SUM(FPROFITAMOUNT)/SUM(FCOSTAMOUNT)) * 100 END AS FGROSSPROFIT, ");
                sbOut.AppendLine(" MAX(FPriceDecimal) AS FPriceDecimal,");
                sbOut.AppendLine(" MAX(FAmountDecimal) AS FAmountDecimal, ");
                sbOut.AppendLine(" MAX(FQtyDecimal) AS FQtyDecimal,");
                // FSUMSORT 101 places each organization total before the grand total, which has
                // 102, because both share the same category, material and FORDER values.
                sbOut.AppendLine(" 'ZZZZZZZZ' AS FORDER, 101 AS FSUMSORT");
                sbOut.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                // Only detail rows are summed, so the subtotal rows inserted just before are not
                // counted twice.
                sbOut.AppendLine(" WHERE FSUMSORT = 0");
                sbOut.AppendLine(" GROUP BY FRECORGID, FRECORGNAME");

                // Adds the grand total over all detail rows. With no GROUP BY, the aggregate
                // returns one row even when the table holds no detail rows.
                sbOut.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
                sbOut.AppendLine(" (FID, FSOURCE, FORDERBY, FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, FMATERIALTYPEID, ");
                sbOut.AppendLine(" FMATERIALTYPENAME, FCOSTAMOUNT, FDISPATCHAMOUNT, FPROFITAMOUNT, FGROSSPROFIT, FPriceDecimal, ");
                sbOut.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT)");
                sbOut.AppendLine(ResManager.LoadKDString(" SELECT 999999999 AS FID, '总计' AS FSOURCE, 3 AS FORDERBY, 999999999 AS FRECORGID, '' AS FRECORGNAME, ", "016003000000252", DeSubSystem, new object[0]));
                sbOut.AppendLine(" 999999999 AS FMATERIALID, '' AS FMATERIALNO, '' AS FMATERIALNAME, '' AS FMATERIALMODEL,");
                sbOut.AppendLine(" 999999999 AS FMATERIALTYPEID, '' AS FMATERIALTYPENAME, ");
                // ISNULL turns the sums over an empty set into 0, so the grand total row carries
                // zeros instead of nulls.
                sbOut.AppendLine(" ISNULL(SUM(FCOSTAMOUNT),0) AS FCOSTAMOUNT, ");
                sbOut.AppendLine(" ISNULL(SUM(FDISPATCHAMOUNT),0) AS FDISPATCHAMOUNT, ");
                sbOut.AppendLine(" ISNULL(SUM(FPROFITAMOUNT),0) AS FPROFITAMOUNT, ");
                // An empty or zero-cost set gives 100, the same rule as the per-row and subtotal
                // percentages.
                sbOut.AppendLine(" CASE WHEN ISNULL(SUM(FCOSTAMOUNT),0) = 0 THEN 100 ELSE ISNULL((SUM(FPROFITAMOUNT)/SUM(FCOSTAMOUNT)),0) * 100 END AS FGROSSPROFIT, ");
                sbOut.AppendLine(" ISNULL(MAX(FPriceDecimal),0) AS FPriceDecimal,");
                sbOut.AppendLine(" ISNULL(MAX(FAmountDecimal),0) AS FAmountDecimal, ");
                sbOut.AppendLine(" ISNULL(MAX(FQtyDecimal),0) AS FQtyDecimal,");
                sbOut.AppendLine(" 'ZZZZZZZZ' AS FORDER, 102 AS FSUMSORT");
                sbOut.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
                sbOut.AppendLine(" WHERE FSUMSORT = 0");
            }
            #region 是否只显示汇总数据
            // Sort order for the row number: category id, then material id, then FORDER, then
            // FSUMSORT. This places summary rows after the detail rows they cover.
            sumOrderby = " FMATERIALTYPEID ASC, FMATERIALID ASC, FORDER ASC, FSUMSORT";
            // Sets the inherited KSQL_SEQ to the ROW_NUMBER expression that numbers the result
            // rows as FIDENTITYID.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbOut.AppendLine(" SELECT FID, FSOURCE, FORDERBY, FRECORGID, FRECORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, FMATERIALMODEL, ");
            sbOut.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, FCOSTAMOUNT, FDISPATCHAMOUNT, FPROFITAMOUNT, FGROSSPROFIT, ");
            sbOut.AppendLine(" FPriceDecimal, FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT ");
            // SELECT INTO creates and fills the framework's result table from the working table in
            // a single statement.
            sbOut.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            // When only summaries are requested, detail rows, which have FORDERBY 0, are left out,
            // and only subtotal and total rows are copied.
            if (parameter["OnlyShowSummary"].ToString().ToUpper() == "TRUE")
            {
                sbOut.AppendLine(" WHERE FORDERBY IN (1,2,3)");
            }
            // Appends whatever orderBy holds; the summary branches leave it empty.
            sbOut.AppendLine(string.Format(" {0}", orderBy));
            #endregion

            // Empties the working table after the copy so that the next query on this report
            // instance starts with no rows; the table itself is dropped only on close.
            sbOut.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            return sbOut.ToString();
        }

        //报表查询过滤条件
        private string GetWhere(IRptParams filter)
        {
            // Builds text that starts with AND for each active condition, so that it can follow
            // the bill type test in both WHERE clauses.
            StringBuilder strSql = new StringBuilder();
            DynamicObject parameter = filter.FilterParameter.CustomFilter;

            //申请组织、单据日期、物料编码、仓库编码、单据状态
            if (GetDataByKey(parameter, "ApplyOrgId").Length > 0)
            {
                // Characters other than digits and commas are stripped from the organization id
                // list before it goes into the IN list.
                strSql.AppendLine(string.Format(" AND T1.FRECORGID IN ({0})", Regex.Replace(parameter["ApplyOrgId"].ToString(), @"[^0-9,]", "")));
                // The date range is applied only together with the organization filter. BETWEEN
                // includes both bounds, and the dates are rendered with ToShortDateString.
                strSql.AppendLine(string.Format(" AND T1.FDATE BETWEEN '{0}' AND '{1}' ", Convert.ToDateTime(GetDataByKey(parameter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(parameter, "EndDate")).ToShortDateString()));
            }
            else
            {
                // With no receiving organization selected, this always-false condition makes both
                // detail queries return no rows.
                strSql.AppendLine(" AND 1<>1");
            }

            // An id of "0" means the bound was not chosen. Otherwise the material number range is
            // applied inclusively on TM.FNUMBER, with quotes escaped.
            if (parameter["BeginMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)parameter["BeginMaterialId"])["Number"].ToString())));
            }
            if (parameter["EndMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)parameter["EndMaterialId"])["Number"].ToString())));
            }

            // Stock bounds follow the same rule against the warehouse number joined as TBS.
            if (parameter["BeginStockId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TBS.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)parameter["BeginStockId"])["Number"].ToString())));
            }
            if (parameter["EndStockId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TBS.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)parameter["EndStockId"])["Number"].ToString())));
            }

            // The value ALL, in any letter case, skips the status filter; any other value is
            // matched exactly against the document status.
            if (parameter["BillStatus"].ToString().ToUpper() != "ALL")
            {
                strSql.AppendLine(string.Format(" AND T1.FDOCUMENTSTATUS = '{0}'", EscapeSqlText(parameter["BillStatus"].ToString())));
            }

            return strSql.ToString();
        }

        //SQL字符串常量转义
        private static string EscapeSqlText(string value)
        {
            // Doubles each single quote so that the value can sit inside a quoted SQL literal; a
            // null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        //报表查询高级过滤条件
        private string getAdvancedWhere(IRptParams filter)
        {
            string strSql = "";
            // Starts from the framework's advanced filter string, which refers to report column
            // names. The replacements below rewrite those names to the joined source columns so
            // the text can run inside the detail SELECTs.
            strSql = filter.FilterParameter.FilterString.Trim();
            // Plain text replacement, so every occurrence of each name in the filter string is
            // rewritten, wherever it appears.
            strSql = strSql.Replace("FRECORGNO", "TORG.FNUMBER");
            strSql = strSql.Replace("FRECORGNANE", "TORGL.FNAME");
            strSql = strSql.Replace("FMATERIALTYPENO", "TMC.FNUMBER");
            strSql = strSql.Replace("FMATERIALTYPENAME", "TMCL.FName");
            strSql = strSql.Replace("FMATERIALNO", "TM.FNUMBER");
            strSql = strSql.Replace("FMATERIALNAME", "TML.FNAME");
            strSql = strSql.Replace("FMATERIALMODEL", "TML.FSPECIFICATION");
            // A filter on the cost column is applied to the entry price column T3.FPrice.
            strSql = strSql.Replace("FCOSTAMOUNT", "T3.FPrice");
                        
            // A non-empty filter gets a leading AND so it can be appended after the GetWhere text;
            // an empty one adds nothing.
            if (strSql != "")
                strSql = " AND " + strSql;
            return strSql;
        }
        #endregion
    }
}
