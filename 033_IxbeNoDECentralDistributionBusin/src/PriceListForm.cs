/*
 * Form-builder plug-in that turns on the filter row for every control passing through
 * CreateControl.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("配送价目表构建插件")]
    public class PriceListForm : AbstractDynamicWebFormBuilderPlugIn
    {
        public override void CreateControl(CreateControlEventArgs e)
        {
            base.CreateControl(e);
            // This is set after the base call, so it overrides any value the base gave.
            e.Control["showFilterRow"] = true;
        }
    }
}
