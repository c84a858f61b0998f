/*
 * Hands stock count gain entries to the base class's current-unit-price write-back, taking the
 * gained quantity as the quantity and the reference price as the price.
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
    [Description("盘盈单：反写即时单价")]
    public class StkCountGainCurrentStockPrice : AbstractCurrentStockPrice
    {
        protected override System.Collections.Generic.List<string> AppendProperty
        {
            get
            {
                return new List<string>() { "FMaterialID", "FLot", "FStockOrgId", "FOwnerId", "FStockID", "FBaseUnitID", "FLot", "FUnitID", "FGainQty", "FReferencePrice" };
            }
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Entries come from BillEntry, and StockID and Lot identify where the gained stock is
            // held.
            this.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "BillEntry", "MaterialID", "UnitID", "ReferencePrice", "GainQty", "BaseUnitID", "StockID", "Lot");
        }
    }
}
