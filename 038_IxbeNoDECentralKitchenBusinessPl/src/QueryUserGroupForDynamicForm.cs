/*
 * Dynamic-form plug-in that declares no members and relies entirely on
 * AbstractCYDynamicFormPlugIn.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("动态表单查询用户组的加密插件")]
    public class QueryUserGroupForDynamicForm : AbstractCYDynamicFormPlugIn
    {
    }
}
