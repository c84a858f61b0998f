namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 优惠券状态变更类型（与接触点上传的 FCouponState 一致：1 领取/发放，2 使用）
    /// </summary>
    public enum CouponState
    {
        优惠券领取 = 1,
        优惠券使用 = 2,
    }
}
