// Stand-in for the platform maker's standard modules: one line of an expected quantity query (a
// stock organisation's material, and the stock dimensions it is narrowed by).
using System;

namespace IxbeNo.Core.ExpectQty
{
    public class GetExpectQtyArgs
    {
        public int Row { get; set; }
        public long StockOrgId { get; set; }
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long StockId { get; set; }
        public long StockStatusId { get; set; }
        public long AuxPropId { get; set; }
        public long BomId { get; set; }
        public long UnitId { get; set; }
        public string OwnerTypeId { get; set; }
        public long OwnerId { get; set; }
        public string KeeperTypeId { get; set; }
        public long KeeperId { get; set; }
        public string LotText { get; set; }
        public string ProjectNo { get; set; }
        public string MtoNo { get; set; }
        public DateTime ProductDate { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
