/*
 * Runs the store receipt's Save plug-in on bills loaded after allot_receipt.sql seeds the
 * database. Saving bills 1 and 2 together returns a single validation error, on the second bill's
 * second row. Saving bill 1 alone succeeds and sets its NonStock flag to false.
 */
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Xunit;

namespace CentralKitchen.Tests
{
    /// <summary>012's store receipt save: the auxiliary property check of its rows.</summary>
    public class DistributionAuxPropertyTests
    {
        private const string Save = "IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Allotreceipt.Save, IxbeNo.DE.App.CentralDistribution.ServicePlugIn";

        [Fact]
        public void ReceiptSaveRefusesAColourTheMaterialDoesNotEnable()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "allot_receipt.sql");
            var bills = new[] { host.LoadDataEntity("DE_SCMS_ALLOTRECEIPT", 1), host.LoadDataEntity("DE_SCMS_ALLOTRECEIPT", 2) };

            IOperationResult result = host.RunOperation("DE_SCMS_ALLOTRECEIPT", "Save", new[] { Save }, bills);

            Assert.False(result.IsSuccess);
            var error = Assert.Single(result.ValidationErrors);
            // Both indexes count from zero: entity 1 is the second bill, and row 1 is the row the
            // message calls row 2.
            Assert.Equal(1, error.DataEntityIndex);
            Assert.Equal(1, error.RowIndex);
            Assert.Equal("第2行：物料M7002未启用辅助属性100001！", error.Message);
        }

        [Fact]
        public void ReceiptSaveTakesTheOrganisationsNonStockFlag()
        {
            var host = KitchenHost.New();
            KitchenHost.RunSql(host.Context, "allot_receipt.sql");
            var bill = host.LoadDataEntity("DE_SCMS_ALLOTRECEIPT", 1);

            IOperationResult result = host.RunOperation("DE_SCMS_ALLOTRECEIPT", "Save", new[] { Save }, new[] { bill });

            Assert.True(result.IsSuccess);
            // The flag is read from the same entity object passed to the operation, so the save
            // must write it onto that object.
            Assert.False((bool)bill["NonStock"]);
        }
    }
}
