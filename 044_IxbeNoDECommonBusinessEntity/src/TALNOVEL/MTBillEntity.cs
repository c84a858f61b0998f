/*
 * Holds one bill line with every field as a string, times, states and amounts included, so callers
 * must parse values before comparing or adding them. There is no numeric or date typing and no
 * validation, and the names use lower camel case as ELMBillEntity does.
 */
namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("美团账单信息")]
    public class MTBillEntity
    {
        public string billChargeType { get; set; }
        public string wmOrderViewid { get; set; }
        public string orderTime { get; set; }
        public string finishTime { get; set; }
        public string refundTime { get; set; }
        public string orderState { get; set; }
        public string accountState { get; set; }
        public string daliyBillDate { get; set; }
        public string settleBillDesc { get; set; }
        public string settleAmount { get; set; }
        public string totalFoodAmount { get; set; }
        public string activityPoiAmount { get; set; }
        public string activityMeituanAmount { get; set; }
        public string platformChargeFee { get; set; }
        public string userOnlinePayAmount { get; set; }
        /// <summary>
        /// rate is a string like the amounts, and nothing here defines its scale.
        /// </summary>
        public string rate { get; set; }
        public string userOfflinePayAmount { get; set; }
        public string userPayShippingAmount { get; set; }
        public string bottom { get; set; }
        public string discount { get; set; }
        public string boxAmount { get; set; }
    }
}
