using System;
using System.Collections.Generic;
using System.IO;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS;
using Xunit;

namespace TALNOVELSCMContracts.Tests
{
    /// <summary>
    /// A plug-in's call through the TALNOVEL and SCM service helpers: the helper asks its part's
    /// ServiceFactory, whose map names the implementation as "Namespace.Class,Assembly", and the
    /// host stand-in resolves that name. This test assembly does not carry the App.Core parts the
    /// maps name (056, 100), so the resolution ends at loading the named assembly.
    /// </summary>
    public class ServiceHelperTests
    {
        private static Context NewContext()
        {
            return new Context { DBId = "ixbeno_test", UserId = 100001, ServerUrl = "http://127.0.0.1/" };
        }

        [Fact]
        public void TalnovelHelperCallIsResolvedThroughTheTalnovelMap()
        {
            var ex = Record.Exception(() => FoodCostCardServiceHelper.GetPrice(NewContext(), 1001L, 10101L));

            var notLoaded = Assert.IsType<FileNotFoundException>(ex);
            Assert.Contains("IxbeNo.DE.TALNOVEL.App.Core", notLoaded.FileName ?? notLoaded.Message);
        }

        [Fact]
        public void ScmHelperCallIsResolvedThroughTheScmMap()
        {
            var ex = Record.Exception(() => StockCountServiceHelper.HasStockCountInput(NewContext(), new List<long> { 1L }, "点菜"));

            var notLoaded = Assert.IsType<FileNotFoundException>(ex);
            Assert.Contains("IxbeNo.DE.SCM.App.Core", notLoaded.FileName ?? notLoaded.Message);
        }

        [Fact]
        public void PredictOrderWizardContractIsResolvedThroughTheTalnovelMap()
        {
            var ex = Record.Exception(() => PredictOrderWizardServiceHelper.CancelNewPredictBill(NewContext(), 42L));

            var notLoaded = Assert.IsType<FileNotFoundException>(ex);
            Assert.Contains("IxbeNo.DE.TALNOVEL.App.Core", notLoaded.FileName ?? notLoaded.Message);
        }

        [Fact]
        public void ContractThatNoMapRegistersFailsWithKDExceptionInsteadOfNull()
        {
            // 057's ISaveService is asked for by its factory but no map registers it (no part implements it).
            var ex = Record.Exception(() => IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetSaveService(NewContext()));

            var kd = Assert.IsType<KDException>(ex);
            Assert.Contains("instance==null", kd.Message);
        }
    }
}
