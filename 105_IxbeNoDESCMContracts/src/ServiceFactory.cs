/*
 * Resolves service implementations by contract type. On first use, a shared static
 * ServicesContainer is filled with six mappings from each contract's assembly-qualified name to an
 * implementation class in IxbeNo.DE.SCM.App.Core. GetService then looks the contract up with the
 * context's server URL. Registration is triggered by the notRegistered flag in GetService and by a
 * null _mapServer in GetLocalService. CloseService disposes a service that implements IDisposable.
 */
using System;
using Kingdee.BOS;
namespace IxbeNo.DE.SCM.Contracts
{
	public class ServiceFactory
	{
		/// <summary>
		/// Stays true until RegisterService has added the mappings; GetService reads it to decide
		/// whether to register first.
		/// </summary>
		private static bool notRegistered = true;

		/// <summary>
		/// Public and static, so every caller shares one container.
		/// </summary>
		public static ServicesContainer _mapServer;

		/// <summary>
		/// Passes ctx.ServerUrl as the URL argument of the container lookup.
		/// </summary>
		public static T GetService<T>(Context ctx)
		{
			return ServiceFactory.GetService<T>(ctx, ctx.ServerUrl);
		}

		/// <summary>
		/// Registers only when _mapServer is null, not by the notRegistered flag, then looks T up
		/// with an empty URL.
		/// </summary>
		public static T GetLocalService<T>()
		{
			bool noMapServer = ServiceFactory._mapServer == null;
			if (noMapServer)
			{
				ServiceFactory.RegisterService();
			}
			return new ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, "");
		}

		/// <summary>
		/// Throws on a null ctx and registers on the first call. It throws KDException when the
		/// lookup yields null, so it never returns null.
		/// </summary>
		private static T GetService<T>(Context ctx, string url)
		{
			bool noContext = ctx == null;
			if (noContext)
			{
				throw new Exception("{ctx == null}");
			}
			bool needsRegistration = ServiceFactory.notRegistered;
			if (needsRegistration)
			{
				ServiceFactory.RegisterService();
			}
			// The key is T's assembly-qualified name, the same form of key that RegisterService
			// adds.
			T t = ServiceFactory._mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
			bool noInstance = t == null;
			if (noInstance)
			{
				throw new KDException("???", "instance==null");
			}
			return t;
		}

		public static void CloseService(object service)
		{
			// `as` yields null both for a null service and for a non-disposable one, so both are
			// skipped.
			IDisposable disposable = service as IDisposable;
			bool isDisposable = disposable != null;
			if (isDisposable)
			{
				disposable.Dispose();
			}
		}

		/// <summary>
		/// Creates a new container on every call and adds the type-name,assembly mappings only
		/// while notRegistered is true.
		/// </summary>
		public static void RegisterService()
		{
			ServiceFactory._mapServer = new ServicesContainer();
			bool needsRegistration = ServiceFactory.notRegistered;
			if (needsRegistration)
			{
				ServiceFactory._mapServer.Add(typeof(IStockCountService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.StockCountService,IxbeNo.DE.SCM.App.Core");
				ServiceFactory._mapServer.Add(typeof(ISPMatCustService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.SPMatCustService,IxbeNo.DE.SCM.App.Core");
				ServiceFactory._mapServer.Add(typeof(ISPMatCustLogService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.SPMatCustLogService,IxbeNo.DE.SCM.App.Core");
				ServiceFactory._mapServer.Add(typeof(IKDPayService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.KDPayService,IxbeNo.DE.SCM.App.Core");
				ServiceFactory._mapServer.Add(typeof(IOnlinePayService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.OnlinePayService,IxbeNo.DE.SCM.App.Core");
				ServiceFactory._mapServer.Add(typeof(IStoreOrderPaymentService).AssemblyQualifiedName, "IxbeNo.DE.SCM.App.Core.StoreOrderPaymentService,IxbeNo.DE.SCM.App.Core");
				// Cleared after the adds, so GetService skips registration from then on.
				ServiceFactory.notRegistered = false;
			}
		}
	}
}
