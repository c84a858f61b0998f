/*
 * Checks how the refund bill plug-in named by RefundPlugIn sets the purpose on refund rows. Rows
 * reach the form either as pairs of entry key and "FIELD=value" text given to OpenForm, or from
 * tables when a bill is opened by its key. If any source row has SOURCETYPE CRM_SquareUpPinCard,
 * every REFUNDBILLENTRY row is expected to get FPURPOSEID 90000. Any other refund keeps its own
 * purposes.
 */
using System.Collections.Generic;
using IxbeNo.DE.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Xunit;

namespace BosHost.Tests
{
    public class FinBillTests
    {
        private const string RefundPlugIn = "IxbeNo.DE.FIN.Business.PlugIn.RecREFUNDEdit, IxbeNo.DE.FIN.Business.PlugIn";

        [Fact]
        public void RefundOfASquareUpPinCardGetsThePinCardPurposeOnEveryRowAndOtherRefundsKeepTheirs()
        {
            // This host is built without NewHost, so this test creates no database.
            var host = new Host(Host.ContextFromSettings());
            HostFormView pinCard = host.OpenForm("AR_REFUNDBILL", new[] { RefundPlugIn }, OperationStatus.ADDNEW, entryRows: new[]
            {
                new KeyValuePair<string, string>("REFUNDBILLSRCENTRY", "SOURCETYPE=AR_RECEIVEBILL"),
                new KeyValuePair<string, string>("REFUNDBILLSRCENTRY", "SOURCETYPE=CRM_SquareUpPinCard"),
                new KeyValuePair<string, string>("REFUNDBILLENTRY", "PURPOSEID=1"),
                new KeyValuePair<string, string>("REFUNDBILLENTRY", "PURPOSEID=2"),
            });
            HostFormView other = host.OpenForm("AR_REFUNDBILL", new[] { RefundPlugIn }, OperationStatus.ADDNEW, entryRows: new[]
            {
                new KeyValuePair<string, string>("REFUNDBILLSRCENTRY", "SOURCETYPE=AR_RECEIVEBILL"),
                new KeyValuePair<string, string>("REFUNDBILLENTRY", "PURPOSEID=1"),
            });

            Assert.Equal(90000, pinCard.Model.GetBaseDataID("FPURPOSEID", 0));
            Assert.Equal(90000, pinCard.Model.GetBaseDataID("FPURPOSEID", 1));
            Assert.Equal(1, other.Model.GetBaseDataID("FPURPOSEID", 0));
            // An empty ValuesSet shows the plug-in wrote nothing for a refund with no pin-card
            // source, not merely that it wrote back the same value.
            Assert.Empty(other.HostModel.ValuesSet);
        }

        [Fact]
        public void RefundOpenedByKeyLoadsItsOwnEntryRowsBeforeThePurposeIsSet()
        {
            var host = CoreTests.NewHost();
            // REPLACE INTO lets reruns succeed despite the primary keys. Bill 8's row 81 shares
            // the entry table, so loading bill 7 must filter by FID.
            foreach (string sql in new[]
            {
                "CREATE TABLE IF NOT EXISTS T_AR_REFUNDBILL (FID BIGINT NOT NULL PRIMARY KEY, FBILLNO VARCHAR(80))",
                "CREATE TABLE IF NOT EXISTS T_AR_REFUNDBILLSRCENTRY (FEntryID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FSOURCETYPE VARCHAR(80))",
                "CREATE TABLE IF NOT EXISTS T_AR_REFUNDBILLENTRY (FEntryID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FPURPOSEID BIGINT)",
                "REPLACE INTO T_AR_REFUNDBILL VALUES (7, 'TK007'), (8, 'TK008')",
                "REPLACE INTO T_AR_REFUNDBILLSRCENTRY VALUES (71, 7, 'CRM_SquareUpPinCard')",
                "REPLACE INTO T_AR_REFUNDBILLENTRY VALUES (72, 7, 1), (73, 7, 2), (81, 8, 3)",
            }) DBUtils.Execute(host.Context, sql);

            // Bill 7 is opened by key in EDIT. It is expected to load only rows 72 and 73, and its
            // second row's purpose is expected to become 90000 because source row 71 is a pin-card
            // row. This shows the rows are loaded before the plug-in sets purposes.
            HostFormView view = host.OpenForm("AR_REFUNDBILL", new[] { RefundPlugIn }, OperationStatus.EDIT, "7");

            Assert.Equal("TK007", view.Model.GetValue("FBillNo"));
            Assert.Equal(2, view.Model.GetEntryRowCount("REFUNDBILLENTRY"));
            Assert.Equal(90000, view.Model.GetBaseDataID("FPURPOSEID", 1));
        }
    }
}
