using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// DE_ワークステーション登録サービス（V1）
    /// Header: appid	appsecret
    /// Post:   （DE_ワークステーション登録）API 参数
    /// /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IRegisterWorkstationService
    {
        /// <summary>
        /// Same single Process entry point as the POS service; the request is carried in
        /// ContactInfo.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
