using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// Stock count scheme contract for audit checks, backups and filters.
    /// </summary>
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IStockCountService
    {
        /// <summary>
        /// 库存盘点审核对指定的方案检查是否操作后续单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="info"></param>
        /// <param name="schemes">方案</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<long, DynamicObjectCollection> CheckBillForSchecmeAudit(Context ctx, BusinessInfo info, DynamicObject[] schemes);

        /// <summary>
        /// 库存盘点审核对指定的方案检查其备份中是否有数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemes">方案</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<long> CheckBackUpDataForSchecmeAudit(Context ctx, BusinessInfo info, DynamicObject[] schemes);

        /// <summary>
        /// 备份库存
        /// </summary>
        /// <param name="schemeId"></param>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        JSONObject BackUpStockData(long schemeId);

        /// <summary>
        /// 库存盘点方案反审核
        /// </summary>
        /// <param name="schemeId">方案ID</param>
        /// <returns>""--可以反审核；</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string ValidateStkCountSchecmeUnAudit(long schemeId);

        /// <summary>
        /// 删除关联生成的盘点单
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string DelRelateCountBill(long schemeId);

        /// <summary>
        /// 获取方案过滤条件（不区分盘点时间）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="scheme">方案</param>
        /// <param name="isFilterBill">true-增加盘点单过滤；false-不增加盘点单过滤</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string GetSchemeFilter(Context ctx, DynamicObject scheme, bool isFilterBill = true);

        /// <summary>
        /// 获取方案过滤条件（不区分盘点时间）（批量）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemes">方案</param>
        /// <param name="isFilterBill">true-增加盘点单过滤；false-不增加盘点单过滤</param>
        /// <returns>ID对过滤条件</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Dictionary<long, string> GetSchemeFilter(Context ctx, DynamicObject[] schemes, bool isFilterBill = true);

        /// <summary>
        /// 根据盘点单号查盘点记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schemeNo"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetCountDataBySchemeNo(Context ctx, string schemeNo);
    }
}
