namespace IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail
{
    /// <summary>
    /// Codes share values with FlowRecordsType 65 to 70, so a value converts between the two enums
    /// without a lookup.
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// 充值
        /// </summary>
        Recharge = 65,
        /// <summary>
        /// 提现
        /// </summary>
        WithdrawCash = 66,
        /// <summary>
        /// 支付
        /// </summary>
        Pay = 67,
        /// <summary>
        /// 冻结
        /// </summary>
        Freeze = 68,
        /// <summary>
        /// 解冻
        /// </summary>
        UnFreeze = 69,
        /// <summary>
        /// 退货
        /// </summary>
        Return = 70
    }
}
