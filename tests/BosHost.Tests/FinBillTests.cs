using System.Collections.Generic;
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

            Assert.Equal(90000, pinCard.Model.GetValue("FPURPOSEID", 0));
            Assert.Equal(90000, pinCard.Model.GetValue("FPURPOSEID", 1));
            Assert.Equal("1", other.Model.GetValue("FPURPOSEID", 0));
            Assert.Empty(other.HostModel.ValuesSet);
        }
    }
}
