/*
 * Declares a WCF contract whose sole Process operation accepts a context and ContactInfo,
 * returning ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.CRM
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IMembershipService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
