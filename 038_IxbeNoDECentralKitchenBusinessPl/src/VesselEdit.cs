/*
 * Registers a hot-updatable edit plug-in that adds no behaviour of its own and inherits everything
 * from AbstractCKBillPlugin.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Util;
using Kingdee.BOS;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("智能容器编辑插件"), HotUpdate]
    public class VesselEdit : AbstractCKBillPlugin
    {
    }
}
