/*
 * Forwards association, status, row-count and material queries to IDistributionService. Every
 * method here obtains its service through ServiceFactory.GetDistributionService rather than the
 * generic GetService, calls the method of the same name with identical arguments and closes the
 * service in finally, whether the call returns or throws. No state is kept between methods, so
 * each call obtains its own service.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class DistributionServiceHelper
    {
        /// <summary>
        /// linkTable and fids pass through untouched, and the helper builds no query text itself.
        /// </summary>
        public static bool BillIsAssociated(Context ctx, string linkTable, string[] fids)
        {
            IDistributionService service = ServiceFactory.GetDistributionService(ctx);
            try
            {
                return service.BillIsAssociated(ctx, linkTable, fids);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static string GetBillStatus(Context ctx, long fid)
        {
            IDistributionService service = ServiceFactory.GetDistributionService(ctx);
            try
            {
                return service.GetBillStatus(ctx, fid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The int row count is returned exactly as the service reports it.
        /// </summary>
        public static int GetPURReqEntryEntryRowNum(Context ctx, long fid)
        {
            IDistributionService service = ServiceFactory.GetDistributionService(ctx);
            try
            {
                return service.GetPURReqEntryEntryRowNum( ctx,  fid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// stockOrgId and relatedOrgId travel together with the whole material id list in a single
        /// call, not one call per material.
        /// </summary>
        public static DynamicObjectCollection GetMaterialProperty(Context ctx, long stockOrgId, long relatedOrgId, List<long> materialIdList)
        {
            IDistributionService service = ServiceFactory.GetDistributionService(ctx);
            try
            {
                return service.GetMaterialProperty(ctx, stockOrgId, relatedOrgId, materialIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The dictionary maps each long key to a list of long ids, and the entire map goes to the
        /// service in one call.
        /// </summary>
        public static DynamicObjectCollection GetMaterialLimitQty(Context ctx, Dictionary<long, List<long>> org_materialDic)
        {
            IDistributionService service = ServiceFactory.GetDistributionService(ctx);
            try
            {
                return service.GetMaterialLimitQty(ctx, org_materialDic);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
