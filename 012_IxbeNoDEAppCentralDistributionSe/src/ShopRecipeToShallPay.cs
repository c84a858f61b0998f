using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Reflection;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
	/// <summary>
	/// 门店收退货下推应付单据转化取默认付款组织插件
	/// </summary>

	[Description("门店收退货下推应付单据转化取默认付款组织插件")]
	public class ShopRecipeToShallPay : AbstractConvertPlugIn
	{
		string SettleOrgIdORM = "SettleOrgID";
		string FSettleOrgId = "FSettleOrgID";
		string FPAYORGID = "FPAYORGID";

		/// <summary>
		/// 转换后
		/// </summary>
		/// <param name="e"></param>
		public override void AfterConvert(AfterConvertEventArgs e)
		{

			var extendedDataEntitys = e.Result.FindByEntityKey("FBillHead");
			var FSettleOrgIDInTarget = e.TargetBusinessInfo.GetField(FSettleOrgId);
			var fPAYORGIDField = e.TargetBusinessInfo.GetField(FPAYORGID) as OrgField;
			// Each header's settlement org is taken, nulls and empties are dropped, and the rest
			// are reduced to their Id values. Distinct compares the Ids, so each org is listed
			// once.
			var settleOrgIdS = extendedDataEntitys.Select(x => x[SettleOrgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();

			// The pay-org field is cast with "as OrgField", so if FPAYORGID is not an org field in
			// the target, reading OrgBizRel here throws.
			DEConvertServiceHelper.SetRelationOrgByOrg(base.Context, extendedDataEntitys, settleOrgIdS, FSettleOrgIDInTarget, fPAYORGIDField, fPAYORGIDField.OrgBizRel);

		}

	}
}
