// Stand-in for the platform maker's standard modules: one row of an on-hand stock query: a material
// at a stock organisation (its stock and base unit, and the row's other stock dimensions), and the row number its
// result carries back.
using System;

namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockDetailArg
    {
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long StockOrgId { get; set; }
        public int Row { get; set; }
        public string OwnerTypeId { get; set; }
        public long OwnerId { get; set; }
        public string KeeperTypeId { get; set; }
        public long KeeperId { get; set; }
        public long StockId { get; set; }
        public long StockLocId { get; set; }
        public long AuxPropId { get; set; }
        public long StockStatusId { get; set; }
        public long LotId { get; set; }
        public string LotText { get; set; }
        public DateTime ProductDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public long BomId { get; set; }
        public long UnitId { get; set; }
        public long BaseUnitId { get; set; }
    }
}
