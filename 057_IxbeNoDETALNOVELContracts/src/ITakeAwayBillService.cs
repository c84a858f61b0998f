/*
 * Declares the RPC contract for storing takeaway data: adding bills, orders and account records or
 * differences, and deleting account records and differences. Bill and order calls come in
 * per-channel variants that take MTBill, ELMBill, TakeAwayOrder or TakeoutOrder lists. Every
 * member returns ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface ITakeAwayBillService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddMTTakeAwayBill(Context ctx, List<MTBill> billList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddELMTakeAwayBill(Context ctx, List<ELMBill> billList);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo AddMTTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo AddMTTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList);

        /// <summary>
        /// The ZL variants take TakeoutOrder lists, not the TakeAwayOrder type used by the other
        /// order methods.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddMTTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddELMTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddELMTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo AddELMTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo AddTakeAwayOrderAccountRecord(Context ctx, List<TakeAwayOrderAccountRecordEntity> accountRecordList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo AddTakeAwayOrderAccountDiff(Context ctx, List<TakeAwayOrderAccountDiffEntity> accountDiffList);

        /// <summary>
        /// Deletion is driven by three parallel string lists, idList, entryIdList and
        /// sourceBillList; DeleteTakeAwayOrderAccountDiff below uses the same shape.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo DeleteTakeAwayOrderAccountRecord(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        ResponseInfo DeleteTakeAwayOrderAccountDiff(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList);

        /// <summary>
        /// Unlike every other member, this one carries neither OperationContract nor FaultContract,
        /// so WCF does not expose it as a service operation. It also takes a
        /// DynamicObjectCollection instead of a typed entity list.
        /// </summary>
        ResponseInfo AddTakeoutRecorded(Context ctx, Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection orderList);
    }
}
