using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Parts of a set meal dish; payAmount is the part's total after discounts.
    /// </summary>
    [Description("外卖订单套餐明细信息（智龙）")]
    public class TakeoutOrderSubEntity
    {
        /// <summary>
        /// 菜品ID 
        /// </summary>
        public string productCode { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        public string orderSubItemName { get; set; }

        /// <summary>
        /// 菜品单价 
        /// </summary>
        public string unitPrice { get; set; }

        /// <summary>
        /// 菜品数量 
        /// </summary>
        public string qty { get; set; }

        /// <summary>
        /// 菜品实际总价（扣除优惠后） 
        /// </summary>
        public string payAmount { get; set; }
    }
}
