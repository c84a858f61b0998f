/*
 * Declares the remote production order contract that ServiceFactory maps to its implementing type:
 * yes/no existence checks by material and BOM or by bill number, and process generation for an
 * organization and bill.
 */
using System.Collections.Generic;
using System.ServiceModel;

using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.CentralKitchen.Contracts
{
    [RpcServiceError]
    [ServiceContract]
    public interface IMOBillService
    {

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsExistProcessSequenceSet(Context ctx, string materialId, string bomId);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        bool IsExistPICKMTRL(Context ctx, string billNo);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool GenerateProductProcess(Context ctx, long orgId, string billNo, List<DynamicObject> objData);
    }
}
