/*
 * Runs after a save operation's transaction has committed and passes each saved food entity to
 * PosFoodServiceHelper.UpdateAllocatePicture. Because it runs after the commit, the picture step
 * sees the saved data, but a failure there cannot roll the save back.
 */
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.Core.SCM;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 食品保存服务插件
    /// </summary>
    [Description("食品保存服务插件")]
    public class PosFoodSavePlugin : AbstractOperationServicePlugIn
    {
        #region override method
        /// <summary>
        /// 保存事务提交后执行的方法
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            // Skips the work when the operation produced no entities.
            if (null != e.DataEntitys && e.DataEntitys.Any())
            {
                foreach (DynamicObject dataEntity in e.DataEntitys)
                {
                    PosFoodServiceHelper.UpdateAllocatePicture(this.Context, dataEntity);
                }
            }
        }
        #endregion
    }
}
