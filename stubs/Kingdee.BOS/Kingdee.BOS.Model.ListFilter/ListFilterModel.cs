// Stand-in for the host platform: a list's filter model, with the organisations its lookups are
// isolated to.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Model.CommonFilter;

namespace Kingdee.BOS.Model.ListFilter
{
    public class ListFilterModel : CommonFilterModel
    {
        public long IsolationOrgId { get; set; }
        public List<long> IsolationOrgList { get; set; } = new List<long>();
    }
}
