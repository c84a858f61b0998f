/*
 * Builds the business analysis reports through the test host on a database seeded from SQL
 * scripts, then checks their rows, headers, titles and raised errors. NewHost prepares the
 * database and a host for each test, and HsFilter supplies the inventory accounting filter that
 * several tests share. Where a report's SQL fails on the test database, the test asserts the
 * exception text to show which statement was reached. It still checks the headers or titles
 * captured by BuildReport's callback before the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using MySql.Data.MySqlClient;
using Xunit;

namespace BusiAnalysisReport.Tests
{
    /// <summary>The business analysis reports as BosHost's Host builds them, on the test database.</summary>
    public class ReportJobTests
    {
        /// <summary>
        /// Appended to a full class name, this forms the assembly-qualified type name the host
        /// creates.
        /// </summary>
        private const string Asm = ", IxbeNo.DE.App.BusiAnalysis.Report";

        /// <summary>
        /// Creates the database named by the context's DBId through a default context first,
        /// because the seeded context points at that database. Each script is split on ';'. Lines
        /// starting with '--' are dropped, and pieces left blank are skipped.
        /// </summary>
        internal static BosHost.Host NewHost(params string[] sqlFiles)
        {
            Context ctx = BosHost.Host.ContextFromSettings();
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            foreach (string file in sqlFiles)
            {
                string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", file));
                foreach (string stmt in text.Split(';'))
                {
                    // Comment lines are removed before the emptiness check, so a piece holding
                    // only comments runs nothing.
                    string sql = string.Join("\n", stmt.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
                    if (sql.Trim().Length > 0) DBUtils.Execute(ctx, sql);
                }
            }
            return new BosHost.Host(ctx);
        }

        /// <summary>The accounting book and period of hs.sql, as the inventory accounting reports read them.</summary>
        private static RptParams HsFilter()
        {
            // The id keys hold longs, and Year and Period hold ints. The four _DE keys are empty
            // collections, so nothing is selected on them.
            var filter = new RptParams();
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            custom["ACCTGSYSTEMID_ID"] = 1L;
            custom["ACCTGORGID_ID"] = 100001L;
            custom["ACCTPOLICYID_ID"] = 1L;
            custom["Year"] = 2024;
            custom["Period"] = 3;
            foreach (string key in new[] { "FACCTGRANGEID_DE", "FSTOCKID_DE", "FSTOCKORGID_DE", "FOwnerID_DE" })
            {
                custom[key] = new DynamicObjectCollection(new DynamicObjectType(key));
            }
            filter.FilterParameter.CustomFilter = custom;
            return filter;
        }

        [Fact]
        public void HsBillReportListsTheBooksRowsWithOutRowsNegated()
        {
            var host = NewHost("hs.sql");
            RptParams filter = HsFilter();
            // With FIsInOutSumMinus set, out rows are expected to carry negative quantity and
            // amount.
            filter.FilterParameter.CustomFilter["FIsInOutSumMinus"] = true;

            DataTable rows = host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.DE_HS_HSBillReport" + Asm, filter);
            // Sorting by FIDENTITYID fixes the row order before the ordered comparisons.
            rows.DefaultView.Sort = "FIDENTITYID";
            rows = rows.DefaultView.ToTable();

            Assert.Equal(new[] { "IN-001", "OUT-001" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["FBILLNO"]));
            // The out row's 4 and 40 are expected as -4 and -40.
            Assert.Equal(new[] { 10m, -4m }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["FBASEQTY"])));
            Assert.Equal(new[] { 100m, -40m }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["FAMOUNT"])));
            Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.Equal("W01", r["FSTOCKNO"]));
        }

        [Fact]
        public void CashierReportKeysEachSettlementTypesColumnByItsNumber()
        {
            var host = NewHost("pos.sql");
            RptParams filter = host.ReportFilter("DE_BA_DiningRptFilter", new Dictionary<string, string>
                { { "FOrgId", "100001" }, { "FBeginDate", "2024-03-01" }, { "FEndDate", "2024-03-31" }, { "FBillStatus", "1" } });
            ReportHeader shown = null;

            // The build may throw after the header is captured. Record.Exception absorbs that, so
            // only the header is checked.
            Record.Exception(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.CashierSummaryRpt" + Asm, filter, (h, t) => shown = h));

            // Top-level headers with no Key are groups, so their children are taken instead.
            // Settlement columns are keyed "Col" plus the type's number.
            var keys = shown.Childs.SelectMany(c => c.Key == null ? c.Childs : new List<ListHeader> { c }).Select(h => h.Key).ToList();
            Assert.Contains("ColCASH", keys);
            Assert.Contains("ColCARD", keys);
        }

        [Fact]
        public void CashierReportWithoutABillStatusTitlesAllBillsAndStopsAtItsDataStatement()
        {
            var host = NewHost("pos.sql");
            RptParams filter = host.ReportFilter("DE_BA_DiningRptFilter", new Dictionary<string, string>
                { { "FOrgId", "100001" }, { "FBeginDate", "2024-03-01" }, { "FEndDate", "2024-03-31" } });
            ReportTitles titles = null;

            // Without FBillStatus the data statement fails and shows the "FCashierID,--" fragment.
            // The bill status title was already captured as '全部'.
            var e = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.CashierSummaryRpt" + Asm, filter, (h, t) => titles = t));

            Assert.Contains("FCashierID,--", e.Message);
            Assert.Equal("全部", titles.Single(t => t.TitleKey == "FBillStatus").TitleValue);
        }

        [Fact]
        public void SetMealSummaryWithoutABeginDateStopsAtItsDataStatement()
        {
            var host = NewHost("pos.sql");
            RptParams filter = host.ReportFilter("DE_BA_DiningRptFilter", new Dictionary<string, string>
                { { "FOrgId", "100001" }, { "FEndDate", "2024-03-31" } });

            var e = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.DE_TALNOVEL_SetMealSaleSummary" + Asm, filter));

            // The statement reached contains isnull; the test pins the failure to that statement.
            Assert.Contains("isnull", e.Message);
        }

        [Fact]
        public void HsBillReportExclusionStopsAtItsSqlServerDelete()
        {
            var host = NewHost("hs.sql");
            RptParams filter = HsFilter();
            // With the sum switch off and stock W01 chosen, the report takes the path that fails
            // at a MERGE INTO statement.
            filter.FilterParameter.CustomFilter["FIsInOutSumMinus"] = false;
            var stock = new DynamicObject(new DynamicObjectType("Stock"));
            stock["Number"] = "W01";
            var chosen = new DynamicObject(new DynamicObjectType("FSTOCKID_DE"));
            // Each selected row holds the stock record under the same key as its collection.
            chosen["FSTOCKID_DE"] = stock;
            ((DynamicObjectCollection)filter.FilterParameter.CustomFilter["FSTOCKID_DE"]).Add(chosen);

            var e = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.DE_HS_HSBillReport" + Asm, filter));
            Assert.Contains("MERGE INTO", e.Message);
        }

        [Fact]
        public void InOutStockDetailShowsTheStandardBalanceAndAddsTheCountColumns()
        {
            var host = NewHost("hs.sql");
            var rpt = (SysReportBaseService)BosHost.Host.Create("IxbeNo.DE.App.BusiAnalysis.Report.DE_InOutStockDetail" + Asm);
            // Context is set before Initialize. The headers are then read directly, with no data
            // built.
            rpt.Context = host.Context;
            rpt.Initialize();

            ReportHeader header = rpt.GetReportHeaders(HsFilter());

            // Only headers with children are groups, and their captions are compared in order.
            var groups = header.GetChilds().Where(h => h.Childs.Count > 0).Select(h => (string)h.Caption).ToList();
            Assert.Equal(new[] { "收入", "发出", "标准结存", "盘盈", "盘亏", "盈亏", "实际结存" }, groups);
            // The decimal places of FYKAMOUNT are governed by the FDIGITS column.
            Assert.Contains(rpt.ReportProperty.DecimalControlFieldList, d => d.ByDecimalControlFieldName == "FYKAMOUNT" && d.DecimalControlFieldName == "FDIGITS");
        }

        [Fact]
        public void InOutStockSummaryShowsTheStandardBalanceAndStopsAtItsColumnStep()
        {
            var host = NewHost("hs.sql");
            RptParams filter = host.ReportFilter("DE_BA_HSRptFilter", new Dictionary<string, string> { { "ACCTGSYSTEMID_ID", "1" },
                { "ACCTGORGID_ID", "100001" }, { "ACCTPOLICYID_ID", "1" }, { "Year", "2024" }, { "Period", "3" }, { "EndYear", "2024" }, { "EndPeriod", "3" } });
            ReportHeader shown = null;

            var e = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.DE_InOutStockSummary" + Asm, filter, (h, t) => shown = h));

            // The failure happens at an ALTER TABLE block, after the header was captured, so the
            // test checks both.
            Assert.Contains("BEGIN ALTER TABLE", e.Message);
            Assert.Equal(new[] { "期初结存", "本期收入", "本期发出", "标准结存", "盘盈", "盘亏", "盈亏", "实际结存", "本期消耗" },
                shown.GetChilds().Where(h => h.Childs.Count > 0).Select(h => (string)h.Caption));
        }

        [Fact]
        public void PosBillToSaleBillReportWithoutDatesStillTitlesItsDates()
        {
            var host = NewHost();
            var filter = new RptParams();
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            custom["FOrgId"] = "100001";
            // Empty date strings must come through as empty title values rather than failing the
            // title step.
            custom["FBeginDate"] = "";
            custom["FEndDate"] = "";
            custom["FCBShowRefData"] = "false";
            filter.FilterParameter.CustomFilter = custom;
            ReportTitles titles = null;

            Record.Exception(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.PosBill2SaleBillRpt" + Asm, filter, (h, t) => titles = t));

            Assert.NotNull(titles);
            Assert.Equal("", titles.Single(t => t.TitleKey == "FBeginDate").TitleValue);
            Assert.Equal("", titles.Single(t => t.TitleKey == "FEndDate").TitleValue);
        }

        [Fact]
        public void FoodProfitReportOpenedWithoutTheOrgNameStillTitlesTheOrg()
        {
            var host = NewHost();
            // Its Initialize makes its work table with a NEWID() default, where MariaDB stops; the titles need no table.
            var rpt = (SysReportBaseService)BosHost.Host.Create("IxbeNo.DE.App.BusiAnalysis.Report.FoodProfitHSRpt" + Asm);
            rpt.Context = host.Context;
            var filter = new RptParams();
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            custom["ACCTGSYSTEMID_Id"] = 0L;
            filter.FilterParameter.CustomFilter = custom;
            filter.CustomParams["OpenParameter"] = new Dictionary<string, object>
                { { "ACCTGSYSTEMID", 1 }, { "ACCTGORGID", 100001 }, { "ACCTPOLICYID", 1 }, { "BeginDate", 2024 }, { "EndDate", 2024 }, { "BeginPeriodID", 3 }, { "EndPeriodID", 3 } };

            // Only the titles are built. With no organisation name given, the org title is
            // expected as an empty "()", and the years are joined with "--".
            ReportTitles titles = rpt.GetReportTitles(filter);

            Assert.Equal("()", titles.Single(t => t.TitleKey == "FOrgName").TitleValue);
            Assert.Equal("2024--2024", titles.Single(t => t.TitleKey == "FAccountYear").TitleValue);
        }

        /// <summary>
        /// A supplier condition is refused for bill type 1 and a remark condition for type 3, while
        /// a supplier condition with type 3 passes; null means no refusal is expected.
        /// </summary>
        [Theory]
        [InlineData("1", "FSuppliorNumber = 'S001'", "【供应商】仅在单据类型为采购订单时才可作为条件，请确认!")]
        [InlineData("3", "FRemarks = 'x'", "【备注】仅在单据类型为要货申请汇总单时才可作为条件，请确认!")]
        [InlineData("3", "FSuppliorNumber = 'S001'", null)]
        public void PickListRefusesAnAdvancedConditionItsBillTypeHasNoColumnFor(string billType, string advanced, string refusal)
        {
            var host = NewHost();
            var filter = new RptParams();
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            custom["RptType"] = "2";
            custom["PickOrgId_Id"] = "100001";
            custom["SourceBillType"] = billType;
            custom["DateType"] = "1";
            custom["OrgId"] = "";
            filter.FilterParameter.CustomFilter = custom;
            filter.FilterParameter.FilterString = advanced;

            Exception e = Record.Exception(() => host.BuildReport("IxbeNo.DE.App.BusiAnalysis.Report.DE_CD_PickListRpt" + Asm, filter));

            if (refusal != null)
            {
                Assert.IsType<KDExceptionValidate>(e);
                Assert.Equal(refusal, e.Message);
            }
            else
            {
                // The build may still fail later on the test database; only a validation refusal
                // is ruled out.
                Assert.IsNotType<KDExceptionValidate>(e);
            }
        }

        [Fact]
        public void SaleOutReturnConvertsAStockUnitThatIsTheBaseUnitOneToOne()
        {
            var host = NewHost();
            // Minimal tables hold material 5001 and unit 10, which is a base unit. No conversion
            // rate rows exist.
            foreach (string sql in new[] {
                "DROP TABLE IF EXISTS T_BD_MATERIAL", "CREATE TABLE T_BD_MATERIAL (FMATERIALID BIGINT PRIMARY KEY, FMASTERID BIGINT)",
                "DROP TABLE IF EXISTS T_BD_UNIT", "CREATE TABLE T_BD_UNIT (FUNITID BIGINT PRIMARY KEY, FUNITGROUPID BIGINT, FISBASEUNIT INT)",
                "DROP TABLE IF EXISTS T_BD_UNITCONVERTRATE", "CREATE TABLE T_BD_UNITCONVERTRATE (FID BIGINT PRIMARY KEY, FMATERIALID BIGINT,"
                    + " FCURRENTUNITID BIGINT, FDESTUNITID BIGINT, FCONVERTNUMERATOR DECIMAL(23,10), FCONVERTDENOMINATOR DECIMAL(23,10))",
                "INSERT INTO T_BD_MATERIAL VALUES (5001, 5001)", "INSERT INTO T_BD_UNIT VALUES (10, 1, 1)" })
            {
                DBUtils.Execute(host.Context, sql);
            }
            var rpt = (IxbeNo.DE.App.BusiAnalysis.Report.TALNOVEL_BA_SaleOutReturnRpt)BosHost.Host.Create("IxbeNo.DE.App.BusiAnalysis.Report.TALNOVEL_BA_SaleOutReturnRpt" + Asm);

            // Converting unit 10 to itself for material 5001 is expected to give 1 without any
            // conversion rate row.
            Assert.Equal(1m, rpt.GetConvertTimes(host.Context, 10, 10, 5001));
        }
    }
}
