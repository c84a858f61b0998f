/*
 * Declares a WCF service contract with the same two operation signatures as IFoodsService.
 */
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.POS.Web
{
    [ServiceContract]
    [RpcServiceError]
    public interface IPosService
    {
        /// <summary>
        /// Each operation may send a ServiceFault as a typed fault to clients.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo GetData(Context ctx, ContactInfo contactInfo);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo PostData(Context ctx, ContactInfo contactInfo);
    }
}
