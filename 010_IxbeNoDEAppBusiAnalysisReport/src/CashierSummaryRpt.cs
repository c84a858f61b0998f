/*
 * Builds a per-cashier summary report of point-of-sale bills for the report framework. Initialize
 * prepares report properties and three temporary table names. BuilderReportSqlAndTempTable first
 * merges the custom filter (GetWhere) and the advanced filter (getAdvancedWhere) into
 * QuickFilterString, and then runs one batch produced by GetRptDataSql. That batch pivots
 * settlement amounts into table A and bill totals into table B, joins them into the final table
 * with row numbers, and drops the work tables. BuildRptHeader and GetSummaryColumnInfo read the
 * same objCell entries as the SQL, so header keys, SQL column aliases and summed fields stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report;
using System.ComponentModel;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 收银员汇总报表:根据收银员汇总
    /// </summary>
    [Description("收银员汇总报表服务端插件")]
    public class CashierSummaryRpt : CashierSummaryRptCommon
    {
        /// <summary>
        /// ORDER BY list used inside ROW_NUMBER for the final table; reset to "FSUMSORT" each time
        /// GetRptDataSql runs, so sort strings from earlier runs never pile up.
        /// </summary>
        private string sumOrderby = string.Empty;
        /// <summary>
        /// 开关:仅显示汇总行
        /// </summary>
        private bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        /// <summary>
        /// 自定义过滤参数内容
        /// </summary>
        private DynamicObject custFilter;

        List<SqlObject> lstSql2 = new List<SqlObject>();// 准备参数集合,用于批处理
        List<SqlObject> lstSql = new List<SqlObject>();// 准备参数集合,用于批处理
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        private string orderBy;
        
        private IDBService service = ServiceHelper.GetService<IDBService>();

        #region 报表初始化界面重载
        public override void Initialize()
        {
            // Both the main and drill-down reports are plain reports; drilling into a row opens
            // the detail report named on the next line.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.DetailReportId = "DE_TALNOVEL_CashierDetailRpt";//下钻详细报表标识
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("收银员汇总报表", "016003000000109", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;// 不显示默认的简单列头
            this.ReportProperty.IsGroupSummary = true;// 显示分组小计和全部合计.精确化控制
            // These steps run before base.Initialize. objCell is read later by the header, SQL and
            // summary builders, and the three temporary table names must exist before any SQL is
            // built.
            this.GetSettleType();
            this.SetDecimalControl();
            this.CreateDataTable();
            base.Initialize();
        }
        #endregion

        #region GetReportTitles
        /// <summary>
        /// 重载获取表头信息
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>返回表头信息</returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }
        #endregion

        #region GetReportHeaders
        /// <summary>
        /// 报表显示列定义:构建动态的报表列头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>返回报表列头</returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }
        #endregion

        #region BuilderReportSqlAndTempTable
        /// <summary>
        /// 重载数据库查询语句
        /// </summary>
        /// <param name="filter">过滤对象</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // QuickFilterString is overwritten here with the merged filter text; GetRptDataSql
            // splices it into both WHERE clauses, so it must be set before SetRptData.
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));
            SetRptData(tableName, filter);
        }
        #endregion

        #region CloseReport
        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
        #endregion

        #region CloseReportInstance
        /// <summary>
        /// 关闭报表实例
        /// </summary>
        public override void CloseReportInstance()
        {
            // The base class's temporary-table cleanup runs before the base instance is closed.
            DropTmpTbl();
            base.CloseReportInstance();
        }
        #endregion

        #region 表头构造 BuildRptHeader
        /// <summary>
        /// 表头构造
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Fixed columns come first; their keys match the aliases selected into the result
            // table by GetRptDataSql.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FCashierNumber", new LocaleValue(ResManager.LoadKDString("收银员编码", "016003000000088", SubSystemType.BOS, new object[0])));
            header.AddChild("FCashierName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016003000000089", SubSystemType.BOS, new object[0])));
            header.AddChild("FBillQty", new LocaleValue(ResManager.LoadKDString("账单数", "016003000000110", SubSystemType.BOS, new object[0])), SqlStorageType.Sqlint);
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016003000000084", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FActualAmt", new LocaleValue(ResManager.LoadKDString("实收金额", "016003000000102", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016003000000098", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FIncome", new LocaleValue(ResManager.LoadKDString("收入净额", "016003000000103", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016003000000104", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016003000000085", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FBusinessAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016003000000105", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            header.AddChild("FNoBusinessAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016003000000106", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            // The settlement-method group is added only when objCell has entries. It holds one
            // decimal column per entry, keyed by FColName and captioned by FName, followed by the
            // FTotal column.
            if (this.objCell.Count > 0)
            {
                ListHeader paySummaryCol = header.AddChild();
                paySummaryCol.Caption = new LocaleValue(ResManager.LoadKDString("结算方式 ", "016003000000107", SubSystemType.BOS, new object[0]), this.Context.UserLocale.LCID);
                for (int k = 0; k < this.objCell.Count; k++)
                {
                    // The key must equal the FColName alias produced by the pivot in
                    // GetRptDataSql, or the column shows no data.
                    paySummaryCol.AddChild(this.objCell[k]["FColName"].ToString(), new LocaleValue(this.objCell[k]["FName"].ToString()), SqlStorageType.SqlDecimal);
                }
                paySummaryCol.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016003000000108", SubSystemType.BOS, new object[0])), SqlStorageType.SqlDecimal);
            }
            return header;

        }
        #endregion BuildRptHeader

        /// <summary>
        /// 设置报表数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            //准备存储过程执行参数
            List<SqlObject> sqlList = new List<SqlObject>();
            // The whole report is one SQL text run as a single batch with no parameters; all
            // filter values are already inlined in the text.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(this.GetRptDataSql(tableName, filter));
            sqlList.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlList);
        }
        /// <summary>
        /// 创建临时表名
        /// </summary>
        protected void CreateDataTable()
        {
            //创建临时表
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Only names are reserved here; the tables themselves come into being through the
            // SELECT ... INTO statements in GetRptDataSql.
            this.tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
            this.tmpRptTblA = dbService.CreateTemporaryTableName(this.Context);
            this.tmpRptTblB = dbService.CreateTemporaryTableName(this.Context);
        }

        /// <summary>
        /// 获取SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject custFilter = filter.FilterParameter.CustomFilter;

            StringBuilder sbSql = new StringBuilder();


            // The text uses the database's own syntax (isnull, CONVERT, SELECT INTO, ROW_NUMBER).
            sbSql.AppendLine("/*dialect*/");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" orgl.FORGID,	--	 组织ID");
            sbSql.AppendLine(" orgl.FNAME  AS  FOrgName ,--组织名称    ");
            sbSql.AppendLine(" ee.FUSERID  as  FCashierID,--收银员ID, ");
            sbSql.AppendLine(" ee.FNUMBER  as  FCashierNumber,--收银员编号, ");
            sbSql.AppendLine(" ee.FNAME  as  FCashierName --收银员名称, ");
            // One pivot column per objCell entry. Example: a bill with type 'A1' debit 100 credit
            // 0 and type 'A2' debit 50 credit 20 gives 100 in A1's column and 30 in A2's. Other
            // types fall into the CASE's null branch, and isnull turns an all-null sum into 0.
            for (int k = 0; k < this.objCell.Count; k++)
            {
                sbSql.AppendLine(", isnull(sum(case pb.BlncType when '" + this.objCell[k]["FNumber"].ToString() + "' then " + " pb.debit - pb.credit " + " end),0) as " + this.objCell[k]["FColName"].ToString());
            }
            sbSql.ToString().Substring(1, sbSql.ToString().Length - 1);
            // First statement: settlement amounts per organization and cashier go into tmpRptTblA.
            sbSql.AppendLine(string.Format("into {0}", this.tmpRptTblA));
            sbSql.AppendLine("from POS_Bill B  ");
            sbSql.AppendLine(string.Format(" LEFT join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID =b.FShopID and orgl.FLOCALEID = {0}  ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID = b.FShopID ");
            // The state-49 condition sits in the ON clause. Bills without such a state row are
            // kept, but their bs columns are null, so the time-period join T and the station join
            // s find nothing for them.
            sbSql.AppendLine("LEFT JOIN POS_BillState BS on b.FSHOPID= bs.FSHOPID AND B.BillStateID = BS.BillStateID AND B.BillID = BS.BillID AND bs.BillState = 49 ");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber  and r.FUseOrgID = b.FShopID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FlocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo and r.FUseOrgID = f.FUseOrgID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_BillInvoice bi on b.fshopid=bi.fshopid and b.billid=bi.billid");
            // The period is matched by the HH:MM:SS part (style 108) of bs.DONETIME against the
            // shop's period start and end, so T.FNUMBER filters only apply to bills that have a
            // state row.
            sbSql.AppendLine(string.Format("LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_StationMacIP_L sl ON sl.FID = s.FID and sl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));

            // Balance rows are pre-summed per shop, bill and type, giving at most one row per type
            // per bill for the pivot. Type 'BAMT' is left out.
            sbSql.AppendLine("LEFT JOIN (SELECT FShopID,BillID,BlncType,sum(Credit) as Credit ,sum(Debit)  as Debit FROM POS_BillBalance group by FShopID,BillID,BlncType ) pb on b.fshopid=pb.fshopid and b.billid = pb.billid AND pb.BLNCTYPE <> 'BAMT'  ");

            // The cashier comes from the bill's CashEmpID; bills whose user is not found still
            // appear, grouped under null cashier fields.
            sbSql.AppendLine("LEFT JOIN T_SEC_USER ee ON B.CashEmpID = ee.FUSERID");

            


            // Both statements join the same aliases (b, org, orgl, f, fl, r, rl, s, sl, T, bi,
            // ee). This lets the shared filter text appended below resolve in each of them.
            sbSql.AppendLine("where b.isrevoked=0");
            sbSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            // Rows are grouped by organization and cashier, giving one row per cashier per shop.
            sbSql.AppendLine("group by orgl.FORGID,orgl.FNAME ,ee.FUSERID ,ee.FNUMBER ,ee.FNAME  ");
            sbSql.AppendLine(" SELECT orgl.FORGID,	--	 组织ID");
            sbSql.AppendLine(" orgl.FNAME  AS  FOrgName ,--组织名称    ");
            sbSql.AppendLine(" ee.FUSERID  as  FCashierID,--收银员ID, ");
            sbSql.AppendLine(" ee.FNUMBER  as  FCashierNumber,--收银员编号, ");
            sbSql.AppendLine(" ee.FNAME  as  FCashierName,--收银员名称, ");
            // Counts joined rows that carry a bill id; the other totals below come from per-bill
            // views joined on shop and bill id.
            sbSql.AppendLine(" count(b.billid) as FBillQty,--账单数, ");
            sbSql.AppendLine(" isnull(sum(bs.billamt),0)  as FBillAmt,--账单金额, ");
            sbSql.AppendLine(" isnull(sum(pb.debit),0) as FActualAmt,--实收金额, ");
            sbSql.AppendLine(" isnull(sum(pb.credit),0) as FCredit,--找赎, ");
            sbSql.AppendLine(" isnull(sum(pb.debit-pb.credit),0) as FIncome,-- 收入净额, ");
            sbSql.AppendLine(" isnull(sum(Cash.CashAmt),0) as  FCashAmt,--现金净额, ");
            sbSql.AppendLine(" isnull(sum(invamt),0)  as FInvAmt,--发票金额 ");
            // FTotal uses the same expression as FIncome, so the settlement-total column equals
            // net income.
            sbSql.AppendLine(" isnull(sum(pb.debit-pb.credit),0)  as FTotal,--结算方式合计 ");
            sbSql.AppendLine(" isnull(sum(ba.FBusinessAmt),0) as  FBusinessAmt, --营收总额 ");
            sbSql.AppendLine(" isnull(sum(nba.FNoBusinessAmt),0) as  FNoBusinessAmt --非营收总额 ");

            // Second statement: bill-level totals per organization and cashier go into tmpRptTblB.
            sbSql.AppendLine(string.Format("into {0}", this.tmpRptTblB));
            sbSql.AppendLine(" from POS_Bill B  ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID =b.FShopID and orgl.FLOCALEID = {0}  ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS org on org.FORGID = b.FShopID ");
            sbSql.AppendLine("LEFT JOIN POS_BillState BS on b.fshopid= bs.fshopid and  B.BillStateID = BS.BillStateID and   B.BillID = BS.BillID AND bs.BillState = 49 ");
            sbSql.AppendLine("LEFT JOIN POS_Rooms r ON b.RoomNo = r.FNumber  and r.FUseOrgID = b.FShopID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl on rl.FID=r.FID and rl.FlocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_Floor f ON f.FID   = r.FFloorInfo and r.FUseOrgID = f.FUseOrgID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl ON fl.FID = f.FID and fl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format("LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT JOIN POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_StationMacIP_L sl ON sl.FID = s.FID and sl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));

            // Unlike the pivot's pb, this pb sums every balance row of a bill from
            // V_Pos_sum_billbalance into a single row, with no split by type.
            sbSql.AppendLine("left join " +
                             " (SELECT BILLID,FSHOPID,SUM(credit) credit ,SUM(debit) debit" +
                             " FROM  V_Pos_sum_billbalance GROUP BY BILLID,FSHOPID) pb" +
                             " on b.billid = pb.billid and b.fshopid = pb.fshopid  ");
            sbSql.AppendLine("LEFT JOIN T_SEC_USER ee ON B.CashEmpID = ee.FUSERID");
            sbSql.AppendLine("LEFT JOIN T_SEC_USERORG EO ON ee.FUSERID = EO.FUSERID AND b.fshopid = EO.FORGID ");
            sbSql.AppendLine("LEFT JOIN V_Pos_sum_Cash cash on b.BillID=cash.BillID and b.FShopID=cash.FShopID");
            sbSql.AppendLine("LEFT JOIN V_Pos_sum_BusinessAmt ba on ba.FShopID=b.FShopID and ba.BillID=b.BillID");
            sbSql.AppendLine("LEFT JOIN V_Pos_sum_NoBusinessAmt nba on nba.FShopID=b.FShopID and nba.BillID=b.BillID");
            sbSql.AppendLine("LEFT JOIN POS_BillInvoice bi on b.fshopid=bi.fshopid and b.billid=bi.billid");
            sbSql.AppendLine("where b.isrevoked=0");
            sbSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            sbSql.AppendLine("group by orgl.FORGID,orgl.FNAME ,ee.FUSERID ,ee.FNUMBER ,ee.FNAME ");


            // Third statement: pivot columns from A (a.*) are combined with totals from B into
            // tmpRptTbl.
            sbSql.AppendLine(" select a.*,b.FBillQty,b.FBillAmt,b.FActualAmt, b.FCredit,b.FIncome ,b.FCashAmt,b.FInvAmt,b.FTotal,b.FBusinessAmt,b.FNoBusinessAmt, ");
            sbSql.AppendLine(" 2 AS FPriceDecimal, ");
            sbSql.AppendLine(" 2 AS FAmountDecimal, ");
            sbSql.AppendLine(" 2 AS FQtyDecimal, ");
            // Every detail row gets FSUMSORT 0, which leads the ORDER BY of the row numbering; the
            // precision columns fix prices, amounts and quantities at 2 decimals.
            sbSql.AppendLine(" 0 AS FSUMSORT");
            sbSql.AppendLine(string.Format("INTO {0}", this.tmpRptTbl));
            sbSql.AppendLine(string.Format("FROM {0} a", this.tmpRptTblA));
            // The join is on organization and cashier number, both group keys in A and B, so each
            // A row matches at most one B row.
            sbSql.AppendLine(string.Format("LEFT JOIN {0} b ON b.FORGID = a.FORGID and b.FCashierNumber = a.FCashierNumber ", this.tmpRptTblB));


            this.sumOrderby = "FSUMSORT";
            // A user sort is appended after FSUMSORT. Example: SortString "FBillAmt DESC" gives
            // ROW_NUMBER() OVER(ORDER BY FSUMSORT,FBillAmt DESC) FIDENTITYID.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                this.sumOrderby = this.sumOrderby + "," + filter.FilterParameter.SortString;
            }
            // KSQL_SEQ, from the base class, is set here as the row-number expression that fills
            // FIDENTITYID.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);
            sbSql.AppendLine(" SELECT FOrgID, FOrgName,FCashierID,FCashierNumber,FCashierName,FBillQty,FBillAmt,FActualAmt,FCredit,FIncome,FCashAmt,FInvAmt,FTotal,FBusinessAmt,FNoBusinessAmt, ");
            // The pivot columns are listed by the same FColName values used in the header and
            // summary lists, each followed by a comma before the fixed tail columns.
            for (int k = 0; k < this.objCell.Count; k++)
            {
                sbSql.AppendLine(this.objCell[k]["FColName"].ToString() + ", ");
            }
            sbSql.AppendLine(" FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // The final rows, numbered in FIDENTITYID, go into the table name passed in by the
            // framework.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", this.KSQL_SEQ, tableName, this.tmpRptTbl));
            sbSql.AppendLine(string.Format(" {0}", this.orderBy));
            // The three work tables are dropped at the end of the same batch, once the final table
            // is filled.
            sbSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTbl));
            sbSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblA));
            sbSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblB));
            return sbSql.ToString();
        }

        /// <summary>
        /// Builds the custom-filter conditions as " AND ..." fragments over the aliases used in
        /// both statements; text values have single quotes doubled before they are inlined.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject custFilter = filter.FilterParameter.CustomFilter;
            // The organization list is parsed down to numeric ids only; see GetOrgIdList.
            string orgIds = this.GetDataByKey(custFilter, "FOrgId").Length > 0 ? this.GetOrgIdList(custFilter["FOrgId"].ToString()) : string.Empty;
            if (orgIds.Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND b.FShopID IN ({0})", orgIds));
            }
            else
            {
                // With no valid organization id, the always-false condition makes the report
                // return no rows.
                sbSql.AppendLine(" AND 1<>1");
            }
            // A date bound is applied only when the value is present and not "0"; both bounds are
            // inclusive on the bill's SHOPDAY.
            if (custFilter["FBeginDate"] != null && custFilter["FBeginDate"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(this.GetDataByKey(custFilter, "FBeginDate"))));
            }
            if (custFilter["FEndDate"] != null && custFilter["FEndDate"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(this.GetDataByKey(custFilter, "FEndDate"))));
            }

            // The cashier range compares number strings, both ends inclusive. Example: begin "C01"
            // and end "C05" keep "C03". A bound is skipped when its object has no FNumber.
            if (this.GetDataByKey(custFilter, "FBeginCashierId").Length > 0 && ((DynamicObject)custFilter["FBeginCashierId"])["FNumber"] != null)
            {
                sbSql.AppendLine(string.Format(" AND ee.FNumber >= '{0}'", ((DynamicObject)custFilter["FBeginCashierId"])["FNumber"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FEndCashierId").Length > 0 && ((DynamicObject)custFilter["FEndCashierId"])["FNumber"] != null)
            {
                sbSql.AppendLine(string.Format(" AND ee.FNumber <= '{0}'", ((DynamicObject)custFilter["FEndCashierId"])["FNumber"].ToString().Replace("'", "''")));
            }
            // Period, floor, room and station bounds read the "Number" property of the chosen
            // object and compare as strings, both ends inclusive.
            if (this.GetDataByKey(custFilter, "FBeginPeriodId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND T.FNUMBER >= '{0}'", ((DynamicObject)custFilter["FBeginPeriodId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FEndPeriodId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND T.FNUMBER <= '{0}'", ((DynamicObject)custFilter["FEndPeriodId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FBeginFloorId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND f.FNumber >= '{0}'", ((DynamicObject)custFilter["FBeginFloorId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FEndFloorId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND f.FNumber <= '{0}'", ((DynamicObject)custFilter["FEndFloorId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FBeginRoomId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND b.RoomNo >= '{0}'", ((DynamicObject)custFilter["FBeginRoomId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FEndRoomId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND b.RoomNo <= '{0}'", ((DynamicObject)custFilter["FEndRoomId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FBeginStationId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND s.FNUMBER >= '{0}'", ((DynamicObject)custFilter["FBeginStationId"])["Number"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(custFilter, "FEndStationId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND s.FNUMBER <= '{0}'", ((DynamicObject)custFilter["FEndStationId"])["Number"].ToString().Replace("'", "''")));
            }
            // FBillStatus "1" keeps only bills with an invoice row, "2" only bills without one;
            // any other value adds no condition.
            if (custFilter["FBillStatus"].ToString().ToUpper() == "1")
            {
                sbSql.AppendLine(" AND bi.BillID is not null  ");
            }
            else if (custFilter["FBillStatus"].ToString().ToUpper() == "2")
            {
                sbSql.AppendLine(" AND bi.BillID is null ");
            }

            return sbSql.ToString();
        }
        /// <summary>
        /// Keeps only the comma-separated items that parse as long after trimming. Example: "1,
        /// 2,x,3" becomes "1,2,3", and input with no valid item returns an empty string.
        /// </summary>
        private string GetOrgIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string item in value.Split(','))
            {
                long id;
                if (long.TryParse(item.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }
        /// <summary>
        /// Maps report field names in the advanced filter text to the SQL columns of the joined
        /// tables, using plain substring replacement.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string queryFilter = "";
            queryFilter = filter.FilterParameter.FilterString.Trim();
            // Example: "FOrgName = 'S1'" becomes "orgl.FNAME = 'S1'". No search name here is part
            // of another, so the order of replacements does not change the result.
            queryFilter = queryFilter.Replace("FOrgNumber", "org.FNUMBER");
            queryFilter = queryFilter.Replace("FOrgName", "orgl.FNAME");
            queryFilter = queryFilter.Replace("FCashierNumber", "ee.FNUMBER");
            queryFilter = queryFilter.Replace("FCashierName", "ee.FNAME");
            queryFilter = queryFilter.Replace("FFloorNumber", "f.FNUMBER");
            queryFilter = queryFilter.Replace("FFloorName", "fl.FNAME");
            queryFilter = queryFilter.Replace("FRoomNumber", "r.FNUMBER");
            queryFilter = queryFilter.Replace("FRoomName", "rl.FNAME");
            queryFilter = queryFilter.Replace("FStationNumber", "s.FNUMBER");
            queryFilter = queryFilter.Replace("FStationName", "sl.FNAME");
            // A non-empty filter is prefixed with " AND " so it can be appended after the GetWhere
            // conditions; an empty filter stays empty.
            if (queryFilter != "")
            {
                queryFilter = " AND " + queryFilter;
            }
            return queryFilter;
        }
        /// <summary>
        /// 汇总列信息
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Every numeric column, fixed or pivoted, is summed for the group subtotals and grand
            // total turned on by IsGroupSummary in Initialize.
            List<SummaryField> list = new List<SummaryField>();
            SummaryField column = new SummaryField("FBillQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FActualAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FCredit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FIncome", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FCashAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FInvAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FTotal", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);
            column = new SummaryField("FNoBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(column);

            // The pivot columns are added by the same FColName keys as the header, so each
            // settlement column gets a subtotal.
            for (int k = 0; k < this.objCell.Count; k++)
            {
                column = new SummaryField(this.objCell[k]["FColName"].ToString(), Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(column);
            }
            return list;
        }
    }
}
