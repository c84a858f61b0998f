/*
 * On audit, at the end of the operation transaction, this sets FROWAUDITSTATUS to "A" on the
 * FEntity rows of each audited price list through UpdateRowStatus, keyed by ID.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDPriceList
{
    /// <summary>
    /// 审核操作服务插件
    /// </summary>
    [Description("行状态更新服务:审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 通过EndOperationTransaction事件来做状态标记变更
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            this.UpdateRowStatus(e.DataEntitys, "FEntity", "FROWAUDITSTATUS", "A", "ID");
        }
    }
}
