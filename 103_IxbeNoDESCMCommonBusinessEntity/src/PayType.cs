namespace IxbeNo.DE.SCM.Common.BusinessEntity
{
    /// <summary>
    /// Members have explicit values, so their numbers stay the same if members are reordered; 5 to
    /// 8 are not assigned, and Unknow sits apart at -1.
    /// </summary>
    public enum PayType
    {
        WXH5 = 0,
        AliH5 = 1,
        WXPublic = 2,
        WXMiniProgram = 3,
        AliPagePay = 4,
        OtherOnlinePay = 9,
        OtherPay = 10,
        Unknow = -1

    }
}
