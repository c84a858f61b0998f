namespace IxbeNo.DE.SCM.Common.Core
{
    /// <summary>
    /// 支付操作定义
    /// </summary>
    public static class PayOperationName
    {
        /// <summary>
        /// 微信H5支付
        /// </summary>
        public const string WXH5Pay = "微信H5支付";

        /// <summary>
        /// 微信公众号支付
        /// </summary>
        public const string WXPublicPay = "微信公众号支付";

        /// <summary>
        /// 阿里H5支付
        /// </summary>
        public const string AliH5Pay = "阿里H5支付";

        /// <summary>
        /// 查询订单
        /// </summary>
        public const string QueryOrder = "查询订单支付结果";

        /// <summary>
        /// 申请退款
        /// </summary>
        public const string Refund = "申请退款";

        /// <summary>
        /// 退款查询
        /// </summary>
        public const string QueryRefund = "退款查询";

        /// <summary>
        /// 微信小程序支付
        /// </summary>
        public const string WXMiniProgramPay = "微信小程序支付";
    }
}
