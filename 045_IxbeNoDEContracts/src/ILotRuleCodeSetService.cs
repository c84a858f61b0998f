using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.JSON;
using System.ServiceModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ILotRuleCodeSetService
    {
        /// <summary>
        /// 检查物料单据类型配置是否启用
        /// </summary>
        /// <param name="ctx">上下文信息对象</param>
        /// <param name="matIdList">物料ID集合</param>
        /// <param name="matTypeList">物料类型集合</param>
        /// <param name="createOrgId">批号生成组织ID，当什么都没配置的时候作为检验的组织方式</param>
        /// <param name="fIdList">内码集合</param>
        /// <returns>启用的批号规则数据</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection CheckRuleCodeSet(Context ctx, List<long> matIdList, List<long> matTypeList, int createOrgId, List<long> fIdList);
    }
}
