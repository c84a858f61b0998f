/*
 * Declares a WCF contract for inventory summary query data. FillInvSumQueryData takes a parameter
 * dictionary and returns an int. ClearInvSumQueryData works by transaction id, and IsSameInvData
 * returns a Boolean for entry ids and group fields.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IStockInvService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int FillInvSumQueryData(Context ctx, Dictionary<string, object> para);

        /// <summary>
        /// 清空当前事务数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="transID"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void ClearInvSumQueryData(Context ctx, string transID);

        /// <summary>
        /// invEntryIds and groupFields are each a single string, so the caller must pack any lists
        /// into them.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsSameInvData(Context ctx, string invEntryIds, string groupFields);
    }
}
