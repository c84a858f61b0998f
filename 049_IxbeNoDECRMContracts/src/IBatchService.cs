using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
namespace IxbeNo.DE.CRM.Contracts
{
    /// <summary>
    /// CRM-批量发卡
    /// </summary>
    /// <remarks>2012/09/25</remarks>
    [ServiceContract]
    [RpcServiceError]
    public interface IBatchService
    {
        /// <summary>
        /// IsCardTypeRuleExists
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cardTypeId"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int IsCardTypeRuleExists(Context ctx, string cardTypeId, string billNo = "");

        /// <summary>
        /// Generates holder cards from a batch rule under the given batch code and returns an int
        /// result.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int CreateGuestCard(Context ctx, DynamicObject batchRule, string batch);
        /// <summary>
        /// 检查是否是异常数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="batchRule"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int CheckCardDump(Context ctx, DynamicObject batchRule);
    }
}
