// Stand-in for the host platform: the platform's service factory: platform services, as
// Kingdee.BOS.App.ServiceHelper serves them.
using System;

namespace Kingdee.BOS.Contracts
{
    public static class ServiceFactory
    {
        public static T GetService<T>(Context ctx)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }

        public static IDeleteService GetDeleteService(Context ctx)
        {
            return new Kingdee.BOS.App.Core.DeleteService();
        }
        public static IViewService GetViewService(Context ctx) { return GetService<IViewService>(ctx); }

        public static IPermissionService GetPermissionService(Context ctx)
        {
            return GetService<IPermissionService>(ctx);
        }

        public static void CloseService(object service)
        {
            var d = service as IDisposable;
            if (d != null) d.Dispose();
        }
    }
}
