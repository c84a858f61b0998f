// Stand-in for the host platform: a filter model's filter: the filter description it works on.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterObject
    {
        public FilterMetaData FilterMetaData { get; set; }
    }
}
