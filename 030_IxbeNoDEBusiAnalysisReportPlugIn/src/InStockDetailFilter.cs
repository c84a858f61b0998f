/*
 * Drives a report filter dialog. It tracks the stock organisation the user picks, makes the begin
 * and end material lookups depend on it, and checks the date range when OK is pressed. DataChanged
 * copies the FStockOrgId value into the inherited selOrgId and then calls SetDctSelOrgId.
 * BeforeF7Select and BeforeSetItemValueByNumber read selOrgId: they cancel the lookup while it is
 * empty and otherwise AND the inherited GetOrgFilter result onto the list filter. AfterBindData
 * locks the organisation field in single-organisation accounts, TreeNodeClick reruns InitStkOrgId,
 * and ButtonClick runs OkValidate before OK goes through.
 */
using System;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 描  述: 外购入/退库明细表过滤条件框插件
    /// </summary>
    [Description("外购入/退库明细表过滤条件框插件")]
    public class InStockDetailFilter : DiningFilterCommon
    {
        #region 表单绑定数据后触发
        /// <summary>
        /// 表单绑定数据后触发
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        #endregion

        #region 数据改变触发
        /// <summary>
        /// 数据改变触发
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are compared upper-cased, so each case label must be written in capitals
            // whatever case the form metadata uses.
            switch (e.Field.Key.ToUpperInvariant())
            {
                //库存组织
                case "FSTOCKORGID":
                    // Convert.ToString gives an empty string for a null value. Clearing the
                    // organisation therefore leaves selOrgId empty, and the material lookups below
                    // are refused until an organisation is chosen again.
                    selOrgId = Convert.ToString(e.NewValue);
                    base.SetDctSelOrgId();
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 过滤框单据体F7选择之前发生
        /// <summary>
        ///  过滤框单据体F7选择之前发生
        /// </summary>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }
        #endregion

        #region 绑定数据后触发
        /// <summary>
        /// 绑定数据后触发
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation account the stock organisation field is disabled so it
            // cannot be changed; in multi-organisation accounts it stays editable.
            if (base.Context.IsMultiOrg == false)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }
        #endregion
        #region TreeNode单击事件
        /// <summary>
        /// TreeNode单击事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            #region 初始化单据类型的组织的默认值，原值是当前登录的组织
            // Called after the base handler on every tree node click, so the organisation is
            // initialised again each time the user switches node.
            InitStkOrgId();
            #endregion
        }
        #endregion

        #region 单据体F7选择之前发生
        /// <summary>
        ///单据体F7选择之前发生
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string Filter = string.Empty;
            // The begin and end material of the range share one rule.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                    // An empty selOrgId means no organisation is chosen yet. The user is told to
                    // pick one, the F7 is cancelled, and the method returns before any filter is
                    // touched.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.STK));
                        e.Cancel = true; return;
                    }
                    else
                    {
                        Filter = this.GetOrgFilter();
                    }
                    break;
                default:
                    break;
            }
            // The organisation filter is joined with AND onto the list's existing filter. An
            // existing filter A and an organisation filter B give "A AND B"; an empty existing
            // filter simply becomes B, so there is never a leading AND.
            if (!string.IsNullOrEmpty(Filter))
            {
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
        #endregion

        #region 辅助资料、基础资料F7根据编码设值前事件
        /// <summary>
        /// 辅助资料、基础资料F7根据编码设值前事件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Covers a material number typed in rather than picked, so the same organisation rule
            // holds for both ways of entering a value.
            base.BeforeSetItemValueByNumber(e);
            // Only base data fields are handled; other field types get just the base processing.
            if (e.BaseDataField is BaseDataField)
            {
                string Filter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.STK));
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            Filter = base.GetOrgFilter();
                        }
                        break;
                    default:
                        break;
                }
                // Unlike BeforeF7Select this uses IsNullOrWhiteSpace, so an existing filter made
                // only of spaces is replaced instead of appended to.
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
        #endregion

        #region 按钮事件
        /// <summary>
        /// 按钮事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The base handler runs first; only the OK button is validated here.
            switch (e.Key.ToUpperInvariant())
            {
                //确定
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // On failure the collected message is shown and Cancel is set, so the OK click
                    // does not go on with an invalid date range.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, "外购入/退库明细表，过滤条件校验不通过！");
                        e.Cancel = true; return;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 私有方法
        #region 确定按钮验证
        /// <summary>
        /// 确定按钮验证
        /// </summary>
        /// <param name="errMsg">输出信息</param>
        /// <returns>验证结果</returns>
        private bool OkValidate(out string errMsg)
        {
            bool success = true;
            StringBuilder sbErrMsg = new StringBuilder();
            // A missing or blank date counts as the current time. An empty begin date with an end
            // date of yesterday makes begin later than end and fails; equal dates pass.
            DateTime beginDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            // When both dates are blank, begin is read from the clock before end, so begin is not
            // later than end and the check passes.
            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Compare above zero means begin is strictly later than end; AppendLine ends the
            // message with a line break.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                sbErrMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.STK));
                success = false;
            }
            // errMsg is an empty string when validation succeeds.
            errMsg = sbErrMsg.ToString();
            return success;
        }
        #endregion
        #endregion
    }
}
