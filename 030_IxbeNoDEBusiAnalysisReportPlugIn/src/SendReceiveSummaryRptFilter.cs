/*
 * Filter form that hides tab FTab_P21 on load and mirrors FStockOrgId into the inherited selOrgId,
 * calling base.SetDctSelOrgId on each change. Material and stock range fields use selOrgId as a
 * gate for both F7 lists and typed numbers. With no organization chosen, the lookup is cancelled
 * with a notice. Otherwise the base organization clause is joined to the existing filter with AND.
 * The OK button runs OkValidate, which can fill selOrgId from the field, then checks the
 * grade-summary basis and the date range, gathering every failure into one message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// 门店收退货汇总报表过滤界面插件
    /// </summary>
    [System.ComponentModel.Description("门店收退货汇总报表过滤界面插件")]
    public class SendReceiveSummaryRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only FStockOrgId is watched; the key is upper-cased before matching.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // A cleared field gives an empty string through Convert.ToString, so the range
                    // pickers are blocked until an organization is picked again.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
            }
        }     

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //如果不是多库存组织,则FStockOrgId字段只读
            if (!base.Context.IsMultiOrg)
            {
                // In a single-organization context the organization field stays visible but cannot
                // be edited.
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }       

        /// <summary>
        /// 点击树节点时初始化选择的库存范围
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // InitStkOrgId runs after the base handler on every tree-node click.
            base.InitStkOrgId();
        }

        /// <summary>
        /// 控制F7字段过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {  
            base.BeforeF7Select(e);

            // Left empty for any key outside the four range fields, so their filter is not
            // changed.
            string orgFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                case "FBEGINSTOCKID":
                case "FENDSTOCKID":
                    // Without a chosen organization there is nothing to restrict by, so the list
                    // is cancelled and a notice is shown instead.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.FIN), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = this.GetOrgFilter();
                    break;
            }

            //filter不为空，则进行基础资料过滤设置
            if (!string.IsNullOrEmpty(orgFilter))
            {
                // Avoids a leading AND when no filter exists yet; otherwise "X" becomes "X AND "
                // followed by the organization clause.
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

            // Only base-data fields are filtered; other field types get just the base handling.
            if (e.BaseDataField is BaseDataField)
            {
                string orgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINSTOCKID":
                    case "FENDSTOCKID":
                        // This path cancels too; it shows the notice and skips the organization
                        // filter.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.FIN), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgFilter = base.GetOrgFilter();
                        break;
                }

                //orgFilter不为空，则进行基础资料过滤设置
                if (!string.IsNullOrWhiteSpace(orgFilter))
                {
                    // A whitespace-only existing filter is replaced here, whereas the F7 path's
                    // IsNullOrEmpty test would append to it.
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
                    // A failed validation shows all messages under the report title and sets
                    // Cancel, so the OK click does not go through.
                    if (!OkValidate(out msg))
                    {
                        this.View.ShowMessage(msg, MessageBoxOptions.OK, ResManager.LoadKDString("门店收退货汇总报表", "016054000000522", SubSystemType.FIN), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs every rule and appends a line per failure, so the grade-summary and date messages
        /// can both appear at once.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValidateResult = true;
            StringBuilder sbMsg = new StringBuilder();

            // Runs only when selOrgId is still empty while FStockOrgId holds text that no
            // DataChanged event has copied. The comma-separated ids, e.g. "7,9", are each parsed
            // as Int64 and added to dctSelOrg from dctAllOrg. Ids already in dctSelOrg are
            // skipped.
            if (selOrgId.Length == 0 &&
                this.View.Model.GetValue("FStockOrgId") != null &&
                this.View.Model.GetValue("FStockOrgId").ToString().Trim().Length > 0
               )
            {
                selOrgId = this.View.Model.GetValue("FStockOrgId").ToString();
                List<string> lstOrgId = selOrgId.Split(',').ToList();
                foreach (var item in lstOrgId)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(item)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(item), dctAllOrg[Convert.ToInt64(item)]);
                    }
                }
            }

            // Grade summary needs a summary basis; a null FSummaryBasis counts as
            // empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary"))
               && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0
               )
            {
                sbMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.FIN));
                isValidateResult = false;
            }

            //日期区间验证
            DateTime begDate = DateTime.Today;
            // Missing dates fall back to today. An end date before today with no begin date fails,
            // and two empty dates pass.
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                begDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Equal dates pass; a later begin date adds one line naming both dates in short
            // format.
            if (DateTime.Compare(begDate, endDate) > 0)
            {
                sbMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.FIN), begDate.ToShortDateString(), endDate.ToShortDateString()));
                isValidateResult = false;
            }

            // Empty when every rule passed.
            errMsg = sbMsg.ToString();
            return isValidateResult;
        }        
    }
}
