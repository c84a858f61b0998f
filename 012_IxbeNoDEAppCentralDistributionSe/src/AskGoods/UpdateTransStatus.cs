using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.ServiceHelper;


namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 门店要货申请单服务器端插件（已弃用）
    /// </summary>
    [Description("门店要货申请单服务器端插件-更新支付状态，该类已弃用")]
    public class UpdateTransStatus : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
    }
}
