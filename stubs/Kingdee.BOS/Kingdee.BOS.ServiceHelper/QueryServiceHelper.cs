// Stand-in for the host platform: the query service: reads a form's header table by the query's
// filter and order, through the business data service.
using System;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class QueryServiceHelper
    {
        public static DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter para)
        {
            var result = new DynamicObjectCollection(null);
            foreach (DynamicObject o in BusinessDataServiceHelper.Load(ctx, null, para)) result.Add(o);
            return result;
        }
    }
}
