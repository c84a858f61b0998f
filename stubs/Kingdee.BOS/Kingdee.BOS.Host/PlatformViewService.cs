// Stand-in for the host platform: the data view service: loads records by key from the database (a
// form described with entries: whole bills).
using System;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformViewService : IViewService
    {
        /// <summary>The records of the keys; of a form described with entries, its bills as the host's model loads them.</summary>
        public DynamicObject[] Load(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            var info = MetaDataServiceHelper.Load(ctx, type.Name).BusinessInfo;
            if (pkArray == null || !Kingdee.BOS.App.Core.SaveService.HasEntries(info)) return BusinessDataServiceHelper.Load(ctx, pkArray, type);
            return pkArray.Select(pk =>
            {
                var model = new HostFormModel(ctx, info);
                model.LoadBill(pk);
                return model.DataObject;
            }).Where(o => o.DynamicObjectType.Properties.Contains(info.Entrys[0].EntryPkFieldName) && o[info.Entrys[0].EntryPkFieldName] != null).ToArray();
        }

        public DynamicObject[] Load(Context ctx, string formId, System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.SelectorItemInfo> selector, Kingdee.BOS.Core.Metadata.OQLFilter filter)
        {
            return BusinessDataServiceHelper.Load(ctx, formId, selector, filter);
        }

        public DynamicObject[] LoadFromCache(Context ctx, object[] pkArray, DynamicObjectType type)
        {
            return BusinessDataServiceHelper.LoadFromCache(ctx, pkArray, type);
        }

        /// <summary>The record of the key, as Load gives it.</summary>
        public DynamicObject LoadSingle(Context ctx, object pk, DynamicObjectType type)
        {
            return Load(ctx, new[] { pk }, type).FirstOrDefault();
        }
    }
}
