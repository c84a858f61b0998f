/*
 * Declares supply-chain calls for uploading or querying sale bills and reading send or refund
 * quantities.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IShScmCommonService
    {
        /// <summary>
        /// UploadShSaleBill and QueryShSaleBill lack OperationContract, so unlike the two quantity
        /// calls, WCF does not expose them as service operations.
        /// </summary>
        OperateResult UploadShSaleBill(Context ctx, string fbillno);
        QuseryXsddModelItem QueryShSaleBill(Context ctx, string cgddbh,string entcode);
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo GetSendQuantity(Context ctx, int orgId, string purchaseOrderNo);
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo GetRefundQuantity(Context ctx, int orgId, string purchaseOrderNo);
    }
}
