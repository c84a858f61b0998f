// Stand-in for the host platform: the data rules found for a form (per organisation).
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Permission.Objects
{
    public class DataRuleFilterObject
    {
        public DataRuleFilterObject()
        {
            Detail = new List<DataRuleFilterDetail>();
        }

        public List<DataRuleFilterDetail> Detail { get; private set; }
        public string FilterString { get; set; }
    }
}
