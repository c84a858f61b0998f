using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System.ComponentModel;


namespace IxbeNo.DE.App.FIN.ServicePlugIn.Invoice
{
    /// <summary>
    /// 发票审核时，更新门店收货单成本
    /// </summary>
    [Description("发票审核时，更新门店收货单成本")]
    public class UpdateAllotReceiptCostWhenAudit : AbstractOperationServicePlugIn
    {

    }
}
