using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Maps an organization to its store on a takeaway platform; FAPISource picks the platform.
    /// </summary>
    [System.ComponentModel.Description("门店对应关系")]
    public class ShopIdRelationEntity
    {
        /// <summary>
        /// 组织ID
        /// </summary>
        public Int64 FOrgId { get; set; }

        /// <summary>
        /// 组织名称
        /// </summary>
        public String FOrgName { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public String FStoreId { get; set; }

        /// <summary>
        /// 外卖平台来源
        /// </summary>
        public int FAPISource { get; set; }

        /// <summary>
        /// 对接外卖平台的KEY值（这里一般会放一个URL地址）
        /// </summary>
        public String FAPI { get; set; }

        /// <summary>
        /// 用于KEY加密的KEY和TOKEN值
        /// </summary>
        public String FStoreKey { get; set; }
    }
}
