using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 餐饮销售单接口服务契约
    /// </summary>
    [ServiceContract]
    [RpcServiceError]
    public interface IFoodSalesBillService
    {
        /// <summary>
        /// 接口服务契约
        /// </summary>
        /// <param name="ctx">上下文信息对象</param>
        /// <param name="contact">对接信息</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(ServiceFault))]
        ResponseInfo Process(Context ctx, ContactInfo contact);

        /// <summary>
        /// 餐饮销售单重审服务契约
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="shopDay"></param>
        /// <returns></returns>
        bool Revise(Context ctx, int orgId, System.DateTime shopDay);

        /// <summary>
        /// 生产餐饮销售单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="shopDay"></param>
        /// <param name="posBillIds"></param>
        /// <returns></returns>
        bool CreateFoodSalesBill(Context ctx, int orgId, System.DateTime shopDay, string posBillIds);

        /// <summary>
        /// 账单号导入餐饮销售单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstOrg"></param>
        /// <param name="lstFid"></param>
        /// <returns></returns>
        bool Import(Context ctx, 
                    List<int> lstOrg,
                    List<long> lstFid);

        /// <summary>
        /// 从GM通过Data数据 生成餐饮销售单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fidList"></param>
        /// <returns></returns>
        List<string> CreateFoodSalesBillFromGM(Context ctx,
                                                List<int> fidList);
        /// <summary>
        /// 根据时间生产餐饮销售单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        ResponseInfo CreateFoodSalesBillFromTakeoutOrder(Context ctx,
                                                System.DateTime date);

    }
}
