/*
 * Exposes the IDepInitService operations as static methods that read and save DepInit entries,
 * fetch DepInitEditEntity items for a list of ids, check IsDepInit, and read and save the
 * UserDepMap. Each method obtains its own service for the context, passes its arguments through
 * unchanged and closes the service in a finally block. The helper keeps no state between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class DepInitServiceHelper
    {
        public static DynamicObjectCollection GetEntryDataDepInit(Context ctx)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                return service.GetEntryDataDepInit(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This method returns nothing, so a caller learns of a failure only from an exception
        /// thrown by the service. That exception still propagates after the finally block has
        /// closed the service.
        /// </summary>
        public static void SaveDepInit(Context ctx, List<DynamicObject> dyObjects)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                service.SaveDepInit(ctx, dyObjects);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// ForgIds goes to the service as given, and the returned list of DepInitEditEntity is
        /// handed back without changes.
        /// </summary>
        public static List<DepInitEditEntity> GetDepInitData(Context ctx, List<long> ForgIds)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                return service.GetDepInitData(ctx, ForgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The boolean comes from the service alone, and the helper does not cache it, so every
        /// call asks again.
        /// </summary>
        public static bool IsDepInit(Context ctx)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                return service.IsDepInit(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetEntryDataUserDepMap(Context ctx)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                return service.GetEntryDataUserDepMap(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// One service call receives both the rows in dyObjects and the id strings in lstDelFid, so
        /// the two are never sent separately.
        /// </summary>
        public static void SaveUserDepMap(Context ctx, DynamicObjectCollection dyObjects, List<string> lstDelFid)
        {
            IDepInitService service = ServiceFactory.GetService<IDepInitService>(ctx);
            try
            {
                service.SaveUserDepMap(ctx, dyObjects, lstDelFid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
