/*
 * Opens report filter and report forms the way BosHost does and exercises them through button
 * clicks and field changes. The assertions read the view's Records and ShownForms. The filter
 * tests check which OK clicks are refused and with which message, and that the shop check runs
 * before the other checks. The last test checks that the report's add button opens a modal form
 * and that only business date cells are reformatted.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;

namespace DiningReport.Tests
{
    /// <summary>059's and 106's filter and report form plug-ins, opened as BosHost opens them.</summary>
    public class ReportPlugInTests
    {
        /// <summary>
        /// Assembly-qualified plug-in type names, written as "namespace.Class, assembly".
        /// </summary>
        private const string DifferRecordFilter = "IxbeNo.DE.Dining.Report.PlugIn.DifferRecordDealFilter, IxbeNo.DE.Dining.Report.PlugIn";
        private const string PurchasePlatformFilter = "IxbeNo.DE.SCM.Report.PlugIn.PurchasePlatformRptFilter, IxbeNo.DE.SCM.Report.PlugIn";
        private const string IncomeCheckReport = "IxbeNo.DE.Dining.Report.PlugIn.ShopIncomeCheckBillRptEdit, IxbeNo.DE.Dining.Report.PlugIn";

        /// <summary>
        /// Counts only records that exactly match "message: " plus the text, so a message shown
        /// twice counts 2.
        /// </summary>
        private static int Messages(HostFormView view, string text)
        {
            return view.Records.Count(r => r == "message: " + text);
        }

        [Fact]
        public void DifferRecordFilterTakesTheSignedInShopAndRefusesOkWithoutBusinessDates()
        {
            var host = DiningReportTests.NewHost();
            HostFormView view = host.OpenForm("DE_DifferRecordDealFilter", new[] { DifferRecordFilter });
            // The shop collection is taken before any clicks. It already holds the signed-in shop
            // 101, filled in by the filter when it opens.
            var shops = (DynamicObjectCollection)view.Model.GetValue("FOrgid");

            // The first OK comes before any business dates are set and is refused. The second OK,
            // after both dates are set, adds no message, so the count is exactly 1.
            host.ClickButton(view, "FBTNOK");
            host.ChangeField(view, "FBeginDate", new DateTime(2024, 3, 1));
            host.ChangeField(view, "FEndDate", new DateTime(2024, 3, 31));
            host.ClickButton(view, "FBTNOK");

            Assert.Equal(101L, Convert.ToInt64(((DynamicObject)shops.Single()["FOrgid"])["Id"]));
            Assert.Equal(1, Messages(view, "营业日期起始、结束不能为空!"));
            // Refusals here are shown as messages, so no error record may appear.
            Assert.DoesNotContain(view.Records, r => r.StartsWith("error: "));
        }

        [Fact]
        public void PurchasePlatformFilterRefusesOkUntilAPlatformIsChosen()
        {
            var host = DiningReportTests.NewHost();
            HostFormView view = host.OpenForm("DE_PurchasePlatformFilter", new[] { PurchasePlatformFilter });
            host.ChangeField(view, "FBeginDate", new DateTime(2024, 3, 1));
            host.ChangeField(view, "FEndDate", new DateTime(2024, 3, 31));

            // The dates are already set, so the only refusal comes from the empty platform. After
            // "SH" is chosen, the second OK passes.
            host.ClickButton(view, "FBTNOK");
            host.ChangeField(view, "FThirdPlatform", "SH");
            host.ClickButton(view, "FBTNOK");

            Assert.Equal(1, Messages(view, "采购平台过滤条件不能为空!"));
            Assert.Equal(0, Messages(view, "营业日期起始、结束不能为空!"));
        }

        [Fact]
        public void FiltersRefuseOkWhenTheShopListIsEmptiedBeforeLookingAtTheRest()
        {
            var host = DiningReportTests.NewHost();
            foreach (var form in new[] { new[] { "DE_DifferRecordDealFilter", DifferRecordFilter }, new[] { "DE_PurchasePlatformFilter", PurchasePlatformFilter } })
            {
                HostFormView view = host.OpenForm(form[0], new[] { form[1] });
                ((DynamicObjectCollection)view.Model.GetValue("FOrgid")).Clear();

                // The dates are also empty here, yet only the organization message appears, so the
                // empty shop list is reported first and the other checks are not reached.
                host.ClickButton(view, "FBTNOK");

                Assert.Equal(new[] { "message: 组织过滤条件不能为空!" }, view.Records.Where(r => r.StartsWith("message: ")).ToArray());
            }
        }

        [Fact]
        public void SendReceiveSummaryFilterRefusesOkWithAnEmptyBusinessDate()
        {
            var host = DiningReportTests.NewHost();
            HostFormView view = host.OpenForm("DE_STCSummaryRptFilter", new[] { "IxbeNo.DE.Dining.Report.PlugIn.STCSummaryRptFilter, IxbeNo.DE.Dining.Report.PlugIn" });

            host.ClickButton(view, "FBTNOK");

            // This filter reports the empty business date as an error record ending in a newline.
            Assert.Contains("error: 营业日期不能为空\n", view.Records);
        }

        [Fact]
        public void IncomeCheckReportAddOpensTheCreateFormAndShowsBusinessDatesWithoutTheTime()
        {
            var host = DiningReportTests.NewHost();
            HostFormView view = host.OpenForm("JALMEREN_ShopIncomeCheckBillRpt", new[] { IncomeCheckReport });
            // The report form carries exactly one plug-in, cast so FormatCellValue can be called
            // directly.
            var report = (AbstractSysReportPlugIn)view.PlugIns.Single();
            var busDate = new FormatCellValueArgs { Header = new ReportHeader { Key = "FBusDate" }, Value = new DateTime(2024, 3, 1, 18, 30, 0) };
            var income = new FormatCellValueArgs { Header = new ReportHeader { Key = "FBusIncome" }, Value = 1200m };

            host.ClickBarItem(view, "BTN_ADD");
            report.FormatCellValue(busDate);
            report.FormatCellValue(income);

            Assert.Equal("JALMEREN_CreateShopIncomeCheckBill", view.ShownForms.Single().FormId);
            Assert.Equal(ShowType.Modal, view.ShownForms.Single().OpenStyle.ShowType);
            // The 18:30 time is dropped, leaving 2024/03/01.
            Assert.Equal("2024/03/01", busDate.FormateValue);
            // Only FBusDate cells are formatted, so the income cell's FormateValue is left null.
            Assert.Null(income.FormateValue);
        }
    }
}
