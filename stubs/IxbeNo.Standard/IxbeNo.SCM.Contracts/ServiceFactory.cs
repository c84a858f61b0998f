// Stand-in for the platform maker's standard modules: the supply chain's service factory.
using System;
using Kingdee.BOS;

namespace IxbeNo.SCM.Contracts
{
    public static class ServiceFactory
    {
        public static ICommonService GetCommonService(Context ctx)
        {
            return new SystemProfileService();
        }

        public static IPriceService GetPriceService(Context ctx)
        {
            return new IxbeNo.SCM.App.Core.PriceService();
        }

        public static IStartStockService GetStartStockService(Context ctx)
        {
            return new SystemProfileService();
        }

        /// <summary>The service in this process.</summary>
        public static T GetLocalService<T>()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }
    }
}
