namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 单据行的标记：Changed 为经替代改动过的行。
    /// </summary>
    public enum FBillMark
    {
        Changed = 1
    }
}
