/*
 * Drives the POS password reset and modify forms. PreOpenForm reads the target user id from the
 * open parameter's PkValue and the "Salt" custom parameter. It throws when a user other than the
 * administrator opens the administrator's record. A "CommitForm" custom event triggers Save.
 * BeforeDoOperation validates the password on Save for SEC_ResetPOSPassword and on DoNothing for
 * SEC_ModifyPassword, and it clears DataChanged on Close. After a successful operation, a custom
 * message is shown and the form closes once the user clicks OK.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Data;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 餐饮POS密码重置单据插件
    /// </summary>
    [Description("餐饮POS密码重置单据插件")]
    public class POSPasswordReset : AbstractBillPlugIn
    {
        protected long _userId;
        private string _salt = string.Empty;
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            BillOpenParameter openParam = e.OpenParameter as BillOpenParameter;
            object pkValue = openParam.PkValue;
            if (pkValue != null)
            {
                // long.TryParse leaves _userId as 0 when PkValue isn't a number.
                long.TryParse(pkValue.ToString(), out this._userId);
            }
            // The check compares the current user with AdministratorID, so only the administrator
            // can open the administrator's own record.
            if (e.Context.UserId != FormConst.AdministratorID && this._userId == FormConst.AdministratorID)
            {
                // The exception aborts the form opening. base.PreOpenForm below is then never
                // called.
                throw new KDBusinessException("####", ResManager.LoadKDString("不允许普通管理员修改Administrator的密码！", "016103000000754", SubSystemType.BASE));
            }
            object objSalt = e.OpenParameter.GetCustomParameter("Salt");
            if (objSalt != null)
            {
                this._salt = objSalt.ToString();
            }
            base.PreOpenForm(e);
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            if (e.EventName == "CommitForm")
            {
                // The client's CommitForm event is turned into Save, which then passes through the
                // validation in BeforeDoOperation.
                this.View.InvokeFormOperation(FormOperationEnum.Save);
            }
            base.CustomEvents(e);
        }

        //密码的检查标准：1.密码中只允许输入数字 2.密码长度不能大于5位
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            if (((View.BillBusinessInfo.GetForm()).Id == "SEC_ResetPOSPassword"//密码管理模块：修改POS用户密码 重置
                    && e.Operation.FormOperation.OperationId == FormOperation.Operation_Save)
                || ((View.BillBusinessInfo.GetForm()).Id == "SEC_ModifyPassword"//个人基础资料：修改POS用户密码 修改
                    && e.Operation.FormOperation.OperationId == FormOperation.Operation_DoNothing))
            {
                // ValidatePassword returns true when validation fails, so its result can be
                // assigned to Cancel directly.
                e.Cancel = this.ValidatePassword();
            }
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_Close)
            {
                //若用户点击关闭按钮，则绕开关闭前的数据修改检查，直接关闭表单
                this.Model.DataChanged = false;
            }
            base.BeforeDoOperation(e);
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        /// <returns>是否存在验证不符合的情况，如存在，给出提示信息</returns>
        private bool ValidatePassword()
        {
            // Together with the length check below, the pattern accepts 1 to 5 digits. For
            // example, "12345" passes, "123456" fails on length, "12a" fails the pattern, and ""
            // fails because + needs at least one digit.
            Regex reg = new Regex("^[0-9]+$");//匹配数字0-9
            bool isSuccess = true;
            if (this.View.Model.GetValue("FNewPOSPassword") == null)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("新密码不能为空，请重新输入！", "016103000000755", SubSystemType.BASE));
                isSuccess = false;
            }

            // Each later check runs only if the earlier ones passed. So only the first error is
            // shown, and ToString is never called on a null value.
            if (isSuccess
                && this.View.Model.GetValue("FConfirmPOSPassword") == null)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("确认密码不能为空，请重新输入！", "016103000000756", SubSystemType.BASE));
                isSuccess = false;
            }
            if (isSuccess
                && this.View.Model.GetValue("FNewPOSPassword").ToString() != this.View.Model.GetValue("FConfirmPOSPassword").ToString())
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("两次输入的密码不一致，请重新输入！", "016103000000757", SubSystemType.BASE));
                isSuccess = false;
            }
            if (isSuccess)
            {
                //数字及长度检查
                if (!reg.Match(this.View.Model.GetValue("FNewPOSPassword").ToString()).Success//匹配失败
                    || this.View.Model.GetValue("FNewPOSPassword").ToString().Length > 5)//长度大于5位
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("密码只能输入1-5位数字，请重新输入！", "016103000000758", SubSystemType.BASE));
                    isSuccess = false;
                }
            }

            if (!isSuccess) //验证不符合要求，清空密码内容
            {
                // Both fields are cleared on any failure, so the user must re-enter both values.
                this.View.Model.SetValue("FNewPOSPassword", null);
                this.View.Model.SetValue("FConfirmPOSPassword", null);
            }
            // The result is inverted: true means invalid.
            return !isSuccess;
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            //如果重置成功，应提示重置成功，并自动将页面关闭，无需再点击关闭按钮
            //操作成功
            if (e.OperationResult != null
                && e.OperationResult.IsSuccess)
            {
                // The form closes only from the OK callback, so it stays open until the message is
                // dismissed.
                this.View.ShowMessage(ResManager.LoadKDString("修改密码成功，该用户可以采用新的密码登入系统", "016103000000759", SubSystemType.BASE),
                                      MessageBoxOptions.OK, delegate (MessageBoxResult msg)
                                      {
                                          this.View.Close();//关闭表单
                                      });
                // The platform's own result message is suppressed, so only the custom message
                // appears. DataChanged is cleared so that closing the form raises no prompt.
                e.OperationResult.IsShowMessage = false;
                //绕开关闭前的数据修改检查
                this.Model.DataChanged = false;
            }
        }
    }
}
