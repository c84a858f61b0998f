// Stand-in for the platform maker's standard modules: the answer to one line of an expected
// quantity query, in base units.
namespace IxbeNo.Core.ExpectQty
{
    public class GetExpectQtyResult
    {
        public int Row { get; set; }
        public long StockOrgId { get; set; }
        public long MaterialId { get; set; }
        public long StockId { get; set; }
        public long AuxPropId { get; set; }
        public decimal ExpectQty { get; set; }
    }
}
