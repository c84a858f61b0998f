/*
 * Declares a dynamic form plugin with no members, so AbstractCYDynamicFormPlugIn handles every
 * event.
 */
using System.ComponentModel;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessManagement
{
    [Description("餐饮加工管理基类-动态表单插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ProcBaseDynamicFormPlugIn : AbstractCYDynamicFormPlugIn
    {
    }
}
