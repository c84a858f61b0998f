// Stand-in for the platform maker's standard modules: a stock on hand record as the stock query gives
// it (the product reads its stock organisation).
using System;

namespace IxbeNo.Core.SCM.STK
{
    public class InvQueryRetRecord
    {
        public long StockOrgID { get; set; }
    }
}
