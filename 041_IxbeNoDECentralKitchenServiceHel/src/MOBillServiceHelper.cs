/*
 * Static helpers that forward production-order checks and the release call to IMOBillService. Each
 * gets the service from ServiceFactory with the caller's Context and closes it in a finally block,
 * whether the call returns or throws. No state is shared between the methods.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.ServiceHelper
{
    public class MOBillServiceHelper
    {
        /// <summary>
        /// 判断工单是否是工艺路线
        /// </summary>
        public static bool IsExistProcessSequenceSet(Context ctx, string materialId, string bomId)
        {
            // Acquired before the try, so a failure here leaves nothing to close.
            IMOBillService service = ServiceFactory.GetService<IMOBillService>(ctx);
            try
            {
                return service.IsExistProcessSequenceSet(ctx,materialId, bomId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 判断生产工单是否已经存在在领料单
        /// </summary>
        public static bool IsExistPICKMTRL(Context ctx, string billNo)
        {
            IMOBillService service = ServiceFactory.GetService<IMOBillService>(ctx);
            try
            {
                return service.IsExistPICKMTRL(ctx, billNo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 生产工单下达
        /// </summary>
        public static bool GenerateProductProcess(Context ctx, long orgId, string billNo, List<DynamicObject> objData)
        {
            IMOBillService service = ServiceFactory.GetService<IMOBillService>(ctx);
            try
            {
                // orgId, billNo and objData are forwarded as given; the helper does not check the
                // list for null or emptiness.
                return service.GenerateProductProcess(ctx, orgId, billNo, objData);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
