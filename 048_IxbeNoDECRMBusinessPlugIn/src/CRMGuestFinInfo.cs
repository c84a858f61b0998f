/*
 * When the account form is opened for a new record from a parent view, it zeroes the current,
 * principal and present balances and the score, prepay, consume and present totals before the base
 * bind runs.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core;
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("客户账户信息插件")]
    public class CRMGuestFinInfo : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            // Existing records, and new records opened without a parent view, keep their bound
            // values.
            if (View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW && View.ParentFormView != null)
            {
                Model.SetValue("FCurrentBalance", 0);
                Model.SetValue("FUsableTotalScore", 0);
                Model.SetValue("FAccumulativeTotalScore", 0);
                Model.SetValue("FPrincipalBalance", 0);
                Model.SetValue("FAccumulativePrePay", 0);
                Model.SetValue("FAccumulativeConsume", 0);
                Model.SetValue("FPresentBalance", 0);
                Model.SetValue("FAccumulativePresent", 0);
            }
            base.AfterBindData(e);
        }
    }
}
