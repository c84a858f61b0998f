/*
 * Resolves service instances by their interface's assembly-qualified name through a static
 * ServicesContainer registry. Requests carry a context whose server URL picks the endpoint, while
 * the local path asks a fresh container with an empty URL. Registration happens lazily on first
 * use and maps the single meal-price contract to its implementation type name.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using System.ServiceModel;
using Kingdee.BOS.Rpc;


namespace IxbeNo.DE.GM.Contracts
{
    public class ServiceFactory
    {
        /// <summary>
        /// Uses the server URL carried by the context as the lookup endpoint.
        /// </summary>
        public static T GetService<T>(Context ctx)
        {
            return GetService<T>(ctx, ctx.ServerUrl);
        }

        public static T GetLocalService<T>()
        {
            if (_mapServer == null)
            {
                RegisterService();
            }

            ServicesContainer container = new ServicesContainer();
            return container.GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }

        /// <summary>
        /// Throws on a null context and registers on the first call. A null lookup result raises
        /// KDException rather than reaching the caller.
        /// </summary>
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

            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);

            if (instance == null)
            {
                throw new KDException("???", "instance==null");
            }

            return instance;
        }

        /// <summary>
        /// Disposes only objects implementing IDisposable; anything else, including null, is
        /// ignored.
        /// </summary>
        public static void CloseService(object service)
        {
            var disposable = service as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Replaces the container on every call, but adds the meal-service mapping only while the
        /// flag is still set.
        /// </summary>
        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();

            if (notRegistered)
            {
                _mapServer.Add(typeof(ICateringMealService).AssemblyQualifiedName, "IxbeNo.DE.GM.App.Core.CateringMealService,IxbeNo.DE.GM.App.Core");//餐食服务
                notRegistered = false;
            }
        }
        public static ServicesContainer _mapServer;
        /// <summary>
        /// Cleared after the first mapping; GetService reads it to decide whether registration is
        /// needed.
        /// </summary>
        private static bool notRegistered = true;
    }
}



namespace IxbeNo.DE.GM.Contracts
{
    /// <summary>
    /// Exposed as a WCF contract, with operation failures declared as ServiceFault.
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ICateringMealService
    {
        /// <summary>
        /// 获取餐食价格
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织Id</param>
        /// <param name="materialId">物料Id</param>
        /// <param name="unitId">单位Id</param>
        /// <returns>餐食价格</returns>
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        decimal GetPrice(Context ctx, long orgId, long materialId, long unitId);
    }
}
