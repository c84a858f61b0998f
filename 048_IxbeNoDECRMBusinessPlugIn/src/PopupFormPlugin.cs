/*
 * Customer-selection popup: the OK button returns the chosen guest's ID to the parent form wrapped
 * in PopupFormReturnInfo, and other buttons return a cancelled result.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("发放客户选择-弹出框表单插件")]
    public class PopupFormPlugin : AbstractDynamicFormPlugIn
    {

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Starts as cancelled, so the cancel button and any unmatched key return IsCanceled
            // true with an empty ID.
            bool cancel = true;
            string returnStr = string.Empty;
            switch (e.Key.ToUpper())
            {
                case "F_JALMEREN_BTNCANCEL":
                    break;
                case "F_JALMEREN_BTNOK":
                    // With no guest chosen, the popup stays open and nothing is returned.
                    if (this.Model.GetValue("F_JALMEREN_GuestID") == null)
                    {
                        this.View.ShowErrMessage("必须选择客户信息！");
                        e.Cancel = true;
                        return;
                    }
                    DynamicObject guestObj =  this.Model.GetValue("F_JALMEREN_GuestID") as DynamicObject;
                    if(guestObj != null)
                    {
                        returnStr = guestObj["Id"].ToString();
                        cancel = false;
                    }
                    break;
                default:
                    break;
            }
            // 返回结果
            this.View.ReturnToParentWindow(new FormResult(new PopupFormReturnInfo(cancel, returnStr)));
            // Every path that reaches here hands a result to the parent's callback and then closes
            // the popup.
            this.View.Close();
        }
    }

    /// <summary>
    /// Carries the popup's outcome back to the parent; FGuestID holds the guest ID as text and is
    /// empty when the popup is cancelled.
    /// </summary>
    internal class PopupFormReturnInfo
    {
        /// <summary>
        /// 操作是否被取消
        /// </summary>
        public bool IsCanceled { get; set; }
        /// <summary>
        /// 返回的数据
        /// </summary>
        public string FGuestID { get; set; }

        public PopupFormReturnInfo(bool isCanceled, string data)
        {
            this.IsCanceled = isCanceled;
            this.FGuestID = data;
        }
    }
}
