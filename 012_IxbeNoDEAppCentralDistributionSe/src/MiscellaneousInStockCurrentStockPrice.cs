/*
 * Updates current-stock prices for miscellaneous in-stock bills. After the transaction, only bills
 * whose StockDirect is "GENERAL" are kept and handed to the inherited DoOperationTransaction
 * together with this bill type's field keys.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 更新即时库存时，单价为零的情况取该物料的当前价格或参考价格
    /// </summary>
    [Description("其他入库单：更新即时库存单价")]
    public class MiscellaneousInStockCurrentStockPrice : AbstractCurrentStockPrice
    {
        /// <summary>
        /// Field keys handed to the base class. They include FStockDirect, which the filter below
        /// reads.
        /// </summary>
        protected override List<string> AppendProperty
        {
            get
            {
                return new List<string>()
                {
                    "FMaterialID","FLot","FStockOrgId","FOwnerID","FStockID","FBaseUnitID","FLot","FStockDirect","FUnitID","FQty","FReferencePrice"
                };
            }
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Bills with any other direction are left out of the price update.
            DynamicObject[] packageEntitys = e.DataEntitys.Where(obj => obj["StockDirect"].ToString() == "GENERAL").ToArray();
            DoOperationTransaction(packageEntitys, "FStockOrgId_ID", "OwnerId", "STK_MISCELLANEOUSENTRY", "MaterialID", "FUnitID", "ReferencePrice", "FQty", "BaseUnitID", "FStockId", "Lot");
        }
    }
}
