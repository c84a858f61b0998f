// Stand-in for the host platform: what a query over a form reads: the form's entities and fields
// (its header table and columns).
using System;

namespace Kingdee.BOS.Core.Metadata.QueryElement
{
    public class QueryInfo
    {
        public QueryInfo(BusinessInfo businessInfo)
        {
            BusinessInfo = businessInfo;
        }

        public BusinessInfo BusinessInfo { get; private set; }
    }
}
