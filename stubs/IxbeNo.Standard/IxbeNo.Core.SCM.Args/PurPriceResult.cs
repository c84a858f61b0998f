// Stand-in for the platform maker's standard modules: the price found for one row of a purchase
// price lookup (Row is the row's PurPriceArgs.Row): the price list and its entry, the prices and their
// upper and lower limits.
using System;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class PurPriceResult
    {
        public int Row { get; set; }
        public long PriceListId { get; set; }
        public long PriLstEntryId { get; set; }
        public decimal Price { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TaxRate { get; set; }
        public decimal UpperPrice { get; set; }
        public decimal LowerPrice { get; set; }
        public bool IsIncludedTax { get; set; }
    }
}
