/*
 * Builds a food profit report that compares each food's share of shop revenue with the cost of the
 * materials on its cost card. Initialize creates a work table named by tmpRptTbl. When the report
 * runs, BuilderReportSqlAndTempTable calls SetRptDate, which sends one SQL script from
 * GetRptDataSql (filtered by GetWhere and getAdvancedWhere). That script stages POS bill lines,
 * matches them to cost-card materials, writes one detail row per material and one subtotal row per
 * food, and copies everything with row numbers into the platform's report table. GetReportData
 * then reads that table through UpdateDetailData, and CloseReportInstance drops the work table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 食品利润分析报表
    /// </summary>
    [Description("食品利润分析报表服务端插件"), DisplayName("食品利润分析报表")]
    public class FoodProfitHSRpt : FoodProfitHSRptCommon
    {
        /// <summary>
        /// 是否仅显示汇总 
        /// </summary>
        bool onlyShowSummary = false;
        /// <summary>
        /// 汇总依据 
        /// </summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private DynamicObject custFilter = null;
        private string orderBy;  // 排序方式

        #region 初始化

        /// <summary>
        /// Sets the report properties, then creates the work table once per report instance before
        /// handing over to the base class. Every later build of this instance reuses that same
        /// table name.
        /// </summary>
        public override void Initialize()
        {
            // Group summary is switched on so that the platform totals the columns returned by
            // GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;

            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品利润分析报表", "016053000000300", SubSystemType.HS), this.Context.UserLocale.LCID);

            // Each pair tells the grid to show the name column in place of the ID column. Both
            // columns of every pair must exist in the report table, and the final SELECT in
            // GetRptDataSql writes all twelve of them.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSHOPPERIODID", "FSHOPPERIODNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODKINDID", "FFOODKINDNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODID", "FFOODNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODFEELID", "FFOODFEELNAME");
            
            this.ReportProperty.SimpleAllCols = false;

            // CreateDataTable must run here, before any build, because GetRptDataSql inserts into
            // tmpRptTbl and reads it back.
            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// 标题赋值
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Delegates title building to BuildRptTitle.
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// 描述报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The header tree is built by BuildRptHeader in this class.
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// Lists the five money columns that the platform sums for group summaries. Quantities,
        /// unit prices and FPROFITRATE are left out, so they are not totalled. Detail rows hold
        /// zero in FSALEAMOUNT, FACTUALPERAMT and FPROFITAMOUNT after the UPDATE in GetRptDataSql,
        /// so those three totals come only from subtotal rows.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            SummaryField field;

            field = new SummaryField("FSALEAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);

            field = new SummaryField("FACTUALPERAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);

            field = new SummaryField("FSTANDARDCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);

            field = new SummaryField("FACTUALCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);

            field = new SummaryField("FPROFITAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);

            return lstSummaryField;
        }

        /// <summary>
        /// The platform passes the name of the report table it will read. SetRptDate creates and
        /// fills that table through SELECT INTO.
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
        /// The work table is dropped before the base class closes the instance, so it lives exactly
        /// as long as the report instance.
        /// </summary>
        public override void CloseReportInstance()
        {
            // 关闭前做数据清理 临时表删除
            DropTmpTbl();

            base.CloseReportInstance();
        }
        #endregion 初始化

        #region 表头
        /// <summary>
        /// 构造报表表头
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Column keys must match column names in the report table written by GetRptDataSql.
            // Columns passed a SqlStorageType are the numeric ones.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("组织机构", "016003000000278", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FSHOPPERIODID", new LocaleValue(ResManager.LoadKDString("时段", "016003000000101", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FDEPTNO", new LocaleValue(ResManager.LoadKDString("部门编码", "016003000000281", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FDEPTID", new LocaleValue(ResManager.LoadKDString("部门名称", "016003000000282", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FFOODKINDID", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000283", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FFOODID", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.HS), this.Context.UserLocale.LCID));
            header.AddChild("FFOODFEELID", new LocaleValue(ResManager.LoadKDString("口味要求", "016003000000284", SubSystemType.HS), this.Context.UserLocale.LCID));
            // Reference unit price, stored as money. On detail rows it is zeroed, so it shows only
            // on each food's subtotal row.
            header.AddChild("FSALEPRICE", new LocaleValue(ResManager.LoadKDString("参考销售单价", "016053000000301", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);

            // Groups quantity, reference amount and apportioned revenue under one parent caption.
            ListHeader headerSaleQty = header.AddChild();
            headerSaleQty.Caption = new LocaleValue(ResManager.LoadKDString("正常销售", "016003000000286", SubSystemType.HS), this.Context.UserLocale.LCID);
            headerSaleQty.AddChild("FSALEQTY", new LocaleValue(ResManager.LoadKDString("数量", "016053000000038", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            headerSaleQty.AddChild("FSALEAMOUNT", new LocaleValue(ResManager.LoadKDString("参考金额", "016053000000302", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            headerSaleQty.AddChild("FACTUALPERAMT", new LocaleValue(ResManager.LoadKDString("分摊营业额", "016053000000303", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);

            // Material columns are filled on detail rows and left blank on subtotal rows.
            ListHeader headerMaterial = header.AddChild();
            headerMaterial.Caption = new LocaleValue(ResManager.LoadKDString("原材料", "016003000000289", SubSystemType.HS), this.Context.UserLocale.LCID);
            headerMaterial.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("编码", "016003000000290", SubSystemType.HS), this.Context.UserLocale.LCID));
            // The key keeps the FAMTERIALNAME spelling because the work table and the final SELECT
            // use that same column name.
            headerMaterial.AddChild("FAMTERIALNAME", new LocaleValue(ResManager.LoadKDString("名称", "016003000000291", SubSystemType.HS), this.Context.UserLocale.LCID));
            headerMaterial.AddChild("FBASEUNITNAME", new LocaleValue(ResManager.LoadKDString("单位", "016003000000119", SubSystemType.HS), this.Context.UserLocale.LCID));
            // Standard and actual unit cost. On subtotal rows these are sums of the per-material
            // prices.
            ListHeader headerCostPrice = header.AddChild();
            headerCostPrice.Caption = new LocaleValue(ResManager.LoadKDString("成本单价", "016003000000292", SubSystemType.HS), this.Context.UserLocale.LCID);
            headerCostPrice.AddChild("FSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("标准", "016003000000293", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            headerCostPrice.AddChild("FACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("实际", "016003000000294", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            ListHeader headerCostAmt = header.AddChild();
            headerCostAmt.Caption = new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000243", SubSystemType.HS), this.Context.UserLocale.LCID);
            headerCostAmt.AddChild("FSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("标准", "016003000000293", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            headerCostAmt.AddChild("FACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("实际", "016003000000294", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);

            // Profit and profit rate are computed only in the subtotal INSERT and are zero on
            // detail rows.
            header.AddChild("FPROFITAMOUNT", new LocaleValue(ResManager.LoadKDString("利润额", "016003000000297", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, true);
            header.AddChild("FPROFITRATE", new LocaleValue(ResManager.LoadKDString("利润率", "016003000000298", SubSystemType.HS), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }
        #endregion 表头

        #region 数据获取
        // 重写基类 用以更改输出数据
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // Overrides the platform's read so that rows can be reshaped in memory before display.
            return this.UpdateDetailData(tablename, filter);
        }

        /// <summary>
        /// 得到报表数据
        /// </summary>
        /// <param name="filter"></param>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            // The whole script goes out as a single SqlObject with no parameters. The # tables
            // created by SELECT INTO are therefore made in the same execution and stay visible to
            // the later statements that read them.
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder tempSql = new StringBuilder();
            tempSql.AppendLine(this.GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));
            // 批量插入数据
            DBUtils.ExecuteBatch(this.Context, lstSql);
        }
        #endregion 数据获取
        #region 临时表构建
        /// <summary>
        /// Gets a fresh table name from IDBService, stores it in tmpRptTbl, and creates the work
        /// table that GetRptDataSql fills. Per the column comment, FSUMSORT marks row kinds: 0 for
        /// detail, 100 for subtotal, 101 for total. Most columns are NOT NULL with defaults, so
        /// omitted values become 0 or ''.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder tempSql = new StringBuilder();
            tempSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            tempSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            tempSql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),						    --组织机构 ");
            tempSql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),				--组织机构NAME ");
            tempSql.AppendLine("     FSHOPPERIODID INT NOT NULL DEFAULT(0),					--时段 ");
            tempSql.AppendLine("     FSHOPPERIODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		--时段NAME ");
            tempSql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),						    --部门ID ");
            tempSql.AppendLine("     FDEPTNO NVARCHAR(100) NOT NULL DEFAULT(''),			    --部门编码 ");
            tempSql.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --部门名称 ");
            tempSql.AppendLine("     FFOODKINDID	INT NOT NULL DEFAULT(0),					--食品大类ID ");
            tempSql.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),	    --食品大类名称 ");
            tempSql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					    --食品ID ");
            tempSql.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --食品名称 ");
            // The feel ID and name columns allow NULL, unlike the other ID and name columns. The
            // staging query still writes 0 and '' for lines without a feel.
            tempSql.AppendLine("     FFOODFEELID INT,					--口味ID ");
            tempSql.AppendLine("     FFOODFEELNAME NVARCHAR(100),						--口味名称 ");
            tempSql.AppendLine("     FSALEQTY DECIMAL(23,10) NOT NULL DEFAULT(0),		    --销售数量 ");
            tempSql.AppendLine("     FSALEPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),		    --销售参考单价 ");
            tempSql.AppendLine("     FSALEAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),		    --销售参考金额 ");
            tempSql.AppendLine("     FACTUALPERAMT DECIMAL(23,10) NOT NULL DEFAULT(0),		--分摊营业额");
            tempSql.AppendLine("     FMATERIALID INT NULL DEFAULT(0),				--原材料ID ");
            tempSql.AppendLine("     FMATERIALNO NVARCHAR(100) NULL DEFAULT(''),		    --原材料编码 ");
            tempSql.AppendLine("     FAMTERIALNAME NVARCHAR(100) NULL DEFAULT(''),		    --原材料名称 ");
            tempSql.AppendLine("     FBASEUNITID INT NULL DEFAULT(0),				--基本单位ID ");
            tempSql.AppendLine("     FBASEUNITNAME NVARCHAR(100) NULL DEFAULT(''),		    --基本单位名称 ");
            tempSql.AppendLine("     FSTANDARDUSEQTY DECIMAL(23,10) NOT NULL DEFAULT(0),      --原材料标准用量 ");
            tempSql.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),	--标准单价 ");
            tempSql.AppendLine("     FACTUALCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),		--实际单价 ");
            tempSql.AppendLine("     FSTANDARDCOSTAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),	--标准金额 ");
            tempSql.AppendLine("     FACTUALCOSTAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际金额 ");
            tempSql.AppendLine("     FPROFITAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),		--利润额 ");
            tempSql.AppendLine("     FPROFITRATE DECIMAL(23,10) NOT NULL DEFAULT(0),			--利润率 ");
            // FCHECKMARK is always written as 0 by the inserts in GetRptDataSql, and it takes part
            // in grouping and sorting.
            tempSql.AppendLine("     FCHECKMARK NVARCHAR(100) NOT NULL DEFAULT(''),			--记录了自定义菜源单ORDERID");
            tempSql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            tempSql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            tempSql.AppendLine("     FQtyDecimal int  null default (0),                       --数量精度控制字段 ");
            // FSUMSORT is the last sort key, in descending order, when row numbers are assigned.
            tempSql.AppendLine("     FSUMSORT  INT  default(0)                                --0：明细行，100:小计 101：合计  ");
            tempSql.AppendLine(" ) ");

            // RequiresNew runs the CREATE TABLE in its own transaction and commits it at once,
            // independent of any surrounding transaction.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, tempSql.ToString());
                scope.Complete();
            }
        }
        #endregion  临时表构建

        #region 数据来源
        /// <summary>
        /// Returns one SQL script that runs in four stages. #TMPAAA holds the filtered bill lines,
        /// #TMPBBB holds the cost-card material rows, and #TMPCCC keeps only the lines that have
        /// costs. The script then inserts detail and subtotal rows into tmpRptTbl, zeroes the
        /// detail sales figures, copies the rows with a row number into tableName, and empties
        /// tmpRptTbl. As a side effect it sets sumOrderby and KSQL_SEQ.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();

            // Stage one stores one row per bill food line, and per feel row where the line has
            // feels, in #TMPAAA. Each row carries the accounting year and period whose date range
            // contains the shop day.
            sbSql.AppendLine(" SELECT PBF.ORDERID, PBF.FSHOPID, TORGL.FNAME AS FORGNAME, PB.SHOPDAY, ");
            sbSql.AppendLine(" TACE.FYEAR, TACE.FPERIOD,");
            sbSql.AppendLine(" PB.BILLID, PFK.DEPTID, TDPT.FNUMBER AS DEPTNO, TDPTL.FNAME AS FDEPTNAME,");
            sbSql.AppendLine(" TP.FID AS FShopPeriodID, TPL.FNAME AS FShopPeriodNAME,");
            sbSql.AppendLine(" BS.BILLSTATEID, BS.BILLAMT,  ");
            sbSql.AppendLine(" PBF.FOODID, ");
            sbSql.AppendLine(" PBF.FOODNAME, ");
            sbSql.AppendLine(" PBF.ISUSERDEFINE, ");     // 用于“自定义食品--XXX”处理
            // A missing feel becomes 0 and '', which is the same key that the later joins use
            // through ISNULL.
            sbSql.AppendLine(" ISNULL(PBFF.FEELID,0) AS FEELID, ISNULL(PFL.FNAME,'') AS FFEELNAME,");
            sbSql.AppendLine(" PFK.FID AS FFOODKINDID, ISNULL(PFKL.FNAME,'') AS FFOODKINDNAME,");
            sbSql.AppendLine(" PBF.QTY, ");
            // If the net amount (TOTALAMT minus FSCHEMEDEDUCTEDAMT) is zero, the list price
            // FSALESPRICE is used. Example: QTY 2, FSALESPRICE 15, TOTALAMT 5 and deduction 5 give
            // a net of 0, so FPRICE is 15 and the amount is 2*15-5 = 25. With TOTALAMT 40 and
            // deduction 10, the amount is 30 and FPRICE is PRISE.
            sbSql.AppendLine(" CASE WHEN PBF.TOTALAMT - PBF.FSCHEMEDEDUCTEDAMT = 0 THEN PBF.FSALESPRICE ELSE PBF.PRISE END AS FPRICE, ");
            sbSql.AppendLine(" CASE WHEN PBF.TOTALAMT - PBF.FSCHEMEDEDUCTEDAMT = 0 THEN (PBF.QTY * PBF.FSALESPRICE) - FSCHEMEDEDUCTEDAMT ELSE PBF.TOTALAMT - FSCHEMEDEDUCTEDAMT END AS TOTALAMT, ");
            sbSql.AppendLine(" PBF.CANCELQTY,");
            sbSql.AppendLine(" PBF.FREEQTY,");
            sbSql.AppendLine(" PBF.ISCANCELED, PC.ISOUT, PBF.ORDERTIME, PBF.FREECANCID,");
            sbSql.AppendLine(" 0 AS FCHECKMARK");
            sbSql.AppendLine(" INTO #TMPAAA");
            sbSql.AppendLine(" FROM POS_BILL PB ");
            // Only bill states with BILLSTATE 49 and a non-null CASHEMPID are taken. The food-line
            // conditions sit in the LEFT JOIN's ON clause, but the later INNER JOIN on PBF.FSHOPID
            // drops bills that have no matching food line.
            sbSql.AppendLine(" INNER JOIN POS_BILLSTATE BS ON PB.BILLSTATEID = BS.BILLSTATEID AND PB.FSHOPID = BS.FSHOPID  AND BS.BILLSTATE= 49 AND PB.CASHEMPID IS NOT NULL");
            sbSql.AppendLine(" LEFT JOIN POS_BILLFOOD PBF ON PBF.BILLID = PB.BILLID AND PBF.KITFLAG <> 'X' AND PBF.FSHOPID = PB.FSHOPID AND PBF.QTY <> 0");
            sbSql.AppendLine(" LEFT JOIN POS_BILLFOODFEEL PBFF ON PBF.ORDERID = PBFF.ORDERID AND PBF.FSHOPID = PBFF.FSHOPID");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" ----关联出核算组织的下游组织");
            sbSql.AppendLine(" --INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORGE.FSUBORGID = PB.FSHOPID");
            sbSql.AppendLine(" --INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FENTRYID = TACORGE.FENTRYID");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" --会计日历");
            // Ties each line to an accounting calendar. The chain runs from the hs IsEndInitial
            // profile rows to the accounting system entry whose detail includes the shop, then
            // through its default policy to an audited, enabled calendar.
            sbSql.AppendLine(" INNER JOIN T_BAS_SYSTEMPROFILE TBSP ON FCATEGORY ='hs' and FKEY ='IsEndInitial' and FVALUE = '1' --AND TBSP.FORGID = PBF.FSHOPID ");
            sbSql.AppendLine(" INNER JOIN T_ORG_ACCTSYSENTRY TACORG ON TACORG.FACCTSYSTEMID = TBSP.FACCTSYSTEMID  AND TBSP.FORGID = TACORG.FMAINORGID");
            sbSql.AppendLine(" INNER JOIN T_ORG_ACCTSYSDETAIL TACORGE ON TACORG.FENTRYID = TACORGE.FENTRYID AND TACORGE.FSUBORGID = PBF.FSHOPID ");
            sbSql.AppendLine(" INNER JOIN T_FA_ACCTPOLICY TFAP ON TACORG.FDEFACCTPOLICY = TFAP.FACCTPOLICYID");
            sbSql.AppendLine(" INNER JOIN T_BD_ACCOUNTCALENDAR TAC ON TFAP.FACCTCALENDARID = TAC.FID AND TAC.FDOCUMENTSTATUS = 'C' AND TAC.FFORBIDSTATUS = 'A'");
            // Adding one day to the period end date keeps every time of day on the last date. A
            // shop day of 31st 22:00 falls inside a period ending on the 31st.
            sbSql.AppendLine(" INNER JOIN T_BD_ACCOUNTPERIOD TACE ON TACE.FID = TAC.FID AND PB.SHOPDAY >= TACE.FPERIODSTARTDATE AND PB.SHOPDAY < DATEADD(DD, 1, TACE.FPERIODENDDATE)");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" --组织");
            sbSql.AppendLine(" LEFT JOIN T_ORG_Organizations TORG ON PB.FSHOPID = TORG.FORGID");
            // Name lookups use the current user's locale ID, which is inserted as a number.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --食品");
            sbSql.AppendLine(" LEFT JOIN POS_FoodDEF PFD ON PBF.FOODID = PFD.FOODID");
            sbSql.AppendLine(" --口味");
            sbSql.AppendLine(string.Format(" LEFT JOIN POS_Feels_L PFL ON PBFF.FEELID = PFL.FID AND PFL.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --食品类别");
            sbSql.AppendLine(" LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            sbSql.AppendLine(" LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID");
            sbSql.AppendLine(" --取消原因表");
            sbSql.AppendLine(" LEFT JOIN POS_Cause PC ON PBF.CauseID = PC.FID");
            sbSql.AppendLine(" --部门");
            sbSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID=PFK.DEPTID");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID=PFK.DEPTID AND TDPTL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" --时段");
            // DATEADD with dayofyear ('y') adds days, so both period boundaries are moved onto the
            // date of DoneTime before the BETWEEN test. A bill with no matching shop period gets a
            // NULL FShopPeriodID, and the equality joins on FSHOPPERIODID later drop it.
            sbSql.AppendLine(" LEFT JOIN POS_ShopPeriod TP ON bs.DoneTime BETWEEN dateadd(d,Datediff(d,TP.BeginTime,bs.DoneTime),TP.BeginTime) AND dateadd(y,Datediff(d,TP.BeginTime,bs.DoneTime),TP.endtime) AND PB.FShopID=TP.FUseOrgId");
            sbSql.AppendLine(string.Format(" LEFT JOIN POS_ShopPeriod_L TPL ON TP.FID=TPL.FID  AND TPL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            // WHERE 1=1 lets every appended condition begin with AND. Both helpers return an empty
            // string or text that starts with AND.
            sbSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            // Stage two totals quantity per shop, year, period, food, name, feel and shop period,
            // then multiplies it by each cost-card row of that period. Year and period are then
            // dropped from the grouping. Example: 10 sold in period 1 and 5 in period 2 at
            // standard cost 2 gives one row with amount 30. If the cost differs between periods,
            // each cost stays a separate row.
            sbSql.AppendLine(" SELECT TFOOD.FSHOPID AS FORGID, TFOOD.FOODID AS FFOODID, TFOOD.FOODNAME AS FFOODNAME, TFOOD.FSHOPPERIODID, ");
            sbSql.AppendLine(" TFOOD.FEELID AS FFEELID,");
            sbSql.AppendLine(" TBFD.FMATERIALID,");
            sbSql.AppendLine(" TBFD.FBASEUNITID,");
            sbSql.AppendLine(" TBFD.FSTANDARDUSEQTY,");
            sbSql.AppendLine(" TBFD.FSTANDARDCOST AS FSTANDARDCOSTPRICE,");
            sbSql.AppendLine(" TBFD.FACTUALCOST AS FACTUALCOSTPRICE,");
            sbSql.AppendLine(" SUM(ISNULL(TFOOD.FQTY * TBFD.FSTANDARDCOST,0)) AS FSTANDARDCOSTAMOUNT,");
            sbSql.AppendLine(" SUM(ISNULL(TFOOD.FQTY * TBFD.FACTUALCOST,0)) AS FACTUALAMOUNT");
            sbSql.AppendLine(" INTO #TMPBBB");
            sbSql.AppendLine(" FROM");
            sbSql.AppendLine(" (");
            sbSql.AppendLine(" SELECT FSHOPID, FYEAR, FPERIOD, FOODID, FOODNAME, FEELID, FSHOPPERIODID,");
            sbSql.AppendLine(" SUM(QTY) AS FQTY");
            sbSql.AppendLine(" FROM #TMPAAA");
            sbSql.AppendLine(" GROUP BY FSHOPID, FYEAR, FPERIOD, FOODID, FOODNAME, FEELID, FSHOPPERIODID");
            sbSql.AppendLine(" ) TFOOD ");
            // Food name is part of the join key as well as food ID, and a missing feel on either
            // side matches as 0.
            sbSql.AppendLine(" LEFT JOIN T_DEHS_BillFoodCostCard TBFD ON TFOOD.FSHOPID = TBFD.FORGID AND TFOOD.FYEAR = TBFD.FACCOUNTYEAR AND TFOOD.FPERIOD = TBFD.FACCOUNTPERIOD AND TFOOD.FOODID = TBFD.FFOODID AND TFOOD.FOODNAME = TBFD.FFOODNAME AND ISNULL(TFOOD.FEELID,0) = ISNULL(TBFD.FFEELID,0) ");
            sbSql.AppendLine(" GROUP BY  TFOOD.FSHOPID, TFOOD.FOODID, TFOOD.FOODNAME, TFOOD.FEELID, TBFD.FMATERIALID,");
            sbSql.AppendLine(" TBFD.FBASEUNITID,TBFD.FSTANDARDUSEQTY,TBFD.FSTANDARDCOST,TBFD.FACTUALCOST, TFOOD.FSHOPPERIODID");
            // Keeps only the bill lines of foods that have at least one material in #TMPBBB.
            // DISTINCT removes the copies that the join produces when a food has several
            // materials.
            sbSql.AppendLine(" SELECT DISTINCT TFOOD.*  ");
            sbSql.AppendLine(" INTO #TMPCCC");
            sbSql.AppendLine(" FROM #TMPAAA TFOOD");
            sbSql.AppendLine(" INNER JOIN #TMPBBB TBFD ON TFOOD.FSHOPID = TBFD.FORGID AND TFOOD.FOODID = TBFD.FFOODID AND TFOOD.FOODNAME = TBFD.FFOODNAME AND ISNULL(TFOOD.FEELID, 0) = ISNULL(TBFD.FFEELID, 0) AND TFOOD.FSHOPPERIODID = TBFD.FSHOPPERIODID AND TBFD.FMATERIALID IS NOT NULL");

            // 插入明细数据
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (");
            sbSql.AppendLine(" FORGID,						--组织机构");
            sbSql.AppendLine(" FORGNAME,					--组织机构NAME");
            sbSql.AppendLine(" FSHOPPERIODID,               --时段 ");
            sbSql.AppendLine(" FSHOPPERIODNAME,             --时段NAME ");
            sbSql.AppendLine(" FDEPTID,					    --部门ID");
            sbSql.AppendLine(" FDEPTNO,					    --部门编码");
            sbSql.AppendLine(" FDEPTNAME,					--部门名称");
            sbSql.AppendLine(" FFOODKINDID,				    --食品大类ID");
            sbSql.AppendLine(" FFOODKINDNAME,				--食品大类名称");
            sbSql.AppendLine(" FFOODID,					    --食品ID");
            sbSql.AppendLine(" FFOODNAME,					--食品名称");
            sbSql.AppendLine(" FFOODFEELID,				    --口味ID");
            sbSql.AppendLine(" FFOODFEELNAME,				--口味名称");
            sbSql.AppendLine(" FSALEQTY,					--销售数量");
            sbSql.AppendLine(" FSALEPRICE,					--销售单价");
            sbSql.AppendLine(" FSALEAMOUNT,				    --销售金额");
            sbSql.AppendLine(" FACTUALPERAMT,				--分摊营业额");
            sbSql.AppendLine(" FMATERIALID,				    --原材料ID");
            sbSql.AppendLine(" FMATERIALNO,				    --原材料编码");
            sbSql.AppendLine(" FAMTERIALNAME,				--原材料名称");
            sbSql.AppendLine(" FBASEUNITID,				    --基本单位ID");
            sbSql.AppendLine(" FBASEUNITNAME,				--基本单位名称");
            sbSql.AppendLine(" FSTANDARDUSEQTY,             --原材料标准用量");
            sbSql.AppendLine(" FSTANDARDCOSTPRICE,			--标准单价");
            sbSql.AppendLine(" FACTUALCOSTPRICE,			--实际单价");
            sbSql.AppendLine(" FSTANDARDCOSTAMOUNT,		    --标准金额");
            sbSql.AppendLine(" FACTUALCOSTAMOUNT,			--实际金额");
            sbSql.AppendLine(" FPROFITAMOUNT,				--利润额");
            sbSql.AppendLine(" FPROFITRATE,				    --利润率");
            sbSql.AppendLine(" FCHECKMARK,				    --记录了自定义菜源单ORDERID");
            sbSql.AppendLine(" FPriceDecimal,				--单价精度控制字段 ");
            sbSql.AppendLine(" FAmountDecimal,				--金额精度控制字段 ");
            sbSql.AppendLine(" FQtyDecimal,				    --数量精度控制字段");
            sbSql.AppendLine(" FSUMSORT					    --0：明细行，100:小计 101：合计， ");
            sbSql.AppendLine(" )");
            // Writes one detail row for each combination of a sold-food group and one of its
            // #TMPBBB material rows. Sales figures are repeated on every material row of the food
            // until the later UPDATE zeroes them.
            sbSql.AppendLine(" SELECT TFOOD.FSHOPID, TFOOD.FORGNAME,");
            sbSql.AppendLine(" TFOOD.FShopPeriodID, TFOOD.FShopPeriodNAME, ");
            sbSql.AppendLine(" TFOOD.DEPTID, TFOOD.DEPTNO, TFOOD.FDEPTNAME,");
            sbSql.AppendLine(" FFOODKINDID, FFOODKINDNAME, ");
            sbSql.AppendLine(" TFOOD.FOODID, ");                                 // 自定义食品加前缀标识
            // The SQL fragment is loaded as a localizable resource so that the prefix text put
            // before user-defined food names can be translated.
            sbSql.AppendLine(Kingdee.BOS.Resource.ResManager.LoadKDString(" CASE WHEN TFOOD.ISUSERDEFINE = 1 THEN '自定义食品--' || TFOOD.FOODNAME ELSE TFOOD.FOODNAME END AS FFOODNAME,", "016053000000304", Kingdee.BOS.Resource.SubSystemType.HS));
            sbSql.AppendLine(" TFOOD.FEELID, FFEELNAME, ");
            sbSql.AppendLine(" TFOOD.FQTY,");
            sbSql.AppendLine(" TFOOD.FPRICE, ");
            // FTOTALFOODAMT is the summed net amount from the first stage and is written as
            // FSALEAMOUNT.
            sbSql.AppendLine(" TFOOD.FTOTALFOODAMT, ");// 分摊营业额，排除除0的情况
            // Apportioned revenue is the shop's bill total multiplied by the food's share of the
            // costed food amount. Example: bills 900, costed foods 1000, this food 200, giving
            // 900*200/1000 = 180. When the shop's food total is 0, the division is skipped and the
            // plain product is used.
            sbSql.AppendLine(" CASE WHEN TSHOP.FTOTALSHOPAMT = 0 THEN TAMT.FACTUALSHOPAMT * TFOOD.FTOTALFOODAMT ELSE TAMT.FACTUALSHOPAMT * TFOOD.FTOTALFOODAMT / TSHOP.FTOTALSHOPAMT END AS ACTUALPERAMT,");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" ISNULL(TBFD.FMATERIALID,0) AS FMATERIALID,");
            sbSql.AppendLine(" ISNULL(TM.FNUMBER,'') AS FMATERIALNO,");
            sbSql.AppendLine(" ISNULL(TML.FNAME,'') AS FMATERIALNAME,");
            sbSql.AppendLine(" ISNULL(TBFD.FBASEUNITID,0) AS FBASEUNITID,");
            sbSql.AppendLine(" ISNULL(TUL.FNAME,'') AS FBASEUNITNAME,");
            sbSql.AppendLine(" ISNULL(TBFD.FSTANDARDUSEQTY,0) AS FSTANDARDUSEQTY,");
            sbSql.AppendLine(" ISNULL(TBFD.FSTANDARDCOSTPRICE,0) AS FSTANDARDCOSTPRICE,");
            sbSql.AppendLine(" ISNULL(TBFD.FACTUALCOSTPRICE,0) AS FACTUALCOSTPRICE,");
            sbSql.AppendLine(" ISNULL(TBFD.FSTANDARDCOSTAMOUNT,0) AS FSTANDARDCOSTAMOUNT,");
            sbSql.AppendLine(" ISNULL(TBFD.FACTUALAMOUNT,0) AS FACTUALAMOUNT,");
            // Profit and rate are computed only for subtotal rows, so detail rows start at 0.
            sbSql.AppendLine(" 0 AS FPROFITAMOUNT,");
            sbSql.AppendLine(" 0 AS FPROFITRATE,");
            sbSql.AppendLine(" 0 AS FCHECKMARK, ");
            // Prices show 4 decimals and amounts 2; quantity precision comes from the base unit.
            sbSql.AppendLine(" 4 AS FPriceDecimal, ");  //单价精度
            sbSql.AppendLine(" 2 AS FAmountDecimal, ");  //金额精度
            sbSql.AppendLine(" TU.FPRECISION AS FQtyDecimal, ");  //数量精度
            sbSql.AppendLine(" 0 AS FSUMSORT");

            sbSql.AppendLine(" ");
            sbSql.AppendLine(" --INTO #TMPBBB");
            sbSql.AppendLine(" FROM");
            sbSql.AppendLine(" (");
            sbSql.AppendLine(" SELECT FSHOPID, FORGNAME, FShopPeriodID, FShopPeriodNAME, DEPTID, DEPTNO, FDEPTNAME, ");
            sbSql.AppendLine(" FOODID, FOODNAME, FEELID, FFEELNAME, FFOODKINDID, FFOODKINDNAME, ISUSERDEFINE,");
            sbSql.AppendLine(" SUM(QTY) AS FQTY,");
            // When lines of one food carry different prices, the highest one is kept.
            sbSql.AppendLine(" MAX(FPRICE) AS FPRICE,");
            sbSql.AppendLine(" SUM(TOTALAMT) AS FTOTALFOODAMT ");
            sbSql.AppendLine(" FROM #TMPCCC");
            sbSql.AppendLine(" GROUP BY FSHOPID, FORGNAME,  FOODID, FOODNAME, FEELID, FFEELNAME, FFOODKINDID, FFOODKINDNAME, ");
            sbSql.AppendLine(" FShopPeriodID, FShopPeriodNAME, DEPTID, DEPTNO, FDEPTNAME, ISUSERDEFINE");
            sbSql.AppendLine(" ) TFOOD ");
            sbSql.AppendLine(" LEFT JOIN");
            sbSql.AppendLine(" (");
            // The shop total comes from #TMPCCC, so it counts only foods that have cost-card
            // materials.
            sbSql.AppendLine(" SELECT FSHOPID, SUM(TOTALAMT) AS FTOTALSHOPAMT FROM #TMPCCC");
            sbSql.AppendLine(" GROUP BY FSHOPID");
            sbSql.AppendLine(" ) TSHOP ON TFOOD.FSHOPID = TSHOP.FSHOPID");
            sbSql.AppendLine(" LEFT JOIN ");
            sbSql.AppendLine(" (");
            // DISTINCT over shop, bill, state and amount counts each bill amount once, even though
            // #TMPAAA has one row per food line. This total covers every filtered bill, including
            // foods without costs.
            sbSql.AppendLine(" SELECT FSHOPID, SUM(BILLAMT) AS FACTUALSHOPAMT FROM(SELECT DISTINCT FSHOPID, BILLID, BILLSTATEID, BILLAMT FROM #TMPAAA) A");
            sbSql.AppendLine(" GROUP BY FSHOPID");
            sbSql.AppendLine(" ) TAMT ON TFOOD.FSHOPID = TAMT.FSHOPID");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" INNER JOIN #TMPBBB TBFD ON TFOOD.FSHOPID = TBFD.FORGID AND TFOOD.FOODID = TBFD.FFOODID AND TFOOD.FOODNAME = TBFD.FFOODNAME AND ISNULL(TFOOD.FEELID,0) = ISNULL(TBFD.FFEELID,0) AND TFOOD.FSHOPPERIODID = TBFD.FSHOPPERIODID AND TBFD.FMATERIALID IS NOT NULL ");
            sbSql.AppendLine(" ");
            sbSql.AppendLine(" --物料");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON TBFD.FMATERIALID = TM.FMATERIALID");
            // Material and unit names are read with a fixed locale ID, not the user's LCID used
            // for the other names.
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = 2052");
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALBASE TMB ON TML.FMATERIALID = TMB.FMATERIALID");
            sbSql.AppendLine(" --单位");
            // The unit table supplies FPRECISION, which becomes FQtyDecimal on detail rows.
            sbSql.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TBFD.FBASEUNITID --单位表 获取精度 ");
            sbSql.AppendLine(" LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID=TBFD.FBASEUNITID AND TUL.FLOCALEID=2052");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID  --基本计量单位换算成库存计量单位");

            // 将小计数据写入临时表
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (");
            sbSql.AppendLine(" FORGID,						--组织机构");
            sbSql.AppendLine(" FORGNAME,					--组织机构NAME");
            sbSql.AppendLine(" FSHOPPERIODID,               --时段 ");
            sbSql.AppendLine(" FSHOPPERIODNAME,             --时段NAME ");
            sbSql.AppendLine(" FDEPTID,					    --部门ID");
            sbSql.AppendLine(" FDEPTNO,					    --部门编码");
            sbSql.AppendLine(" FDEPTNAME,					--部门名称");
            sbSql.AppendLine(" FFOODKINDID,				    --食品大类ID");
            sbSql.AppendLine(" FFOODKINDNAME,				--食品大类名称");
            sbSql.AppendLine(" FFOODID,					    --食品ID");
            sbSql.AppendLine(" FFOODNAME,					--食品名称");
            sbSql.AppendLine(" FFOODFEELID,				    --口味ID");
            sbSql.AppendLine(" FFOODFEELNAME,				--口味名称");
            sbSql.AppendLine(" FSALEQTY,					--销售数量");
            sbSql.AppendLine(" FSALEPRICE,					--销售单价");
            sbSql.AppendLine(" FSALEAMOUNT,				    --销售金额");
            sbSql.AppendLine(" FACTUALPERAMT,				--分摊营业额");
            sbSql.AppendLine(" FMATERIALID,				    --原材料ID");
            sbSql.AppendLine(" FMATERIALNO,				    --原材料编码");
            sbSql.AppendLine(" FAMTERIALNAME,				--原材料名称");
            sbSql.AppendLine(" FBASEUNITID,				    --基本单位ID");
            sbSql.AppendLine(" FBASEUNITNAME,				--基本单位名称");
            sbSql.AppendLine(" FSTANDARDUSEQTY,             --原材料标准用量");
            sbSql.AppendLine(" FSTANDARDCOSTPRICE,			--标准单价");
            sbSql.AppendLine(" FACTUALCOSTPRICE,			--实际单价");
            sbSql.AppendLine(" FSTANDARDCOSTAMOUNT,		    --标准金额");
            sbSql.AppendLine(" FACTUALCOSTAMOUNT,			--实际金额");
            sbSql.AppendLine(" FPROFITAMOUNT,				--利润额");
            sbSql.AppendLine(" FPROFITRATE,				    --利润率");
            sbSql.AppendLine(" FCHECKMARK, ");
            sbSql.AppendLine(" FPriceDecimal,				--单价精度控制字段 ");
            sbSql.AppendLine(" FAmountDecimal,				--金额精度控制字段 ");
            sbSql.AppendLine(" FQtyDecimal,				    --数量精度控制字段");
            sbSql.AppendLine(" FSUMSORT					    --0：明细行，100:小计 101：合计， ");
            sbSql.AppendLine(" )");
            // Builds one subtotal row (FSUMSORT 100) per food group from the detail rows. Material
            // columns are blanked, and the costs of all materials are summed. Profit is
            // apportioned revenue minus the summed actual cost. Example: 180 - (50+40) = 90, and
            // the rate is 90/180 = 0.5. When revenue is 0, the rate column holds the profit
            // itself.
            sbSql.AppendLine(" SELECT  FORGID,FORGNAME,FSHOPPERIODID,FSHOPPERIODNAME,FDEPTID,FDEPTNO,FDEPTNAME,FFOODKINDID,FFOODKINDNAME,");
            sbSql.AppendLine("         FFOODID,FFOODNAME,FFOODFEELID,FFOODFEELNAME,FSALEQTY,FSALEPRICE,FSALEAMOUNT,FACTUALPERAMT,");
            // SQL Server converts '' to 0 for the INT columns FMATERIALID and FBASEUNITID. Within
            // a food, the subtotal row is therefore ordered by material ID 0 against the detail
            // rows' IDs.
            sbSql.AppendLine("         '' AS FMATERIALID, '' AS FMATERIALNO, '' AS FAMTERIALNAME, '' AS FBASEUNITID, '' AS FBASEUNITNAME,");
            sbSql.AppendLine("         MAX(FSTANDARDUSEQTY) AS FSTANDARDUSEQTY,");
            sbSql.AppendLine("         SUM(FSTANDARDCOSTPRICE) AS FSTANDARDCOSTPRICE,");
            sbSql.AppendLine("         SUM(FACTUALCOSTPRICE) AS FACTUALCOSTPRICE,");
            sbSql.AppendLine("         SUM(FSTANDARDCOSTAMOUNT) AS FSTANDARDCOSTAMOUNT,");
            sbSql.AppendLine("         SUM(FACTUALCOSTAMOUNT) AS FACTUALCOSTAMOUNT,");
            sbSql.AppendLine("         FACTUALPERAMT - SUM(FACTUALCOSTAMOUNT) AS FPROFITAMOUNT,");
            // Dividing by FACTUALPERAMT only when it is nonzero avoids a division-by-zero error.
            sbSql.AppendLine("         CASE WHEN FACTUALPERAMT = 0 THEN (FACTUALPERAMT - SUM(FACTUALCOSTAMOUNT)) ELSE (FACTUALPERAMT - SUM(FACTUALCOSTAMOUNT)) / FACTUALPERAMT END AS FPROFITRATE,");
            sbSql.AppendLine("         FCHECKMARK,");
            sbSql.AppendLine("         MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal,");
            sbSql.AppendLine("         MAX(FQtyDecimal) AS FQtyDecimal, 100 AS FSUMSORT");
            // AppendFormat adds no line break. The leading space of the next GROUP BY line keeps
            // the two SQL tokens apart.
            sbSql.AppendFormat(" FROM {0}", tmpRptTbl);
            // FPROFITAMOUNT and FPROFITRATE are still 0 on every detail row at this point, so
            // grouping by them does not split a food's materials.
            sbSql.AppendLine(" GROUP BY FORGID,FORGNAME,FSHOPPERIODID,FSHOPPERIODNAME,FDEPTID,FDEPTNO,FDEPTNAME,FFOODKINDID,FFOODKINDNAME,");
            sbSql.AppendLine("         FFOODID,FFOODNAME,FFOODFEELID,FFOODFEELNAME,FSALEPRICE,FSALEQTY,FSALEAMOUNT,FACTUALPERAMT,");
            sbSql.AppendLine("         FPROFITAMOUNT,FPROFITRATE,FCHECKMARK");

            // 明细行数量价格均为0
            sbSql.AppendLine(string.Format(" UPDATE {0}", tmpRptTbl));
            // This must run after the subtotal INSERT, which groups by these sales values.
            // Afterwards, sales and profit figures appear only on subtotal rows.
            sbSql.AppendLine(" SET FSALEPRICE = 0, FSALEQTY = 0, FSALEAMOUNT = 0, FACTUALPERAMT = 0, ");
            sbSql.AppendLine(" FPROFITAMOUNT = 0, FPROFITRATE = 0 ");
            sbSql.AppendLine(" WHERE FSUMSORT = 0 ");

            // 拼接排序字段
            sumOrderby = " FORGID ASC, FSHOPPERIODID ASC, FDEPTID ASC, FFOODKINDID ASC, FFOODID ASC, FFOODNAME ASC,";
            // Rows are ordered by organization, period, department, kind, food, feel and material.
            // FSUMSORT DESC places a subtotal (100) ahead of a detail row (0) when all earlier
            // keys are equal.
            sumOrderby += " FFOODFEELID ASC, FCHECKMARK ASC, FMATERIALID ASC, FSUMSORT DESC";
            // KSQL_SEQ numbers the rows in that order as FIDENTITYID in the report table.
            KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbSql.AppendLine(" SELECT FORGID,FORGNAME,");
            sbSql.AppendLine(" FSHOPPERIODID,FSHOPPERIODNAME,FDEPTID,FDEPTNO,FDEPTNAME,FFOODKINDID,FFOODKINDNAME,");
            sbSql.AppendLine(" FFOODID,FFOODNAME,FFOODFEELID,FFOODFEELNAME,FSALEPRICE,FSALEQTY,FSALEAMOUNT,FACTUALPERAMT,");
            sbSql.AppendLine(" FMATERIALID,FMATERIALNO,FAMTERIALNAME,FBASEUNITID,FBASEUNITNAME,FSTANDARDCOSTPRICE,");
            sbSql.AppendLine(" FACTUALCOSTPRICE,FSTANDARDCOSTAMOUNT,FACTUALCOSTAMOUNT,");
            sbSql.AppendLine(" FPROFITAMOUNT,FPROFITRATE,");
            sbSql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FSUMSORT");
            // SELECT INTO creates the platform's report table from the work table, so tableName
            // must not exist yet.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}",KSQL_SEQ, tableName, tmpRptTbl));

            // The work table is emptied but kept, so the next build by the same instance starts
            // clean. DropTmpTbl removes the table itself on close.
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            return sbSql.ToString();

        }
        #endregion 数据来源

        /// <summary>
        /// Set inside GetRptDataSql every time the script is built.
        /// </summary>
        private string sumOrderby = string.Empty; // 排序字符拼接
        #region 针对不同的情况处理表
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        #endregion


        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();

        private IDBService service = ServiceHelper.GetService<IDBService>();


        #region where

        /// <summary>
        /// Returns extra WHERE conditions, either text starting with AND or an empty string. The
        /// filter form is used when it has a nonzero accounting system. Otherwise the open
        /// parameters are used, and if those have no organization either, no rows are returned.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                DynamicObject customFilter = filter.FilterParameter.CustomFilter;


                // Without an accounting organization, AND 1<>1 makes the query return no rows.
                if (GetDataByKey(customFilter, "ACCTGORGID").Length > 0)  //核算组织
                {
                    // ToIdList parses every comma-separated part as Int64, so the IN list holds
                    // only numbers. A part that is not a number throws FormatException.
                    sbSql.AppendLine(string.Format(" AND TACORG.FMAINORGID IN ({0})", ToIdList(customFilter["ACCTGORGID_Id"])));
                }
                else
                {
                    sbSql.AppendLine(" AND 1<>1");  //如果未选择则都不显示
                }
                // Quotes are doubled before the value is placed in the SQL string.
                if (customFilter["BeginDate"] != null && (customFilter["BeginDate"]).ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND PB.SHOPDAY >= '{0}'", ((customFilter["BeginDate"]).ToString()).Replace("'", "''")));
                }
                if (customFilter["EndDate"] != null && (customFilter["EndDate"]).ToString() != "0")
                {
                    // Comparing against the day after EndDate keeps every time on the end date.
                    sbSql.AppendLine(string.Format(" AND PB.SHOPDAY < DATEADD(DD, 1, '{0}')", ((customFilter["EndDate"]).ToString()).Replace("'", "''")));
                }
                // A 0 ID means no bound was chosen. Otherwise the selected object's Number is
                // compared as text, where '10' sorts before '9'.
                if (customFilter["BeginPeriodID_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND TP.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginPeriodID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndPeriodID_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND TP.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndPeriodID"])["Number"].ToString().Replace("'", "''")));
                }
                // Department bounds filter on TDPT.FNUMBER, which is joined through the food
                // kind's DEPTID.
                if (customFilter["BeginDept_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND TDPT.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginDept"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndDept_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND TDPT.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndDept"])["Number"].ToString().Replace("'", "''")));
                }
                // Food kind and food bounds use the kind and food Number values in the same text
                // comparison.
                if (customFilter["BeginFoodKindID_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodKindID_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["BeginFoodId_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND PFD.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodId_Id"].ToString() != "0")
                {
                    sbSql.AppendLine(string.Format(" AND PFD.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodId"])["Number"].ToString().Replace("'", "''")));
                }
            }
            else   // 筛选值没有的情况（一般情况不存在）
            {
                // 使用打开参数赋值
                Dictionary<string, object> dic = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
                // Used when the report is opened with parameters instead of the filter form. The
                // organization key is required, and the year and period bounds filter TACE.
                if (dic != null && dic.Any(o => o.Key.Equals("ACCTGORGID")))
                {
                    object acctGsysId = "0";
                    // TryGetValue sets the out value to null when a key is missing, replacing the
                    // "0" default. Convert.ToInt32(null) then yields 0, so a missing EndDate
                    // becomes FYEAR <= '0'.
                    dic.TryGetValue("ACCTGSYSTEMID", out acctGsysId);
                    object acctOrgId = "0";       // 核算组织
                    dic.TryGetValue("ACCTGORGID", out acctOrgId);
                    object acctPolicyId = "0";    // 会计政策
                    dic.TryGetValue("ACCTPOLICYID", out acctPolicyId);
                    object beginYear = "0";       // 开始年份
                    dic.TryGetValue("BeginDate", out beginYear);
                    object endYear = "0";         // 结束年份
                    dic.TryGetValue("EndDate", out endYear);
                    object beginPeriod = "0";     // 开始期间
                    dic.TryGetValue("BeginPeriodID", out beginPeriod);
                    object endPeriod = "0";       // 结束期间
                    dic.TryGetValue("EndPeriodID", out endPeriod);

                    // Only a single organization ID is accepted on this path.
                    sbSql.AppendLine(string.Format(" AND TACORG.FMAINORGID IN ({0})", Convert.ToInt64(acctOrgId)));
                    sbSql.AppendLine(string.Format(" AND TACE.FYEAR >= '{0}'", Convert.ToInt32(beginYear)));
                    sbSql.AppendLine(string.Format(" AND TACE.FYEAR <= '{0}'", Convert.ToInt32(endYear)));
                    sbSql.AppendLine(string.Format(" AND TACE.FPERIOD >= '{0}'", Convert.ToInt32(beginPeriod)));
                    sbSql.AppendLine(string.Format(" AND TACE.FPERIOD <= '{0}'", Convert.ToInt32(endPeriod)));
                }
                else
                {
                    sbSql.AppendLine(" AND 1<>1");
                }

            }
            return sbSql.ToString();
        }
        /// <summary>
        /// 将组织内码（单个或逗号分隔）转换为数值列表
        /// </summary>
        private static string ToIdList(object value)
        {
            // Empty entries are removed and each part is trimmed before parsing. Example: "100,
            // 200,,300" becomes "100,200,300".
            string[] parts = Convert.ToString(value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(",", parts.Select(p => Convert.ToInt64(p.Trim()).ToString()).ToArray());
        }

        private string getAdvancedWhere(IRptParams filter)
        {
            // 高级过滤字段替换为实际表字段
            string sFilterWhere = "";
            // The advanced filter uses report column names. Each name is replaced by the source
            // column, so "FDEPTNO = '01'" becomes "TDPT.FNUMBER = '01'".
            sFilterWhere = filter.FilterParameter.FilterString.Trim();
            // Replacement works on plain substrings, so every occurrence of a name in the text
            // changes, including inside longer tokens.
            sFilterWhere = sFilterWhere.Replace("FORGNO", "TORG.FNUMBER");
            sFilterWhere = sFilterWhere.Replace("FORGNAME", "TORGL.FNAME");
            sFilterWhere = sFilterWhere.Replace("FDEPTNO", "TDPT.FNUMBER");
            sFilterWhere = sFilterWhere.Replace("FDEPTNAME", "TDPTL.FNAME");

            sFilterWhere = sFilterWhere.Replace("FFOODKINDNO", "PFK.FNUMBER");
            sFilterWhere = sFilterWhere.Replace("FFOODKINDNAME", "PFKL.FNAME");
            sFilterWhere = sFilterWhere.Replace("FFOODNO", "PFD.FNUMBER");
            sFilterWhere = sFilterWhere.Replace("FFOODNAME", "PBF.FOODNAME");

            // An empty filter adds nothing, and a non-empty one is joined to the existing WHERE
            // with AND.
            if (sFilterWhere != "")
            {
                sFilterWhere = " AND " + sFilterWhere;
            }
            return sFilterWhere;
        }

        #endregion



        #region 重写数据内容

        /// <summary>
        /// 重新组织数据源的内容
        /// 小计
        /// 合计
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private DataTable UpdateDetailData(string tablename, IRptParams filter)
        {
            // 获取全部数据
            string tempSql = string.Format(" SELECT * FROM {0} t0 ", tablename);
            // Reads every row of the platform's report table without a sort; sorting is left to
            // the platform.
            DataTable tmpColumn = DBUtils.ExecuteDataSet(this.Context, tempSql).Tables[0];
            // An empty result is returned as it is, without reshaping.
            if (tmpColumn == null || tmpColumn.Rows.Count == 0)  // 判断返回值是否为空
            {
                return tmpColumn;
            }

            // 明细行清空分组名称及销售、利润数据
            for (int i = 0; i < tmpColumn.Rows.Count; i++)
            {
                DataRow tmpRow;
                object sumsort = 0;
                // FSUMSORT can be DBNull, and such rows are left untouched along with subtotal
                // rows.
                sumsort = tmpColumn.Rows[i]["FSUMSORT"];
                if (sumsort != DBNull.Value && Convert.ToInt32(sumsort) == 0)
                {
                    // Detail rows lose their group labels, so names show only on the subtotal
                    // rows, which sort next to their detail rows.
                    tmpRow = tmpColumn.Rows[i];
                    tmpRow["FORGNAME"] = "";
                    tmpRow["FSHOPPERIODNAME"] = "";
                    tmpRow["FDEPTNO"] = "";
                    tmpRow["FDEPTNAME"] = "";
                    tmpRow["FFOODKINDNAME"] = "";
                    tmpRow["FFOODNAME"] = "";
                    tmpRow["FFOODFEELNAME"] = "";

                    // Sets the sales and profit values on detail rows to zero again in memory. The
                    // DataTable converts the "0" strings to the column type.
                    tmpRow["FSALEPRICE"] = "0";
                    tmpRow["FSALEQTY"] = "0";
                    tmpRow["FSALEAMOUNT"] = "0";
                    tmpRow["FACTUALPERAMT"] = "0";
                    tmpRow["FPROFITAMOUNT"] = "0";
                    tmpRow["FPROFITRATE"] = "0";
                }
            }
            // The modified rows are returned to the platform; the database table itself is not
            // changed.
            return tmpColumn;
        }

        #endregion 重写数据内容
    }
}
