/*
 * Resolves contract interfaces to implementations through a static Kingdee ServicesContainer.
 * RegisterService fills the shared _mapServer with entries keyed by each interface's
 * assembly-qualified name, each pointing to a type name in the Core assembly. GetService<T> and
 * its typed wrappers check the context, register while notRegistered is set, then look up T using
 * the context's server URL. CloseService disposes what they return.
 */
using System;
using Kingdee.BOS;

namespace IxbeNo.DE.Mobile.Contracts
{
	public class ServiceFactory
	{
		/// <summary>
		/// Guards the registration step in both GetService and RegisterService.
		/// </summary>
		private static bool notRegistered = true;

		public static ServicesContainer _mapServer;

		/// <summary>
		/// Disposes the service only when it implements IDisposable; a null or non-disposable
		/// argument is ignored.
		/// </summary>
		public static void CloseService(object service)
		{
			IDisposable disposable = service as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		/// <summary>
		/// Only makes sure _mapServer exists; T is then resolved from a newly created container
		/// with an empty URL, not from _mapServer.
		/// </summary>
		public static T GetLocalService<T>()
		{
			if (_mapServer == null)
			{
				RegisterService();
			}
			ServicesContainer servicesContainer = new ServicesContainer();
			return servicesContainer.GetService<T>(typeof(T).AssemblyQualifiedName, "");
		}

		public static T GetService<T>(Context ctx)
		{
			return GetService<T>(ctx, ctx.ServerUrl);
		}

		/// <summary>
		/// Throws on a null context and registers mappings while notRegistered is true. It then
		/// looks T up by its assembly-qualified name and the given URL, throwing KDException when
		/// nothing comes back.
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
			T service = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
			if (service == null)
			{
				throw new KDException("???", "instance==null");
			}
			return service;
		}

		/// <summary>
		/// Each call replaces _mapServer with a new container, so any earlier entries are dropped.
		/// Each of the ten mappings names its implementation as "Namespace.Type,Assembly".
		/// </summary>
		public static void RegisterService()
		{
			_mapServer = new ServicesContainer();
			if (notRegistered)
			{
				_mapServer.Add(typeof(IMobileBossService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.MobileBossService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IMobileTurnoverRptService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.MobileTurnoverRptService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IMobileCostRptService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.MobileCostRptService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IMobileProfitRptService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.MobileProfitRptService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(ICommonService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.CommonService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IOrderParamService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.OrderParamService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IHQReceiptAccountService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.HQReceiptAccountService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IRechargeBillService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.RechargeBillService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(IUserDeptMapService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.UserDeptMapService,IxbeNo.DE.App.Mobile.Core");
				_mapServer.Add(typeof(ICreditAccountInitService).AssemblyQualifiedName, "IxbeNo.DE.App.Mobile.Core.CreditAccountInitService,IxbeNo.DE.App.Mobile.Core");
			}
		}

		/// <summary>
		/// Typed shortcuts exist only for these five contracts; the other contracts are obtained
		/// through GetService&lt;T&gt;.
		/// </summary>
		public static ICommonService GetCommonService(Context ctx)
		{
			return GetService<ICommonService>(ctx);
		}

		public static IMobileBossService GetMobileBossService(Context ctx)
		{
			return GetService<IMobileBossService>(ctx);
		}

		public static IMobileTurnoverRptService GetMobileTurnoverRptService(Context ctx)
		{
			return GetService<IMobileTurnoverRptService>(ctx);
		}

		public static IMobileCostRptService GetMobileCostRptService(Context ctx)
		{
			return GetService<IMobileCostRptService>(ctx);
		}

		public static IMobileProfitRptService GetMobileProfitRptService(Context ctx)
		{
			return GetService<IMobileProfitRptService>(ctx);
		}
	}
}
