/*
 * Restricts the lookup lists of the member consumption ranking filter form to one organization. A
 * tree node click fills both FCreatorOrgId and FDoneOrgId. The F7 picker and typed codes for the
 * card, name and guest-number range fields then take a filter built from FCreatorOrgId for the
 * FUSEORGID column. Both paths show the same prompt and cancel when that filter is empty.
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
    /// <para>会员消费排行报表插件</para>
    /// </summary>
    [Description("会员消费排行报表插件")]
    public class DE_CRM_ConsumeRankingFilter : AbstractCommonFilterPlugIn
    {

        #region Method

        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            //默认当前组织
            this.InitOrgId("FCreatorOrgId");
            // Both organization fields are filled, but only FCreatorOrgId feeds the lookup filters
            // in this class.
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
            //卡号、姓名、会员号
            switch (e.FieldKey.ToUpperInvariant())
            {
                // The key is upper-cased first, so "FEndName" becomes "FENDNAME" and matches; each
                // begin and end pair shares this branch.
                case "FBEGINCARDNO":
                case "FENDCARDNO":
                case "FBEGINNAME":
                case "FENDNAME":
                case "FBEGINGUESTNO":
                case "FENDGUESTNO":
                    // The organization comes from FCreatorOrgId; an empty result means none is
                    // set.
                    strFilter = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        // Cancel stops the F7 list, and the return skips the append below.
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Any other key reaches here with strFilter empty and passes that empty string to
            // AppendFilter.
            e.ListFilterParameter.Filter = this.AppendFilter(e.ListFilterParameter.Filter, strFilter);
        }

        /// <summary>
        /// Adds nothing to the base toolbar handling.
        /// </summary>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }

        /// <summary>
        /// <para>Summary </para>
        /// <para>单据上按编码设置单据头属性值之前事件</para>
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The as cast serves only as a null guard; with a null field, e.Filter is not changed.
            BaseDataField field = e.BaseDataField as BaseDataField;
            if (field != null)
            {
                string strFilter = string.Empty;
                //卡号、姓名、会员号
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINCARDNO":
                    case "FENDCARDNO":
                    case "FBEGINNAME":
                    case "FENDNAME":
                    case "FBEGINGUESTNO":
                    case "FENDGUESTNO":
                        strFilter = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                        // Typing a number is cancelled here after the message.
                        if (string.IsNullOrEmpty(strFilter))
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Keys outside the list append an empty strFilter to the existing filter.
                e.Filter = this.AppendFilter(e.Filter, strFilter);
            }
        }

        #endregion
    }
}
