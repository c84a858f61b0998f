// Stand-in for the host platform: the query service: a form's header table by the query's filter
// and order, with the query's parameters (as QueryServiceHelper).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformQueryService : IQueryService
    {
        public DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter para, List<SqlParam> paramList = null)
        {
            var result = new DynamicObjectCollection(null);
            foreach (DynamicObject o in BusinessDataServiceHelper.Load(ctx, null, para, paramList == null ? new SqlParam[0] : paramList.ToArray())) result.Add(o);
            return result;
        }
    }
}
