/*
 * Forwards a room sync request to IPOSRoomService, opening the service for this one call and
 * closing it in a finally block even when the call throws; the out message comes straight from the
 * service.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.TALNOVEL.Contracts;
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
	public class POSRoomServiceHelper
	{
		public static bool SyncToO2O(Kingdee.BOS.Context ctx, ListSelectedRowCollection selectRowCollection, string url, string accessToken, out string message)
		{
			IPOSRoomService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSRoomService>(ctx);
			bool result;
			try
			{
				result = service.SyncToO2O(ctx, selectRowCollection, url, accessToken, out message);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
	}
}
