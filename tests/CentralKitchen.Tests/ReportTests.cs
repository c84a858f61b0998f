/*
 * Builds the receipt price report through its filter and drives the estimate report's filter form.
 * The tests check the report titles, the F7 list filter and the date-range message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>011's report services and 035's report filter plug-ins.</summary>
    public class ReportTests
    {
        [Fact]
        public void ReceiptPriceReportTitlesItsFilterAndStopsAtItsSqlServerQueryOnMariaDb()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "receipt_price_filter.sql");
            // The filter names organisations 1 and 2 and a date. The titles turn these into the
            // organisation names and the month.
            var filter = host.ReportFilter("DE_ReceiptPriceRptFilter", new Dictionary<string, string> { { "FRecvOrgList", "1,2" }, { "FDate", "2024-03-15" }, { "FCombo", "C" } });
            var titles = new List<ReportTitle>();

            Exception stop = Assert.ThrowsAny<Exception>(() => host.BuildReport(
                "IxbeNo.DE.App.CentralDistribution.Report.MaterialReceiptPriceTransactionRpt, IxbeNo.DE.App.CentralDistribution.Report",
                filter, (headers, t) => titles.AddRange(t)));

            Assert.Equal("Demo shop,Second shop", titles.Single(t => t.TitleKey == "FSHOrg").TitleValue);
            Assert.Equal("2024-03", titles.Single(t => t.TitleKey == "FDataScope").TitleValue);
            // The titles are already collected before the report's query throws. The exception
            // type is matched by name.
            Assert.Equal("MySqlException", stop.GetType().Name);
        }

        [Fact]
        public void EstimateReportFilterOffersPermittedOrgsAndRefusesAReversedDateRange()
        {
            var host = KitchenHost.New();
            HostFormView view = host.OpenForm("DE_MobileRptFilter",
                new[] { "IxbeNo.DE.CentralDistribution.Report.PlugIn.EstimateAndActualDiffRptFilter, IxbeNo.DE.CentralDistribution.Report.PlugIn" },
                parent: host.OpenForm("DE_EstimateAndActualDiffRpt", new string[0]));
            host.SelectF7(view, "FOrgMul");
            host.ChangeField(view, "FBeginDate", "2024-03-31");
            host.ChangeField(view, "FEndDate", "2024-03-01");
            host.ClickButton(view, "FBTNOK");
            // The record count after the refused OK marks where the date message must be the last
            // record.
            int refused = view.Records.Count;
            host.ChangeField(view, "FEndDate", "2024-03-31");
            host.ClickButton(view, "FBTNOK");

            Assert.Contains("F7 list: ORG_Organizations filter:  FORGID In (1)", view.Records);
            Assert.Equal("message: 结束日期必须大于等于起始日期。", view.Records[refused - 1]);
            // A valid range passes silently: the second OK adds no record.
            Assert.Equal(refused, view.Records.Count);
        }
    }
}
