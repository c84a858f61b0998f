/*
 * Builds a per-store, per-day reconciliation report that compares POS daily business totals with
 * audited revenue-financial bills. BuilderReportSqlAndTempTable reads the filter into instance
 * fields, recreates a private temp table, loads both data sets into memory, lets SetDt merge them
 * into a DataTable that is bulk-inserted, and then copies that table into the report table with a
 * row number. GetReportTitles reuses the store list and dates kept in those fields, so it relies
 * on the build step having run first. The private temp table is dropped at the start of each build
 * and when the report closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.Dining.Report.Biz
{
    /// <summary>
    /// The filter values and both loaded data sets are kept as instance state between the build,
    /// title and close calls.
    /// </summary>
    [Description("营收-财务对账报表服务器插件")]
    public class ReventeFinanceRecRpt : SysReportBaseService
    {
        #region 参数

        /// <summary>
        /// Store ids as digit strings, joined straight into the SQL IN lists and parsed back to int
        /// in SetDt.
        /// </summary>
        List<string> orgidList;
        /// <summary>
        /// Name of the private temp table; empty means there is nothing to drop.
        /// </summary>
        string tmpRptTbl = string.Empty;
        /// <summary>
        /// Short-date strings with the time dropped; they serve both as inclusive SQL bounds and as
        /// the day-loop bounds in SetDt.
        /// </summary>
        string beginDate;
        string endDate;
        /// <summary>
        /// Filter value: "2" drops days whose amounts match, "3" drops days whose amounts differ,
        /// and any other value keeps all days.
        /// </summary>
        string differState;
        /// <summary>
        /// Filled by GetPosBusSumData; SetDt searches it by fshopid and fshopday.
        /// </summary>
        DynamicObjectCollection posBusSumRecDy; //POS营业汇总数据包
        /// <summary>
        /// Filled by GetReventeFinanceData with one row per org and date; SetDt searches it by
        /// forgid and FDate.
        /// </summary>
        DynamicObjectCollection reventeFinancRecDy;//营收-财务对账数据包

        #endregion

        /// <summary>
        /// 初始化报表属性
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            //表标题栏和表体字段是否由UI配置，若是true则GetReportTitles和BuilderReportSqlAndTempTable方法中不需要返回标题字段和列信息
            base.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
        }

        /// <summary>
        /// 返回表标题
        /// </summary>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles titles = new ReportTitles();
            // dyFilter is not used; the titles come from the fields set during the build.
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;

            // The store names are read in the user's locale and joined with ";" into one title.
            string sql = string.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({0}) and b.FLOCALEID = {1} ",
                                        string.Join(",", orgidList), Context.UserLocale.LCID);

            DynamicObjectCollection orgNameRows = DBUtils.ExecuteDynamicObject(Context, sql);
            List<string> orgnames = new List<string>();
            foreach (var item in orgNameRows)
            {
                orgnames.Add(item["fname"].ToString());
            }
            titles.AddTitle("FOrgIDList", string.Join(";", orgnames));
            titles.AddTitle("FBeginDate", beginDate);
            titles.AddTitle("FEndDate", endDate);
            return titles;
        }

        /// <summary>
        /// 合计行列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The five numeric report columns get a SUM total row.
            var cols = new List<SummaryField>();
            SummaryField item = new SummaryField("FPosBillNum", BOSEnums.Enu_SummaryType.SUM);
            cols.Add(item);
            item = new SummaryField("FRevenueFinancialNum", BOSEnums.Enu_SummaryType.SUM);
            cols.Add(item);
            item = new SummaryField("FPosAmt", BOSEnums.Enu_SummaryType.SUM);
            cols.Add(item);
            item = new SummaryField("FRevenueFinancialAmt", BOSEnums.Enu_SummaryType.SUM);
            cols.Add(item);
            item = new SummaryField("FDifferAmt", BOSEnums.Enu_SummaryType.SUM);
            cols.Add(item);
            return cols;
        }

        /// <summary>
        /// 构建报表临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (var scope = new SessionScope())
            {
                try
                {
                    var orderField = "";
                    // A user sort string is used only when every part names a report column, with
                    // an optional ASC or DESC. Otherwise the default is store ascending, then date
                    // descending.
                    if (filter.FilterParameter.SortString.Length > 0 && IsSortOnReportColumns(filter.FilterParameter.SortString))
                    {
                        orderField = filter.FilterParameter.SortString;
                    }
                    else
                    {
                        orderField = $"FOrgid,FDate Desc";
                    }

                    // The ROW_NUMBER expression becomes FIDENTITYID in the final table, so rows
                    // are numbered in the chosen order.
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", orderField);

                    DynamicObject dyFilter = filter.FilterParameter.CustomFilter;

                    beginDate = "";
                    beginDate = Convert.ToDateTime(dyFilter["FBeginDate"]).ToShortDateString();
                    endDate = "";
                    endDate = Convert.ToDateTime(dyFilter["FEndDate"]).ToShortDateString();
                    differState = dyFilter["FdifferState"].ToString();
                    var orgvols = dyFilter["FOrgid"] as DynamicObjectCollection;
                    orgidList = new List<string>();
                    foreach (var orginfo in orgvols)
                    {
                        // Each org id is read as Int64 and written back as plain digits, so the IN
                        // list holds only numbers.
                        orgidList.Add(Convert.ToInt64(orginfo["FOrgid_id"]).ToString());
                    }
                    // Drops any table left from an earlier run on this instance before a new one
                    // is created.
                    DropTmpTbl();

                    CreateRptTbl();

                    // The DataTable takes the temp table's name, so it must be created after
                    // CreateRptTbl assigns tmpRptTbl.
                    var dt = CreateDt(tmpRptTbl);

                    //收集POS跑总数据
                    GetPosBusSumData();
                    //获取营收-财务对账数据
                    GetReventeFinanceData();
                    SetDt(dt);

                    // Copies the filled temp table into the platform-supplied tableName and adds
                    // the FIDENTITYID row number in front of its columns.
                    var sql = string.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", KSQL_SEQ, tableName, tmpRptTbl);

                    DBUtils.Execute(Context, sql);
                    base.BuilderReportSqlAndTempTable(filter, tableName);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        //关闭的时候 删掉临时表
        public override void CloseReportInstance()
        {
            // Removes the private temp table. The platform's own report table is handled by the
            // base call.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 临时表放数据
        /// </summary>
        /// <param name="dt"></param>
        private void SetDt(DataTable dt)
        {
            //循环数据门店，作为某一天的相关性数据：
            foreach (var orgVo in orgidList)
            {
                //循环起始时间开始到结束时间结束
                for (var dtm = Convert.ToDateTime(beginDate); dtm <= Convert.ToDateTime(endDate); dtm = dtm.AddDays(1))
                {
                    //获取那一天的营收数据
                    var posBusVo = posBusSumRecDy.FirstOrDefault(a => Convert.ToInt32(a["fshopid"]) == Convert.ToInt32(orgVo) && Convert.ToDateTime(a["fshopday"]) == dtm);

                    //获取财务对账的营收数据
                    var posfincVo = reventeFinancRecDy.FirstOrDefault(a => Convert.ToInt32(a["forgid"]) == Convert.ToInt32(orgVo) && Convert.ToDateTime(a["FDate"]) == dtm);

                    // A store-day with no POS row and no finance row produces no report row. When
                    // only one side exists, the other side counts as zero.
                    if (posBusVo != null || posfincVo != null)
                    {
                        var dtrow = dt.NewRow();
                        dtrow["FOrgid"] = Convert.ToInt32(orgVo);
                        dtrow["FDate"] = dtm.ToShortDateString();
                        dtrow["FPosBillNum"] = posBusVo == null ? 0 : Convert.ToInt32(posBusVo["fbillnum"]); ;
                        dtrow["FPosAmt"] = posBusVo == null ? 0 : Convert.ToDecimal(posBusVo["fbillamt"]);
                        dtrow["FRevenueFinancialNum"] = posfincVo == null ? 0 : Convert.ToInt32(posfincVo["cum"]);
                        dtrow["FRevenueFinancialAmt"] = posfincVo == null ? 0 : Convert.ToDecimal(posfincVo["FSettleAmt"]);
                        // Difference is POS minus finance. For example, POS 1200.50 and finance
                        // 1200.00 give 0.50, so the state is "2".
                        dtrow["FDifferAmt"] = (Convert.ToDecimal(dtrow["FPosAmt"]) - Convert.ToDecimal(dtrow["FRevenueFinancialAmt"]));
                        if (Convert.ToDecimal(dtrow["FDifferAmt"]) == 0)
                        {
                            dtrow["FDifferState"] = "1";
                            // With filter "2", matching days are skipped, so only differing days
                            // remain.
                            if (differState == "2")
                            {
                                //相同
                                continue;
                            }
                        }
                        else
                        {
                            dtrow["FDifferState"] = "2";
                            // With filter "3", differing days are skipped. For example, the 0.50
                            // day above is left out.
                            if (differState == "3")
                            {
                                //差异
                                continue;
                            }
                        }

                        dtrow["FQueryDetail"] = "查看";
                        dt.Rows.Add(dtrow);
                    }
                }
            }

            // All merged rows are inserted in one bulk call. The table's defaults fill FGUID,
            // which the DataTable lacks.
            DBUtils.BulkInserts(Context, dt);

        }

        /// <summary>
        /// 获取POS营业汇总表的数据
        /// </summary>
        private void GetPosBusSumData()
        {
            // Missing bill counts and amounts become 0. The date bounds are inclusive.
            var fltsql = string.Format(@"/*dialect*/ select fshopid,fshopday,isnull(fallbillnum,0) as fbillnum,isnull(fallbillamt,0) as fbillamt from POS_BILL_SHOPDAY 
                                        WHERE fshopday >= '{0}' 
                                    AND fshopday <= '{1}'
                                    AND fshopid in ({2})
                                    ORDER BY fshopid ", beginDate, endDate, string.Join(",", orgidList));

            posBusSumRecDy = DBUtils.ExecuteDynamicObject(Context, fltsql);
        }

        /// <summary>
        ///  获取营收-财务对账的数据
        /// </summary>
        private void GetReventeFinanceData()
        {
            // For each bill with status 'C', the inner query sums its settlement lines and counts
            // its POS lines. The outer query then adds these per org and date. For example, two
            // bills with settlements 300 and 200 and with 3 and 2 POS lines give FSettleAmt 500
            // and cum 5.
            var fltsql = string.Format(@"/*dialect*/ select forgid,FDate,sum(FSettleAmt) as FSettleAmt,sum(cum)as cum from(
                            select a.forgid,a.FDate,(select sum(b.fsettlementamount) from T_TALNOVEL_JALMEREN_RevenueFinancialJSFS b where a.fid = b.fid) as FSettleAmt,
                            (select count(*) from T_TALNOVEL_RevenueFinancialPos c where a.fid = c.fid) as cum from T_TALNOVEL_JALMEREN_RevenueFinancial a where a.FBillStatus='C')t
                            WHERE FDate >= '{0}' 
                            AND FDate <= '{1}'
                            AND forgid in ({2})
                            group by forgid,FDate", beginDate, endDate, string.Join(",", orgidList));

            reventeFinancRecDy = DBUtils.ExecuteDynamicObject(Context, fltsql);
        }


        #region 临时表操作

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            var tbls = new List<string>();
            //临时表是唯一的，此处可能是为了异常情况下删除残留的临时表
            if (!string.IsNullOrWhiteSpace(tmpRptTbl))
            {
                tbls.Add(tmpRptTbl);
                // The field is cleared before the drop, so a second call (for example, build
                // followed by close) drops nothing.
                tmpRptTbl = "";
            }
            if (tbls.Count > 0)
            {
                ITemporaryTableService temporaryTableService = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                temporaryTableService.DropTable(this.Context, new HashSet<string>(tbls));
            }
        }

        /// <summary>
        /// Checks a comma-separated sort string. "FDate desc, FOrgid" passes. "FDate desc nulls
        /// last" (three tokens) and "FDate," (empty part) fail. FGUID is accepted because the SQL
        /// table has it even though the DataTable does not.
        /// </summary>
        private bool IsSortOnReportColumns(string sortString)
        {
            var columns = CreateDt(string.Empty).Columns;
            foreach (var part in sortString.Split(','))
            {
                var tokens = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens.Length > 2)
                {
                    return false;
                }
                if (!columns.Contains(tokens[0]) && !string.Equals(tokens[0], "FGUID", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (tokens.Length == 2
                    && !string.Equals(tokens[1], "ASC", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(tokens[1], "DESC", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The column names here must match the temp table columns for the bulk insert.
        /// IsSortOnReportColumns also uses them as the list of columns that may be sorted on.
        /// </summary>
        private DataTable CreateDt(string tableName)
        {
            DataTable dt = new DataTable(tableName);
            DataColumn idCol = new DataColumn("FOrgid", typeof(int));
            DataColumn colDate = new DataColumn("FDate", typeof(DateTime));
            DataColumn colPosBillNum = new DataColumn("FPosBillNum", typeof(int));
            DataColumn colRevenueFinancialNum = new DataColumn("FRevenueFinancialNum", typeof(int));
            DataColumn colPosAmt = new DataColumn("FPosAmt", typeof(decimal));
            DataColumn colRevenueFinancialAmt = new DataColumn("FRevenueFinancialAmt", typeof(decimal));
            DataColumn colDifferAmt = new DataColumn("FDifferAmt", typeof(decimal));
            DataColumn colDifferState = new DataColumn("FDifferState", typeof(char));
            DataColumn colQueryDetail = new DataColumn("FQueryDetail", typeof(string));

            dt.Columns.Add(idCol);
            dt.Columns.Add(colDate);
            dt.Columns.Add(colPosBillNum);
            dt.Columns.Add(colRevenueFinancialNum);
            dt.Columns.Add(colPosAmt);
            dt.Columns.Add(colRevenueFinancialAmt);
            dt.Columns.Add(colDifferAmt);
            dt.Columns.Add(colDifferState);
            dt.Columns.Add(colQueryDetail);

            return dt;
        }

        /// <summary>
        /// Gets a fresh temp table name from the platform and creates the table. Column defaults
        /// cover FGUID and FQueryDetail.
        /// </summary>
        private void CreateRptTbl()
        {
            var dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(Context);
            var sql = String.Format(" CREATE TABLE {0} ( \r\n" +
                    " FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,   --行唯一标识\r\n" +
                    " FOrgid  INT NOT NULL DEFAULT(0),                 --组织id       \r\n" +
                    "  FDate  DATETIME  NULL,                           --营业日期\r\n" +
                    " FPosBillNum INT NOT NULL DEFAULT(0),\r\n" +
                    " FRevenueFinancialNum INT NOT NULL DEFAULT(0),\r\n" +
                    " FPosAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),\r\n" +
                    " FRevenueFinancialAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),\r\n" +
                    " FDifferAmt DECIMAL(23,10)  NOT NULL DEFAULT(0),\r\n" +
                    " FDifferState CHAR(1) NULL, \r\n" +
                    " FQueryDetail VARCHAR(36) NOT NULL DEFAULT('查看')     " +
                    " )", tmpRptTbl);

            // Suppress runs the CREATE outside any ambient transaction, so the table exists even
            // if surrounding work is rolled back.
            using (var scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                //主库执行，避免报表查询的时候读写分离查询不到主库的报表数据
                DBUtils.Execute(this.Context, sql);
                scope.Complete();
            }
        }

        #endregion
    }
}
