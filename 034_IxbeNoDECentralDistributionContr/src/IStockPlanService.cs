using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    /// <summary>
    /// Builds stock-plan data from headquarters goods requests.
    /// </summary>
    public interface IStockPlanService
    {

        /// <summary>
        /// 取总部要货汇总数据
        /// </summary>
        /// <param name="ctx">ctx</param>
        /// <param name="lstIds">单据id列表</param>
        /// <param name="isSelectHead">是否选择订单</param>
        /// <returns></returns>
        DynamicObjectCollection GetApplySumData(Context ctx, List<long> lstIds, bool isSelectHead);

        /// <summary>
        /// 取总部要货汇总数据
        /// </summary>
        /// <param name="ctx">ctx</param>
        /// <param name="lstIds">单据id列表</param>
        /// <param name="orgId">库存组织</param>
        /// <param name="isSelectHead">是否选择订单</param>
        /// <returns></returns>
        DynamicObjectCollection GetApplyGoodsData(Context ctx, List<long> lstIds, long orgId, bool isSelectHead);

        /// <summary>
        /// 获取BOM分析表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstIds"></param>
        /// <returns></returns>
        DynamicObjectCollection GetBOMSummaryData(Context ctx, List<long> lstIds);

        /// <summary>
        /// 生成单据汇总
        /// </summary>
        /// <param name="ctx">ctx</param>
        /// <param name="lstIds">单据id列表</param>
        /// <param name="isSelectHead">是否选择订单</param>
        DynamicObjectCollection GetProoductData(Context ctx, List<long> lstIds, bool isSelectHead);

        /// <summary>
        /// Filters the given material ids down to those returned as taken off the rack.
        /// </summary>
        List<long> GetDownRackMaterial(Context ctx, List<long> materialIdList);
    }
}
