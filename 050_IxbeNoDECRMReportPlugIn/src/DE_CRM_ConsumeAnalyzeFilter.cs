/*
 * Restricts the lookup lists of the member consumption analysis filter form to the organization
 * chosen in FDoneOrgId. Clicking a tree node fills that organization field. The F7 picker and
 * typed codes for the card, name, guest and food-number range fields then take an organization
 * filter built from FDoneOrgId for the FUSEORGID column. When that filter comes back empty, both
 * paths show the same prompt and cancel, so these fields can't be filled until an organization is
 * set.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    using System.ComponentModel;
    using Kingdee.BOS.Core.CommonFilter.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Resource;

    /// <summary>
    /// <para>Description: </para>
    /// <para>会员消费分析报表插件</para>
    /// </summary>
    [Description("会员消费分析报表插件")]
    public class DE_CRM_ConsumeAnalyzeFilter : AbstractCommonFilterPlugIn
    {

        #region Method

        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            // Base tree handling runs first, and only then is the organization field filled.
            base.TreeNodeClick(e);
            //默认当前组织
            this.InitOrgId("FDoneOrgId");
        }

        /// <summary>
        /// <para>Summary </para>
        /// <para>F7选择前处理</para>
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeFilterGridF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeFilterGridF7SelectEventArgs e)
        {
            string strFilter = string.Empty;
            //卡号、姓名、会员号、菜谱号
            switch (e.FieldKey.ToUpperInvariant())
            {
                // Keys are compared after ToUpperInvariant, so a key such as "FBeginCardNo"
                // becomes "FBEGINCARDNO" and matches; the begin and end field of each range share
                // this one branch.
                case "FBEGINCARDNO":
                case "FENDCARDNO":
                case "FBEGINNAME":
                case "FENDNAME":
                case "FBEGINGUESTNO":
                case "FENDGUESTNO":
                case "FBEGINFOODNUMBER":
                case "FENDFOODNUMBER":
                    // An empty result is taken to mean that no organization has been chosen yet.
                    strFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        // Cancel keeps the F7 list from opening, and the return skips the append
                        // below.
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Keys outside the case list reach here with strFilter still empty, and that empty
            // string is still handed to AppendFilter with the list's existing filter.
            e.ListFilterParameter.Filter = this.AppendFilter(e.ListFilterParameter.Filter, strFilter);
        }

        /// <summary>
        /// <para>Summary </para>
        /// <para>单据上按编码设置单据头属性值之前事件</para>
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The as cast serves as a null check; when the field is null, the method leaves
            // e.Filter untouched.
            BaseDataField field = e.BaseDataField as BaseDataField;
            if (field != null)
            {
                string strFilter = string.Empty;
                //卡号、姓名、会员号、菜谱号
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINCARDNO":
                    case "FENDCARDNO":
                    case "FBEGINNAME":
                    case "FENDNAME":
                    case "FBEGINGUESTNO":
                    case "FENDGUESTNO":
                    case "FBEGINFOODNUMBER":
                    case "FENDFOODNUMBER":
                        strFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                        // As on the F7 path, typing a number is cancelled here; the message is
                        // shown and the filter is left as is.
                        if (string.IsNullOrEmpty(strFilter))
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Reached for every key once the field is non-null; keys outside the list append
                // an empty strFilter.
                e.Filter = this.AppendFilter(e.Filter, strFilter);
            }
        }

        #endregion
    }
}
