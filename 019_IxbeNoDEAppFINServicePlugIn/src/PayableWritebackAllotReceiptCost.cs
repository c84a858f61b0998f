using Kingdee.BOS.Core.BusinessFlow.PlugIn;
using System.ComponentModel;


namespace IxbeNo.DE.App.FIN.ServicePlugIn
{
    /// <summary>
    /// 应付单反写门店收货单成本
    /// </summary>
    [Description("应付单反写门店收货单成本")]
    public class PayableWritebackAllotReceiptCost : AbstractBusinessFlowServicePlugIn
    {

    }
}
