// Stand-in for the host platform: the filter metadata a filter grid is set up with.
using System;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.ServiceHelper
{
    public static class CommonFilterServiceHelper
    {
        public static FilterMetaData GetFilterMetaData(Context ctx, string formId)
        {
            return new FilterMetaData();
        }
    }
}
