/*
 * Filter dialog plug-in for the log report: after the base handling of each tree node click, a
 * shared helper initialises the FOrgId field.
 */
namespace IxbeNo.DE.Dining.Report.PlugIn
{
    using Kingdee.BOS.Core.CommonFilter.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using IxbeNo.DE.Core.PlugIn;
    using System.ComponentModel;

    [Description("餐饮日志帐表—查询窗体插件")]
    public class POSLogFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            AbstractCommonFilterPlugInExt.InitOrgId(this, "FOrgId");
        }
    }
}
