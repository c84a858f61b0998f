// Stand-in for the platform maker's standard modules: a purchase price lookup in named price lists:
// the lists, the bill date and the rows to price.
using System;
using System.Collections.Generic;

namespace IxbeNo.SCM.Contracts
{
    [Serializable]
    public class PriceArgs
    {
        public DateTime BillDate { get; set; }
        public List<long> PriceListIds { get; set; } = new List<long>();
        public List<PriceDetailArg> PriceDetailArg { get; set; } = new List<PriceDetailArg>();
    }
}
