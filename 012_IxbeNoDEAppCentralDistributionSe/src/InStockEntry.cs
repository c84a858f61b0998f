/*
 * Holds one bill entry after conversion to the base unit; DoOperationTransaction fills it and
 * groups the entries by material, stock org, owner, stock and lot.
 */
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 入库分录：按基本单位折算后的数量与单价
    /// </summary>
    internal class InStockEntry
    {
        public long MaterialId { get; set; }

        public int StockOrgId { get; set; }

        public int StockId { get; set; }

        public int OwnerId { get; set; }

        public int Lot { get; set; }

        public long BaseUnitId { get; set; }

        public decimal BaseUnitPrice { get; set; }

        public decimal BaseUnitQty { get; set; }
    }
}
