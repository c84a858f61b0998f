/*
 * Operation service plug-in that asks the framework to load the sequence, apply-date and store
 * fields of the bill and registers ApplyDaySetValidator, which reads those fields when the
 * operation runs.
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
    [Description("门店订货日排班审核时校验插件")]
    public class ApplyDaySetOparation : AbstractOperationServicePlugIn
    {
        public override void OnPrepareOperationServiceOption(OnPrepareOperationServiceEventArgs e)
        {
            base.OnPrepareOperationServiceOption(e);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FSEQ");
            e.FieldKeys.Add("FAPPLYDate");
            e.FieldKeys.Add("FStore");
        }
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // A new validator instance is added on each run; its checks live in
            // ApplyDaySetValidator.
            e.Validators.Add(new Validators.ApplyDaySetValidator());
        }
    }
}
