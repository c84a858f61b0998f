/*
 * Forwards business-setting requests to an IBusinessSettingListService obtained through
 * ServiceFactory for the caller's context, and returns the service's result unchanged. Each static
 * method fetches its own service instance, makes one call and closes that instance in a finally
 * block, so no service state is shared between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class BusinessSettingListServiceHelper
    {

        /// <summary>
        /// 调用CoverBusinessSet
        /// </summary>
        public static bool CoverBusiness(Context ctx, long lSourceID, string sTargetIDs)
        {
            IBusinessSettingListService service = ServiceFactory.GetService<IBusinessSettingListService>(ctx);
            try
            {
                return service.CoverBusinessSet(ctx, lSourceID, sTargetIDs);
            }
            finally
            {
                // This runs whether CoverBusinessSet returns or throws. Any exception still
                // propagates to the caller after the service is closed.
                ServiceFactory.CloseService(service);
            }
        }


        public static DynamicObjectCollection GetTimeSetIsOverlap(Context ctx, DateTime dBegintime, DateTime dEndtime, string PRDID, string FUseOrgId)
        {
            IBusinessSettingListService service = ServiceFactory.GetService<IBusinessSettingListService>(ctx);
            try
            {
                return service.GetTimeSetIsOverlap(ctx, dBegintime, dEndtime, PRDID, FUseOrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}
