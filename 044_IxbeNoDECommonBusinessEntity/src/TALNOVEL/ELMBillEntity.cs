/*
 * Holds one bill line in which nearly every amount, rate and date is a string, and only shopId and
 * daySn are Int64. Nothing here parses or checks the values, so any arithmetic or date comparison
 * must convert them first, and a missing or empty string reaches the caller unchanged. The
 * property names use lower camel case, unlike the F-prefixed entities elsewhere, and the same type
 * serves as the element of both ELMBill.FEntityList and ELMBills.orders.
 */
using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("饿了么账单信息")]
    public class ELMBillEntity
    {
        public Int64 shopId { get; set; }
        public string orderId { get; set; }
        public string billDate { get; set; }
        public string checkoutDate { get; set; }
        public string transNo { get; set; }
        public string orderType { get; set; }
        public string refundType { get; set; }
        public string engineRule { get; set; }
        public Int64 daySn { get; set; }
        public string createAt { get; set; }
        public string completeAt { get; set; }
        public string checkoutAmount { get; set; }
        public string foodAmount { get; set; }
        public string packingFee { get; set; }
        public string elemeGiftSubsidyAmount { get; set; }
        public string merchantSubsidyAmount { get; set; }
        public string merchantCashCoupon { get; set; }
        public string userPaidDeliveryFee { get; set; }
        public string merchantDeliveryFee { get; set; }
        public string merchantDeliveryCost { get; set; }
        public string merchantCallDeliveryFee { get; set; }
        public string callDeliveryTips { get; set; }
        /// <summary>
        /// commissionRate and compensationRate are strings as well, and nothing here fixes whether
        /// they hold a fraction or a percent.
        /// </summary>
        public string commissionRate { get; set; }
        public string fullGuaranteeFee { get; set; }
        public string commissionFee { get; set; }
        public string compensationRate { get; set; }
        public string refundAmount { get; set; }
        /// <summary>
        /// 取消配送金额
        /// </summary>
        public string cancelledCallDeliveryAmount { get; set; }
        /// <summary>
        /// 饿了么补贴金额
        /// </summary>
        public string elemeSubsidyAmount { get; set; }
        /// <summary>
        /// 饿了么代金券
        /// </summary>
        public string elemeCashCoupon { get; set; }
        /// <summary>
        /// 配送方式是否需要配送 0：无需配送；1：需要配送
        /// </summary>
        public string actualDeliveryType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }
    }
}
