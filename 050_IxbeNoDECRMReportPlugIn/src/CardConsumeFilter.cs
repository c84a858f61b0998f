/*
 * Limits the lookup lists on the member-card consumption filter form to the organization in
 * FOrgID, and fills that organization in by default when a scheme node in the tree is clicked.
 * Choosing FGUESTNO through the F7 grid lookup and typing its number run the same check. The base
 * class's GetOrgFilter builds a condition from FOrgID against FUSEORGID. If that condition comes
 * back empty, the user is asked to choose an organization first and the action is cancelled;
 * otherwise the condition is appended to the field's own filter.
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
    [Description("会员卡消费情况明细-查询窗体插件")]
    public class CardConsumeFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Called after the base handler, so the default organization is set last.
            this.InitOrgId("FOrgID"); //初始化默认组织
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            // Stays empty for any field key other than FGUESTNO, so AppendFilter then gets no
            // organization condition.
            string result = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FGUESTNO": //通用单位账号过滤
                    result = this.GetOrgFilter(true, "FOrgID", "FUSEORGID");
                    if (string.IsNullOrEmpty(result))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Reached only when nothing was cancelled; the list's current filter and the condition
            // both go to AppendFilter, and its result is stored back.
            e.ListFilterParameter.Filter = AppendFilter(e.ListFilterParameter.Filter, result);
        }
        /// <summary>
        /// Applies the same organization check as the F7 lookup, for a value entered by number
        /// instead of picked from the list.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base-data entries are filtered; other field kinds pass through with just the
            // base handling.
            if (e.BaseDataField is BaseDataField)
            {
                string result = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FGUESTNO": //通用单位账号过滤
                        result = this.GetOrgFilter(true, "FOrgID", "FUSEORGID");
                        if (string.IsNullOrEmpty(result))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            // With no organization chosen, the message is shown and the typed
                            // value is cancelled.
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                e.Filter = AppendFilter(e.Filter, result);
            }
        }
    }
}
