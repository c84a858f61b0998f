namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 库存参数 FMatCustRadioGroup（材料耗用的出库方式）：1 按库存数量（OnStock），2 按申领数量。
    /// </summary>
    public enum MatCustCostStockType
    {
        OnStock = 1,
        NostTypeMatCustCostStock = 1,
        StockTypeMatCustCostStock = 2
    }
}
