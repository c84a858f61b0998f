/*
 * Closes out a member card from a bill form. When a new bill is opened normally, or when the
 * organization changes, it fills in the default settlement currency and exchange-rate type. Before
 * a save or split save, it checks the operator password and then the card password, and cancels
 * the click if either check fails. After a successful Audit it re-reads the card's status and
 * balance from T_CRM_GUESTCARD. It stops if the card is already status E or the balance differs;
 * otherwise it saves and sets FDocumentStatus to "C" inside one transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 清帐销卡表单插件
    /// </summary>
    [Description("清帐销卡表单插件")]
    public class CRMSquareUpPinCardEdit : AbstractCYBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterBindData(e);
            // Defaults are filled only when the form was opened the normal way
            // (CreateFrom.Default), so bills created other ways keep the values they arrive with.
            if (View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                SetDefLocalCurrencyAndExchangeType();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased before matching, so a field key such as "FOrgId" matches
            // "FORGID".
            switch (e.Field.Key.ToUpper())
            {
                // Changing the organization fills the settlement currency and exchange-rate type
                // again, because the helper reads them from the FOrgId value.
                case "FORGID":
                    {
                        //org id

                        SetDefLocalCurrencyAndExchangeType();
                        break;
                    }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            // This is set before the base binding runs, so the card status field reads "E" after
            // every bind.
            Model.SetValue("FCardStatus", "E");
            base.AfterBindData(e);
        }

        /// <summary>
        /// 重写bar item事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                // Plain save and split save go through the same password checks.
                case "TBSAVE":
                case "TBSPLITSAVE":
                    {
                        // FUserId must hold a selected object; if it is empty, the `as` cast
                        // yields null and indexing it throws.
                        var userId = long.Parse(((Model.GetValue("FUserId") as Kingdee.BOS.Orm.DataEntity.DynamicObject))["Id"].ToString());
                        // An empty password field is passed on as an empty string, not null.
                        var password = Model.GetValue("FPassWord") == null ? "" : Model.GetValue("FPassWord").ToString();
                        var guestCardId = long.Parse(((Model.GetValue("FGuestCardId") as Kingdee.BOS.Orm.DataEntity.DynamicObject))["Id"].ToString());
                        var guestCardPassWord = Model.GetValue("FGuestCardPassWord") == null ? "" : Model.GetValue("FGuestCardPassWord").ToString();
                        // The || short-circuits, so the card password is checked only after the
                        // operator password passes; either failure sets Cancel and the save does
                        // not run.
                        if (!this.CheckPassword(userId, password, ResManager.LoadKDString("操作人密码输入错误，请重新输入", "016028000000585", SubSystemType.CRM))
                            || !this.CheckPasswordCard(guestCardId, guestCardPassWord, ResManager.LoadKDString("会员卡密码验证错误，请重新输入", "016028000000586", SubSystemType.CRM)))
                        {
                            e.Cancel = true;
                        }
                        break;
                    }
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                    {
                        break;
                    }
            }

        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Card cancellation runs only after an Audit operation has succeeded.
            if (e.ExecuteResult && e.Operation.Operation == "Audit")
            {
                DynamicObject oGuestCard = Model.GetValue("FGuestCardId") as DynamicObject;
                long guestCardId = long.Parse(oGuestCard["Id"].ToString());
                string guestCardNumber = oGuestCard["Number"].ToString();
                try
                {
                    // Status and balance come straight from the database, so changes made to the
                    // card after this bill was loaded are seen here; the id is a long, so it
                    // formats as a plain number.
                    string strSql = string.Format("/*dialect*/select FCURRENTBALANCE,FDOCUMENTSTATUS from T_CRM_GUESTCARD where FID={0};", guestCardId);
                    DynamicObjectCollection collGuestCard = DBUtils.ExecuteDynamicObject(this.Context, strSql);
                    // If no card row is found, the method ends without any message.
                    if (collGuestCard.Count > 0)
                    {
                        DynamicObject oGuestcard = collGuestCard[0];
                        var documentStatus = oGuestcard["FDOCUMENTSTATUS"].ToString();
                        if (documentStatus=="E")
                        {
                            View.ShowErrMessage($"会员卡已是注销状态，不需操作！");
                            return;
                        }
                        decimal balance = Convert.ToDecimal(Model.GetValue("FLastCurrentBalance"));
                        decimal currentBalance = Convert.ToDecimal(oGuestcard["FCURRENTBALANCE"]);
                        // Example: the bill recorded 100.00 but the card now holds 80.00, so the
                        // error is shown and nothing is saved.
                        if (balance != currentBalance)
                        {
                            View.ShowErrMessage($"会员卡账户与当前单据数据不符，请新增或重新选择卡号后再试！");
                            return;
                        }

                        // The save and the status change share one Required scope; if Save throws,
                        // Complete is never reached, the scope rolls back and the catch below
                        // reports the error.
                        using (var scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                        {
                            //只有提交成功才更新会员余额，避免未提交成功又更新了会员卡余额的情况
                            this.View.Model.Save();//提交时保存记录一个清帐销卡时会员卡的余额

                            //更新会员卡状态为已注销
                            Model.SetValue("FDocumentStatus", "C");

                            scope.Complete();
                        }
                        // The success message and toolbar change happen only after the scope has
                        // closed without an exception.
                        View.ShowMessage(string.Format(ResManager.LoadKDString("成功注销会员卡{0}", "016028000000589", SubSystemType.CRM), guestCardNumber));
                        View.UpdateView("FBillHead");
                        // After a card is cancelled, the split-approve button is disabled.
                        View.GetMainBarItem("tbSplitApprove").Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the query, the save or the status change is shown
                    // together with the card number and is not thrown again.
                    View.ShowErrMessage(string.Format(ResManager.LoadKDString("注销会员卡{0}失败:{1}，请联系管理员！", "016028000000590", SubSystemType.CRM), guestCardNumber, ex.Message));
                    return;
                }
            }
        }

        /// <summary>
        /// 设置默认的结算币别ID、结算汇率类型ID
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            var orgId = this.Model.GetValue("FOrgId");
            // Hands the org, exchange-rate type and settlement currency field keys to the shared
            // helper, which fills the last two.
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId");
        }


    }
}
