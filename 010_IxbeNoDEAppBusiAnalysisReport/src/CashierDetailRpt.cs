/*
 * Builds a cashier detail report of point-of-sale bills, with fixed amount columns plus one amount
 * column for each settlement row in objCell. Initialize reserves three temporary table names.
 * BuilderReportSqlAndTempTable then sets the WHERE text, either from a parent report row on
 * drill-down or from GetWhere and getAdvancedWhere, and SetRptData runs the script that
 * GetRptDataSql writes. That script fills tmpRptTblA with per-settlement-type sums and tmpRptTblB
 * with bill totals, joins the two into tmpRptTbl, and numbers the rows into the framework's table.
 * Headers, SQL and summary fields each loop over objCell, so the FColName keys must agree across
 * all three.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Enu_SummaryType = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 收银员明细报表报表服务端插件
    /// </summary>
    [Description("收银员明细报表服务端插件")]
    public class CashierDetailRpt : CashierSummaryRptCommon
    {
        #region 变量参数
        bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        /// <summary>
        /// Sort list behind the FIDENTITYID row number; GetRptDataSql resets it to FSUMSORT on
        /// every build and then appends the user's sort string.
        /// </summary>
        string sumOrderby = string.Empty;
        string tempStatusTable = string.Empty;
        string tOrderTable = string.Empty;
        string tReciveTable = string.Empty;
        string tInStockTable = string.Empty;
        string tReturnTable = string.Empty;
        string tFilterOrderTable = string.Empty;
        string tSummaryTable = string.Empty;
        string orderBy;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();

        StringBuilder sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// Starts at 0 and is set to 1 by BuilderReportSqlAndTempTable when the report is opened
        /// from a parent report row.
        /// </summary>
        private int flag = 0;

        #endregion
        #region 插件基类事件
        /// <summary>
        /// 插件初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("收银员明细报表","016003000000100",SubSystemType.SCM), this.Context.UserLocale.LCID); 
            //首次加载报表时，默认不查询演示数据
            this.ReportProperty.SimpleAllCols = false;

            //开启分组汇总行
            this.ReportProperty.IsGroupSummary = true;

            // Called during Initialize, so it has already run before any header, SQL or summary
            // list is built.
            GetSettleType();
            //调用精度通用方法
            this.SetDecimalControl();
            //创建临时表
            this.CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// 设置报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject para = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            // An empty FOrgId means the filter has not been run yet, so an empty title set is
            // returned rather than titles built from blank values.
            if (GetDataByKey(para, "FOrgId").Length == 0)//没有点击通用过滤器列表的查询按钮,不显示过滤条件,避免未取数导致标题都是空的
                return title;
            if (GetDataByKey(para, "FOrgId").Length > 0)
            {
                filter.GetParentReportFilter();
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(para, "FBeginDate")).ToShortDateString());
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(para, "FEndDate")).ToShortDateString());
                // Each range title is built from the begin and end objects of one filter pair,
                // read straight from the custom filter.
                title.AddTitle("FPeriodScope", GetTitleScrope(para["FBeginPeriodId"] as DynamicObject, para["FEndPeriodId"] as DynamicObject));
                title.AddTitle("FFloorScope", GetTitleScrope(para["FBeginFloorId"] as DynamicObject, para["FEndFloorId"] as DynamicObject));
                title.AddTitle("FRoomScope", GetTitleScrope(para["FBeginRoomId"] as DynamicObject, para["FEndRoomId"] as DynamicObject));
                title.AddTitle("FCashierScope", GetTitleScropeUser(para["FBeginCashierId"] as DynamicObject, para["FEndCashierId"] as DynamicObject));
                title.AddTitle("FStationScope", GetTitleScrope(para["FBeginStationId"] as DynamicObject, para["FEndStationId"] as DynamicObject));
                title.AddTitle("FBillNumber", GetTitleScropeStr(GetDataByKey(para, "FBeginBillNumber").ToString(), GetDataByKey(para, "FEndBillNumber").ToString()));
                // FBillStatus is passed as its raw string code, the same code GetWhere reads to
                // decide the invoice filter.
                title.AddTitle("FBillStatus", GetTitleInvStatus(para["FBillStatus"].ToString()));
            }
            return title;
        }

        /// <summary>
        /// 组织查询SQL语句
        /// </summary>
        /// <param name="filter">报表过滤参数</param>
        /// <returns></returns>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // A non-null parent filter means this report was opened by drilling down from a row of
            // another report.
            var parentFilter = filter.GetParentReportFilter();
            
            if (parentFilter != null)
            {
                // Taking over the parent's custom filter means the titles show the parent's
                // selection.
                filter.FilterParameter.CustomFilter = parentFilter.CustomFilter;
                
                var row = filter.GetParentReportCurrentRow();
                // The clicked row narrows the parent's filter to one shop and one cashier, and
                // empty values become IS NULL tests; a row with FOrgID 100001 and FCashierNumber
                // C01 adds And b.FShopID = 100001 and ee.FNumber = 'C01'.
                filter.FilterParameter.QuickFilterString = string.Format(" {0} And {1} and {2} ",
                     parentFilter.QuickFilterString,
                     (row["FOrgID"].ToString()=="")?" b.FShopID is null ":string.Format(" b.FShopID = {0}", row["FOrgID"]),
                     (row["FCashierNumber"].ToString() == "") ? " ee.FNumber is null " : string.Format(" ee.FNumber = '{0}' ", row["FCashierNumber"].ToString().Replace("'", "''")));

                // Clears the custom parameters carried with the drill-down request before the SQL
                // is built.
                filter.CustomParams.Clear();
                flag = 1;
            }
            else
            {
                // Outside a drill-down, the WHERE text is rebuilt from the custom filter fields
                // and the advanced filter. It is placed right after b.isrevoked = 0, which is why
                // each part starts with AND.
                filter.FilterParameter.QuickFilterString= ContactString(GetWhere(filter), getAdvancedWhere(filter));
            }

            SetRptData(tableName, filter);
            return;
        }
        public override void CloseReport()
        {
            base.CloseReport();
        }
        public override void CloseReportInstance()
        {
            // Drops the temporary tables before the base cleanup runs; GetRptDataSql also drops
            // its three tables at the end of each batch.
            DropTmpTbl();
            base.CloseReportInstance();
        }
        /// <summary>
        /// 设置报表表头
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys match the aliases that the final SELECT of GetRptDataSql writes into the
            // report table.
            ReportHeader header = new ReportHeader();
            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织","016003000000029",SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FCashierNumber", new LocaleValue(ResManager.LoadKDString("收银员编码", "016003000000088", SubSystemType.SCM)));
            header.AddChild("FCashierName", new LocaleValue(ResManager.LoadKDString("收银员名称", "016003000000089", SubSystemType.SCM)));
            header.AddChild("FBusinessDate", new LocaleValue(ResManager.LoadKDString("营业日期","016003000000030",SubSystemType.SCM)), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FPeriod", new LocaleValue(ResManager.LoadKDString("时段", "016003000000101", SubSystemType.SCM)));
            header.AddChild("FBillNumber", new LocaleValue(ResManager.LoadKDString("账单编号", "016003000000060", SubSystemType.SCM)));
            header.AddChild("FFloorNumber", new LocaleValue(ResManager.LoadKDString("楼层编码", "016003000000061", SubSystemType.SCM)));
            header.AddChild("FFloorName", new LocaleValue(ResManager.LoadKDString("楼层名称", "016003000000062", SubSystemType.SCM)));
            header.AddChild("FRoomNumber", new LocaleValue(ResManager.LoadKDString("房台编码", "016003000000063", SubSystemType.SCM)));
            header.AddChild("FRoomName", new LocaleValue(ResManager.LoadKDString("房台名称","016003000000064",SubSystemType.SCM)));
            header.AddChild("FDoneTime", new LocaleValue(ResManager.LoadKDString("结账时间", "016003000000087", SubSystemType.SCM)));
            header.AddChild("FStationNumber", new LocaleValue(ResManager.LoadKDString("工作站编号", "016003000000090", SubSystemType.SCM)));
            header.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("账单金额", "016003000000084", SubSystemType.SCM)),SqlStorageType.SqlDecimal,true);
            header.AddChild("FActualAmt", new LocaleValue(ResManager.LoadKDString("实收金额", "016003000000102", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCredit", new LocaleValue(ResManager.LoadKDString("找赎", "016003000000098", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FIncome", new LocaleValue(ResManager.LoadKDString("收入净额", "016003000000103", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016003000000104", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016003000000085", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBusinessAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016003000000105", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            header.AddChild("FNoBusinessAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016003000000106", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);


            //动态列
            if (objCell.Count > 0)
            {
                // The settlement group is added only when objCell has rows. Each child uses
                // FColName as its key, the same alias GetRptDataSql gives the per-type sum, and
                // FName as its caption. FTotal therefore appears only inside this group.
                var Group = header.AddChild();
                Group.Caption = new LocaleValue(ResManager.LoadKDString("结算方式 ", "016003000000107", SubSystemType.SCM));

                for (int i = 0; i < objCell.Count; i++)
                {
                    Group.AddChild(objCell[i]["FColName"].ToString(), new LocaleValue(objCell[i]["FName"].ToString()), SqlStorageType.SqlDecimal, true);
                }
                Group.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("结算方式合计", "016003000000108", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            }
            return header;
        }


        /// <summary>
        /// 执行Sql语句批处理
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder querySql = new StringBuilder();
            // GetRptDataSql returns one script made of several SELECT INTO and DROP TABLE
            // statements. It runs as a single batch with no parameters, so every value is already
            // embedded in the text.
            querySql.AppendLine(GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(querySql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, list);
        }


        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();

            // Three names are reserved for each instance: tmpRptTblA for per-settlement-type sums,
            // tmpRptTblB for bill totals and tmpRptTbl for their join. GetRptDataSql creates the
            // tables with SELECT INTO and drops them at the end of the batch, so the same names
            // can be used again on the next query.
            this.tmpRptTbl = service.CreateTemporaryTableName(Context);

            this.tmpRptTblA = service.CreateTemporaryTableName(Context);

            this.tmpRptTblB = service.CreateTemporaryTableName(Context);
        }


        /// <summary>
        /// 创建取数SQL
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject para = filter.FilterParameter.CustomFilter;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/*dialect*/");
            sb.AppendLine("select ");
            sb.AppendLine("org.FORGID  as FORGID,--组织ID, ");
            sb.AppendLine("orgl.FNAME  as FOrgName,--组织名称,");
            sb.AppendLine("ee.FNUMBER  as FCashierNumber,--收银员编号,");
            sb.AppendLine("ee.FNAME  as FCashierName,--收银员名称,");
            sb.AppendLine("b.shopday as FBusinessDate,--营业日期,");
            sb.AppendLine("T.FTimePeriodName as FPeriod,--时段,");
            // Adding 100000 and dropping the first character pads the stream id to five digits;
            // streamID 42 becomes 100042 and then 00042.
            sb.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,--账单编号,");
            sb.AppendLine("f.FNUMBER as FFloorNumber,--楼层编码,");
            sb.AppendLine("fl.FNAME as FFloorName,--楼层名称,");
            sb.AppendLine("b.roomno as FRoomNumber,--房台编码,");
            sb.AppendLine("rl.FNAME as FRoomName,--房台名称,");
            sb.AppendLine("bs.donetime as FDoneTime,--结账时间,");
            // A null station number becomes an empty string, so the final join, which compares it
            // with plain equality, can still match bills without a workstation.
            sb.AppendLine("isnull(s.FNumber,'') as FStationNumber--工作站编号,");


           
            for (int i = 0; i < objCell.Count; i++)
            {
                // One summed column per objCell row, with quotes in FNumber doubled. A row with
                // FNumber 01 and FColName F01 gives F01 as debit minus credit of that bill's
                // balance lines of type 01, or 0 if there are none.
                sb.AppendLine(", isnull(sum(case bb.BlncType when '" + objCell[i]["FNumber"].ToString().Replace("'", "''") + "' then  bb.debit - bb.credit end),0) as " + objCell[i]["FColName"].ToString());
            }
            sb.AppendLine($"into {this.tmpRptTblA}");
            sb.AppendLine("from POS_Bill b ");
            sb.AppendLine("left join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID ");
            sb.AppendLine($" left join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {this.Context.UserLocale.LCID.ToString()} ");
            sb.AppendLine("left join POS_ROOMS r on r.FNUMBER =b.ROOMNO AND R.FUSEORGID = B.FSHOPID ");
            sb.AppendLine($" left join POS_ROOMS_L rl on rl.FID =r.FID and rl.FlocaleID = {this.Context.UserLocale.LCID.ToString()}  ");
            sb.AppendLine("left join POS_FLOOR f on f.FNUMBER =r.FLOORNO AND F.FUSEORGID = R.FUSEORGID  ");
            sb.AppendLine($" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {this.Context.UserLocale.LCID.ToString()}  ");
            // Only bill-state rows with billstate 49 join. Because this is a left join, a bill
            // without such a row stays in the result with a null streamID, done time and station.
            sb.AppendLine("left join pos_billstate bs on b.billstateid = bs.billstateid and b.fshopid = bs.fshopid and bs.billstate = 49");
            // The done time is cut to its hh:mi:ss text by style 108 and matched to the shop's
            // period whose start and end bracket it; for example, 14:05:00 falls in a period from
            // 11:00:00 to 15:00:00.
            sb.AppendLine($"LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,a.FNUMBER,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={this.Context.UserLocale.LCID.ToString()}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
            sb.AppendLine("left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID ");
            sb.AppendLine($" left join POS_StationMacIP_L sl on sl.FID =s.FID and sl.FLocaleID = {this.Context.UserLocale.LCID.ToString()}  ");
            // Balance lines of type BAMT are left out of the per-type sums. Each remaining line
            // joins as its own row, and the GROUP BY folds them back into one row per bill
            // grouping.
            sb.AppendLine("left join pos_billbalance bb on b.billid = bb.billid and b.fshopid = bb.fshopid and bb.blnctype<>'BAMT'");
            // The invoice join is needed because GetWhere's bill-status filter tests bi.BillID.
            sb.AppendLine("left join POS_BillInvoice bi on b.fshopid=bi.fshopid and b.billid=bi.billid  ");//连接发票号获取发票状态
            sb.AppendLine("left join T_SEC_USER ee ON B.CashEmpID = ee.FUSERID");
            sb.AppendLine("left join T_SEC_USERORG EO ON ee.FUSERID = EO.FUSERID AND b.fshopid = EO.FORGID ");
            // Revoked bills are excluded; the quick filter follows this line directly, so it must
            // be empty or start with AND.
            sb.AppendLine("where b.isrevoked = 0 ");
            sb.AppendLine($" {filter.FilterParameter.QuickFilterString} ");

            // The grouping covers every non-aggregated column above, giving one row per
            // organization, cashier, day, period, bill number, floor, room, done time and
            // workstation.
            sb.AppendLine(" Group by  org.FORGID  ,orgl.FNAME, ee.FNUMBER, ee.FNAME, b.shopday , T.FTimePeriodName,  bs.streamID, f.FNUMBER, fl.FNAME , b.roomno, rl.FNAME, bs.donetime , s.FNumber");
            
            sb.AppendLine("select  ");
            sb.AppendLine("org.FORGID  as FORGID,--组织ID,  ");
            sb.AppendLine("orgl.FNAME  as FOrgName,--组织名称, ");
            sb.AppendLine("ee.FNUMBER  as FCashierNumber,--收银员编号, ");
            sb.AppendLine("ee.FNAME  as FCashierName,--收银员名称, ");
            sb.AppendLine("b.shopday as FBusinessDate,--营业日期, ");
            sb.AppendLine("T.FTimePeriodName as FPeriod,--时段, ");
            sb.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,--账单编号, ");
            sb.AppendLine("f.FNUMBER as FFloorNumber,--楼层编码, ");
            sb.AppendLine("fl.FNAME as FFloorName,--楼层名称, ");
            sb.AppendLine("b.roomno as FRoomNumber,--房台编码, ");
            sb.AppendLine("rl.FNAME as FRoomName,--房台名称, ");
            sb.AppendLine("bs.donetime as FDoneTime,--结账时间, ");
            sb.AppendLine("isnull(s.FNumber,'') as FStationNumber,--工作站编号, ");
            sb.AppendLine("isnull(sum(bs.billamt),0) as FBillAmt,--账单金额, ");
            sb.AppendLine("isnull(sum(bb.debit),0)  as  FActualAmt,--实收金额,   ");
            sb.AppendLine("isnull(sum(bb.credit),0) As FCredit,-- 找赎, ");
            sb.AppendLine("isnull(sum(bb.debit-bb.credit),0) as FIncome,-- 收入净额, ");
            sb.AppendLine("isnull(sum(Cash.CashAmt),0) as  FCashAmt,--现金净额, ");
            sb.AppendLine("isnull(sum(invamt),0) AS FInvAmt,--发票金额, ");
            // FTotal uses the same expression as FIncome, the bill's debit minus credit.
            sb.AppendLine("isnull(sum(bb.debit-bb.credit),0)  as FTotal,--结算方式合计 ");
            sb.AppendLine("isnull(sum(ba.FBusinessAmt),0) as  FBusinessAmt, --营收总额 ");
            sb.AppendLine("isnull(sum(nba.FNoBusinessAmt),0) as  FNoBusinessAmt --非营收总额 ");
            // 插入临时表
            sb.AppendLine($"into {this.tmpRptTblB}");
            sb.AppendLine("from POS_Bill b  ");
            sb.AppendLine("left join T_ORG_ORGANIZATIONS org on org.FORGID =b.FSHOPID  ");
            sb.AppendLine($" left join T_ORG_ORGANIZATIONS_L orgl on org.FORGID =orgl.FORGID and orgl.FLocaleID = {this.Context.UserLocale.LCID.ToString()} ");
            sb.AppendLine("left join POS_ROOMS r on r.FNUMBER =b.ROOMNO AND R.FUSEORGID = B.FSHOPID  ");
            sb.AppendLine($" LEFT JOIN POS_ROOMS_L rl on rl.FID =r.FID and rl.FlocaleID = {this.Context.UserLocale.LCID.ToString()}  ");
            sb.AppendLine("left join POS_FLOOR f on f.FNUMBER =r.FLOORNO AND F.FUSEORGID = R.FUSEORGID   ");
            sb.AppendLine($" LEFT JOIN POS_FLOOR_L fl on fl.FID =f.FID and fl.FlocaleID = {this.Context.UserLocale.LCID.ToString()}  ");
            sb.AppendLine("left join pos_billstate bs on b.billstateid = bs.billstateid and b.fshopid = bs.fshopid and bs.billstate = 49 ");
            sb.AppendLine($"LEFT JOIN (SELECT a.FID FTimePeriodID,a.FNUMBER FTimePeriodNo,a.FNUMBER,al.FNAME FTimePeriodName,FTimeStart,FTimeEnd,a.FUSEORGID FROM v_POS_ShopPeriod A LEFT JOIN POS_SHOPPERIOD_L AL ON A.FID=AL.FID AND AL.FLocaleID={this.Context.UserLocale.LCID.ToString()}) T ON  CONVERT(varchar,bs.DONETIME,108) BETWEEN FTimeStart AND FTimeEnd AND B.FShopID=T.FUseOrgId");
            sb.AppendLine("left join POS_StationMacIP s ON s.FNumber =bs.CashStation and s.FUseOrgID = bs.FShopID  ");
            sb.AppendLine($" left join POS_StationMacIP_L sl on sl.FID =s.FID and sl.FLocaleID = {this.Context.UserLocale.LCID.ToString()}  ");

            // Balance lines are summed per bill in a subquery, so each bill brings one debit and
            // one credit figure into this query rather than one per balance line.
            sb.AppendLine("left join  (SELECT BILLID,FSHOPID,SUM(credit) credit ,SUM(debit) debit FROM  V_Pos_sum_billbalance GROUP BY BILLID,FSHOPID) bb on b.billid = bb.billid and b.fshopid = bb.fshopid  ");
            sb.AppendLine("left join T_SEC_USER ee ON B.CashEmpID = ee.FUSERID ");
            sb.AppendLine("left join T_SEC_USERORG EO ON ee.FUSERID = EO.FUSERID AND b.fshopid = EO.FORGID  ");

            //现金
            sb.AppendLine("left join V_Pos_sum_Cash cash on b.BillID=cash.BillID and b.FShopID=cash.FShopID");
            //发票
            sb.AppendLine("left join POS_BillInvoice bi on b.fshopid=bi.fshopid and b.billid=bi.billid  ");//连接发票号获取发票状态

            // Business and non-business amounts come from per-bill views joined on shop and bill
            // id.
            sb.AppendLine("left join V_Pos_sum_BusinessAmt ba on ba.FShopID=b.FShopID and ba.BillID=b.BillID ");
            sb.AppendLine("left join V_Pos_sum_NoBusinessAmt nba on nba.FShopID=b.FShopID and nba.BillID=b.BillID ");
            sb.AppendLine("where b.isrevoked = 0 ");
            // The same WHERE text as the first query is used, so both temporary tables cover the
            // same bills.
            sb.AppendLine($" {filter.FilterParameter.QuickFilterString} ");
            // Grouped by the same columns as the first query, which lets the final join pair rows
            // on those keys.
            sb.AppendLine("Group by  org.FORGID  ,orgl.FNAME, ee.FNUMBER, ee.FNAME, b.shopday , T.FTimePeriodName,  bs.streamID, f.FNUMBER, fl.FNAME , b.roomno, rl.FNAME, bs.donetime , s.FNumber");
            

            //先把目标数据插入临时表

            sb.AppendLine(" select a.*,b.FBillAmt,b.FActualAmt,b.FCredit,FIncome,FCashAmt,b.FInvAmt,b.FTotal,b.FBusinessAmt,b.FNoBusinessAmt, ");
            // Fixed precision columns of 2 for price, amount and quantity, and FSUMSORT 0 as the
            // leading sort key for every detail row.
            sb.AppendLine(" 2 AS FPriceDecimal, ");
            sb.AppendLine(" 2 AS FAmountDecimal, ");
            sb.AppendLine(" 2 AS FQtyDecimal, ");
            sb.AppendLine(" 0 AS FSUMSORT");

            // 插入临时表
            sb.AppendLine($"into {this.tmpRptTbl}");
            // tmpRptTblA drives the join, so every per-type row is kept; the tmpRptTblB columns
            // come out null when no match is found.
            sb.AppendLine($"from {this.tmpRptTblA} a");
            // Cashier, period and bill number can be null after their left joins, so those keys
            // treat null against null as equal. Organization, room, station and date use plain
            // equality, which never matches null.
            sb.AppendLine($"left join {this.tmpRptTblB} b on b.FORGID = a.FORGID and (b.FCashierNumber = a.FCashierNumber or (b.FCashierNumber is null and a.FCashierNumber is null)) and b.FRoomNumber = a.FRoomNumber and b.FStationNumber = a.FStationNumber and  b.FBusinessDate = a.FBusinessDate and (b.FPeriod = a.FPeriod or (b.FPeriod is null and a.FPeriod is null)) and (b.FBillNumber = a.FBillNumber or (b.FBillNumber is null and a.FBillNumber is null))");

            this.sumOrderby = " FSUMSORT";
            // The user's sort string is appended after FSUMSORT only when one was given.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby += "," + filter.FilterParameter.SortString;
            }
            // KSQL_SEQ becomes the row-number column FIDENTITYID in the report table; a SortString
            // of FBusinessDate DESC gives ROW_NUMBER() OVER(ORDER BY FSUMSORT,FBusinessDate DESC )
            // FIDENTITYID.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // 查询结果插入临时表
            sb.AppendLine(" SELECT FOrgName,FCashierNumber,FCashierName,FBusinessDate,FPeriod,FBillNumber,FFloorNumber,FFloorName,FRoomNumber,FRoomName,FDoneTime,FStationNumber,FBillAmt,FActualAmt,FCredit,FIncome,FCashAmt,FInvAmt,FTotal,FBusinessAmt,FNoBusinessAmt, ");
            //循环赋值动态列
            for (int i = 0; i < objCell.Count; i++)
            {
                // Each dynamic column is written with a trailing comma, which the precision
                // columns after the loop absorb; with F01 and F02 the list reads FNoBusinessAmt,
                // F01, F02, FPriceDecimal.
                sb.AppendLine(objCell[i]["FColName"].ToString() + ", ");
            }

            sb.AppendLine(" FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // tableName is the table the framework passed in; only this statement writes to it,
            // and FORGID is not carried over.
            sb.AppendLine($" , {KSQL_SEQ} INTO {tableName} FROM {this.tmpRptTbl}");
            sb.AppendLine($" {orderBy}");
            
            // The three work tables are dropped in the same batch once tableName holds the result.
            sb.AppendLine($" DROP TABLE {this.tmpRptTbl} ");
            sb.AppendLine($" DROP TABLE {this.tmpRptTblA} ");
            sb.AppendLine($" DROP TABLE {this.tmpRptTblB} ");
            
            return sb.ToString();


        }

        private string GetWhere(IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();
            DynamicObject para = filter.FilterParameter.CustomFilter;

            var parentFilter = filter.GetParentReportFilter();

                // Organization ids pass through ToIdList before they reach the IN list. A filter
                // value of 1001,abc holds only 1001, and a value with no valid id leaves orgIds
                // empty.
                string orgIds = GetDataByKey(para, "FOrgId").Length > 0 ? ToIdList(para["FOrgId"].ToString()) : string.Empty;
                if (orgIds.Length > 0)
                {
                    sql.AppendLine(string.Format(" AND b.FShopID IN ({0})", orgIds));
                }
                else
                {
                    // With no valid organization id the condition 1<>1 is never true, so the
                    // report returns no rows.
                    sql.AppendLine(" AND 1<>1");
                }

                //营业日期过滤
                if (para["FBeginDate"] != null && para["FBeginDate"].ToString() != "0")
                {
                    // The date is turned into text by string.Format with the current culture, and
                    // both bounds are inclusive; a value that is null or reads 0 skips its bound.
                    sql.AppendLine(string.Format(" AND b.SHOPDAY >= '{0}'", Convert.ToDateTime(GetDataByKey(para, "FBeginDate"))));
                }

                if (para["FEndDate"] != null && para["FEndDate"].ToString() != "0")
                {
                    sql.AppendLine(string.Format(" AND b.SHOPDAY <= '{0}'", Convert.ToDateTime(GetDataByKey(para, "FEndDate"))));
                }

                //账单编号过滤
                if (GetDataByKey(para, "FBeginBillNumber").Length > 0)
                {
                    // Bill numbers are compared as the same fixed-width five-digit text shown in
                    // the report, so text order matches number order; 00042 sorts before 00100.
                    sql.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) >= '{0}'", GetDataByKey(para, "FBeginBillNumber").ToString().Replace("'", "''")));
                }

                if (GetDataByKey(para, "FEndBillNumber").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) <= '{0}'", GetDataByKey(para, "FEndBillNumber").ToString().Replace("'", "''")));
                }

                //收银员过滤
                if (GetDataByKey(para, "FBeginCashierId").Length > 0 &&  ((DynamicObject)para["FBeginCashierId"])["FNumber"]!=null)
                {
                    // A cashier bound needs both a selected object and a non-null FNumber; the
                    // comparison is on text, so C10 sorts before C9.
                    sql.AppendLine(string.Format(" AND ee.FNumber >= '{0}'", ((DynamicObject)para["FBeginCashierId"])["FNumber"].ToString().Replace("'", "''")));
                }

                if (GetDataByKey(para, "FEndCashierId").Length > 0 && ((DynamicObject)para["FEndCashierId"])["FNumber"] != null)
                {
                    sql.AppendLine(string.Format(" AND ee.FNumber <= '{0}'", ((DynamicObject)para["FEndCashierId"])["FNumber"].ToString().Replace("'", "''")));
                }

                //时段过滤
                if (GetDataByKey(para, "FBeginPeriodId").Length > 0)
                {
                    // Period bounds read the selected object's Number and compare it with the
                    // period code from the time period join.
                    sql.AppendLine(string.Format(" AND T.FTimePeriodNo >= '{0}'", ((DynamicObject)para["FBeginPeriodId"])["Number"].ToString().Replace("'", "''")));
                }

                if (GetDataByKey(para, "FEndPeriodId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND T.FTimePeriodNo <= '{0}'", ((DynamicObject)para["FEndPeriodId"])["Number"].ToString().Replace("'", "''")));
                }

                //楼层过滤
                if (GetDataByKey(para, "FBeginFloorId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND f.FNumber >= '{0}'", ((DynamicObject)para["FBeginFloorId"])["Number"].ToString().Replace("'", "''")));
                }
                if (GetDataByKey(para, "FEndFloorId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND f.FNumber <= '{0}'", ((DynamicObject)para["FEndFloorId"])["Number"].ToString().Replace("'", "''")));
                }

                //房台过滤
                if (GetDataByKey(para, "FBeginRoomId").Length > 0)
                {
                    // Room bounds compare against the room number stored on the bill itself.
                    sql.AppendLine(string.Format(" AND b.RoomNo >= '{0}'", ((DynamicObject)para["FBeginRoomId"])["Number"].ToString().Replace("'", "''")));
                }

                if (GetDataByKey(para, "FEndRoomId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND b.RoomNo <= '{0}'", ((DynamicObject)para["FEndRoomId"])["Number"].ToString().Replace("'", "''")));
                }

                //工作站编号过滤
                if (GetDataByKey(para, "FBeginStationId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND s.FNUMBER >= '{0}'", ((DynamicObject)para["FBeginStationId"])["Number"].ToString().Replace("'", "''")));

                }

                if (GetDataByKey(para, "FEndStationId").Length > 0)
                {
                    sql.AppendLine(string.Format(" AND s.FNUMBER <= '{0}'", ((DynamicObject)para["FEndStationId"])["Number"].ToString().Replace("'", "''")));
                }

                //发票状态过滤
                if (para["FBillStatus"].ToString().ToUpper() == "1")
                {
                    // Status 1 keeps only bills with an invoice row, and 2 keeps only bills
                    // without one; any other value adds no invoice filter.
                    sql.AppendLine(" AND bi.BillID is not null  ");
                }
                else if (para["FBillStatus"].ToString().ToUpper() == "2")
                {
                    sql.AppendLine(" AND bi.BillID is null  ");
                }

                // The quick filter is emptied here; BuilderReportSqlAndTempTable assigns the
                // combined result to it right after.
                filter.FilterParameter.QuickFilterString = "";
            return sql.ToString();
        }
           
        private static string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                long id;
                // Parts that do not parse as long are dropped, so 1001, x,1002 becomes 1001,1002
                // and ids reach the SQL as plain numbers.
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// 高级过滤条件转换
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        
        private string getAdvancedWhere(IRptParams filter)
        {
            // Field keys in the advanced filter string are swapped textually for the column
            // expressions of the SQL; FCashierNumber = 'C01' becomes AND ee.FNUMBER = 'C01'.
            string where = "";
            where = filter.FilterParameter.FilterString.Trim();
            where = where.Replace("FOrgNumber", "org.FNUMBER");
            where = where.Replace("FOrgName", "orgl.FNAME");

            where = where.Replace("FCashierNumber", "ee.FNUMBER");
            where = where.Replace("FCashierName", "ee.FNAME");
            where = where.Replace("FBillNumber", "substring(convert(char(6),100000 + bs.streamID),2,5)");
            where = where.Replace("FFloorNumber", "f.FNUMBER");
            where = where.Replace("FFloorName", "fl.FNAME");
            where = where.Replace("FRoomNumber", "r.FNUMBER");
            where = where.Replace("FRoomName", "rl.FNAME");
            where = where.Replace("FStationNumber", "s.FNUMBER");
            where = where.Replace("FStationName", "sl.FNAME");
     
            // An empty filter stays an empty string, so nothing is appended after the
            // custom-filter conditions.
            if (where != "")
            {
                where = " AND " + where;
            }

            return where;

        }

        /// <summary>
        /// 按配置的合计字段，返回合计字段的配置信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The fixed amount columns are summed in the group summary rows that Initialize
            // switches on.
            List<SummaryField> lstSumField = new List<SummaryField>();
            SummaryField colsInfoItem = new SummaryField("FBillAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FActualAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FCredit", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FIncome", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FCashAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FInvAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FTotal", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FBusinessAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);
            colsInfoItem = new SummaryField("FNoBusinessAmt", Enu_SummaryType.SUM);
            lstSumField.Add(colsInfoItem);

            // Each settlement column is summed too, using the same FColName keys as the header and
            // the SQL.
            for (int i = 0; i < objCell.Count; i++)
            {
                colsInfoItem = new SummaryField(objCell[i]["FColName"].ToString(), Enu_SummaryType.SUM);
                lstSumField.Add(colsInfoItem);
            }

            return lstSumField;
        }

       
        #endregion
    }
}
