/*
 * Invoice bill plug-in. Saving requires the operator's password taken from the first row of the
 * bill. The guest card picker is limited to the cards of the chosen guest. Changing the guest
 * clears a selected card that belongs to a different guest. The card filter in BeforeF7Select and
 * the clearing in DataChanged both read FGuestId, which keeps the card consistent with the guest.
 */
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using IxbeNo.DE.Common;

using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Bill.PlugIn;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.List;
using System.Transactions;
using IxbeNo.DE.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 开票单据插件代码
    /// </summary>
    [Description("开票单据插件代码")]
    public class CRMMakeInvoiceEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 界面操作按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Both save buttons run the same password check; all other buttons pass through
            // unchanged.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    // Reads the operator from the first row; a missing user or password fails the
                    // password check below.
                    long userID = Convert.ToInt64((this.View.Model.GetValue("FUserId", 0) as DynamicObject)?["Id"]);
                    string pw = Convert.ToString(this.View.Model.GetValue("FPassWord", 0));

                    // A failed check cancels the click so the save does not start. The helper
                    // receives the error text to use.
                    if (!AbstractDynamicFormPlugInExt.CheckPassword(this, userID, pw, "密码输入错误，请重新输入！"))
                    {
                        e.Cancel = true;
                    }

                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpper())
            {
                case "FGUESTCARDID":
                    // UI caching is turned off so the card list follows the guest currently
                    // selected.
                    e.EnableUICache = false;

                    DynamicObject objGuest = this.View.Model.GetValue("FGuestId") as DynamicObject;

                    // With no guest selected, no filter is set and all cards are offered.
                    if (objGuest != null)
                    {
                        e.ListFilterParameter.Filter = string.Format("  FGUESTID='{0}' ", objGuest["Id"]);
                    }

                    break;
            }
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FGUESTID":
                    DynamicObject objGuest = this.View.Model.GetValue("FGuestId") as DynamicObject;
                    if (objGuest == null)
                    {
                        // Nothing is checked until both a guest and a card are present.
                        return;
                    }
                    DynamicObject objGuestCard = this.View.Model.GetValue("FGuestCardId") as DynamicObject;
                    if (objGuestCard == null)
                    {
                        return;
                    }
                    string msg = "";
                    // A card id of 0 means no card; otherwise the card is cleared when its guest
                    // differs from the new guest.
                    if (Convert.ToInt32(objGuestCard["Id"]) != 0
                        && Convert.ToInt32(objGuestCard["GuestID_Id"]) != Convert.ToInt32(objGuest["Id"]))
                    {
                        // The card is cleared and its field update service is run. msg then holds,
                        // for example, "1001(Name)" for the new guest.
                        this.View.Model.SetValue("FGuestCardId", "");
                        this.View.InvokeFieldUpdateService("FGuestCardId", 0);
                        msg = (objGuest["Id"] + "(" + objGuest["Name"].ToString() + ")");
                    }
                    if (msg != "")
                    {
                        // The message names the new guest whose non-member card information was
                        // cleared.
                        this.View.ShowMessage(string.Format(ResManager.LoadKDString("会员改变，清除开票明细中的非会员【{0}】的信息", "016028000000577", SubSystemType.CRM), msg));
                    }
                    break;
            }
        }
    }
}
