/*
 * When the form's controls are built, turns on the filter row of the FEntityUserDeptMap grid. The
 * key match ignores case, and other controls are left unchanged.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("用户与部门映射表表单构建插件")]
    public class UserDeptMapBuilderPlugIn : AbstractDynamicWebFormBuilderPlugIn
    {
        public override void CreateControl(CreateControlEventArgs e)
        {
            base.CreateControl(e);
            if (e.ControlAppearance.Key.Equals("FEntityUserDeptMap", StringComparison.OrdinalIgnoreCase))
            {
                e.Control.Put("showFilterRow", true);
            }
        }
    }
}
