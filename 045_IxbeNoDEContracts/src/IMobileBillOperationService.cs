/*
 * Declares a WCF contract for bill operations. SaveBill takes form metadata, an array of bill
 * objects, a bill name and a subsystem type and returns an IOperationResult. GetDataList returns a
 * row collection for a user id and an isComplete flag.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Rpc;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IMobileBillOperationService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        IOperationResult SaveBill(Context ctx, FormMetadata meta, DynamicObject[] billObject, string billName, SubSystemType sysType);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetDataList(Context ctx, long userid, bool isComplete);

        /// <summary>
        /// Unlike SaveBill, the bill arrives here as a string-keyed dictionary rather than
        /// DynamicObjects, with its type given by billtype.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        IOperationResult SaveHistory(Context ctx, String billtype, Dictionary<String, Object> billObject);
    }
}
