/*
 * Forwards status, association, row-count, summary and write-back calls to
 * IDistributionSumService, which it obtains through ServiceFactory.GetDistributionSumService. The
 * first three methods have the same signatures as those in DistributionServiceHelper but reach a
 * different service, so the caller chooses the helper by which service should answer. Every method
 * closes its service in a finally block and returns the service result unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class DistributionSumServiceHelper
    {
        /// <summary>
        /// 引单查询-查询单据状态
        /// </summary>
        public static string GetBillStatus(Context ctx, long fid)
        {
            IDistributionSumService service = ServiceFactory.GetDistributionSumService(ctx);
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
        /// 是否为关联单据
        /// </summary>
        public static bool BillIsAssociated(Context ctx, string linkTable, string[] fids)
        {
            IDistributionSumService service = ServiceFactory.GetDistributionSumService(ctx);
            try
            {
                return service.BillIsAssociated(ctx, linkTable, fids);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 查询单据明细关联单据数量
        /// </summary>
        public static int GetPURReqEntryEntryRowNum(Context ctx, long fid)
        {
            IDistributionSumService service = ServiceFactory.GetDistributionSumService(ctx);
            try
            {
                return service.GetPURReqEntryEntryRowNum(ctx, fid); 
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This returns a System.Data.DataTable rather than a DynamicObjectCollection.
        /// DispatchOrgID is an int here, while the other helpers take long ids, so a caller holding
        /// a long value must convert it to int first.
        /// </summary>
        public static DataTable GetSummaryList(Context ctx, int DispatchOrgID, string sGroupBy, DynamicObjectCollection objCollectionEntity)
        {
            IDistributionSumService service = ServiceFactory.GetDistributionSumService(ctx);
            try
            {
                return service.GetSummaryList(ctx, DispatchOrgID, sGroupBy, objCollectionEntity);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The bill id and the bill type both arrive as strings, and the boolean result comes
        /// straight from the service.
        /// </summary>
        public static bool WriteBack(Context ctx, string sBillID, string sBillType)
        {
            IDistributionSumService service = ServiceFactory.GetDistributionSumService(ctx);
            try
            {
                return service.WriteBack(ctx, sBillID, sBillType);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}
