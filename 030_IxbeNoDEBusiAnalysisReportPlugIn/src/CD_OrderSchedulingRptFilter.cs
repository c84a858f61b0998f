/*
 * Filter-form plug-in for an ordering schedule report. It relies on the inherited `lstOrg`, which
 * `InitMultOrgId` refreshes on tree-node clicks, to limit the store field (`FOrgIdMul`) to those
 * organization ids, both in lookups and when a number is typed. The OK button validates the form.
 * Report type "1" needs at least one route, type "2" needs at least one store, and the begin date
 * may not be later than the end date. All problems are shown together in one message box.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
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
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.FIN.Business.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 订货排班表过滤框插件
    /// </summary>
    [System.ComponentModel.Description("订货排班表过滤框插件"), System.ComponentModel.DisplayName("订货排班表")]
    public class CD_OrderSchedulingRptFilter : DiningFilterCommon
    {
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(System.EventArgs e)
        {


            base.OnLoad(e);
        }

        /// <summary>
        /// 树形节点单击
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Passing false to the inherited initialiser refreshes the store organizations after
            // the base tree-node handling.
            this.InitMultOrgId(false);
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
                if (!(key == "FBTNOK"))
                {
                    return;
                }
                string errInfo = string.Empty;
                if (!this.OkValidate(out errInfo))
                {
                    // On failure, the collected messages are shown with an empty title and the
                    // button event is cancelled.
                    this.View.ShowErrMessage(errInfo, "", MessageBoxType.Advise);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Only the store field is restricted; every other field keeps the filter it already
            // has.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    {

                        // The AND joiner is added only when a filter already exists. For example,
                        // existing filter F and `lstOrg` {7,8} give "F AND  FORGID IN (7,8)".
                        if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter += " AND ";
                        }
                        e.ListFilterParameter.Filter += $" FORGID IN ({string.Join(",", lstOrg)})";
                        break;
                    }
            }
        }

        /// <summary>
        /// BeforeSetItemValueByNumber
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(
           BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    {

                        // The typed-number path adds the same store restriction as the lookup
                        // path.
                        if (!string.IsNullOrEmpty(e.Filter))
                        {
                            e.Filter += " AND ";
                        }
                        e.Filter += $" FORGID IN ({string.Join(",", lstOrg)})";
                        break;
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
            // The report type decides which selection is mandatory; a type other than "1" or "2"
            // requires neither routes nor stores.
            string Type = this.View.Model.GetValue("FRptType").ToString();

            DynamicObjectCollection OutStockLine = this.View.Model.GetValue("FOutStockLine") as DynamicObjectCollection;
            DynamicObjectCollection SelectOrgInfo = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
            // Because of the else-if, at most one of the two selection checks runs for a given
            // type.
            if (Type == "1" && OutStockLine.Count == 0)
            {
                // `Append` adds no line break here, so a following date message runs on directly
                // after this text.
                errInfo.Append("请选择需要查询的配送路线!");
                bOK = false;
            }
            else if (Type == "2" && SelectOrgInfo.Count == 0)
            {
                errInfo.Append("请选择需要查询的门店!");
                bOK = false;
            }
            //核查日期
            DateTime BeginDate = DateTime.Now;
            // An empty begin or end date falls back to the current moment, time of day included.
            if ((this.View.Model.GetValue("FBeginDate") != null) && (this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0))
                BeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime EndDate = DateTime.Now;
            if ((this.View.Model.GetValue("FEndDate") != null) && (this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0))
                EndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            //时间比较
            if (System.DateTime.Compare(BeginDate, EndDate) > 0)
            {
                errInfo.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BASE, new object[0]));
                bOK = false;
            }
            // The message is empty when every check passed, and `bOK` is then still true.
            errMsg = errInfo.ToString();
            return bOK;
        }

    }
}
