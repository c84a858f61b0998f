namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 预估/决算统计类型
    /// </summary>
    public enum EstimateSumType
    {
        /// <summary>
        /// Values start at 1, so default(EstimateSumType) is 0 and matches no member.
        /// </summary>
        Org = 1,
        ServiceCompany = 2,
        Area = 3,
        Brand = 4,
        Material = 5
    }
}
