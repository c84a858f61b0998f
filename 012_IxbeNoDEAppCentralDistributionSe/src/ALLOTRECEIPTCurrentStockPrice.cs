/*
 * Hooks a store receipt bill into the shared price recalculation. At the end of the operation
 * transaction it hands DoOperationTransaction the pricing-unit, price and pricing-unit-quantity
 * keys, and it lists the fields to load. SQLFormat is inherited, so Audit runs the inbound MERGE
 * and any other operation runs the outbound one.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 门店收货单入库更新及时价格服务：审核、反审核时调用,入库类单据
    /// </summary>
    [Description("门店收货单入库更新及时价格服务：审核、反审核时调用, 入库类单据")]
    public class ALLOTRECEIPTCurrentStockPrice : AbstractCurrentStockPrice
    {
        /// <summary>
        /// 反写即时单价
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
            // Quantity is read from the pricing-unit quantity field, so the unit conversion runs
            // from the pricing unit to the base unit.
            base.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "InStockEntry", "MaterialID", "PRICEUNITID", "Price", "PRICEUNITQTY", "BaseUnitID", "StockID", "Lot");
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
                "FPRICEUNITID",
                "FPRICEUNITQTY","FPrice"
            };
            }
        }
    }
}
