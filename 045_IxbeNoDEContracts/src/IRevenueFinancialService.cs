/*
 * Declares a WCF contract keyed by organization and shop day. Process handles a ContactInfo, while
 * UpdateZdData, SupplyData and CreateDataByPosApi work on an org id and a date.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    /// <summary>
    /// DE_新料理売上対帳Service
    /// </summary>
    public interface IRevenueFinancialService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo UpdateZdData(Context ctx, int orgId, DateTime shopDay);

        /// <summary>
        /// Has no OperationContract, so WCF does not expose it; it also takes POS bill ids packed
        /// into one string.
        /// </summary>
        ResponseInfo CreateDataByPosApi(Context ctx, int orgId, DateTime shopDay, string posBillIds);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] SupplyData(Context ctx, int orgId, DateTime shopDay, bool isSupply);

    }
}
