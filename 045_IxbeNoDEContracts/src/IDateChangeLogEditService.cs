using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 营业日修改记录服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IDateChangeLogEditService
    {

        /// <summary>
        /// 营业日修改记录服务契约
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="shopDay"></param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        bool Revise(Context ctx, int orgId, System.DateTime shopDay);
    }
}
