/*
 * Hands initial inventory detail rows to the base class's current-unit-price write-back, using
 * SubSTOCKID as the stock and ReferencePrice as the price.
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
    [Description("初始库存更新及时价格服务：审核、反审核时调用, 入库类单据")]
    public class InvInitCurrentStockPrice : AbstractCurrentStockPrice
    {
        protected override System.Collections.Generic.List<string> AppendProperty
        {
            get
            {
                return new List<string>() { "FLot", "FStockOrgId", "FOwnerId", "FSubSTOCKID", "FBaseUnitID", "FLot", "FUnitID", "FQty", "FReferencePrice", "FMaterialID" };
            }
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Property names are passed by position in the same order as the other price plug-ins:
            // organisation, owner, entry entity, material, unit, price, quantity, base unit,
            // stock, lot.
            this.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "InvInitDetail", "MaterialID", "UnitID", "ReferencePrice", "Qty", "BaseUnitID", "SubSTOCKID", "Lot");
        }
    }
}
