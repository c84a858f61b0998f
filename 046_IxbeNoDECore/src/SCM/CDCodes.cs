namespace IxbeNo.DE.Core.SCM
{
    /// <summary>取消/关闭状态: A not cancelled (closed), B cancelled (closed).</summary>
    public enum CancelStatus
    {
        A,
        B
    }

    /// <summary>
    /// The distribution bills a cancelled estimate made: A the outbound stock bills (T_SAL_OUTSTOCK),
    /// B the goods applications.
    /// </summary>
    public enum CDDocStatus
    {
        A,
        B
    }

    /// <summary>
    /// 配送价格来源 (system parameter FRGCDPriceSrc): A the latest purchase price, B the allotment
    /// (distribution) price list, C the price list only, D the shop's stock price (no price list).
    /// </summary>
    public enum CDPriceSrcCode
    {
        A,
        B,
        C,
        D
    }
}
