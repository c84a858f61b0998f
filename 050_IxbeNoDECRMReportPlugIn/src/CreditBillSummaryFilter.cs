/*
 * Filter-form plug-in for the agreement credit summary report; each scheme node click runs the
 * base handling and then sets FOrgId to the default organization.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("协议协议挂账汇总报表—查询窗体插件")]
    public class CreditBillSummaryFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitOrgId("FOrgId"); //初始化默认组织
        }
    }
}
