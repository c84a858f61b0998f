/*
 * Resolves financial service contracts to instances through one shared static ServicesContainer,
 * which is filled on first use with contract-to-implementation names. Callers get an instance with
 * GetService and hand it back to CloseService when done.
 */
using Kingdee.BOS;
using System;

namespace IxbeNo.DE.FIN.Contracts
{
    /// <summary>
    /// Maps each contract's assembly-qualified name to its implementation in
    /// IxbeNo.DE.FIN.App.Core and resolves instances from that map.
    /// </summary>
    public class ServiceFactory
    {
        public static ServicesContainer _mapServer;
        private static bool notRegistered = true;

        /// <summary>
        /// 获取某个服务职能的实例
        /// </summary>
        public static T GetService<T>(Context ctx)
        {
            return GetService<T>(ctx, ctx.ServerUrl);
        }

        private static T GetService<T>(Context ctx, String url)
        {
            if (ctx == null) throw new Exception("{ctx == null}");
            // The first call fills the map; later calls skip registration because notRegistered is
            // then false.
            if (notRegistered) RegisterService();
            // The lookup key is the contract's assembly-qualified name, the same key
            // RegisterService used, so a contract not added there yields no instance here.
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            if (instance == null) throw new KDException("???", "instance==null");
            return instance;
        }

        /// <summary>
        /// 关闭指定服务
        /// </summary>
        public static void CloseService(object service)
        {
            // Only services that implement IDisposable are released; others are left as they are.
            IDisposable disService = service as IDisposable;
            if (disService != null) disService.Dispose();
        }

        /// <summary>
        /// 注册服务
        /// </summary>
        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();
            if (notRegistered)
            {
                _mapServer.Add(typeof(ICommonService).AssemblyQualifiedName, "IxbeNo.DE.FIN.App.Core.CommonService,IxbeNo.DE.FIN.App.Core");
                _mapServer.Add(typeof(ISettleTypeService).AssemblyQualifiedName, "IxbeNo.DE.FIN.App.Core.SettleTypeService,IxbeNo.DE.FIN.App.Core");
                notRegistered = false;
            }
        }
    }
}
