using System.ServiceModel;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Rpc;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IEsimateFoodSalePlanService
    {
        /// <summary>
        /// 接口服务契约
        /// </summary>
        /// <param name="ctx">上下文信息对象</param>
        /// <param name="contact">对接信息</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);


    }
}
