namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 模板消息的通知类型（ntype），会员业务消息均为1。
    /// </summary>
    public enum WechatMessageType
    {
        Billing = 1,
        StoreValueMessage = 1
    }

    /// <summary>
    /// 通知类型（ntype）：实时通知。
    /// </summary>
    public static class NotifyType
    {
        public const int REALTIME = 1;
    }

    /// <summary>
    /// 积分类通知（ntype）。
    /// </summary>
    public enum NoticeMessageType
    {
        INTEGRAL = 1
    }

    /// <summary>
    /// 会员操作消息（itype）：2 账户充值。
    /// </summary>
    public enum MemberOpType
    {
        Topup = 2
    }

    /// <summary>
    /// 会员业务消息（itype）：2 会员储值。
    /// </summary>
    public enum InfoTypeEnum
    {
        CrmStore = 2
    }

    /// <summary>
    /// 积分消息（itype）：13 积分兑换优惠券。
    /// </summary>
    public enum IntegralMessageType
    {
        INTEGRAL_COUPON_TYPE = 13
    }

    /// <summary>
    /// 优惠券消息（itype）：21 优惠券。
    /// </summary>
    public static class WechatType
    {
        public const int COUPON = 21;
    }
}
