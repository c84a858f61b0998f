/*
 * Reads a per-organization system option to decide whether the push-to-headquarters checkbox
 * starts ticked, and on confirm hands the user's two checkbox choices back to the calling form as
 * "1" or "0" strings before closing. The OK button returns and closes only when the dialog has a
 * parent view; without one it does nothing. Cancel closes without returning anything.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店采购订单推送总部
    /// </summary>
    [Description("采购订单推送提示框")]
    public class DEPurchaseOrderPush : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 打开界面-根据参数设置默认勾选推送至总部
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only an option row with document status C and forbid status A for the current
            // organization counts; any value other than "1" leaves the checkbox at its form
            // default.
            string strSql = "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptPurPush' AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FUSEORGID = @UseOrgId";
            SqlParam orgParam = new SqlParam("@UseOrgId", KDDbType.Int64, this.Context.CurrentOrganizationInfo.ID);
            string strRet = DBUtils.ExecuteScalar<string>(this.Context, strSql, "", orgParam).ToString();
            if (strRet == "1")
            {
                // UpdateView refreshes the control so the value just set in the model shows at
                // once.
                this.View.Model.SetValue("FIsPush", true);
                this.View.UpdateView("FIsPush");
            }
        }
        /// <summary>
        /// 点击确定后-把 是否推送  和 是否不再提示 传到main界面
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    // The model holds booleans, so ToString yields "True" or "False"; a null value
                    // becomes an empty string and is later treated like an unticked box.
                    string strIsPush = this.View.Model.GetValue("FIsPush") == null ? string.Empty : this.View.Model.GetValue("FIsPush").ToString();
                    string strIsNoMoreTips = this.View.Model.GetValue("FNoMoreTips") == null ? string.Empty : this.View.Model.GetValue("FNoMoreTips").ToString();
                    // 返回值并关闭界面
                    if (this.View.ParentFormView != null)
                    {
                        // Example: push ticked and no-more-tips unticked returns IsPush "1" and
                        // NoMoreTips "0"; the parent reads these property names, so renaming them
                        // breaks the caller.
                        this.View.ReturnToParentWindow(new {
                                IsPush = strIsPush == "True" ? "1" : "0",
                                NoMoreTips = strIsNoMoreTips == "True" ? "1" : "0" });
                        this.View.Close();
                    }
                    break;
                case "FBTNCANCEL":
                    // Cancel closes without ReturnToParentWindow, so the parent receives no
                    // result.
                    this.View.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
