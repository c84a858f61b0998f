/*
 * Declares a single RPC operation, Process, mapping contact info to a response and declaring
 * ServiceFault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IShopPayListReconciliate
    {
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
