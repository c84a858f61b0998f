// Stand-in for the platform maker's standard modules: the price found for one row of a purchase
// price lookup (Row is the row's PurPriceArgs.Row).
using System;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class PurPriceResult
    {
        public int Row { get; set; }
        public long PriceListId { get; set; }
        public decimal Price { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TaxRate { get; set; }
        public bool IsIncludedTax { get; set; }
    }
}
