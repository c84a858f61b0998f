/*
 * Declares a WCF contract with a single Process operation that maps a call context and ContactInfo
 * to a ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// DE_Washing完了申請通知Service（V1）
    /// Header: appid	appsecret
    /// Post:   DE_Washing完了申請通知API
    /// /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface ISendMessageService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contactInfo);
    }
}
