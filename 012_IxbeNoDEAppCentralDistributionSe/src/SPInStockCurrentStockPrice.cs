/*
 * Runs in the operation transaction of production inbound bills and simple production inbound
 * bills. It passes the base class's DoOperationTransaction the names under which each bill carries
 * its org, owner, entry entity, material, units, price, quantity, stock and lot. AppendProperty
 * lists the field keys handed to the base class, and EndOperationTransaction passes the matching
 * property names. When a field is renamed on the bill, both places must change together.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Log;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
	[Description("生产入库单、简单生产入库单：反写即时单价")]
	public class SPInStockCurrentStockPrice : IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AbstractCurrentStockPrice
	{
		/// <summary>
		/// Field keys handed to the base class through this override. Each property name passed in
		/// EndOperationTransaction, such as RealQty or ReferencePrice, corresponds to one of these
		/// keys.
		/// </summary>
		protected override List<string> AppendProperty
		{
			get
			{
				return new List<string>()
				{
					"FMaterialID",  "FLot", "FStockOrgId",  "FOwnerId", "FStockID", "FBaseUnitID", "FLot", "FUnitID", "FRealQty", "FReferencePrice"
				};
			}
		}
		public override void EndOperationTransaction(EndOperationTransactionArgs e)
		{
			var dataEntitys = e.DataEntitys;
			var orgFieldKey = "StockOrgId_ID";
			var ownerFieldKey = "OwnerId";
			var qtyFieldKey = "RealQty";
			var unitFieldKey = "FUnitID";
			var entityKey = "Entity";
			var materialFieldKey = "MaterialID";
			var priceFieldKey = "ReferencePrice";
			var baseUnitFieldKey = "BaseUnitID";
			var stockFieldKey = "StockID";
			var lotFieldKey = "Lot";

			// The base method receives every key as a positional string, so the argument order
			// must match its parameter order exactly; two swapped keys would still compile.
			base.DoOperationTransaction(dataEntitys, orgFieldKey, ownerFieldKey, entityKey, materialFieldKey, unitFieldKey, priceFieldKey, qtyFieldKey, baseUnitFieldKey, stockFieldKey, lotFieldKey);
		}
	}
}
