/*
 * A WCF service contract whose single method returns a DynamicObjectCollection for an int orgId;
 * that method carries no OperationContract attribute.
 */
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.SCM.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IStoreOrderPaymentService
    {
        DynamicObjectCollection GetStoreOrderPayment(Context ctx, int orgId);
    }
}
