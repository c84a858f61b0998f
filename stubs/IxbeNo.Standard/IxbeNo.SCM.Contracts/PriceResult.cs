// Stand-in for the platform maker's standard modules: the price found for one row of a lookup in named
// price lists: the prices, the list's own price (DefaultPrice), the limits, the unit priced in, the tax
// rate and the ratio of the price unit to the row's unit.
using System;

namespace IxbeNo.SCM.Contracts
{
    [Serializable]
    public class PriceResult
    {
        public int Row { get; set; }
        public decimal Price { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal DefaultPrice { get; set; }
        public decimal UpperPrice { get; set; }
        public decimal LowerPrice { get; set; }
        public long PriceUnitId { get; set; }
        public decimal TaxRate { get; set; }
        public decimal PriceRatio { get; set; }
    }
}
