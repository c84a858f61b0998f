// Stand-in for the platform maker's standard modules: one row of an on-hand stock query: a material
// at a stock organisation (its stock and base unit, its auxiliary property), and the row number its
// result carries back.
namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockDetailArg
    {
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long StockOrgId { get; set; }
        public int Row { get; set; }
        public long UnitId { get; set; }
        public long BaseUnitId { get; set; }
        public long AuxPropId { get; set; }
    }
}
