using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.JSON;
using System.ServiceModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 接口服务契约
    /// </summary>
    [RpcServiceError]
    [ServiceContract]
    public interface ILotService
    {

        /// <summary>
        /// 通过批号规则生成
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billInfo">单据对应的实体元数据</param>
        /// <param name="lotField">批号字段对应的元数据</param>
        /// <param name="entitys">单据体对象集合</param>
        /// <returns>返回批号主档实体数据，为空表示生成批号失败</returns>       
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DynamicObject[] GenerateLotMasterByCodeRule(Context ctx, BusinessInfo billInfo, LotField lotField, ExtendedDataEntity[] entitys);
        /// <summary>
        /// 根据批号号码生成批号主档实体
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billInfo">单据对应的实体元数据</param>
        /// <param name="lotField">批号字段对应的元数据</param>
        /// <param name="entitys">单据体对象集合</param>
        /// <returns>返回批号主档实体数据，为空表示生成批号失败</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IEnumerable<DynamicObject> GeneratrLotMasterByNumber(Context ctx, BusinessInfo billInfo, LotField lotField, ExtendedDataEntity[] entitys);

        /// <summary>
        /// 根据批号号码生成批号主档实体
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billInfo">单据对应的实体元数据</param>
        /// <param name="lotField">批号字段对应的元数据</param>
        /// <param name="entitys">单据体对象集合</param>
        /// <param name="stockSrcOrgId">子账套组织ID</param>
        /// <returns>返回批号主档实体数据，为空表示生成批号失败</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        IEnumerable<DynamicObject> GeneratrLotMasterByNumber(Context ctx, BusinessInfo billInfo, LotField lotField, ExtendedDataEntity[] entitys,long stockSrcOrgId);

        /// <summary>
        /// 获取批号的有效期信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lotMasterId">批号主档对象</param>
        /// <param name="stockOrgId">系统内部传递的库存组织，不是用户填写的库存组织</param>
        /// <returns>DataTable类型的</returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        DataTable GetLotExpiryInfo(Context ctx, long lotMasterId, long stockOrgId);
    }
}
