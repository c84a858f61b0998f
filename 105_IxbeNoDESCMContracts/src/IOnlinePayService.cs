/*
 * A context-based WCF contract for querying orders, applying refunds and querying refunds, each
 * taking a typed parameter object and returning a JSONObject.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using System.ServiceModel;

namespace IxbeNo.DE.SCM.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IOnlinePayService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject QueryOrder(Context ctx, QueryOrderParameter queryOrderParm);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject ApplyRefund(Context ctx, RefundParameter refundParm);

        /// <summary>
        /// Has no OperationContract attribute, so WCF does not expose it as a service operation.
        /// </summary>
        JSONObject QueryRefund(Context ctx, QueryRefundParameter queryRefundParm);
    }
}
