/*
 * Builds the cashier detail report for POS bills, with one row per organization, cashier, business
 * date, period, bill, room, done time and station. Initialize sets report properties, runs the
 * settlement-type and decimal setup, and allocates three intermediate table names.
 * BuilderReportSqlAndTempTable then chooses the filter source. When the report is opened from a
 * parent report, it uses the parent's quick filter plus the shop and cashier of the parent's
 * current row. Otherwise it combines the custom filter with the advanced filter. GetRptDataSql
 * turns that filter into one native SQL batch that joins per-settlement-type amounts to bill
 * totals and writes numbered rows into the framework's table. The headers, the SQL and the summary
 * fields all loop over objCell in the same order, so each settlement type becomes one matching
 * column everywhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core.Report;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 收银员明细报表服务端插件（新）
    /// </summary>
    [Description("收银员明细报表服务端插件（新）")]
    public class CashierDetailRpt_New : CashierSummaryRptCommon_New
    {
        private bool onlyShowSummary;

        /// <summary>
        /// 查询依据
        /// </summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        /// <summary>
        /// Appended verbatim after the final SELECT's FROM clause in GetRptDataSql; when it holds
        /// nothing, that appended line carries no ordering.
        /// </summary>
        private string orderBy;

        /// <summary>
        /// Set to 1 when BuilderReportSqlAndTempTable builds the report from a parent report's
        /// current row.
        /// </summary>
        private int flag;
        /// <summary>
        /// 重载初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            //报表名称
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("收银员明细报表", "016003000000100", Kingdee.BOS.Resource.SubSystemType.FORM), Context.UserLocale.LCID);
            // Group summary is switched on, so the fields returned by GetSummaryColumnInfo are
            // totalled by the framework.
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.IsGroupSummary = true;
            // Runs before the header, SQL and summary builders, all of which loop over objCell to
            // produce the per-settlement-type columns.
            this.GetSettleType();
            this.SetDecimalControl();//初始化小数位
            // The three intermediate table names are allocated once per report instance.
            // GetRptDataSql creates and drops those tables on every run, so a refresh can reuse
            // the same names.
            CreateDataTable();
            // The base initialization runs last, after this class has set its own report
            // properties.
            base.Initialize();

        }

        /// <summary>
        /// 设置报表表头条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            //获取表头
            ReportTitles titles = new ReportTitles();
            // Titles are filled only when an organization is chosen in the custom filter;
            // otherwise an empty title set is returned.
            string ydepid = GetDataByKey(filterCustom, "FOrgId");
            if (ydepid.Length > 0)
            {
               FilterParameter FilterParameter = filter.GetParentReportFilter();

                // The stored dates are converted and shown in the short date form of the current
                // culture.
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterCustom, "FBeginDate")).ToShortDateString());
               
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterCustom, "FEndDate")).ToShortDateString());
               
                // Each multi-select range (cashier, period, floor, room, station) is rendered as
                // display text by the inherited helper, keyed by the field that starts the range.
                titles.AddTitle("FCashierScope", this.GetMulFilterString(filter, "FBeginCashierId"));
                
                titles.AddTitle("FPeriodScope", this.GetMulFilterString(filter, "FBeginPeriodId"));

                titles.AddTitle("FFloorScope", this.GetMulFilterString(filter, "FBeginFloorId"));

                titles.AddTitle("FRoomScope", this.GetMulFilterString(filter, "FBeginRoomId"));
                
                titles.AddTitle("FStationScope", this.GetMulFilterString(filter, "FBeginStationId"));

                titles.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));

                // The bill number title shows the raw value typed into the filter.
                titles.AddTitle("FBillNumber", GetDataByKey(filterCustom, "FBeginBillNumber"));

            }

            return titles;
        }

        /// <summary>
        /// 拼接过滤条件，生成报表数据临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {

            // A non-null parent filter means this report was opened as a drill-down from another
            // report's row.
            FilterParameter FilterParameter1 = filter.GetParentReportFilter();
            if (FilterParameter1 != null)
            {
                // 表单上过滤条件
                string whereSql = this.FilterWhere(filter);

                // The parent's custom filter replaces this one, so GetRptDataSql reads the begin
                // and end dates that the parent report used.
                filter.FilterParameter.CustomFilter = FilterParameter1.CustomFilter;

                var selectRows = filter.GetParentReportCurrentRow();

                // Narrows the parent filter to the selected row's shop and cashier number. Single
                // quotes in the cashier number are doubled, so a value O'Neil becomes 'O''Neil'
                // inside the SQL literal.
                filter.FilterParameter.QuickFilterString = string.Format(" {0} And b.FShopID={1} and ee.FNumber='{2}' ", whereSql, selectRows["FOrgID"], Convert.ToString(selectRows["FCashierNo"]).Replace("'", "''"));
                (filter.CustomParams as Dictionary<string, object>).Clear();
                this.flag = 1;
            }
            else
            {
                // 拼SQL语句过滤条件
                filter.FilterParameter.QuickFilterString = this.ContactString(this.GetWhere(filter), this.getAdvancedWhere(filter));

            }

            //对##rpt表 赋值
            SetRptData(tableName, filter);
        }

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 释放报表占用的资源。
        /// </summary>
        public override void CloseReportInstance()
        {
            // Drops the inherited temporary tables before the base class releases the instance.
            DropTmpTbl();

            base.CloseReportInstance();
        }

        /// <summary>
        /// 获取报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys here must match the column names produced by the final SELECT in
            // GetRptDataSql; a key with no matching column shows no data.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000029", Kingdee.BOS.Resource.SubSystemType.FORM), Context.UserLocale.LCID));
            header.AddChild("FCashierNumber", new LocaleValue(ResManager.LoadKDString("收银员编码", "016003000000088", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FCashierName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016003000000089", Kingdee.BOS.Resource.SubSystemType.FORM)));
            // The business date and amount columns are declared with SQL types and the trailing
            // true flag, unlike the plain text columns.
            header.AddChild("FBusinessDate", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000030", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FPeriod", new LocaleValue(ResManager.LoadKDString("市段", "016003000000101", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FBillNumber", new LocaleValue(ResManager.LoadKDString("账单编号", "016003000000060", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FFloorNumber", new LocaleValue(ResManager.LoadKDString("楼层编码", "016003000000061", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016003000000062", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FRoomNumber", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称", "016003000000064", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FDoneTime", new LocaleValue(ResManager.LoadKDString("结账时间", "016003000000087", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FStationNumber", new LocaleValue(ResManager.LoadKDString("工作站", "016003000000090", Kingdee.BOS.Resource.SubSystemType.FORM)));
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("结账金额", "016003000000084", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FActualAmt", new LocaleValue(ResManager.LoadKDString("客付金额", "016003000000102", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016003000000098", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("开票金额", "016032000000625", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FIncome", new LocaleValue(ResManager.LoadKDString("收入净额", "016003000000103", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016003000000104", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBusinessAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016003000000105", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNoBusinessAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016003000000106", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            // The settlement-method column group is added only when there are settlement types.
            // Each child key is the type's FColName, which is the same alias the pivot query gives
            // that type's amount.
            if (objCell.Count > 0)
            {
                ListHeader headerRc = header.AddChild();
                headerRc.Caption = new LocaleValue(ResManager.LoadKDString("结算方式 ", "016003000000107", Kingdee.BOS.Resource.SubSystemType.FORM));
                for (int i = 0; i < objCell.Count; i++)
                {
                    headerRc.AddChild(objCell[i]["FColName"].ToString(), new LocaleValue(objCell[i]["FName"].ToString()), SqlStorageType.SqlDecimal, true);
                }
                // FTotal sits inside the settlement group. In SQL it is the same
                // debit-minus-credit sum as FIncome, so it totals all settlement lines of the
                // bill.
                headerRc.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016003000000108", Kingdee.BOS.Resource.SubSystemType.FORM)), SqlStorageType.SqlDecimal, true);
            }
            return header;
        }

        #region 私有方法
        /// <summary>
        /// Holds the ORDER BY list used for the row-number column. It is rebuilt on each run,
        /// starting from FSUMSORT.
        /// </summary>
        private string sumOrderby = string.Empty;
        //全局临时表名
        private string tempStatusTable = string.Empty;//状态记录临时表
        private string tOrderTable = string.Empty;//订单表
        private string tReciveTable = string.Empty;//接收单表
        private string tInStockTable = string.Empty;//入库单表
        private string tReturnTable = string.Empty;//退货单表
        private string tFilterOrderTable = string.Empty;//符合条件的订单临时表
        private string tSummaryTable = string.Empty;//最终合计临时表信息
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();

        Kingdee.BOS.Contracts.IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

        /// <summary>
        /// 执行报表数据SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole script is sent as one SqlObject with no parameters. The intermediate
            // tables are therefore created, joined and dropped within a single batch execution.
            List<SqlObject> lstRptSql = new List<SqlObject>();
            StringBuilder rptSql = new StringBuilder();
            rptSql.AppendLine(GetRptDataSql(tableName, filter));
            lstRptSql.Add(new SqlObject(rptSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, lstRptSql);
        }

        protected void CreateDataTable()
        {
            // Each call asks the database service for a fresh temporary table name: tmpRptTbl for
            // the joined result, A for the settlement pivot and B for the bill totals.
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(Context);
            tmpRptTblA = service.CreateTemporaryTableName(Context);
            tmpRptTblB = service.CreateTemporaryTableName(Context);
        }

        protected string GetRptDataSql(String tableName, IRptParams filter)
        {
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;

            DateTime _BeginDate = Convert.ToDateTime(GetDataByKey(filterCustom, "FBeginDate"));
            // Both dates are formatted as yyyy-MM-dd only for selecting the split POS tables that
            // cover the chosen range.
            string billD = _BeginDate.ToString("yyyy-MM-dd");
            string endD = Convert.ToDateTime(GetDataByKey(filterCustom, "FEndDate")).ToString("yyyy-MM-dd");
            // The returned text is placed where a table name goes in the queries below, under the
            // aliases b (bills), bs (bill states) and bb (bill balances).
            string splitPOSBillTableName = SysReportBaseServiceExt.GetSplitTableSQL(Context, "POS_Bill", billD, endD);
            string splitPOSBillStateTableName = SysReportBaseServiceExt.GetSplitTableSQL(Context, "POS_BillState", billD, endD);
            string splitPOSBillBalanceTableName = SysReportBaseServiceExt.GetSplitTableSQL(Context, "POS_BillBalance", billD, endD);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/");

            #region 结算方式明细SQL
        // Part A pivots balance lines into one amount column per settlement type. Bills are
        // grouped by the same keys as part B, so the two result sets can be joined row to row.
        strSql.AppendLine("select ");
            strSql.AppendLine("org.FORGID  as FORGID,--组织ID, ");
            strSql.AppendLine("orgl.FNAME  as FOrgName,--组织名称,");
            strSql.AppendLine("ee.FNUMBER  as FCashierNumber,--收银员编号,");
            strSql.AppendLine("ee.FNAME  as FCashierName,--收银员名称,");
            strSql.AppendLine("b.shopday as FBusinessDate,--营业日期,");
            strSql.AppendLine("T.FTimePeriodName as FPeriod,--时段,");
            // Pads the stream ID to five digits. For example, 42 becomes 100042, its char(6) form
            // is '100042', and taking five characters from position 2 gives '00042'. This holds
            // for IDs below 100000.
            strSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,--账单编号,");
            strSql.AppendLine("f.FNUMBER as FFloorNumber,--楼层编码,");
            strSql.AppendLine("fl.FNAME as FFloorName,--楼层名称,");
            strSql.AppendLine("b.roomno as FRoomNumber,--房台编码,");
            strSql.AppendLine("rl.FNAME as FRoomName,--房台名称,");
            strSql.AppendLine("bs.donetime as FDoneTime,--结账时间,");
            // A missing station becomes an empty string, so the plain equality on FStationNumber
            // in the final join still matches rows that have no station.
            strSql.AppendLine("isnull(s.FNumber,'') as FStationNumber--工作站编号,");


            for (int i = 0; i < objCell.Count; i++)
            {
                // For each settlement type, only balance lines whose BlncType equals that type's
                // number add their debit minus credit; lines of other types yield NULL, which SUM
                // ignores. If a bill has cash lines of debit 100 and credit 20 and one card line
                // of debit 50, the cash column is 80 and the card column is 50. A type with no
                // lines gives 0 through isnull.
                strSql.AppendLine(string.Format(", isnull(sum(case bb.BlncType when '{0}' then  bb.debit - bb.credit end),0) as {1} ", objCell[i]["FNumber"].ToString(), objCell[i]["FColName"].ToString()));
            }
            // SELECT INTO creates tmpRptTblA. This would fail if the table already existed, which
            // is why the batch drops it at the end.
            strSql.AppendLine(string.Format("into {0}", tmpRptTblA));
            strSql.AppendLine(string.Format("from {0} b ", splitPOSBillTableName));
            strSql.AppendLine("left join T_ORG_ORGANIZATIONS org with (nolock) on org.FORGID =b.FSHOPID ");
           strSql.AppendLine( string.Format(" left join T_ORG_ORGANIZATIONS_L orgl with (nolock) on org.FORGID =orgl.FORGID and orgl.FLocaleID = {0} ", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_ROOMS r with (nolock) on r.FNUMBER =b.ROOMNO AND R.FUSEORGID = B.FSHOPID ");
           strSql.AppendLine(string.Format(" left join POS_ROOMS_L rl with (nolock) on rl.FID =r.FID and rl.FlocaleID = {0}  ", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_FLOOR f with (nolock) on f.FNUMBER =r.FLOORNO AND F.FUSEORGID = R.FUSEORGID  ");
            strSql.AppendLine(string.Format(" LEFT JOIN POS_FLOOR_L fl with (nolock) on fl.FID =f.FID and fl.FlocaleID = {0}  ", Context.UserLocale.LCID.ToString()));


            // Only bill state rows with billstate 49 are joined. For any other state, the bs
            // columns stay NULL, and so do the bill number, done time and station derived from
            // them.
            strSql.AppendLine(string.Format("left join {0} bs on b.billstateid = bs.billstateid and b.fshopid = bs.fshopid and bs.billstate = 49", splitPOSBillStateTableName));
            // The done time's time-of-day text (style 108, hh:mm:ss) is compared with each shop
            // period's start and end to find the period name and number. The period filter in
            // GetWhere depends on this T alias.
            strSql.AppendLine(string.Format( "LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A with (nolock) LEFT JOIN POS_SHOPPERIOD_L AL with (nolock) ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_StationMacIP s with (nolock) ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            strSql.AppendLine("left JOIN POS_StationMacIP_L sl with (nolock) on s.FID=sl.FID ");

            // Each remaining balance line of the bill joins separately, which is what lets the
            // CASE sums above split amounts by type; lines of type BAMT are left out.
            strSql.AppendLine(string.Format("left join {0} bb on b.billid = bb.billid and b.fshopid = bb.fshopid and bb.blnctype<>'BAMT'", splitPOSBillBalanceTableName));

            // No invoice column is selected in part A. The join is still needed because the
            // invoice-state conditions in the filter refer to bi.BillID.
            strSql.AppendLine("left join POS_BillInvoice bi with (nolock) on b.fshopid=bi.fshopid and b.billid=bi.billid  ");
            strSql.AppendLine("left join T_SEC_USER ee with (nolock) ON B.CashEmpID = ee.FUSERID");

            strSql.AppendLine("left join T_SEC_USERORG EO with (nolock) ON ee.FUSERID = EO.FUSERID AND b.fshopid = EO.FORGID ");

            // Revoked bills are excluded before the filter is applied.
            strSql.AppendLine("where b.isrevoked = 0 ");

            // The same filter text is spliced into parts A and B. Every alias it may use (b, bs,
            // bb, bi, T, s, sl, f, fl, r, rl, org, orgl, ee) must therefore exist in both queries.
            strSql.AppendLine(string.Format(" and {0} ", filter.FilterParameter.QuickFilterString));

            // These group keys are identical in both parts. The final join compares the matching
            // columns to pair each pivot row with its bill totals.
            strSql.AppendLine(" Group by  org.FORGID  ,orgl.FNAME, ee.FNUMBER, ee.FNAME, b.shopday , T.FTimePeriodName,  bs.streamID, f.FNUMBER, fl.FNAME , b.roomno, rl.FNAME, bs.donetime , s.FNumber");


            #endregion

            #region 账单表SQL
            // Part B computes the bill-level amounts: bill amount, paid and change, net income,
            // cash, invoice, and business and non-business totals.
            strSql.AppendLine("select  ");

            strSql.AppendLine("org.FORGID  as FORGID,--组织ID,  ");
            strSql.AppendLine("orgl.FNAME  as FOrgName,--组织名称, ");
            strSql.AppendLine("ee.FNUMBER  as FCashierNumber,--收银员编号, ");
            strSql.AppendLine("ee.FNAME  as FCashierName,--收银员名称, ");
            strSql.AppendLine("b.shopday as FBusinessDate,--营业日期, ");
            strSql.AppendLine("T.FTimePeriodName as FPeriod,--时段, ");
            strSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,--账单编号, ");
            strSql.AppendLine("f.FNUMBER as FFloorNumber,--楼层编码, ");
            strSql.AppendLine("fl.FNAME as FFloorName,--楼层名称, ");
            strSql.AppendLine("b.roomno as FRoomNumber,--房台编码, ");
            strSql.AppendLine("rl.FNAME as FRoomName,--房台名称, ");
            strSql.AppendLine("bs.donetime as FDoneTime,--结账时间, ");
            strSql.AppendLine("isnull(s.FNumber,'') as FStationNumber,--工作站编号, ");
            strSql.AppendLine("isnull(sum(bs.billamt),0) as FBillAmt,--账单金额, ");
            // Debit is the amount the customer paid and credit is the change returned, so FIncome
            // is the paid amount minus the change. For example, a payment of 120 with 20 change
            // gives 100.
            strSql.AppendLine("isnull(sum(bb.debit),0)  as  FActualAmt,--实收金额,   ");
            strSql.AppendLine("isnull(sum(bb.credit),0) As FCredit,-- 找赎, ");
            strSql.AppendLine("isnull(sum(bb.debit-bb.credit),0) as FIncome,-- 收入净额, ");
            strSql.AppendLine("isnull(sum(Cash.CashAmt),0) as  FCashAmt,--现金净额, ");
            strSql.AppendLine("isnull(sum(invamt),0) AS FInvAmt,--发票金额, ");
            strSql.AppendLine("isnull(sum(bb.debit-bb.credit),0)  as FTotal,--结算方式合计 ");
            strSql.AppendLine("isnull(sum(ba.FBusinessAmt),0) as  FBusinessAmt, --营收总额 ");
            strSql.AppendLine("isnull(sum(nba.FNoBusinessAmt),0) as  FNoBusinessAmt --非营收总额 ");
            strSql.AppendLine(string.Format("into {0}", tmpRptTblB));
            strSql.AppendLine(string.Format("from {0} b ", splitPOSBillTableName));
            strSql.AppendLine("left join T_ORG_ORGANIZATIONS org with (nolock) on org.FORGID =b.FSHOPID  ");

            strSql.AppendLine( string.Format(" left join T_ORG_ORGANIZATIONS_L orgl with (nolock) on org.FORGID =orgl.FORGID and orgl.FLocaleID = {0} ", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_ROOMS r with (nolock) on r.FNUMBER =b.ROOMNO AND R.FUSEORGID = B.FSHOPID  ");
            strSql.AppendLine(string.Format(" LEFT JOIN POS_ROOMS_L rl with (nolock) on rl.FID =r.FID and rl.FlocaleID = {0}  ", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_FLOOR f with (nolock) on f.FNUMBER =r.FLOORNO AND F.FUSEORGID = R.FUSEORGID   ");
            strSql.AppendLine(string.Format(" LEFT JOIN POS_FLOOR_L fl with (nolock) on fl.FID =f.FID and fl.FlocaleID = {0}  ", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine(string.Format("left join {0} bs on b.billstateid = bs.billstateid and b.fshopid = bs.fshopid and bs.billstate = 49 ", splitPOSBillStateTableName));

            strSql.AppendLine(string.Format( "LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A with (nolock) LEFT JOIN POS_SHOPPERIOD_L AL with (nolock) ON A.FID=AL.FID AND AL.FLocaleID={0}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId", Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("left join POS_StationMacIP s with (nolock) ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID  ");
            strSql.AppendLine("left JOIN POS_StationMacIP_L sl with (nolock) on s.FID=sl.FID ");
            // Balances are summed per bill and shop before joining, so each bill joins at most one
            // bb row. The bill amount and the other per-bill sums are therefore not repeated once
            // per balance line.
            strSql.AppendLine("left join  (SELECT BILLID,FSHOPID,SUM(credit) credit ,SUM(debit) debit FROM  V_Pos_sum_billbalance with (nolock) GROUP BY BILLID,FSHOPID) bb on b.billid = bb.billid and b.fshopid = bb.fshopid  ");
            strSql.AppendLine("left join T_SEC_USER ee with (nolock) ON B.CashEmpID = ee.FUSERID ");
            strSql.AppendLine("left join T_SEC_USERORG EO with (nolock) ON ee.FUSERID = EO.FUSERID AND b.fshopid = EO.FORGID  ");


     
            // Cash, business and non-business amounts come from per-bill views that are joined on
            // shop and bill ID in the same way.
            strSql.AppendLine("left join V_Pos_sum_Cash cash with (nolock) on b.BillID=cash.BillID and b.FShopID=cash.FShopID");
            strSql.AppendLine("left join POS_BillInvoice bi with (nolock) on b.fshopid=bi.fshopid and b.billid=bi.billid  ");
            strSql.AppendLine("left join V_Pos_sum_BusinessAmt ba with (nolock) on ba.FShopID=b.FShopID and ba.BillID=b.BillID ");
            strSql.AppendLine("left join V_Pos_sum_NoBusinessAmt nba with (nolock) on nba.FShopID=b.FShopID and nba.BillID=b.BillID ");
            strSql.AppendLine("where b.isrevoked = 0 ");
            // The filter is repeated here so that part B covers the same bills as part A.
            strSql.AppendLine(string.Format(" and {0} ", filter.FilterParameter.QuickFilterString));
            strSql.AppendLine("Group by  org.FORGID  ,orgl.FNAME, ee.FNUMBER, ee.FNAME, b.shopday , T.FTimePeriodName,  bs.streamID, f.FNUMBER, fl.FNAME , b.roomno, rl.FNAME, bs.donetime , s.FNumber");


            #endregion
            #region 所有表汇总
            // Starts from part A and attaches part B's amounts. The nullable keys are wrapped in
            // isnull so that NULL cashier, period or bill number values on both sides still count
            // as equal.
            strSql.AppendLine(" select a.*,b.FBillAmt,b.FActualAmt,b.FCredit,FIncome,FCashAmt,b.FInvAmt,b.FTotal,b.FBusinessAmt,b.FNoBusinessAmt, ");
            // The decimal columns are fixed at 2. FSUMSORT is the constant 0 and always leads the
            // row ordering.
            strSql.AppendLine(" 2 AS FPriceDecimal, ");
            strSql.AppendLine(" 2 AS FAmountDecimal, ");
            strSql.AppendLine(" 2 AS FQtyDecimal, ");
            strSql.AppendLine(" 0 AS FSUMSORT");
            strSql.AppendLine(string.Format("into {0}", tmpRptTbl));
            strSql.AppendLine(string.Format("from {0} a", tmpRptTblA));
            strSql.AppendLine(string.Format("left join {0} b on b.FORGID = a.FORGID and isnull(b.FCashierNumber,'') = isnull(a.FCashierNumber,'') and b.FRoomNumber = a.FRoomNumber and b.FStationNumber = a.FStationNumber and  b.FBusinessDate = a.FBusinessDate and isnull(b.FPeriod,'') = isnull(a.FPeriod,'') and isnull(b.FBillNumber,'') = isnull(a.FBillNumber,'')", tmpRptTblB));
            #endregion
            sumOrderby = " FSUMSORT";//排序规则

            if (filter.FilterParameter.SortString.Length > 0)
            {
                // For example, a SortString of FBillAmt DESC gives " FSUMSORT,FBillAmt DESC", and
                // the row-number column below becomes ROW_NUMBER() OVER(ORDER BY FSUMSORT,FBillAmt
                // DESC).
                sumOrderby = string.Format("{0},{1}", sumOrderby, filter.FilterParameter.SortString); //用户升降序规则
            }
            // 生成带序列的KSQL
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // This column list is the contract with GetReportHeaders. FORGID is dropped here
            // because the header shows only the organization name.
            strSql.AppendLine(" SELECT FOrgName,FCashierNumber,FCashierName,FBusinessDate,FPeriod,FBillNumber,FFloorNumber,FFloorName,FRoomNumber,FRoomName,FDoneTime,FStationNumber,FBillAmt,FActualAmt,FCredit,FIncome,FCashAmt,FInvAmt,FTotal,FBusinessAmt,FNoBusinessAmt, ");
            for (int i = 0; i < objCell.Count; i++)
            {
                // The settlement columns follow in objCell order. Each one ends with a comma so
                // the decimal columns can follow directly.
                strSql.AppendLine(string.Format("{0}, ", objCell[i]["FColName"].ToString()));
            }
            strSql.AppendLine(" FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // The framework-supplied tableName receives the final rows, copied from the joined
            // intermediate table.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            strSql.AppendLine(string.Format(" {0}", orderBy));
            // All three intermediate tables are dropped at the end of the same batch, so the names
            // from CreateDataTable can be created again on the next run.
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTbl));
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblA));
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblB));

            return strSql.ToString();
        }

        /// <summary>
        /// Builds the WHERE text from the custom filter when there is no parent report. It starts
        /// with the organization test, and each later condition is added with AND.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            FilterParameter FilterParameter = filter.GetParentReportFilter();
            string ydepid = GetDataByKey(filterCustom, "FOrgId");
            if (ydepid.Length > 0)
            {
                // The selected organization IDs are split on commas and kept only if they parse as
                // integers.
                strSql.AppendLine(string.Format(" b.FShopID IN ({0})", ToIdList(filterCustom["FOrgId"].ToString())));
            }
            else
            {
                // With no organization chosen, this always-false condition makes the report return
                // no rows.
                strSql.AppendLine(" 1<>1");
            }

            // A date condition is added only when the stored value is neither null nor the text
            // "0".
            if (filterCustom["FBeginDate"] != null && filterCustom["FBeginDate"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(filterCustom, "FBeginDate"))));
            }

            if (filterCustom["FEndDate"] != null && filterCustom["FEndDate"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(filterCustom, "FEndDate"))));
            }

            #region 账单编号
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginBillNumber")))
            {
                // The typed bill number is compared with the same five-digit padded stream
                // expression used in the SELECT. Single quotes in the value are doubled.
                strSql.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) = '{0}'", GetDataByKey(filterCustom, "FBeginBillNumber").ToString().Replace("'", "''")));
            }
            #endregion

            #region 收银员
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginCashierId")))
            {
                // The third argument names the number property read from each selected item. It
                // differs by item type and is passed exactly as written. A condition is appended
                // only when the helper returns a non-empty list.
                string strWhere = GetNumberByKey(filterCustom, "FBeginCashierId", "FNUMBER");

                if (strWhere != "")
                {
                    strSql.AppendLine(string.Format(" AND ee.FNumber in ({0}) ", strWhere));
                }
            }
            #endregion

            #region 市段
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginPeriodId")))
            {
                string strWhere = GetNumberByKey(filterCustom, "FBeginPeriodId", "number");

                if (strWhere != "")
                {
                    // This condition needs the T period join, which depends on the bill state's
                    // done time.
                    strSql.AppendLine(string.Format(" AND T.FTimePeriodNo in ({0}) ", strWhere));
                }
            }
            #endregion

            #region 楼层
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginFloorId")))
            {
                string strWhere = GetNumberByKey(filterCustom, "FBeginFloorId", "number");

                if (strWhere != "")
                {
                    strSql.AppendLine(string.Format(" AND f.FNumber in ({0}) ", strWhere));
                }
            }
            #endregion

            #region 房台
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginRoomId")))
            {
                string strWhere = GetNumberByKey(filterCustom, "FBeginRoomId", "number");

                if (strWhere != "")
                {
                    // Rooms are matched on the bill's own room number, so this condition does not
                    // depend on the room join.
                    strSql.AppendLine(string.Format(" AND b.RoomNo in ({0}) ", strWhere));
                }
            }
            #endregion

            #region 工作站
            if (!string.IsNullOrEmpty(GetDataByKey(filterCustom, "FBeginStationId")))
            {
                string strWhere = GetNumberByKey(filterCustom, "FBeginStationId", "NUMBER");

                if (strWhere != "")
                {
                    strSql.AppendLine(string.Format(" AND s.FNUMBER in ({0}) ", strWhere));
                }
            }
            #endregion

            #region 取发票状态
            // An invoice state of 1 keeps bills that have no invoice row, and 2 keeps bills that
            // have one. Any other value adds no invoice condition.
            if (filterCustom["FInvState"].ToString().ToUpper() == "1")
            {
                strSql.AppendLine(" AND bi.BillID is null  ");
            }
            else if (filterCustom["FInvState"].ToString().ToUpper() == "2")
            {
                strSql.AppendLine(" AND bi.BillID is not null  ");
            }
            #endregion

            // QuickFilterString is cleared here, and the caller then assigns the combined result
            // to it.
            filter.FilterParameter.QuickFilterString = "";
            return strSql.ToString();

        }

        /// <summary>
        /// Turns a comma-separated ID list into digits only. For example, "100001, abc ,100002"
        /// becomes "100001,100002". When nothing parses, it returns "0", so IN (0) stays valid SQL
        /// and matches no real organization.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> parts = new List<string>();
            foreach (string part in ids.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    parts.Add(id.ToString());
                }
            }
            return parts.Count > 0 ? string.Join(",", parts.ToArray()) : "0";
        }

        /// <summary>
        /// Rewrites the parent report's quick filter from field keys to the SQL aliases used here.
        /// It returns an empty string when there is no parent filter.
        /// </summary>
        private string FilterWhere(IRptParams filter)
        {
            string whereSql = "";
            FilterParameter FilterParameter = filter.GetParentReportFilter();
            if (FilterParameter != null)
            {
                whereSql = FilterParameter.QuickFilterString;

                // string.Replace works on case-sensitive substrings, so a key is rewritten only
                // where it appears with exactly this casing, including inside longer words.
                whereSql = whereSql.Replace("FShopID", "b.FShopID");
                whereSql = whereSql.Replace("FShopDay", "b.SHOPDAY");

                whereSql = whereSql.Replace("FOrgNumber", "org.FNUMBER");
                whereSql = whereSql.Replace("FOrgNo", "org.FNUMBER");
                whereSql = whereSql.Replace("FOrgName", "orgl.FNAME");


                whereSql = whereSql.Replace("FCashierNumber", "ee.FNUMBER");
                whereSql = whereSql.Replace("FCashierNo", "ee.FNumber");
                whereSql = whereSql.Replace("FCashierName", "ee.FNAME");


                // The order of these replacements matters. FPeriodNumber = '01' first becomes
                // FTimePeriodNo = '01', and the next line turns that into T.FTimePeriodNo = '01'.
                whereSql = whereSql.Replace("FPeriodNumber", "FTimePeriodNo");
                whereSql = whereSql.Replace("FTimePeriodNo", "T.FTimePeriodNo");
                whereSql = whereSql.Replace("FPeriodName", "T.FTimePeriodName");
                // The bill number is mapped to the same padded stream expression used in the
                // SELECT, because there is no stored bill number column.
                whereSql = whereSql.Replace("FBillNumber", "substring(convert(char(6),100000 + bs.streamID),2,5)");


                whereSql = whereSql.Replace("FFloorNumber", "f.FNUMBER");
                whereSql = whereSql.Replace("FFloorNO", "f.FNumber");

                whereSql = whereSql.Replace("FFloorName", "fl.FNAME");

                whereSql = whereSql.Replace("FRoomNumber", "r.FNUMBER");
                whereSql = whereSql.Replace("FRoomNO", "b.RoomNo");

                whereSql = whereSql.Replace("FRoomName", "rl.FNAME");


                whereSql = whereSql.Replace("FStationNumber", "s.FNUMBER");
                whereSql = whereSql.Replace("FStationNo", "s.FNUMBER");
                whereSql = whereSql.Replace("FStationName", "sl.FNAME");


                whereSql = whereSql.Replace("FBillAmt", "bs.billamt");

                whereSql = whereSql.Replace("FDebitAmt", "bb.debit");
                whereSql = whereSql.Replace("FCreditAmt", "bb.credit");
                whereSql = whereSql.Replace("FInvAmt", "isnull(invamt,0)");
                // Both the "in (1)" and "= N'1'" forms of the invoice state are translated into a
                // test on the invoice join.
                whereSql = whereSql.Replace("FInvState in (1)", "bi.BillID is null");
                whereSql = whereSql.Replace("FInvState in (2)", "bi.BillID is not null");

                whereSql = whereSql.Replace("FInvState = N'1'", "bi.BillID is null");
                whereSql = whereSql.Replace("FInvState = N'2'", "bi.BillID is not null");
            }
            return whereSql;
        }

        /// <summary>
        /// Translates the advanced filter string to SQL aliases in the same way as FilterWhere. It
        /// covers a smaller set of keys and maps the period number straight to T.FTimePeriodNo.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string whereSql = "";
            whereSql = filter.FilterParameter.FilterString.Trim();

            whereSql = whereSql.Replace("FOrgNumber", "org.FNUMBER");
            whereSql = whereSql.Replace("FOrgName", "orgl.FNAME");


            whereSql = whereSql.Replace("FCashierNumber", "ee.FNUMBER");
            whereSql = whereSql.Replace("FCashierName", "ee.FNAME");


            whereSql = whereSql.Replace("FPeriodNumber", "T.FTimePeriodNo");
            whereSql = whereSql.Replace("FPeriodName", "T.FTimePeriodName");
            whereSql = whereSql.Replace("FBillNumber", "substring(convert(char(6),100000 + bs.streamID),2,5)");

            whereSql = whereSql.Replace("FFloorNumber", "f.FNUMBER");
            whereSql = whereSql.Replace("FFloorName", "fl.FNAME");

            whereSql = whereSql.Replace("FRoomNumber", "r.FNUMBER");
            whereSql = whereSql.Replace("FRoomName", "rl.FNAME");


            whereSql = whereSql.Replace("FStationNumber", "s.FNUMBER");
            whereSql = whereSql.Replace("FStationName", "sl.FNAME");


            // An invoice state of 0 becomes 1=1, so that choice keeps every bill.
            whereSql = whereSql.Replace("FInvState = N'0'", "1=1");
            whereSql = whereSql.Replace("FInvState = N'1'", "bi.BillID is null");
            whereSql = whereSql.Replace("FInvState = N'2'", "bi.BillID is not null");

            // The " AND " prefix is added only when a condition remains, so the result can follow
            // GetWhere's text directly.
            if (whereSql != "")
            {
                whereSql = " AND " + whereSql;
            }
            return whereSql;


        }
        #endregion

        /// <summary>
        /// Lists the nine fixed amount columns and then one column per settlement type in objCell
        /// order. These names match the header keys and SQL columns, so the group totals line up
        /// with the displayed amounts.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            //合计字段
            SummaryField sf = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FActualAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FCredit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FIncome", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FCashAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FInvAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FTotal", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);
            //合计字段
            sf = new SummaryField("FNoBusinessAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(sf);

            for (int i = 0; i < objCell.Count; i++)
            {
                sf = new SummaryField(objCell[i]["FColName"].ToString(), Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                lstSummaryField.Add(sf);
            }

            return lstSummaryField;
        }
    }
}
