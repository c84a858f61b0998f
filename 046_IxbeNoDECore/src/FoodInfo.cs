namespace IxbeNo.DE.Core
{
    /// <summary>
    /// Suggested sales quantity of one dish in one department of one organisation, used as food
    /// estimation input.
    /// </summary>
    public class FoodInfo
    {  
        /// <summary>
        /// 组织ID
        /// </summary>
        public long FOrgID { get; set; }
        /// <summary>
        /// 档口ID
        /// </summary>
        public long FDeptID { get; set; }
        /// <summary>
        /// 菜式ID
        /// </summary>
        public long FFoodID { get; set; }
        /// <summary>
        /// 建议销量
        /// </summary>
        public decimal FQty { get; set; }
        /// <summary>
        /// 所来源的机构币的餐别段 如：早餐,午餐,晚餐
        /// </summary>
        public string FMealTimes { get; set; }
        /// <summary>
        /// 建议销量-》估食分析建议销量表.否
        /// </summary>
        public string FBillNo { get; set; }

    }
}
