/*
 * Numbers the ways points can be exchanged: cash, consumption, gift or coupon, from 1 to 4.
 */
namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 积分兑换类型
    /// </summary>
    public enum ScoreConvertType
    {
        ScoreToCash = 1,
        ScoreToConsume = 2,
        ScoreToGift = 3,
        ScoreToCoupon = 4,
    }
}
