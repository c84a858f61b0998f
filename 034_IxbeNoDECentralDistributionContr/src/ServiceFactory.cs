/*
 * Resolves service contracts to implementation types in the App.Core assembly through a static
 * ServicesContainer. RegisterService fills _mapServer with one entry per contract, keyed by the
 * contract's assembly-qualified name. GetService<T>(ctx) passes ctx.ServerUrl to the private
 * overload, which registers while flagged, looks T up by the same key and throws rather than
 * return null. GetLocalService takes a separate path with its own container and an empty url, and
 * CloseService releases a returned service when it is disposable.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public class ServiceFactory
    {
        /// <summary>
        /// Shared by all callers; RegisterService replaces it with a new container on each call,
        /// before its guarded Add calls run.
        /// </summary>
        public static ServicesContainer _mapServer;
        /// <summary>
        /// Gates both the RegisterService call in GetService and the Add calls inside
        /// RegisterService.
        /// </summary>
        private static bool notRegistered = true;
        public static T GetService<T>(Context ctx)
        {
            // A null ctx fails here while ServerUrl is read, before the overload's own null check
            // is reached.
            return GetService<T>(ctx, ctx.ServerUrl);
        }

        public static T GetLocalService<T>()
        {
            var faceco = typeof(T).AssemblyQualifiedName;
            if (_mapServer==null)
            {
                RegisterService();
            }
            // Resolves from this freshly built container with an empty url, not from _mapServer.
            var container = new ServicesContainer();
            return container.GetService<T>(faceco, "");
        }

        private static T GetService<T>(Context ctx, string url)
        {
            if (ctx == null) throw new Exception("{ctx == null}");
            if (notRegistered) RegisterService();
            // The key is T's assembly-qualified name, matching RegisterService's keys; for
            // example, IStockPlanService resolves to the StockPlanService type string.
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            // A null lookup result becomes a KDException, so this method never returns null.
            if (instance == null)
                throw new KDException("???", "instance==null");
            return instance;
        }

        public static void CloseService(object service)
        {
            // Null and non-disposable objects are ignored, because the as-cast yields null for
            // both.
            var serv = service as IDisposable;
            if (serv != null) serv.Dispose();
        }
        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();
            if (notRegistered)
            {
                // Each entry maps a contract's assembly-qualified name to an implementation
                // written as "Namespace.Type,Assembly"; a new contract needs its own line here, or
                // lookups by its name find no entry.
                _mapServer.Add(typeof(IDistributionService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.DistributionService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IDistributionSumService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.DistributionSumService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IUnitsApplyGoodsService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.UnitsApplyGoodsService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IStockPlanService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.StockPlanService,IxbeNo.DE.CentralDistribution.App.Core");

                _mapServer.Add(typeof(IBillAutoPushService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.BillAutoPushService,IxbeNo.DE.CentralDistribution.App.Core");

                _mapServer.Add(typeof(IDeliveryMethodService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.DeliveryMethodService,IxbeNo.DE.CentralDistribution.App.Core");

                _mapServer.Add(typeof(IUpdateOrgMatlInfoService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.UpdateOrgMatlInfoService,IxbeNo.DE.CentralDistribution.App.Core");

                _mapServer.Add(typeof(IShopAccTypeSortService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.ShopAccTypeSortService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IShopOrderDrawCashService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.ShopOrderDrawCashService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IDepInitService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.DepInitService,IxbeNo.DE.CentralDistribution.App.Core");


                _mapServer.Add(typeof(IMaterialRackService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.MaterialRackService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IValidateCanSaleQtyService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.ValidateCanSaleQtyService,IxbeNo.DE.CentralDistribution.App.Core");
                _mapServer.Add(typeof(IPointExchangeService).AssemblyQualifiedName, @"IxbeNo.DE.CentralDistribution.App.Core.PointExchangeService,IxbeNo.DE.CentralDistribution.App.Core");
                
            }
        }
        /// <summary>
        /// Typed shortcuts exist for only these three contracts; the others are fetched through
        /// GetService&lt;T&gt;.
        /// </summary>
        public static IDistributionService GetDistributionService(Context ctx) { return GetService<IDistributionService>(ctx); }
        public static IDistributionSumService GetDistributionSumService(Context ctx) { return GetService<IDistributionSumService>(ctx); }
        public static IUnitsApplyGoodsService GetUnitsApplyGoodsService(Context ctx) { return GetService<IUnitsApplyGoodsService>(ctx); }
    }
}
