/*
 * Drives the card transfer bill's edit form: it fills card balances when a card is picked,
 * requires passwords before saving, and sets up defaults and toolbar state after data binding.
 * Picking a card runs VerifyPassword, which writes needVerifyPassword; BeforeSave later reads that
 * flag to decide whether the card password is checked along with the operator password. A failed
 * check cancels the save. On a new bill only, the card pick also copies the card's balances and
 * available amounts into the bill. After binding, the local currency and exchange type are
 * defaulted, and split-save is disabled when the form is not adding a new bill.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Kingdee.BOS.App.Data;
using System.Transactions;
using Kingdee.BOS.App;
using HttpParameters = System.Collections.Generic.Dictionary<string, object>;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡转账表单插件")]
    public class CRMAmtTransferEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Starts true, so the card password is checked on save unless a card pick found a matching
        /// stored password; only VerifyPassword changes it, and clearing the card leaves it as it
        /// was.
        /// </summary>
        private bool needVerifyPassword = true;
        /// <summary>
        /// 重写单据保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            //录入人id
            long inputpersonId = Convert.ToInt64((this.View.Model.GetValue("FUserId") as DynamicObject)?["Id"]);
            //录入人DB：操作员密码
            string operatorPassWord = this.View.Model.GetValue("FPassWord", 0) == null ? "" : this.View.Model.GetValue("FPassWord", 0).ToString();
            //会员卡id
            long memberCardId = long.Parse(this.GetPropertyValue(this.View.Model.GetValue("FGuestCardId"), "Id").ToString());
            //会员卡密码
            string memberCardPWD = this.View.Model.GetValue("FCardPwd", 0) == null ? "" : this.View.Model.GetValue("FCardPwd", 0).ToString();
            // The operator password is always checked; with the short-circuit ||, the card check
            // runs only when that passes and needVerifyPassword is still true.
            if (!this.CheckPassword(inputpersonId, operatorPassWord, ResManager.LoadKDString("操作人密码输入错误，请重新输入", "016028000000585", SubSystemType.CRM)) ||
                (needVerifyPassword && !this.CheckPasswordCard(memberCardId, memberCardPWD, ResManager.LoadKDString("会员卡密码验证错误，请重新输入", "016028000000586", SubSystemType.CRM))))
            {
                // Cancelling here stops the save, so the bill is not stored.
                e.Cancel = true;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Runs after base binding so the organization value is already loaded when currency
            // defaults are derived from it.
            this.SetDefLocalCurrencyAndExchangeType();

            //非新增状态时，拆单保存按钮不可用
            TransferBillNotAllowEdit();
        }

        /// <summary>
        /// 非新增状态时，拆单保存按钮不可用
        /// </summary>
        private void TransferBillNotAllowEdit()
        {
            //如果是编辑时
            if (this.View.OpenParameter.Status != OperationStatus.ADDNEW)
            {
                //菜单拆单保存按钮置不可用
                this.View.GetMainBarItem("tbSplitSave").Enabled = false;
            }
        }
        /// <summary>
        /// 当字段变化的时候触发，注意数据项的变化规则
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Upper-casing the key makes the match against the upper-case case label independent
            // of how the field key is cased.
            switch (e.Field.Key.ToUpper())
            {
                case "FGUESTCARDID":
                    // Runs on every change that picks a card, before the new-bill check, so the card password
                    // requirement follows the card in edit mode too.
                    if (this.View.Model.GetValue("FGuestCardId") == null)
                    {
                        // Clearing the card skips both the password decision and the balance fill.
                        break;
                    }
                    VerifyPassword();
                    // Balances are copied only on new bills, so opening an existing bill keeps its
                    // saved amounts.
                    if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                    {
                        // All six card values are parsed before any field is set, so a value that
                        // fails to parse throws before the bill is partly filled.
                        decimal amt = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["fcurrentbalance"].ToString());
                        decimal avaliprincipal = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["FPrincipalBalance"].ToString());
                        decimal presentamt = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["fpresentbalance"].ToString());
                        decimal cardusablescore = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["fusabletotalscore"].ToString());
                        decimal frezre = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["FFreezeReal"].ToString());
                        decimal frezrePresent = decimal.Parse((this.View.Model.GetValue("FGuestCardId") as DynamicObject)["FFreezepresent"].ToString());
                        this.View.Model.SetValue("FAmt", amt);
                        this.View.Model.SetValue("FPresentAmt", presentamt);
                        this.View.Model.SetValue("FCardUsableScore", cardusablescore);
                        // Available principal is the principal balance minus the frozen real
                        // amount, e.g. 500 − 120 = 380; the next line does the same for gifted
                        // balance, e.g. 80 − 30 = 50.
                        this.View.Model.SetValue("FAvaliPrincipal", avaliprincipal- frezre);
                        this.View.Model.SetValue("FAvaliPresent", presentamt - frezrePresent);

                    }
                    break;
            }
        }


        /// <summary>
        /// Decides per selected card whether the card password is needed, by checking whether the
        /// card's stored password equals a fixed value.
        /// </summary>
        private void VerifyPassword()
        {
            //会员卡id
            long guestCardId = long.Parse(this.GetPropertyValue(this.View.Model.GetValue("FGuestCardId"), "Id").ToString());
            //校验会员卡密码
            string sql = string.Format(@"/*dialect*/ select 1 from T_CRM_GUESTCARD where FID={0} and FPASSWORD='d4703f297aedf447c7dd85db46a3d075';", guestCardId);
            // The result is true only when the query finds that card row with the matching
            // password.
            bool tag = DBUtils.ExecuteScalar<bool>(this.Context, sql, false);
            if (tag)
            {
                // Row 0's password field stops being mandatory, so the form lets the bill save
                // without a card password.
                this.View.GetFieldEditor<FieldEditor>("FCardPwd", 0).SetCustomPropertyValue(KeyConst.MUSTINPUT, false);
                needVerifyPassword = false;
            }
            else
            {
                // Without a match, BeforeSave checks the card password again.
                needVerifyPassword = true;
            }
        }

        /// <summary>
        /// 设置本位币币和汇率类型
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            //组织
            var orgInfo = this.View.Model.GetValue("FOrgId");
            // Delegates to the shared helper with the keys of the organization, exchange type and
            // settlement currency fields, so the helper fills the latter two from the
            // organization.
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId", null, 0);
        }



    }
}
