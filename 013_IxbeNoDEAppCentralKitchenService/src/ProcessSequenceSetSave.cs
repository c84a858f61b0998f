/*
 * Attaches a validator to the save operation of the processing sequence setting and loads the
 * material and BOM fields it needs.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    [Description("加工顺序设置保存插件")]
    public class ProcessSequenceSetSave : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // Loads these three fields onto the saved entities so the validator can read them.
            e.FieldKeys.Add("FMaterialID");
            e.FieldKeys.Add("FBOMID");
            e.FieldKeys.Add("FBOMMaterialID");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {

            base.OnAddValidators(e);
            var validator = new ProcessSequenceSetValidator();
            validator.AlwaysValidate = true;
            // Keyed to the bill header, so the validator works on each bill rather than on entry
            // rows.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);

        }


    }
}
