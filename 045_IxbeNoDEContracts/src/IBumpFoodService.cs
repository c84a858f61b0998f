/*
 * Remote contract with one operation that takes a long Id and returns a string, with ServiceFault
 * declared for failures.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IBumpFoodService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string CopyBump(Context ctx, long Id);
    }
}
