// Stand-in for the host platform: the query service, served by QueryServiceHelper (a form's header
// table by the query's filter and order). The stand-in's queries take no SQL parameters.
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
            if (paramList != null && paramList.Count > 0) throw new NotSupportedException("the host stand-in's queries take no SQL parameters");
            return QueryServiceHelper.GetDynamicObjectCollection(ctx, para);
        }
    }
}
