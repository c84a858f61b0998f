/*
 * Defines the groupings used to total estimates and final settlements, numbered 1 to 5; the merge
 * rules for order forecasts and the stocking wizard reuse those same numbers as aliases.
 */
namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 预估/决算统计类型
    /// </summary>
    public enum EstimateSumType
    {
        Org = 1,
        ServiceCompany = 2,
        Area = 3,
        Brand = 4,
        Material = 5,

        /// <summary>
        /// 订货预测合并规则：按渠道（服务公司）
        /// </summary>
        ChannelType = ServiceCompany,

        /// <summary>
        /// 订货预测合并规则：全部汇总（按物料）
        /// </summary>
        SumAll = Material,

        /// <summary>
        /// 备货预测向导的合并规则：按区域、品牌、服务公司、物料
        /// </summary>
        GoupByArea = Area,
        /// <summary>
        /// These aliases equal their base members, so comparisons and switches cannot tell the two
        /// apart, and ToString may return either name.
        /// </summary>
        GroupByBrand = Brand,
        GroupByServiceCompany = ServiceCompany,
        GroupByMaterial = Material
    }
}
