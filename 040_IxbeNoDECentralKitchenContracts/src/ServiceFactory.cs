/*
 * Hands out central kitchen service instances by mapping each contract's assembly-qualified name
 * to an implementing type name in a ServicesContainer. Callers go through GetService or
 * GetSPPickMtrlService with a context. RegisterService fills the shared _mapServer before the
 * lookup runs. Instances obtained this way can be released with CloseService.
 */
using System;
using Kingdee.BOS;
using System.ServiceModel.Description;

namespace IxbeNo.DE.CentralKitchen.Contracts
{
    public class ServiceFactory
    {
        /// <summary>
        /// Shared by all callers. RegisterService replaces it with a new container each time it
        /// runs.
        /// </summary>
        public static ServicesContainer _mapServer;
        static bool notRegistered = true;
        /// <summary>
        /// 根据上下文环境获取服务代理类的方法
        /// </summary>
        /// <typeparam name="T">T为要生成代理类的服务契约类型</typeparam>
        /// <param name="ctx">上下文环境。例如数据库连接字符串、登录用户ID等</param>
        /// <returns>返回值:类型T的实例，参考ServicesContainer.GetService</returns>
        public static T GetService<T>(Context ctx)
        {
            // Passes the context's server URL as the address for the container lookup.
            return GetService<T>(ctx, ctx.ServerUrl);
        }

        public static T GetLocalService<T>()
        {
            if (_mapServer == null)
            {
                RegisterService();
            }
            ServicesContainer localServiceContainer = new ServicesContainer();

            return localServiceContainer.GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }

        private static T GetService<T>(Context ctx, string url)
        {
            if (ctx == null)
            {
                throw new Exception("{ctx == null}");
            }
            if (notRegistered)
            {
                RegisterService();
            }
            // The key is the contract's assembly-qualified name, matching the keys added in
            // RegisterService.
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            // A missing instance raises KDException here rather than returning null to the caller.
            if (instance == null)
            {
                throw new KDException("???", "instance==null");
            }
            return instance;
        }

        public static void CloseService(object service)
        {
            // Objects that are not IDisposable, including null, pass through without effect.
            IDisposable closeable = service as IDisposable;
            if (closeable != null)
            {
                closeable.Dispose();
            }
        }

        /// <summary>
        /// 注册中央厨房模块
        /// </summary>
        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();

            if (notRegistered)
            {
                // Implementations are named as "Namespace.Type,Assembly" text.
                _mapServer.Add(typeof(ISPPickMtrlService).AssemblyQualifiedName, "IxbeNo.DE.CentralKitchen.App.Core.SPPickMtrlService,IxbeNo.DE.CentralKitchen.App.Core");
                
                //生产订单
                _mapServer.Add(typeof(IMOBillService).AssemblyQualifiedName, "IxbeNo.DE.CentralKitchen.App.Core.MOBillService,IxbeNo.DE.CentralKitchen.App.Core");

                _mapServer.Add(typeof(IElecScaleDataService).AssemblyQualifiedName, "IxbeNo.DE.CentralKitchen.App.Core.ElecScaleDataService,IxbeNo.DE.CentralKitchen.App.Core");
            }
        }

        /// <summary>
        /// 线边领料
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static ISPPickMtrlService GetSPPickMtrlService(Context ctx)
        {
            return GetService<ISPPickMtrlService>(ctx);
        }
    }
}
