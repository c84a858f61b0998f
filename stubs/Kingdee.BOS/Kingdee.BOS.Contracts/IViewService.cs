// Stand-in for the host platform: the data view service, as the platform's service map serves it.
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface IViewService
    {
        DynamicObject[] LoadFromCache(Context ctx, object[] pkArray, DynamicObjectType type);
        DynamicObject LoadSingle(Context ctx, object pk, DynamicObjectType type);
        DynamicObject[] Load(Context ctx, object[] pkArray, DynamicObjectType type);
        DynamicObject[] Load(Context ctx, string formId, System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.SelectorItemInfo> selector, Kingdee.BOS.Core.Metadata.OQLFilter filter);
    }
}
