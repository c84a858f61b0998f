namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// 结账单菜品明细
    /// </summary>
    public class PosBillFoodEntry
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 结账单ID
        /// </summary>
        public int FPOSBillId { get; set; }
        /// <summary>
        /// 菜品ID
        /// </summary>
        public int FoodId { get; set; }
        /// <summary>
        /// 菜品名字
        /// </summary>
        public string FoodName { get; set; }
        /// <summary>
        /// 单品菜品金额
        /// </summary>
        public decimal FAmt { get; set; }
        /// <summary>
        /// 单品菜品数量
        /// </summary>
        public decimal FQty { get; set; }
    }
}
