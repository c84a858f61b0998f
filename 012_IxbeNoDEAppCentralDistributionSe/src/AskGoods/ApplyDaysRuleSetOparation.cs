/*
 * Operation service plug-in that asks the framework to load the sequence, effective-date,
 * expiry-date and store fields and registers ApplyDaysRuleSetValidator, which reads them during
 * the operation.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 门店配送时间
    /// </summary>
    [Description("门店订货日规则设置审核反禁用时校验插件")]
    public class ApplyDaysRuleSetOparation : AbstractOperationServicePlugIn
    {
        public override void OnPrepareOperationServiceOption(OnPrepareOperationServiceEventArgs e)
        {
            base.OnPrepareOperationServiceOption(e);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys get the fields loaded for the validator; dropping one may leave that
            // value absent from the data entity the validator reads.
            e.FieldKeys.Add("FSEQ");
            e.FieldKeys.Add("FEffectiveDate");
            e.FieldKeys.Add("FExpiryDate");
            e.FieldKeys.Add("FStore");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            e.Validators.Add(new Validators.ApplyDaysRuleSetValidator());
        }
    }
}
