/*
 * Remote contract for report data. Eight query calls take a string-keyed filter dictionary:
 * GetBaseData returns several row collections at once, and the others return one collection each.
 * Three more calls act on a stored record by long id. Every member carries [OperationContract] and
 * a ServiceFault fault contract.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IClearMachineService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter);


        /// <summary>
        /// The signature does not fix the filter keys, so caller and service must use the same key
        /// names and value types.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSettleSummaryData(Context ctx,Dictionary<string,object>dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDeptSummaryKindData(Context ctx, Dictionary<string, object> dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBlindGiveInfoData(Context ctx, Dictionary<string, object> dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetSubscriptionInfoData(Context ctx, Dictionary<string, object> dctFilter);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetBillSourceData(Context ctx, Dictionary<string, object> dctFilter);



        /// <summary>
        /// SaveExportData and DeleteData return nothing, so a caller learns of failure only through
        /// an exception; GetExportData returns a DataTable for the same id.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void SaveExportData(Context ctx, long Id);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        System.Data.DataTable GetExportData(Context ctx, long Id);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        void DeleteData(Context ctx, long Id);

    }
}
