/*
 * Operation service plugin that loads the number, FCbYunDT and the start and end dates, and
 * attaches a FoodSchemeValidator run on the bill head.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Validation;
using System.ComponentModel;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.BuyTakeSendScheme
{
    [HotUpdate]
    [Description("食品买送方案(校验)服务插件")]
    public class Checkout : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The base method is not called; these four fields are added to the ones loaded for
            // the operation.
            e.FieldKeys.Add("FNumber");
            e.FieldKeys.Add("FCbYunDT");
            e.FieldKeys.Add("FStartDate");
            e.FieldKeys.Add("FEndDate");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            FoodSchemeValidator fdValidator = new FoodSchemeValidator();
            // With the FBillHead key, the validator checks each bill's head data.
            fdValidator.EntityKey = "FBillHead";
            e.Validators.Add(fdValidator);
        }
    }
}
