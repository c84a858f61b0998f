namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 会员相关结算方式类别（T_BD_SETTLETYPE.FSETTLECATEGORY）
    /// </summary>
    public enum CRMSettleTypeCategory
    {
        /// <summary>会员卡（储值）</summary>
        CARD = 49,
        /// <summary>会员积分</summary>
        CRMSCORE = 50,
        /// <summary>充值券</summary>
        RECHARGECOUPON = 201,
    }

    /// <summary>
    /// 会员卡流水方向（FDIRECTIONID）
    /// </summary>
    public enum EM_CardJournalType
    {
        消费 = 1,
        冲销 = 2,
    }

    /// <summary>
    /// 储值优惠方式（FPREFKIND）
    /// </summary>
    public enum CardPrefKind
    {
        賬戶優惠 = 1,
        積分優惠 = 2,
        優惠券 = 3,
    }

    /// <summary>
    /// 操作来源（FOPSOURCETYPE）：POS、微信会员、CRM 后台
    /// </summary>
    public enum EM_CardComeFrom
    {
        POS = 1,
        WeChat = 2,
        CRM = 3,
    }

    /// <summary>
    /// 冻结类型
    /// </summary>
    public enum FreezeType
    {
        /// <summary>储值冻结</summary>
        Store = 1,
    }
}
