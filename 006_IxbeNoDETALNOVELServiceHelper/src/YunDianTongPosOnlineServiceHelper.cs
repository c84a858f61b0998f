/*
 * Static facade over IYunDianTongPosOnlineService. Every method obtains a service instance for the
 * caller's Context from ServiceFactory, forwards its arguments untouched to the same-named service
 * method, and closes the instance in a finally block before returning the service's result. Most
 * methods share one shape: selected ids, an access token and a PlatformAccessParamInfo go in, a
 * ref message comes back that the service can overwrite, and the result is a bool or an int. The
 * two token getters return a string instead. Nothing is cached, so each call opens and closes its
 * own service instance.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.Contracts;
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
	public class YunDianTongPosOnlineServiceHelper
	{
		/// <summary>
		/// Because message is passed by ref, it aliases the caller's variable, so anything the
		/// service writes there is visible to the caller, including writes made before an
		/// exception.
		/// </summary>
		public static string GetPortalToken(Kingdee.BOS.Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			// An instance is requested on every call; the class has no field that keeps one
			// between calls.
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			string portalToken;
			try
			{
				portalToken = service.GetPortalToken(ctx, platformAccessParamInfo, ref message);
			}
			finally
			{
				// Runs whether or not the service call threw, so the instance opened above is
				// released before either the token or the exception leaves the method.
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return portalToken;
		}
		/// <summary>
		/// Same flow as GetPortalToken but forwards to GetBasePortalToken; both take identical
		/// parameters, so a caller can switch between them without other changes.
		/// </summary>
		public static string GetBasePortalToken(Kingdee.BOS.Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			string basePortalToken;
			try
			{
				basePortalToken = service.GetBasePortalToken(ctx, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return basePortalToken;
		}
		/// <summary>
		/// The only method here with neither a ref message nor a PlatformAccessParamInfo:
		/// companyInfo and url go straight to the service, and the caller learns the outcome only
		/// from the bool or an exception.
		/// </summary>
		public static bool PostCompanyInfoToLocalPos(Kingdee.BOS.Context ctx, string companyInfo, string url)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostCompanyInfoToLocalPos(ctx, companyInfo, url);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// selectIds is the caller's own array, not a copy, and accessToken is forwarded as given;
		/// this wrapper does not check either for null or empty.
		/// </summary>
		public static bool PostUserToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				// result is assigned only if the service returns normally; on a throw the finally
				// still runs and no value reaches the caller.
				result = service.PostUserToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Takes the same arguments as PostUserToPosOnLine and differs only in the service method
		/// it forwards to.
		/// </summary>
		public static bool PostUserToPortal(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostUserToPortal(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// The one method that also carries a CRMAccessParamInfo, which is passed to the service
		/// right after platformAccessParamInfo, in the same order as here.
		/// </summary>
		public static bool PostShopToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, CRMAccessParamInfo crmAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostShopToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, crmAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards the ids, token, platform parameters and ref message to PostFoodKindToPosOnLine
		/// and returns its bool untouched.
		/// </summary>
		public static bool PostFoodKindToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostFoodKindToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Returns an int rather than a bool; the wrapper passes the service's number through
		/// without reading it, so any meaning of particular values is defined by the service.
		/// </summary>
		public static int PostKindPrintToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostKindPrintToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Bool-returning forward of PostFoodToPosOnLine; message can carry text written by the
		/// service whether the result is true or false.
		/// </summary>
		public static bool PostFoodToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostFoodToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Another int-returning forward; as with PostKindPrintToPosOnLine, nothing here turns the
		/// number into success or failure, so callers must interpret it themselves.
		/// </summary>
		public static int PostFoodFeelToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostFoodFeelToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostFoodCombineToPosOnLine and returns its int result as is.
		/// </summary>
		public static int PostFoodCombineToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostFoodCombineToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Same shape as the other int-returning food methods, forwarding to
		/// PostFoodPrintToPosOnLine.
		/// </summary>
		public static int PostFoodPrintToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostFoodPrintToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Adds printType, which is passed to the service between platformAccessParamInfo and
		/// message; it is forwarded as given, with no check here on its value.
		/// </summary>
		public static int PostPrintServerToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, string printType, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostPrintServerToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, printType, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Bool variant for food groups; PostFoodGroupFoodToPosOnLine below forwards the same
		/// argument list but returns an int.
		/// </summary>
		public static bool PostFoodGroupToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostFoodGroupToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Returns the service's int unchanged; compare PostFoodGroupToPosOnLine above, which
		/// returns a bool for the same inputs.
		/// </summary>
		public static int PostFoodGroupFoodToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			int result;
			try
			{
				result = service.PostFoodGroupFoodToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to the service method of the same name with the usual ids, token, platform
		/// parameters and ref message.
		/// </summary>
		public static bool PostBlncToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostBlncToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// The close happens in the finally below, so a throw from PostTakeawaySettleToPosOnLine
		/// still releases the instance before the exception reaches the caller.
		/// </summary>
		public static bool PostTakeawaySettleToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostTakeawaySettleToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// The selected ids go to PostRoleToPosOnLine; this helper keeps no record of which ids
		/// were sent.
		/// </summary>
		public static bool PostRoleToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostRoleToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Takes userIds where its neighbours take selectIds; the array is forwarded in the same
		/// position, so only the parameter name differs.
		/// </summary>
		public static bool PostUserRoleMapToPosOnLine(Kingdee.BOS.Context ctx, int[] userIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostUserRoleMapToPosOnLine(ctx, userIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostPurposeToPosOnLine; every argument, including the ref message, reaches
		/// the service unchanged.
		/// </summary>
		public static bool PostPurposeToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostPurposeToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards the standard argument set to PostPosRolePurpMapHasPermissionToPosOnLine and
		/// returns its bool.
		/// </summary>
		public static bool PostPosRolePurpMapHasPermissionToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostPosRolePurpMapHasPermissionToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to UpLoadFoodPictureToPosOnLine; this wrapper passes only ids, token, platform
		/// parameters and message, with no picture data of its own.
		/// </summary>
		public static bool UpLoadFoodPictureToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.UpLoadFoodPictureToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostShopBusinessSetToPosOnLine and returns the bool it gives.
		/// </summary>
		public static bool PostShopBusinessSetToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostShopBusinessSetToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards the usual argument set to PostPosCauseToPosOnLine.
		/// </summary>
		public static bool PostPosCauseToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostPosCauseToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				// If acquisition succeeded, this close runs exactly once per call, after the
				// service method has either returned or thrown.
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostPosAttrToPosOnLine with the same argument list as
		/// PostPosCauseToPosOnLine above.
		/// </summary>
		public static bool PostPosAttrToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostPosAttrToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Scheme methods such as this one and PostGiftFoodSchemeToPosOnLine take the same argument
		/// list as the basic-data methods.
		/// </summary>
		public static bool PostDiscPrefSchemeToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostDiscPrefSchemeToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		public static bool PostGiftFoodSchemeToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostGiftFoodSchemeToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Unlike most of its neighbours this name lacks the ToPosOnLine suffix, but the call shape
		/// and the forwarding are the same.
		/// </summary>
		public static bool PostFoodBarCodeRule(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostFoodBarCodeRule(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards the selected ids to SyncTakeoutShop; SyncTakeoutFood below takes an org id
		/// instead.
		/// </summary>
		public static bool SyncTakeoutShop(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.SyncTakeoutShop(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Takes a single long orgId instead of an id array and forwards it as is; the
		/// business-bill helper uses an int orgId instead.
		/// </summary>
		public static bool SyncTakeoutFood(Kingdee.BOS.Context ctx, long orgId, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.SyncTakeoutFood(ctx, orgId, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostBuySendScheme with the standard ids, token, platform parameters and ref
		/// message.
		/// </summary>
		public static bool PostBuySendScheme(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostBuySendScheme(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// PostFloor, PostRoomType and PostRoom each take identical arguments and forward them to
		/// the same-named service methods.
		/// </summary>
		public static bool PostFloor(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostFloor(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		public static bool PostRoomType(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostRoomType(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		public static bool PostRoom(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostRoom(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				// Releases the instance used by PostRoom before either the bool or an exception
				// leaves the method.
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostConvertIntegralScheme and returns its bool without interpreting it.
		/// </summary>
		public static bool PostConvertIntegralScheme(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostConvertIntegralScheme(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Forwards to PostCommonConst; the selectIds array is passed as the caller's own
		/// reference.
		/// </summary>
		public static bool PostCommonConst(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostCommonConst(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Last of the forwarders; like the rest, it returns only after CloseService has run on the
		/// instance it opened.
		/// </summary>
		public static bool PostDeptToPosOnLine(Kingdee.BOS.Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
		{
			IYunDianTongPosOnlineService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IYunDianTongPosOnlineService>(ctx);
			bool result;
			try
			{
				result = service.PostDeptToPosOnLine(ctx, selectIds, accessToken, platformAccessParamInfo, ref message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
	}
}
