/*
 * Builds a take-out order reconciliation report for the chosen organizations and date range.
 * BuilderReportSqlAndTempTable reads the filter into fields, creates a scratch table, and loads
 * three summaries through TakeOutRecServiceHelper: take-out platform orders, POS receipts and
 * reconciliation records. SetDt merges them into one row per organization, business day and
 * take-out channel, and bulk-inserts the rows. The filter string then prunes the scratch table,
 * and its rows are copied into the framework's report table with a row number. GetReportTitles
 * reads orgidList, beginDate and endDate, so it depends on the builder having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.App.Dining.Report.Biz
{
    /// <summary>
    /// Report server plugin that keeps per-request state in fields. The builder fills them;
    /// GetReportTitles and CloseReportInstance read them afterwards.
    /// </summary>
    [Description("外卖订单对账报表服务器插件")]
    public class TakeOutOrderRecRpt: SysReportBaseService
    {

        /// <summary>
        /// Organization ids taken from the FOrgid filter entry. They feed the three data loads, the
        /// title query and the empty-row padding in SetDt.
        /// </summary>
        List<string> orgidList;
        /// <summary>
        /// Short-date strings from the filter. They are shown in the titles and converted back with
        /// Convert.ToDateTime for the loads and the day loop, so the round trip relies on the same
        /// culture both ways.
        /// </summary>
        string beginDate;
        string endDate;
        /// <summary>
        /// Take-out order summary rows, keyed by FORGID, FDATE and ftakeoutchannel, each carrying
        /// an FEntryID.
        /// </summary>
        DynamicObjectCollection takeOutRecDy;
        /// <summary>
        /// POS receipt summary rows, keyed by FSHOPID, SHOPDAY and ftakeoutchannel; each one drives
        /// one report row in SetDt.
        /// </summary>
        DynamicObjectCollection posReconciliateDy;
        /// <summary>
        /// Reconciliation record rows, keyed by FOrgId, FShopDate and ftakeoutchannel.
        /// </summary>
        DynamicObjectCollection takeOutRecRecordDy;
        /// <summary>
        /// Name of the scratch table. It is empty when no table exists, and DropTmpTbl resets it to
        /// empty after dropping.
        /// </summary>
        private string tmpRptTbl = string.Empty;
        /// <summary>
        /// Trimmed filter condition; when not empty, it is used in a DELETE ... WHERE NOT (...) on
        /// the scratch table.
        /// </summary>
        protected string moreFilter = string.Empty;
       

        /// <summary>
        /// Sets the report to the normal type and takes its columns from the UI designer before
        /// base initialization.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
        }

        /// <summary>
        /// Puts the organization names, joined with ";", and the begin and end dates into the
        /// report titles.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            // Looks up names in the user's locale only. An organization with no name row in that
            // locale drops out of the list, because the locale test is in the WHERE clause.
            String orgsql = string.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({0}) and b.FLOCALEID = {1} ", string.Join(",",orgidList),base.Context.UserLocale.LCID);
            var orgdy= DBUtils.ExecuteDynamicObject(base.Context, orgsql);
            List<string> orgNames = new List<string>();
            foreach (DynamicObject item in orgdy)
            {
                orgNames.Add(item["fname"].ToString());
            }
            reportTitles.AddTitle("FOrgIDList", string.Join(";", orgNames));
            reportTitles.AddTitle("FBeginDate", beginDate);
            reportTitles.AddTitle("FEndDate", endDate);
            return reportTitles;
        }
        /// <summary>
        /// 返回所要汇总的列和汇总类型
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
                // Asks the framework to sum the seven numeric columns. FDifferState and the text
                // columns are not summed.
                List<SummaryField> list = new List<SummaryField>();
                SummaryField summaryField = new SummaryField("FPosQty", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FTakeOutQty", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FPosAmt", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FTakeOutAmt", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FDifferAmt", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FReconciliateAmt", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                summaryField = new SummaryField("FAutoReconciliateAmt", BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
                return list;
           
        }
        /// <summary>
        /// Runs the whole pipeline in order: drop any old scratch table, create a new one, load the
        /// data, fill and insert rows, apply the filter, then copy the rows to tableName with an
        /// FIDENTITYID column. Any exception is rethrown as a new Exception carrying only the
        /// message.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (new SessionScope())
            {
#region 取数准备
                    try
                {
                    var sortstr = "";
                    // The user's sort order is used when set. Otherwise rows are ordered by
                    // organization, then date descending, then channel.
                    if (filter.FilterParameter.SortString.Length > 0)
                    {
                        sortstr = filter.FilterParameter.SortString;
                    }
                    else
                    {
                        sortstr = "FOrgid,FDate Desc,ftakeoutchannel";
                    }
                    // KSQL_SEQ becomes the ROW_NUMBER expression placed in front of the copied
                    // columns.
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortstr); 
                    var Param = filter.FilterParameter.CustomFilter;
                    moreFilter = filter.FilterParameter.FilterString.Trim();
                    // Only the date part is kept. For example, a begin of 2:00 pm and an end of
                    // 9:00 am still cover whole days in the day loop.
                    beginDate = Convert.ToDateTime(Param["FBeginDate"]).ToShortDateString();
                    endDate = Convert.ToDateTime(Param["FEndDate"]).ToShortDateString();
                    DynamicObjectCollection orgids = Param["FOrgid"] as DynamicObjectCollection;
                    orgidList = new List<string>();
                    // Each selected organization contributes its FOrgid_id value as a string.
                    foreach (DynamicObject item in orgids)
                    {
                        orgidList.Add( item["FOrgid_id"].ToString());
                    }
                    // Drops the table left by an earlier run on this instance before a new one is
                    // created, so only one scratch table is held at a time.
                    DropTmpTbl();
                    CreateRptTbl();
                    DataTable dt = CreateDt(this.tmpRptTbl);
                    // All three loads must finish before SetDt, which reads the three collections.
                    GetTakeOutOrderDetailSum();
                    GetPosOrderBilLDetailSum();
                    GetTakeOrderRecRecord();
                    SetDt(dt);
                    // The filter runs on the filled scratch table, so it can also remove padding
                    // rows added in SetDt.
                    if (moreFilter.Length > 0)
                    {
                        string str = string.Format(" DELETE FROM {0} WHERE NOT ({1}) ", this.tmpRptTbl, moreFilter);
                        DBUtils.Execute(this.Context, str);
                    }
                    // Copies every remaining scratch row into tableName using a SELECT INTO with
                    // the row-number column added.
                    string sql = string.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", KSQL_SEQ, tableName, this.tmpRptTbl);
                    DBUtils.Execute(base.Context, sql);

                    base.BuilderReportSqlAndTempTable(filter, tableName);
                   
                    #endregion
                }
                catch (Exception ex)
                {
                    
                    throw new Exception( ex.Message);
                }
            }

        }
        /// <summary>
        /// 填充报表数据并批量写入临时表
        /// </summary>
        /// <param name="dt"></param>
        private void SetDt(DataTable dt)
        {
            // Records the FEntryID of every take-out row matched to a POS row, so the second loop
            // adds only the unmatched take-out rows.
            HashSet<string> entryidSet = new HashSet<string>();
            //按收银小票汇总数据生成报表行
            foreach (var item in posReconciliateDy)
            {
                DataRow dr = dt.NewRow();
                dr["FOrgid"] = Convert.ToInt32( item["FSHOPID"]);
                dr["FDate"] = Convert.ToDateTime(item["SHOPDAY"]);
                dr["FTakeOutChannel"] =(item["ftakeoutchannel"]).ToString();
                dr["FTakeOutchnName"] = item["ftakeoutName"].ToString() ;
                dr["FPosQty"] = Convert.ToInt32(item["qty"]);
                dr["FPosAmt"] = Convert.ToDecimal(item["ORGAMT"]);
                //匹配外卖订单明细汇总数据
                DynamicObject takeOutRecDr = takeOutRecDy.FirstOrDefault(a => 
                Convert.ToInt32(a["FORGID"]) == Convert.ToInt32(item["FSHOPID"])
                &&Convert.ToDateTime( a["FDATE"]).ToShortDateString() == Convert.ToDateTime(item["SHOPDAY"]).ToShortDateString()
                &&a["ftakeoutchannel"].ToString() == item["ftakeoutchannel"].ToString());
                // Take-out quantity and amount fall back to 0 when no take-out row shares the POS
                // row's organization, day and channel. Only the first match is used.
                dr["FTakeOutQty"] =takeOutRecDr==null? 0 : Convert.ToInt32(takeOutRecDr["qty"]);
                dr["FTakeOutAmt"] = takeOutRecDr == null ? 0 : Convert.ToDecimal(takeOutRecDr["zfje"]);
                if (takeOutRecDr!=null)
                {
                    // Marks this take-out row as consumed so it is not emitted again as a
                    // take-out-only row.
                    entryidSet.Add(takeOutRecDr["FEntryID"].ToString());
                    
                }
                //匹配外卖对账记录
                DynamicObject takeOutRecRecordDr = takeOutRecRecordDy.FirstOrDefault(a =>
                Convert.ToInt32(a["FOrgId"]) == Convert.ToInt32(item["FSHOPID"])
                && Convert.ToDateTime(a["FShopDate"]).ToShortDateString() == Convert.ToDateTime(item["SHOPDAY"]).ToShortDateString()
                && a["ftakeoutchannel"].ToString() == item["ftakeoutchannel"].ToString());
                // Only the first reconciliation record with the same organization, day and channel
                // supplies the booked and automatic amounts, with 0 when none exists.
                dr["FReconciliateAmt"] = takeOutRecRecordDr == null ? 0 : Convert.ToDecimal(takeOutRecRecordDr["FBookedAmt"]);
                dr["FAutoReconciliateAmt"] = takeOutRecRecordDr == null ? 0 : Convert.ToDecimal(takeOutRecRecordDr["FAutoAmtSum"]);
                // Difference equals take-out amount minus auto-reconciled amount. For example,
                // 120.50 − 100.00 = 20.50. FPosAmt does not enter the calculation.
                dr["FDifferAmt"] = Convert.ToDecimal(dr["FTakeOutAmt"]) - Convert.ToDecimal(dr["FAutoReconciliateAmt"]);
                // State codes: 5 when no record exists; 3 or 4 when FDifferStatus is "2"; 1 or 2
                // otherwise. Within each pair, the higher code is used when FBILLSTATUS is "C".
                if (takeOutRecRecordDr == null)
                {
                    dr["FDifferState"] = "5"; //未对账
                }
                else
                {
                    switch (takeOutRecRecordDr["FDifferStatus"].ToString())
                    {
                        //有差异
                        case "2":
                            switch(takeOutRecRecordDr["FBILLSTATUS"].ToString())
                            {
                                case "C":
                                    dr["FDifferState"] = "4";
                                    break;
                                default:
                                    dr["FDifferState"] = "3";
                                    break;
                            }
                            break;
                        default:
                            switch(takeOutRecRecordDr["FBILLSTATUS"].ToString())
                            {
                                case "C":
                                    dr["FDifferState"] = "2";
                                    break;
                                default:
                                    dr["FDifferState"] = "1";
                                    break;
                            }
                            break;
                    }
                }
                dr["FQueryDetail"] = "查看";
                dt.Rows.Add(dr);
                
            }
            //补充收银小票中未匹配到的外卖订单汇总数据
            foreach (var item in takeOutRecDy)
            {
                // Take-out rows with no matching POS row get zero POS and reconciliation values,
                // so their difference equals the full take-out amount.
                if (!entryidSet.Contains(item["FEntryID"].ToString()))
                {
                    DataRow dr = dt.NewRow();
                    dr["FOrgid"] = Convert.ToInt32( item["FORGID"]) ; 
                    dr["FDate"] =Convert.ToDateTime( item["FDATE"]);
                    dr["FTakeOutChannel"] = item["ftakeoutchannel"].ToString();
                    dr["FTakeOutchnName"] = item["ftakeoutName"].ToString();
                    dr["FPosQty"] = 0;
                    dr["FPosAmt"] = 0;
                    dr["FTakeOutQty"] = Convert.ToInt32(item["qty"]);
                    dr["FTakeOutAmt"] = Convert.ToDecimal(item["zfje"]);
                    dr["FReconciliateAmt"] =  0;
                    dr["FAutoReconciliateAmt"] =  0;
                    dr["FDifferAmt"] = Convert.ToDecimal(dr["FTakeOutAmt"]) - Convert.ToDecimal(dr["FAutoReconciliateAmt"]);
                    dr["FDifferState"] = "5"; //未对账
                    dr["FQueryDetail"] = "查看";
                    dt.Rows.Add(dr);
                }
            }
            #region 日期显示
                // Loads the channel list used for padding: the assistant data entries under the
                // two listed numbers, with names in the user's locale.
                String sql = string.Format(@"select distinct tba.FENTRYID takeOutId,tbal.fdatavalue ftakeoutName from T_BAS_ASSISTANTDATAENTRY tba
                 inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = tba.FENTRYID
                where fnumber in ('CY06','CY07') and tbal.flocaleid = {0} ", base.Context.UserLocale.LCID.ToString());
                var dy = DBUtils.ExecuteDynamicObject(base.Context, sql);
            // Padding loop: every organization, every day from begin to end inclusive and every
            // channel gets a zero row unless a row already exists. For example, 2 organizations ×
            // 3 days × 2 channels gives at most 12 added rows.
            foreach (string orgid in orgidList)
            {
                for (DateTime date = Convert.ToDateTime(beginDate); date <= Convert.ToDateTime(endDate); date = date.AddDays(1))
                {
                    
                    foreach (DynamicObject item in dy)
                    {
                        // Existence is checked with DataTable.Select on organization, short-date
                        // text and channel id. A row is added only when no earlier or padded row
                        // has that key.
                        if (dt.Select(string.Format("FOrgid = {0} and FDate = '{1}' and FTakeOutChannel = '{2}'",Convert.ToInt32(orgid), date.ToShortDateString(), item["takeOutId"].ToString())).Length == 0)
                        {
                                DataRow dr = dt.NewRow();
                                dr["FOrgid"] = Convert.ToInt32(orgid);
                                // The short-date string is assigned to a DateTime column, so
                                // DataRow converts it back to a date at midnight.
                                dr["FDate"] = date.ToShortDateString();
                                dr["FTakeOutChannel"] = item["takeOutId"].ToString();
                                dr["FTakeOutchnName"] = item["ftakeoutName"].ToString();
                                dr["FPosQty"] = 0;
                                dr["FPosAmt"] = 0;
                                dr["FTakeOutQty"] = 0;
                                dr["FTakeOutAmt"] = 0;
                                dr["FReconciliateAmt"] = 0;
                                dr["FAutoReconciliateAmt"] = 0;
                                dr["FDifferAmt"] = 0;
                                dr["FDifferState"] = "5"; //未对账
                                dr["FQueryDetail"] ="查看";
                                dt.Rows.Add(dr);
                        }
                    }
                }
            }
           
            
            // Writes all rows at once. The DataTable carries the scratch table's name from
            // CreateDt, and FGUID is left to its database default.
            DBUtils.BulkInserts(base.Context, dt);
            #endregion
        }
        /// <summary>
        /// 取外卖平台订单数据
        /// </summary>
        private void GetTakeOutOrderDetailSum()
        {
            // Returns take-out order totals for the range and organizations.
            takeOutRecDy = IxbeNo.DE.TALNOVEL.ServiceHelper.TakeOutRecServiceHelper.GetTakeOutOrderDetailSum(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        private void GetPosOrderBilLDetailSum()
        {
            // Returns POS receipt totals for the range and organizations.
            posReconciliateDy = IxbeNo.DE.TALNOVEL.ServiceHelper.TakeOutRecServiceHelper.GetPosOrderBilLDetailSum(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }
        private void GetTakeOrderRecRecord()
        {
            // Returns reconciliation records for the range and organizations.
            takeOutRecRecordDy = IxbeNo.DE.TALNOVEL.ServiceHelper.TakeOutRecServiceHelper.GetTakeOrderRecRecord(Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }
        /// <summary>
        /// Drops the scratch table when the report instance closes, then lets the base class finish
        /// closing.
        /// </summary>
        public override void CloseReportInstance()
        {
            this.DropTmpTbl();
           
            base.CloseReportInstance();
        }
        /// <summary>
        /// Does nothing when no scratch table name is held. Because the name is cleared before the
        /// drop call, a second call is a no-op.
        /// </summary>
        protected void DropTmpTbl()
        {
            List<string> lstTable = new List<string>();
            if (!string.IsNullOrWhiteSpace(this.tmpRptTbl))
            {
                lstTable.Add(this.tmpRptTbl);
                this.tmpRptTbl = "";
            }
            if (lstTable.Count > 0)
            {
                // The drop goes through the temporary table service resolved from the SCM service
                // helper.
                ITemporaryTableService tmpTblSvr = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                tmpTblSvr.DropTable(this.Context, new HashSet<string>(lstTable));
            }
        }
        /// <summary>
        /// Builds an in-memory table whose columns match the scratch table except FGUID, named
        /// after tableName.
        /// </summary>
        private DataTable CreateDt(string tableName)
        {
            DataTable result = new DataTable(tableName);
            DataColumn colOrgId = new DataColumn("FOrgid", typeof(int));
            DataColumn colDate = new DataColumn("FDate", typeof(DateTime));
            DataColumn colTakeOutChannel = new DataColumn("FTakeOutChannel", typeof(string));
            DataColumn colTakeOutChnName = new DataColumn("FTakeOutchnName", typeof(string));
            DataColumn colPosQty = new DataColumn("FPosQty", typeof(int));
            DataColumn colTakeOutQty = new DataColumn("FTakeOutQty", typeof(int));
            DataColumn colPosAmt = new DataColumn("FPosAmt", typeof(decimal));
            DataColumn colTakeOutAmt = new DataColumn("FTakeOutAmt", typeof(decimal));
            DataColumn colDifferAmt = new DataColumn("FDifferAmt", typeof(decimal));
            DataColumn colReconciliateAmt = new DataColumn("FReconciliateAmt", typeof(decimal));
            DataColumn colAutoReconciliateAmt = new DataColumn("FAutoReconciliateAmt", typeof(decimal));
            // The char column matches the CHAR(1) database column. The string codes set in SetDt
            // are converted on assignment.
            DataColumn colDifferState = new DataColumn("FDifferState", typeof(char));
            DataColumn colQueryDetail = new DataColumn("FQueryDetail", typeof(string));
            result.Columns.Add(colOrgId);
            result.Columns.Add(colDate);
            result.Columns.Add(colTakeOutChannel);
            result.Columns.Add(colTakeOutChnName);
            result.Columns.Add(colPosQty);
            result.Columns.Add(colTakeOutQty);
            result.Columns.Add(colPosAmt);
            result.Columns.Add(colTakeOutAmt);
            result.Columns.Add(colDifferAmt);
            result.Columns.Add(colReconciliateAmt);
            result.Columns.Add(colAutoReconciliateAmt);
            result.Columns.Add(colDifferState);
            result.Columns.Add(colQueryDetail);
            return result;

        }
        /// <summary>
        /// Gets a fresh temporary table name and creates the scratch table under it.
        /// </summary>
        private void CreateRptTbl()
        {
            IDBService dbServ = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The name is stored before the CREATE runs, so DropTmpTbl can find this table later.
            this.tmpRptTbl = dbServ.CreateTemporaryTableName(base.Context); 

            // FGUID defaults to NEWID() and FQueryDetail defaults to the same label SetDt writes.
            // The amount columns use DECIMAL(23,10).
            string sql = string.Format(@" CREATE TABLE {0} ( 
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
            // Suppress runs the CREATE TABLE outside any ambient transaction.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(base.Context, sql);
                transactionScope.Complete();
            }
        }
    }
}
