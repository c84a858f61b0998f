/*
 * Shop and product rows nested inside the sent-quantity and refund-quantity responses. Product
 * lists start empty rather than null, so callers can iterate them even when the JSON omits them.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 蜀海销售订单的门店实发数量（接口返回的一个门店）
    /// </summary>
    public class SaleOrderShopsModel
    {
        /// <summary>
        /// The initialiser is replaced if the JSON holds a products array; a JSON null for products
        /// would still leave it null.
        /// </summary>
        public List<SaleOrderProductModel> products { get; set; } = new List<SaleOrderProductModel>();
    }

    /// <summary>
    /// 门店的一个商品：商品编码（即物料编码）与实发数量（未配送时为空）
    /// </summary>
    public class SaleOrderProductModel
    {
        public string productId { get; set; }
        /// <summary>
        /// Kept as a string because an undelivered product comes back empty, so callers must parse
        /// it and treat blank text as no quantity.
        /// </summary>
        public string sendQuantity { get; set; }
    }

    /// <summary>
    /// 蜀海退货单的门店退货数量（接口返回的一个门店）
    /// </summary>
    public class SaleRefundShopsModel
    {
        public List<SaleRefundProductModel> products { get; set; } = new List<SaleRefundProductModel>();
    }

    /// <summary>
    /// 门店的一个退货商品：商品编码（即物料编码）与退货数量
    /// </summary>
    public class SaleRefundProductModel
    {
        public string productId { get; set; }
        public string quantity { get; set; }
    }
}
