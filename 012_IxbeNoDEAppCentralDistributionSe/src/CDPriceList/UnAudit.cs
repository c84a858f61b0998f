/*
 * On unaudit, this sets FROWAUDITSTATUS to "R" on the FEntity rows of each processed price list
 * through UpdateRowStatus, keyed by ID, mirroring the audit plugin.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDPriceList
{
    /// <summary>
    /// 反审核操作服务插件
    /// </summary>
    [Description("行状态更新服务:反审核")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 通过EndOperationTransaction事件来做状态标记变更
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            this.UpdateRowStatus(e.DataEntitys, "FEntity", "FROWAUDITSTATUS", "R", "ID");
        }
    }
}
