// Stand-in for the platform maker's standard modules: the on-hand stock of one queried row, in the
// material's base unit (StockQty: the quantity the query asked for; the stand-in keeps base units only) and in
// its secondary unit.
namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockResult
    {
        public int Row { get; set; }
        public decimal StockBaseUnitQty { get; set; }
        public decimal SecUnitQty { get; set; }
        public decimal StockQty { get; set; }
    }
}
