/*
 * Empty operation service plug-in with no overrides, so attaching it leaves the operation's
 * behaviour unchanged.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.ComponentModel;


namespace IxbeNo.DE.App.FIN.ServicePlugIn.Invoice
{
    [Description("发票反审核时，更新门店收货单成本")]
    public class UpdateAllotReceiptCostWhenUnAudit : AbstractOperationServicePlugIn
    {

    }
}
