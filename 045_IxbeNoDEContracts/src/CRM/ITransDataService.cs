/*
 * Declares an RPC-exposed WCF service contract whose single operation takes a ContactInfo and
 * returns a ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.CRM
{
    [RpcServiceError]
    [ServiceContract]
    public interface ITransDataService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx,ContactInfo contactInfo);
    }
}
