/*
 * Adds custom steps to a business-flow write-back, and each override first calls the base handler
 * so the default behaviour is kept. BeforeWriteBack checks whether the conversion rule of the
 * current run has one fixed id and stores the result in a field. The later hooks read that field
 * and return early for any other rule. For the matching rule, only the field read gains an extra
 * key; the other hooks do nothing beyond the base call.
 */
using System;
using Kingdee.BOS.Core.BusinessFlow.PlugIn;
using Kingdee.BOS.Core.BusinessFlow.PlugIn.Args;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class ApplyGoodsToReceiptWriteBack : AbstractBusinessFlowServicePlugIn
    {
		/// <summary>
		/// Set at each write-back to whether the rule matches the fixed id, so later hooks on the
		/// same instance follow the rule of the current run.
		/// </summary>
		private bool _thisIsMyRule;//本人添加的字段


        public override void BeforeTrackBusinessFlow(BeforeTrackBusinessFlowEventArgs e)
        {
            base.BeforeTrackBusinessFlow(e);
        }

        public override void BeforeCreateArticulationRow(BeforeCreateArticulationRowEventArgs e)
        {
            base.BeforeCreateArticulationRow(e);
        }

        public override void BeforeWriteBack(BeforeWriteBackEventArgs e)
        {
            base.BeforeWriteBack(e);

            // 此规则是否是本人制定的转换规则,可添加自定义的流程控制
			_thisIsMyRule = false;
			// The comparison uses string.Equals, so it is ordinal and case-sensitive. The flag is
			// reset just before it, so a match from an earlier run does not carry into a run under
			// another rule.
			if(e.Rule.Id.Equals("9d6c923d-7ca7-40bf-9465-8853c9103df9"))
			{
				_thisIsMyRule = true;
			}
        }

        public override void AfterCustomReadFields(AfterCustomReadFieldsEventArgs e)
        {
            base.AfterCustomReadFields(e);

            // 如果要加载其它字段，则可通过e.AddFieldKey()来添加
            if (!_thisIsMyRule) return;

            // MyFieldKey joins the fields read for write-back only when BeforeWriteBack set the
            // flag on this instance, so that hook must have run earlier in the same run.
            e.AddFieldKey("MyFieldKey");
        }

        public override void AfterCommitAmount(AfterCommitAmountEventArgs e)
        {
            base.AfterCommitAmount(e);

            if (!_thisIsMyRule) return;
        }

        public override void BeforeCloseRow(BeforeCloseRowEventArgs e)
        {
            base.BeforeCloseRow(e);

            if (!_thisIsMyRule) return;
        }

        public override void AfterCloseRow(AfterCloseRowEventArgs e)
        {
            base.AfterCloseRow(e);

            if (!_thisIsMyRule) return;
        }

        public override void BeforeCheckHighLimit(BeforeCheckHighLimitEventArgs e)
        {
            base.BeforeCheckHighLimit(e);

            if (!_thisIsMyRule) return;

        }

        public override void AfterCheckHighLimit(AfterCheckHighLimitEventArgs e)
        {
            base.AfterCheckHighLimit(e);

            if (!_thisIsMyRule) return;
        }

        public override void BeforeSaveWriteBackData(BeforeSaveWriteBackDataEventArgs e)
        {
            base.BeforeSaveWriteBackData(e);

            if (!_thisIsMyRule) return;
        }

        public override void AfterSaveWriteBackData(AfterSaveWriteBackDataEventArgs e)
        {
            base.AfterSaveWriteBackData(e);

            if (!_thisIsMyRule) return;
        }

        public override void FinishWriteBack(FinishWriteBackEventArgs e)
        {
            base.FinishWriteBack(e);

        }
    }
}
