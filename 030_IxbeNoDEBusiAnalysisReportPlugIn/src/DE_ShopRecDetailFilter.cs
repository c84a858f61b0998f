/*
 * Filter-dialog plugin for the shop receipt/return detail report, built on DiningFilterCommon,
 * whose inherited selOrgId controls the material lookups. When the stock organisation field
 * changes, its value goes into selOrgId and SetDctSelOrgId is called; a click on a filter-tree
 * node calls InitStkOrgId instead. While selOrgId is empty, both the F7 list and the lookup by
 * typed number are refused for the begin and end material fields. Otherwise GetOrgFilter's
 * condition is ANDed onto their filter. Pressing OK runs OkValidate, and the click is cancelled
 * when the begin date is later than the end date.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 门店收/退库明细表过滤条件框插件
    /// </summary>
    [Description("门店收/退库明细表过滤条件框插件")]
    public class DE_ShopRecDetailFilter : DiningFilterCommon
    {

        #region 重载方法
        /// <summary>
        /// 框架中字段绑定设置完成后触发
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 值更新后触发，库存组织变化时记录所选组织
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are compared upper-cased, so each case label must be written in upper
            // case. Only the stock organisation field is handled; any other key does nothing
            // beyond the base call.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // Convert.ToString turns a null NewValue into an empty string. Clearing the
                    // organisation therefore leaves selOrgId empty, which the material lookups
                    // below treat as no organisation chosen.
                    this.selOrgId = Convert.ToString(e.NewValue);                    
                    // Called only after selOrgId already holds the new organisation value.
                    base.SetDctSelOrgId();
                    return;
                default:
                    break;
            }
        }

        /// <summary>
        /// F7过滤，适用于基础资料中的单条件过滤和单据浏览中基础资料字段过滤
        /// </summary>
        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        /// <summary>
        /// 界面值加载完成设置UI
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the stock organisation field is disabled so it
            // cannot be changed. In a multi-organisation context it stays as the base left it.
            if (this.Context.IsMultiOrg == false)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false); 
            }
        }

        /// <summary>
        /// 过滤界面树节点点击时初始化库存组织
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Runs after the base handling of the click, so the organisation is initialised again
            // on every tree node click.
            this.InitStkOrgId();           
        }

        /// <summary>
        /// F7选择前过滤
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string strFilter = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":    //起始物料编码
                case "FENDMATERIALID":      //截至物料编码
                    // Both material range fields need an organisation first. Without one, the
                    // notice is shown and the F7 dialog is cancelled, so no material list opens
                    // unrestricted by organisation.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.SCM), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    // GetOrgFilter supplies the organisation condition used to narrow the material
                    // list.
                    strFilter = GetOrgFilter();
                    break;

                default:
                    break;
            }

            // An empty organisation condition leaves the list filter untouched. Otherwise it
            // replaces an empty filter or is appended with AND, so an existing filter A becomes "A
            // AND <org condition>" and both parts must hold.
            if (!string.IsNullOrEmpty(strFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = strFilter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + strFilter;
                }
            }
        }

        /// <summary>
        /// 在界面设置某个基础资料或者辅助资料值 by编码之前触发
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base-data fields are processed; for any other field the filter stays as the
            // base call left it.
            if (e.BaseDataField is BaseDataField)
            {
                string strFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":    //起始物料编码
                    case "FENDMATERIALID":      //截至物料编码
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.SCM), MessageBoxType.Notice);
                            // The message is shown and the lookup by number is cancelled.
                            e.Cancel = true;
                            return;
                        }
                        strFilter = base.GetOrgFilter();
                        break;

                    default:
                        break;
                }

                // Same merge as in BeforeF7Select, except that a whitespace-only string also
                // counts as empty here.
                if (!string.IsNullOrWhiteSpace(strFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strFilter;
                    }
                    else
                    {
                        e.Filter += " AND " + strFilter;
                    }
                }
            }
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string errMsg;
            switch (e.Key.ToUpperInvariant())
            {
                // Only the OK button is validated; every other button passes through after the
                // base handling.
                case "FBTNOK":
                    errMsg = string.Empty;
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg,
                            MessageBoxOptions.OK,
                            "门店收/退库明细表，过滤条件校验不通过！",
                            MessageBoxType.Notice);
                        // Cancelling the click stops the OK action from going ahead once the
                        // message has been shown.
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// FBtnOk点击时验证数据的合法性
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            StringBuilder errors = new StringBuilder();
            // A begin date that is null or blank defaults to the current time. An empty begin date
            // paired with an end date in the past therefore fails, because begin becomes now,
            // which is later than the end.
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && 
                this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            // A missing end date likewise becomes the current time, so a begin date set in the
            // future fails the check below.
            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && 
                this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Compare is positive only when begin is strictly later than end, so equal begin and
            // end dates pass.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。","004024030000919",SubSystemType.SCM));
                isValid = false;
            }
            // errMsg is assigned on every path and is an empty string when the check passes.
            errMsg = errors.ToString();
            return isValid;
        }
        #endregion
    }
}
