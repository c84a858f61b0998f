/*
 * Declares a WCF contract with two operations of identical shape, AddWeixinBill and AddAliBill.
 * Each takes a list of PayWaterEntity and returns a ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// WebAPI微信营业附加Service（V1）
    /// Header: appid	appsecret
    /// Post:   WebAPIインターフェース情報 API
    /// /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IWeChatOriginalBillService
    {
        /// <summary>
        /// The whole batch goes in one call, so a single ResponseInfo covers every entity in the
        /// list.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddWeixinBill(Context ctx, List<PayWaterEntity> entityList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddAliBill(Context ctx, List<PayWaterEntity> entityList);
    }
}
