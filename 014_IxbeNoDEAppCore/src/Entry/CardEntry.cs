namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// 卡余额数据实体
    /// </summary>
    public class CardEntry
    {
        /// <summary>
        /// 会员卡发卡流水表ID
        /// </summary>
        public long FID { get; set; }

        /// <summary>
        /// 卡片当前余额
        /// </summary>
        public decimal FCurrentBalance { get; set; }

        /// <summary>
        /// 本金账户余额
        /// </summary>
        public decimal FPrincipalBalance { get; set; }

        /// <summary>
        /// 赠送账户余额
        /// </summary>
        public decimal FPresentBalance { get; set; }

        /// <summary>
        /// 卡积分
        /// </summary>
        public decimal FTotalScore { get; set; }

        /// <summary>
        /// 卡累计积分
        /// </summary>
        public decimal FAccumulativeTotalScore { get; set; }

        /// <summary>
        /// 可用积分
        /// </summary>
        public decimal FUsableTotalScore { get; set; }

        /// <summary>
        /// 储值总金额
        /// </summary>
        public decimal FStoreAmount { get; set; }

        /// <summary>
        /// 本金账户储值累计金额
        /// </summary>
        public decimal FPrincipalAmount { get; set; }

        /// <summary>
        /// 赠送账户储值累计金额
        /// </summary>
        public decimal FPresentAmount { get; set; }

        /// <summary>
        /// 有赠送款消费累计金额
        /// </summary>
        public decimal FRelConsumeAmount { get; set; }

        /// <summary>
        /// 无赠送款消费累计金额
        /// </summary>
        public decimal FPresentConsumeAmount { get; set; }

        /// <summary>
        /// 持卡客人已开票的累计消费金额
        /// </summary>
        public decimal FInvoicedAmount { get; set; }

        /// <summary>
        /// 未开票累计消费金额
        /// </summary>
        public decimal FUnInvoicedAmount { get; set; }

        /// <summary>
        /// 担保金 v5.5新增 赊欠账金额
        /// </summary>
        public decimal FPledgeAmount { get; set; }

        /// <summary>
        /// 记录更新版本号
        /// </summary>
        public int FVersion { get; set; }

    }
}
