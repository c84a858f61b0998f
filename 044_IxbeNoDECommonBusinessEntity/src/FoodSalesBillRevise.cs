namespace IxbeNo.DE.Common.BusinessEntity
{
    /// <summary>
    /// The start date is kept as text, so its format depends on the caller that builds it.
    /// </summary>
    public class FoodSalesBillRevise
    {
        /// <summary>
        /// 餐厅组织ID
        /// </summary>
        public int Forgid { get;set; }
        
        /// <summary>
        /// 餐厅组织名
        /// </summary>
        public string Forgname { get; set; }
        
        /// <summary>
        /// 财务时间
        /// </summary>
        public string FstartDate { get; set; }
    }
}
