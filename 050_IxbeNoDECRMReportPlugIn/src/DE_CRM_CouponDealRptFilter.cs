/*
 * Fills the multi-organization field FOrgIdMul of the coupon transaction filter form when a tree
 * node is clicked, after the base handling has run.
 */
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("劵交易查询过滤框")]
    public class DE_CRM_CouponDealRptFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            //默认当前组织
            this.InitMulOrgId("FOrgIdMul");
        }
    }
}
