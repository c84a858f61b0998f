namespace IxbeNo.DE.Mobile.Common.Core
{
    /// <summary>
    /// 应用类型
    /// </summary>
    public enum MobileAppType
    {
        /// <summary>
        /// 微信 = 1
        /// </summary>
        WeChat = 1,

        /// <summary>
        /// 云之家 = 2
        /// </summary>
        CloudHub = 2,

        /// <summary>
        /// 企业微信 = 3
        /// </summary>
        CompanyWeChat = 3,

        /// <summary>
        /// 钉钉 = 4
        /// </summary>
        DingTalk = 4,

        /// <summary>
        /// 微信小程序 = 5
        /// </summary>
        WXMiniProgram = 5,

        /// <summary>
        /// 通用客户端 = 101
        /// </summary>
        CommonClient = 101,

        /// <summary>
        /// 企业微信（公众号方式） = 6
        /// </summary>
        EnterpriseWeChat = 6,

        /// <summary>
        /// 企业微信（第三方应用） = 7
        /// </summary>
        WeChatCompany = 7
    }
}
