// Stand-in for the host platform: the list data helper of the client side: the rows a query gives.
using System;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class ListDataServiceHelper
    {
        public static DynamicObjectCollection GetData(Context ctx, string sql)
        {
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
    }
}
