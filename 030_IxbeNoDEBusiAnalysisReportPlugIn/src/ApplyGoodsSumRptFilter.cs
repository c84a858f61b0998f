/*
 * Filter-form plug-in for a store requisition summary report. It hides one tab on load, keeps the
 * inherited `selOrgId` in step with the applying-organization field, and refuses material and
 * warehouse lookups until an organization is chosen. Once one is chosen, it ANDs the inherited
 * `GetOrgFilter` clause onto each lookup filter. On the OK button it validates the form. If
 * `selOrgId` is still empty at that point, it is taken from `FStockOrgId`, and `dctSelOrg` is
 * filled from the inherited `dctAllOrg`. `selOrgId` is shared state between the base class and
 * this plug-in, so it must be set before any lookup can succeed.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn;
using IxbeNo.DE.Common;
using IxbeNo.FIN.Business.PlugIn;
using System.Data.SqlClient;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [System.ComponentModel.Description("门店要货申请汇总报表过滤界面插件")]
    public class ApplyGoodsSumRptFilter : DiningFilterCommon
    {
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The tab is hidden after the base load has built the form, so the base cannot show it
            // again during load.
            this.View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        /// <summary>
        /// 数据变化
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key;
            // Only a change to the applying-organization field goes past this point; changes to
            // any other field stop after the base handling.
            if ((key = ((AbstractElement)e.Field).Key.ToUpperInvariant()) != null)
            {
                if (!(key == "FAPPLYORGID"))
                {
                    return;
                }
                // selOrgId takes the new applying organization as text, and SetDctSelOrgId then
                // refreshes the selected-organization dictionary from it. A null NewValue becomes
                // an empty string.
                selOrgId = Convert.ToString(e.NewValue);
                base.SetDctSelOrgId();
            }
        }


        /// <summary>
        /// 数据绑定后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(
          EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organization context there is nothing to choose, so the
            // applying-organization field is locked.
            if (!this.Context.IsMultiOrg)
                this.View.StyleManager.SetEnabled("FApplyOrgId", null, false);
        }

        /// <summary>
        /// 树形节点单击
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The base click handling runs first, and only then are the applying and dispatch
            // organizations reinitialised by the inherited helpers.
            base.InitApplyOrgId();
            base.InitDispatchOrgId();
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Keeps its empty value for any field other than the four material and warehouse
            // bounds, so those lookups are left unchanged.
            string filter = string.Empty;
            string key;
            if ((key = e.FieldKey.ToUpperInvariant()) != null)
            {
                if (key == "FBEGINMATERIALID" || key == "FENDMATERIALID" || key == "FBEGINSTOCKID" || key == "FENDSTOCKID")
                {
                    // With no organization chosen, the lookup is cancelled and an advisory message
                    // asks for the inventory organization first.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    filter = GetOrgFilter();
                }
            }
            // The organization clause is joined to any existing lookup filter with AND. For
            // example, an existing filter F and organization clause O give "F AND O"; an empty
            // existing filter is simply replaced by O.
            if (!string.IsNullOrEmpty(filter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = filter;
                    return;
                }
                IRegularFilterParameter listFilterParameter = e.ListFilterParameter;
                listFilterParameter.Filter = listFilterParameter.Filter + " AND " + filter;
            }
        }

        /// <summary>
        /// BeforeSetItemValueByNumber
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base-data fields are filtered when a value is typed in by number.
            if (e.BaseDataField is BaseDataField)
            {
                string filter = string.Empty;
                string key;
                if ((key = e.BaseDataFieldKey.ToUpperInvariant()) != null)
                {
                    if (key == "FBEGINMATERIALID" || key == "FENDMATERIALID" || key == "FBEGINSTOCKID" || key == "FENDSTOCKID")
                    {
                        // As on the F7 path, the typed number is cancelled, so it does not resolve
                        // without the organization filter.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000430", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        filter = GetOrgFilter();
                    }
                }
                // This path tests with `IsNullOrWhiteSpace`, so an existing filter that holds only
                // spaces is replaced rather than joined.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filter;
                        return;
                    }
                    e.Filter = e.Filter + " AND " + filter;
                }
            }
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string key;
            if ((key = e.Key.ToUpperInvariant()) != null)
            {
                // Only the OK button is validated; every other button returns after the base
                // handling.
                if (!(key == "FBTNOK"))
                {
                    return;
                }
                var errInfo = string.Empty;
                if (!OkValidate(out errInfo))
                {
                    // A failed check shows all collected messages in one box and cancels the
                    // button event.
                    this.View.ShowMessage(errInfo, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.OK, ResManager.LoadKDString("配送毛利率报表", "016054000000431", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            var bOK = true;
            StringBuilder errInfo = new StringBuilder();
            //库存组织为空赋值
            if ((selOrgId.Length == 0) &&
                (this.View.Model.GetValue("FStockOrgId") != null) && (this.View.Model.GetValue("FStockOrgId").ToString().Trim().Length > 0))
            {
                // Fallback when no organization came through `DataChanged`: the comma-separated
                // ids in `FStockOrgId` are parsed one by one. For example, "101,102" adds keys 101
                // and 102 to `dctSelOrg`. Ids already present are skipped. Each id must parse as a
                // long and exist in `dctAllOrg`, or the conversion or the indexer throws.
                selOrgId = this.View.Model.GetValue("FStockOrgId").ToString();
                List<string> ids = selOrgId.Split(new char[] { ',' }).ToList();
                foreach (string id in ids)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(id)))
                        dctSelOrg.Add(Convert.ToInt64(id), dctAllOrg[Convert.ToInt64(id)]);
                }
            }
            //分级汇总
            if ((Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary"))) && (Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0))
            {
                // Errors are collected rather than returned at once, so both this message and the
                // date message can appear together.
                errInfo.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.BASE, new object[0]));
                bOK = false;
            }
            //核查日期
            DateTime BeginDate = DateTime.Today;
            // An empty begin or end date counts as today. For example, a begin date of tomorrow
            // with an empty end date compares later than today and fails.
            if ((this.View.Model.GetValue("FBeginDate") != null) && (this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0))
                BeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime EndDate = DateTime.Today;
            if ((this.View.Model.GetValue("FEndDate") != null) && (this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0))
                EndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            //时间比较
            if (System.DateTime.Compare(BeginDate, EndDate) > 0)
            {
                // This is appended when the begin date is strictly later than the end date; equal
                // dates pass.
                errInfo.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.BASE, new object[0]), BeginDate.ToShortDateString(), EndDate.ToShortDateString()));
                bOK = false;
            }

            // The message is empty when every check passed.
            errMsg = errInfo.ToString();
            return bOK;
        }


    }
}
