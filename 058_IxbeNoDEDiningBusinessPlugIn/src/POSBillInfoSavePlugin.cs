/*
 * Hooks the end of the save operation's transaction and hands each saved POS bill to
 * PosBillInfoServiceHelper.SavePOSBillAfterInsertPosBillInfo, one call per entity in the order the
 * platform supplies them. When the operation carries no entities, nothing beyond the base handler
 * runs.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS账单保存服务插件
    /// </summary>
    [Description("POS账单保存服务插件")]
    public class POSBillInfoSavePlugin : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作事务结束后插件
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (e.DataEntitys != null && e.DataEntitys.Length > 0)
            {
                foreach(var dy in e.DataEntitys)
                {
                    // Each entity is passed on its own together with the operation's context, so a
                    // batch save of three bills makes three separate helper calls.
                    PosBillInfoServiceHelper.SavePOSBillAfterInsertPosBillInfo(this.Context, dy);
                }
            }
        }
    }
}
