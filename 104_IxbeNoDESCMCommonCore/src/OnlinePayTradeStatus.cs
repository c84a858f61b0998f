namespace IxbeNo.DE.SCM.Common.Core
{
    /// <summary>
    /// 支付交易状态
    /// </summary>
    public static class OnlinePayTradeStatus
    {
        /// <summary>
        /// 未下单
        /// </summary>
        public const string NOTPAY = "00";

        /// <summary>
        /// 下单成功
        /// </summary>
        public const string ORDERCREATE = "03";

        /// <summary>
        /// 支付交易关闭
        /// </summary>
        public const string CLOSED = "10";

        /// <summary>
        /// 已撤销
        /// </summary>
        public const string REVOKED = "07";

        /// <summary>
        /// 交易成功
        /// </summary>
        public const string PAYSUCCESS = "01";

        /// <summary>
        /// 交易失败
        /// </summary>
        public const string PAYERROR = "02";

        /// <summary>
        /// 已申请退款
        /// </summary>
        public const string REFUNDAPPLIED = "04";

        /// <summary>
        /// 退款成功
        /// </summary>
        public const string REFUNDSUCCESS = "05";

        /// <summary>
        /// 退款失败
        /// </summary>
        public const string REFUNDERROR = "06";
    }
}
