namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 65 to 70 match PaymentType; 71 to 73 exist only for credit flow records.
    /// </summary>
    public enum FlowRecordsType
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
        Return = 70,
        /// <summary>
        /// 信用初始化
        /// </summary>
        CreditInitialize = 71,
        /// <summary>
        /// 调增信用
        /// </summary>
        IncreaseCredit = 72,
        /// <summary>
        /// 调减信用
        /// </summary>
        ReduceCredit = 73
    }

    /// <summary>
    /// Values start at 0, so an unset integer field reads as StoredValue.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// 储蓄账户
        /// </summary>
        StoredValue = 0, 
        /// <summary>
        /// 信用账户
        /// </summary>
        Credit = 1, 
        /// <summary>
        /// 积分账户
        /// </summary>
        Points = 2, 
        /// <summary>
        /// 余额账户
        /// </summary>
        Balance = 3,
        /// <summary>
        /// 备用账户
        /// </summary>
        Reserve = 4
    }

    /// <summary>
    /// Rule1 is 0 and therefore the default when no value is stored.
    /// </summary>
    public enum PlatShareRule
    {
        /// <summary>
        /// 平台分享规则，规则1：忽视禁用，按应享规则（默认）
        /// </summary>
        Rule1 = 0,
        /// <summary>
        /// 平台分享规则，规则2：忽视分享为按禁用原则，照常分享
        /// </summary>
        Rule2 = 1
    }
}
