using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using IxbeNo.DE.Business;
using IxbeNo.DE.Contracts;
using Xunit;

namespace Contracts.Tests
{
    /// <summary>
    /// 031's feature check on opening a form (DECommon.VirifyFeature): the host stand-in's product is
    /// an unlicensed demo, so the check always goes to the demo (trial) record limit, which the
    /// product asks of IVeryfyDemoVersionService through 108's helper and 045's ServiceFactory map.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        private const string MappedClass = "IxbeNo.DE.App.Core.VeryfyDemoVersion.VeryfyDemoVersionService,IxbeNo.DE.App.Core";

        private static PreOpenFormEventArgs OpenArgs(out HostFormView parent)
        {
            var ctx = new Context { UserId = 1, UserName = "demo" };
            parent = new HostFormView(ctx, new FormMetadata(), new DynamicFormOpenParameter("PARENT", ""), new HostFormModel(ctx, new BusinessInfo()));
            return new PreOpenFormEventArgs(ctx, new DynamicFormOpenParameter("DE_TakeAwayBill", parent.PageId)) { ParentView = parent };
        }

        // The trial limit itself, with the mapped class pointed at a service of this test that
        // reports one bill over its limit: the open is cancelled and the parent view shows which.
        [Fact]
        public void OverTheTrialLimitTheFormIsCancelledAndTheParentShowsTheFirstBill()
        {
            ServiceFactory.RegisterService();
            new ServicesContainer().Add(typeof(IVeryfyDemoVersionService).AssemblyQualifiedName, typeof(OverLimitService).FullName + "," + typeof(OverLimitService).Assembly.GetName().Name);
            HostFormView parent;
            var e = OpenArgs(out parent);

            DECommon.VirifyTCDHTXFeature(e);

            Assert.True(e.Cancel);
            Assert.Equal("CY_TCDHTX", OverLimitService.AskedFeature);
            Assert.Equal("error: 业务对象“DE_GM_CateringMealPlan”超过软件授权50条记录的控制，不能打开！", parent.Records.Single());
        }

        public void Dispose()
        {
            new ServicesContainer().Add(typeof(IVeryfyDemoVersionService).AssemblyQualifiedName, MappedClass);
        }
    }

    public class OverLimitService : IVeryfyDemoVersionService
    {
        public static string AskedFeature;

        public bool Veryfy(Context ctx, string featureRuleId, out Dictionary<string, int> dicBillCount)
        {
            AskedFeature = featureRuleId;
            dicBillCount = new Dictionary<string, int> { { "DE_GM_CateringMealPlan", 50 }, { "DE_GM_Other", 20 } };
            return false;
        }
    }
}
