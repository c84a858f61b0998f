/*
 * Makes the password-change form require its password fields before the OK buttons go ahead, and
 * rearranges the form for one specific layout. ButtonClick checks the fields that belong to the
 * pressed button: old, new and confirm password for FOK, and new and confirm POS password for
 * FOK1. Each empty field shows its own message and cancels the click. base.ButtonClick runs
 * afterwards in every case.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    ///餐饮密码修改必录验证插件
    /// </summary>
    [Description("餐饮密码修改必录验证插件")]
    public class ResetPasswordValidatePlugIn : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only for this layout is the FTab_P1 tab hidden and the remaining controls moved up:
            // the new password goes to top 0, confirm to 22, the policy text to 45 and both
            // buttons to 65, with OK at left 220 and Cancel at left 300.
            if (this.Model.OpenParameter.LayoutId == "7e62583e-7d50-4546-afc6-389525b0df2c")
            {
                base.View.GetControl("FTab_P1").Visible = false;
                base.View.GetControl("FNewPassword").SetTop(0);
                base.View.GetControl("FConfirmPassword").SetTop(22);
                base.View.GetControl("FOK").SetTop(65);
                base.View.GetControl("FCancel").SetTop(65);
                base.View.GetControl("FOK").SetLeft(220);
                base.View.GetControl("FCancel").SetLeft(300);
                base.View.GetControl("FPolicy").SetLeft(0);
                base.View.GetControl("FPolicy").SetTop(45);
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The key is upper-cased before comparing, so "fok" and "FOK" take the same branch.
            if (e.Key.ToUpper() == "FOK")
            {
                // A null value and a value whose string is empty both count as missing. The checks
                // are not chained, so when two fields are empty, two messages are shown.
                if (this.View.Model.GetValue("FOldPassword") == null
             || string.IsNullOrEmpty(this.View.Model.GetValue("FOldPassword").ToString()))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("旧密码不能为空，请重新输入！", "016103000000755", SubSystemType.BD), "");
                    e.Cancel = true;
                }
                if (this.View.Model.GetValue("FNewPassword") == null
            || string.IsNullOrEmpty(this.View.Model.GetValue("FNewPassword").ToString()))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("新密码不能为空，请重新输入！", "016103000000755", SubSystemType.BD), "");
                    e.Cancel = true;
                }
                if (this.View.Model.GetValue("FConfirmPassword") == null
          || string.IsNullOrEmpty(this.View.Model.GetValue("FConfirmPassword").ToString()))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("确认密码不能为空，请重新输入！", "016103000000756", SubSystemType.BD), "");
                    e.Cancel = true;
                }
            }
            else if (e.Key.ToUpper() == "FOK1")
            {
                // The POS branch checks only the new and confirm POS passwords; no old password is
                // required here.
                if (this.View.Model.GetValue("FNewPOSPassword") == null
            || string.IsNullOrEmpty(this.View.Model.GetValue("FNewPOSPassword").ToString()))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("新密码不能为空，请重新输入！", "016103000000755", SubSystemType.BD), "");
                    e.Cancel = true;
                }
                if (this.View.Model.GetValue("FConfirmPOSPassword") == null
          || string.IsNullOrEmpty(this.View.Model.GetValue("FConfirmPOSPassword").ToString()))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("确认密码不能为空，请重新输入！", "016103000000756", SubSystemType.BD), "");
                    e.Cancel = true;
                }
            }
            // Base handling runs after the checks, with e.Cancel already set when any field was
            // empty.
            base.ButtonClick(e);
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
           
        }
    }
}
