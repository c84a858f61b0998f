/*
 * Registers PUR_PurchaseOrder_AbstractValidator on the operation and asks for the organisation,
 * give-away, quantity and amount fields that the validator reads to be loaded.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    [Description("采购订单")]
    public class PUR_PurchaseOrderSubmit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 加载校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            //单据级校验
            PUR_PurchaseOrder_AbstractValidator validator = new PUR_PurchaseOrder_AbstractValidator();
            validator.AlwaysValidate = true;
            // With the header as the entity key, each data entity the validator receives is a
            // whole bill, and the validator walks that bill's POOrderEntry rows itself.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FPurchaseOrgId");
            e.FieldKeys.Add("FGiveAway");
            e.FieldKeys.Add("FQty");
            e.FieldKeys.Add("FEntryAmount");
        }
    }
}
