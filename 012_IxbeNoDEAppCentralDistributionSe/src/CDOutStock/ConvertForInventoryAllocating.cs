/*
 * Adds a custom push business service to the conversion's service list. It goes directly before
 * the first action-40 service found at or after the first action-61 service.
 */
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock
{
	// 源实体标识：IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock.ConvertForInventoryAllocating
	/// <summary>
	/// 门店要货申请单、门店要货申请汇总单下推配送出库单实发数量取值设置
	/// </summary>
	[Description("门店要货申请单、门店要货申请汇总单下推配送出库单实发数量取值设置")]
	public class ConvertForInventoryAllocating : AbstractConvertPlugIn
	{

		public override void OnGetConvertBusinessService(ConvertBusinessServiceEventArgs e)
		{
			base.OnGetConvertBusinessService(e);
			FormBusinessService service = new FormBusinessService()
			{
				PushClassName = "IxbeNo.DE.CentralDistribution.App.Core.BusinessService.InventoryAllocating,IxbeNo.DE.CentralDistribution.App.Core"
			};
			int index = e.FormBusinessServices.FindIndex(p => p.ActionId == 61L);
			// If either service is absent, the list is left unchanged.
			if (index < 0)
			{
				return;
			}
			int sumIndex = e.FormBusinessServices.FindIndex(index, p => p.ActionId == 40L);
			if (sumIndex < 0)
			{
				return;
			}
			// Inserting at sumIndex moves the action-40 service one place back, so the new service
			// runs ahead of it.
			e.FormBusinessServices.Insert(sumIndex, service);
		}

	}
}
