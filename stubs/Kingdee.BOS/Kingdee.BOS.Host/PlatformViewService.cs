// Stand-in for the host platform: the data view service: loads records by key from the database.
using System;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformViewService : IViewService
    {
        public DynamicObject[] Load(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            return BusinessDataServiceHelper.Load(ctx, pkArray, type);
        }

        public DynamicObject[] Load(Context ctx, string formId, System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.SelectorItemInfo> selector, Kingdee.BOS.Core.Metadata.OQLFilter filter)
        {
            return BusinessDataServiceHelper.Load(ctx, formId, selector, filter);
        }

        public DynamicObject[] LoadFromCache(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            return BusinessDataServiceHelper.LoadFromCache(ctx, pkArray, type);
        }

        public DynamicObject LoadSingle(Context ctx, object pk, DynamicObjectType type)
        {
            return BusinessDataServiceHelper.LoadSingle(ctx, pk, type, null);
        }
    }
}
