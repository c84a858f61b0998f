/*
 * Extends the outbound-stock conversion so that cost is taken from the sales price. After the base
 * conversion runs, each converted bill's entries get a cost price and cost amount from their price
 * and real quantity, and the bill's finance row receives the totals in both currencies.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 出库单转换--按单价计算成本
    /// </summary>
    public class CDOutStockConvertYH:CDOutStockConvert
    {
        /// <summary>
        /// 转换之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
             base.AfterConvert(e);
            foreach (ExtendedDataEntity extendedDataEntity in BillData)
            {
                SetCost(extendedDataEntity);
            }
        }

        /// <summary>
        /// 设置成本信息
        /// </summary>
        /// <param name="extendedDataEntity"> </param>
        private void SetCost(ExtendedDataEntity extendedDataEntity)
        {
            DynamicObjectCollection entrys = extendedDataEntity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            DynamicObjectCollection Finances = extendedDataEntity["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
            // The first finance row supplies the one exchange rate used for every entry, and it
            // also receives the totals.
            decimal exchangeRate = Convert.ToDecimal(Finances[0]["ExchangeRate"]);
            decimal totalcostamount = 0, totalcostamount_LC = 0;
            foreach (DynamicObject entry in entrys)
            {                
                // 成本价CostPrice
                entry["CostPrice"] = entry["Price"];
                entry["SalCostPrice"] = entry["Price"];               
                // 成本金额CostAmount
                entry["CostAmount"] = Convert.ToDecimal(entry["Price"]) * Convert.ToDecimal(entry["RealQty"]);
                entry["CostAmount_LC"] = Convert.ToDecimal(entry["CostAmount"]) * exchangeRate;
                totalcostamount += Convert.ToDecimal(entry["CostAmount"]);
                totalcostamount_LC += Convert.ToDecimal(entry["CostAmount_LC"]);
            }
            Finances[0]["BilCostlAmount"] = totalcostamount;
            Finances[0]["BillCostAmount_LC"] = totalcostamount_LC;
        }

    }
}
