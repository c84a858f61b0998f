/*
 * Applies the shared price recalculation to return-type bills with the default unit and quantity
 * keys and the base field list. It swaps the formulas, so Audit takes value out of FDEPRICE and
 * any other operation puts it back.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 退库类单据反写即时单价的插件
    /// </summary>
    [Description("餐饮库存取价服务插件：审核、反审核时调用, 退库类单据")]
    public class CurrentStockOutPrice : AbstractCurrentStockPrice
    {
        /// <summary>
        /// The base class's fields: DoOperationTransaction below reads them under the same keys.
        /// </summary>
        protected override List<string> AppendProperty
        {
            get
            {
                return base.AppendProperty;
            }
        }
        protected override string SQLFormat
        {
            get
            {
                // Reversed from the base: Audit uses the outbound MERGE, and anything else uses
                // the inbound one.
                if (this.FormOperation.Operation == "Audit")
                    return OutSQLFORMAT;

                return InSQLFORMAT;
            }
        }
        /// <summary>
        /// 反写即时单价
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
    
                // These keys equal DoOperationTransaction's defaults.
                base.DoOperationTransaction(e.DataEntitys, "StockOrgId_ID", "OwnerId", "InStockEntry", "MaterialID", "UnitID", "Price", "RealQty", "BaseUnitID", "StockID", "Lot");
        }
    }
}
