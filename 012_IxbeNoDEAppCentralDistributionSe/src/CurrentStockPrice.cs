/*
 * Hooks purchase receipts into the shared price recalculation using the pricing-unit, price and
 * pricing-unit-quantity keys, and requests the matching fields. The inherited SQLFormat makes
 * Audit run the inbound MERGE and other operations the outbound one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 采购入库单：反写即时单价
    /// </summary>
    [Description("采购入库单：反写即时单价")]
    public class CurrentStockPrice:AbstractCurrentStockPrice
    {
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {

            // Quantity is read in the pricing unit, so the conversion runs from PriceUnitID to
            // BaseUnitID.
            base.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "InStockEntry", "MaterialID", "PriceUnitID", "Price", "PriceUnitQty", "BaseUnitID", "StockID", "Lot");
        }
        protected override List<string> AppendProperty
        {
            get
            {
                return new List<string>()
            {
                "FBaseUnitPrice",
                "FMaterialID",
                "FLot",
                "FStockOrgId",
                "FOwnerID",
                "FStockID",
                "FBaseUnitID",
                "FLot",
                "FPriceUnitID",
                "FPriceUnitQty","FPrice"
            };
            }
        }
    }
}
