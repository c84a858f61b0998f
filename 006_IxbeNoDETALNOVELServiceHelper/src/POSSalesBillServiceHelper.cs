/*
 * Exposes POS sales-bill operations by handing each static method's call to an
 * IPOSSalesBillService obtained from ServiceFactory for the given context. Every method opens a
 * fresh service, makes exactly one call with its arguments passed through unchanged, and closes
 * the service in a finally block even when the call throws. No order of calls is enforced here.
 * The org and shop-day range arguments of IsPushBills, DelteBills and SetRegenerateFlag are
 * forwarded as given, without validation.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class POSSalesBillServiceHelper
    {
        public static Dictionary<long, string> IsPushBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
        {
            IPOSSalesBillService service = ServiceFactory.GetService<IPOSSalesBillService>(ctx);
            try
            {
                return service.IsPushBills(ctx, orgId, beginShopDay, endShopDay);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This method returns nothing, so a failure reaches the caller only as an exception,
        /// raised after the service has been closed.
        /// </summary>
        public static void DelteBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> noDeletePKIDs)
        {
            IPOSSalesBillService service = ServiceFactory.GetService<IPOSSalesBillService>(ctx);
            try
            {
                service.DelteBills(ctx, orgId, beginShopDay, endShopDay, noDeletePKIDs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void SetRegenerateFlag(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> noResetPKIDs)
        {
            IPOSSalesBillService service = ServiceFactory.GetService<IPOSSalesBillService>(ctx);
            try
            {
                service.SetRegenerateFlag(ctx, orgId, beginShopDay, endShopDay, noResetPKIDs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void POSBillGenerate(Context ctx, int orgId)
        {
            IPOSSalesBillService service = ServiceFactory.GetService<IPOSSalesBillService>(ctx);
            try
            {
                service.POSBillGenerate(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The noDeletePKIDs list reference is passed straight through. A null or empty list is
        /// handled, if at all, by the service and not here.
        /// </summary>
        public static DynamicObjectCollection GetSourceBillIds(Context ctx, int orgId, List<long> noDeletePKIDs)
        {
            IPOSSalesBillService service = ServiceFactory.GetService<IPOSSalesBillService>(ctx);
            try
            {
                return service.GetSourceBillIds(ctx, orgId, noDeletePKIDs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
