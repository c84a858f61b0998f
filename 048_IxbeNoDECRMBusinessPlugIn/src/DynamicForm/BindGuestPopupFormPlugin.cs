/*
 * Popup that picks one guest and returns its id to the parent in a BindGuestPopupFormReturnInfo.
 * When the opener passes a guest id, that guest is preselected. Cancel and every button other than
 * OK report cancellation with an empty id.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    /// <summary>
    /// 绑定会员-弹出框表单插件
    /// </summary>
    [Description("绑定会员-弹出框表单插件")]
    public class BindGuestPopupFormPlugin : AbstractDynamicFormPlugIn
    {
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e); 
            SetGuestInfo();
        }

        /// <summary>
        /// A missing or non-positive "FGuestId" parameter leaves the fields empty. Setting the id
        /// first lets the model hold the guest base data object, whose GuestNo is then copied into
        /// the name field.
        /// </summary>
        private void SetGuestInfo()
        {
            int GuestId = View.OpenParameter.GetCustomParameter("FGuestId") != null ? Convert.ToInt32(View.OpenParameter.GetCustomParameter("FGuestId")) : 0;
            if (GuestId > 0)
            {

                View.Model.SetValue("F_JALMEREN_GuestId", GuestId);
                View.UpdateView("F_JALMEREN_GuestId");
                View.Model.SetValue("F_JALMEREN_GuestName", ((DynamicObject)View.Model.GetValue("F_JALMEREN_GuestId"))["GuestNo"]);
                View.UpdateView("F_JALMEREN_GuestName");

            }
        }

        /// <summary>
        /// 处理UI业务逻辑
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            var isClear = true;
            var GuestId = string.Empty;
            switch (e.Key.ToUpper())
            {
                case "F_JALMEREN_CANCEL":
                    break;
                case "F_JALMEREN_OK":
                    // Without a guest, the popup stays open and nothing is returned.
                    if (this.Model.GetValue("F_JALMEREN_GuestId") == null)
                    {
                        View.ShowErrMessage("必须选择会员！");
                        e.Cancel = true;
                        return;
                    }
                    var FGuestId = this.Model.GetValue("F_JALMEREN_GuestId");
                    if (FGuestId != null)
                    {
                        GuestId = (FGuestId as DynamicObject)["Id"].ToString();
                        isClear = false;
                    }
                    break;
            }
            // Runs for every button key that reaches here, so cancel also returns a result before
            // closing. The base handler runs after the close.
            this.View.ReturnToParentWindow(new FormResult(new BindGuestPopupFormReturnInfo(isClear, GuestId)));
            View.Close();
            base.ButtonClick(e);
        }

    }
    public class BindGuestPopupFormReturnInfo
    {
        public bool IsCanceled { get; set; }
        public string FGuestId { get; set; }

        /// <summary>
        /// IsCanceled true pairs with an empty FGuestId.
        /// </summary>
        public BindGuestPopupFormReturnInfo(bool isCanceled, string guestId)
        {
            IsCanceled = isCanceled;
            FGuestId = guestId;
        }
    }
}
