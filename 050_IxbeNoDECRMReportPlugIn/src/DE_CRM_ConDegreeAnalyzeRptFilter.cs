/*
 * Limits lookups on the member contribution analysis filter form by organisation. When the
 * FBEGINDATE or FENDDATE key is opened as a lookup or entered by number, it asks GetOrgFilter for
 * a filter built from FDoneOrgId and FUSEORGID. If that filter is empty, it prompts the user and
 * cancels; otherwise it merges the filter into the request through AppendFilter. Clicking a tree
 * node runs InitOrgId on FDoneOrgId after the base handling.
 */
using System;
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
    /// 会员贡献度分析
    /// </summary>
    /// 
    [Description("会员贡献度分析报表插件")]
    public class DE_CRM_ConDegreeAnalyzeRptFilter : AbstractCommonFilterPlugIn
    {     
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Runs after the base handler, so the FDoneOrgId step comes last in the click
            // handling.
            this.InitOrgId("FDoneOrgId");
        }
        #region F7过滤
        /// <summary>
        /// 过滤报表F7
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            string orgFilter = string.Empty;
            // The key is upper-cased so that FBeginDate, fbegindate and FBEGINDATE all reach the
            // same case.
            var upperFieldKey = e.FieldKey.ToUpperInvariant();
            switch (upperFieldKey)
            {
                case "FBEGINDATE":
                case "FENDDATE":
                    // The first argument and the two keys match the by-number path below, so both
                    // ways of filling a date field get the same organisation restriction.
                    orgFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(orgFilter))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.COMMON));
                        // Cancelling stops the lookup from opening, and the return skips the
                        // AppendFilter call below.
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // For any key other than the two dates, orgFilter stays empty, and that empty value is
            // still passed to AppendFilter along with the existing list filter.
            e.ListFilterParameter.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.ListFilterParameter.Filter, orgFilter);
        }

        /// <summary>
        /// 过滤报表基础属性字段值
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // The base class handles the event first; the organisation step only adds to e.Filter
            // afterwards.
            base.BeforeSetItemValueByNumber(e);

            // Only base data fields get the organisation filter; for any other field type the
            // method ends after the base call.
            if (e.BaseDataField is BaseDataField)
            {
                string orgFilter = string.Empty;
                var upperFieldKey = e.BaseDataFieldKey.ToUpperInvariant();
                switch (upperFieldKey)
                {
                    case "FBEGINDATE":
                    case "FENDDATE":
                        orgFilter = this.GetOrgFilter(true, "FDoneOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(orgFilter))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.COMMON));
                            // As in the lookup, the entry is cancelled here. Returning also skips
                            // adding the filter.
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                e.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.Filter, orgFilter);
            }
        }
        #endregion
    }
}
