namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// The price source of the food cost reports' filter field FPriceSource; the values are those
    /// TalnovelMaterialCommon.GetPriceSource names.
    /// </summary>
    public enum Enu_FPriceSource
    {
        /// <summary>最新入库价</summary>
        InStockPriceInOrderTime = 1,
        /// <summary>最新出库价</summary>
        InStockCostActualCost = 2,
        /// <summary>参考单价</summary>
        RefCost = 3,
        /// <summary>期初加权平均价</summary>
        QCAvgCost = 4
    }
}
