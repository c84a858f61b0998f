/*
 * Declares distribution queries: a bill status by fid, whether the given fids are linked in a
 * named table, an entry row count for one fid, and material properties and limit quantities by
 * org.
 */
using Kingdee.BOS;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IDistributionService
    {

        string GetBillStatus(Context ctx, long fid);

        /// <summary>
        /// Only members marked with OperationContract and a FaultContract of ServiceFault declare
        /// that failures reach the caller as that fault type; GetBillStatus and the two material
        /// queries carry no such attributes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool BillIsAssociated(Context ctx, string linkTable, string[] fid);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int GetPURReqEntryEntryRowNum(Context ctx, long fid);


        /// <summary>
        /// 查询物料属性
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stockOrgId">供应商组织</param>
        /// <param name="relatedOrgId">门店组织</param>
        /// <param name="materialIdList">物料列表</param>
        /// <returns>DynamicObjectCollection:MaterialOrgInfos</returns>
        DynamicObjectCollection GetMaterialProperty(Context ctx, long stockOrgId, long relatedOrgId, List<long> materialIdList);

        /// <summary>
        /// 获取物料限购数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="org_materialDic">key：组织fid，value：物料fid列表</param>
        /// <returns></returns>
        DynamicObjectCollection GetMaterialLimitQty(Context ctx, Dictionary<long, List<long>> org_materialDic);

    }

}
