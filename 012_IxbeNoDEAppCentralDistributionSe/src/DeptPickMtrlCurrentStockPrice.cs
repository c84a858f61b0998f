/*
 * Hands direct transfer bill entries to the base class's current-unit-price write-back. It takes
 * the destination stock and destination lot as the stock and lot, and the consign price as the
 * price.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("直接调拨单：反写即时单价")]
    public class DeptPickMtrlCurrentStockPrice : AbstractCurrentStockPrice
    {
        protected override System.Collections.Generic.List<string> AppendProperty
        {
            get
            {
                return new List<string>() { "FMaterialID", "FDestLot", "FStockOrgId", "FOwnerId", "FDestStockId", "FBaseUnitID", "FUnitID", "FQty", "FConsignPrice" };
            }
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Property names are passed by position in the same order as the other price plug-ins:
            // organisation, owner, entry entity, material, unit, price, quantity, base unit,
            // stock, lot.
            this.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "TransferDirectEntry", "MaterialID", "UnitID", "ConsignPrice", "Qty", "BaseUnitID", "DestStockId", "DestLot");
        }
    }
}
