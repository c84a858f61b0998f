// Stand-in for the platform maker's standard modules: what a purchase price list lookup is filtered
// by.
using System;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class PurPriceFilterArgs
    {
        public long SupMasterId { get; set; }
        public long ProviderId { get; set; }
        public long CurrencyId { get; set; }
        public string PriceType { get; set; }
        public string IsIncludedTax { get; set; }
        public DateTime BillDate { get; set; }
    }
}
