/*
 * Drives finance plug-ins through TestHost. A receive bill is audited and unaudited against
 * agreement rows. The food cost filter forms are driven by tree clicks, field changes and F7
 * lookups. Two food cost report services build their titles. Plug-ins are named as
 * "namespace.Class, assembly", with the namespace constant also serving as the assembly name. Each
 * test builds a new host from its sql scripts.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using MySql.Data.MySqlClient;
using Xunit;

namespace SupplyFinanceGroupMeal.Tests
{
    /// <summary>019's receive bill operations, 082's food cost filters and 079's food cost report.</summary>
    public class FinanceTests
    {
        private const string Fin = "IxbeNo.DE.App.FIN.ServicePlugIn";
        private const string Filter = "IxbeNo.DE.FIN.HS.Report.PlugIn";

        [Fact]
        public void ReceiveBillAuditSettlesItsNotesAgreementsAndCountsTheLateOneUnAuditTakesItBack()
        {
            var host = TestHost.New("receive_agreement.sql");
            DynamicObject bill = host.LoadDataEntity("AR_RECEIVEBILL", 100001);

            // Only the listed audit plug-in runs on the loaded bill.
            IOperationResult result = host.RunOperation("AR_RECEIVEBILL", "Audit", new[] { Fin + ".ReceiveBill.Audit, " + Fin }, new[] { bill });

            Assert.True(result.IsSuccess);
            DynamicObject late = TestHost.Row(host.Context, "SELECT FSETTLEAMOUNT, FBADCOUNT FROM T_CRM_AGREEMANAGE WHERE FID = 900001");
            DynamicObject onTime = TestHost.Row(host.Context, "SELECT FSETTLEAMOUNT, FBADCOUNT FROM T_CRM_AGREEMANAGE WHERE FID = 900002");
            Assert.Equal(1500m, Convert.ToDecimal(late["FSETTLEAMOUNT"]));
            Assert.Equal(1, Convert.ToInt32(late["FBADCOUNT"]));
            // Agreement 900001 ends at 1500 with one bad count; 900002 ends at 300 with two.
            Assert.Equal(300m, Convert.ToDecimal(onTime["FSETTLEAMOUNT"]));
            Assert.Equal(2, Convert.ToInt32(onTime["FBADCOUNT"]));

            // The bill is loaded again so UnAudit works on the stored bill after Audit, not the
            // object passed to Audit.
            host.RunOperation("AR_RECEIVEBILL", "UnAudit", new[] { Fin + ".ReceiveBill.UnAudit, " + Fin }, new[] { host.LoadDataEntity("AR_RECEIVEBILL", 100001) });

            late = TestHost.Row(host.Context, "SELECT FSETTLEAMOUNT, FBADCOUNT FROM T_CRM_AGREEMANAGE WHERE FID = 900001");
            Assert.Equal(1000m, Convert.ToDecimal(late["FSETTLEAMOUNT"]));
            // UnAudit leaves 900001 at 1000 with no bad count, so audit had added 500 and one
            // count.
            Assert.Equal(0, Convert.ToInt32(late["FBADCOUNT"]));
        }

        [Fact]
        public void FoodCostFilterTreeClickSetsTheDefaultSystemOrganisationAndEndedPolicy()
        {
            var host = TestHost.New("accounting.sql");
            HostFormView view = host.OpenForm("DE_FoodCostFilter", new[] { Filter + ".FoodCostMultiFilter, " + Filter });

            // Clicking node "0" fills the system, organisation, policy and their names.
            host.ClickTreeNode(view, "FTree", "0");

            Assert.Equal(1L, view.Model.GetBaseDataID("FACCTGSYSTEMID", -1));
            Assert.Equal(100L, view.Model.GetBaseDataID("FACCTGORGID", -1));
            Assert.Equal(1L, view.Model.GetBaseDataID("FACCTPOLICYID", -1));
            Assert.Equal("Head office", view.Model.GetValue("FACCTGORGNAME"));
            Assert.Equal("China accounting policy", view.Model.GetValue("FACCTPOLICYNAME"));
        }

        [Fact]
        public void FoodCostFilterOrganisationLookupWaitsForTheSystemAndThenListsItsMainOrganisations()
        {
            var host = TestHost.New("accounting.sql");
            HostFormView view = host.OpenForm("DE_FoodCostFilter", new[] { Filter + ".FoodCostMultiFilter, " + Filter });

            // Before a system is chosen the lookup is refused and the message is recorded.
            Assert.False(host.SelectF7(view, "FACCTGORGID"));
            Assert.Contains("message: 请先选择核算体系！", view.Records);

            host.ChangeField(view, "FACCTGSYSTEMID", 1);
            Assert.True(host.SelectF7(view, "FACCTGORGID"));
            // Once system 1 is set, the lookup's last recorded filter restricts organisations to
            // that system.
            Assert.EndsWith("E.FACCTSYSTEMID = 1)", view.Records.Last());
        }

        [Fact]
        public void FoodCostFilterPolicyMovesTheBeginPeriodToTheCurrentOneAndKeepsTheEndAfterIt()
        {
            var host = TestHost.New("accounting.sql");
            HostFormView view = host.OpenForm("DE_FoodCostFilter", new[] { Filter + ".FoodCostFilter, " + Filter });
            host.ChangeField(view, "FACCTGSYSTEMID", 1);
            host.ChangeField(view, "FACCTGORGID", "100");
            host.ChangeField(view, "FBeginYear", "2024");
            host.ChangeField(view, "FBeginPeriod", "1");

            // The policy is set last because its change handler moves the periods.
            host.ChangeField(view, "FACCTPOLICYID", "1");

            Assert.Equal("5", Convert.ToString(view.Model.GetValue("FBeginPeriod")));
            Assert.Equal("2024", Convert.ToString(view.Model.GetValue("FEndYear")));
            Assert.Equal("5", Convert.ToString(view.Model.GetValue("FEndPeriod")));
            // Begin period 1 is moved to 5, and the begin period's choices are cut to 1 through 5.
            // The end is set to 2024 period 5.
            Assert.Equal("1,2,3,4,5", view.Controls["FBeginPeriod"].CustomProperties["items"]);
            Assert.Contains("FExpenChx visible=True", view.StyleCalls);
        }

        [Fact]
        public void FoodCostReportTitlesItsFilterAndStopsAtItsWorkTableDefinition()
        {
            var host = TestHost.New("accounting.sql", "food_cost.sql");
            RptParams filter = host.ReportFilter("DE_FoodCostFilter", new[]
            {
                Pair("FACCTGSYSTEMID", "1"), Pair("FACCTGORGID", "100"), Pair("FACCTPOLICYID", "1"), Pair("FACCTGORGNAME", "Head office"),
                Pair("FACCTPOLICYNAME", "China accounting policy"), Pair("FBeginYear", "2024"), Pair("FBeginPeriod", "5"),
                Pair("FEndYear", "2024"), Pair("FEndPeriod", "5"), Pair("FCOMBODETAIL", "false")
            });
            // Filled by the callback, which runs before the report's SQL fails, so titles can be
            // checked after the throw.
            ReportTitles titles = null;

            var ex = Assert.Throws<MySqlException>(() => host.BuildReport("IxbeNo.DE.FIN.HS.App.Report.FoodCostReportService, IxbeNo.DE.FIN.HS.App.Report", filter, (h, t) => titles = t));

            // The failure comes from the report's work table SQL, as the message fragment shows.
            Assert.Contains("--组织机构", ex.Message);
            Assert.Equal("Legal accounting", titles.Single(t => t.TitleKey == "FACCTGSYSTEMNAME").TitleValue);
            // The period title joins begin year and period with end year and period, here all 2024
            // and 5.
            Assert.Equal("2024年第5期-2024年第5期", titles.Single(t => t.TitleKey == "FHeadPeriod").TitleValue);
        }

        [Fact]
        public void FoodCostHSReportOpenedWithoutItsPeriodKeysStillTitlesTheOrg()
        {
            var host = TestHost.New();
            // The service is created directly with a bare filter; no filter form is opened.
            var rpt = (SysReportBaseService)BosHost.Host.Create("IxbeNo.DE.FIN.HS.App.Report.FoodCostHSRpt, IxbeNo.DE.FIN.HS.App.Report");
            rpt.Context = host.Context;
            var filter = new RptParams();
            var custom = new DynamicObject(new DynamicObjectType("Filter"));
            custom["ACCTGSYSTEMID_Id"] = 0L;
            filter.FilterParameter.CustomFilter = custom;
            // OpenParameter has organisation number and name but no year or period keys.
            filter.CustomParams["OpenParameter"] = new System.Collections.Generic.Dictionary<string, object>
                { { "ACCTGSYSTEMID", 1 }, { "ACCTGORGID", 100 }, { "ACCTPOLICYID", 1 }, { "ACCTGORGNumber", "100" }, { "ACCTGORGName", "Head office" } };

            ReportTitles titles = rpt.GetReportTitles(filter);

            Assert.Equal("100(Head office)", titles.Single(t => t.TitleKey == "FOrgName").TitleValue);
            // The org title is "number(name)". The year title is "--" when no period is given.
            Assert.Equal("--", titles.Single(t => t.TitleKey == "FAccountYear").TitleValue);
        }

        /// <summary>
        /// Shorthand for building a filter field and its value. It is internal so GroupMealTests
        /// can use it.
        /// </summary>
        internal static System.Collections.Generic.KeyValuePair<string, string> Pair(string key, string value)
        {
            return new System.Collections.Generic.KeyValuePair<string, string>(key, value);
        }
    }
}
