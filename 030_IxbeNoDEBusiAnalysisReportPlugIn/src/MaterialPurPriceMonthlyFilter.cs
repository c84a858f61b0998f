/*
 * Drives the filter dialog of the monthly material purchase price report. The chosen purchasing
 * organisation is kept in the inherited selOrgId string. InitPurOrgId refreshes it after each
 * tree-node click, and the FPurchaseOrgId field's change event also sets it. The category and
 * material range fields are refused with a message while selOrgId is empty, whether the user picks
 * from a lookup or types a number. Otherwise the condition from GetOrgFilter is ANDed onto their
 * own filter. Pressing OK runs OkValidate, which gathers every failed check into one message and
 * cancels the click when any check fails.
 */
using System;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Contracts;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn

{
    /// <summary>
    /// 物料进货价格月报表客户端插件
    /// </summary>
    [Description("物料进货价格月报表客户端插件")]
    public class MaterialPurPriceMonthlyFilter : DiningFilterCommon
    {
        /// <summary>
        /// 参数初始化处理
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Re-initialises the purchasing organisation on every tree-node click, after the base
            // tree-node handling has finished.
            InitPurOrgId();
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Field keys are upper-cased so the switch matches them whatever their casing in the
            // form metadata.
            var key = e.Field.Key.ToUpperInvariant();
            switch (key)
            {
                case "FPURCHASEORGID":
                    // selOrgId is set before the base handler runs, so base logic sees the new
                    // organisation. A null NewValue becomes an empty string.
                    selOrgId = Convert.ToString(e.NewValue);
                    break;
            }
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Stays empty for any field outside the four range keys, so those lookups are left
            // unchanged by the code below.
            var Filter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "BEGINCATEGORYID":
                case "ENDCATEGORYID":
                case "BEGINMATERIALID":
                case "ENDMATERIALID":
                    // An empty selOrgId means no organisation has been chosen yet, so the lookup
                    // is cancelled right after the message.
                    if (selOrgId.Length == 0)
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BD));
                        e.Cancel = true;
                        return;
                    }
                    Filter = this.GetOrgFilter();
                    break;
            }
            if (!string.IsNullOrEmpty(Filter))
            {
                // The organisation condition either becomes the whole filter or is ANDed onto the
                // filter the lookup already has. For example, an existing condition A becomes A
                // AND the organisation filter, so earlier conditions still apply.
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = Filter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + Filter;
                }
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base-data fields are handled here; other fields get just the base processing.
            if (e.BaseDataField is BaseDataField)
            {
                var Filter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "BEGINCATEGORYID":
                    case "ENDCATEGORYID":
                    case "BEGINMATERIALID":
                    case "ENDMATERIALID":
                        // As on the lookup path, the entry is cancelled here. The message shows and
                        // the typed number is not resolved without the organisation filter.
                        if (selOrgId.Length == 0)
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.BD));
                            e.Cancel = true;
                            return;
                        }
                        Filter = this.GetOrgFilter();
                        break;
                }
                // Whitespace-only strings count as empty here. Nothing is appended unless
                // GetOrgFilter returned a condition, and a blank existing filter is replaced
                // rather than extended.
                if (!string.IsNullOrWhiteSpace(Filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = Filter;
                    }
                    else
                    {
                        e.Filter += " AND " + Filter;
                    }
                }
            }
        }

        /// <summary>
        /// 按钮单击处理
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Convert.ToString turns a null key into an empty string, which matches no case.
            switch (Convert.ToString(e.Key).ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK,
                            ResManager.LoadKDString("物料进货价格月报表", "016054000000505", SubSystemType.BD), MessageBoxType.Notice);
                        // Cancelling the OK click stops it from going on while any check fails.
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 点击确定按钮前检验过滤条件的输入
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // isValid starts true, and each failed check clears it and appends a line, so all
            // problems are reported together rather than stopping at the first.
            bool isValid = true;
            var sbErrMsg = new StringBuilder();

            //表头组织
            if (selOrgId.Length == 0)
            {
                // This check does not depend on the dates: an empty selOrgId fails even when both
                // dates are fine.
                sbErrMsg.AppendLine(ResManager.LoadKDString("请至少选择一个组织来进行报表查询。", "016054000000428", SubSystemType.BD));
                isValid = false;
            }

            //起始日期
            var dtBegin = DateTime.Now;
            // A missing or blank begin date falls back to the current date and time. The end date
            // below does the same but is read later, so two blank dates pass the order check.
            if (this.View.Model.GetValue("FBeginDate") != null &&
                !this.View.Model.GetValue("FBeginDate").ToString().Trim().Length.Equals(0))
            {
                dtBegin = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            //截止日期
            var dtEnd = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null &&
                !this.View.Model.GetValue("FEndDate").ToString().Trim().Length.Equals(0))
            {
                dtEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            //比较当月的月末日期
            var dtMonthEnd = new DateTime(dtBegin.Year, dtBegin.Month, 1).AddMonths(1).AddDays(-1);

            if (DateTime.Compare(dtBegin, dtEnd) > 0)
            {
                sbErrMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BD));
                isValid = false;
            }

            // The end date may not pass the last day of the begin date's month, computed as the
            // first of that month plus one month minus one day. A begin date on the 10th of a
            // 30-day month gives a limit of the 30th at midnight, so any end date in the next
            // month fails.
            if (DateTime.Compare(dtEnd, dtMonthEnd) > 0)
            {
                sbErrMsg.AppendLine(ResManager.LoadKDString("截止日期不能大于起始日期所在月月末。", "016054000000508", SubSystemType.BD));
                isValid = false;
            }

            // errMsg is an empty string when every check passes.
            errMsg = sbErrMsg.ToString();
            return isValid;
        }
    }
}
