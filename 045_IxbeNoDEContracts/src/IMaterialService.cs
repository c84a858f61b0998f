using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Core.DynamicForm;

using System.ServiceModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface IMaterialService
    {
        /// <summary>
        /// 创建物料
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dyResult">字典的KEY是当前单据</param>
        /// <returns>IOperationResult</returns>      
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IOperationResult AddFoodBill(Context ctx, DynamicObjectCollection dyResult);
    }
}
