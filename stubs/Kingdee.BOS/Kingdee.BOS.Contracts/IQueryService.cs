// Stand-in for the host platform: the query service: the rows of a form that a query asks for.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface IQueryService
    {
        DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter para, List<SqlParam> paramList = null);
    }
}
