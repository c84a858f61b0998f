/*
 * Drives report filter forms, report services and base data bill and list plug-ins through Host,
 * on data made by a named setup script. NewHost, also used by the CRM plug-in tests, creates the
 * settings database if absent, runs the script statement by statement, and returns a Host on that
 * context. Form tests open a view, change fields, click buttons or tree nodes, then read the
 * view's Records log and model values. Report tests capture the titles through a callback and
 * expect a MySqlException when the plug-in's SQL Server syntax reaches MySQL, matching its message
 * to show how far the code ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BosHost;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using MySql.Data.MySqlClient;
using Xunit;

namespace BaseDataCRMReport.Tests
{
    /// <summary>The jobs of 008 (base data bills and lists), 015 (CRM report services) and 050 (CRM report
    /// filters) through BosHost's Host, on the data their setup SQL makes.</summary>
    public class HostedJobTests
    {
        /// <summary>
        /// Starts with a comma so it can be appended to a type name, giving "type, assembly".
        /// </summary>
        private const string Bd = ", IxbeNo.BD.DE.Business.PlugIn";
        private const string CardActiveFilter = "IxbeNo.DE.CRM.Report.PlugIn.DE_CRM_CardActiveFilter, IxbeNo.DE.CRM.Report.PlugIn";
        private const string CardActiveRpt = "IxbeNo.DE.App.CRM.Report.DE_CRM_CardActiveRpt, IxbeNo.DE.App.CRM.Report";
        private const string CouponDealRpt = "IxbeNo.DE.App.CRM.Report.DE_CRM_CouponDealRpt, IxbeNo.DE.App.CRM.Report";
        private const string AgreeBalanceDtl = "IxbeNo.DE.App.CRM.Report.DE_CRM_AgreeBalanceDtl, IxbeNo.DE.App.CRM.Report";

        internal static Host NewHost(string setup)
        {
            Context ctx = Host.ContextFromSettings();
            // The database is created through a bare Context, since ctx points at a database that
            // may not exist yet. IF NOT EXISTS lets repeated NewHost calls in one test reuse the
            // same database.
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            // Scripts are read from the sql folder next to the test binaries.
            string sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", setup));
            // Splitting on every ';' means a script must not hold a semicolon inside a literal or
            // a comment.
            foreach (string stmt in sql.Split(';'))
            {
                // Drops whole lines that start with "--" after leading spaces; a comment after
                // code on the same line is kept.
                string text = string.Join("\n", stmt.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
                // Skips the blank pieces, such as the one after the script's last ';'.
                if (text.Trim().Length > 0) DBUtils.Execute(ctx, text);
            }
            return new Host(ctx);
        }

        [Fact]
        public void CardActivityFilterAsksForAnOrganisationUntilItsTreeNodeSetsTheUsersOwn()
        {
            var host = NewHost("filter_organisations.sql");
            HostFormView view = host.OpenForm("DE_CRM_CardActiveFilter", new[] { CardActiveFilter });

            // With no organisation chosen, the F7 lookup is refused and a prompt is logged; OK is
            // then refused with an error.
            Assert.False(host.SelectFilterGridF7(view, "FBeginCardNo"));
            Assert.Contains("message: 请先选择组织！", view.Records);
            host.ClickButton(view, "FBTNOK");
            Assert.Contains("error: 开卡组织和使用组织必选一个！", view.Records);

            // Clicking tree node "0" sets both creator and use organisation to 1, the user's own
            // organisation in the setup data.
            host.ClickTreeNode(view, "FTree", "0");
            Assert.Equal("1", Convert.ToString(view.Model.GetValue("FCreatorOrgId")));
            Assert.Equal("1", Convert.ToString(view.Model.GetValue("FUseOrgId")));
            Assert.True(host.SelectFilterGridF7(view, "FBeginCardNo"));
            // The lookup is scoped by FUSEORGID to the organisation just set, and it is the last
            // thing logged.
            Assert.Equal("filter grid F7 list: FBeginCardNo filter:  FUSEORGID IN(1) ", view.Records.Last());
        }

        [Fact]
        public void CardNumberTypedIntoTheActivityFilterIsLookedUpInTheChosenOrganisation()
        {
            var host = NewHost("filter_organisations.sql");
            HostFormView view = host.OpenForm("DE_CRM_CardActiveFilter", new[] { CardActiveFilter });
            // Card numbers are looked up in organisation 2 from here on.
            host.ChangeField(view, "FCreatorOrgId", "2");

            // VIP0051 is not found in organisation 2 but VIP0052 is, and the field is then set to
            // its id, 52.
            Assert.False(host.EnterNumber(view, "FBeginCardNo", "VIP0051"));
            Assert.True(host.EnterNumber(view, "FBeginCardNo", "VIP0052"));
            Assert.Contains("number VIP0052 for FBeginCardNo filter:  FUSEORGID IN(2) ", view.Records);
            Assert.Contains("FBeginCardNo = 52", view.HostModel.ValuesSet);
        }

        [Fact]
        public void ConsumeAnalysisFilterScopesTheCardLookupToTheDoneOrganisation()
        {
            var host = NewHost("filter_organisations.sql");
            HostFormView view = host.OpenForm("DE_CRM_ConsumeAnalyzeFilter", new[] { "IxbeNo.DE.CRM.Report.PlugIn.DE_CRM_ConsumeAnalyzeFilter, IxbeNo.DE.CRM.Report.PlugIn" });

            Assert.False(host.SelectFilterGridF7(view, "FBeginCardNo"));
            Assert.Contains("message: 请先选择组织！", view.Records);
            // The consume analysis filter scopes its lookup by FDoneOrgId rather than by a creator
            // or use organisation.
            host.ChangeField(view, "FDoneOrgId", "2");
            Assert.True(host.SelectFilterGridF7(view, "FBeginCardNo"));
            Assert.Equal("filter grid F7 list: FBeginCardNo filter:  FUSEORGID IN(2) ", view.Records.Last());
        }

        [Fact]
        public void LossRateFilterLetsOkThroughWithTheDatesLeftEmpty()
        {
            var host = NewHost("filter_organisations.sql");
            HostFormView view = host.OpenForm("DE_CRM_LossRateRptFilter", new[] { "IxbeNo.DE.CRM.Report.PlugIn.DE_CRM_LossRateRptFilter, IxbeNo.DE.CRM.Report.PlugIn" });

            host.ClickButton(view, "FBTNOK");

            Assert.DoesNotContain(view.Records, r => r.StartsWith("error: "));
        }

        [Fact]
        public void CardActivityReportTitlesItsFilterThenStopsAtItsSqlServerSelectInto()
        {
            var host = NewHost("filter_organisations.sql");
            // Builds the report parameters from the filter form's fields set to these values.
            RptParams filter = host.ReportFilter("DE_CRM_CardActiveFilter", new Dictionary<string, string>
            {
                { "FCreatorOrgId", "1" }, { "FEndDate", "2024-03-10" }, { "FStopDays", "30" }, { "FStopActiveState", "2" },
            });
            ReportTitles titles = null;

            // The title callback fires before the report's SELECT ... INTO TMP reaches MySQL and
            // fails, so the titles can still be checked.
            var error = Assert.Throws<MySqlException>(() => host.BuildReport(CardActiveRpt, filter, (h, t) => titles = t));

            Assert.Contains("INTO TMP", error.Message);
            var shown = titles.ToDictionary(t => t.TitleKey, t => t.TitleValue);
            Assert.Equal("30", shown["FStopDays"]);
            // Active state "2" is titled by its display text, not its code.
            Assert.Equal("只进未出", shown["FStopActiveState"]);
        }

        [Fact]
        public void CardActivityReportWithoutACreatorOrganisationShowsNoFilterTitles()
        {
            var host = NewHost("filter_organisations.sql");
            // Without FCreatorOrgId the report adds no titles at all, as the empty list checked
            // below shows.
            RptParams filter = host.ReportFilter("DE_CRM_CardActiveFilter", new Dictionary<string, string> { { "FStopActiveState", "2" } });
            ReportTitles titles = null;

            Assert.Throws<MySqlException>(() => host.BuildReport(CardActiveRpt, filter, (h, t) => titles = t));

            Assert.Empty(titles);
        }

        [Fact]
        public void CouponDealReportWithoutDatesTitlesThemEmptyThenStopsAtItsSqlServerSelectInto()
        {
            var host = NewHost("filter_organisations.sql");
            // Passing null as the form id builds the parameters without a filter form.
            RptParams filter = host.ReportFilter(null, new Dictionary<string, string> { { "FCouponKind", "1" }, { "FCouponType", "2" } });
            ReportTitles titles = null;

            Assert.Throws<MySqlException>(() => host.BuildReport(CouponDealRpt, filter, (h, t) => titles = t));

            var shown = titles.ToDictionary(t => t.TitleKey, t => t.TitleValue);
            // Unset dates are titled as empty strings rather than left out.
            Assert.Equal(string.Empty, shown["FBeginDate"]);
            Assert.Equal(string.Empty, shown["FEndDate"]);
            Assert.Equal("1", shown["FCouponKind"]);
        }

        [Fact]
        public void AgreementBalanceDetailOpenedTwiceMakesTwoWorkTablesThenStopsAtItsSqlServerIfExists()
        {
            var host = NewHost("filter_organisations.sql");
            var first = (Kingdee.BOS.Contracts.Report.SysReportBaseService)Host.Create(AgreeBalanceDtl);
            var second = (Kingdee.BOS.Contracts.Report.SysReportBaseService)Host.Create(AgreeBalanceDtl);
            // Both instances share one context, so any difference between them comes from the
            // instances themselves.
            first.Context = second.Context = host.Context;

            var one = Assert.Throws<MySqlException>(() => first.Initialize());
            var two = Assert.Throws<MySqlException>(() => second.Initialize());

            Assert.Contains("DROP TABLE TMP", one.Message);
            // The two failing statements differ, so each instance names its own work table.
            Assert.NotEqual(one.Message, two.Message);
        }

        [Fact]
        public void WorkstationParameterLoadedByKeyRefusesANonNumericCodeAsItIsTyped()
        {
            var host = NewHost("base_data.sql");
            // Opens record 1 in edit mode, which loads its stored number 101.
            HostFormView view = host.OpenForm("DE_BD_WorkStationParameter", new[] { "IxbeNo.BD.DE.Business.PlugIn.ParameterEdit" + Bd }, OperationStatus.EDIT, 1);

            Assert.Equal("101", view.Model.GetValue("FNumber"));
            host.ChangeField(view, "FNumber", "102");
            Assert.DoesNotContain(view.Records, r => r.StartsWith("error:"));
            host.ChangeField(view, "FNumber", "10a");
            // The non-numeric code is rejected as it is typed, and the error is the last record.
            Assert.Equal("error: 参数代码[10a]格式错误，只能输入数字！", view.Records.Last());
        }

        [Fact]
        public void FoodListFlagsFoodsWithMaterialOnOpeningThenStopsAtItsSqlServerConvert()
        {
            var host = NewHost("base_data.sql");

            // Opening the list updates the food flags and then fails on a later conversion
            // statement.
            var error = Assert.Throws<MySqlException>(() => host.OpenForm("POS_FoodDef", new[] { "IxbeNo.BD.DE.Business.PlugIn.FoodList" + Bd }));

            Assert.Contains("INT, FISDEFAULTFOOD", error.Message);
            // The flags were written before the failure: food 1 has material and food 2 does not,
            // and combine entry 1 keeps its old default.
            Assert.Equal("1", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FHASFOODMATERIAL FROM POS_FOODDEF WHERE FOODID = 1", null));
            Assert.Equal("0", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FHASFOODMATERIAL FROM POS_FOODDEF WHERE FOODID = 2", null));
            Assert.Equal("1", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FOLDDEFAULT FROM POS_FOODCOMBINE WHERE FENTRYID = 1", null));
        }

        [Fact]
        public void FoodBillOpensViewOnlyBehindTheLicenceCheck()
        {
            var host = NewHost("base_data.sql");

            HostFormView view = host.OpenForm("POS_FoodDef", new[] { "IxbeNo.BD.DE.Business.PlugIn.FoodEdit" + Bd });

            Assert.Equal(OperationStatus.VIEW, view.OpenParameter.Status);
        }

        [Fact]
        public void FoodComponentMovedIntoAMutexGroupTakesTheSelectFlagOfItsMembers()
        {
            var host = NewHost("base_data.sql");
            // Registers a form with a POS_FOODDEF head and a FoodCombineEntry entry on
            // POS_FOODCOMBINE, carrying the select flag, select quantity, mutex group and default
            // food fields.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"POS_FoodDef_Combine\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"POS_FOODDEF\",\"PkFieldName\":\"FOODID\",\"Fields\":[{\"Key\":\"FOODID\",\"FieldName\":\"FOODID\",\"PropertyName\":\"Id\",\"Type\":\"long\"},{\"Key\":\"FFoodType\",\"Type\":\"int\"},"
                + "{\"Key\":\"msterId\",\"FieldName\":\"FMASTERID\",\"PropertyName\":\"msterId\",\"Type\":\"long\"}]},"
                + "{\"Key\":\"FoodCombineEntry\",\"Entry\":true,\"TableName\":\"POS_FOODCOMBINE\",\"PkFieldName\":\"FENTRYID\",\"Fields\":["
                + "{\"Key\":\"FisSelect\",\"FieldName\":\"ISSELECT\",\"PropertyName\":\"FisSelect\",\"Type\":\"bool\"},"
                + "{\"Key\":\"FSelectQty\",\"FieldName\":\"SELECTQTY\",\"PropertyName\":\"FSelectQty\",\"Type\":\"decimal\"},"
                + "{\"Key\":\"FMutexGroup\",\"FieldName\":\"MUTEXGROUP\",\"PropertyName\":\"FMutexGroup\",\"Type\":\"int\"},"
                + "{\"Key\":\"FIsDefaultFood\",\"FieldName\":\"FISDEFAULTFOOD\",\"PropertyName\":\"FIsDefaultFood\",\"Type\":\"bool\"}]}]}"));
            // Row 0 is in group 1, selected with quantity 2; row 1 is in group 0, unselected with
            // quantity 0.
            HostFormView view = host.OpenForm("POS_FoodDef_Combine", new[] { "IxbeNo.BD.DE.Business.PlugIn.FoodEdit" + Bd }, OperationStatus.ADDNEW, null, null, new[]
            {
                new KeyValuePair<string, string>("FoodCombineEntry", "FMutexGroup=1;FisSelect=1;FSelectQty=2"),
                new KeyValuePair<string, string>("FoodCombineEntry", "FMutexGroup=0;FisSelect=0;FSelectQty=0"),
            });

            // Moves row 1 into mutex group 1, the group row 0 is already in.
            host.ChangeField(view, "FMutexGroup", 1, 1);

            // Row 1 takes row 0's select quantity of 2 and its select flag, and row 0 stays
            // selected.
            Assert.Equal(2m, Convert.ToDecimal(view.Model.GetValue("FSelectQty", 1)));
            Assert.True(Convert.ToBoolean(view.Model.GetValue("FisSelect", 1)));
            Assert.True(Convert.ToBoolean(view.Model.GetValue("FisSelect", 0)));
            // No row is left in group 0, so no row is made the default food.
            Assert.False(Convert.ToBoolean(view.Model.GetValue("FIsDefaultFood", 0)) || Convert.ToBoolean(view.Model.GetValue("FIsDefaultFood", 1)));
        }
    }
}
