/*
 * Resolves service implementations from a shared static container keyed by each contract's
 * assembly-qualified name. RegisterService builds that container on the first lookup and maps five
 * contracts to type names in the App.Core assembly. Lookups made through a context pass the
 * context's server URL, local lookups pass an empty one, and CloseService disposes an instance.
 */
using Kingdee.BOS;
using System;

namespace IxbeNo.DE.FIN.HS.Contracts
{
    /// <summary>
    /// Maps each contract's assembly-qualified name to an implementation type in
    /// IxbeNo.DE.FIN.HS.App.Core and resolves instances from that map.
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// All lookups share this field. It stays null until RegisterService runs, and because it
        /// is public, outside code can replace it.
        /// </summary>
        public static ServicesContainer _mapServer;

        /// <summary>
        /// 获取某个服务职能的实例
        /// </summary>
        /// <typeparam name="T">服务职能</typeparam>
        /// <returns>服务实例</returns>
        public static T GetService<T>(Context ctx)
        {
            return GetService<T>(ctx, ctx.ServerUrl);
        }
        public static T GetLocalService<T>()
        {
            // Unlike the context path, this lookup passes an empty URL and does not check the
            // result, so a null instance reaches the caller.
            if (_mapServer == null) RegisterService();
            ServicesContainer services = _mapServer;
            return services.GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }
        /// <summary>
        /// 获取某个服务职能的实例
        /// </summary>
        /// <typeparam name="T">服务职能</typeparam>
        /// <returns>服务实例</returns>
        private static T GetService<T>(Context ctx, String url)
        {
            if (ctx == null) throw new Exception("{ctx == null}");
            if (_mapServer == null) RegisterService();
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            // If nothing is registered for T, this throws a KDException instead of returning null.
            if (instance == null) throw new KDException("???", "instance==null");
            return instance;
        }


        /// <summary>
        /// 关闭指定服务
        /// </summary>
        /// <param name="service">服务</param>
        public static void CloseService(object service)
        {
            // A null argument, or an object that does not implement IDisposable, is ignored,
            // because the as cast yields null.
            IDisposable disService = service as IDisposable;
            if (disService != null) disService.Dispose();
        }

        /// <summary>
        /// 注册服务
        /// </summary>
        public static void RegisterService()
        {
            // Each call builds a new container and replaces _mapServer with it, so any mappings
            // added to the previous container are lost.
            ServicesContainer map = new ServicesContainer();
            if (notRegistered)
            {
                map.Add(typeof(IFoodCostHSService).AssemblyQualifiedName, "IxbeNo.DE.FIN.HS.App.Core.FoodCostHSService,IxbeNo.DE.FIN.HS.App.Core");
                map.Add(typeof(IBatchEstimateExpandService).AssemblyQualifiedName, "IxbeNo.DE.FIN.HS.App.Core.BatchEstimateExpandService,IxbeNo.DE.FIN.HS.App.Core");
                map.Add(typeof(IFoodAcctgCheckService).AssemblyQualifiedName, "IxbeNo.DE.FIN.HS.App.Core.FoodAcctgCheckService,IxbeNo.DE.FIN.HS.App.Core");
                map.Add(typeof(IFoodAcctgService).AssemblyQualifiedName, "IxbeNo.DE.FIN.HS.App.Core.FoodCost,IxbeNo.DE.FIN.HS.App.Core");
                map.Add(typeof(ICYHookService).AssemblyQualifiedName, "IxbeNo.DE.FIN.HS.App.Core.CYHookService,IxbeNo.DE.FIN.HS.App.Core");
            }
            _mapServer = map;
        }

        private static bool notRegistered = true;

        /// <summary>
        /// Shortcut for the context-based lookup of IFoodCostHSService, so a missing registration
        /// throws instead of returning null.
        /// </summary>
        public static IFoodCostHSService GetStockBillDataService(Context ctx)
        {
            IFoodCostHSService instance = GetService<IFoodCostHSService>(ctx);
            return instance;
        }
    }
}
