/*
 * Restricts the begin and end date lookups of the stored-value consumption settlement detail
 * filter form to the organization in FDoneOrgId. A tree node click fills that field first. The F7
 * picker and typed codes then both build a filter from it for the FUSEORGID column. When the
 * filter comes back empty, they show the same prompt and cancel, so neither date field can be
 * looked up before an organization is set.
 */
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    /// <para>Description: </para>
    /// <para>储值消费结算明细报表过滤框</para>
    /// </summary>
    [Description("储值消费结算明细报表过滤框")]
    public class DE_CRM_StoreConsDetailFilter : AbstractCommonFilterPlugIn
    {
        #region Method

        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            // Base tree handling runs before FDoneOrgId is filled.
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

            switch (e.FieldKey.ToUpperInvariant())
            {
                // Keys are upper-cased first, so "FEndDate" becomes "FENDDATE" and matches; both
                // date bounds share this branch.
                case "FBEGINDATE":
                case "FENDDATE":
                    // An empty filter is taken to mean that no organization has been chosen.
                    strFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        // Cancel stops the F7 list from opening, and the return skips the append.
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
        /// <para>Summary </para>
        /// <para>单据上按编码设置单据头属性值之前事件</para>
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            BaseDataField field = e.BaseDataField as BaseDataField;
            // The cast acts as a null guard; with no field, e.Filter is left unchanged.
            if (field != null)
            {
                string strFilter = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                        // The same FDoneOrgId lookup as on the F7 path, so both paths need the
                        // same organization.
                        strFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                        // Typing a value is cancelled here after the message.
                        if (string.IsNullOrEmpty(strFilter))
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                // Keys other than the two dates append an empty strFilter to the existing filter.
                e.Filter = this.AppendFilter(e.Filter, strFilter);
            }
        }

        #endregion
    }
}
