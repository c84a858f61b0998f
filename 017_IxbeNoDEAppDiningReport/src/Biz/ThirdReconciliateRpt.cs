/*
 * Builds a reconciliation report that sets POS takings against third-party payment transaction
 * flow and reconciliation records, one row per organization, business day and settlement type.
 * BuilderReportSqlAndTempTable reads the custom filter into the shared fields (org ids, date
 * strings, extra filter) and creates a scratch table. It then loads three row sets through
 * ThirdReconciliateServiceHelper and lets SetDt merge them into a DataTable that is bulk-inserted
 * into that scratch table. Finally it copies the scratch rows, numbered by a ROW_NUMBER column,
 * into the platform's report table. GetReportTitles reads orgidList and the dates filled by the
 * build step, and CloseReportInstance drops the scratch table.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.SCM.App;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.App.Dining.Report.Biz
{
    [Description("第三方支付对账报表服务器插件")]
    public class ThirdReconciliateRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the scratch table made by CreateRptTbl; DropTmpTbl empties it again, and an
        /// empty name means there is nothing to drop.
        /// </summary>
        private string tmpRptTbl = String.Empty;//临时报表名
        /// <summary>
        /// Extra filter from the filter form, applied after the data is inserted as a DELETE of
        /// every scratch row that does not satisfy it.
        /// </summary>
        protected string moreFilter = String.Empty;//更多过滤条件
        /// <summary>
        /// Selected organization ids as strings; used in the title query's IN list, in the three
        /// data loads and in SetDt's gap-filling loop.
        /// </summary>
        private List<string> orgidList;//组织
        /// <summary>
        /// Kept as short date strings and parsed back with Convert.ToDateTime wherever a DateTime
        /// is needed, so both conversions use the current culture.
        /// </summary>
        private string beginDate;//开始日期
        private string endDate;//截止日期
        /// <summary>
        /// Transaction flow summary rows keyed by FORGID, FDATE and FPaymentMethod, with FEntryID,
        /// qty, zfje and jsfsNumber.
        /// </summary>
        private DynamicObjectCollection thirdReconciliateDy;
        /// <summary>
        /// POS summary rows keyed by FSHOPID, SHOPDAY and jsfsfid, with qty, ORGAMT and jsfsNumber.
        /// </summary>
        private DynamicObjectCollection posReconciliateDy;
        /// <summary>
        /// Reconciliation record rows keyed by FOrgId, FShopDate and FSettleType, with FBookedAmt,
        /// FAutoAmtSum, FDifferStatus and FBILLSTATUS.
        /// </summary>
        private DynamicObjectCollection thiedRecRecordDy;
        public override void Initialize()
        {
            // A normal report whose columns come from the UI designer rather than from code.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;

            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            var customPara = filter.FilterParameter.CustomFilter;
            // Looks up the names of the selected organizations in the user's locale; orgidList is
            // only filled by BuilderReportSqlAndTempTable.
            string orgsql = string.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({0}) and b.FLOCALEID = {1} ", String.Join(",", orgidList), Context.UserLocale.LCID);
            var orgdynamic = DBUtils.ExecuteDynamicObject(this.Context, orgsql);
            List<string> orgname = new List<string>();
            foreach (DynamicObject dy in orgdynamic)
            {
                orgname.Add(dy["fname"].ToString());
            }
            // All organization names go into one title, separated by semicolons.
            reportTitles.AddTitle("FOrgIDList", String.Join(";", orgname));
            reportTitles.AddTitle("FBeginDate", beginDate);
            reportTitles.AddTitle("FEndDate", endDate);
            return reportTitles;
        }

        /// <summary>
        /// 返回报表的合计列内容
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> columns = new List<SummaryField>();
            // Every quantity and amount column gets a SUM total, including the signed difference
            // column.
            SummaryField summaryField = new SummaryField("FPosQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FTransactionFlowQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FPosAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FTransactionFlowAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FDifferAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FReconciliateAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            summaryField = new SummaryField("FAutoReconciliateAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(summaryField);
            return columns;
        }

        /// <summary>
        /// 创建临时表并制作报表
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (var sessionScope = new SessionScope())
            {
                try
                {
                    string groupstr = "";
                    // A sort chosen by the user wins; otherwise rows are ordered by organization,
                    // newest date first, then settlement type. The order feeds ROW_NUMBER and so
                    // fixes FIDENTITYID.
                    if (filter.FilterParameter.SortString.Length > 0)
                    {
                        groupstr = filter.FilterParameter.SortString;
                    }
                    else
                    {
                        groupstr = "FOrgid,FDate Desc,FSettleTypeCode";
                    }

                    //生产序时字段，用于表排序及插入序时字段
                    this.KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", groupstr);
                    //根据过滤条件动态制作临时报表
                    DynamicObject customFilter = filter.FilterParameter.CustomFilter;
                    // Trimmed so that a whitespace-only filter does not trigger the DELETE further
                    // down.
                    this.moreFilter = filter.FilterParameter.FilterString.Trim();
                    this.beginDate = "";
                    // Only the date part is kept; the time of day from the filter is dropped.
                    this.beginDate = Convert.ToDateTime(customFilter["FBeginDate"]).ToShortDateString();
                    this.endDate = "";
                    this.endDate = Convert.ToDateTime(customFilter["FEndDate"]).ToShortDateString();
                    // The organization filter is a multi-select collection, and each entry holds
                    // its id under FOrgid_id.
                    DynamicObjectCollection orgs = customFilter["FOrgid"] as DynamicObjectCollection;
                    orgidList = new List<string>();
                    foreach (DynamicObject org in orgs)
                    {
                        orgidList.Add(org["FOrgid_id"].ToString());
                    }
                    // Drops the scratch table of any earlier run before creating a fresh one, so
                    // refreshing the report does not leave old tables behind.
                    this.DropTmpTbl();
                    this.CreateRptTbl();
                    {
                        // The DataTable carries the scratch table's name, and SetDt bulk-inserts
                        // into that table.
                        DataTable dt = CreateDt(tmpRptTbl);
                        // All three loads must finish before SetDt runs, because SetDt reads the
                        // fields they fill.
                        GetReconciliateDetail();
                        GetPosBilLDetail();
                        GetThirdRecRecord();
                        SetDt(dt);
                        // The filter runs against the scratch table's columns, so it can refer to
                        // computed values such as FDifferAmt or FDifferState.
                        if (moreFilter.Length > 0)
                        {
                            String where = String.Format(" DELETE FROM {0} WHERE NOT ({1}) ", tmpRptTbl, moreFilter);
                            DBUtils.Execute(this.Context, where);
                        }
                        {
                            // SELECT INTO creates the report table from the scratch rows with a
                            // leading FIDENTITYID row number; the dialect marker sends the SQL to
                            // the database as written.
                            String strSql = String.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", KSQL_SEQ, tableName, tmpRptTbl);
                            DBUtils.Execute(this.Context, strSql);
                            //制作报表
                            base.BuilderReportSqlAndTempTable(filter, tableName);
                        }
                    }
                }
                catch (Exception db)
                {
                    // Any failure is rethrown as a plain Exception that carries only the original
                    // message.
                    throw new Exception(db.Message);
                }
            }
        }

        public override void CloseReportInstance()
        {
            // The scratch table lives until the report is closed, then it is dropped before the
            // base cleanup runs.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// Fills the DataTable in three passes (POS rows, unmatched flow rows, empty placeholders)
        /// and then bulk-inserts it.
        /// </summary>
        private void SetDt(DataTable dt)
        {
            // Collects the FEntryID of every flow row matched to a POS row, so the second pass
            // only adds flow rows that had no POS partner.
            HashSet<string> modeEntryIdSet = new HashSet<string>();
            foreach (var posDy in posReconciliateDy)
            {
                DataRow newdr = dt.NewRow();
                newdr["FOrgid"] = Convert.ToInt32(posDy["FSHOPID"]);
                newdr["FDate"] = Convert.ToDateTime(posDy["SHOPDAY"]);
                newdr["FSettleTypeCode"] = Convert.ToInt32(posDy["jsfsfid"]);
                newdr["FSettleTypeNumber"] = posDy["jsfsNumber"] == null ? "" : posDy["jsfsNumber"].ToString();
                newdr["FPosQty"] = Convert.ToInt32(posDy["qty"]);
                newdr["FPosAmt"] = Convert.ToDecimal(posDy["ORGAMT"]);

                // Takes the first flow row with the same organization, the same calendar day
                // (compared as short date strings, so the time is ignored) and the same settlement
                // type; any further rows with that key are left for the second pass.
                var matrdy = thirdReconciliateDy.FirstOrDefault(a =>
                    {
                        Boolean b1 = Convert.ToInt32(a["FORGID"]) == Convert.ToInt32(posDy["FSHOPID"]);
                        if (b1)
                        {
                            DateTime time = Convert.ToDateTime(a["FDATE"]);
                            Boolean b2 = time.ToShortDateString() == Convert.ToDateTime(posDy["SHOPDAY"]).ToShortDateString();
                            if (b1 && b2)
                            {
                                Boolean b3 = Convert.ToInt32(a["FPaymentMethod"]) == Convert.ToInt32(posDy["jsfsfid"]);
                                if (b3)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    });
                // A POS row with no matching flow row shows zero flow quantity and zero flow
                // amount.
                newdr["FTransactionFlowQty"] = matrdy == null ? 0 : Convert.ToInt32(matrdy["qty"]);
                newdr["FTransactionFlowAmt"] = matrdy == null ? 0 : Convert.ToDecimal(matrdy["zfje"]);
                if (matrdy != null)
                {
                    modeEntryIdSet.Add(matrdy["FEntryID"].ToString());
                }

                // Same three-part key, matched against the reconciliation records; only the first
                // match is used.
                var revecordmatrdy = thiedRecRecordDy.FirstOrDefault(a =>
                {
                    Boolean b1 = Convert.ToInt32(a["FOrgId"]) == Convert.ToInt32(posDy["FSHOPID"]);
                    if (b1)
                    {
                        DateTime time = Convert.ToDateTime(a["FShopDate"]);
                        Boolean b2 = time.ToShortDateString() == Convert.ToDateTime(posDy["SHOPDAY"]).ToShortDateString();
                        if (b1 && b2)
                        {
                            Boolean b3 = Convert.ToInt32(a["FSettleType"]) == Convert.ToInt32(posDy["jsfsfid"]);
                            if (b3)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                });
                newdr["FReconciliateAmt"] = revecordmatrdy == null ? 0 : Convert.ToDecimal(revecordmatrdy["FBookedAmt"]);
                newdr["FAutoReconciliateAmt"] = revecordmatrdy == null ? 0 : Convert.ToDecimal(revecordmatrdy["FAutoAmtSum"]);
                // The difference is the flow amount minus the auto-reconciled amount, e.g. 100.00
                // − 80.00 = 20.00; with no record it equals the whole flow amount.
                newdr["FDifferAmt"] = Convert.ToDecimal(newdr["FTransactionFlowAmt"]) - Convert.ToDecimal(newdr["FAutoReconciliateAmt"]);
                // State codes: no record gives 5; FDifferStatus "2" gives 4 when FBILLSTATUS is
                // "C", otherwise 3; any other FDifferStatus gives 2 when FBILLSTATUS is "C",
                // otherwise 1.
                if (revecordmatrdy == null)
                {
                    newdr["FDifferState"] = "5";
                }
                else
                {
                    switch (revecordmatrdy["FDifferStatus"].ToString())
                    {
                        case "2":
                            switch (revecordmatrdy["FBILLSTATUS"].ToString())
                            {
                                case "C":
                                    newdr["FDifferState"] = "4";
                                    break;
                                default:
                                    newdr["FDifferState"] = "3";
                                    break;
                            }
                            break;
                        default:
                            switch (revecordmatrdy["FBILLSTATUS"].ToString())
                            {
                                case "C":
                                    newdr["FDifferState"] = "2";
                                    break;
                                default:
                                    newdr["FDifferState"] = "1";
                                    break;
                            }
                            break;
                    }
                }

                // Fixed link text shown in every row for the detail drill-down.
                newdr["FQueryDetail"] = "查看";
                dt.Rows.Add(newdr);
            }
            // Second pass: flow rows that no POS row claimed become rows of their own with zero
            // POS quantity and amount.
            foreach (var reDy in thirdReconciliateDy)
            {
                if (!modeEntryIdSet.Contains(reDy["FEntryID"].ToString()))
                {
                    DataRow newdr = dt.NewRow();
                    newdr["FOrgid"] = Convert.ToInt32(reDy["FORGID"]);
                    newdr["FDate"] = Convert.ToDateTime(reDy["FDATE"]);
                    newdr["FSettleTypeCode"] = Convert.ToInt32(reDy["FPaymentMethod"]);
                    newdr["FSettleTypeNumber"] = reDy["jsfsNumber"] == null ? "" : reDy["jsfsNumber"].ToString();
                    newdr["FPosQty"] = 0;
                    newdr["FPosAmt"] = 0;
                    newdr["FTransactionFlowQty"] = Convert.ToInt32(reDy["qty"]);
                    newdr["FTransactionFlowAmt"] = Convert.ToDecimal(reDy["zfje"]);

                    // Same reconciliation lookup as in the first pass, keyed by the flow row's
                    // organization, date and payment method.
                    var revecordmatrdy = thiedRecRecordDy.FirstOrDefault(a =>
                    {
                        Boolean b1 = Convert.ToInt32(a["FOrgId"]) == Convert.ToInt32(reDy["FORGID"]);
                        if (b1)
                        {
                            DateTime time = Convert.ToDateTime(a["FShopDate"]);
                            Boolean b2 = time.ToShortDateString() == Convert.ToDateTime(reDy["FDATE"]).ToShortDateString();
                            if (b1 && b2)
                            {
                                Boolean b3 = Convert.ToInt32(a["FSettleType"]) == Convert.ToInt32(reDy["FPaymentMethod"]);
                                if (b3)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    });
                    newdr["FReconciliateAmt"] = revecordmatrdy == null ? 0 : Convert.ToDecimal(revecordmatrdy["FBookedAmt"]);
                    newdr["FAutoReconciliateAmt"] = revecordmatrdy == null ? 0 : Convert.ToDecimal(revecordmatrdy["FAutoAmtSum"]);
                    newdr["FDifferAmt"] = Convert.ToDecimal(newdr["FTransactionFlowAmt"]) - Convert.ToDecimal(newdr["FAutoReconciliateAmt"]);
                    if (revecordmatrdy == null)
                    {
                        newdr["FDifferState"] = "5";
                    }
                    else
                    {
                        switch (revecordmatrdy["FDifferStatus"].ToString())
                        {
                            case "2":
                                switch (revecordmatrdy["FBILLSTATUS"].ToString())
                                {
                                    case "C":
                                        newdr["FDifferState"] = "4";
                                        break;
                                    default:
                                        newdr["FDifferState"] = "3";
                                        break;
                                }
                                break;
                            default:
                                switch (revecordmatrdy["FBILLSTATUS"].ToString())
                                {
                                    case "C":
                                        newdr["FDifferState"] = "2";
                                        break;
                                    default:
                                        newdr["FDifferState"] = "1";
                                        break;
                                }
                                break;
                        }
                    }

                    newdr["FQueryDetail"] = "查看";
                    dt.Rows.Add(newdr);
                }
            }

            // Distinct settlement types used by collection accounts with document status C and
            // forbid status A, limited to the listed categories; these are the types that get
            // placeholder rows.
            String sql = @"select distinct FSETTLETYPE as JSFSFID,b.fnumber as jsfsNumber from  T_TALNOVEL_CollectionAccount a 
inner join T_BD_SETTLETYPE b on a.FSETTLETYPE=b.fid
where b.FSETTLECATEGORY IN ('19','111','20','110') and a.fdocumentstatus = 'C' and a.fforbidstatus= 'A'
";
            var dynamicMeth = DBUtils.ExecuteDynamicObject(this.Context, sql);

            // Third pass: every organization × day × settlement type combination without a row
            // gets a zero row with state 5. For example, 2 organizations, 3 days and 4 types give
            // 24 combinations, minus those already filled.
            foreach (String orgid in orgidList)
            {
                // Both ends of the date range are included, and the day step is one calendar day.
                for (DateTime i = Convert.ToDateTime(beginDate); i <= Convert.ToDateTime(endDate); i = i.AddDays(1))
                {
                    foreach (DynamicObject meth in dynamicMeth)
                    {
                        // The check runs against the in-memory rows, including placeholders added
                        // earlier in this loop, so no combination is added twice.
                        if (dt.Select(String.Format("FOrgid = {0} and FDate = '{1}' and FSettleTypeCode = {2}",
                            Convert.ToInt32(orgid), i.ToShortDateString(), Convert.ToInt32(meth["JSFSFID"]))).Length == 0)
                        {
                            DataRow newdr = dt.NewRow();
                            newdr["FOrgid"] = Convert.ToInt32(orgid);
                            // A short date string is written into the DateTime column, and the
                            // DataTable converts it when it is stored.
                            newdr["FDate"] = i.ToShortDateString();
                            newdr["FSettleTypeCode"] = Convert.ToInt32(meth["JSFSFID"]);
                            newdr["FSettleTypeNumber"] = meth["jsfsNumber"] == null ? "" : meth["jsfsNumber"].ToString();
                            newdr["FPosQty"] = 0;
                            newdr["FPosAmt"] = 0;
                            newdr["FTransactionFlowQty"] = 0;
                            newdr["FTransactionFlowAmt"] = 0;
                            newdr["FReconciliateAmt"] = 0;
                            newdr["FAutoReconciliateAmt"] = 0;
                            newdr["FDifferAmt"] = 0;
                            newdr["FDifferState"] = "5";
                            newdr["FQueryDetail"] = "查看";
                            dt.Rows.Add(newdr);
                        }
                    }
                }
            }

            // All rows from the three passes are written to the scratch table in one bulk insert.
            DBUtils.BulkInserts(this.Context, dt);
        }

        /// <summary>
        /// Flow summary for the selected organizations between the begin and end dates, both parsed
        /// back from their strings.
        /// </summary>
        private void GetReconciliateDetail()
        {
            this.thirdReconciliateDy = ThirdReconciliateServiceHelper.GetReconciliateDetailSum(this.Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        private void GetPosBilLDetail()
        {
            // POS summary for the same organizations and date range.
            this.posReconciliateDy = ThirdReconciliateServiceHelper.GetPosBilLDetailSum(this.Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        private void GetThirdRecRecord()
        {
            // Reconciliation records for the same organizations and date range.
            this.thiedRecRecordDy = ThirdReconciliateServiceHelper.GetThirdRecRecord(this.Context, Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate), orgidList);
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            var tblNames = new List<string>();
            // Acts only when a name is held, and clears the name, so a second call (for example
            // from CloseReportInstance after a rebuild) does nothing.
            if (!string.IsNullOrWhiteSpace(this.tmpRptTbl))
            {
                tblNames.Add(this.tmpRptTbl);
                this.tmpRptTbl = "";
            }
            if (tblNames.Count > 0)
            {
                // The drop goes through the temporary table service, which takes a set of names.
                var temporaryTableService = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                temporaryTableService.DropTable(this.Context, new HashSet<string>(tblNames));
            }
        }

        /// <summary>
        /// The columns mirror the scratch table, except FGUID, which the database fills through its
        /// NEWID() default.
        /// </summary>
        private DataTable CreateDt(String tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add(new DataColumn("FOrgid", typeof(int)));
            dt.Columns.Add(new DataColumn("FDate", typeof(DateTime)));
            dt.Columns.Add(new DataColumn("FSettleTypeCode", typeof(int)));
            dt.Columns.Add(new DataColumn("FSettleTypeNumber", typeof(string)));
            dt.Columns.Add(new DataColumn("FPosQty", typeof(int)));
            dt.Columns.Add(new DataColumn("FTransactionFlowQty", typeof(int)));
            dt.Columns.Add(new DataColumn("FPosAmt", typeof(Decimal)));
            dt.Columns.Add(new DataColumn("FTransactionFlowAmt", typeof(Decimal)));
            dt.Columns.Add(new DataColumn("FDifferAmt", typeof(Decimal)));
            dt.Columns.Add(new DataColumn("FReconciliateAmt", typeof(Decimal)));
            dt.Columns.Add(new DataColumn("FAutoReconciliateAmt", typeof(Decimal)));
            // A single character, matching the CHAR(1) column it is inserted into.
            dt.Columns.Add(new DataColumn("FDifferState", typeof(char)));
            dt.Columns.Add(new DataColumn("FQueryDetail", typeof(string)));
            return dt;
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        private void CreateRptTbl()
        {
            // The platform hands out the temporary table name, and the DropTmpTbl calls later
            // remove that table.
            var dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
            String strSql = String.Format(@" CREATE TABLE {0} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,   --行唯一标识
                    FOrgid  INT NOT NULL DEFAULT(0),                 --组织id       
                    FDate  DATETIME  NULL,                           --营业日期
                    FSettleTypeCode INT NOT NULL DEFAULT(0),         --结算方式id
                    FSettleTypeNumber VARCHAR(36) NOT NULL DEFAULT(''), --结算方式编码
                    FPosQty INT NOT NULL DEFAULT(0),   
                    FTransactionFlowQty INT NOT NULL DEFAULT(0),  
                    FPosAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FTransactionFlowAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FDifferAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FReconciliateAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FAutoReconciliateAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),
                    FDifferState CHAR(1) NULL, 
                    FQueryDetail VARCHAR(36) NOT NULL DEFAULT('查看')
                    )", this.tmpRptTbl);
            // Suppress runs the CREATE TABLE outside any ambient transaction and commits it on its
            // own.
            using (var ts = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(this.Context, strSql);
                ts.Complete();
            }
        }
    }
}
