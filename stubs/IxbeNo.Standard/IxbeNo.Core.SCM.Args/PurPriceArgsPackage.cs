// Stand-in for the platform maker's standard modules: a purchase price lookup: the price list named
// on the bill's head and the rows to price.
using System;
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class PurPriceArgsPackage
    {
        public PurPriceArgsPackage()
        {
            PriceArgs = new List<PurPriceArgs>();
        }

        public long HeadPriceListId { get; set; }
        public string BusinessType { get; set; }
        public bool IsSumQtyByGroupData { get; set; }
        public List<PurPriceArgs> PriceArgs { get; set; }
    }
}
