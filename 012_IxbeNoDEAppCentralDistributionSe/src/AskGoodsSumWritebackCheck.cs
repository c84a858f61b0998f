/*
 * Cancels the upper-limit check on writeback whenever the purchase parameter AllowPurOverReq is
 * true for the current organization; the value is read through the SCM common service with false
 * as the default.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.BusinessFlow.PlugIn;
using Kingdee.BOS.Core.BusinessFlow.PlugIn.Args;
using IxbeNo.SCM.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("门店要货汇总单-应发数反写校验")]
    public class AskGoodsSumWritebackCheck : AbstractBusinessFlowServicePlugIn
    {
        public override void BeforeCheckHighLimit(BeforeCheckHighLimitEventArgs e)
        {
            var service = ServiceFactory.GetLocalService<ICommonService>();
            // The org comes from the user's current organization, not from the bill being written
            // back.
            long Orgid = Convert.ToInt64(Context.CurrentOrganizationInfo.ID);
            var val = service.GetSystemProfile(Context, Orgid, "PUR_SystemParameter", "AllowPurOverReq", false);
            bool isAllowPurOver = Convert.ToBoolean(val);
            if (isAllowPurOver)
            {
                e.Cancel = true;
            }
        }
    }
}
