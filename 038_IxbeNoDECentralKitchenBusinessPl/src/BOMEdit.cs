/*
 * Bill plugin that, as soon as the form initializes, hides the FTABHEAD_P item of the FTABHEAD tab
 * control by invoking the control's HideTabItem method.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using System.ComponentModel;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  [Description("物料清单编辑插件")]
  public class BOMEdit : AbstractBillPlugIn
  {
    public override void OnInitialize(InitializeEventArgs e)
    {
      base.OnInitialize(e);
      this.View.GetControl<TabControl>("FTABHEAD").InvokeControlMethod("HideTabItem", "FTABHEAD_P");
    }
  }
}
