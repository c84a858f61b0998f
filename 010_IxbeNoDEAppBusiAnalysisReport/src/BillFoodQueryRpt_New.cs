/*
 * Builds the bill-food detail list report, with one row per ordered food line joined to bill,
 * state, organization, room, floor, cancel-cause and user data. Each query fills a per-instance
 * work table, copies its rows with a sequence column into the report table supplied by the
 * platform, and then empties the work table. Initialize creates the work table,
 * BuilderReportSqlAndTempTable runs each query and can seed the filter from a parent report's
 * current row, and CloseReportInstance calls DropTmpTbl. GetWhere and getAdvancedWhere turn the
 * custom and advanced filters into SQL appended to the same statement, with getNumberByKey and
 * ToIdList rendering selected values as quoted or numeric lists.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("账单食品明细查询报表服务端插件（新）")]

    // 账单食品明细查询
    public class BillFoodQueryRpt_New : DiningRptCommon
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        private string sumOrderby = string.Empty;
        /// <summary>
        /// 供应货品的临时状态表
        /// </summary>
        private string tempStatusTable = string.Empty;
        /// <summary>
        /// 临时订单表
        /// </summary>
        private string tOrderTable = string.Empty;
        /// <summary>
        /// 临时收料表
        /// </summary>
        private string tReciveTable = string.Empty;
        /// <summary>
        /// 临时入库表
        /// </summary>
        private string tInStockTable = string.Empty;
        /// <summary>
        /// 临时退货表
        /// </summary>
        private string tReturnTable = string.Empty;
        /// <summary>
        /// 临时过滤订单表
        /// </summary>
        private string tFilterOrderTable = string.Empty;
        /// <summary>
        /// 临时汇总表
        /// </summary>
        private string tSummaryTable = string.Empty;
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSqlData = new StringBuilder();
        private IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// 仅显示合计
        /// </summary>
        private bool onlyShowSummary;
        //出口传参
        private DynamicObject custFilter;
        //排序条件
        private string orderBy;
        /// <summary>
        /// Set to 1 once the parent report's current row has been copied into the filter. The
        /// drill-down values are therefore applied only on the first build of this instance, and
        /// later refreshes keep whatever the user changed.
        /// </summary>
        private int flag = 0;

        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            // A plain list report; IsGroupSummary enables group summaries over the fields returned
            // by GetSummaryColumnInfo.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_LIST;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("账单食品明细查询", "016003000000059", SubSystemType.BOS), this.Context.UserLocale.LCID);
            this.ReportProperty.IsGroupSummary = true;
            this.SetDecimalControl();
            // The work table is created here, before base initialization, so tmpRptTbl already has
            // a name when any query runs. Every later build inserts into this same table and
            // truncates it.
            this.CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// 返回报表列表的表头列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject frmBCollection_Filter = filter.FilterParameter.CustomFilter;
            ReportTitles res = new ReportTitles();
            // Titles are filled only when an organization is chosen. Without one the title set
            // stays empty, which matches GetWhere returning no rows in that case.
            if (this.GetDataByKey(frmBCollection_Filter, "FOrgId").Length > 0)
            {
                res.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FBeginDate")).ToShortDateString());
                res.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FEndDate")).ToShortDateString());
                res.AddTitle("FMoreContT", this.GetDataByKey(frmBCollection_Filter, "FBeginMoreCont"));
                res.AddTitle("FBillNumberT", this.GetDataByKey(frmBCollection_Filter, "FBeginBillNumber"));
                res.AddTitle("FFloorNumberT", this.GetMulFilterString(filter, "FBeginFloorNumber"));
                res.AddTitle("FRoomNumberT", this.GetMulFilterString(filter, "FBeginRoomNumber"));
                res.AddTitle("FFoodNoT", this.GetMulFilterString(filter, "FBeginFoodNo"));
                res.AddTitle("FOrderEmp", this.GetMulFilterString(filter, "FBeginOrderEmpNumber"));
                // Bill status is passed as its stored value and turned into display text by
                // GetTitleBillStatus.
                res.AddTitle("FBillStatusT", this.GetTitleBillStatus(frmBCollection_Filter["FBillStatus"].ToString()));

            }
            return res;
        }
        /// <summary>
        ///  生成报表SQL
        /// 报表临时表名会从外部传递进来
        /// </summary>
        /// <param name="filter"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            Kingdee.BOS.Core.CommonFilter.FilterParameter parentFilter = filter.GetParentReportFilter();
            // When the report is opened by drilling from a parent report, the parent's selected
            // row supplies organization, business date and bill number. The single business date
            // becomes both the begin and end date, so the query covers exactly that day.
            if (parentFilter != null && flag == 0)
            {
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                filter.FilterParameter.CustomFilter["FOrgID"] = currentRow["FOrgID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = currentRow["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FEndDate"] = currentRow["FBusinessDate"];
                filter.FilterParameter.CustomFilter["FBeginBillNumber"] = currentRow["FBillNumber"];
                flag = 1;
            }

            // All work happens in one batch: the generated SQL inserts into the work table, copies
            // to tableName and truncates, so nothing stays in the work table between queries.
            SetRptData(tableName, filter);

        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // DropTmpTbl runs before the base cleanup, while this instance still holds the work
            // table name created in CreateDataTable.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> updateSql = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();
            //查询供应表数据并插入到报表临时表
            sbSql.AppendLine(this.GetRptDataSql(tableName, filter));
            // The whole multi-statement script is sent as a single SqlObject with no parameters;
            // filter values are already embedded as literals by GetWhere and its helpers.
            updateSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            // 执行数据库脚本
            DBUtils.ExecuteBatch(this.Context, updateSql);
        }
        /// <summary>
        ///  重写临时表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The name comes from the platform's temporary-table service and is kept in tmpRptTbl,
            // which GetRptDataSql and the close path both use.
            this.tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder bulidSql4CreateTable = new StringBuilder();

            bulidSql4CreateTable.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            bulidSql4CreateTable.AppendLine("     FGUID varchar(36) null, ");
            bulidSql4CreateTable.AppendLine("     FORGNUMBER varchar(30),");
            bulidSql4CreateTable.AppendLine("     FORGNAME   nvarchar(100) , ");
            bulidSql4CreateTable.AppendLine("     FBUSINESSDATE  datetime  null, ");
            bulidSql4CreateTable.AppendLine("     FMORECONT  int null default(0), ");
            bulidSql4CreateTable.AppendLine("     FBILLNUMBER  varchar(30)  null,");
            bulidSql4CreateTable.AppendLine("     FFLOORNUMBER  varchar(30)  null , ");
            bulidSql4CreateTable.AppendLine("     FFLOORNAME nvarchar(100)  null,");
            bulidSql4CreateTable.AppendLine("     FROOMNUMBER  varchar(30)  null, ");
            bulidSql4CreateTable.AppendLine("     FROOMNAME  nvarchar(100)  null , ");
            bulidSql4CreateTable.AppendLine("     FBillStatus  nvarchar(30)  null, ");
            bulidSql4CreateTable.AppendLine("     FFOODNO  nvarchar(30)  null, ");
            bulidSql4CreateTable.AppendLine("     FFOODNAME  nvarchar(100)  null, ");
            bulidSql4CreateTable.AppendLine("     FQTY  decimal(23,10)  null default(0), ");
            bulidSql4CreateTable.AppendLine("     FFREEQTY  decimal(23,10) null default(0), ");
            bulidSql4CreateTable.AppendLine("     FCANCELQTY decimal(23,10) null default(0), ");
            bulidSql4CreateTable.AppendLine("     FCAUSEID   int  null default(0), ");
            bulidSql4CreateTable.AppendLine("     FCAUSENAME  nvarchar(100)  null, ");
            bulidSql4CreateTable.AppendLine("     FTOTALAMT decimal(23,10) null default(0), ");
            bulidSql4CreateTable.AppendLine("     FORDEREMPNO nvarchar(30)  null , ");
            bulidSql4CreateTable.AppendLine("     FORDEREMPNAME nvarchar(100) null , ");
            bulidSql4CreateTable.AppendLine("     FActionTime    datetime  null,");
            bulidSql4CreateTable.AppendLine("     FCheckoutTime    datetime  null,");// 结账时间
            bulidSql4CreateTable.AppendLine("     FFEEL nvarchar(100) null , ");
            bulidSql4CreateTable.AppendLine("     FRateAMOUNT  decimal(23,10)  null default(0), ");
            bulidSql4CreateTable.AppendLine("     FTAXAMOUNT  decimal(23,10)  null default(0), ");
            bulidSql4CreateTable.AppendLine("     FNOTAXSALEAMT  decimal(23,10)  null default(0), ");
            bulidSql4CreateTable.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            bulidSql4CreateTable.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            bulidSql4CreateTable.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            //增加排序字段
            bulidSql4CreateTable.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            // Detail rows are inserted with 0 here. Since the final copy sorts by FSUMSORT first,
            // rows carrying the larger summary codes sort after all details.
            bulidSql4CreateTable.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            bulidSql4CreateTable.AppendLine(" ) ");
            // RequiresNew makes the CREATE TABLE commit in its own transaction, independent of any
            // transaction already active on the caller, so the table exists for the later batches.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, bulidSql4CreateTable.ToString());
                transactionScope.Complete();
            }
        }
        /// <summary>
        /// 准备报表数据
        /// 生成临时表，默认添加了一些杂项字段
        /// </summary>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject frmBCollection_Filter = filter.FilterParameter.CustomFilter;

            //开始日期
            string startDate; string endData;
            // Dates are formatted as yyyy-MM-dd only to choose the split sources; GetWhere formats
            // the same dates separately for the WHERE clause.
            DateTime date = Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FBeginDate"));
            startDate = date.ToString("yyyy-MM-dd");
            endData = Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FEndDate")).ToString("yyyy-MM-dd");
            //分表名
            string sTableName1, sTableName2, sTableName3; ///分表名
            // Each call returns the text used below as the FROM or JOIN source over the
            // start-to-end range; the three results are aliased b, bs and bf.
            sTableName1 = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_Bill", startDate, endData);
            sTableName2 = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillState", startDate, endData);
            sTableName3 = SysReportBaseServiceExt.GetSplitTableSQL(this.Context, "POS_BillFood", startDate, endData);
            // 生成临时表SQL，生成报表临时表名及生成报表数据
            StringBuilder dataSql = new StringBuilder();
            // 生成临时表SQL

            dataSql.AppendLine(string.Format("/*dialect*/INSERT INTO {0}", this.tmpRptTbl));
            // Column list for the INSERT. Its order must match the SELECT items below one for one,
            // because the insert is positional. FORDER is not listed, so it takes its default
            // empty string.
            dataSql.AppendLine(" (FGUID,FORGNUMBER,FORGNAME,FBUSINESSDATE,FMORECONT,FBILLNUMBER,FFLOORNUMBER");
            dataSql.AppendLine(" ,FFLOORNAME,FROOMNUMBER,FROOMNAME,FBillStatus,FFOODNO,FFOODNAME,FQTY,FFREEQTY");
            dataSql.AppendLine(" ,FCANCELQTY,FCAUSEID,FCAUSENAME,FTOTALAMT,FORDEREMPNO,FORDEREMPNAME,FActionTime,FCheckoutTime,FFEEL,FRateAMOUNT,FTAXAMOUNT,FNOTAXSALEAMT,");
            dataSql.AppendLine("     FPriceDecimal,");
            dataSql.AppendLine("     FAmountDecimal, ");
            dataSql.AppendLine("     FQtyDecimal, ");
            dataSql.AppendLine("     FSUMSORT");
            dataSql.AppendLine(" )");
            // NEWID gives every detail row a fresh FGUID.
            dataSql.AppendLine(" SELECT  NEWID()");
            dataSql.AppendLine(",TORG.FNUMBER as FORGNUMBER,T5.FNAME as FORGNAME --组织");
            dataSql.AppendLine(",b.ShopDay as FBUSINESSDATE,  --营业日期");
            dataSql.AppendLine("bs.MoreCont as FMoreCont --更次");
            // Turns the stream ID into a five-character, zero-padded bill number. For streamID 42:
            // 100000 + 42 = 100042, char(6) gives "100042", and characters 2 to 6 give "00042".
            // GetWhere and getAdvancedWhere use the same expression so their filters match this
            // column.
            dataSql.AppendLine(",substring(convert(char(6),100000 + bs.streamID),2,5) as FBillNumber");
            dataSql.AppendLine(",f.FNumber as FFloorNumber,fl.FName as FFloorName--楼层");
            dataSql.AppendLine(",b.RoomNo as FRoomNumber, rl.FName as FRoomName--房台");
            dataSql.AppendLine(", bsd.StateName AS FStatusName--账单状态");
            dataSql.AppendLine(",bf.FoodNo as FFOODNO,bf.FoodName--食品");
            dataSql.AppendLine(",bf.qty FQTY --下单数量");
            dataSql.AppendLine(",bf.FreeQty --招待数量");
            dataSql.AppendLine(",bf.CancelQty --取消数量");
            dataSql.AppendLine(",bf.CauseID as FCAUSEID,T5C.FNAME as FCAUSENAME --取消原因");
            dataSql.AppendLine(",isnull(bf.TotalAmt,0) FTOTALAMT--销售金额");
            dataSql.AppendLine(",TST.FNUMBER FORDEREMPNO --下单员工编码");
            dataSql.AppendLine(",TST.FNAME FORDEREMPNAME ");
            dataSql.AppendLine(",bs.ActionTime as FActionTime,bs.DoneTime as FCheckoutTime --开台时间，结账时间");
            dataSql.AppendLine(",bf.Feel FFEEL --口味 ");
            dataSql.AppendLine(",isnull(bf.FoodRate,0) as FRateAMOUNT --税率 ");
            dataSql.AppendLine(",isnull(bf.RateAmt,0) as FTAXAMOUNT--税额");
            dataSql.AppendLine(",isnull(bf.RateNotTotalAmt,0) as FNOTAXSALEAMT--不含税销售金额 ");
            #region 精度初始化
            // 精度初始化
            dataSql.AppendLine(" ,2 AS FPriceDecimal, ");
            dataSql.AppendLine(" 2 AS FAmountDecimal, ");
            dataSql.AppendLine(" 2 AS FQtyDecimal, ");
            // Every inserted row gets precision 2 for price, amount and quantity, and FSUMSORT 0
            // to mark it as a detail row.
            dataSql.AppendLine(" 0 AS FSUMSORT");
            #endregion
            //来源列表
            dataSql.AppendLine(string.Format("FROM {0} bs ", sTableName2));
            // Food lines and bill headers are matched on both bill ID and shop ID, so equal bill
            // IDs from different shops are kept apart.
            dataSql.AppendLine(string.Format("LEFT JOIN {0} bf ON bf.BillID = bs.BillID and bf.FShopID = bs.FShopID ", sTableName3));

            //账单基本     
            dataSql.AppendLine(string.Format("LEFT JOIN {0} b ON b.BillID = bf.BillID  and b.FShopID = bf.FShopID ", sTableName1));
            //组织
            dataSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS TORG with (nolock) ON bf.fshopid=TORG.FORGID");
            // Name tables are joined on the current user's locale ID so names appear in the user's
            // language. A missing translation leaves the name null rather than dropping the row.
            dataSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L T5 with (nolock) ON T5.FORGID=bf.fshopid AND T5.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            //账单状态表
            dataSql.AppendLine("LEFT JOIN POS_BillStateDef bsd with (nolock) ON bsd.BillState = bs.BillState and bsd.FShopID = bs.FShopID ");
            // 房台表
            dataSql.AppendLine("LEFT OUTER JOIN POS_Rooms r with (nolock) ON b.RoomNo = r.FNumber AND R.FUSEORGID = B.FSHOPID  ");
            dataSql.AppendLine(string.Format("LEFT JOIN  POS_Rooms_L rl with (nolock) on rl.FID=r.FID and rl.FLocaleID = {0} ", this.Context.UserLocale.LCID.ToString()));

            // 楼层表
            dataSql.AppendLine("LEFT OUTER JOIN POS_Floor f with (nolock) ON f.FID = r.FFloorInfo ");
            dataSql.AppendLine(string.Format("LEFT JOIN POS_Floor_L fl with (nolock) ON fl.FID = f.FID and fl.FlocaleID = {0}", this.Context.UserLocale.LCID.ToString()));
            //取消原因表
            dataSql.AppendLine("LEFT JOIN POS_Cause C with (nolock) ON C.FNUMBER = bf.CauseID AND C.FUSEORGID = bf.FShopID  ");
            dataSql.AppendLine(string.Format(" LEFT JOIN POS_Cause_L T5C with (nolock) ON T5C.fid=C.FID AND T5C.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            //下单员工
            dataSql.AppendLine("LEFT OUTER JOIN T_SEC_USER TST with (nolock) ON BF.OrderEmpID=TST.FUserID ");

            // 1=1 lets every condition from GetWhere and getAdvancedWhere begin with AND, and
            // either of them may be empty.
            dataSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", this.GetWhere(filter), this.getAdvancedWhere(filter)));
            //手动SQL 排序  上面临时表变化了 这里只对应下面的select的字段且前面追加FSUMSORT

            sumOrderby = "FSUMSORT";
            // FSUMSORT always leads the order list and the user's sort is appended after it, so
            // "FBILLNUMBER DESC" becomes "FSUMSORT,FBILLNUMBER DESC".
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }
            // KSQL_SEQ, from the base class, is filled with that order list and appended as one
            // more select column in the copy below.
            string seqSql = string.Format(KSQL_SEQ, sumOrderby);

            dataSql.AppendLine("SELECT FORGNUMBER,FORGNAME,FBUSINESSDATE,FMoreCont,FBILLNUMBER,FFLOORNUMBER");
            dataSql.AppendLine(",FFLOORNAME,FROOMNUMBER,FROOMNAME,FBillStatus,FFOODNO,FFOODNAME,FQTY,FFREEQTY");
            dataSql.AppendLine(",FCANCELQTY,FCAUSEID,FCAUSENAME,FTOTALAMT,FORDEREMPNO,FORDEREMPNAME,FActionTime,FCheckoutTime,FFEEL,FRateAMOUNT,FTAXAMOUNT,FNOTAXSALEAMT,");
            dataSql.AppendLine(" FPriceDecimal, FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT ");
            // SELECT INTO creates tableName, the report table passed in by the platform, from the
            // work table's columns plus the sequence column.
            dataSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", seqSql, tableName, this.tmpRptTbl));
            // The work table is emptied at the end of the same batch, so the next build starts
            // with no rows left from the previous one.
            dataSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            return dataSql.ToString();
        }

        /// <summary>
        /// 获取汇总字段
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            // Four columns are summed: ordered, free and cancelled quantities and the sales
            // amount. Tax and non-tax amounts are not in this list.
            SummaryField field = new SummaryField("FQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);
            field = new SummaryField("FFREEQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);
            field = new SummaryField("FCANCELQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);
            field = new SummaryField("FTOTALAMT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(field);
            return list;
        }

        /// <summary>
        /// 获取WHERE条件
        /// </summary>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSQL = new StringBuilder();
            DynamicObject frmBCollection_Filter = filter.FilterParameter.CustomFilter;

            // Without an organization the clause " AND 1<>1" is added, so the report returns no
            // rows; the remaining conditions are still appended.
            if (this.GetDataByKey(frmBCollection_Filter, "FOrgId").Length > 0)
            {
                // ToIdList turns the stored comma-separated organization IDs into integers before
                // they are embedded. The business date range that follows uses the begin and end
                // dates as short date strings and includes both ends.
                sbSQL.AppendLine(string.Format(" AND bf.FShopID in ({0})", this.ToIdList(frmBCollection_Filter["FOrgId"].ToString())));
                sbSQL.AppendLine(string.Format(" AND b.ShopDay BETWEEN '{0}' AND '{1}' ",
                                                  Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FBeginDate")).ToShortDateString(),
                                                   Convert.ToDateTime(this.GetDataByKey(frmBCollection_Filter, "FEndDate")).ToShortDateString()));
            }
            else
            {
                // This branch runs whenever GetDataByKey returns an empty string for the
                // organization.
                sbSQL.AppendLine(" AND 1<>1");
            }

            //更次
            if (frmBCollection_Filter["FBeginMoreCont"].ToString() != "0")
            {
                // A value of "0" means no shift filter. Any other value is quoted, with single
                // quotes doubled, and matched exactly.
                sbSQL.AppendLine(string.Format(" AND bs.MoreCont in ('{0}') ", frmBCollection_Filter["FBeginMoreCont"].ToString().Replace("'", "''")));
            }

            //账单号
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBeginBillNumber")))
            {
                // The bill number is compared against the same padded expression used in the
                // select, so the user enters the five-character form, such as "00042".
                sbSQL.AppendLine(string.Format(" AND substring(convert(char(6),100000 + bs.streamID),2,5) in ('{0}') ", this.GetDataByKey(frmBCollection_Filter, "FBeginBillNumber").ToString().Replace("'", "''")));
            }

            //楼层
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBeginFloorNumber")))
            {
                // The floor, room, food and employee filters all go through getNumberByKey, and an
                // empty result adds no condition. Floor, room and food read the "number" key,
                // while the employee filter reads "FNumber".
                string sTempFloorNumber = getNumberByKey(frmBCollection_Filter, "FBeginFloorNumber", "number");
                if (sTempFloorNumber != "")
                {
                    sbSQL.AppendLine(string.Format(" AND f.FNUMBER in({0}) ", sTempFloorNumber));
                }
            }
            //房台
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBeginRoomNumber")))
            {
                string sTempSql = getNumberByKey(frmBCollection_Filter, "FBeginRoomNumber", "number");
                if (sTempSql != "")
                {
                    sbSQL.AppendLine(string.Format(" AND  r.FNUMBER in({0}) ", sTempSql));
                }
            }
            //食品编码
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBeginFoodNo")))
            {
                string sTempSql = getNumberByKey(frmBCollection_Filter, "FBeginFoodNo", "number");
                if (sTempSql != "")
                {
                    sbSQL.AppendLine(string.Format(" AND  bf.FoodNo in({0}) ", sTempSql));
                }
            }
            //下单员工
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBeginOrderEmpNumber")))
            {
                string sTempSql = getNumberByKey(frmBCollection_Filter, "FBeginOrderEmpNumber", "FNumber");
                if (sTempSql != "")
                {
                    sbSQL.AppendLine(string.Format(" AND  TST.FNUMBER in({0}) ", sTempSql));
                }
            }

            //账单状态
            if (!string.IsNullOrEmpty(this.GetDataByKey(frmBCollection_Filter, "FBillStatus")))
            {
                //FBillStatus是字段的ID或者名称，所以必须转化成int型
                billStatusEnum = (DiningRptEnums.BillStatusEnum)Convert.ToInt64(frmBCollection_Filter["FBillStatus"]);
                // The status is stored as a number and cast to the enum; a value matching none of
                // the four cases adds no status condition.
                switch (billStatusEnum)
                {
                    //正常业务
                    case DiningRptEnums.BillStatusEnum.KdBillNormal:
                        // Each enum case maps to a BillState value: normal to 49, cancelled to 50,
                        // resupply to 51. The all-status case restricts the result to those three
                        // values.
                        sbSQL.AppendLine(" AND bs.BillState=49 ");
                        break;
                    //取消业务
                    case DiningRptEnums.BillStatusEnum.KdBillCancel:
                        sbSQL.AppendLine(" AND bs.BillState=50 ");
                        break;
                    //补录业务
                    case DiningRptEnums.BillStatusEnum.KdBillResupply:
                        sbSQL.AppendLine(" AND bs.BillState=51 ");
                        break;
                    //全部状态
                    case DiningRptEnums.BillStatusEnum.KdBillALL:
                        sbSQL.AppendLine(" AND bs.BillState in(49,50,51) ");
                        break;
                    default:
                        break;
                }
            }
            return sbSQL.ToString();
        }
        /// <summary>
        /// 将逗号分隔的组织ID转换为数值列表
        /// </summary>
        private string ToIdList(string ids)
        {
            List<string> parts = new List<string>();
            // Empty entries are skipped, so "100001,,100002," becomes "100001,100002".
            foreach (string part in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each part must parse as a 64-bit integer. Convert.ToInt64 throws FormatException
                // otherwise, so a non-numeric ID stops the report before any SQL runs.
                parts.Add(Convert.ToInt64(part.Trim()).ToString());
            }
            return string.Join(",", parts.ToArray());
        }
        /// <summary>
        /// 高级过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string sAdvancedWhere = "";
            // The advanced filter text is uppercased and trimmed so the report column names below
            // match whatever case they were typed in. Each name is then replaced with the source
            // expression it is selected from, because this WHERE runs before the report columns
            // exist. For example, "FQTY > 5" becomes "BF.QTY > 5".
            sAdvancedWhere = filter.FilterParameter.FilterString.ToUpper().Trim();
            //组织编码
            sAdvancedWhere = sAdvancedWhere.Replace("FORGNUMBER", "TORG.FNUMBER");
            sAdvancedWhere = sAdvancedWhere.Replace("FORGNAME", "T5.FNAME");
            //营业日期
            sAdvancedWhere = sAdvancedWhere.Replace("FBUSINESSDATE", "B.SHOPDAY");
            //更次
            sAdvancedWhere = sAdvancedWhere.Replace("FMORECONT", "BS.MORECONT");
            //账单号做临时处理
            sAdvancedWhere = sAdvancedWhere.Replace("FBILLNUMBER", "substring(convert(char(6),100000 + bs.streamID),2,5)");
            //楼层编码
            sAdvancedWhere = sAdvancedWhere.Replace("FFLOORNUMBER", "F.FNUMBER");
            //楼层名称
            sAdvancedWhere = sAdvancedWhere.Replace("FFLOORNAME", "FL.FNAME");
            //房台编码
            sAdvancedWhere = sAdvancedWhere.Replace("FROOMNUMBER", "B.ROOMNO");
            //房台名称
            sAdvancedWhere = sAdvancedWhere.Replace("FROOMNAME", "RL.FNAME");

            //食品编码
            sAdvancedWhere = sAdvancedWhere.Replace("FFOODNO", "BF.FOODNO");
            //食品名称
            sAdvancedWhere = sAdvancedWhere.Replace("FFOODNAME", "BF.FOODNAME");
            //下单数量
            sAdvancedWhere = sAdvancedWhere.Replace("FQTY", "BF.QTY");
            //招待数量
            sAdvancedWhere = sAdvancedWhere.Replace("FFREEQTY", "BF.FREEQTY");
            //取消数量
            sAdvancedWhere = sAdvancedWhere.Replace("FCANCELQTY", "BF.CANCELQTY");
            //取消原因
            sAdvancedWhere = sAdvancedWhere.Replace("FCAUSEID", "C.FNUMBER");
            // The report's cancel cause ID is filtered through C.FNUMBER, because the join matches
            // C.FNUMBER to bf.CauseID.
            sAdvancedWhere = sAdvancedWhere.Replace("FCAUSENAME", "T5C.FNAME");
            //折扣金额
            sAdvancedWhere = sAdvancedWhere.Replace("FDISCAMT", "bf.DISCAMT");
            //实收金额 
            sAdvancedWhere = sAdvancedWhere.Replace("FAFTERDISCAMT", "isnull(bf.TotalAmt-bf.DiscAmt,0)");
            // 消费额
            sAdvancedWhere = sAdvancedWhere.Replace("FTOTALAMT", "bf.TOTALAMT");
            //下单人编码
            sAdvancedWhere = sAdvancedWhere.Replace("FORDEREMPNO", "TST.FNUMBER");
            //下单人
            sAdvancedWhere = sAdvancedWhere.Replace("FORDEREMPNAME", "TST.FNAME");

            //口味
            sAdvancedWhere = sAdvancedWhere.Replace("FFEEL", "BF.FEEL");
            // A non-empty result is prefixed with AND to follow the WHERE 1=1 base; an empty
            // filter returns "" and adds nothing.
            if (sAdvancedWhere != "")
            {
                sAdvancedWhere = " AND " + sAdvancedWhere;
            }

            return sAdvancedWhere;
        }
        /// <summary>
        /// 取过滤字段中所选资料的编码，拼成带引号、逗号分隔的串
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="sFidldID"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private string getNumberByKey(DynamicObject dyFilter, string sFidldID, string sKey)
        {

            DynamicObject typeInfo = null;
            // A multi-select field holds a DynamicObjectCollection whose entries each carry the
            // selected data object under the same field key. A single-select field holds that data
            // object directly.
            if (dyFilter[sFidldID].GetType() == typeof(DynamicObjectCollection))
            {
                StringBuilder aFloor = new StringBuilder();
                DynamicObjectCollection aFloors = (DynamicObjectCollection)dyFilter[sFidldID];
                foreach (DynamicObject item in aFloors)
                {
                    typeInfo = item[sFidldID] as DynamicObject;
                    if (aFloor.Length != 0)
                    {
                        aFloor.Append(",");
                    }
                    // Values are quoted, with embedded single quotes doubled, and joined with
                    // commas, so selections "A1" and "B'2" give "'A1','B''2'". An empty collection
                    // gives "", which callers treat as no filter.
                    aFloor.Append(string.Format("'{0}'", Convert.ToString(typeInfo[sKey]).Replace("'", "''")));
                }
                return aFloor.ToString();
            }
            else
            {
                // A null single selection skips the return below and falls through to return "".
                typeInfo = (DynamicObject)dyFilter[sFidldID];
                if (typeInfo != null)
                {
                    return string.Format("'{0}'", typeInfo[sKey].ToString().Replace("'", "''"));
                }
            }

            return "";
        }

    }
}
