/*
 * Drives the filter dialog of a cycle goods-request report. It tracks the chosen stock
 * organization, locks that field when the context has a single organization, and checks the filter
 * before OK is accepted. Changes to FSTOCKORGID are copied into the inherited selOrgId and passed
 * on through SetDctSelOrgId, and a tree node click calls InitStkOrgId. OkValidate later reads
 * selOrgId, so it checks whatever these handlers last stored.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 周期要货过滤条件
    /// </summary>
    [DisplayName("周期要货过滤条件")]
    [Description("周期要货过滤框插件")]
    public class CycleApplyGoodsFilter : DiningFilterCommon
    {
        /// <summary>
        /// 页面数据绑定完成后
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 数据变化后
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys are compared upper-cased, so the match holds whatever case the field key uses;
            // any other field is left to the base handler alone.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // Convert.ToString turns a null new value into an empty string, which
                    // OkValidate then counts as no organization chosen.
                    selOrgId = Convert.ToString(e.NewValue);
                    SetDctSelOrgId();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 过滤表设置过滤条件(仅适用于过滤字段设置了F7列表的字段，过滤表的字段有选单据体列和过滤条件列提供)。
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        /// <summary>
        /// 绑定数据后设置默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organization context the stock organization field is disabled, so its
            // value cannot be changed by the user.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FSTOCKORGID", null, false);
            }
        }

        /// <summary>
        /// 当树节点被单击
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitStkOrgId();
        }

        /// <summary>
        /// 当菜单被点击
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string strMsg = string.Empty;
                    // On failure the message lists every problem found, and setting Cancel stops
                    // the OK click from going on.
                    if (!OkValidate(out strMsg))
                    {
                        this.View.ShowMessage(strMsg, MessageBoxOptions.OK, ResManager.LoadKDString("周期要货过滤条件校验不通过！", "016054000000489", SubSystemType.DINING), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 报表参数校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            StringBuilder errorMsg = new StringBuilder();
            // Every check runs and appends its own line, so one message can carry both the
            // organization error and the date error.
            if (selOrgId.Length == 0)
            {
                errorMsg.AppendLine(ResManager.LoadKDString("请至少选择一个组织！", "016054000000428", SubSystemType.DINING));
                isValid = false;
            }
            // A blank date falls back to the current moment. If both are blank the check passes,
            // because the end value is read after the start value and so is never earlier.
            DateTime dtStartDate = DateTime.Now;
            if (this.View.Model.GetValue("FStartDate") != null && this.View.Model.GetValue("FStartDate").ToString().Trim().Length > 0)
            {
                dtStartDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
            }

            DateTime dtEndDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dtEndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }

            // Compare is positive only when the start is later. A start on day 10 with an end on
            // day 5 fails, while equal dates pass.
            if (DateTime.Compare(dtStartDate, dtEndDate) > 0)
            {
                errorMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期", "016054000000429", SubSystemType.DINING));
                isValid = false;
            }
            errMsg = errorMsg.ToString();
            return isValid;
        }
    }
}
