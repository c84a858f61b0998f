/*
 * Filter-form plug-in for the signed-agreement arrears balance detail report. A scheme node click
 * fills FOrgId with the default organization. The begin and end guest-account fields are
 * restricted by a condition that GetOrgFilter builds from FCreatorOrgId, whether they are picked
 * through the F7 lookup or typed by number. When that condition is empty, a prompt asks for an
 * organization and the action is cancelled; otherwise the condition is appended to the existing
 * filter.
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
    [Description("签单协议欠费余额明细报表—查询窗体插件")]
    public class DE_CRM_AgreeBalanceDtlFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitOrgId("FOrgId"); //初始化默认组织
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            // Any key other than the two guest-account fields leaves this empty, so the filter
            // passes through AppendFilter with no organization condition.
            string result = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINGUESTNO": //通用单位账号过滤
                case "FENDGUESTNO":
                    result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(result))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        e.Cancel = true;
                        // Returning here leaves the lookup's filter untouched.
                        return;
                    }
                    break;
            }
            e.ListFilterParameter.Filter = AppendFilter(e.ListFilterParameter.Filter, result);
        }

        /// <summary>
        /// Typed-number counterpart of the lookup above, with the same two keys and the same
        /// condition.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField is BaseDataField)
            {
                string result = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINGUESTNO": //通用单位账号过滤
                    case "FENDGUESTNO":
                        result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(result))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            // The message is shown and the typed value is cancelled, the filter left
                            // unchanged.
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Reached only for a BaseDataField entry that was not cancelled.
                e.Filter = AppendFilter(e.Filter, result);
            }
        }
    }
}
