// Stand-in for the host platform: the platform's own services (time, data access, work tables,
// queries, metadata), each served here by a plain stand-in class; the maker's modules' services by
// their stand-in classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.App
{
    public static class ServiceHelper
    {
        private static readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>
        {
            { typeof(ITimeService), () => new Kingdee.BOS.Host.PlatformTimeService() },
            { typeof(IScheduleBusinessService), () => new Kingdee.BOS.Host.PlatformScheduleService() },
            { typeof(IMetaDataService), () => new Kingdee.BOS.Host.PlatformMetaDataService() },
            { typeof(IViewService), () => new Kingdee.BOS.Host.PlatformViewService() },
            { typeof(ISMSService), () => new Kingdee.BOS.Host.PlatformMessageService() },
            { typeof(ISetStatusService), () => new Kingdee.BOS.Host.PlatformSetStatusService() },
            { typeof(ISubmitService), () => new Kingdee.BOS.Host.PlatformSubmitService() },
            { typeof(IQueryService), () => new Kingdee.BOS.Host.PlatformQueryService() },
            { typeof(IDBService), () => new Kingdee.BOS.Host.PlatformDBService() },
            { typeof(IDraftService), () => new Kingdee.BOS.App.Core.DraftService() },
            { typeof(ITemporaryTableService), () => new Kingdee.BOS.Host.PlatformTemporaryTableService() },
            { typeof(INetworkCtrlService), () => new Kingdee.BOS.Host.PlatformNetworkCtrlService() },
            { typeof(ISaveService), () => new Kingdee.BOS.App.Core.SaveService() },
            { typeof(ILogService), () => new Kingdee.BOS.App.Core.LogService() },
            { typeof(IDeleteService), () => new Kingdee.BOS.App.Core.DeleteService() },
            { typeof(IListDataService), () => new Kingdee.BOS.Host.PlatformListDataService() },
            { typeof(IPermissionService), () => new Kingdee.BOS.Host.PlatformPermissionService() },
            { typeof(IUserParameterService), () => new Kingdee.BOS.Host.PlatformUserParameterService() },
            { typeof(IConvertService), () => new Kingdee.BOS.Host.PlatformConvertService() },
            { typeof(ISystemParameterService), () => new Kingdee.BOS.Host.PlatformSystemParameterService() },
            { typeof(Kingdee.BOS.Core.DynamicForm.ITaskProgressService), () => new Kingdee.BOS.Host.PlatformTaskProgressService() },
        };

        public static T GetService<T>()
        {
            Func<object> make;
            if (services.TryGetValue(typeof(T), out make))
            {
                return (T)make();
            }
            // A service of the maker's modules is served by the class that implements it in the
            // same stand-in assembly.
            Type impl = typeof(T).Assembly == typeof(ServiceHelper).Assembly ? null
                : typeof(T).Assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            if (impl == null)
            {
                throw new KDException("ServiceHelper", "the host stand-in has no service " + typeof(T).FullName);
            }
            return (T)Activator.CreateInstance(impl);
        }
    }
}
