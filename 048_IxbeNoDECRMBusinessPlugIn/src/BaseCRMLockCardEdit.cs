/*
 * Keeps a network-control lock on each member card held in the bill's card fields, so that a card
 * already locked by another document is rejected. Locks are taken in three cases: when a copied or
 * pushed bill is created, when an unaudited bill is bound, and when a card field changes. They are
 * released when a card is replaced, when the bill type changes, after a successful Audit or Save
 * that leaves the bill audited, and when the form closes. CurrentCardLockStates records for each
 * field whether this form holds a lock, and DealLocateNetworkCtrl checks it before deleting
 * anything. BarItemClick saves the card ids shown at that moment into oldBillIds so that
 * AfterCreateNewData can release the previous bill's cards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Cache;
using IxbeNo.DE.CRM.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("引用会员卡时锁定该会员卡插件扩展")]
    public class BaseCRMLockCardEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Network-control object code passed to every GetNetworkCtrl, InsertNetworkCtrl and
        /// DeleteNetworkCtrl call, so locks from this plugin are looked up and removed under the
        /// same code.
        /// </summary>
        private string netCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";

        /// <summary>
        /// Set when AfterCreateNewData locks cards on a copied or pushed bill and cleared after a
        /// successful Draft or Save; BeforeDoOperation reads it to set Model.DataChanged.
        /// </summary>
        private bool isChenaged;//保存标识

        /// <summary>
        /// 是否下推源单状态
        /// </summary>
        private bool _IsPush = false;

        private bool _IsCopy = false;

        /// <summary>
        /// 是否使用锁卡
        /// </summary>
        private bool _IsLockCard = false;

        protected string orgKey = "FOrgId"; //组织字段Key
        /// <summary>
        /// Assigning this protected list replaces the default pair of card fields returned by
        /// CurrentCardKeys.
        /// </summary>
        protected List<String> currentCardKeys;//所有会员卡字段集合
        protected List<String> CurrentCardKeys//所有会员卡字段集合
        {
            get
            {
                // While the backing list is null, each call returns a new list holding the two
                // default fields.
                if (currentCardKeys == null)
                {
                    return new List<string>() { "FGuestCardId", "FDestGuestCardId" };
                }
                else return currentCardKeys;
            }
        }

        protected Dictionary<string, bool> currentCardLockStates;//各语句集合元素是否锁卡状态集合
        /// <summary>
        /// Created lazily with both default card fields set to false. Every key used as cardKey
        /// must be present here, because LockCard and DealLocateNetworkCtrl index it directly.
        /// </summary>
        protected Dictionary<string, bool> CurrentCardLockStates//各语句集合元素是否锁卡状态集合，key:会员卡字段key,value:是否锁状态标识
        {
            get
            {
                if (currentCardLockStates == null)
                {
                    currentCardLockStates = new Dictionary<string, bool>();
                    currentCardLockStates.Add("FGuestCardId", false);
                    currentCardLockStates.Add("FDestGuestCardId", false);
                }
                return currentCardLockStates;
            }
        }

        /// <summary>
        /// Card ids per field captured at the last toolbar click; AfterCreateNewData releases them
        /// when a new bill replaces the one shown.
        /// </summary>
        private Dictionary<string, List<string>> oldBillIds = new Dictionary<string, List<string>>();

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Cleared first so only the cards shown at this click are kept; Dictionary.Add would
            // throw on a key left over from an earlier click.
            oldBillIds.Clear();
            CurrentCardKeys.ForEach(key =>
            {
                DynamicObject card = this.View.Model.GetValue(key) as DynamicObject;
                if (card != null)
                {
                    oldBillIds.Add(key, new List<string> { card["Id"].ToString() });
                }
            });
        }

        /// <summary>
        /// 创建新资料后
        /// </summary>
        public override void AfterCreateNewData(EventArgs e)
        {
            // Only bills created from another source (CreateFrom other than Default) that arrive
            // with a card already filled are handled here; a blank new bill goes straight to
            // releasing the old cards.
            if (this.View.OpenParameter.CreateFrom != CreateFrom.Default && CurrentCardKeys.Any(key => this.View.Model.GetValue(key) != null))
            {
                this.CurrentCardKeys.ForEach(key =>
                {
                    if (this.View.Model.GetValue(key) != null)
                    {
                        var billIds = new List<string>();
                        billIds.Add(((DynamicObject)this.View.Model.GetValue(key))["Id"].ToString());
                        // With showMsg true, a card locked elsewhere is cleared from the field
                        // with a message instead of being locked.
                        if (!this.CheckCardIsLocked(key, billIds, true))
                        {
                            this.LockCard(billIds, key);
                        }
                    }
                });

                if (this.View.OpenParameter.CreateFrom == CreateFrom.CopyData)
                {
                    this._IsCopy = true; ;
                }
                else
                {
                    this._IsPush = true;
                }


                // Keeps BeforeDoOperation setting Model.DataChanged until a successful Draft or
                // Save clears this flag.
                isChenaged = true;
            }
            // Releases the previous document's cards, except a card the new document still holds
            // in the same field; DealLocateNetworkCtrl does nothing for fields whose lock state is
            // already false.
            foreach (var item in oldBillIds)
            {
                DynamicObject currentCard = this.View.Model.GetValue(item.Key) as DynamicObject;
                if (currentCard != null && item.Value.Contains(currentCard["Id"].ToString()))
                {
                    continue;
                }
                DealLocateNetworkCtrl(item.Value, item.Key);
            }

            base.AfterCreateNewData(e);
        }

        /// <summary>
        /// 绑定数据前事件
        /// </summary>
        public override void BeforeBindData(EventArgs e)
        {
            CurrentCardKeys.ForEach(key =>
            {
                DynamicObject card = (DynamicObject)this.View.Model.GetValue(key);
                if (card != null)
                {
                    var billIds = new List<string>();
                    billIds.Add(card["Id"].ToString());

                    // Audited bills (status C) take no lock. For other bills, a card locked
                    // elsewhere is left in place without a message (showMsg false), and no lock is
                    // taken for it.
                    if (this.View.Model.GetValue("FDocumentStatus").ToString().ToUpper() != "C")//审核完成的单据，不需锁卡
                    {
                        if (!this.CheckCardIsLocked(key, billIds, false))
                        {
                            this.LockCard(billIds, key);
                        }
                    }
                }
            });

            base.BeforeBindData(e);
        }

        /// <summary>
        /// 点选前
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            //发卡前对当前单据的所有会员卡加过滤

            if (CurrentCardKeys.Any(key => key.ToUpper() == e.FieldKey.ToUpper()))
            {
                // Hides from the F7 list any card with an FOPTYPE 'C' row in the card journal
                // table; assigning Filter replaces any filter set earlier on the parameter.
                e.ListFilterParameter.Filter = " FID NOT IN ( SELECT FGUESTCARDID FROM T_CRM_CARDJOURNALACCOUNT WHERE FOPTYPE = 'C' )";
            }

            base.BeforeF7Select(e);
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if ((this._IsPush = true) && isChenaged)
            {
                this.Model.DataChanged = true;
            }
        }


        /// <summary>
        /// 操作执行之后
        /// </summary>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {

            base.AfterDoOperation(e);

            // A successful Draft or Save clears isChenaged, so later operations no longer force
            // DataChanged.
            if (e.Operation.OperationId == FormOperation.Operation_Draft || e.Operation.OperationId == FormOperation.Operation_Save)
            {
                if (e.OperationResult.IsSuccess)
                {
                    isChenaged = false;
                }
            }

            // Locks are released only when the bill is in status C after a successful Audit or
            // Save, which matches BeforeBindData taking no locks on audited bills.
            if (this.View.Model.GetValue("FDocumentStatus").ToString() == "C")
            {
                if (e.Operation.OperationId == FormOperation.Operation_Audit || e.Operation.OperationId == FormOperation.Operation_Save)
                {
                    if (e.OperationResult.IsSuccess)
                    {
                        FreeNetworkCtrl();
                    }
                }
            }

        }


        /// <summary>
        /// 解除会员卡锁
        /// </summary>
        void FreeNetworkCtrl()
        {
            // An empty field still passes an empty id list; DealLocateNetworkCtrl calls the
            // service only if that field's lock flag is true.
            CurrentCardKeys.ForEach(key =>
            {
                var billIds = new List<string>();
                DynamicObject card = (DynamicObject)this.View.Model.GetValue(key);
                if (card != null)
                {
                    billIds.Add(card["id"].ToString());
                }

                DealLocateNetworkCtrl(billIds, key);
            });
        }

        /// <summary>
        /// 会员卡更改前事件
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            CurrentCardKeys.ForEach(key =>
            {
                // Only the field being changed is checked. A card locked elsewhere cancels the
                // update, and CheckCardIsLocked also clears the field and shows a message.
                if (key.ToUpper() == e.Key.ToUpper() && e.Value != null && e.Value != "")
                {
                    var billIds = new List<string>();
                    billIds.Add(((DynamicObject)e.Value)["Id"].ToString());
                    if (this.CheckCardIsLocked(key, billIds, true))
                    {
                        e.Cancel = true;
                    }
                }
            });
        }

        /// <summary>
        /// 数据更改后事件
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            CurrentCardKeys.ForEach(key =>
            {
                if (key.ToUpper() == e.Field.Key.ToUpper())
                {
                    // The old card is released before the new one is locked. For example,
                    // switching FGuestCardId from card A to card B deletes A's entry and resets
                    // the flag to false, then inserts B's entry and sets the flag to true.
                    if (e.OldValue != null)
                    {
                        var billIds = new List<string>();
                        billIds.Add(e.OldValue.ToString());
                        DealLocateNetworkCtrl(billIds, key);
                    }
                    if (e.NewValue != null && e.NewValue != "")
                    {
                        var billIds = new List<string>();
                        billIds.Add(e.NewValue.ToString());
                        LockCard(billIds, key);
                    }

                }
            }); 

            // Changing the bill type releases every card lock held by this form.
            switch (e.Field.Key.ToUpper())
            {
                case "FBILLTYPEID":
                    FreeNetworkCtrl();
                    break;
                default:
                    break;
            }
        }

        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // Closing the form releases every card lock this form holds, so those cards no longer
            // show as locked to other documents.
            FreeNetworkCtrl();
        }

        /// <summary>
        /// 保存之后
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            //会员卡允许跨单位修改，保存后清缓存
            KCacheManagerFactory.Instance.GetCacheManager("T_CRM_GUESTCARD", this.Context.DBId).ClearRegion();
        }

        /// <summary>
        /// 检查会员卡是否被锁
        /// </summary>
        /// <param name="cardKey">表体会员卡字段Key</param>
        /// <param name="billIds">会员卡标识集合</param>
        /// <param name="showMsg">是否显示提示</param>
        private bool CheckCardIsLocked(string cardKey = "FGuestCardId", List<string> billIds = null, bool showMsg = true)
        {
            bool result = false;
            // A card counts as locked when the service returns any record for these ids under
            // netCtrlCode.
            if (NetWorkCtrlServiceHelper.GetNetworkCtrl(this.Context, billIds, this.netCtrlCode).Count > 0)//网控判断是否已经被锁
            {
                result = true;
                // The field is cleared at once, and again when the user closes the message.
                if (showMsg)
                {
                    this.View.ShowMessage(ResManager.LoadKDString("这张卡正在修改卡信息或被其他单据使用，请等待其他操作完成！", "016028000000574", SubSystemType.PUR), MessageBoxOptions.OK, msgResult => { this.View.Model.SetValue(cardKey, null); });
                    this.View.Model.SetValue(cardKey, null);
                }
            }
            return result;
        }

        /// <summary>
        /// 锁会员卡
        /// </summary>
        /// <param name="billIds">需要锁会员卡标识集合</param>
        /// <param name="cardKey">会员卡字段Key</param>
        private bool LockCard(List<string> billIds, string cardKey = "FGuestCardId")
        {
            bool result = false;//锁是否成功
            // The card field and FOrgId must both hold values here; the card number and
            // organisation id are passed to InsertNetworkCtrl with the ids.
            string cardNo = ((DynamicObject)this.View.Model.GetValue(cardKey))["Number"].ToString();
            long orgID = long.Parse(((DynamicObject)this.View.Model.GetValue(this.orgKey))["Id"].ToString());

            // On failure an error is shown and the field's flag keeps its earlier value. On
            // success the flag is set, so a later release will delete this entry.
            if (!NetWorkCtrlServiceHelper.InsertNetworkCtrl(this.Context, billIds, this.netCtrlCode, orgID, cardNo))
            {
                result = false;
                this.View.ShowErrMessage(ResManager.LoadKDString("锁卡时出错！", "016028000000575", SubSystemType.PUR));
            }
            else
            {
                result = true;
                CurrentCardLockStates[cardKey] = true;
            }

            return result;
        }

        /// <summary>
        /// 解除会员卡锁（含会员卡当前是否锁判断及状态设置）
        /// </summary>
        /// <param name="billIds">需要解锁会员卡标识集合</param>
        /// <param name="cardKey">会员卡字段Key</param>
        private void DealLocateNetworkCtrl(List<string> billIds, string cardKey = "FGuestCardId")
        {
            // Cards this form never locked, such as ones rejected by CheckCardIsLocked, have a
            // false flag, so no delete is sent for them.
            if (CurrentCardLockStates[cardKey])
            {
                if (!NetWorkCtrlServiceHelper.DeleteNetworkCtrl(this.Context, billIds, this.netCtrlCode))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("解除锁卡时出错！", "016028000000576", SubSystemType.PUR));
                    // A failed delete leaves the flag true, so a later release tries the delete
                    // again.
                    return;
                }
                CurrentCardLockStates[cardKey] = false;
            }
        }

    }

}
