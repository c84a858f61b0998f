/*
 * Keeps the local currency and exchange type of a credit bill in step with its store organization.
 * A new bill opened the default way and each later change to the store organization field both
 * call one helper. That helper passes the store, exchange type and currency field keys to
 * DECommon.SetDefLocalCurrencyAndExchangeType.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("挂账账单单据插件")]
    public class CRMCreditBillEdit : AbstractCYBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterBindData(e);

            // Only bills created with the default CreateFrom value get defaults here; bills
            // created any other way keep the values they arrived with.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                this.SetDefLocalCurrencyAndExchangeType();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FSTOREORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
            }
        }

        private void SetDefLocalCurrencyAndExchangeType()
        {
            object id = base.View.Model.GetValue("FStoreOrgId");
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FStoreOrgId", "FExchangeTypeId", "FCurrencyId");
        }
    }
}
