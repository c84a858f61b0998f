/*
 * Popup that lets the user pick one guest card and returns its id to the parent in a
 * BindCardPopupFormReturnInfo. Cancelling returns IsCanceled true with an empty id.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    /// <summary>
    /// 绑定会员卡-弹出框表单插件
    /// </summary>
    [Description("绑定会员卡-弹出框表单插件")]
    public class BindCardPopupFormPlugin : AbstractDynamicFormPlugIn
    {
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        /// <summary>
        /// 处理UI业务逻辑
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {             
            // With these defaults, any key other than OK, including cancel, closes the popup and
            // reports cancellation.
            var isClear = true;
            var GuestCardIds = string.Empty;
            switch (e.Key.ToUpper())
            {
                case "F_JALMEREN_BTNCANCEL":
                    break;
                case "F_JALMEREN_BTNOK":
                    if (this.Model.GetValue("F_JALMEREN_GuestCardId") == null)
                    {
                        View.ShowErrMessage("必须选择会员卡！");
                        // Without a card, the popup stays open and nothing is returned.
                        e.Cancel = true;
                        return;
                    }
                    var GuestCardId = this.Model.GetValue("F_JALMEREN_GuestCardId");
                    if (GuestCardId != null)
                    {
                        // Only the card's Id is returned, as a string.
                        GuestCardIds = (GuestCardId as DynamicObject)["Id"].ToString();
                        isClear = false;
                    }
                    break;
            }
            this.View.ReturnToParentWindow(new FormResult(new BindCardPopupFormReturnInfo(isClear, GuestCardIds)));
            View.Close();
        }

    }
    /// <summary>
    /// IsCanceled is true when no card id was chosen; FGuestCardId is then empty.
    /// </summary>
    public class BindCardPopupFormReturnInfo
    {
        public bool IsCanceled { get; set; }
        public string FGuestCardId { get; set; }

        public BindCardPopupFormReturnInfo(bool isCanceled, string data)
        {
            IsCanceled = isCanceled;
            FGuestCardId = data;
        }
    }
}
