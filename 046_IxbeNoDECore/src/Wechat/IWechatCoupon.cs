/*
 * Declares the coupon operations on the platform: creating a coupon rule, deleting one, and
 * reporting a coupon as consumed. Each of them answers with a WechatContract.
 */
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.Core.Wechat.Entity;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 微信卡券：建券规则、删券规则、核销。
    /// </summary>
    public interface IWechatCoupon
    {
        WechatContract CreateWxCouponRule(WechatCouponEntity entity);

        WechatContract DeleteWxCouponRule(int ruleId, int type);

        WechatContract ConsumeWxCoupon(int ruleId, int type, string code, string activeId = "", decimal publishDate = 0, decimal endTime = 0, string prizeString = "");
    }
}
