/*
 * Handles events for a stock-organisation report filter dialog on top of DiningFilterCommon. A
 * change to FStockOrgId stores the new value in the inherited selOrgId and calls SetDctSelOrgId,
 * and the lookup handlers depend on that state. Begin and end material and stock lookups, whether
 * by picker or by typed number, are refused while selOrgId is empty; otherwise the GetOrgFilter()
 * condition is ANDed onto their filter. OK runs OkValidate, which may first rebuild selOrgId and
 * dctSelOrg from the field, then checks the graded-summary setting and the date range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    ///  <summary>
    /// 描述：部门物料收发汇总表，过滤条件插件
    /// </summary>
    [Description("部门物料收发汇总表过滤界面插件"), DisplayName("部门物料收发汇总表")]
    public class DeptStockSummaryFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after the base load, so the FTab_P21 tab is hidden whenever this dialog opens.
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        /// <summary>
        /// 数据改变插件
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // A cleared field gives null, which Convert.ToString turns into an empty
                    // string, so the Length checks below treat it as no stock organisation chosen.
                    selOrgId = Convert.ToString(e.NewValue);
                    SetDctSelOrgId();
                    break;
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the stock organisation field is disabled once the
            // base class has bound data.
            if (this.Context.IsMultiOrg == false)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }

        /// <summary>
        /// 树型列表节点点击事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // InitStkOrgId runs after the base tree-click handling, on every node click.
            InitStkOrgId();
        }

        /// <summary>
        /// 单据F7自定义过滤条件
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Stays empty for any other field key, leaving that picker's filter as it was.
            string orgFilter = string.Empty;//库存组织过滤条件
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                    // All four lookups need a stock organisation first; without one, the picker is
                    // cancelled with a notice.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
                case "FENDMATERIALID":
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;

                case "FBEGINSTOCKID":
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
                case "FENDSTOCKID":
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
            }
            // Appending with AND keeps any filter already on the picker: an existing filter X
            // becomes "X AND " plus the organisation condition.
            if (!string.IsNullOrEmpty(orgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = orgFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += $" AND {orgFilter}";
                }
            }
        }

        /// <summary>
        /// 基础资料录入自定义过滤条件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The type test also rejects null, so fields that are not base-data fields pass
            // through unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string orgIdFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                        // As with the F7 picker, typing a number is cancelled here; the user is
                        // warned and the number is not looked up without the organisation condition.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;
                    case "FENDMATERIALID":
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;

                    case "FBEGINSTOCKID":
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;
                    case "FENDSTOCKID":
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;
                }
                // Whitespace-only filters are treated as empty here, so the condition replaces
                // them instead of being appended after " AND ".
                if (!string.IsNullOrWhiteSpace(orgIdFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = orgIdFilter;
                    }
                    else
                    {
                        e.Filter += $" AND {orgIdFilter}";
                    }
                }
            }
        }
        /// <summary>
        /// 菜单项点击事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMessage = string.Empty;
                    // All failures are gathered into one message; cancelling the click stops the
                    // OK action when any rule fails.
                    if (!this.OkValidate(out errMessage))
                    {
                        this.View.ShowMessage(errMessage,MessageBoxOptions.OK,ResManager.LoadKDString("部门物料收发明细表", "016054000000484", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// 校验过滤条件是否允许参与取数
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool result = true;
            StringBuilder strMsg = new StringBuilder();
            // When selOrgId is still empty but FStockOrgId holds text, the selection is rebuilt
            // here from the field. This changes selOrgId and dctSelOrg even if validation then
            // fails.
            if (selOrgId.Length == 0 && this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FStockOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FStockOrgId").ToString();
                // The text is split on commas. Each piece must parse as Int64 and exist as a key
                // in dctAllOrg, or Convert.ToInt64 or the indexer throws. The ContainsKey test
                // skips ids already present, so "100,100" adds one entry.
                List<string> orgIdList = selOrgId.Split(',').ToList();
                foreach (string orgId in orgIdList)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(orgId)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(orgId), dctAllOrg[Convert.ToInt64(orgId)]);
                    }
                }
            }

            // Graded summary needs a summary basis; a null FSummaryBasis counts as
            // empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")))
            {
                if (Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
                {
                    strMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.MFG));
                    result = false;
                }
            }
            // Empty dates default to DateTime.Today, which has no time part, so two empty dates
            // are equal and pass. An entered begin date after today with no end date fails.
            DateTime beginDate = DateTime.Today;
            DateTime endDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0) beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0) endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                // Placeholder {0} takes the end date and {1} the begin date, both in short date
                // format, in the same order as the message text.
                strMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.MFG), endDate.ToShortDateString(), beginDate.ToShortDateString()));
                result = false;
            }

            // errMsg is assigned on every path and is empty when all checks pass.
            errMsg = strMsg.ToString();
            return result;
        }
    }
}
