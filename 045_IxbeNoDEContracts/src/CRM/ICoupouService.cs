/*
 * Declares a WCF contract with a single Process operation that maps a call context and ContactInfo
 * to a ResponseInfo, with ServiceFault as its declared fault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts.CRM
{
    /// <summary>
    /// CRM中台
    /// 优惠卷处理服务
    /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface ICoupouService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
