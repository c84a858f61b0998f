/*
 * Stops a second user–department mapping record from being created: before the list's New
 * operation runs, existing mappings are fetched and, if any exist, the operation is cancelled with
 * an error.
 */
using Kingdee.BOS.Core.List.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    /// <summary>
    /// 用户与部门映射表列表插件
    /// </summary>
    [Description("用户与部门映射表列表插件")]
    public class UserDeptMapList : AbstractListPlugIn
    {
        //判断用户与部门映射表存不存在
        public override void BeforeDoOperation(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if (e.Operation.FormOperation.OperationId ==
            Kingdee.BOS.Core.Metadata.FormElement.FormOperation.Operation_New)
            {
                // Only New triggers this query; any returned row means a mapping already exists.
                DynamicObjectCollection map = IxbeNo.DE.Mobile.ServiceHelper.UserDeptMapServiceHelper.GetUserDeptMap(this.Context);
                //说明已经有user
                if (map.Count > 0)
                {
                    // Setting Cancel is what stops the operation; the message alone would not.
                    e.Cancel = true;
                    this.View.ShowErrMessage("只能创建一张用户与部门映射表！");
                }

            }
        }



    }


}
