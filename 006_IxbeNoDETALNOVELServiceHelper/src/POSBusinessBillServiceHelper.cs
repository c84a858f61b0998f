/*
 * Static pass-through wrappers that let callers reach an IPOSBusinessBillService without managing
 * its lifetime. Each method asks ServiceFactory for a service instance bound to the given Context
 * and forwards its arguments unchanged to the service method of the same name. It then closes the
 * instance in a finally block and returns whatever the service returned. No state is kept between
 * calls, so the methods can be called in any order, and any exception from the service reaches the
 * caller after the instance is closed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
	public class POSBusinessBillServiceHelper
	{
		public static Dictionary<long, string> IsPushBills(Kingdee.BOS.Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
		{
			// The instance is acquired before the try, so if GetService itself throws there is
			// nothing to close and the finally block is never entered.
			IPOSBusinessBillService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSBusinessBillService>(ctx);
			Dictionary<long, string> result;
			try
			{
				result = service.IsPushBills(ctx, orgId, beginShopDay, endShopDay);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		public static Dictionary<long, string> HasVchBills(Kingdee.BOS.Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
		{
			IPOSBusinessBillService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSBusinessBillService>(ctx);
			Dictionary<long, string> result;
			try
			{
				result = service.HasVchBills(ctx, orgId, beginShopDay, endShopDay);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		public static bool HasHistoryBill(Kingdee.BOS.Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
		{
			IPOSBusinessBillService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSBusinessBillService>(ctx);
			bool result;
			try
			{
				result = service.HasHistoryBill(ctx, orgId, beginShopDay, endShopDay);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return result;
		}
		/// <summary>
		/// Returns nothing, so a caller learns of a failed delete only through an exception;
		/// noDeletePKIDs is handed to the service as the caller's own list, not a copy.
		/// </summary>
		public static void DelteBills(Kingdee.BOS.Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> noDeletePKIDs)
		{
			IPOSBusinessBillService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSBusinessBillService>(ctx);
			try
			{
				service.DelteBills(ctx, orgId, beginShopDay, endShopDay, noDeletePKIDs);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
		}
		/// <summary>
		/// Unlike the three methods above it takes no shop-day bounds, only the org id and the id
		/// list.
		/// </summary>
		public static DynamicObjectCollection GetSourceBillIds(Kingdee.BOS.Context ctx, int orgId, List<long> noDeletePKIDs)
		{
			IPOSBusinessBillService service = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.GetService<IPOSBusinessBillService>(ctx);
			DynamicObjectCollection sourceBillIds;
			try
			{
				sourceBillIds = service.GetSourceBillIds(ctx, orgId, noDeletePKIDs);
			}
			finally
			{
				IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory.CloseService(service);
			}
			return sourceBillIds;
		}
	}
}
