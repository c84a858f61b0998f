// Stand-in for the platform maker's standard modules: what the inter-organisation settlement list is
// made from (settlement dates, accounting system and organisation, settlement organisations, which
// transfer directions).
using System;
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.IOS
{
    [Serializable]
    public class CreateBalanceParams
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public long AcctSys { get; set; }
        public long AcctOrg { get; set; }
        public List<long> SettleOrgList { get; set; }
        public bool IsCreatOut { get; set; }
        public bool IsCreatIn { get; set; }
    }
}
