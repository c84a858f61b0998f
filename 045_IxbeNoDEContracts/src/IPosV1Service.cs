/*
 * Declares a WCF contract exposing one Process operation that turns a call context and ContactInfo
 * into a ResponseInfo, with ServiceFault as its declared fault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// DE_POSアンピーラー（V1）
    /// Header: appid	appsecret
    /// Post:   DE_POSApiインターフェース情報
    /// /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IPosV1Service
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
