/*
 * Declares a WCF service contract whose two operations each take a Context and a ContactInfo and
 * return a ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using System.ServiceModel;

namespace IxbeNo.DE.POS.Web
{
    [ServiceContract]
    [RpcServiceError]
    public interface IFoodsService
    {
       
        /// <summary>
        /// Declaring ServiceFault lets this operation send typed faults to clients.
        /// </summary>
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo GetData(Context ctx, ContactInfo contactInfo);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo PostData(Context ctx, ContactInfo contactInfo);

    }
}
