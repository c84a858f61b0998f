using System;

namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// 预估可销售量查询参数实体
    /// </summary>
    public class SalesvoluInventoryEntity
    {
        /// <summary>
        /// 配送组织ID
        /// </summary>
        public Int64 FDeliveryOrgId { get; set; }
        /// <summary>
        /// 面向对象列表ID
        /// </summary>
        public Int64[] FMasterIds { get; set; }
    }
    /// <summary>
    /// 预估可销售量返回结果集
    /// </summary>
    public class ReturnSalesvoEntity
    {
        /// <summary>
        /// 面向对象ID
        /// </summary>
        public Int64 FMasterId { get; set; }
        /// <summary>
        /// 可销售量
        /// </summary>
        public Decimal FCanSale { get; set; }
    }
}
