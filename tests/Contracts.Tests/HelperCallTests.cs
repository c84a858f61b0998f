using System;
using System.IO;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using IxbeNo.DE.Business;
using Xunit;

namespace Contracts.Tests
{
    /// <summary>A plug-in's call through a helper: 031's about page plug-in asks 108's
    /// CommonServiceHelper for the product version, which asks 045's ServiceFactory for ICommonService;
    /// the map names IxbeNo.DE.App.Core.CommonService,IxbeNo.DE.App.Core and the host resolves that
    /// name. 014 (IxbeNo.DE.App.Core) is not built yet, so the resolution ends in a missing
    /// assembly and the label keeps the platform's text.</summary>
    public class HelperCallTests
    {
        [Fact]
        public void AboutPageVersionCallReachesTheMapAndTheHostResolution()
        {
            var ctx = new Context { UserId = 1, UserName = "demo" };
            var view = new HostFormView(ctx, new FormMetadata(), new DynamicFormOpenParameter("BOS_AboutPage", ""), new HostFormModel(ctx, new BusinessInfo()));
            var plugIn = new AboutPageDEPlugIn();
            view.AddPlugIn(plugIn);
            view.GetControl("FLbVersion").Text = "7.7";

            var ex = Assert.ThrowsAny<Exception>(() => plugIn.AfterBindData(EventArgs.Empty));

            Assert.IsType<FileNotFoundException>(ex);
            Assert.Contains("IxbeNo.DE.App.Core", ex.Message);
            Assert.Equal("7.7", view.GetControl("FLbVersion").Text);
        }
    }
}
