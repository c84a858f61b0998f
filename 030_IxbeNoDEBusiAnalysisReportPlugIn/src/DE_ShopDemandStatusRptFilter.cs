/*
 * Handles events for a report filter dialog built on DiningFilterCommon. A change to FShopOrgId
 * copies the new value into the inherited selOrgId and calls SetDctSelOrgId, and the lookup
 * handlers later read that state. Material pickers, and typed material or category numbers, are
 * refused while selOrgId is empty; otherwise the GetOrgFilter() condition is ANDed onto the
 * lookup's filter. Clicking OK runs OkValidate over two date ranges and cancels the click if
 * either range is reversed. In a single-organisation context both organisation fields are disabled
 * after binding.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using System.Text;
using BOS = Kingdee.BOS;
using DE = IxbeNo.DE;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("门店要货执行情况表过滤条件框插件")]
    public class DE_ShopDemandStatusRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 数据改变插件
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            var key = e.Field.Key.ToUpperInvariant();
            switch (key)
            {
                case "FSHOPORGID":
                    // Convert.ToString turns a cleared (null) value into an empty string, so
                    // selOrgId stays non-null and the Length checks in the lookup handlers read it
                    // as no organisation chosen.
                    selOrgId = Convert.ToString(e.NewValue);
                    // Runs after selOrgId is assigned, so whatever SetDctSelOrgId reads already
                    // holds the new value.
                    SetDctSelOrgId();
                    break;
            }
        }
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // When the context is not multi-organisation, both organisation fields are made
            // read-only; this runs after base.AfterBindData has finished.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FCDOrgId", null, false);
                this.View.StyleManager.SetEnabled("FShopOrgId", null, false);

            }
        }
        /// <summary>
        /// 树型列表节点点击事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Runs after the base handler, so each node click ends with InitOrgId applied to both
            // organisation fields, FCDOrgId first.
            InitOrgId("", "FCDOrgId");
            InitOrgId("", "FShopOrgId");
        }

        /// <summary>
        /// 单据F7自定义过滤条件
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Stays empty for field keys not listed below, which leaves those pickers' filters
            // untouched.
            string orgFilter = string.Empty;//组织过滤条件
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                    // A material picker opened before an organisation is chosen is cancelled with
                    // a notice instead of listing materials without the organisation condition.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
                case "FENDMATERIALID":
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.MFG), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    orgFilter = GetOrgFilter();
                    break;
            }
            // Joins with AND rather than replacing, so a filter already set on the picker is kept:
            // an existing filter X becomes "X AND " followed by the organisation condition.
            if (!string.IsNullOrEmpty(orgFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = orgFilter; ;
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
            // The type test also fails on null, so fields that are not base-data fields pass
            // through unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string orgIdFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FBEGINCATEGORYID":
                    case "FENDCATEGORYID":
                        // Typed numbers for the two category fields are checked here too, so all
                        // four begin/end fields need an organisation before a number is accepted.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.MFG), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        orgIdFilter = GetOrgFilter();
                        break;
                }
                // Whitespace-only filters count as empty here, so a blank e.Filter is replaced
                // rather than turned into " AND ...".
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
                    // Every failed rule adds its own line to errMessage, so one notice lists all
                    // problems; cancelling the click stops the OK action from going ahead.
                    if (!this.OkValidate(out errMessage))
                    {
                        this.View.ShowMessage(errMessage, MessageBoxOptions.OK, ResManager.LoadKDString("门店要货执行情况表，过滤条件校验不通过！", "016054000000471", SubSystemType.MFG), MessageBoxType.Notice);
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

            // An empty date defaults to DateTime.Now. With both dates empty, beginDate is read
            // first and so is never later than endDate. With only a begin date one day ahead,
            // endDate becomes now and the check fails.
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0) beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0) endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strMsg.AppendLine(ResManager.LoadKDString("要货日期的截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.MFG));
                result = false;
            }
            // Both variables are reset before the approval range is read, so values from the
            // demand-date range cannot carry into the second check.
            beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FApproveBeginDate") != null && this.View.Model.GetValue("FApproveBeginDate").ToString().Trim().Length > 0) beginDate = Convert.ToDateTime(this.View.Model.GetValue("FApproveBeginDate"));
            endDate = DateTime.Now;
            if (this.View.Model.GetValue("FApproveEndDate") != null && this.View.Model.GetValue("FApproveEndDate").ToString().Trim().Length > 0) endDate = Convert.ToDateTime(this.View.Model.GetValue("FApproveEndDate"));
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                strMsg.AppendLine(ResManager.LoadKDString("审核日期的截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.MFG));
                result = false;
            }

            errMsg = strMsg.ToString();
            return result;
        }
    }
}
