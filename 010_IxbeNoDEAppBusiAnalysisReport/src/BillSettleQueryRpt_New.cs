/*
 * Builds the bill settlement detail report: one row per settlement line of each bill state record,
 * filtered by organization, business date range and optional shift, bill number, floor, room,
 * settlement type and bill status. Initialize creates a work table (tmpRptTbl) once per instance.
 * Each query runs BuilderReportSqlAndTempTable, which stores the filter and sort, queues an
 * INSERT…SELECT into that work table from GetFinalRptData, runs it in a batch, and calls
 * SetRptData. SetRptData copies the rows, with a sequence column, into the framework's result
 * table and then empties the work table. The StringBuilder and SqlObject list fields are shared
 * across these calls, so each query clears them before use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.App.BusiAnalysis.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Report server plugin based on DiningRptCommon; its instance fields carry state between
    /// Initialize, BuilderReportSqlAndTempTable and CloseReportInstance.
    /// </summary>
    [Description("账单结算明细查询报表服务端插件（新）")]
    public class BillSettleQueryRpt_New : DiningRptCommon
    {
        /// <summary>
        /// Custom filter captured in BuilderReportSqlAndTempTable after any parent-report values
        /// have been copied into it.
        /// </summary>
        private DynamicObject custFilter;
        /// <summary>
        /// Raw sort string from the filter; when it is non-empty it is appended after FSUMSORT in
        /// the sequence ordering.
        /// </summary>
        private string orderBy;
        /// <summary>
        /// KSQL_SEQ formatted with the final ORDER BY list; SetRptData appends it after the field
        /// list to produce the sequence column.
        /// </summary>
        private string seqSql;
        /// <summary>
        /// Becomes 1 once parent-row values have been copied into the filter, and nothing in this
        /// class sets it back to 0. Later queries on the same instance therefore keep whatever
        /// values the filter then holds.
        /// </summary>
        private int flag;
        /// <summary>
        /// Temporary table names that DropTable hands to the DB service for deletion.
        /// </summary>
        string tempStatusTable = string.Empty;
        string tOrderTable = string.Empty;
        string tReturnTable = string.Empty;
        string tFilterOrderTable = string.Empty;
        string tSummaryTable = string.Empty;
        /// <summary>
        /// lstSql2 is cleared and passed to the base CreateTable. lstSql collects the INSERT built
        /// by GetFinalRptData and is run as one batch.
        /// </summary>
        List<SqlObject> lstSql2 = new List<SqlObject>();   //存放sql
        List<SqlObject> lstSql = new List<SqlObject>();   //存放sql
        StringBuilder tempSql = new StringBuilder();
        /// <summary>
        /// Shared buffer: the builder clears it, GetFinalRptData appends to it, then queues its
        /// text and clears it again.
        /// </summary>
        StringBuilder sbSql = new StringBuilder();
        /// <summary>
        /// DB service resolved when the instance is constructed; DropTable uses it.
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();

        /// <summary>
        /// 报表自定义格式初始化
        /// </summary>
        public override void Initialize()
        {
            //报表属性并赋默认值
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            // 报表名称
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("账单结算明细查询", "016003000000092", SubSystemType.REPORTFORM), base.Context.UserLocale.LCID);
            //指定主键
            this.ReportProperty.PrimaryKeyFieldName = "FBillNumber";
            //整理简单账表为否
            this.ReportProperty.SimpleAllCols = false;
            // Group summaries use the columns returned by GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;

            this.SetDecimalControl();
            // Creates the work table before any query runs, because both GetFinalRptData and
            // SetRptData read or write tmpRptTbl.
            CreateDataTable();

            base.Initialize();
        }
        

        /// <summary>
        /// 过滤界面并构建报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject CustomFilter = filter.FilterParameter.CustomFilter;
            ReportTitles head = new ReportTitles();
            // Titles are filled only when an organization is selected; otherwise the report gets
            // an empty title set.
            if (GetDataByKey(CustomFilter, "FOrgId").Length > 0)
            {
                head.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(CustomFilter, "FBeginDate")).ToShortDateString());
                head.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(CustomFilter, "FEndDate")).ToShortDateString());
                head.AddTitle("FMoreContT", GetDataByKey(CustomFilter, "FBeginMoreCont"));
                head.AddTitle("FBillNumberT", GetDataByKey(CustomFilter, "FBeginBillNumber"));
                // Multi-select base-data filters are turned into display text by the base
                // GetMulFilterString.
                head.AddTitle("FFloorNumber", this.GetMulFilterString(filter, "FBeginFloorId"));
                head.AddTitle("FRoomNumber", this.GetMulFilterString(filter, "FBeginRoomId"));
                head.AddTitle("FSettleTypeNumberT", this.GetMulFilterString(filter, "FBeginSettleTypeId"));
                // Calls ToString on FBillStatus directly, so the filter object is expected to
                // contain that key.
                head.AddTitle("FBillStatusT", GetTitleBillStatus(CustomFilter["FBillStatus"].ToString()));
            }
            return head;
        }

        /// <summary>
        /// 计算账单过滤条件，账单状态过滤条件，按账单出账时间过滤，根据选中的过滤条件
        /// 查询源表的账单的状态开始日期和结束日期中的所有数据并插入到临时表表
        /// 构造TMP临时表，用于存储最后的查询结果，供报表界面取数
        /// 构造报表显示的数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(Kingdee.BOS.Core.Report.IRptParams filter, string tableName)
        {
            // A parent filter exists only when this report is opened as a drill-down from a
            // summary report.
            FilterParameter ParentFilter = filter.GetParentReportFilter();//获取父报表过滤条件（账单汇总表）
            if (ParentFilter != null && flag == 0)  //清决筒打印后又点击“明细查询”表头信息会出错
            {
                // Takes organization, business date and bill number from the selected parent row.
                // Begin and end dates both receive the same FBusinessDate, so the query covers
                // that single day.
                Dictionary<string, object> drCurrentRow = filter.GetParentReportCurrentRow();//获取账单汇总表的行值
                filter.FilterParameter.CustomFilter["FOrgID"] = drCurrentRow["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = drCurrentRow["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FEndDate"] = drCurrentRow["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FBeginBillNumber"] = drCurrentRow["FBillNumber"];

                flag = 1;
            }
            // Captured after the parent override so that later steps see the copied values.
            custFilter = filter.FilterParameter.CustomFilter;
            orderBy = filter.FilterParameter.SortString;

            //设置排序字段

            string sOrderBy = string.Empty;
            // Example: sort "FOrgName DESC" gives " FSUMSORT,FOrgName DESC "; an empty sort falls
            // back to bill, floor and room order. In both cases rows are ordered by FSUMSORT
            // first.
            if (!string.IsNullOrWhiteSpace(orderBy))
                sOrderBy = string.Format(" FSUMSORT,{0} ", orderBy);
            else
                sOrderBy = "  FSUMSORT,FBILLNUMBER,FFLOORNUMBER,FROOMNUMBER";
            seqSql = string.Format(KSQL_SEQ, sOrderBy);

            //MOREY-530 报表查询没有组织的情况下默认显示为空，判断当前过滤是否带有组织则
            //不带组织直接跳出报表取数逻辑
            if (custFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(custFilter["FOrgId"].ToString()))
            {
                SetRptData(tableName);
                return;
            }

            // These buffers are instance fields reused by every query, so they are cleared before
            // new SQL is built.
            this.tempSql.Clear();
            //构造TMP临时表，用于存储最后的查询结果，供报表界面取数7      
            this.lstSql2.Clear();
            CreateTable(this.lstSql2);

            //获取最终的报表数据，存放在TMP最终临时表用来供报表界面取数
            this.lstSql.Clear();
            sbSql.Clear();
            // Order matters: queue the INSERT, run the batch, drop helper tables, then copy the
            // rows to tableName and truncate the work table.
            GetFinalRptData(tableName, filter);// FIN_NOTE：构建基础数据
            DBUtils.ExecuteBatch(this.Context, lstSql);
            DropTable();
            SetRptData(tableName);// FIN_NOTE：构建报表数据。
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表时删除临时表
        /// </summary>
        public override void CloseReportInstance()
        {

            // Base temp-table cleanup runs before the base instance teardown.
            DropTmpTbl();
            base.CloseReportInstance();

        }

        /// <summary>
        /// Translates report field names in the visual filter string into the column expressions
        /// and aliases used by the INSERT's SELECT, so the filter can be appended to its WHERE
        /// clause.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            //MOREY-475 新版账单结算明细查询报表的过滤条件替换有问题
            string strAdvancedWhere = "";
            strAdvancedWhere = filter.FilterParameter.FilterString.Trim();

            // String.Replace is case-sensitive and replaces every occurrence, so only names
            // spelled exactly as written here are mapped.
            strAdvancedWhere = strAdvancedWhere.Replace("FOrgNumber", "o.FNUMBER");
            strAdvancedWhere = strAdvancedWhere.Replace("FOrgName", "ol.FNAME");
            strAdvancedWhere = strAdvancedWhere.Replace("FMoreCont", "bs.MoreCont");
            // Uses the same expression as the selected FBillNumber. Example: streamID 42 gives
            // 100042, then char(6) "100042", then characters 2–6 give "00042".
            strAdvancedWhere = strAdvancedWhere.Replace("FBillNumber", "substring(convert(char(6),100000 + bs.streamID),2,5)");
            strAdvancedWhere = strAdvancedWhere.Replace("FFloorNumber", "f.FNUMBER");
            strAdvancedWhere = strAdvancedWhere.Replace("FFloorName", "fl.FNAME");
            strAdvancedWhere = strAdvancedWhere.Replace("FRoomNumber", "r.FNUMBER");
            strAdvancedWhere = strAdvancedWhere.Replace("FRoomName", "rl.FNAME");
            strAdvancedWhere = strAdvancedWhere.Replace("FBillAmount", "bs.BillAmt");
            strAdvancedWhere = strAdvancedWhere.Replace("FOrgAmt", "t1.OrgAmt");
            strAdvancedWhere = strAdvancedWhere.Replace("FEXCHANGERATE", "t1.Rate");
            strAdvancedWhere = strAdvancedWhere.Replace("FConversionAmount", "t1.Debit");
            strAdvancedWhere = strAdvancedWhere.Replace("FCredit", "t1.Credit");
            strAdvancedWhere = strAdvancedWhere.Replace("FSettleAmount", "t1.ActPay");
            // The replacement contains the searched name itself; this is harmless because Replace
            // makes a single pass.
            strAdvancedWhere = strAdvancedWhere.Replace("FSettleTypeNumber", "t1.FSettleTypeNumber");
            strAdvancedWhere = strAdvancedWhere.Replace("FSettleTypeName", "t1.FSETTLETYPENAME");

            // A non-empty filter is prefixed with AND so it can follow WHERE 1=1 and the GetWhere
            // conditions; an empty filter adds nothing.
            if (strAdvancedWhere != "")
            {
                strAdvancedWhere = " AND " + strAdvancedWhere;
            }
            return strAdvancedWhere;
        }

        /// <summary>
        /// 查询出需要集算的字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Six amount columns are summed; each name must match a column copied into the result
            // table by GetRptFieldSql.
            List<SummaryField> summaryCols = new List<SummaryField>();
            //客付金额(原币)
            SummaryField sumField = new SummaryField("FOrgAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            //客付金额(换算)
            sumField = new SummaryField("FConversionAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            //找赎
            sumField = new SummaryField("FCredit", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            //结算金额
            sumField = new SummaryField("FSettleAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            //税额
            sumField = new SummaryField("FTAXAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            //不含税账单金额
            sumField = new SummaryField("FNOTAXBILLAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sumField);

            return summaryCols;//返回需要集算的字段
        }

        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        public void GetFinalRptData(string tableName, IRptParams filter)
        {
            DynamicObject CustomFilter = filter.FilterParameter.CustomFilter;
            //获取查询统计开始时间到统计结束时间Date类型的日期
            DateTime start = Convert.ToDateTime(GetDataByKey(CustomFilter, "FBeginDate"));
            string StartDate = start.ToString("yyyy-MM-dd");
            string EndDate = Convert.ToDateTime(GetDataByKey(CustomFilter, "FEndDate")).ToString("yyyy-MM-dd");

            //根据在账单过滤中的开始和结束日期，查询开始日所在月份和结束日所在月份有数据的账单表、账单历史表、账单余额表、账单食品表、账单食品备用表并封装到集合
            string sPOS_Bill = IxbeNo.DE.Core.Report.SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", StartDate, EndDate);
            string sPOS_BillState = IxbeNo.DE.Core.Report.SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", StartDate, EndDate);
            string sPOS_BillBalance = IxbeNo.DE.Core.Report.SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillBalance", StartDate, EndDate);
            string sPOS_BillFood = IxbeNo.DE.Core.Report.SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", StartDate, EndDate);
            string sPOS_BillFoodFeel = IxbeNo.DE.Core.Report.SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFoodFeel", StartDate, EndDate);

            sbSql.AppendLine(string.Format("/*dialect*/ INSERT INTO {0} ", this.tmpRptTbl));
            // Column order must match the SELECT list. FSUMSORT is not listed, so every inserted
            // row keeps its default of 0.
            sbSql.AppendLine(" (FGUID,FOrgID,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbSql.AppendLine(" FRoomNumber,FRoomName,FBillStatusID,FBillStatus,FBillAmount,FSettleTypeNumber,FSETTLETYPENAME,FOrgAmt,FEXCHANGERATE,FConversionAmount,FCredit,FSETTLEAMOUNT,FTAXAMOUNT,FNOTAXBILLAMT,FPriceDecimal,FAmountDecimal,FQtyDecimal)");
            // Each row gets a fresh NEWID() value in FGUID.
            sbSql.AppendLine(" SELECT  NEWID(),");
            sbSql.AppendLine("b.FShopID as FOrgID,ol.FName as FOrgName, --组织");
            sbSql.AppendLine("b.ShopDay as FBusinessDate,  --营业日期");
            sbSql.AppendLine("isnull(bs.MoreCont,0) as FMoreCont, --更次");
            // Bill number is the five-digit zero-padded form of streamID, the same form that
            // GetWhere and getAdvancedWhere compare against.
            sbSql.AppendLine("substring(convert(char(6),100000 + bs.streamID),2,5)  as FBillNumber,  --账单号");
            sbSql.AppendLine("f.FNumber as FFloorNumber,fl.FName as FFloorName,--楼层");
            sbSql.AppendLine("b.RoomNo as FRoomNumber, rl.FName as FRoomName,--房台");
            sbSql.AppendLine("bs.BillState as FBillStatusID , bsd.StateName AS FBillStatus,--账单状态");
            sbSql.AppendLine("bs.BillAmt AS FBillAmount,--账单金额");
            sbSql.AppendLine("t1.FSettleTypeNumber,--结算方式编码");
            sbSql.AppendLine("t1.FSETTLETYPENAME, --结算方式名称 ");
            sbSql.AppendLine("t1.OrgAmt as FOrgAmt,--客付金额(原币) ");
            sbSql.AppendLine("t1.Rate as FEXCHANGERATE,--汇率 ");
            sbSql.AppendLine("t1.Debit as FConversionAmount ,--客付金额(换算) ");
            sbSql.AppendLine("t1.Credit as FCredit , --找赎 ");
            sbSql.AppendLine("t1.ActPay as FSettleAmount , --结算金额");
            // Tax is BillAmt minus TaxNotBillAmt, e.g. 110 − 100 = 10. The isnull wraps the
            // difference, so a null in either operand yields 0.
            sbSql.AppendLine("isnull(bs.BillAmt-bs.TaxNotBillAmt,0) as FTAXAMOUNT,--税额");
            sbSql.AppendLine("isnull(bs.TaxNotBillAmt,0) as FNOTAXBILLAMT,--不含税账单金额");
            sbSql.AppendLine("2 as FPriceDecimal,2 as FAmountDecimal,2 as FQtyDecimal ");//FIN-NOTE: 增加金额、数量精度字段。
            // Bill state rows drive the query. Although bills are LEFT JOINed, the organization
            // condition on b.FShopID from GetWhere removes state rows that have no matching bill.
            sbSql.AppendLine(string.Format("FROM {0} bs ", sPOS_BillState));
            sbSql.AppendLine(string.Format("LEFT JOIN {0} b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID", sPOS_Bill));
            sbSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS o with (nolock) ON o.FORGID=b.FShopID ");
            sbSql.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L ol with (nolock) ON ol.FORGID=o.FORGID and ol.FlocaleID = {0} ",base.Context.UserLocale.LCID.ToString()));
           
            sbSql.AppendLine("LEFT OUTER JOIN T_SEC_USER e with (nolock) ON e.FUserID = b.CashEmpID ");
            sbSql.AppendLine("LEFT JOIN POS_BillStateDef bsd with (nolock) ON bsd.BillState = bs.BillState and bsd.FShopID = b.FShopID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_Cause c with (nolock) ON bs.CauseID = c.FID and bs.FShopID = c.FUseOrgID");
            sbSql.AppendLine("LEFT OUTER JOIN POS_Rooms r with (nolock) ON b.RoomNo = r.FNumber and b.FShopID = r.FUseOrgID  ");
            sbSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl with (nolock) on rl.FID=r.FID and rl.FLocaleID = {0} ",base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN POS_Floor f with (nolock) ON f.FID   = r.FFloorInfo and f.FUseOrgID = r.FUseOrgID");
            sbSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl with (nolock) ON fl.FID = f.FID and fl.FlocaleID = {0}", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine("LEFT OUTER JOIN CRM_Guests g with (nolock) ON b.GuestDiscID = g.GuestID ");
            // t1 yields one row per balance line, excluding BlncType 'BAMT', so a bill produces
            // one output row per settlement line and its bill-level columns repeat on each row.
            sbSql.AppendLine("LEFT OUTER JOIN (SELECT  bb.FSHOPID,BillID,bt.FNumber as FSETTLETYPENUMBER, ");
            // ActPay is Debit minus Credit, e.g. 100 paid with 20 change gives 80.
            sbSql.AppendLine(" btl.FName as FSETTLETYPENAME,bb.OrgAmt, bb.Rate, bb.Debit, bb.Credit, bb.Debit - bb.Credit AS ActPay ");
            sbSql.AppendLine(string.Format(" FROM {0} bb ", sPOS_BillBalance));
            sbSql.AppendLine(" LEFT JOIN T_BD_SETTLETYPE bt with (nolock) ON bb.BlncType = bt.FNumber ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_SETTLETYPE_L btl with (nolock) ON btl.FID = bt.FID and btl.FLocaleID = {0} ", base.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" WHERE bb.BlncType <>'BAMT' ) t1 ON b.BillID = t1.BillID AND b.FSHOPID = t1.FSHOPID ");
            // t2 is grouped by BillID, so it adds at most one row per bill and does not multiply
            // the output.
            sbSql.AppendLine("LEFT OUTER JOIN (SELECT b.BillID, ABS(SUM(bf.TotalAmt)) AS freeamt");
            sbSql.AppendLine(string.Format("                 FROM {0} b INNER JOIN {1} bf ON b.BillID = bf.BillID", sPOS_Bill, sPOS_BillFood));
            sbSql.AppendLine("                 WHERE (bf.FreeQty > 0) GROUP BY b.BillID) t2 ON b.BillID = t2.BillID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_CloseFeetTime pcft with (nolock) ON t2.billid = pcft.billid ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_BillInvoice bi with (nolock) ON bi.BillID = b.BillID and bi.FShopID = b.FShopID ");
            sbSql.AppendLine("LEFT OUTER JOIN POS_StationMacIP s with (nolock) ON s .FID = bs.CashStation");
            // WHERE 1=1 lets every appended condition start with AND.
            sbSql.AppendLine("WHERE 1=1 ");
            // The structured filter conditions come first, followed by the translated visual
            // filter.
            sbSql.AppendLine(string.Format(" {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));//加上可视化查询条件

            // Queued with no parameters; the caller runs lstSql as a batch.
            this.lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));//查询数据再插入到临时表
            sbSql.Clear();
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        public void DropTable()
        {
            // Four helper table names are passed in a single call for deletion.
            string[] sTable = new string[] { tempStatusTable, tOrderTable, tFilterOrderTable, tSummaryTable };
            this.service.DeleteTemporaryTableName(Context, sTable);
        }

        /// <summary>
        /// 构造筛选的过滤条件(筛选用到的value值均是原字段属性names值)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbWher = new StringBuilder();
            DynamicObject CustomFilter = filter.FilterParameter.CustomFilter;

            //账单表中不含组织字段，需要表关联取值
            string orgIds = GetDataByKey(CustomFilter, "FOrgId").Length > 0 ? GetIdList(CustomFilter["FOrgId"].ToString()) : string.Empty;
            if (orgIds.Length > 0)
                sbWher.AppendLine(string.Format(" AND b.FShopID IN ({0})", orgIds));
            else
                sbWher.AppendLine(" AND 1<>1");

            // "0" is treated like null, meaning no date bound.
            if (CustomFilter["FBeginDate"] != null && CustomFilter["FBeginDate"].ToString() != "0")
                sbWher.AppendLine(string.Format(" AND b.SHOPDAY >= \'{0}\'", Convert.ToDateTime(GetDataByKey(CustomFilter, "FBeginDate"))));

            if (CustomFilter["FEndDate"] != null && CustomFilter["FEndDate"].ToString() != "0")
                sbWher.AppendLine(string.Format(" AND b.SHOPDAY <= \'{0}\'", Convert.ToDateTime(GetDataByKey(CustomFilter, "FEndDate"))));

            //更次
            if (CustomFilter["FBeginMoreCont"].ToString() != "0")
                    sbWher.AppendLine(string.Format(" AND bs.MoreCont in(\'{0}\') ", CustomFilter["FBeginMoreCont"].ToString().Replace("'", "''")));


            // Matched against the same five-digit bill-number expression used in the SELECT.
            if (GetDataByKey(CustomFilter, "FBeginBillNumber").Length > 0)
                sbWher.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) in( \'{0}\')", GetDataByKey(CustomFilter, "FBeginBillNumber").ToString().Replace("'", "''")));


            if (GetDataByKey(CustomFilter, "FBeginFloorId").Length > 0)
            {
                // The base GetNumberByKey returns the text placed directly inside IN (...); an
                // empty result adds no floor condition.
                string selectFloorNumber = this.GetNumberByKey(CustomFilter, "FBeginFloorId", "number");
                if (selectFloorNumber != "")
                {
                    sbWher.AppendLine(string.Format(" AND f.FNumber in({0})", selectFloorNumber));
                }
            }

            if (GetDataByKey(CustomFilter, "FBeginRoomId").Length > 0)
            {
                string selectRoomNumber = this.GetNumberByKey(CustomFilter, "FBeginRoomId", "number");
                if (selectRoomNumber != "")
                {
                    // Room numbers are compared with the bill's RoomNo, not the joined room table.
                    sbWher.AppendLine(string.Format(" AND b.RoomNo in({0})", selectRoomNumber));
                }
            }

            if (GetDataByKey(CustomFilter, "FBeginSettleTypeId").Length > 0)
            {
                string selectSettleTypeNumber = this.GetNumberByKey(CustomFilter, "FBeginSettleTypeId", "number");
                if (selectSettleTypeNumber != "")
                {
                    // Filters on the settlement type column of the t1 subquery, so only matching
                    // settlement lines remain.
                    sbWher.AppendLine(string.Format(" AND t1.FSETTLETYPENUMBER in({0})", selectSettleTypeNumber));
                }
            }

            //账单状态
            if (CustomFilter["FBillStatus"].ToString() != "")
            {
                // The value is read as Int64, narrowed to Int32 and cast to the base enum. Values
                // that match no case below add no status condition.
                billStatusEnum = (DiningRptEnums.BillStatusEnum)(Int32)Convert.ToInt64(CustomFilter["FBillStatus"]);//调用枚举
                switch (billStatusEnum)
                {
                    case DiningRptEnums.BillStatusEnum.KdBillNormal:
                        sbWher.AppendLine(" AND bs.BillState=49 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillCancel:
                        sbWher.AppendLine(" AND bs.BillState=50 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillResupply:
                        sbWher.AppendLine(" AND bs.BillState=51 ");
                        break;
                    case DiningRptEnums.BillStatusEnum.KdBillALL:
                        // The all-status choice restricts results to the three state codes used by
                        // the individual cases.
                        sbWher.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                }
            }

            return sbWher.ToString();
        }

        /// <summary>
        /// 将逗号分隔的内码串整理为数值列表
        /// </summary>
        private static string GetIdList(string ids)
        {
            // Splits on commas, trims each part and keeps only parts that parse as long. Example:
            // "101, 102,x" gives "101,102"; input with no valid ids gives "".
            List<string> list = new List<string>();
            foreach (string part in ids.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                    list.Add(id.ToString());
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// 设置报表页面显示的数据
        /// </summary>
        private void SetRptData(string tableName)
        {
            // SELECT … INTO creates tableName from the work table and adds the sequence column;
            // FGUID is not copied.
            StringBuilder sbInsert = new StringBuilder();
            sbInsert.AppendLine(" SELECT ");
            sbInsert.AppendLine(GetRptFieldSql());   //获取账单序号以及选中的字段名
            sbInsert.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, this.tmpRptTbl));
            DBUtils.Execute(this.Context, sbInsert.ToString()); //将选中的字段的账单数据插入到tableName表中，用于在报表界面取数

            sbInsert.Clear();
            // The work table persists for the whole instance, so it is truncated after each copy
            // to keep later queries from picking up old rows.
            sbInsert.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            DBUtils.Execute(this.Context, sbInsert.ToString());
        }

        /// <summary>
        /// 获取用于显示的字段
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // Every name listed here must exist in the work table created by CreateDataTable.
            StringBuilder sbFields = new StringBuilder();
            sbFields.AppendLine(" FOrgID,FOrgName,FBusinessDate,FMoreCont,FBillNumber,FFloorNumber,FFloorName,");
            sbFields.AppendLine(" FRoomNumber,FRoomName,FBillStatusID,FBillStatus,FBillAmount,FSettleTypeNumber,FSettleTypeName,");
            sbFields.AppendLine(" FOrgAmt,FExchangeRate,FConversionAmount,FCredit,FSettleAmount,FPriceDecimal,FAmountDecimal,FQtyDecimal,FTAXAMOUNT,FNOTAXBILLAMT");
            return sbFields.ToString();
        }

        //创建账单按状态分类的临时表
        protected void CreateDataTable()
        {
            // Gets its own service instance; tmpRptTbl is the base-class field that later SQL in
            // this class refers to.
            IDBService s = ServiceHelper.GetService<IDBService>();

            tmpRptTbl = s.CreateTemporaryTableName(this.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sb.AppendLine("     FGUID varchar(36) null, ");
            sb.AppendLine("     FORGID  int  null default(0), ");
            sb.AppendLine("     FORGNAME  nvarchar(100)  null, ");
            sb.AppendLine("     FBusinessDate   datetime  null,");
            sb.AppendLine("     FMoreCont  int  null default(0), ");
            sb.AppendLine("     FBillNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FFloorNumber nvarchar(100)  null,");
            sb.AppendLine("     FFloorName  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomNumber  nvarchar(100)  null, ");
            sb.AppendLine("     FRoomName  nvarchar(100)  null, ");
            sb.AppendLine("     FBillStatusID  int  null default(0), ");
            sb.AppendLine("     FBillStatus  nvarchar(100)  null, ");
            sb.AppendLine("     FBillAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FSettleTypeNumber nvarchar(100)  null,");
            sb.AppendLine("     FSettleTypeName  nvarchar(100)  null, ");
            sb.AppendLine("     FOrgAmt  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FExchangeRate  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FConversionAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FCredit  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FSettleAmount  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FNOTAXBILLAMT  decimal(23,10)  null default(0), ");
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // FSUMSORT is left out of the INSERT, so detail rows take this default.
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction and commits it there,
            // separate from any surrounding transaction.
            using (KDTransactionScope tr = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sb.ToString());
                tr.Complete();
            }
        }
    }
}
