// Stand-in for the host platform: the data rule of one organisation.
using System;

namespace Kingdee.BOS.Core.Permission.Objects
{
    public class DataRuleFilterDetail
    {
        public long OrgId { get; set; }
        public string DataRuleFilter { get; set; }
    }
}
