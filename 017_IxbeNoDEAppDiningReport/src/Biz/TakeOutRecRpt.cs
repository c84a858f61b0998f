/*
 * Builds a takeout reconciliation report with one row per organization, business day and takeout
 * channel. BuilderReportSqlAndTempTable reads the dates, organizations and filter string from the
 * filter and creates a scratch table. It then loads three collections through
 * TakeOutRecServiceHelper: platform takeout sums, POS bill sums and reconciliation records. SetDt
 * merges them into a DataTable and bulk-inserts it, and the filter string then deletes rows before
 * the result is copied into the framework's table with a row number. GetReportTitles reads
 * orgidList, beginDate and endDate, so it needs a build to have run first; CloseReportInstance
 * drops the scratch table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.SCM.App;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report.Biz
{
    /// <summary>
    /// Server-side report plugin for takeout bill reconciliation; the fields below carry state from
    /// one build to the titles and to cleanup.
    /// </summary>
    [Description("外卖账单对账报表服务器插件")]
    public class TakeOutRecRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the scratch table holding merged rows before numbering; empty when none exists,
        /// and DropTmpTbl resets it after dropping.
        /// </summary>
        private string tmpRptTbl = string.Empty;
        /// <summary>
        /// The report's filter string, used as a SQL condition on the scratch table, so it must
        /// name that table's columns.
        /// </summary>
        protected string moreFilter = string.Empty;

        /// <summary>
        /// 组织ID
        /// </summary>
        private List<string> orgidList;

        /// <summary>
        /// 开始日期
        /// </summary>
        private string beginDate;

        /// <summary>
        /// 结束日期
        /// </summary>
        private string endDate;

        /// <summary>
        /// Platform takeout sums, read by FORGID, FDATE, ftakeoutchannel, FEntryID, qty and zfje in
        /// SetDt.
        /// </summary>
        private DynamicObjectCollection takeOutRecDy;

        /// <summary>
        /// POS bill sums, read by FSHOPID, SHOPDAY, ftakeoutchannel, qty and ORGAMT; each one
        /// becomes a report row.
        /// </summary>
        private DynamicObjectCollection posReconciliateDy;

        /// <summary>
        /// Reconciliation records, matched by FOrgId, FShopDate and ftakeoutchannel; they supply
        /// booked and auto-reconciled amounts and the status fields.
        /// </summary>
        private DynamicObjectCollection takeOutRecRecordDy;

        #region 基础事件
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // A normal (non-tree) report whose columns are laid out in the UI designer instead of
            // being built in code.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
        }
        /// <summary>
        /// 调整标题行
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var retTitles = new ReportTitles();
            var filterObj = filter.FilterParameter.CustomFilter;
            // Looks up organization names in the user's locale for the selected ids; the ids are
            // numeric strings joined straight into the IN list.
            string sql = $@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({string.Join(",", orgidList)}) and b.FLOCALEID = { this.Context.UserLocale.LCID} ";
            var dyOrg = DBUtils.ExecuteDynamicObject(this.Context, sql);
            List<string> orgNames = new List<string>();
            foreach (DynamicObject item in dyOrg)
            {
                orgNames.Add(item["fname"].ToString());
            }
            // Organization names are shown as one title joined with semicolons, in the order the
            // query returns them.
            retTitles.AddTitle("FOrgIDList", string.Join(";", orgNames));
            retTitles.AddTitle("FBeginDate", beginDate);
            retTitles.AddTitle("FEndDate", endDate);
            return retTitles;
        }
        /// <summary>
        /// 合计行
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Each of the seven numeric columns is summed; because every row's FDifferAmt is
            // FTakeOutAmt minus FAutoReconciliateAmt, the totals keep that relation.
            var summaryCols = new List<SummaryField>();
            SummaryField qty = new SummaryField("FPosQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FTakeOutQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FPosAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FTakeOutAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FDifferAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FReconciliateAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            qty = new SummaryField("FAutoReconciliateAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(qty);
            return summaryCols;
        }

        /// <summary>
        /// 取报表数据方法（一般报表）
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (new SessionScope())
            {
                try
                {
                    // The user's sort wins; otherwise rows sort by organization, newest date
                    // first, then channel.
                    string sortString = "";
                    if ((filter.FilterParameter.SortString).Length > 0)
                    { sortString = (filter.FilterParameter.SortString); }
                    else
                    {
                        sortString = "FOrgid,FDate Desc,ftakeoutchannel";
                    }
                    // KSQL_SEQ becomes the FIDENTITYID column in the final copy, numbering rows in
                    // the chosen sort order.
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortString); // 序列号
                    var filterObj = filter.FilterParameter.CustomFilter;
                    moreFilter = filter.FilterParameter.FilterString.Trim();
                    beginDate = "";
                    // Dates are held as short-date strings in the current culture and parsed back
                    // with Convert.ToDateTime later, so both steps rely on the same culture.
                    beginDate = Convert.ToDateTime(filterObj["FBeginDate"]).ToShortDateString();
                    endDate = "";
                    endDate = Convert.ToDateTime(filterObj["FEndDate"]).ToShortDateString();
                    // Each selected organization entry holds its id in FOrgid_id; these ids drive
                    // every query and the placeholder-row loop in SetDt.
                    var list = (filterObj["FOrgid"] as DynamicObjectCollection);
                    orgidList = new List<string>();
                    foreach (DynamicObject item in list)
                    {
                        orgidList.Add(item["FOrgid_id"].ToString());
                    }
                    #region 执行SQL数据库中间临时表提取报表数据方法
                    // 删除旧的生成新的中间临时表
                    this.DropTmpTbl();
                    this.CreateRptTbl();
                    #region 获取数据
                    #region 查询外卖平台对账数据
                    // The DataTable takes the scratch table's name, which ties the later bulk
                    // insert to that table.
                    DataTable dtTakeOutRec = this.CreateDt(this.tmpRptTbl);
                    // The three loads must all finish before SetDt, which reads all three
                    // collections.
                    this.GetTakeOutDetail();
                    #endregion
                    #region 获取POS机账单对账
                    this.GetPosBilLDetail();
                    #endregion
                    #region 获取外卖记录对账
                    this.GetTakeOutRecRecord();
                    #endregion
                    #endregion
                    // Merges the collections into rows and writes them to the scratch table.
                    this.SetDt(dtTakeOutRec);
                    #region 过滤动态报表栏信息内容的数据集
                    // Filtering runs in SQL after the insert by deleting every row that fails the
                    // condition, so it also removes placeholder rows that fail it.
                    if (moreFilter.Length > 0)
                    {
                        var xSQL = string.Format(" DELETE FROM {0} WHERE NOT ({1}) ", tmpRptTbl, moreFilter);//数据库中间表数据过滤SQL
                        DBUtils.Execute(Context, xSQL);
                    }
                    #endregion
                    // 重新动态生成有内部识别流水号的中间临时表
                    var ySQL = string.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", KSQL_SEQ, tableName, tmpRptTbl);
                    DBUtils.Execute(Context, ySQL);
                    base.BuilderReportSqlAndTempTable(filter, tableName);
                    #endregion
                }
                catch (Exception ex)
                {
                    // Rethrows with only the original message, so the original exception type and
                    // stack trace are not carried on.
                    throw new Exception(ex.Message);
                }
            }
        }

        public override void CloseReportInstance()
        {
            // Drops the scratch table when the report closes; the empty-name check in DropTmpTbl
            // makes a call with no table do nothing.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 封装数据
        /// </summary>
        private void SetDt(DataTable dt)
        {
            // Collects FEntryID of every platform row that matched a POS row, so the second loop
            // adds only unmatched platform rows.
            HashSet<string> tempSet = new HashSet<string>();
            foreach (DynamicObject item in posReconciliateDy)
            {
                var row = dt.NewRow();
                row["FOrgid"] = Convert.ToInt32(item["FSHOPID"]);
                row["FDate"] = Convert.ToDateTime(item["SHOPDAY"]);
                row["FTakeOutChannel"] = (item["ftakeoutchannel"]).ToString();
                row["FTakeOutchnName"] = (item["ftakeoutName"]).ToString();
                row["FPosQty"] = Convert.ToInt32(item["qty"]);
                row["FPosAmt"] = Convert.ToDecimal(item["ORGAMT"]);
                // Matches on organization, on the day (compared as short-date strings, so time of
                // day is ignored) and on channel; with several matches only the first is used.
                var takeOutModel = takeOutRecDy.Where(a =>
                    Convert.ToInt32(a["FORGID"]) == Convert.ToInt32(item["FSHOPID"]) &&
                    Convert.ToDateTime(a["FDATE"]).ToShortDateString() == Convert.ToDateTime(item["SHOPDAY"]).ToShortDateString() &&
                     (a["ftakeoutchannel"]).ToString() == (item["ftakeoutchannel"]).ToString()).FirstOrDefault();
                // With no platform match the takeout quantity and amount stay zero, so the row
                // shows POS sales only.
                row["FTakeOutQty"] = takeOutModel == null ? 0 : Convert.ToInt32(takeOutModel["qty"]);
                row["FTakeOutAmt"] = takeOutModel == null ? 0 : Convert.ToDecimal(takeOutModel["zfje"]);
                if (takeOutModel != null)
                {
                    tempSet.Add((takeOutModel["FEntryID"]).ToString());
                }
                // The reconciliation record is matched the same way, on organization, day and
                // channel, taking the first match.
                var takeOutRecordModel = takeOutRecRecordDy.Where(a => Convert.ToInt32(a["FOrgId"]) == Convert.ToInt32(item["FSHOPID"])
               && Convert.ToDateTime(a["FShopDate"]).ToShortDateString() == Convert.ToDateTime(item["SHOPDAY"]).ToShortDateString()
               && (a["ftakeoutchannel"]).ToString() == (item["ftakeoutchannel"]).ToString()).FirstOrDefault();
                row["FReconciliateAmt"] = takeOutRecordModel == null ? 0 : Convert.ToDecimal(takeOutRecordModel["FBookedAmt"]);
                row["FAutoReconciliateAmt"] = takeOutRecordModel == null ? 0 : Convert.ToDecimal(takeOutRecordModel["FAutoAmtSum"]);//外卖记录自动对账金额
                // Difference is platform amount minus auto-reconciled amount, and the POS amount
                // plays no part: takeout 120.50 with auto 100 gives 20.50.
                row["FDifferAmt"] = Convert.ToDecimal(row["FTakeOutAmt"]) - Convert.ToDecimal(row["FAutoReconciliateAmt"]);
                // State codes: 5 no record; 4 status 2 and bill C; 3 status 2 otherwise; 2 other
                // status with bill C; 1 other status otherwise.
                if (takeOutRecordModel == null)
                {
                    row["FDifferState"] = "5"; // 未对账
                }
                else
                {
                    switch (takeOutRecordModel["FDifferStatus"].ToString())
                    {
                        case "2":
                            // Within status 2, only bill status C gives 4; any other bill status,
                            // empty included, gives 3.
                            switch (takeOutRecordModel["FBILLSTATUS"].ToString())
                            {
                                case "C": // 差异处理完成
                                    row["FDifferState"] = "4";
                                    break;
                                default: // 存在差异
                                    row["FDifferState"] = "3";
                                    break;
                            }
                            break;
                        default: // 无差异
                            // Outside status 2, bill status C gives 2 and anything else gives 1.
                            switch (takeOutRecordModel["FBILLSTATUS"].ToString())
                            {
                                case "C": // 差异处理完成
                                    row["FDifferState"] = "2";
                                    break;
                                default: // 已对账
                                    row["FDifferState"] = "1";
                                    break;
                            }
                            break;
                    }
                }
                row["FQueryDetail"] = "查看";
                dt.Rows.Add(row);
            }
            // 只有记录没有账单
            foreach (DynamicObject item in takeOutRecDy)
            {
                if (!tempSet.Contains(item["FEntryID"].ToString()))
                {
                    var row = dt.NewRow();
                    row["FOrgid"] = Convert.ToInt32(item["FORGID"]);
                    row["FDate"] = Convert.ToDateTime(item["FDATE"]);
                    row["FTakeOutChannel"] = (item["ftakeoutchannel"]).ToString();
                    row["FTakeOutchnName"] = (item["ftakeoutName"]).ToString();
                    row["FPosQty"] = 0;
                    row["FPosAmt"] = 0;
                    row["FTakeOutQty"] = Convert.ToInt32(item["qty"]);
                    row["FTakeOutAmt"] = Convert.ToDecimal(item["zfje"]);
                    row["FReconciliateAmt"] = 0;
                    row["FAutoReconciliateAmt"] = 0;
                    // With the auto amount fixed at zero, the difference equals the full takeout
                    // amount.
                    row["FDifferAmt"] = Convert.ToDecimal(row["FTakeOutAmt"]) - Convert.ToDecimal(row["FAutoReconciliateAmt"]); ;
                    row["FDifferState"] = "5"; // 未对账
                    row["FQueryDetail"] = "查看";
                    dt.Rows.Add(row);
                }
            }
            #region 无账单无记录 以无账单为主
            // Reads the takeout channels, the assistant-data entries numbered CY06 and CY07, with
            // names in the user's locale; their entry ids are matched against FTakeOutChannel.
            string sql = $@"select distinct tba.FENTRYID takeOutId,tbal.fdatavalue ftakeoutName from T_BAS_ASSISTANTDATAENTRY tba
                 inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = tba.FENTRYID
                where fnumber in ('CY06','CY07') and tbal.flocaleid = {this.Context.UserLocale.LCID.ToString()} ";
            var dyTakeOutCh = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Fills each organization by day by channel slot that has no row yet with a zero row:
            // 2 organizations, 3 days and 2 channels allow up to 12 such rows.
            foreach (var orgid in orgidList)
            {
                // The day loop includes both ends of the range, since endDate was cut to a date
                // with no time part.
                for (DateTime beginDay = Convert.ToDateTime(beginDate); beginDay <= Convert.ToDateTime(endDate); beginDay = beginDay.AddDays(1))
                {
                    foreach (var takeOutCh in dyTakeOutCh)
                    {
                        // DataTable.Select compares FDate with a quoted short-date literal, so a
                        // match needs the stored date to have no time part and the literal to
                        // parse in the current culture.
                        var count = dt.Select($"FOrgid = {Convert.ToInt32(orgid)} and FDate = '{beginDay.ToShortDateString()}' and FTakeOutChannel = '{(takeOutCh["takeOutId"]).ToString()}'").Length;
                        if (count == 0)
                        {
                            var row = dt.NewRow();
                            row["FOrgid"] = Convert.ToInt32(orgid);
                            // The string is converted to DateTime by the column's type on
                            // assignment.
                            row["FDate"] = beginDay.ToShortDateString();
                            row["FTakeOutChannel"] = (takeOutCh["takeOutId"]).ToString();
                            row["FTakeOutchnName"] = (takeOutCh["ftakeoutName"]).ToString();
                            row["FPosQty"] = 0;
                            row["FPosAmt"] = 0;
                            row["FTakeOutQty"] = 0;
                            row["FTakeOutAmt"] = 0;
                            row["FReconciliateAmt"] = 0;
                            row["FAutoReconciliateAmt"] = 0;
                            row["FDifferAmt"] = 0;
                            row["FDifferState"] = "5"; // 未对账
                            row["FQueryDetail"] = "查看";
                            dt.Rows.Add(row);
                        }
                    }
                }
            }
            #endregion
            // Writes every collected row to the database in one bulk call, using the DataTable
            // named after the scratch table in CreateDt.
            DBUtils.BulkInserts(Context, dt);
        }


        /// <summary>
        /// 外卖明细汇总
        /// </summary>
        private void GetTakeOutDetail()
        {
            // Platform takeout sums for the date range and organizations; SetDt reads the result.
            takeOutRecDy = TakeOutRecServiceHelper.GetTakeOutDetailSum(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        /// <summary>
        /// pos机对账账单
        /// </summary>
        private void GetPosBilLDetail()
        {
            // POS bill sums; the flag from GetTakeAwaySetData tells the helper whether to merge
            // business days.
            posReconciliateDy = TakeOutRecServiceHelper.GetPosBilLDetailSum(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList, GetTakeAwaySetData());
        }

        /// <summary>
        /// 外卖对账记录
        /// </summary>
        private void GetTakeOutRecRecord()
        {
            // Reconciliation records for the same range and organizations, supplying the amounts
            // and status used for FDifferState.
            takeOutRecRecordDy = TakeOutRecServiceHelper.GetTakeOutRecRecord(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        #region 其他辅助方法

        /// <summary>
        /// 清理临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            List<string> tblList = new List<string>();
            if (!string.IsNullOrWhiteSpace(tmpRptTbl))
            {
                tblList.Add(tmpRptTbl);
                // Clearing the name before dropping makes a second call, such as from
                // CloseReportInstance after a build, do nothing.
                tmpRptTbl = ""; // 防止重复删除
            }
            if (tblList.Count > 0)
            {
                // The drop goes through ITemporaryTableService, which takes a set of table names.
                var tempTblSrv = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                tempTblSrv.DropTable(this.Context, new HashSet<string>(tblList));
            }
        }

        /// <summary>
        /// 创建DataTable
        /// </summary>
        private DataTable CreateDt(string tableName)
        {
            // Columns mirror CreateRptTbl except FGUID, which the database default fills on
            // insert, so names and types must be kept in step with that DDL.
            DataTable dt = new DataTable(tableName);  // 创建一个DataTable
            DataColumn FOrgid = new DataColumn("FOrgid", Type.GetType("System.Int32"));
            DataColumn FDate = new DataColumn("FDate", Type.GetType("System.DateTime"));
            DataColumn FTakeOutChannel = new DataColumn("FTakeOutChannel", Type.GetType("System.String"));
            DataColumn FTakeOutchnName = new DataColumn("FTakeOutchnName", Type.GetType("System.String"));
            DataColumn FPosQty = new DataColumn("FPosQty", Type.GetType("System.Int32"));
            DataColumn FTakeOutQty = new DataColumn("FTakeOutQty", Type.GetType("System.Int32"));
            DataColumn FPosAmt = new DataColumn("FPosAmt", Type.GetType("System.Decimal"));
            DataColumn FTakeOutAmt = new DataColumn("FTakeOutAmt", Type.GetType("System.Decimal"));
            DataColumn FDifferAmt = new DataColumn("FDifferAmt", Type.GetType("System.Decimal"));
            DataColumn FReconciliateAmt = new DataColumn("FReconciliateAmt", Type.GetType("System.Decimal"));
            DataColumn FAutoReconciliateAmt = new DataColumn("FAutoReconciliateAmt", Type.GetType("System.Decimal"));
            // Holds the one-character state code, matching CHAR(1) in the scratch table.
            DataColumn FDifferState = new DataColumn("FDifferState", Type.GetType("System.Char"));
            DataColumn FQueryDetail = new DataColumn("FQueryDetail", Type.GetType("System.String"));
            dt.Columns.Add(FOrgid);
            dt.Columns.Add(FDate);
            dt.Columns.Add(FTakeOutChannel);
            dt.Columns.Add(FTakeOutchnName);
            dt.Columns.Add(FPosQty);
            dt.Columns.Add(FTakeOutQty);
            dt.Columns.Add(FPosAmt);
            dt.Columns.Add(FTakeOutAmt);
            dt.Columns.Add(FDifferAmt);
            dt.Columns.Add(FReconciliateAmt);
            dt.Columns.Add(FAutoReconciliateAmt);
            dt.Columns.Add(FDifferState);
            dt.Columns.Add(FQueryDetail);
            return dt;
        }

        /// <summary>
        /// 创建一张本地表
        /// </summary>
        private void CreateRptTbl()
        {
            var tempTblSrv = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The name comes from the platform's IDBService and is kept so later steps and
            // DropTmpTbl can reach the table.
            this.tmpRptTbl = tempTblSrv.CreateTemporaryTableName(this.Context);//创建临时表表名
            string sql = string.Format(
                  @" CREATE TABLE {0} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,   --行唯一标识
                    FOrgid  INT NOT NULL DEFAULT(0),                 --组织id       
                    FDate  DATETIME  NULL,                           --营业日期
                    FTakeOutChannel VARCHAR(36) NULL,        
                    FTakeOutchnName VARCHAR(100) NULL,
                    FPosQty INT NOT NULL DEFAULT(0),   
                    FTakeOutQty INT NOT NULL DEFAULT(0),  
                    FPosAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FTakeOutAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FDifferAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FReconciliateAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FAutoReconciliateAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FDifferState CHAR(1) NULL, 
                    FQueryDetail VARCHAR(36) NOT NULL DEFAULT('查看')
                    )", this.tmpRptTbl);
            // Suppress runs the CREATE TABLE outside any ambient transaction, and Complete ends
            // the scope normally.
            using (KDTransactionScope ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(Context, sql);
                ts.Complete();
            }
        }


        /// <summary>
        /// pos机对账 是否合并营业日
        /// true 合并
        /// </summary>
        private bool GetTakeAwaySetData()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Reads the takeaway setting; only the first returned row is examined.
            sqlBuilder.Append($@"select FTAKEAWAYCBX from  T_TALNOVEL_TAKEAWAYPARAM where fid IS NOT null;");
            var data = DBUtils.ExecuteDynamicObject(this.Context, sqlBuilder.ToString());
            if (data.Count() > 0)
            {
                var merage = Convert.ToString(data[0]["FTAKEAWAYCBX"]).Trim();
                // A trimmed value of "1" means merge business days; any other value, or no row at
                // all, gives false.
                if (merage == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
