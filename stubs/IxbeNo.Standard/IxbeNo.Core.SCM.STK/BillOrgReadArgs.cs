// Stand-in for the platform maker's standard modules: which bills to read organisations for: the
// bill table, its id and organisation columns, the ids and an extra filter.
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.STK
{
    public class BillOrgReadArgs
    {
        public string TableName { get; set; }
        public string IdFieldName { get; set; }
        public string OrgFieldName { get; set; }
        public IEnumerable<long> IdList { get; set; } = new List<long>();
        public string Filter { get; set; }
    }
}
