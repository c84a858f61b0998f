/*
 * Drives the host's event families through one product plug-in per test: lookups, number entry,
 * field changes, form operations, menus and list rows, tree clicks, entry button cells, report
 * building and installing. Each test opens a form on a NewHost host and fires events through host
 * methods. It then reads what was logged in view.Records, which forms the view showed, or database
 * rows. Forms that need an opener get a parent from Blank. The report tests expect BuildReport to
 * throw, so they capture the headers and titles through its callback before the throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;

namespace BosHost.Tests
{
    /// <summary>The host's events, each family through a plug-in of the product that handles it.</summary>
    public class HostEventTests
    {
        /// <summary>
        /// This is the assembly suffix appended to the FIN plug-in type names below.
        /// </summary>
        private const string Fin = ", IxbeNo.DE.FIN.Business.PlugIn";
        private const string Mdi = "IxbeNo.DE.Core.PlugIn.MDIChildList, IxbeNo.DE.Core";

        /// <summary>
        /// Opens a form with no plug-ins. The tests use it only as a parent or opener for another
        /// form.
        /// </summary>
        private static HostFormView Blank(Host host, string formId)
        {
            return host.OpenForm(formId, new string[0]);
        }

        [Fact]
        public void StoreReceiptLookupAndNumberEntryWaitForTheSettlementOrganisationAndFilterByIt()
        {
            var host = CoreTests.NewHost();
            HostFormView view = host.OpenForm("AP_Payable", new[] { "IxbeNo.DE.FIN.Business.PlugIn.PayableEdit" + Fin });

            // Before a settlement organisation is set, the lookup is refused and an error is
            // logged. Once ChangeField sets 100012, both the F7 list and number entry are expected
            // to carry the filter FSettleOrgId=100012.
            Assert.False(host.SelectF7(view, "FALLOTRECEIPTID"));
            Assert.Contains("error: 请先录入结算组织的内容！", view.Records);
            host.ChangeField(view, "FSETTLEORGID", "100012");
            Assert.True(host.SelectF7(view, "FALLOTRECEIPTID"));
            Assert.Equal("F7 list: DE_SCMS_ALLOTRECEIPT (no permission check) filter:   FSettleOrgId=100012 ", view.Records.Last());
            host.EnterNumber(view, "FALLOTRECEIPTID", "RK001");
            Assert.Equal("number RK001 for FALLOTRECEIPTID filter:   FSettleOrgId=100012 ", view.Records.Last());
        }

        [Fact]
        public void ReceiveBillSaveSwitchesOffItsLinkPlugInsUnlessOpenedFromANonCrmForm()
        {
            var host = CoreTests.NewHost();
            CoreTests.RunSql(host.Context, "receive_bill.sql");
            HostFormView alone = host.OpenForm("AR_RECEIVEBILL", new[] { "IxbeNo.DE.FIN.Business.PlugIn.ReceiveBillEdit" + Fin });
            alone.Model.SetValue("FBillNo", "SKD-T1");

            // Saving a bill opened on its own must disable the first plug-in of the first link
            // entity. The bill number is read back from the row with the highest FID.
            Assert.True(alone.InvokeFormOperation("Save"));
            Assert.False(alone.BusinessInfo.GetForm().LinkSet.LinkEntitys[0].Plugins[0].IsEnabled);
            Assert.Equal("SKD-T1", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FBILLNO FROM T_AR_RECEIVEBILL WHERE FID = (SELECT MAX(FID) FROM T_AR_RECEIVEBILL)", null));
            // Opened with AR_receivable as its parent, the plug-in stays enabled. This save adds
            // another row, so SKD-T1 is now expected at MAX(FID) - 1.
            HostFormView fromReceivable = host.OpenForm("AR_RECEIVEBILL", new[] { "IxbeNo.DE.FIN.Business.PlugIn.ReceiveBillEdit" + Fin }, parent: Blank(host, "AR_receivable"));
            fromReceivable.InvokeFormOperation("Save");
            Assert.True(fromReceivable.BusinessInfo.GetForm().LinkSet.LinkEntitys[0].Plugins[0].IsEnabled);
            Assert.Equal("SKD-T1", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FBILLNO FROM T_AR_RECEIVEBILL WHERE FID = (SELECT MAX(FID) - 1 FROM T_AR_RECEIVEBILL)", null));
        }

        [Fact]
        public void MdiChildListHidesItsMenuOrTheNamedItemsAndColumnsAndHandsRowsAndClosingToItsHostWindow()
        {
            var host = CoreTests.NewHost();
            // ShowMenu "0" hides the menu items, such as tbNew and tbDeleteEntry. The second form
            // instead hides only the items and columns named in HiddenMnus and HiddenCols.
            HostFormView bare = host.OpenForm("DE_DemoBill", new[] { Mdi }, customParameters: new Dictionary<string, object> { { "ShowMenu", "0" } });
            HostFormView parent = Blank(host, "DE_MainMenu");
            HostFormView view = host.OpenForm("DE_DemoBill", new[] { Mdi }, parent: parent, customParameters: new Dictionary<string, object>
            {
                { "HiddenMnus", "tbDelete" }, { "HiddenCols", "FQty" }, { "IsCustomeMDIApp", "1" },
            });

            Assert.False(bare.GetMainBarItem("tbNew").Visible);
            Assert.False(bare.GetMainBarItem("tbDeleteEntry").Visible);
            Assert.True(view.GetMainBarItem("tbNew").Visible);
            Assert.False(view.GetMainBarItem("tbDelete").Visible);
            Assert.Contains("list column hidden: FQty", view.Records);
            // For a form marked with IsCustomeMDIApp "1", double-clicking row 100001 is expected
            // to raise a single custom event on the parent and show no form itself. Closing the
            // form logs a return to the parent.
            host.DoubleClickListRow(view, "100001");
            Assert.Equal("custom event: DE_DemoBill CommandName备用 100001", parent.Records.Single());
            Assert.Empty(view.ShownForms);
            Assert.True(host.CloseForm(view));
            Assert.Contains(view.Records, r => r.StartsWith("return to parent: "));
        }

        [Fact]
        public void BalanceFilterOffersPermittedOrganisationsAndTheChosenOnesAccountsAndATreeClickResetsThem()
        {
            var host = CoreTests.NewHost();
            CoreTests.RunSql(host.Context, "filter_base_data.sql");
            HostFormView view = host.OpenForm("DE_MobileRptFilter", new[] { "IxbeNo.DE.Mobile.Report.PlugIn.BalanceRptFilter, IxbeNo.DE.Mobile.Report.PlugIn" }, parent: Blank(host, "DE_BalanceRpt"));

            // The organisation list is expected to offer only organisation 1. Values 1 and 2 are
            // chosen here and then become the account filter. Clicking tree node "0" resets the
            // choice, so the next account filter holds only 1.
            host.SelectF7(view, "FOrgMul", -1, "1,2");
            Assert.Equal("F7 list: ORG_Organizations filter:  FORGID In (1)", view.Records.Last());
            host.SelectF7(view, "FOrderAccountMul");
            Assert.Equal("F7 list: SCMS_StoreOrderAccount filter:  FCREATEORGID IN (1,2) ", view.Records.Last());
            host.ClickTreeNode(view, "FTree", "0");
            host.SelectF7(view, "FOrderAccountMul");
            Assert.Equal("F7 list: SCMS_StoreOrderAccount filter:  FCREATEORGID IN (1) ", view.Records.Last());
        }

        [Fact]
        public void RechargeReportTitlesNameTheChosenOrganisationsAndItsDataStopsAtItsSqlServerStatement()
        {
            var host = CoreTests.NewHost();
            CoreTests.RunSql(host.Context, "filter_base_data.sql");
            RptParams filter = host.ReportFilter("DE_MobileRptFilter", new Dictionary<string, string> { { "FOrgMul", "1,2" }, { "FBeginDate", "2024-01-01" }, { "FEndDate", "2024-01-31" } });
            ReportHeader headers = null;
            ReportTitles titles = null;

            // The build is expected to throw at a statement whose message names a TMP_RPT_ table,
            // but only after the callback has received the headers and titles. The FOrgNames title
            // joins "[number]name" entries with ';'.
            Exception ex = Assert.ThrowsAny<Exception>(() => host.BuildReport("IxbeNo.DE.App.Mobile.Report.RechargeRpt, IxbeNo.DE.App.Mobile.Report", filter, (h, t) => { headers = h; titles = t; }));
            Assert.Contains("TMP_RPT_", ex.Message);
            Assert.Equal("[S001]Demo shop;[S002]Second shop", titles.Single(t => t.TitleKey == "FOrgNames").TitleValue);
            Assert.Equal("FItemOrg", headers.Childs[0].Key);
        }

        [Fact]
        public void RechargeReportTitlesLeaveTheDatesTheFilterLeftEmptyBlank()
        {
            var host = CoreTests.NewHost();
            CoreTests.RunSql(host.Context, "filter_base_data.sql");
            RptParams filter = host.ReportFilter("DE_MobileRptFilter", new Dictionary<string, string> { { "FOrgMul", "1" } });
            ReportTitles titles = null;

            Assert.ThrowsAny<Exception>(() => host.BuildReport("IxbeNo.DE.App.Mobile.Report.RechargeRpt, IxbeNo.DE.App.Mobile.Report", filter, (h, t) => titles = t));
            // With no dates in the filter, both sides of the range are empty and only " ~ "
            // remains.
            Assert.Equal(" ~ ", titles.Single(t => t.TitleKey == "FDateRange").TitleValue);
        }

        [Fact]
        public void BusinessSumDrillsDownFromADataRowOnly()
        {
            var host = CoreTests.NewHost();
            HostFormView view = host.OpenForm("JALMEREN_GM_BusinessDataSumRpt", new[] { "IxbeNo.DE.GM.Report.PlugIn.GmBusinessDataSumEdit, IxbeNo.DE.GM.Report.PlugIn" });

            // Row -1 is not a data row, so nothing opens. Row 2 opens the detail report as a
            // connected detail, without its filter, and with this page as its parent.
            host.ClickEntryButtonCell(view, "FQUERYDETAIL", -1);
            Assert.Empty(view.ShownForms);
            host.ClickEntryButtonCell(view, "FQUERYDETAIL", 2);
            var detail = (SysReportShowParameter)view.ShownForms.Single();
            Assert.Equal("JALMEREN_GM_BusinessDataDetailRpt", detail.FormId);
            Assert.True(detail.IsConnDetail && !detail.IsShowFilter);
            Assert.Equal(view.PageId, detail.ParentPageId);
        }

        [Fact]
        public void BusinessSumFilterDefaultsToTheSignedInOrganisationAndThenAsksForTheDates()
        {
            var host = CoreTests.NewHost();
            HostFormView view = host.OpenForm("DE_GMRptFilter", new[] { "IxbeNo.DE.GM.Report.PlugIn.GmBusinessDataSumFilter, IxbeNo.DE.GM.Report.PlugIn" });

            // The filter is expected to start with organisation 1 already chosen. Pressing OK
            // without dates then logs the message asserted below.
            var orgs = (DynamicObjectCollection)view.Model.GetValue("FOrgid");
            Assert.Equal(1L, ((DynamicObject)orgs.Single()["FOrgid"])["Id"]);
            host.ClickButton(view, "FBTNOK");
            Assert.Equal("message: 营业日期起始、结束不能为空!", view.Records.Last());
        }

        [Fact]
        public void InstallOnANonSubscriptionProductKeepsTheCateringDemoRecord()
        {
            var host = CoreTests.NewHost();
            CoreTests.RunSql(host.Context, "product_model.sql");

            // With the product rows from product_model.sql, the installer must leave exactly one
            // row with this FID in T_BD_PRODUCTMODEL.
            host.Install("IxbeNo.DE.Install.PlugIn.ProcessSubscriptionInstaller, IxbeNo.DE.Install.PlugIn");

            Assert.Equal(1, DBUtils.ExecuteScalar<long>(host.Context, "SELECT COUNT(*) FROM T_BD_PRODUCTMODEL WHERE FID = '1D69BBE3-DAE4-40F7-BCBE-D0943D9364AE'", 0L));
        }
    }
}
