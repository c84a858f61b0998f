/*
 * Declares a bill plugin with no members, so AbstractCYBillPlugIn handles every event.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessManagement
{
    [Description("餐饮加工管理基类-单据插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ProcBaseBillPlugIn : AbstractCYBillPlugIn
    {
    }
}
