namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// One reconciliation row per settlement method, comparing POS records with third-party records
    /// by count and by amount.
    /// </summary>
    public class ResponseInfoForPosDzItem
    {
        /// <summary>
        /// 结算方式
        /// </summary>
        public string Jsfs { get; set; }
        /// <summary>
        /// POS笔数
        /// </summary>
        public int PosNum { get; set; }
        /// <summary>
        ///第三方笔数
        /// </summary>
        public int ThirdNum { get; set; } 
        /// <summary>
        /// POS金额
        /// </summary>
        public decimal PosAmt { get; set; }
        /// <summary>
        /// 第三方金额
        /// </summary>
        public decimal ThirdAmt { get; set; }
        /// <summary>
        /// 免单金额
        /// </summary>
        public decimal AutoAmt { get; set; }
        /// <summary>
        /// 差异金额
        /// </summary>
        public decimal DifferAmt { get; set; }
    }
}
