/*
 * Opens the SEC_ResetPOSPassword form in view mode for the current user record when
 * tbResetPOSPassword is clicked. The record has to be saved first: if its primary key is null or
 * does not parse to a non-zero int, an error is shown instead. When FSalt has a value, it is
 * passed to the opened form as the custom parameter Salt.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("用户信息维护单据插件")]
    public class UserInfoEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Set from the primary key on every bar click. A key that fails to parse sets it to 0, and
        /// a null key leaves its previous value in place.
        /// </summary>
        private long _lngUserId;
        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            object objPKeys = this.View.Model.GetPKValue();
            if (objPKeys != null)
            {
                long.TryParse(objPKeys.ToString(), out _lngUserId);
            }
            switch (e.BarItemKey)
            {
                // 重置POS密码
                case "tbResetPOSPassword":
                    this.ResetPOSPassword();
                    break;
            }
        }

        /// <summary>
        /// 重置POS密码
        /// </summary>
        /// <returns></returns>
        private bool ResetPOSPassword()
        {
            object objPKeys = this.View.Model.GetPKValue();

            int UserId = 0;
            if (objPKeys != null)
            {
                // TryParse leaves UserId at 0 for a key that is not an int, which the next check
                // treats the same as an unsaved record.
                int.TryParse(objPKeys.ToString(), out UserId);
            }

            if (UserId == 0)
            {
                View.ShowErrMessage(ResManager.LoadKDString("保存用户后，才能重置POS密码!"
                    , "016103000000767", SubSystemType.SYC));
                return false;
            }

            BillShowParameter parm = new BillShowParameter();
            parm.FormId = "SEC_ResetPOSPassword";
            parm.ParentPageId = View.OpenParameter.PageId;
            parm.PKey = UserId.ToString();
            parm.Status = Kingdee.BOS.Core.Metadata.OperationStatus.VIEW;
            if (this.Model.GetValue("FSalt") != null)
            {
                parm.CustomParams.Add("Salt", this.Model.GetValue("FSalt").ToString());
            }
            this.View.ShowForm(parm);
            return true;
        }
    }
}
