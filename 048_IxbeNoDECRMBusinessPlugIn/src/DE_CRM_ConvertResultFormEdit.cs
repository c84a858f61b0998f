/*
 * Extends the conversion-result form for when it is opened from the guest card list. Each result
 * row click releases the network control held for the previously clicked guest card and remembers
 * the new one. Closing the form releases the last one instead of running the base close logic.
 * currentKey carries the card id between these calls, and a draft-all toolbar command drafts all
 * targets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡相关单据转换多条下推")]
    public class DE_CRM_ConvertResultFormEdit : Kingdee.BOS.Business.DynamicForm.ConvertPlugIn.ConvertResultFormEdit
    {
        /// <summary>
        /// Empty until the first row click in card-push mode; after that, the guest card id of the
        /// last clicked row.
        /// </summary>
        private string currentKey = string.Empty;

        //会员卡页面卡分发页面的状态
        bool CardPush
        {
            get
            {
                // Only the guest card list's user parameter key turns card-push mode on.
                return View.ParentFormView.UserParameterKey == "CRM_GuestCard_list";
            }
        }
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            if (CardPush)
            {
                DeleteNetworkCtrl(new List<string>() { currentKey });
            }
            else
            {
                base.BeforeClosed(e);
            }
        }


        private void DeleteNetworkCtrl(List<string> billIds)
        {
            NetWorkCtrlServiceHelper.DeleteNetworkCtrl(Context, billIds, "44dde5a4-9555-4063-a294-52b87ee1f0e5");
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }


        /// <summary>
        /// 关闭原先点击的上游单据的网控单据
        /// </summary>
        /// <param name="e"></param>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            if (CardPush)
            {
                // The old key is released before the new row is read, so it is never lost. A row
                // without a card id leaves the previous key in place.
                DeleteNetworkCtrl(new List<string>() { currentKey });
                DynamicObject resultRow = View.Model.GetEntityDataObject(View.Model.BillBusinessInfo.GetEntity("FResultList"), e.Row);
                if (resultRow != null && resultRow["GuestCardID_Id"] != null)
                {
                    currentKey = resultRow["GuestCardID_Id"].ToString();
                }
            }
            base.EntityRowClick(e);
        }


        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            if (e.BarItemKey.ToUpper() == "TBDRAFTALL")
            {
                if (base.DraftAllObjs(false))
                {
                    View.ShowErrMessage(ResManager.LoadKDString("暂存成功！", "016108000001090", SubSystemType.CRM));
                }
            }
        }
    }
}
