/*
 * Holds a network-control lock on the member card referenced by a bill while the bill is edited,
 * and refuses to take a card that already has a lock record. LockCard takes the lock when a card
 * is bound, chosen, copied or pushed in. DealLocateNetworkCtrl releases it when the card or the
 * bill type changes, when the bill becomes audited, or when the form closes. The _IsLockCard flag
 * records whether this form believes it holds a lock, and every release depends on it. oldCardID
 * carries the card seen at the last toolbar click into AfterCreateNewData, and both lock checks
 * treat any existing record under netCtrlCode as a lock.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Cache;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    // 引用会员卡时锁定该会员卡
    [Description("引用会员卡时锁定该会员卡插件")]
    public class CRMLockCardEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 控制网控类型
        /// </summary>
        string netCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";

        /// <summary>
        /// 是否改变
        /// </summary>
        bool isChenaged = false;

        /// <summary>
        /// 是否下推
        /// </summary>
        bool _IsPush = false;

        /// <summary>
        /// 是否复制
        /// </summary>
        bool _IsCopy = false;

        /// <summary>
        /// 是否锁卡
        /// </summary>
        bool _IsLockCard = false;

        /// <summary>
        /// 会员卡Id老的
        /// </summary>
        int oldCardID = 0;

        /// <summary>
        /// 菜单栏点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Every toolbar click records the card currently on the bill, so that if the click
            // creates a new document, AfterCreateNewData can either keep or release that card's
            // lock.
            DynamicObject guestCard = this.Model.GetValue("FGuestCardId") as DynamicObject;
            if (guestCard != null)
            {
                oldCardID = Convert.ToInt32(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"]);
            }
        }

        /// <summary>
        /// 创建新值后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            // 如果是下推或者是复制的，则需要锁定会员卡
            if (this.View.OpenParameter.CreateFrom != CreateFrom.Default && this.Model.GetValue("FGuestCardId") != null)
            {
                if (this.Model.GetValue("FGuestCardId") != null)
                {
                    List<string> billIds = new List<string>();
                    billIds.Add(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"].ToString());

                    // With showMsg true, a card found locked by another user is cleared from the
                    // field and this form takes no lock. A lock this form already holds on the
                    // same card is kept for the new document.
                    if (_IsLockCard && oldCardID.ToString() == billIds[0])
                    {
                        // Example: the form holds the lock on card 7 and the copy still shows card
                        // 7; the ids match, oldCardID becomes 0 and the release below is skipped,
                        // so the lock carries over.
                        oldCardID = 0;
                    }
                    else if (!CheckCardIsLocked(billIds, true))
                    {
                        LockCard(billIds);
                    }
                }

                // Only Copy is told apart here; every other non-default source is counted as a
                // push.
                if (this.View.OpenParameter.CreateFrom == CreateFrom.Copy)
                {
                    _IsCopy = true;
                }
                else
                {
                    _IsPush = true;
                }

                // isChenaged stays true until the first successful save or draft, which lets
                // BeforeDoOperation mark a pushed bill as modified.
                isChenaged = true;
            }

            // A card recorded at the last toolbar click and not kept above is released here,
            // whatever the source of the new document.
            if (oldCardID != 0)
            {
                List<string> billIds = new List<string>();
                billIds.Add(oldCardID.ToString());
                DealLocateNetworkCtrl(billIds);
                // Resetting stops the same card from being released again on a later creation.
                oldCardID = 0;
            }

            base.AfterCreateNewData(e);
        }

        /// <summary>
        /// 绑定值前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeBindData(EventArgs e)
        {
            if (this.Model.GetValue("FGuestCardId") != null)
            {
                List<string> billIds = new List<string>();
                billIds.Add(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"].ToString());
                // An audited bill (status C) takes no lock. Otherwise a card without any lock
                // record is locked silently; if a record exists, including one this form holds,
                // nothing is done and no message is shown.
                if (this.Model.GetValue("FDocumentStatus").ToString().ToUpper() != "C" &&  !CheckCardIsLocked(billIds, false))
                {
                    LockCard(billIds);
                }
            }

            base.BeforeBindData(e);
        }

        /// <summary>
        /// 在打开F7选择窗口之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // The card picker hides every card that has a journal row with FOPTYPE 'C'.
            if (e.FieldKey.ToUpper() == "FGUESTCARDID")
            {
                e.ListFilterParameter.Filter = " FID NOT IN ( "
                    + " SELECT FGUESTCARDID FROM T_CRM_CARDJOURNALACCOUNT WHERE FOPTYPE = 'C'"
                    + " )";
            }

            base.BeforeF7Select(e);
        }

        /// <summary>
        /// 操作执行前，可以通过e.Cancel=true;终止操作
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // For a pushed bill that has not yet been saved, the model is flagged as changed
            // before each operation.
            if (_IsPush == true && isChenaged == true)
            {
                this.Model.DataChanged = true;
            }
        }

        /// <summary>
        /// 操作执行后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // A successful save or draft clears isChenaged, which ends the forced modified flag
            // for pushed bills.
            if (e.Operation.OperationId == Kingdee.BOS.Core.Metadata.FormElement.FormOperation.Operation_Save ||
                e.Operation.OperationId == Kingdee.BOS.Core.Metadata.FormElement.FormOperation.Operation_Draft)
            {
                if (e.OperationResult.IsSuccess == true)
                {
                    isChenaged = false;
                }
            }

            // Once the bill is audited, a successful audit or save releases the lock, matching
            // BeforeBindData, which takes no lock on a bill in status C.
            if (this.Model.GetValue("FDocumentStatus").ToString() == "C")
            {
                if (e.Operation.OperationId == Kingdee.BOS.Core.Metadata.FormElement.FormOperation.Operation_Audit ||
                    e.Operation.OperationId == Kingdee.BOS.Core.Metadata.FormElement.FormOperation.Operation_Save)
                {
                    if (e.OperationResult.IsSuccess == true && this.Model.GetValue("FGuestCardId") != null)
                    {
                        List<string> billIds = new List<string>();
                        billIds.Add(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"].ToString());
                        DealLocateNetworkCtrl(billIds);
                    }
                }
            }
        }

        public override void AfterDoAction(AfterDoActionEventArgs e)
        {
            base.AfterDoAction(e);
        }

        /// <summary>
        /// 字段值更新前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);

            switch (e.Key.ToUpper())
            {
                // 会员卡
                case "FGUESTCARDID":
                    // The new value may arrive as a card object or as a raw id; both are reduced
                    // to the id string before the lock lookup.
                    if (e.Value != null && e.Value != "")
                    {
                        List<string> billIds = new List<string>();
                        Type v_type = e.Value.GetType();
                        if (v_type.Name == "DynamicObject")
                        {
                            billIds.Add(((DynamicObject)e.Value)["Id"].ToString());
                            // A lock record held by anyone, this form included, blocks the change,
                            // so the card already on the bill cannot be picked again while its
                            // lock stands.
                            if (CheckCardIsLockedNotShowMsg(billIds))
                            {
                                e.Cancel = true;
                                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("这张卡正在修改卡信息或被其他单据使用，请等待其他操作完成！", "016028000000595", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]), new object[0]));
                                return;
                            }
                        }
                        else
                        {
                            billIds.Add(e.Value.ToString());
                            if (CheckCardIsLockedNotShowMsg(billIds))
                            {
                                e.Cancel = true;
                                // The raw-id branch cancels the same way, then goes on to the
                                // break.
                                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("这张卡正在修改卡信息或被其他单据使用，请等待其他操作完成！", "016028000000595", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]), new object[0]));
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 字段修改时
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            switch (e.Field.Key.ToUpper())
            {
                // 会员卡
                case "FGUESTCARDID":
                    // OldValue is turned into a string and used as the card id to release; the
                    // release only acts while _IsLockCard is true.
                    if (e.OldValue != null)
                    {
                        // 解除老的锁卡
                        List<string> oldBillIds = new List<string>();
                        oldBillIds.Add(e.OldValue.ToString());
                        DealLocateNetworkCtrl(oldBillIds);
                    }

                    if (e.NewValue != null && e.NewValue != "")
                    {
                        // 锁定新的会员卡
                        List<string> newBillIds = new List<string>();
                        newBillIds.Add(e.NewValue.ToString());
                        // LockCard reads the card number and org from the model rather than from
                        // newBillIds, so it depends on FGuestCardId already holding the new card
                        // when this event runs.
                        LockCard(newBillIds);
                    }

                    break;
                // Changing the bill type releases the lock on the current card without taking a
                // new one.
                case "FBILLTYPEID":
                    // 单据类型变更时解除会员卡锁定
                    if (this.Model.GetValue("FGuestCardId") != null)
                    {
                        List<string> billIds = new List<string>();
                        billIds.Add(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"].ToString());
                        DealLocateNetworkCtrl(billIds);
                    }

                    break;
            }
        }

        /// <summary>
        /// 页面关闭前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);

            // Closing releases the lock only if this form believes it holds one, and the card
            // released is the one on the bill at closing time.
            if (_IsLockCard && this.Model.GetValue("FGuestCardId") != null)
            {
                List<string> billIds = new List<string>();
                billIds.Add(((DynamicObject)this.Model.GetValue("FGuestCardId"))["Id"].ToString());
                DealLocateNetworkCtrl(billIds);
            }
        }

        /// <summary>
        /// 保存后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // The whole T_CRM_GUESTCARD cache region for this database is cleared, so later reads
            // go back to the database.
            KCacheManagerFactory.Instance.GetCacheManager("T_CRM_GUESTCARD", this.Context.DBId).ClearRegion();
        }

        /// <summary>
        /// 设置默认币别和汇率类型
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            var v_OrgId = this.Model.GetValue("FOrgId");
            // Hands this plug-in and the keys of the org, exchange type and settle currency fields
            // to the shared helper.
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId");
        }

        /// <summary>
        /// 检测这张卡是否已被锁定
        /// </summary>
        private bool CheckCardIsLocked(List<string> billIds, bool showMsg = true)
        {
            bool isLock = false;
            // Any network-control record for these ids under netCtrlCode counts as a lock, whoever
            // created it.
            if (NetWorkCtrlServiceHelper.GetNetworkCtrl(this.Context, billIds, netCtrlCode).Count > 0)
            {
                isLock = true;
                if (showMsg)
                {
                    // The card field is cleared right away, and again when the user confirms the
                    // message.
                    this.View.ShowMessage(ResManager.LoadKDString("这张卡正在修改卡信息或被其他单据使用，请等待其他操作完成！", "016028000000574", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]), MessageBoxOptions.OK, (result) =>
                    {
                        this.Model.SetValue("FGuestCardId", null);
                    }, "");

                    this.Model.SetValue("FGuestCardId", null);
                }
            }
            return isLock;
        }

        /// <summary>
        /// 检测这张卡是否已被锁定
        /// </summary>
        private bool CheckCardIsLockedNotShowMsg(List<string> billIds)
        {
            bool isLock = false;
            // Same lookup as CheckCardIsLocked, but with no message and no change to the field.
            if (NetWorkCtrlServiceHelper.GetNetworkCtrl(this.Context, billIds, netCtrlCode).Count > 0)
            {
                isLock = true;
            }
            return isLock;
        }

        /// <summary>
        /// 锁定会员卡
        /// </summary>
        /// <param name="billIds"></param>
        /// <returns></returns>
        private bool LockCard(List<string> billIds)
        {
            bool opResult = false;
            // The card number and org id come from the model, not from billIds, so FGuestCardId
            // and FOrgId must both be filled before calling; billIds supplies only the ids being
            // locked.
            string VIPCardNo = ((DynamicObject)this.Model.GetValue("FGuestCardId"))["Number"].ToString();
            long OrgId = long.Parse(((DynamicObject)this.Model.GetValue("FOrgId"))["Id"].ToString());
            Logger.Info("CY_LockOn", VIPCardNo);
            // On failure an error is shown and _IsLockCard keeps its previous value; on success it
            // becomes true.
            if (!NetWorkCtrlServiceHelper.InsertNetworkCtrl(this.Context, billIds, netCtrlCode, OrgId, VIPCardNo))
            {
                opResult = false;
                Logger.Info("CY_LockOn1", "锁卡时出错!");
                this.View.ShowErrMessage(ResManager.LoadKDString("锁卡时出错！", "016028000000575", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]));
            }
            else
            {
                opResult = true;
                _IsLockCard = true;
            }
            return opResult;
        }

        /// <summary>
        /// 解除网控
        /// </summary>
        /// <param name="billIds"></param>
        private void DealLocateNetworkCtrl(List<string> billIds)
        {
            // One flag covers every lock this form takes, so a release is tried only while the
            // flag is set, for whichever ids are passed.
            if (_IsLockCard)
            {
                Logger.Info("CY_LockOff", netCtrlCode);
                if (!NetWorkCtrlServiceHelper.DeleteNetworkCtrl(this.Context, billIds, netCtrlCode))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("解除锁卡时出错！", "016028000000576", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]));
                    // After a failed delete the flag stays true, so a later release tries again.
                    return;
                }

                _IsLockCard = false;
            }
        }

        /// <summary>
        /// 操作栏
        /// </summary>
        /// <param name="locked"></param>
        private void LockBarItem(bool locked)
        {
            // Each listed toolbar item is disabled when locked is true and enabled when it is
            // false.
            this.View.GetMainBarItem("tbSplitSave").Enabled = !locked;
            this.View.GetMainBarItem("tbSaveTemp").Enabled = !locked;
            this.View.GetMainBarItem("tbSave").Enabled = !locked;
            this.View.GetMainBarItem("tbSubmit").Enabled = !locked;
            this.View.GetMainBarItem("tbSplitApprove").Enabled = !locked;
            this.View.GetMainBarItem("tbApprove").Enabled = !locked;
            this.View.GetMainBarItem("tbReject").Enabled = !locked;
        }
    }
}
