/*
 * Filter-form plug-in for the agreement credit-bill report; each scheme node click runs the base
 * handling and then fills FCreditOrgId with the default organization.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("协议协议挂账汇总报表—查询窗体插件")]
    public class CreditBillDetailFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitOrgId("FCreditOrgId");
        }
    }
}
