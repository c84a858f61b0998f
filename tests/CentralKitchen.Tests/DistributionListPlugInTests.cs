/*
 * Opens a demo bill form with one list plug-in from the business assembly and reads the records
 * the host view logs. ListFilter passes custom parameters for shop organisations and a same-period
 * date, then returns the logged list-filter line. The tests check three cases: a given date gives
 * a whole-day range over unordered requisitions, "LastDate" switches to each shop's latest date,
 * and missing shops add no requisition filter. The user list's tbPosNew button is expected to open
 * SEC_User with AddPosUser=1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Host;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>033's list plug-ins on the standard lists: the purchase requisition list opened from a
    /// same-period ask, and the user list's new POS user button.</summary>
    public class DistributionListPlugInTests
    {
        private const string Asm = "IxbeNo.DE.CentralDistribution.Business.PlugIn";

        /// <summary>
        /// Each call builds its own host, so the tests share no form state. Single throws unless
        /// exactly one list-filter record was logged.
        /// </summary>
        private static string ListFilter(IDictionary<string, object> parameters)
        {
            var host = KitchenHost.New();
            HostFormView view = host.OpenForm("DE_DemoBill", new[] { Asm + ".DE_PurchaseRequistionList, " + Asm }, customParameters: parameters);
            return view.Records.Single(r => r.StartsWith("list filter:"));
        }

        [Fact]
        public void RequisitionListFromASamePeriodAskShowsThatDaysUnorderedRequisitionsOfTheShops()
        {
            string filter = ListFilter(new Dictionary<string, object> { { "ApplyOrgs", "3" }, { "SamePeriodDate", "2024-03-16" } });

            Assert.Contains("FROM T_PUR_Requisition A", filter);
            Assert.Contains("FAPPLICATIONORGID IN(3)", filter);
            // The day is given as two ts escape literals: greater-or-equal midnight and less than
            // 23:59:59.
            Assert.Contains("FAPPLICATIONDATE >={ts'2024-03-16 00:00:00'} AND FAPPLICATIONDATE <{ts'2024-03-16 23:59:59'}", filter);
            // The requisitions are narrowed by an FID subquery, not only by the date and
            // organisation terms.
            Assert.Contains("t1.FID IN", filter);
        }

        [Fact]
        public void RequisitionListForTheLastDateTakesEachShopsLatestAuditedRequisition()
        {
            string filter = ListFilter(new Dictionary<string, object> { { "ApplyOrgs", "3" }, { "SamePeriodDate", "LastDate" } });

            Assert.Contains("MAX(FAPPLICATIONDATE) AS LastDate", filter);
            // With LastDate, no fixed date literal appears, because the date comes from the MAX
            // subquery.
            Assert.DoesNotContain("{ts'", filter);
        }

        [Fact]
        public void RequisitionListWithoutShopsOrDateAddsNoFilter()
        {
            string filter = ListFilter(new Dictionary<string, object> { { "SamePeriodDate", "2024-03-16" } });

            // ApplyOrgs is absent, so the date alone does not bring in the requisition table.
            Assert.DoesNotContain("T_PUR_Requisition", filter);
        }

        [Fact]
        public void UserListNewPosUserOpensTheUserFormForAPosUser()
        {
            var host = KitchenHost.New();
            HostFormView view = host.OpenForm("DE_DemoBill", new[] { Asm + ".DE_SEC_UserList, " + Asm });

            host.ClickBarItem(view, "tbPosNew");

            Assert.Contains("show form: SEC_User params: AddPosUser=1", view.Records);
        }
    }
}
