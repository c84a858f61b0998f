/*
 * Handles tree node clicks on the stored-value commission report filter: after the base handling
 * it calls InitOrgId on FCreatorOrgId.
 */
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    /// 储值提成报表Filter
    /// </summary>
    [Description("储值提成报表插件")]
    public class StoreCommissionFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// 树节点单击时触发
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Calls InitOrgId as a static method on AbstractCommonFilterPlugInExt instead of using
            // this.InitOrgId, with FCreatorOrgId as the organisation key.
            AbstractCommonFilterPlugInExt.InitOrgId(this, "FCreatorOrgId");
        }
    }
}
