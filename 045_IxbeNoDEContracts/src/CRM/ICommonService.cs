/*
 * Declares a WCF service contract whose single operation maps a call context and ContactInfo to a
 * ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.CRM
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface ICommonService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
