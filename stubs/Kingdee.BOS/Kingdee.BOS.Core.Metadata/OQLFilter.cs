// Stand-in for the host platform: the filter of an entity query: clauses joined by AND.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class OQLFilter : List<OQLFilterHeadEntityItem>
    {
        public static OQLFilter CreateHeadEntityFilter(string filterString)
        {
            var f = new OQLFilter();
            f.Add(new OQLFilterHeadEntityItem { FilterString = filterString });
            return f;
        }

        public string ToFilterString()
        {
            return string.Join(" AND ", this.Where(x => !string.IsNullOrWhiteSpace(x.FilterString)).Select(x => "(" + x.FilterString + ")"));
        }
    }
}
