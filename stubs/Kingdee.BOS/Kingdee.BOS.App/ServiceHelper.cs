// Stand-in for the host platform: the platform's own services (time, data access, metadata), each
// served here by a plain stand-in class.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.App
{
    public static class ServiceHelper
    {
        private static readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>
        {
            { typeof(ITimeService), () => new Kingdee.BOS.Host.PlatformTimeService() },
            { typeof(IMetaDataService), () => new Kingdee.BOS.Host.PlatformMetaDataService() },
            { typeof(IViewService), () => new Kingdee.BOS.Host.PlatformViewService() },
            { typeof(ISMSService), () => new Kingdee.BOS.Host.PlatformMessageService() },
            { typeof(ISetStatusService), () => new Kingdee.BOS.Host.PlatformSetStatusService() },
            { typeof(IQueryService), () => new Kingdee.BOS.Host.PlatformQueryService() },
            { typeof(IDBService), () => new Kingdee.BOS.Host.PlatformDBService() },
            { typeof(IDraftService), () => new Kingdee.BOS.App.Core.DraftService() },
            { typeof(ITemporaryTableService), () => new Kingdee.BOS.Host.PlatformTemporaryTableService() },
            { typeof(IPermissionService), () => new Kingdee.BOS.Host.PlatformPermissionService() },
        };

        public static T GetService<T>()
        {
            Func<object> make;
            if (!services.TryGetValue(typeof(T), out make))
            {
                throw new KDException("ServiceHelper", "the host stand-in has no service " + typeof(T).FullName);
            }
            return (T)make();
        }
    }
}
