/*
 * Relays sale bill upload and query requests and quantity lookups to IShScmCommonService. Each
 * method gets the service from the TALNOVEL ServiceFactory, which the alias selects over the other
 * imported namespaces. It passes its arguments unchanged, returns the service's result and closes
 * the service in a finally block.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using IxbeNo.DE.Core;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class ShScmCommonServiceHelper
    {
        public static OperateResult UploadShSaleBill(Context ctx, string fbillno)
        {
            var service = ServiceFactory.GetService<IShScmCommonService>(ctx);
            try
            {
                // Only the bill number string is sent, and the OperateResult comes back unchanged.
                return service.UploadShSaleBill(ctx, fbillno);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static QuseryXsddModelItem QueryShSaleBill(
          Context ctx,
          string cgddbh,
          string entcode)
        {
            var service = ServiceFactory.GetService<IShScmCommonService>(ctx);
            try
            {
                // cgddbh and entcode are passed in that order, and the QuseryXsddModelItem is
                // returned as the service builds it.
                return service.QueryShSaleBill(ctx, cgddbh, entcode);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo GetSendQuantity(
          Context ctx,
          int orgId,
          string purchaseOrderNo)
        {
            var service = ServiceFactory.GetService<IShScmCommonService>(ctx);
            try
            {
                // orgId is an int here while other helpers use long ids, and it goes to the
                // service as an int.
                return service.GetSendQuantity(ctx, orgId, purchaseOrderNo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo GetRefundQuantity(
          Context ctx,
          int orgId,
          string purchaseOrderNo)
        {
            var service = ServiceFactory.GetService<IShScmCommonService>(ctx);
            try
            {
                // Takes the same org and order number pair as GetSendQuantity but calls the
                // service's refund lookup instead.
                return service.GetRefundQuantity(ctx, orgId, purchaseOrderNo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
