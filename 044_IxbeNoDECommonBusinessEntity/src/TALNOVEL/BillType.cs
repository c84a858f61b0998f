namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// 外卖单据类型: which platform's takeaway bills or orders a download or check works on.
    /// </summary>
    public enum BillType
    {
        MTBill,
        ELMBill,
        MTOrder,
        ELMOrder,
        MianTuanBill,
        MianTuanBill1,
        ELMBill1,
        Meituan,
        Eleme
    }
}
