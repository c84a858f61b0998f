/*
 * Resolves service interfaces to instances through a ServicesContainer keyed by each interface's
 * assembly-qualified name. RegisterService fills the container with key and type-name pairs, then
 * clears notRegistered, so the pairs are added only once a call has run all of them.
 * GetService<T>(ctx) passes ctx.ServerUrl to a private overload. That overload registers if the
 * flag is still set, looks T up in _mapServer and throws KDException when nothing comes back.
 * GetLocalService<T> looks T up in a fresh container instead. The GetXxxService helpers each
 * forward to GetService<T>(ctx), and CloseService disposes any instance that implements
 * IDisposable.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Contracts.CRM;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// All members are static, so nothing here needs an instance; the state every method shares is
    /// the pair _mapServer and notRegistered.
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// Container built by the latest RegisterService call. The private GetService overload
        /// resolves through it, while GetLocalService only tests it for null to decide whether to
        /// register.
        /// </summary>
        public static ServicesContainer _mapServer;
        /// <summary>
        /// Stays true until every mapping in RegisterService has been added; it guards both those
        /// additions and the registration step in the private GetService overload.
        /// </summary>
        private static bool notRegistered = true;

        public static T GetService<T>(Context ctx)
        {
            // Uses the url the context carries in ServerUrl; registration, lookup and the
            // null-result check all happen in the private overload.
            return GetService<T>(ctx, ctx.ServerUrl);
        }
        public static T GetLocalService<T>()
        {
            // Registration here depends on _mapServer being null, so once any RegisterService call
            // has run, this path no longer registers.
            if (_mapServer == null)
            {
                RegisterService();
            }

            // Looks T up by the same assembly-qualified key, but in a newly created container with
            // an empty url rather than in _mapServer. No null check follows, unlike the private
            // GetService overload, so the lookup's result is returned as is.
            return new ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }
        private static T GetService<T>(Context ctx, string url)
        {
    

            if (ctx == null)
            {
                throw new Exception("{ctx == null}");
            }
            
            // The flag, not _mapServer, decides this, so the first lookup through any typed helper
            // adds the mappings and later lookups go straight to the container.
            if (notRegistered)
            {
                RegisterService();
            }

            // 根据服务器地址创建实例
            T instance = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            
           

            // A null lookup result becomes a KDException, so this overload returns a non-null
            // instance or throws.
            if (instance == null)
            {
                throw new KDException("???", "instance==null");
            }

            return instance;
        }

        public static void CloseService(object service)
        {
            // The as cast gives null both for null and for any service that does not implement
            // IDisposable, so nothing is called for them.
            IDisposable instance = service as IDisposable;
            if (instance != null)
            {
                instance.Dispose();
            }
        }

        /// <summary>
        /// Creates a new container on every call. Containers share the platform's one map, so the
        /// first call's registrations stay, and the flag keeps later calls from adding them again.
        /// </summary>
        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();

            // 避免多次重复性注册
            if (notRegistered)
            {
                // Each entry pairs the key the lookups build, typeof(T).AssemblyQualifiedName,
                // with a type name in "Namespace.Type,Assembly" form. For example, GetBDService
                // calls GetService<IBDService>, whose key typeof(IBDService).AssemblyQualifiedName
                // matches this first entry, and the value names BDService in the
                // IxbeNo.DE.App.Core assembly.
                _mapServer.Add(typeof(IBDService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.BDService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IPriceService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PriceService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ICommonService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CommonService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IPurchaseService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PurchaseService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockInvService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockInvService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockInitService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockInitService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockCloseService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockCloseService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockLockService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockLockService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IQuickReceiveService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.QuickReceiveService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockCountService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockCountService,IxbeNo.DE.App.Core");
                // IBalanceListService, like IClearMachineService and other entries without a typed
                // helper below, is reached through GetService<T>(ctx) directly, so adding an
                // interface needs only an entry here.
                _mapServer.Add(typeof(IBalanceListService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.BalanceListService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ILotRuleCodeSetService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.LotRuleCodeSetService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IOverOrgSettleService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.OverOrgSettleService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ILotService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.LotService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ISaleService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.SaleService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockCheckService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockCheckService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ISettleListService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.SettleListService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IStockBillDataService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.StockBillDataService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IPermissionControlService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PermissionControlService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IClearMachineService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ClearMachineService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IClearMachine_NewService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ClearMachine_NewService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IClearMachine_StaticService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ClearMachineService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IAutoCreateBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.AutoCreateBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IMergeOrSplitBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.MergeOrSplitBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(INetWorkCtrlService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.NetWorkCtrlService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ISchemeService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.SchemeService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IContactService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ContactService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IConvertIntegralService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ConvertIntegralService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IAgreeManageService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.AgreeManageService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ICardJournalService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CardJournalService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IBumpFoodService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.BumpFoodService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ICreditBillChangeBill).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CreditBillChangeBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IAdvanceBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.AdvanceBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IDEConvertService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.DEConvertService,IxbeNo.DE.App.Core");
                // The CRM entries name classes in a CRM sub-namespace, while the assembly part of
                // each value stays IxbeNo.DE.App.Core.
                _mapServer.Add(typeof(ICoupouService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRM.CRMCoupouService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IGuestService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRM.GuestService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IMembershipService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRM.MembershipService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ITransDataService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRM.TransDataService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IMarketingManagementService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRM.MarketingManagementService,IxbeNo.DE.App.Core");
                // The Contracts.CRM qualifier selects the CRM interface for this key, and it maps
                // to a different class name than the plain ICommonService entry above.
                _mapServer.Add(typeof(Contracts.CRM.ICommonService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CRMCommonService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IMobileBillOperationService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.MobileBillOperationService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ISendMessageService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.SendMessageService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IFoodSalesBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.FoodSalesBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IEsimateFoodSalePlanService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.EsimateFoodSalePlanService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IRevenueFinancialService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.RevenueFinancialService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IWeChatOriginalBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.WeChatOriginalBillService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IPayWaterCheckService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PayWaterCheckService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IPosV1Service).AssemblyQualifiedName, "IxbeNo.DE.App.Core.PosV1Service,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IDeletedRecordService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.DeletedRecordService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IMaterialService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.MaterialService,IxbeNo.DE.App.Core");
                // Stock., SpecialService. and Mobile. are namespace-relative names. The key still
                // comes from AssemblyQualifiedName, so it carries the full namespace and matches
                // what GetService<T> builds for the same interface.
                _mapServer.Add(typeof(Stock.IGetStockQtyService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.Stock.GetStockQtyService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(Stock.IStockService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.Stock.StockService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IDateChangeLogEditService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.DateChangeLogEditService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IVeryfyDemoVersionService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.VeryfyDemoVersion.VeryfyDemoVersionService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IBigDataModelService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.BigDataModelService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(SpecialService.IPolicyToMoreEntrysService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.SpecialService.PolicyToMoreEntrysService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(Mobile.IMobileOrderLicenseService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.Mobile.MobileOrderLicenseService,IxbeNo.DE.App.Core");
                // IApiAuthenticationService has no ServiceContract attribute in its declaration,
                // yet it registers the same way, since the Add call uses only the type's name.
                _mapServer.Add(typeof(IApiAuthenticationService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.ApiAuthenticationService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(IRegisterWorkstationService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.RegisterWorkstationService,IxbeNo.DE.App.Core");
                _mapServer.Add(typeof(ICyPermitListService).AssemblyQualifiedName, "IxbeNo.DE.App.Core.CyPermitListService,IxbeNo.DE.App.Core");
                // IFoodsService stands in 099 (IxbeNo.DE.POS.Web), which builds on this part, so its key is
                // written out as its assembly-qualified name; 099's FoodsServiceHelper asks for it.
                _mapServer.Add("IxbeNo.DE.POS.Web.IFoodsService, IxbeNo.DE.POS.Web, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", "IxbeNo.DE.POS.Web.FoodsService,IxbeNo.DE.POS.Web");
                // Set only after every Add above has run. If an Add throws, the flag stays true,
                // and the next GetService or RegisterService call repeats the whole set on a new
                // container.
                notRegistered = false;
            }
        }

        /// <summary>
        /// Like every typed helper below, this forwards to GetService&lt;T&gt;(ctx), so it returns
        /// a non-null instance or throws. Nothing is cached here, so each call repeats the
        /// container lookup.
        /// </summary>
        public static IBDService GetBDService(Context ctx)
        {
            return GetService<IBDService>(ctx);
        }
        public static IPriceService GetPriceService(Context ctx)
        {
            return GetService<IPriceService>(ctx);
        }
        /// <summary>
        /// The plain ICommonService here resolves to the same interface as the first ICommonService
        /// entry, not the CRM one; a CRM caller uses
        /// GetService&lt;Contracts.CRM.ICommonService&gt;(ctx).
        /// </summary>
        public static ICommonService GetCommonService(Context ctx)
        {
            return GetService<ICommonService>(ctx);
        }
        public static IPurchaseService GetPurchaseService(Context ctx)
        {
            return GetService<IPurchaseService>(ctx);
        }
        public static IStockInvService GetStockInvService(Context ctx)
        {
            return GetService<IStockInvService>(ctx);
        }

        public static ISaleService GetSaleService(Context ctx)
        {
            return GetService<ISaleService>(ctx);
        }

        public static IStockInitService GetStockInitService(Context ctx)
        {
            return GetService<IStockInitService>(ctx);
        }

        public static IStockCloseService GetStockCloseService(Context ctx)
        {
            return GetService<IStockCloseService>(ctx);
        }

        public static IStockLockService GetStockLockService(Context ctx)
        {
            return GetService<IStockLockService>(ctx);
        }
        public static IQuickReceiveService GetQuickReceiveService(Context ctx)
        {
            return GetService<IQuickReceiveService>(ctx);
        }
        public static IStockCountService GetStockCountService(Context ctx)
        {
            return GetService<IStockCountService>(ctx);
        }

        public static ILotRuleCodeSetService GetLotRuleCodeService(Context ctx)
        {
            return GetService<ILotRuleCodeSetService>(ctx);
        }
        public static IOverOrgSettleService GetOverOrgSettleServiceService(Context ctx)
        {
            return GetService<IOverOrgSettleService>(ctx);
        }

        public static ILotService GetLotService(Context ctx)
        {
            return GetService<ILotService>(ctx);
        }

        public static IStockCheckService GetStockCheckService(Context ctx)
        {
            return GetService<IStockCheckService>(ctx);
        }

        public static IStockBillDataService GetStockBillDataService(Context ctx)
        {
            return GetService<IStockBillDataService>(ctx);
        }

        public static INetWorkCtrlService GetNetworkCtrlService(Context ctx)
        {
            return GetService<INetWorkCtrlService>(ctx);
        }

        public static ISchemeService GetSchemeService(Context ctx)
        {
            return GetService<ISchemeService>(ctx);
        }

        /// <summary>
        /// Instances from these helpers can be handed to CloseService afterwards, which disposes
        /// them when they implement IDisposable and does nothing otherwise.
        /// </summary>
        public static IConvertIntegralService GetConvertIntegralService(Context ctx)
        {
            return GetService<IConvertIntegralService>(ctx);
        }
    }
}
