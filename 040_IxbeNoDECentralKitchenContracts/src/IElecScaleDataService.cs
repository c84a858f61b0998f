/*
 * Declares the remote contract for electronic scale data, which ServiceFactory maps to its
 * implementing type for callers holding a context. Operations create a bill from a data object,
 * query or check scale records by source or target bill id, and set a record's execute status by
 * id.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralKitchen.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IElecScaleDataService
    {
        /// <summary>
        /// ServiceFault is the fault contract on every operation, so service errors reach the
        /// caller as that typed fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        OperateResultCollection CreateBill(Context ctx, DynamicObject obj);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool GetElecScaleParameter(Context ctx, string field);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetEleScaleData(Context ctx, string sourceBillId = "",string targetBillId ="");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetElecScaleDataDetail(Context ctx, string sourceBillId = "", string targetBillId = "");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool HasElecScaleDataExecuting(Context ctx, string sourceBillId = "", string targetBillId = "");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void UpdateExecuteStatus(Context ctx, string id,string status);
    }
}
