using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [Description("外卖订单明细信息（智龙）")]
    public class TakeoutOrderEntity
    {
        /// <summary>
        /// 菜品skuID 
        /// </summary>
        public string productCode { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        public string orderItemName { get; set; }

        /// <summary>
        /// 菜品单价 
        /// </summary>
        public string unitPrice { get; set; }

        /// <summary>
        /// 菜品数量 
        /// </summary>
        public string qty { get; set; }

        /// <summary>
        /// 菜品总价（受优惠影响） 
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 菜品单价（受优惠影响）
        /// </summary>
        public string netUnitPrice { get; set; }

        /// <summary>
        /// Parts of a set meal; each part carries its own price and quantity.
        /// </summary>
        public List<TakeoutOrderSubEntity> resTakeOutOrderSubItemList { get; set; }

    }
}
