/*
 * Attaches STK_InStock_AbstractValidator to the operation at the bill header, and asks for the
 * stock organisation, finance flag, real quantity, amount and give-away fields to be loaded.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    [Description("采购入库单")]
    public class STK_InStockSubmit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 加载校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            //单据级校验
            STK_InStock_AbstractValidator validator = new STK_InStock_AbstractValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        /// <summary>
        /// These keys make the operation load the fields that the validator reads as properties, so
        /// dropping one leaves that value missing when the check reads it.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FISGENFORIOS");
            e.FieldKeys.Add("FRealQty");
            e.FieldKeys.Add("FAmount");
            e.FieldKeys.Add("FGiveAway");
        }
    }
}
