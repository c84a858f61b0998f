using System.Collections.Generic;

namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// Identifies the store whose account-type order is read.
    /// </summary>
    public class ShopAccTypeSortEntity
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
    }

    /// <summary>
    /// Exchange order of a store's account types; the list is not created by the class and stays
    /// null until assigned.
    /// </summary>
    public class ShopAccTypeExchangeSeq
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public int FDeptId { get; set; }
        /// <summary>
        /// One entry per account type with its position in the order.
        /// </summary>
        public List<ShopAccTypeExchangeSeqDetail> FExchangeSeq { get; set; }
    }
    /// <summary>
    /// FSeq gives the order in which this account type is used in exchange.
    /// </summary>
    public class ShopAccTypeExchangeSeqDetail
    {
        /// <summary>
        /// 门店账户类型
        /// </summary>
        public int FAccountType { get; set; }
        /// <summary>
        /// 兑换顺序
        /// </summary>
        public int FSeq { get; set; }
    }
}
