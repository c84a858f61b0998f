/*
 * Holds the data shapes exchanged with the platform and WeChat: the service-provider token and the
 * WeChat access token with their expiry times, the result of decoding a card code, the WeChat
 * return codes that this code names, and the member operation types.
 */
namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 服务商 token 与其过期时间（Unix 秒）。
    /// </summary>
    public class AdapterToken
    {
        public string token { get; set; }
        public long expires_time { get; set; }
    }

    /// <summary>
    /// 微信 access_token 与其过期时间（Unix 秒）。
    /// </summary>
    public struct WechatToken
    {
        /// <summary>
        /// WechatToken is a struct, so assigning it or passing it copies both the token and the
        /// expiry.
        /// </summary>
        public string access_token { get; set; }
        public long expires_time { get; set; }
    }

    /// <summary>
    /// 微信卡券 code 解析结果。
    /// </summary>
    public class DecodeEntity
    {
        public string openid { get; set; }
        /// <summary>
        /// Return codes can be compared with the WechatErrorCode constants, where 0 is SUCCESS.
        /// </summary>
        public int errcode { get; set; }
        public string errmsg { get; set; }
        public int customerType { get; set; }
        public WechatCardInfo cardInfo { get; set; }
    }

    /// <summary>
    /// 企业客户（customerType 3）二维码对应的会员卡。
    /// </summary>
    public class WechatCardInfo
    {
        public string card_id { get; set; }
    }

    /// <summary>
    /// 微信接口返回码。
    /// </summary>
    public static class WechatErrorCode
    {
        /// <summary>
        /// The other constants name the token, secret, refresh-token and password-change failures
        /// that WeChat reports.
        /// </summary>
        public const int SUCCESS = 0;
        public const int ERROR_ACCESS_TOKEN_OR_APPSECRET = 40001;
        public const int ERROR_INVALID_ACCESS_TOKEN = 40014;
        public const int ERROR_INVALID_REFRESH_TOKEN = 40030;
        public const int ERROR_ACCESS_TOKEN_EXPIRED = 42001;
        public const int ERROR_REFRESH_TOKEN_EXPIRED = 42002;
        public const int ERROR_USER_PASSWORD_CHANGED = 42007;
    }

    /// <summary>
    /// 操作类型;1:消费;2:会员充值;3:冲正操作;4:退卡;5:退会员费用;6:积分操作;7:金额+积分操作
    /// </summary>
    public enum WechatOperatorType
    {
        Consume = 1,
        Recharge = 2,
        Reverse = 3,
        ReturnCard = 4,
        RefundMemberFee = 5,
        Score = 6,
        AmountAndScore = 7
    }
}
