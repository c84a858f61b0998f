using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Quantity is decimal, so fractional counts such as weighed dishes are kept as they arrive.
    /// </summary>
    [Description("外卖订单明细信息")]
    public class TakeAwayOrderEntity
    {
        /// <summary>
        /// 菜品ID 
        /// </summary>
        public string itemid { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        public string itemname { get; set; }

        /// <summary>
        /// 菜品单价 
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// 菜品数量 
        /// </summary>
        public decimal itemcount { get; set; }
    }
}
