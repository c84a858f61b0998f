/*
 * Filter-form plug-in for the member-card activity analysis report. A scheme node click fills
 * FCreatorOrgId and FUseOrgId with default organizations. Card number, name and guest-account
 * range fields are limited by the condition GetOrgFilter builds from FCreatorOrgId, in the F7
 * lookup and by typed number alike. They are cancelled with a prompt when that condition is empty.
 * The OK button is blocked unless at least one of the two organization fields yields a condition.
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
    [Description("会员卡活跃状况分析报表插件")]
    public class DE_CRM_CardActiveFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            this.InitOrgId("FCreatorOrgId"); //初始化默认组织
            this.InitOrgId("FUseOrgId"); //初始化默认组织
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            string result = string.Empty;
            // Begin/end pairs for card number, name and guest account all share one condition.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINCARDNO":
                case "FENDCARDNO":
                case "FBEGINNAME":
                case "FENDNAME":
                case "FBEGINGUESTNO":
                case "FENDGUESTNO":
                    result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(result))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Keys outside the six range fields reach here with an empty condition.
            e.ListFilterParameter.Filter = AppendFilter(e.ListFilterParameter.Filter, result);
        }

        /// <summary>
        /// Same six keys and the same check as the grid lookup, for values entered by number.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField is BaseDataField)
            {
                string result = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINCARDNO":
                    case "FENDCARDNO":
                    case "FBEGINNAME":
                    case "FENDNAME":
                    case "FBEGINGUESTNO":
                    case "FENDGUESTNO":
                        result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(result))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Reached only for base-data entries that were not cancelled.
                e.Filter = AppendFilter(e.Filter, result);
            }
        }
        /// <summary>
        /// This check applies to every OK click on this form, whatever its UserParameterKey.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpper())
            {
                case "FBTNOK":
                    // Both conditions empty means neither organization is chosen; one filled is
                    // enough, so a set FUseOrgId alone lets the query run.
                    if (string.IsNullOrEmpty(this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID"))
                        && string.IsNullOrEmpty(this.GetOrgFilter(true, "FUseOrgId", "FUSEORGID")))
                    {
                        this.View.ShowErrMessage("开卡组织和使用组织必选一个！");
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Runs only when the click was not cancelled above.
            base.ButtonClick(e);
        }
    }
}
