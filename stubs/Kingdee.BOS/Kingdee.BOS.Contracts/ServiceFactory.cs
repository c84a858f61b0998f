// Stand-in for the host platform: the platform's service factory: platform services, as
// Kingdee.BOS.App.ServiceHelper serves them.
using System;

namespace Kingdee.BOS.Contracts
{
    public static class ServiceFactory
    {
        public static IConvertService GetConvertService(Context ctx) { return GetService<IConvertService>(ctx); }
        public static ISaveService GetSaveService(Context ctx) { return GetService<ISaveService>(ctx); }
        public static IMetaDataService GetMetaDataService(Context ctx) { return GetService<IMetaDataService>(ctx); }
        public static IListDataService GetListDataService(Context ctx) { return GetService<IListDataService>(ctx); }
        public static IPermissionService GetPermissionService(Context ctx) { return GetService<IPermissionService>(ctx); }
        public static IUserParameterService GetUserParameterService(Context ctx) { return GetService<IUserParameterService>(ctx); }

        public static T GetService<T>(Context ctx)
        {
            // The context is ignored in this stub, and every service comes from ServiceHelper's
            // map; the platform's factory uses the context it is given to reach the service.
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }

        public static IDeleteService GetDeleteService(Context ctx)
        {
            return new Kingdee.BOS.App.Core.DeleteService();
        }
        public static ISystemParameterService GetSystemParameterService(Context ctx) { return GetService<ISystemParameterService>(ctx); }
        public static IViewService GetViewService(Context ctx) { return GetService<IViewService>(ctx); }

        public static ITimeService GetTimeService(Context ctx) { return GetService<ITimeService>(ctx); }
        public static IScheduleBusinessService GetScheduleBusinessService(Context ctx) { return GetService<IScheduleBusinessService>(ctx); }

        public static void CloseService(object service)
        {
            var d = service as IDisposable;
            if (d != null) d.Dispose();
        }
    }
}
