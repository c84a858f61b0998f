// Stand-in for the host platform: the query service: reads a form's header table by the query's
// filter and order, through the business data service.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class QueryServiceHelper
    {
        public static DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter para, List<SqlParam> paramList = null)
        {
            var result = new DynamicObjectCollection(null);
            var all = new List<SqlParam>(para.SqlParams ?? new List<SqlParam>());
            if (paramList != null) all.AddRange(paramList);
            SqlParam[] parameters = all.ToArray();
            foreach (DynamicObject o in BusinessDataServiceHelper.Load(ctx, null, para, parameters)) result.Add(o);
            return result;
        }
    }
}
