/*
 * Adds the canteen unit check to the Submit operation. OnPreparePropertys requests the goods,
 * first, second and processing unit fields so the data packages carry them for UnitValidator. The
 * validator is registered on the bill header.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.BD.App.Common.ServicePlugIn.Material.Validator;

namespace IxbeNo.DE.BD.App.Common.ServicePlugIn
{
    public class Submit : AbstractOperationServicePlugIn
    {
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FGoodsUnitID");
            e.FieldKeys.Add("FFirstUnitID");
            e.FieldKeys.Add("FSecondUnitID");
            e.FieldKeys.Add("FProcessUnitID");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            
            UnitValidator unitValidator = new UnitValidator();
            // The comma-wrapped ",Submit," string limits the validator to the Submit timing point.
            unitValidator.TimingPointString = ",Submit,";
            unitValidator.EntityKey = "FBillHead";
            e.Validators.Add(unitValidator);
        }
    }
}
