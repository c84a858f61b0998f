/*
 * Filter-dialog plugin for the shop receipt/return summary report, built on DiningFilterCommon.
 * Its inherited selOrgId is set from the stock organisation field and gates the begin and end
 * material lookups. A material F7 or number lookup is cancelled with a notice while no
 * organisation is chosen. Otherwise GetOrgFilter's condition is ANDed onto the lookup filter. The
 * OK button is accepted only when the begin date is not later than the end date, with a blank date
 * taken as the current time.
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
    /// 门店收/退货统计表过滤条件框插件
    /// </summary>
    [Description("门店收/退货统计表过滤条件框插件")]
    public class DE_ShopRecSumFilter : DiningFilterCommon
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
            // Keys are upper-cased before matching, and only the stock organisation key is acted
            // on here.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                    // A null new value becomes an empty string through Convert.ToString, which
                    // later makes the material lookups ask for an organisation.
                    this.selOrgId = Convert.ToString(e.NewValue);                    
                    // Runs after selOrgId has been assigned, so it works with the newly chosen
                    // organisation.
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
            // Without multiple organisations the stock organisation field is made read-only.
            // Otherwise its enabled state is left as the base set it.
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
            // Called after the base click handling, on each tree node click.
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
                    // The begin and end material fields are both refused until an organisation is
                    // chosen. The F7 dialog is cancelled and nothing is added to its filter.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.SCM), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    strFilter = GetOrgFilter();
                    break;

                default:
                    break;
            }

            // The organisation condition either becomes the whole list filter, when none exists,
            // or is appended as "<existing> AND <org condition>". Material rows must then satisfy
            // both.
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

            // Only base-data fields are handled; other field types are left to the base call.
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
                            // Cancelled, so the lookup by number does not run without an organisation
                            // condition.
                            e.Cancel = true;
                            return;
                        }
                        strFilter = base.GetOrgFilter();
                        break;

                    default:
                        break;
                }

                // Merged the same way as the F7 filter, but blank strings made of whitespace count
                // as empty too.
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
                // The date check runs only for the OK button.
                case "FBTNOK":
                    errMsg = string.Empty;
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg,
                            MessageBoxOptions.OK,
                            "门店收/退货统计表，过滤条件校验不通过！",
                            MessageBoxType.Notice);
                        // The OK click is cancelled after the message, so it does not go ahead
                        // with the invalid dates.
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
            // A null or blank begin date defaults to now. For example, an empty begin with
            // yesterday as the end date fails, because now is later than yesterday.
            DateTime beginDate = DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null && 
                this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            // A null or blank end date also defaults to now, so a begin date in the future is
            // rejected.
            DateTime endDate = DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && 
                this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Only a strictly later begin date fails; the same date on both sides passes.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errors.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.SCM));
                isValid = false;
            }
            // The message is empty when the dates are valid and holds one line when they are not.
            errMsg = errors.ToString();
            return isValid;
        }
        #endregion
    }
}
