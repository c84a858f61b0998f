/*
 * Opens the mobile ordering web page as soon as the form has bound its data, passing the licence
 * version from MobileOrderLicenseServiceHelper as an integer.
 */
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Mobile.PlugIn.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.Mobile;
using IxbeNo.DE.ServiceHelper.Mobile;
using IxbeNo.SCM.Mobile.Business.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("移动订货表单插件")]
    public class MobileApplyGoods : AbstractMobilePlugin
    {
        public override void AfterBindData(EventArgs e)
        {
            int licenseVersion = this.GetVersion();
            // updateId is a new random number on each load, so the page URL differs from one
            // opening to the next.
            Random random = new Random();
            var updateId = random.Next();
            var targetUrl = string.Format("../CYMobile/index.html?licenseVersion={0}&updateId={1}", licenseVersion, updateId);
            MobileCommon.LinkToUrl(this.View, targetUrl, "移动订货", true);
        }

        private int GetVersion()
        {
            OrderLicenseVersion licenseVersion = MobileOrderLicenseServiceHelper.GetVersion(this.Context);
            // The enum is sent as its underlying integer value.
            return (int)licenseVersion;
        }
    }
}
