/*
 * Declares a WCF contract with one Process operation that turns a context and ContactInfo into
 * ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.CRM
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IMarketingManagementService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
