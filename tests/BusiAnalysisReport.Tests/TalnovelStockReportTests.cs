/*
 * Checks stock report plug-ins, loaded by assembly-qualified type name, on a MySQL-backed host
 * seeded from stock_rpt.sql. Filter builds the shared month filter with a price source and varies
 * only the stock organisation. Each report in the theory is expected to fail while building its
 * page, with an error that names NEWID. The material summary with an empty organisation returns no
 * rows but still sets the price-source title.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Report;
using MySql.Data.MySqlClient;
using Xunit;

namespace BusiAnalysisReport.Tests
{
    /// <summary>010's catering stock receipt and issue reports as BosHost's Host builds a page of them.</summary>
    public class TalnovelStockReportTests
    {
        /// <summary>
        /// Rpt and Asm turn a bare class name into an assembly-qualified type name: prefix, then
        /// class name, then ", assembly".
        /// </summary>
        private const string Rpt = "IxbeNo.DE.App.BusiAnalysis.Report.";
        private const string Asm = ", IxbeNo.DE.App.BusiAnalysis.Report";

        private static RptParams Filter(BosHost.Host host, string stockOrgId)
        {
            return host.ReportFilter(null, new Dictionary<string, string>
            {
                { "StockOrgId", stockOrgId }, { "BeginDate", "2024-03-01" }, { "EndDate", "2024-03-31" }, { "QCPriceSource", "3" },
            });
        }

        [Theory]
        [InlineData("TalnovelStockSummaryRpt")]
        [InlineData("TalnovelStockDetailRpt")]
        [InlineData("TalnovelMatStkSumRpt")]
        [InlineData("TalnovelMatStkDetRpt")]
        public void PageListStopsAtTheFullTablesSqlServerDefault(string report)
        {
            var host = ReportJobTests.NewHost("stock_rpt.sql");

            // The failure comes from running the report's query on MySQL, so the exception type is
            // MySqlException rather than a report error.
            var e = Assert.Throws<MySqlException>(() => host.BuildReport(Rpt + report + Asm, Filter(host, "100001"), page: 0));

            Assert.Contains("NEWID", e.Message);
        }

        [Fact]
        public void WithoutAStockOrganisationNoPageIsBuiltAndThePriceSourceIsStillTitled()
        {
            var host = ReportJobTests.NewHost("stock_rpt.sql");
            ReportTitles titles = null;

            // The title callback keeps the titles handed to it so they can be read after the build
            // returns.
            DataTable rows = host.BuildReport(Rpt + "TalnovelMatStkSumRpt" + Asm, Filter(host, ""), (h, t) => titles = t, 0);

            Assert.Equal(0, rows.Rows.Count);
            Assert.Equal("期初加权平均价", titles.Single(t => t.TitleKey == "FQCPriceSource").TitleValue);
        }
    }
}
