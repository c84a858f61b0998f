/*
 * A WCF contract for stock count work: generating stock count input from bill ids, a boolean
 * input-quantity check by bill and org id, and validating a DynamicObject into CheckItemResult
 * entries. Three further methods take id lists and a countSource string.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;


namespace IxbeNo.DE.SCM.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IStockCountService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        ResponseInfo GenerateStockCountInput(Context ctx, long[] ids);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool GetInputUpQty(Context ctx, long fid, long orgId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<CheckItemResult> CheckData(Context ctx, DynamicObject dataObject);

        /// <summary>
        /// This method and the two after it have no OperationContract attribute, so WCF does not
        /// expose them as operations.
        /// </summary>
        List<long> HasStockCountInputForTELDANO(Context ctx, List<long> schemeTempletIds, string countSource);

        List<long> HasStockCountInput(Context ctx, List<long> schemeTempletIds, string countSource);

        void DelRelateCountBill(Context ctx, List<long> inputBillIds, string countSource);
    }
}
