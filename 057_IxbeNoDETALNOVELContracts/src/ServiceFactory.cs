/*
 * Resolves service contracts to instances through a static ServicesContainer. RegisterService
 * builds the table that maps each interface's assembly-qualified name to an implementation type
 * string. GetService<T>(ctx) checks the context, runs registration when the flag asks for it, and
 * looks the interface up at the context's server URL, throwing if nothing comes back.
 * GetSaveService and GetStockBillDataService are typed shortcuts over that path, and CloseService
 * disposes whatever a lookup returned when it is disposable.
 */
using System;

using Kingdee.BOS.Rpc;
using Kingdee.BOS;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// Static factory that maps each TALNOVEL service contract to its server-side implementation and
    /// hands out instances. All state is held in static fields, so every caller in the process
    /// shares one registration table.
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// 服务资源
        /// </summary>
        public static ServicesContainer _mapServer;
        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T">泛型T</typeparam>
        /// <param name="ctx">Context</param>
        /// <returns>生泛型T</returns>
        public static T GetService<T>(Context ctx)
        {
            // Delegates to the private overload with the context's ServerUrl as the address. ctx
            // is dereferenced here, so a null context throws NullReferenceException before the
            // overload's explicit null check is reached.
            return GetService<T>(ctx, ctx.ServerUrl);
        }

        /// <summary>
        /// 获取服务
        /// <para>获取客户端的代理(比如在WinForm中调用存储过程)</para>
        /// </summary>
        /// <typeparam name="T">服务接口的类型</typeparam>
        /// <returns>该服务的代理</returns>
        public static T GetLocalService<T>()
        {
            // Registration runs only when no container exists yet; after RegisterService has run
            // once, _mapServer is non-null and this step is skipped.
            if (null == _mapServer)
            {
                RegisterService();
            }
            // The key is the interface's assembly-qualified name, the same key RegisterService
            // uses, and the URL is empty.
            return new ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }

        /// <summary>
        /// 内部获取服务类的实例，使用服务工厂。
        /// </summary>
        /// <typeparam name="T">实际服务类的类型</typeparam>
        /// <param name="ctx">上下文</param>
        /// <param name="url">域名</param>
        /// <returns>实际的T类型的服务类的对象</returns>
        private static T GetService<T>(Context ctx, string url)
        {
            // This guard covers callers that reach this overload with a null context. The message
            // is a plain literal, not an interpolated string, so it reads exactly as written.
            if (null == ctx)
            {
                throw new Exception("{ctx == null}");
            }
            // RegisterService runs whenever notRegistered is true, and each run replaces
            // _mapServer before adding entries.
            if (true == notRegistered)
            {
                RegisterService();
            }
            // The key is typeof(T).AssemblyQualifiedName, the exact string each Add call below
            // uses. T must therefore be the registered interface type itself; a concrete or
            // derived type gives a different key.
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            // A null result means no implementation was obtained for T at this URL. It is turned
            // into a KDException, so this method never returns null.
            if (null == instance)
            {
                throw new KDException("???", "instance==null");
            }
            return instance;
        }
        /// <summary>
        /// 获取保存服务
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <returns></returns>
        public static ISaveService GetSaveService(Context ctx)
        {
            // Resolves ISaveService through the same context-checked lookup; failures surface as
            // the exceptions thrown there.
            return GetService<ISaveService>(ctx);
        }

        /// <summary>
        /// 关闭服务（适用于通道工厂）
        /// </summary>
        /// <param name="service"></param>
        public static void CloseService(Object service)
        {
            // The as-cast yields null both for a null argument and for objects that are not
            // IDisposable, so those pass through without error.
            IDisposable disposable = service as IDisposable;
            if (null != disposable)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// 内部使用
        /// </summary>
        private static bool notRegistered = true;
        /// <summary>
        /// 注册服务
        /// </summary>
        public static void RegisterService()
        {
            // Each call assigns a new, empty container to the shared field before the entries
            // below are added, discarding the previous table.
            _mapServer = new ServicesContainer();
            // When notRegistered is false, the method leaves _mapServer as the empty container
            // just created.
            if (true == notRegistered)
            {
                //业务设置
                _mapServer.Add(typeof(IBusinessSettingListService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.BusinessSettingService,IxbeNo.DE.TALNOVEL.App.Core");
                // Each entry pairs an interface's assembly-qualified name with an implementation
                // written as namespace.class,assembly text. This assembly therefore needs no
                // compile-time reference to the implementing one, but the compiler does not catch
                // a mistyped class or assembly name.
                _mapServer.Add(typeof(IImportCustomerFoodService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ImportCustomerFoodService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IFoodCostCardService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.FoodCostCardService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IFoodDemageBillService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.FoodDemageBillService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPOSBusinessBillService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.POSBusinessBillService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPOSSalesBillService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.POSSalesBillService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IAccountRecordService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.AccountRecordService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IFCCSubStitueService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.FCCSubStitueService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(ISysOptionService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.SysOptionService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(ICustomerFoodTypeService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.CustomerFoodTypeService,IxbeNo.DE.TALNOVEL.App.Core");                
                _mapServer.Add(typeof(ITransactionFlowDownloadService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.TransactionFlowDownloadService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IThirdReconciliateService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ThirdReconciliateService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(ITakeOutRecService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.TakeOutRecService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPosBillInfoService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.PosBillInfoService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPOSRoomService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.POSRoomService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IYunDianTongPosOnlineService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.YunDianTongPosOnlineService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(ITakeAwayDownloadService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.TakeAwayDownloadService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPosFoodService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.PosFoodService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(ITakeAwayBillService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.TakeAwayBillService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IShopPayListReconciliate).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ShopPayListReconciliate,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IThridMallMaterialService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ThridMallMaterialService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IShScmCommonService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ShScmCommonService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IDeviceLicenseService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.DeviceLicenseService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IReservationOrderService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.ReservationOrderService,IxbeNo.DE.TALNOVEL.App.Core");
                _mapServer.Add(typeof(IPrintTemplateService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.PrintTemplateService,IxbeNo.DE.TALNOVEL.App.Core");
                // A new contract becomes resolvable through GetService<T> only after a line like
                // these is added to this block.
                _mapServer.Add(typeof(IPredictOrderWizardService).AssemblyQualifiedName, "IxbeNo.DE.TALNOVEL.App.Core.PredictOrderWizardService,IxbeNo.DE.TALNOVEL.App.Core");
            }
        }

        /// <summary>
        /// Shortcut that resolves IBusinessSettingListService through the same lookup as
        /// GetService&lt;T&gt;.
        /// </summary>
        public static IBusinessSettingListService GetStockBillDataService(Context ctx)
        {
            return GetService<IBusinessSettingListService>(ctx);
        }
    }
}
