/*
 * Sets defaults and checks input for an advance bill form. When a bill is created the normal way,
 * it fills the local currency and exchange type through DECommon and sets the settle organization
 * from a system parameter. Changing the application org reruns the currency defaults, and changing
 * the customer clears FAgreeId. The FAgreeId lookup is limited to the chosen customer. A zero
 * FAdvAmount is refused, and a save needs an operator whose password passes CheckPassword.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class CRMAdvanceBillEdit : AbstractCYBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            // Defaults are applied only when CreateFrom is Default. Any other creation path keeps
            // the values it arrived with, because this block does not run.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                DECommon.SetDefLocalCurrencyAndExchangeType(this, "FAdvOrgId", string.Empty
                      , "FCurrencyId", null);
                // Runs after the currency defaults. SetOrgIds checks CreateFrom again, so it also
                // does nothing when called for a non-default creation.
                SetOrgIds();
            }
            base.AfterCreateNewData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // The key is upper-cased so it matches the upper-case case labels whatever casing the
            // field key uses.
            string key = e.Field.Key.ToUpper();
            switch (key)
            {
                case "FAPPLICATIONORGID":
                    DECommon.SetDefLocalCurrencyAndExchangeType(this, "FAdvOrgId", string.Empty
                       , "FCurrencyId", null);
                    break;
                case "FCUSTOMERID":
                    // The agreement lookup is filtered by customer (see GetF8Filter), so a
                    // customer change clears FAgreeId. The != compares the two values as object
                    // references.
                    if (e.NewValue != e.OldValue)
                        this.View.Model.SetValue("FAgreeId", "");
                    break;
                default:
                    break;
            }
            base.DataChanged(e);
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            var filter = e.ListFilterParameter.Filter;
            // A true result means the lookup cannot be filtered yet, because no customer is chosen
            // for FAgreeId. The F7 list is then not opened.
            var isError = this.GetF8Filter(e.FieldKey, out filter);
            if (isError)
            {
                e.Cancel = true;
                return;
            }
            if (!string.IsNullOrWhiteSpace(filter))
            {
                // The extra condition is appended as text to whatever filter the list already
                // carries.
                e.ListFilterParameter.Filter += filter;
            }
        }
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            if(e.Key.ToUpperInvariant()=="FADVAMOUNT")
            {
                // Convert.ToDecimal returns 0 for null, so clearing the field is refused just like
                // typing 0. The field keeps its previous value.
                if(Convert.ToDecimal(e.Value)==0)
                {
                    e.Cancel = true;
                }
            }
        }
        
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            
            // The save is cancelled with a message when no operator is set.
            DynamicObject operatorObj = this.View.Model.GetValue("FOperatorId", 0) as DynamicObject;
            if (operatorObj == null)
            {
                this.View.ShowErrMessage("请先选择操作员！");
                e.Cancel = true;
                return;
            }
            // The operator's Id is parsed as a long. A non-numeric Id throws here and stops the
            // save.
            long checkPasswordUser =
                long.Parse(
                    operatorObj["Id"]
                        .ToString());
            // Convert.ToString turns a null FPassWord into an empty string before it is checked
            // against the operator id. A false result cancels the save.
            bool isPasswordWrong = !this.CheckPassword(checkPasswordUser, Convert.ToString(this.View.Model.GetValue("FPassWord")), "密码输入错误，请重新输入！");
            if (isPasswordWrong)
            {
                this.View.ShowErrMessage("密码输入错误，请重新输入！");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns true only when FAgreeId is opened with no customer chosen. Any other field key
        /// returns false and leaves the filter null.
        /// </summary>
        private bool GetF8Filter(string fieldKey, out string filter)
        {
            var isError = false;
            filter = null;
            switch (fieldKey.ToUpperInvariant())
            {
                case "FAGREEID":
                    if (this.View.Model.GetValue("FCustomerId") != null)
                    {
                        // The customer's msterID value picks the guests. For example, 1001 gives
                        // "FGUESTID IN (select FID from T_CRM_GUEST where FMASTERID=1001)".
                        long customerId = Convert.ToInt64((this.View.Model.GetValue("FCustomerId") as DynamicObject)["msterID"]);
                        filter = string.Format("  FGUESTID  IN (select  FID  from T_CRM_GUEST where FMASTERID={0}) ",customerId );
                    }
                    else
                    {
                        this.View.ShowErrMessage("请先选择客户！");
                        isError = true;
                    }
                    break;
            }
            return isError;
        }

        private void SetOrgIds()
        {
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                long currentOrgId = this.Context.CurrentOrganizationInfo.ID;
                string formId = "JALMEREN_CRM_SystemParameter"; 
                DynamicObject settleObj =
                Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(this.Context, currentOrgId,
                    0, formId, "FSettleOrgId", 0) as DynamicObject;
                // If FSettleOrgId is not set in the JALMEREN_CRM_SystemParameter form for the
                // current org, the current org is used. For example, org 100 with no parameter
                // gives FSettleOrgId 100.
                long settleOrgId = settleObj == null ? currentOrgId : Convert.ToInt64(settleObj["Id"]);
                this.View.Model.SetValue("FSettleOrgId", settleOrgId);
            }
        }
    }
}
