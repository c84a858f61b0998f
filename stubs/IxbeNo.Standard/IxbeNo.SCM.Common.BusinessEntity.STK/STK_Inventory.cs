// Stand-in for the platform maker's standard modules: the inventory (stock on hand) business entity:
// the dimensions a stock row is found by and its quantities.
using System;

namespace IxbeNo.SCM.Common.BusinessEntity.STK
{
    [Serializable]
    public class STK_Inventory
    {
        public long StockOrgId { get; set; }
        public long MaterialId { get; set; }
        public long KeeperId { get; set; }
        public string KeeperTypeId { get; set; }
        public string OwnerTypeId { get; set; }
        public long OwnerId { get; set; }
        public long StockId { get; set; }
        public long StockLocId { get; set; }
        public long StockUnitId { get; set; }
        public long BaseUnitID { get; set; }
        public long AuxPropId { get; set; }
        public long BOMID { get; set; }
        public string LotText { get; set; }
        public string MTONo { get; set; }
        public string ProjectNo { get; set; }
        public DateTime ProduceDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime ExpiryDate { get; set; } = new DateTime(1900, 1, 1);
        public long StockStatusId { get; set; }
        public decimal BaseQty { get; set; }
        public decimal SecQty { get; set; }
        public decimal Qty { get; set; }
    }
}
