namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 生产领料的来源单据类型：POS 销售单、菜品报损单。
    /// </summary>
    public enum SubBillType
    {
        POSSales = 0,
        FoodDamageBill = 1
    }
}
