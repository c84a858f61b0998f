/*
 * Registers CDPriceListValidator on the price list operation and makes sure the fields it may need
 * are loaded.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core;
using IxbeNo.SCM.Contracts;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using IxbeNo.DE.CentralDistribution.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("配送价目表审核、取消失效校验唯一性")]
    public class CDPriceListOpration : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Requests creating org, effective and expiry dates, store, store default flag and
            // document status, so they are present on the entities the validator receives.
            e.FieldKeys.Add("FCreateOrgId");
            e.FieldKeys.Add("FEFFECTIVEDATE");
            e.FieldKeys.Add("FEXPIRYDATE");
            e.FieldKeys.Add("FSTOREID");
            e.FieldKeys.Add("FSTOREDEFAULT");
            e.FieldKeys.Add("FDocumentStatus");
        }
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            e.Validators.Add(new Validators.CDPriceListValidator());
        }
    }
}
