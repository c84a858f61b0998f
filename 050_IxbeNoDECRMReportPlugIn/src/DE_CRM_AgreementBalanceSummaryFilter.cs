/*
 * Filter-form plug-in for the signed-agreement arrears balance summary report. A scheme node click
 * sets FOrgId to the default organization. The begin and end guest-account fields are limited to
 * the organization in FCreatorOrgId, both in the F7 lookup list and when a number is typed. An
 * empty condition from GetOrgFilter shows a prompt and cancels the action; a non-empty one is
 * added to the field's existing filter through AppendFilter.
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
    [Description("签单协议欠费余额汇总报表—查询窗体插件")]
    public class DE_CRM_AgreementBalanceSummaryFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitOrgId("FOrgId"); //初始化默认组织
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            // Remains empty for every key but the two guest-account fields, which then get no
            // organization condition.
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
                        // Cancels the lookup before any filter is changed.
                        return;
                    }
                    break;
            }
            // Only reached without a cancel; the list's filter is combined with the condition by
            // AppendFilter and stored back.
            e.ListFilterParameter.Filter = AppendFilter(e.ListFilterParameter.Filter, result);
        }

        /// <summary>
        /// Same rule as the grid lookup, applied to values entered by number.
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
                            // With no organization chosen, the typed value is cancelled after the
                            // prompt.
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Runs only for BaseDataField entries whose check did not cancel.
                e.Filter = AppendFilter(e.Filter, result);
            }
        }
    }
}
