/*
 * Adds defaults and save checks to a historical sales data bill. When a new bill is bound without
 * a local currency, the default currency and exchange type are filled through SCMCommon from the
 * bill's organisation, and the exchange rate is then computed from them. SetExchangeRate depends
 * on that order, because it reads the fields the first step sets. On save, the bill type decides
 * which entry collection must have at least one row.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 历史网点销售数据表单插件
    /// </summary>
    [Description("历史网点销售数据表单插件")]
    public class HistorySalesDataEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Runs only for new bills whose local currency is still empty, so an existing or
            // already defaulted bill keeps its values.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW
                && this.View.Model.GetValue("FLOCALCURRID") == null)
            {
                this.SetDefLocalCurrencyAndExchangeType();
                this.SetExchangeRate();
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            var billTypeId = ((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString();
            // Each of the two bill type ids requires its own entry collection: one needs
            // FoodEntity rows and the other needs FEntity rows. Any other bill type saves without
            // an entry check.
            if (billTypeId == "5f328168783209")
            {
                DynamicObjectCollection foodEntity = this.View.Model.DataObject["FoodEntity"] as DynamicObjectCollection;
                if (foodEntity == null || foodEntity.Count <= 0)
                {
                    this.View.ShowErrMessage("食品明细单据体必录！");
                    e.Cancel = true;
                    return;
                }
            }
            else if (billTypeId == "5f3281427831dd")
            {
                DynamicObjectCollection entity = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;
                if (entity == null || entity.Count <= 0)
                {
                    this.View.ShowErrMessage("物料明细单据体必录！");
                    e.Cancel = true;
                }
            }
        }

        private void SetDefLocalCurrencyAndExchangeType()
        {
            // Passes the field keys for the organisation, exchange type, local currency and
            // settlement currency into the argument object. The first argument and the two empty
            // strings are passed as given.
            var args = new GetLocalCurrencyArgs("1", "FOrgId", "FEXCHANGETYPEID", "FLOCALCURRID",
                "FSettleCurrId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
        }

        private void SetExchangeRate()
        {
            var localCurrId = (DynamicObject)this.View.Model.GetValue("FLOCALCURRID");
            var exchangeTypeId = (DynamicObject)this.View.Model.GetValue("FEXCHANGETYPEID");
            var settleCurrId = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            // Without all three currency-related values no rate can be looked up, so FExchangeRate
            // is left untouched.
            if (localCurrId == null || exchangeTypeId == null || settleCurrId == null)
            {
                return;
            }
            var localCurrencyId = Convert.ToInt32(localCurrId["Id"]);
            var exchangeTypeIdValue = Convert.ToInt32(exchangeTypeId["Id"]);
            var settleCurrencyId = Convert.ToInt32(settleCurrId["Id"]);
            var currDate = this.View.Model.GetValue("FCreateDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FCreateDate");
            // When the two currencies are the same, or there is no creation date to look the rate
            // up on, the rate is set to 1.
            if (localCurrencyId == settleCurrencyId || currDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The lookup converts from the settlement currency to the local currency, using the
            // creation date as both range bounds. Key holds the rate and Value the number of
            // decimal places, which then sets the editor's scale so the rate displays with that
            // precision.
            var rateAndDecimal = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context,
                settleCurrencyId, localCurrencyId, exchangeTypeIdValue, currDate, currDate);
            this.View.Model.SetValue("FExchangeRate", rateAndDecimal.Key);
            var exchangeRateField = this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0);
            exchangeRateField.Scale = Convert.ToInt16(rateAndDecimal.Value);
        }
    }
}
