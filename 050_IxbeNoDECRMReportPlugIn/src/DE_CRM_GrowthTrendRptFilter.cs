/*
 * Drives the filter form of the member card growth trend report. After data binding it replaces
 * the card source drop-down with a fixed list, and a tree node click fills the FID organization
 * field. The F7 picker and typed codes for the begin and end date fields then get an organization
 * filter for the FUSEORGID column. Both are cancelled with the same prompt when that filter comes
 * back empty. The F7 path reads the organization from FID, and the typed-code path reads it from
 * FDoneOrgId.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using System.Collections.Generic;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata.FieldElement;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    /// <para>Description: </para>
    /// <para>会员卡增长趋势分析过滤框</para>
    /// </summary>
    [Description("会员卡增长趋势分析过滤框")]
    public class DE_CRM_GrowthTrendRptFilter : AbstractCommonFilterPlugIn
    {
        #region Method

        /// <summary>
        /// <para>Summary </para>
        /// <para>界面呈现完成后设置卡来源依据单据类型是否加载来源</para>
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(System.EventArgs e)
        {
            base.AfterBindData(e);
            ComboFieldEditor cbCardSourceType = this.View.GetControl<ComboFieldEditor>("FCardSource");
            List<EnumItem> enumCollection = new List<EnumItem>();
            // EnumId runs 1 to 4 in list order while Value runs "4", "0", "1", "2". The first
            // entry, captioned as all, therefore carries the highest value and the three sources
            // carry 0 to 2.
            enumCollection.Add(new EnumItem() { EnumId = "1", Value = "4", Caption = new LocaleValue("全部") });
            enumCollection.Add(new EnumItem() { EnumId = "2", Value = "0", Caption = new LocaleValue("Cloud") });
            enumCollection.Add(new EnumItem() { EnumId = "3", Value = "1", Caption = new LocaleValue("Pos") });
            enumCollection.Add(new EnumItem() { EnumId = "4", Value = "2", Caption = new LocaleValue("微信") });
            // The field's items become these four entries.
            cbCardSourceType.SetComboItems(enumCollection);
            // Refreshes FCardSource so that the replaced list appears on the form.
            this.View.UpdateView("FCardSource");
        }

        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            // Base tree handling runs before the FID organization field is filled.
            base.TreeNodeClick(e);
            //默认当前组织
            this.InitOrgId("FID");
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
                // The upper-cased key matches, so "FBeginDate" becomes "FBEGINDATE"; both date
                // bounds share one branch.
                case "FBEGINDATE":
                case "FENDDATE":
                    // The organization is read from FID, the field filled on tree click; an empty
                    // result means none is chosen.
                    strFilter = this.GetOrgFilter(true, "FID", "FUSEORGID");
                    if (string.IsNullOrEmpty(strFilter))
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        // Cancel keeps the F7 list closed, and the return skips the append below.
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Other keys reach here with strFilter empty and pass that to AppendFilter.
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
            // The cast serves as a null guard; with no field, e.Filter stays as it was.
            if (field != null)
            {
                string strFilter = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                        // This path reads the organization from FDoneOrgId, not from FID as on the
                        // F7 path.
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
                // Keys other than the two dates append an empty strFilter.
                e.Filter = this.AppendFilter(e.Filter, strFilter);
            }
        }

        #endregion
    }
}
