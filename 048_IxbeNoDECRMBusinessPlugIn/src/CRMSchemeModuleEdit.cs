/*
 * Keeps the settlement currency and exchange type of a scheme template in step with its use
 * organization. A new record opened the default way and each later change to the use organization
 * field both call one helper. That helper passes the organization, exchange type and settlement
 * currency field keys to DECommon.SetDefLocalCurrencyAndExchangeType.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("方案模板表单插件")]
    public class CRMSchemeModuleEdit : AbstractBillPlugIn
    {
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);

            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                this.SetDefLocalCurrencyAndExchangeType();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are upper-cased before matching, so FUseOrgId reaches the FUSEORGID
            // branch.
            switch (e.Field.Key.ToUpper())
            {
                case "FUSEORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
            }
        }

        private void SetDefLocalCurrencyAndExchangeType()
        {
            object id = base.View.Model.GetValue("FUseOrgId");
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FUseOrgId", "FExchangeTypeId", "FSettleCurrId");
        }
    }
}
