// Stand-in for the platform maker's standard modules: one row of an on-hand stock query: a material
// at a stock organisation, and the row number its result carries back.
namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockDetailArg
    {
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long StockOrgId { get; set; }
        public int Row { get; set; }
    }
}
