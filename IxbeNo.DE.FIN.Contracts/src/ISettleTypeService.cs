using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.FIN.Contracts
{
    /// <summary>
    /// 结算方式服务
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ISettleTypeService
    {
        /// <summary>
        /// 结算方式数据发布至O2O
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool PostBlncDataToO2O(Context ctx, int[] selectIds, ref string msg);
    }
}
