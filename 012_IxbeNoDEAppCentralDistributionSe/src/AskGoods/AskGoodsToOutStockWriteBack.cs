/*
 * For one specific route rule and only during a Save operation, every commit after the first is
 * undone: the row's value is subtracted from the source field and the row's value is set to 0.
 * BeforeWriteBack resets the two flags, and AfterCommitAmount reads them.
 */
using System;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.BusinessFlow.PlugIn;
using Kingdee.BOS.Core.BusinessFlow.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
	// 源实体标识：IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods.AskGoodsToOutStockWriteBack
	/// <summary>
	/// 配送出库单保存反写门店要货申请单配送费字段校验插件
	/// </summary>
	[Description("配送出库单保存反写门店要货申请单配送费字段校验插件")]
	public class AskGoodsToOutStockWriteBack : AbstractBusinessFlowServicePlugIn
	{
		private bool _isNeedHandleRule;
		private bool _isFirstWriteBack = true;

		public override void BeforeWriteBack(BeforeWriteBackEventArgs e)
		{
			_isNeedHandleRule = false;
			_isFirstWriteBack = true;
			var routeRuleId = e.Rule.Id.ToString();
			if (routeRuleId.EqualsIgnoreCase("de1dab5b-d44d-45d3-a698-7ebe7e0f0c3f"))
			{
				_isNeedHandleRule = true;
			}
		}

		public override void AfterCommitAmount(AfterCommitAmountEventArgs e)
		{
			base.AfterCommitAmount(e);
			if (_isNeedHandleRule)
			{
				// The first commit after BeforeWriteBack is left as it is; only later commits are
				// reversed.
				if (_isFirstWriteBack) {
					_isFirstWriteBack = false;
					return;
				}
				if (OperationNumber.EqualsIgnoreCase("Save"))
				{
					Field field = e.SourceCommitField;
					decimal minus = (e.WriteBackSourceRow as WSRow<Id>).Val;
					decimal current = Convert.ToDecimal(e.SourceDataObject[field.PropertyName]);
					// Example: a source field of 30 and a row value of 5 give 25, and the row
					// value is then set to 0.
					e.SourceDataObject[field.PropertyName] = current - minus;
					(e.WriteBackSourceRow as WSRow<Id>).Val = 0;
					
				}
			}
		}


	}
}
