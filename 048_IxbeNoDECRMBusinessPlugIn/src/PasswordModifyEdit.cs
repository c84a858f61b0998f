/*
 * Runs the card password dialog, which is opened from a parent card form whose data holds the
 * stored password. On bind, BeforeBindData defaults the option type and clears the password field.
 * On save, BeforeDoOperation checks the entries, either cancels and clears them or writes the
 * encrypted new password into FPassword. After a successful save, AfterSave copies that value to
 * the parent form, and AfterDoOperation shows a message and closes the dialog.
 */
using System.ComponentModel;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("会员卡密码操作表单插件")]
    public class PasswordModifyEdit : AbstractBillPlugIn
    {
        public override void BeforeBindData(System.EventArgs e)
        {
            base.BeforeBindData(e);
            // Only an empty option type gets the default "2". Any value other than "1" skips the
            // old-password check in BeforeDoOperation.
            if (this.View.Model.GetValue("FOptType").ToString() == "")
            {
                this.View.Model.SetValue("FOptType", "2");
            }
            this.View.Model.SetValue("FPassword", null);
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (null != e.OperationResult && e.OperationResult.IsSuccess)
            {
                this.View.ShowMessage(ResManager.LoadKDString("修改密码成功!", "016028000000618", SubSystemType.CRM), MessageBoxOptions.OK, (result) =>
                {
                    this.View.Close();
                });
                // Turning off the framework's own result message leaves only this one, and the
                // dialog closes once the user confirms it.
                e.OperationResult.IsShowMessage = false;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Save)
            {
                //父界面的会员卡数据
                DynamicObject DataEntity = this.View.ParentFormView.Model.DataObject;

                //当前界面数据
                DynamicObject DataObject = this.View.Model.DataObject;

                //获取操作标记
                object optType = DataObject["OPTTYPE"];
                //获取原密码
                object password = DataEntity["Password"];
                // A missing stored password counts as an empty string. Unlike the typed entries,
                // it is not trimmed.
                string pwd1 = (null == password) ? "" : password.ToString();
                //输入的老密码
                object InputPassWord = DataObject["password"];
                string oldPassword = (null == InputPassWord) ? "" : InputPassWord.ToString().Trim();
                //输入的新密码
                object InputNewPassword = DataObject["NewPassword"];
                string newPassword = (null == InputNewPassword) ? "" : InputNewPassword.ToString().Trim();
                //输入的确认密码
                object InputConfirmPassWord = DataObject["ConfirmPassword"];
                string confirmPassword = (null == InputConfirmPassWord) ? "" : InputConfirmPassWord.ToString().Trim();


                // The old password is checked only when the option type is exactly "1". Any other
                // value, or null, goes to the else branch.
                if (optType != null && optType.ToString() == "1")
                {

                    //验证旧密码是否正确
                    if (pwd1 != this.CRMEncrypt(oldPassword))
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("旧密码输入错误，请重新输入！", "016028000000619", SubSystemType.CRM));
                        // Checking continues after the cancel, so the new-password message below
                        // can also appear in the same save.
                        e.Cancel = true;
                    }
                }
                else
                {
                    this.Model.SetValue("FPassword", pwd1);
                }

                // For example, "123456" and "123465" fail because they differ. The format rule
                // itself lives in IsValidCardPassword.
                if (newPassword != confirmPassword || !CRMCommonHelper.IsValidCardPassword(newPassword) || !CRMCommonHelper.IsValidCardPassword(confirmPassword))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("密码必须为6位数字，且两次输入必须一致！", "016108000000567", SubSystemType.CRM));
                    e.Cancel = true;
                }
                //密码错误时清空数据
                if (e.Cancel)
                {
                    // Clearing all three fields makes the user retype everything after any
                    // failure.
                    this.Model.SetValue("FPassword", null);
                    this.Model.SetValue("FNewPassword", null);
                    this.Model.SetValue("FConfirmPassword", null);
                }
                else//密码正确则加密之后再保存
                {
                    // FPassword ends up holding the encrypted new password, which AfterSave later
                    // copies to the parent.
                    this.Model.SetValue("FPassword", this.CRMEncrypt(newPassword));
                }
            }
            //关闭时不提示保存
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Close)
            {
                // Marking the model unchanged stops the close from asking whether to save.
                this.Model.DataChanged = false;
            }
            // The base handler runs last for every operation, including cancelled saves.
            base.BeforeDoOperation(e);
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // Copies the encrypted password to the parent card form, so it holds the new value
            // without reloading.
            this.View.ParentFormView.Model.SetValue("FPassword", this.View.Model.GetValue("FPassword"));
        }

    }
}
