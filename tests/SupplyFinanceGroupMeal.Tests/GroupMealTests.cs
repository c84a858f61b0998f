/*
 * Covers the group meal plug-ins: save checks on catering meal plans, the group meal sum report's
 * titles, the meal calendar edit form, and the meal plan edit and list forms. Each test builds a
 * new host from its scripts. Forms are opened with their plug-in named as "namespace.Class,
 * assembly", and results are checked through the form's recorded messages and the stored rows.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using Xunit;

namespace SupplyFinanceGroupMeal.Tests
{
    /// <summary>021's meal plan save checks, 020's group meal report and 086's calendar and plan list.</summary>
    public class GroupMealTests
    {
        private const string Svc = "IxbeNo.DE.App.GM.ServicePlugIn";
        private const string Biz = "IxbeNo.DE.GM.Business.PlugIn";

        /// <summary>
        /// Loads plan id from the database and runs Save with only the save plug-in.
        /// </summary>
        private static IOperationResult SavePlan(BosHost.Host host, long id)
        {
            return host.RunOperation("JALMEREN_CateringMealPlan", "Save", new[] { Svc + ".CateringMealPlanSave, " + Svc }, new[] { host.LoadDataEntity("JALMEREN_CateringMealPlan", id) });
        }

        [Fact]
        public void MealPlanWithoutFoodIsRefusedOneWithFoodIsSaved()
        {
            var host = TestHost.New("meal_plan.sql");

            IOperationResult empty = SavePlan(host, 100001);
            IOperationResult withFood = SavePlan(host, 100002);

            Assert.False(empty.IsSuccess);
            // Plan 100001 has no food in any meal, so it fails with exactly one validation error.
            Assert.Equal("所有餐次信息没有食品记录，不允许保存！", empty.ValidationErrors.Single().Message);
            Assert.True(withFood.IsSuccess);
            Assert.Empty(withFood.ValidationErrors);
        }

        [Fact]
        public void MealPlanIndexesOverTheirControlValueAreRefused()
        {
            var host = TestHost.New("meal_plan.sql");

            string cost = SavePlan(host, 100003).ValidationErrors.Single().Message;
            string diners = SavePlan(host, 100004).ValidationErrors.Single().Message;

            // Plan 100003 exceeds a cost index and plan 100004 a diners index. Each gives a single
            // error naming its item.
            Assert.StartsWith("费用指标项目为【Food cost】的实际指标超过控制值", cost);
            Assert.StartsWith("收入指标项目为【Lunch diners】的用餐人数指标超过控制值", diners);
        }

        [Fact]
        public void GroupMealSumReportTitlesItsOrganisationsAndStopsAtItsWorkTable()
        {
            var host = TestHost.New("org_names.sql");
            RptParams filter = host.ReportFilter("DE_GMRptFilter", new[] { FinanceTests.Pair("FOrgid", "1,2"), FinanceTests.Pair("FBeginDate", "2024-05-01"), FinanceTests.Pair("FEndDate", "2024-05-31") });
            ReportTitles titles = null;

            // ThrowsAny is used because only the message is checked, not the exception type.
            var ex = Assert.ThrowsAny<Exception>(() => host.BuildReport("IxbeNo.DE.App.GM.Report.GmBusinessDataSumRpt, IxbeNo.DE.App.GM.Report", filter, (h, t) => titles = t));

            Assert.Contains("NEWID", ex.Message);
            // Organisation ids "1,2" become their names joined with ";" in that order.
            Assert.Equal("Demo shop;Second shop", titles.Single(t => t.TitleKey == "FOrgIDList").TitleValue);
        }

        [Fact]
        public void MealCalendarMonthChangeAsksBeforeSavingAndAnEmptiedMonthIsPutBack()
        {
            var host = TestHost.New("meal_calendar.sql");
            // Opened in edit mode on calendar 100001 with the edit plug-in.
            HostFormView view = host.OpenForm("JALMEREN_MealCalendar", new[] { Biz + ".CateringMealCalendarEdit, " + Biz }, OperationStatus.EDIT, 100001L);

            host.ChangeField(view, "FYearMonth", "2024-06-01");
            view.InvokeFormOperation("Save");
            host.ChangeField(view, "FYearMonth", "");

            // The confirm message is recorded twice across the month change, the save and the
            // emptied month.
            Assert.Equal(2, view.Records.Count(r => r == "message: 报餐年月已经修改，将生成新的报餐日历明细，是否继续？"));
            Assert.Contains(view.Records, r => r.StartsWith("save cancelled"));
            // The calendar ends at May 2024 with its two day rows, so the emptied month was put
            // back.
            Assert.Equal(new DateTime(2024, 5, 1), view.Model.GetValue("FYearMonth"));
            Assert.Equal(2, view.Model.GetEntryRowCount("FEntity"));
        }

        [Fact]
        public void MealCalendarSaveKeepsTheColumnsItsFormDoesNotDescribeAndItsDays()
        {
            var host = TestHost.New("meal_calendar.sql");
            HostFormView view = host.OpenForm("JALMEREN_MealCalendar", new[] { Biz + ".CateringMealCalendarEdit, " + Biz }, OperationStatus.EDIT, 100001L);

            Assert.True(view.InvokeFormOperation("Save"));

            var head = TestHost.Row(host.Context, "SELECT FNUMBER, FUSEORGID, FDOCUMENTSTATUS FROM T_GM_MealCalendar WHERE FID = 100001");
            // Head columns the form does not set keep their stored values after save.
            Assert.Equal(new object[] { "BCRL001", 1L, "A" }, new[] { head["FNUMBER"], head["FUSEORGID"], head["FDOCUMENTSTATUS"] });
            // Both day rows are still stored after the save.
            Assert.Equal(2L, Convert.ToInt64(TestHost.Row(host.Context, "SELECT COUNT(*) AS N FROM T_GM_MealCalendarEntry WHERE FID = 100001")["N"]));
        }

        [Fact]
        public void MealPlanFoodPickerStaysClosedWithoutACateringDate()
        {
            var host = TestHost.New("meal_plan.sql");
            // The trial grants no meal plans, so the form opens only while there are none.
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "DELETE FROM T_GM_CateringMealPlan");
            HostFormView view = host.OpenForm("JALMEREN_CateringMealPlan", new[] { Biz + ".CateringMealPlanEdit, " + Biz });

            // Clicks the breakfast food button of row 0 while no catering date is set.
            host.ClickEntryButtonCell(view, "FBreakFastFoodNo", 0);

            Assert.Equal("warning: 请先选择报餐日期！", view.Records.Last());
            // No picker form is opened.
            Assert.Empty(view.ShownForms);
        }

        [Fact]
        public void MealPlanListAsksForASelectionAndGeneratesNothingForUnauditedPlans()
        {
            var host = TestHost.New("meal_plan.sql");
            HostFormView view = host.OpenForm("JALMEREN_CateringMealPlan", new[] { Biz + ".CateringMealPlanList, " + Biz });

            host.ClickBarItem(view, "tbGenerateEstimateGoods");
            // Generating with no list row selected gives an error.
            Assert.Equal("error: 请选择报餐单！", view.Records.Last());

            host.SelectListRow(view, "100002");
            host.ClickBarItem(view, "tbGenerateEstimateGoods");
            // Plan 100002, bill BCD002, is not audited, so nothing is generated and the operation
            // fails.
            Assert.Equal("operate result: failed 报餐单BCD002未审核,不能生成物料预估要货单！", view.Records.Last());
        }
    }
}
