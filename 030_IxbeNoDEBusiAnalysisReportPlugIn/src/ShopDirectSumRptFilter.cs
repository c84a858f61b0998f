/*
 * Adjusts and validates the filter dialog for a store direct-transfer summary report, on top of
 * the shared DiningFilterCommon behavior. A change to FStockOrgId stores the new organization in
 * selOrgId and then calls SetDctSelOrgId. A click on a tree node calls InitStkOrgId after base
 * handling, and binding data disables the organization field outside multi-organization mode.
 * Pressing FBTNOK runs OkValidate and cancels the click when the date range is invalid, so a
 * notice shows and the dialog stays open.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <remarks>
    /// 门店直拨汇总表过滤条件框插件
    /// </remarks>
    [Description("门店直拨汇总表过滤条件框插件")]
    public class ShopDirectSumRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            //切换组织，重新设置【部门】【仓库】【地址】的【关联过滤条件】

            base.DataChanged(e);

            // The key is compared in upper case, so the match does not depend on how the field key
            // is cased in metadata.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FSTOCKORGID":

                    // Convert.ToString turns a cleared value into an empty string rather than
                    // null. selOrgId is set before SetDctSelOrgId is called.
                    selOrgId = Convert.ToString(e.NewValue);
                    //【部门】【仓库】【地址】设置关联数据过滤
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
            // 非多组织下不可用
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
        }

        /// <summary>
        /// InitStkOrgId runs after base handling on every tree node click.
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitStkOrgId();
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                //在确定时，调用OkValidate进行校验
                case "FBTNOK":
                    string errInfo = string.Empty;
                    if (!OkValidate(out errInfo))
                    {
                        this.View.ShowMessage(errInfo, MessageBoxOptions.OK, "门店直拨汇总表，过滤条件校验不通过！", MessageBoxType.Notice);
                        e.Cancel = true;// 校验不通过时，拦截单击事件
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        #region 过滤条件检验
        /// <summary>
        /// 检验过滤条件值是否符合要求
        /// 根据是否有错误信息判断是否有错误
        /// <param name="errMsg">错误消息</param>
        /// <returns>返回true表示检验成功，返回false表示检验失败</returns>
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            // Messages are collected with AppendLine, so a non-empty errMsg ends with a line
            // break. With only one check, isValid is false exactly when something was appended.
            StringBuilder sb = new StringBuilder();

            // 结账时段范围校验
            DateTime beginDate = System.DateTime.Now;
            // A missing or blank date falls back to the current time. A value that is not a date
            // makes Convert.ToDateTime throw.
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Equal dates pass. If only the begin date is filled and it is later than now, the end
            // falls back to now and the check fails.
            if (!(System.DateTime.Compare(beginDate, endDate) <= 0))
            {
                sb.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", (SubSystemType)5, new object[0]));
                isValid = false;
            }

            errMsg = sb.ToString();

            return isValid;
        }
        #endregion
    }
}
