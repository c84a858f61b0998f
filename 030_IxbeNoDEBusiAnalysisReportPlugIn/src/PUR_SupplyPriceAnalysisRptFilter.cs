/*
 * Filter form that hides tabs FTab_P11 and FTab_P21 on load and keeps the inherited selOrgId in
 * step with FPurchaseOrgId. Before the material and supplier range fields open their F7 list or
 * accept a typed number, they check selOrgId. An empty value cancels the lookup with a notice;
 * otherwise the base organization filter is ANDed onto the lookup filter. The OK button runs
 * OkValidate, which checks only the order-date range, and on failure cancels the click and shows
 * the message.
 */
using System;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 采购价格分析报表过滤框插件
    /// </summary>
    [System.ComponentModel.Description("采购价格分析报表过滤框插件")]
    public class PUR_SupplyPriceAnalysisRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.View.StyleManager.SetVisible("FTab_P11", null, false);
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only FPurchaseOrgId is handled; upper-casing makes the match independent of the
            // metadata's casing.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FPURCHASEORGID":
                    // Convert.ToString maps a null NewValue to an empty string, which puts the
                    // range pickers back into their blocked state; SetDctSelOrgId then runs
                    // against the new value.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
            }
        }     

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //如果不是多库存组织,则FPurchaseOrgId字段只读
            if (!base.Context.IsMultiOrg)
            {
                // Read-only rather than hidden when the context is single-organization.
                this.View.StyleManager.SetEnabled("FPurchaseOrgId", null, false);
            }
        }       

        /// <summary>
        /// 点击树节点时初始化选择的库存范围
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // InitPurOrgId is the inherited step run on every tree-node click, after the base
            // handler.
            base.InitPurOrgId();
        }

        /// <summary>
        /// 控制F7字段过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {  
            base.BeforeF7Select(e);

            // Stays empty for keys outside the four range fields, so their filter is left as it
            // was.
            string orgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINSUPPLIERID":
                case "FENDSUPPLIERID":
                    // Checked before any filter is built: with an empty selOrgId there is no
                    // organization to filter on, so Cancel keeps the list from opening.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择采购组织！", "016054000000490", SubSystemType.FIN), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = this.GetOrgFilter();
                    break;                
            }

            //filter不为空，则进行基础资料过滤设置
            if (!string.IsNullOrEmpty(orgFilter))
            {
                // Replaced when empty to avoid a leading AND, otherwise appended, e.g. "X" becomes
                // "X AND " plus the organization clause.
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = orgFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + orgFilter;
                }
            }
        }

        /// <summary>
        /// 根据代码设置基础资料字段值之前触发
        /// </summary>
        /// <returns></returns>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Fields that are not base-data fields skip the organization filter entirely.
            if (e.BaseDataField is BaseDataField)
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINSUPPLIERID":
                    case "FENDSUPPLIERID":
                        // This path cancels too; it shows the notice and skips the organization
                        // filter.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择采购组织！", "016054000000490", SubSystemType.FIN), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgFilter = base.GetOrgFilter();
                        break;             
                }

                //orgFilter不为空，则进行基础资料过滤设置
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    // Whitespace-only filters count as empty here, unlike the F7 path, which tests
                    // IsNullOrEmpty.
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgFilter;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + orgFilter;
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string msg = string.Empty;
                    // On failure the collected text is shown under the report's title, and Cancel
                    // keeps the form from going ahead.
                    if (!OkValidate(out msg))
                    {
                        this.View.ShowMessage(msg, MessageBoxOptions.OK, ResManager.LoadKDString("采购价格分析报表", "016054000000511", SubSystemType.FIN), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike the OkValidate of the other filters, this one neither fills in selOrgId nor
        /// checks a summary basis; only the order-date range is validated.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValidateResult = true;
            StringBuilder sbMsg = new StringBuilder();
            
            //日期区间验证
            DateTime begDate = DateTime.Now;
            // Both dates default to DateTime.Now, so leaving both empty passes. The defaults carry
            // the current time of day, so an empty start with an end holding today at midnight
            // compares as later and fails.
            if (this.View.Model.GetValue("FOrderStartDate") != null && this.View.Model.GetValue("FOrderStartDate").ToString().Trim().Length > 0)
            {
                begDate = Convert.ToDateTime(this.View.Model.GetValue("FOrderStartDate"));
            }
            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FOrderEndDate") != null && this.View.Model.GetValue("FOrderEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FOrderEndDate"));
            }
            // Equal values pass; only a start later than the end adds the message.
            if (DateTime.Compare(begDate, endDate) > 0)
            {
                sbMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.FIN));
                isValidateResult = false;
            }
            
            // Empty string when the range check passed.
            errMsg = sbMsg.ToString();
            return isValidateResult;
        }        
    }
}
