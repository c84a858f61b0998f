// Stand-in for the platform maker's standard modules: a stock organisation's date range (e.g. from
// its last stock closing to a count's date).
using System;

namespace IxbeNo.Core.SCM.STK
{
    public class OrgDate
    {
        public long OrgId { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
