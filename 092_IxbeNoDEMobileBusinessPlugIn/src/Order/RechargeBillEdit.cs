/*
 * Drives the recharge bill form: it fills defaults on new bills, keeps dependent fields in step
 * with edits, blocks saving for some account types and reloads after operations that change
 * status. A new bill gets currency, exchange type and rate defaults unless it is a copy. It then
 * gets the receipt account or the receipt organization, depending on whether the pay mode is
 * online. SetAutoReceAccount and SetReceiptOrg each return early for the other kind of pay mode,
 * so at most one of them writes. DataChanged re-runs the same setters when their inputs change,
 * and bills of one fixed bill type are locked after data binding.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Mobile.ServiceHelper;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.Core;
using IxbeNo.SCM.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [HotUpdate]
    [Description("充值单表单插件")]
    public class RechargeBillEdit : AbstractBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // Copies keep the copied currency and rate fields. Every new bill, copied or not,
            // still has its receipt account or receipt organization recomputed.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                if (this.View.OpenParameter.CreateFrom != CreateFrom.CopyData)
                {
                    SetDefault();
                }
                SetAutoReceAccount();
                SetReceiptOrg();
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //如果单据为系统自动产生的充值单生成来源单的
            DynamicObject autoCreateBillType = this.View.Model.GetValue("FBILLTYPEID") as DynamicObject;
            // The bill type is matched on its Id string. A missing type, or any other Id, leaves
            // the bill editable.
            if (autoCreateBillType != null && autoCreateBillType["Id"].ToString() == "5ef041c85af5db")
            {
                //锁定关闭单据（只允许查看）
                this.View.LockBill();
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            Validate(e);
        }

        public void Validate(BeforeSaveEventArgs e)
        {
            StringBuilder sbError = new StringBuilder();

            //验证：充值账户类型 为“信用账户”、“储备账户”时，无法手动充值
            string chargeAccType = this.View.Model.GetValue("FChargeAccType").ToString();
            // The account type is compared as a string code. Only "1" and "4" are rejected; any
            // other code saves.
            if (chargeAccType == "1")
            {//信用账户
                sbError.AppendLine(string.Format("不允许手工充值“信用账户”，请修改[充值账户类型]。"));
            }
            else if (chargeAccType == "4")
            {//储备账户
                sbError.AppendLine(string.Format("不允许手工充值“储备账户”，请修改[充值账户类型]。"));
            }
            if (sbError.Length > 0)
            {
                this.View.ShowErrMessage(sbError.ToString());
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 设置充值类型
        /// </summary>
        private void SetChargeType()
        {
            // Builds the FChargeAccType drop-down from the form enum metadata tables. It reads one
            // fixed enum and a fixed set of its items, skips invalid items and orders them by
            // FSEQ. The items replace the combo's list; a new bill is then set to value "0" and
            // the control is redrawn.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select a.FENUMID,a.FVALUE,b.FCAPTION from T_META_FORMENUMITEM a ");
            sb.AppendLine(" inner join T_META_FORMENUMITEM_L b on a.FENUMID=b.FENUMID ");
            sb.AppendLine(" where a.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' and a.FENUMID in ('20c345e3-fb84-4fee-9084-a0472e3632c5','1a69c6c9-1338-45fe-b2ad-dcda55a7df98','c667bc1f-24ef-4372-9127-515f2c23e36d','788a41bb-559e-4949-af36-c82f636af0ba')");
            sb.AppendLine(" and a.FINVALID='0' ");
            sb.AppendLine(" order by a.FSEQ asc");
            var typeList = DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());

            List<EnumItem> enumItems = new List<EnumItem> { };
            foreach (var type in typeList)
            {
                EnumItem item = new EnumItem();
                item.EnumId = type["FENUMID"].ToString();
                item.Value = type["FVALUE"].ToString();
                item.Caption = new LocaleValue(type["FCAPTION"].ToString());
                enumItems.Add(item);
            }

            // 设置对象字段的实体列表（当控件类型为下拉控件时适用）
            this.View.GetFieldEditor<ComboFieldEditor>("FChargeAccType", -1).SetComboItems(enumItems);

            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.Model.SetValue("FChargeAccType", "0");
            }
            this.View.UpdateView("FChargeAccType");
        }

        /// <summary>
        /// 设置充值收款账户
        /// </summary>
        private void SetAutoReceAccount()
        {
            string payMode = Convert.ToString(this.Model.GetValue("FPayMode"));
            if (string.IsNullOrWhiteSpace(payMode))
            {
                return;
            }
            if (!OnlinePayHelper.IsOnlinePay(payMode))
            {
                return;
            }
            // Only online pay modes reach this point. The account is cleared before the lookups so
            // an old account does not remain after the settle type changes. It stays 0 if the
            // settle type or recharge organization is empty, or if the lookup returns nothing.
            this.View.Model.SetValue("FReceiptAccountId", 0);
            DynamicObject settleType = GetObjectValue("FSettleTypeId");
            if (settleType == null)
            {
                return;
            }
            DynamicObject rechargeOrg = GetObjectValue("FRechargeOrgId");
            if (rechargeOrg == null)
            {
                return;
            }
            DynamicObjectCollection receiptAccounts = RechargeBillServiceHelper.GetHQReceiptAccount(this.Context, Convert.ToInt64(rechargeOrg["Id"]), Convert.ToInt32(settleType["Id"]));
            if (receiptAccounts.Count > 0)
            {
                // When several accounts come back, the first row's FID is used.
                this.View.Model.SetValue("FReceiptAccountId", receiptAccounts[0]["FID"]);
            }
        }

        /// <summary>
        /// 设置扣款存储组织
        /// </summary>
        private void SetReceiptOrg()
        {
            string payMode = Convert.ToString(this.Model.GetValue("FPayMode"));
            if (string.IsNullOrWhiteSpace(payMode))
            {
                return;
            }
            if (OnlinePayHelper.IsOnlinePay(payMode))
            {
                return;
            }
            // This mirrors SetAutoReceAccount for offline pay modes. The organization is cleared
            // first, and it stays 0 when the recharge organization or account type is empty or no
            // store account setting exists.
            this.View.Model.SetValue("FReceiptOrg", 0);
            DynamicObject rechargeOrg = GetObjectValue("FRechargeOrgId");
            if (rechargeOrg == null)
            {
                return;
            }
            string accType = Convert.ToString(this.Model.GetValue("FChargeAccType"));
            if (string.IsNullOrWhiteSpace(accType))
            {
                return;
            }
            // The setting is looked up by recharge organization and account type. Its deduction
            // organization becomes the receipt organization.
            DynamicObject storeAcctSetting = RechargeBillServiceHelper.GetStoreAcctSetting(this.Context, Convert.ToInt32(rechargeOrg["Id"]), accType);
            if (storeAcctSetting != null)
            {
                this.View.Model.SetValue("FReceiptOrg", storeAcctSetting["FAccountDeductionOrgId"]);
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys are upper-cased, so the match ignores case. A settle organization change goes
            // through SetDefault, which resets the currencies and then the rate. Changes to
            // currency, exchange type or date only recompute the rate.
            switch (e.Field.Key.ToUpper())
            {
                case "FSETTLETYPEID":
                    SetAutoReceAccount();
                    break;
                case "FLOCALCURRID":
                case "FEXCHANGETYPEID":
                case "FCURRENCYID":
                case "FDATE":
                    SetExchangeRate();
                    break;
                case "FSETTLEORGID":
                    SetDefault();
                    break;
                case "FCHARGEACCTYPE":
                    SetReceiptOrg();
                    break;
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            switch (e.Operation.Operation.ToUpper())
            {
                case "UPDATETRANSSTATUS":
                    {
                        // On failure the view is left as it is. On success, Refresh reloads the
                        // bill so the status written by the operation is shown.
                        if (!e.OperationResult.IsSuccess)
                        {
                            return;
                        }
                        this.View.Refresh();
                        break;
                    }
                case "AUDIT":
                case "UNAUDIT":
                    {
                        if (e.OperationResult.IsSuccess)
                        {
                            this.View.Refresh();
                        }
                        break;
                    }
            }
        }

        private DynamicObject GetObjectValue(string key)
        {
            // Returns the field's value as a DynamicObject, or null when the field is empty. The
            // cast throws if the field holds another type.
            if (this.View.Model.GetValue(key) != null)
            {
                return (DynamicObject)this.View.Model.GetValue(key);
            }
            return null;
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        private void SetDefault()
        {
            // 充值单默认设置值
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FSettleOrgId", "FExchangeTypeId", "FLocalCurrId", "FCurrencyId", "", "");
            // Fills the currency and exchange type fields based on the settle organization. The
            // rate is then recalculated from them.
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);

            SetExchangeRate();
        }

        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject localCurrObj = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject exchangeTypeObj = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject currencyObj = (DynamicObject)this.View.Model.GetValue("FCurrencyId");
            // If any of the three base data fields is empty, the current rate is left unchanged.
            if (localCurrObj == null || exchangeTypeObj == null || currencyObj == null)
            {
                return;
            }
            int localCurrId = Convert.ToInt32(localCurrObj["Id"]);
            int exchangeTypeId = Convert.ToInt32(exchangeTypeObj["Id"]);
            int currencyId = Convert.ToInt32(currencyObj["Id"]);
            // An empty date becomes DateTime.MinValue, which the next check treats as no date.
            DateTime exChangeDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");
            // When the two currencies are the same, or there is no date, the rate is set to 1 and
            // the service is not called. For example, if the local and bill currency ids are
            // equal, FExchangeRate becomes 1.
            if (localCurrId == currencyId || exChangeDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The same date is passed as both bounds. The result pair holds the rate in Key and
            // its decimal places in Value; Value sets the display scale of the FExchangeRate
            // editor.
            var exchangeRate = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, currencyId, localCurrId, exchangeTypeId, exChangeDate, exChangeDate);
            this.View.Model.SetValue("FExchangeRate", exchangeRate.Key);
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeRate.Value);
        }
    }
}
