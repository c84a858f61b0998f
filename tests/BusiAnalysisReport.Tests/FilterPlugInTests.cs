/*
 * Opens report filter plug-ins in a hosted form view over a seeded database and checks how they
 * respond to F7 lookups, field changes and button clicks. The host logs each interaction into
 * view.Records as text: messages, cancelled lookups, and the filter of each lookup list or opened
 * form. The tests compare those lines. Most tests open the dining filter under a bill query parent
 * through OpenDiningFilter. The date tests compare the shared base plug-in against ranges computed
 * from today's date.
 */
using System;
using System.Linq;
using IxbeNo.DE.BusiAnalysis.Report.PlugIn;
using Kingdee.BOS.Host;
using Xunit;

namespace BusiAnalysisReport.Tests
{
    /// <summary>030's report filters as BosHost's Host opens them, then the checks of their base, DiningFilterCommon.</summary>
    public class FilterPlugInTests
    {
        /// <summary>
        /// Ns and Asm wrap a plug-in's short class name into an assembly-qualified type name:
        /// namespace first, assembly after the comma.
        /// </summary>
        private const string Asm = ", IxbeNo.DE.BusiAnalysis.Report.PlugIn";
        private const string Ns = "IxbeNo.DE.BusiAnalysis.Report.PlugIn.";

        private static HostFormView OpenDiningFilter(BosHost.Host host, string plugIn)
        {
            // The bill query form is created first, inside the same call, and becomes the parent.
            // The plug-in list holds only the requested class.
            return host.OpenForm("DE_BA_DiningRptFilter", new[] { Ns + plugIn + Asm }, parent: host.OpenForm("DE_BA_BillQueryRpt", new string[0]));
        }

        [Fact]
        public void BillQueryFilterRefusesLookupsWithoutAnOrganisationAndAReversedDateRange()
        {
            var host = ReportJobTests.NewHost("filter_base_data.sql");
            HostFormView view = OpenDiningFilter(host, "BillQueryFilter");

            // Order matters here. The first floor lookup runs before any organisation is chosen,
            // so it is cancelled with a message. After organisations 1 and 2 are chosen, the later
            // floor and bill number lookups go through.
            host.SelectF7(view, "FBeginFloorId");
            host.ClickTreeNode(view, "FTree", "0");
            host.SelectF7(view, "FOrgIdMul", chosenId: "1,2");
            host.SelectF7(view, "FBeginFloorId");
            host.SelectF7(view, "FBeginBillNumber");
            host.ChangeField(view, "FBeginDate", "2024-03-31");
            host.ChangeField(view, "FEndDate", "2024-03-01");
            // The end date is before the begin date, so OK must add only the date message. refused
            // records the count at that point.
            host.ClickButton(view, "FBTNOK");
            int refused = view.Records.Count;
            host.ChangeField(view, "FEndDate", "2024-04-30");
            // With the end date corrected, the second OK is expected to add no records, which the
            // final count check confirms.
            host.ClickButton(view, "FBTNOK");

            Assert.Equal(new[] { "message: 请先选择组织！", "F7 cancelled: FBeginFloorId" }, view.Records.Take(2));
            // The organisation lookup list is restricted to 100001, and the chosen ids are copied
            // from FOrgIdMul into FOrgId.
            Assert.Contains("F7 list: ORG_Organizations filter:  FORGID IN (100001)", view.Records);
            Assert.Equal("1,2", view.Model.GetValue("FOrgId"));
            Assert.Contains("F7 list: POS_Floor filter: ", view.Records);
            // The bill number lookup opens the purchase order form, filtered by the chosen
            // organisations.
            Assert.Contains("show form: PUR_PurchaseOrder filter:  FORGID IN (1,2)", view.Records);
            // Records[refused - 1] is the last record after the first OK. The message text ends
            // with a newline.
            Assert.Equal("message: 截止日期必须大于等于起始日期。" + Environment.NewLine, view.Records[refused - 1]);
            Assert.Equal(refused, view.Records.Count);
        }

        [Fact]
        public void PickListFilterLooksUpByThePickOrganisationAndItsAuditedRoutes()
        {
            var host = ReportJobTests.NewHost("filter_base_data.sql");
            HostFormView view = host.OpenForm("DE_CD_PickListRptFilter", new[] { Ns + "CDPickListRptFilter" + Asm });

            host.SelectF7(view, "FOutStockLine");
            // The route lookup is cancelled until a pick organisation is chosen. After that, the
            // route list holds only fid 10, and the material list is filtered by use organisation
            // 1.
            host.SelectF7(view, "FPickOrgId", chosenId: "1");
            host.SelectF7(view, "FOutStockLine");
            host.SelectF7(view, "FBeginMaterialId");

            Assert.Equal(new[] { "message: 请先选择库存组织！", "F7 cancelled: FOutStockLine" }, view.Records.Take(2));
            Assert.Contains("F7 list: SCMS_DistributeRoute filter:  fid IN (10)", view.Records);
            Assert.Contains("F7 list: BD_MATERIAL filter:  FUSEORGID IN (1) ", view.Records);
        }

        [Fact]
        public void SchemeFilterSelectsTheUsersOwnSchemeAndTicksItOnlyForThatOne()
        {
            var host = ReportJobTests.NewHost("filter_base_data.sql");
            HostFormView view = host.OpenForm("DE_BA_FoodApplyGoodsFilter", new[] { Ns + "FoodApplyGoodsFilter" + Asm });

            // On opening, the scheme list already selects S1. The "my scheme" check box then
            // follows the clicked node: ticked for S1, cleared for S0.
            Assert.Equal("S1", view.GetControl("FSchemeList").CustomProperties["selected"]);
            host.ClickTreeNode(view, "FSchemeList", "S1");
            Assert.Equal(true, view.Model.GetValue("Fchkschememy"));
            host.ClickTreeNode(view, "FSchemeList", "S0");
            Assert.Equal(false, view.Model.GetValue("Fchkschememy"));
        }

        [Fact]
        public void ClearingTheOrganisationsEmptiesTheSelection()
        {
            var host = ReportJobTests.NewHost("filter_base_data.sql");
            HostFormView view = OpenDiningFilter(host, "TakeoutFoodSaleStatusFilter");
            host.ChangeField(view, "FOrgIdMul", "1,2");

            // Setting FOrgIdMul to null must clear FOrgId to an empty string, so the later lookup
            // is refused again. The last two records hold that refusal.
            host.ChangeField(view, "FOrgIdMul", null);
            host.SelectF7(view, "FBeginFoodDeptId");

            Assert.Equal("", view.Model.GetValue("FOrgId"));
            Assert.Equal(new[] { "message: 请先选择组织！", "F7 cancelled: FBeginFoodDeptId" }, view.Records.Skip(view.Records.Count - 2));
        }

        [Fact]
        public void FoodCostTraceLooksUpNumbersOnlyWithinTheChosenOrganisation()
        {
            var host = ReportJobTests.NewHost("filter_base_data.sql");
            HostFormView view = OpenDiningFilter(host, "FoodCostAscendFilter");

            // The begin lookup is refused while no organisation is set. Once FOrgIdMul is set by a
            // field change rather than a lookup, the end lookup's list is filtered by that
            // organisation.
            host.SelectF7(view, "FBeginNumber");
            host.ChangeField(view, "FOrgIdMul", "1");
            host.SelectF7(view, "FEndNumber");

            Assert.Equal(new[] { "message: 请先选择组织！", "F7 cancelled: FBeginNumber" }, view.Records.Take(2));
            Assert.Equal("F7 list: FEndNumber filter:  FUSEORGID IN(1) ", view.Records.Last());
        }

        [Fact]
        public void DepositFilterTakesABlankBeginDateAsNow()
        {
            var host = ReportJobTests.NewHost();
            HostFormView view = OpenDiningFilter(host, "DepositConfirmFilter");
            // Only the end date is set. The blank begin date counts as now, so a past end date
            // produces the date message as the only record.
            host.ChangeField(view, "FEndDate", "2024-03-31");

            host.ClickButton(view, "FBTNOK");

            Assert.Equal(new[] { "message: 截止日期必须大于等于起始日期。" + Environment.NewLine }, view.Records);
        }

        [Theory]
        [InlineData("FBTNLASTMONTH")]
        [InlineData("FBTNCURRENTMONTH")]
        [InlineData("FBTNLASTWEEK")]
        [InlineData("FBTNCURRENTWEEK")]
        [InlineData("FBTNYESTERDAY")]
        [InlineData("FBTNTODAY")]
        [InlineData("FBTNLASTYEAR")]
        public void DateButtonsSetWholeDayRanges(string button)
        {
            HostFormView view = OpenDiningFilter(ReportJobTests.NewHost(), "DiningFilterCommon");
            DateTime today = DateTime.Today, month = new DateTime(today.Year, today.Month, 1);
            // monday is the Monday of the current week. Sunday steps back six days; any other day
            // steps 1 minus its weekday number, so Wednesday (3) gives -2.
            DateTime monday = today.AddDays(today.DayOfWeek == DayOfWeek.Sunday ? -6 : 1 - (int)today.DayOfWeek);
            // Each entry holds the expected begin and end at midnight. month.AddDays(-1) is the
            // last day of the previous month.
            var expected = new System.Collections.Generic.Dictionary<string, DateTime[]>
            {
                { "FBTNLASTMONTH", new[] { month.AddMonths(-1), month.AddDays(-1) } },
                { "FBTNCURRENTMONTH", new[] { month, month.AddMonths(1).AddDays(-1) } },
                { "FBTNLASTWEEK", new[] { monday.AddDays(-7), monday.AddDays(-1) } },
                { "FBTNCURRENTWEEK", new[] { monday, monday.AddDays(6) } },
                { "FBTNYESTERDAY", new[] { today.AddDays(-1), today.AddDays(-1) } },
                { "FBTNTODAY", new[] { today, today } },
                { "FBTNLASTYEAR", new[] { new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year - 1, 12, 31) } },
            }[button];

            // A new host over the view's context performs the click, because the host that opened
            // the view is not kept in a variable.
            new BosHost.Host(view.Context).ClickButton(view, button);

            Assert.Equal(expected[0], Convert.ToDateTime(view.Model.GetValue("FBeginDate")));
            Assert.Equal(expected[1], Convert.ToDateTime(view.Model.GetValue("FEndDate")));
        }

        [Fact]
        public void WithMinutesADayRangeEndsAtItsLastSecond()
        {
            var host = ReportJobTests.NewHost();
            HostFormView view = OpenDiningFilter(host, "DiningFilterCommon");
            ((DiningFilterCommon)view.PlugIns[0]).AppendDateMinutes = true;

            host.ClickButton(view, "FBTNTODAY");
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), Convert.ToDateTime(view.Model.GetValue("FEndDate")));
            host.ClickButton(view, "FBTNLASTMONTH");
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddSeconds(-1), Convert.ToDateTime(view.Model.GetValue("FEndDate")));
        }

        [Fact]
        public void OtherButtonsLeaveTheDatesAlone()
        {
            var host = ReportJobTests.NewHost();
            HostFormView view = OpenDiningFilter(host, "DiningFilterCommon");
            host.ChangeField(view, "FBeginDate", "2024-03-01");

            // OK is not a date button, so the begin date set earlier stays and the end date stays
            // null.
            host.ClickButton(view, "FBTNOK");

            Assert.Equal(new DateTime(2024, 3, 1), Convert.ToDateTime(view.Model.GetValue("FBeginDate")));
            Assert.Null(view.Model.GetValue("FEndDate"));
        }
    }
}
