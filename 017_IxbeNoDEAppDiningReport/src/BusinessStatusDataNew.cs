/*
 * A plain data holder for one dining business status report: organisation and workstation
 * identity, then turnover, deal and people counts, per-meal and per-service-type counts, amounts
 * and rates, returns, gifts, cancellations, vouchers, waivers, and the cash reconciliation
 * figures. It has no logic of its own, so derived values such as the averages, the rate strings
 * and the shortage amounts are only as consistent as the code that fills them in.
 */
namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// The class has no access modifier, so it is internal and usable only within its own assembly.
    /// With no constructor, a new instance starts with every string property null and every numeric
    /// property zero. Readers should treat a null string as "not set" rather than as empty text.
    /// </summary>
    class BusinessStatusDataNew
    {

        /// <summary>
        /// Free text with no validation, so any value, including null or empty, is accepted as
        /// given.
        /// </summary>
        public string OrgName { get; set; }
        public string OrgNumber { get; set; }
        /// <summary>
        /// The date is kept as a string, not a DateTime, so it is neither parsed nor checked here.
        /// Sorting or comparing reports by this property compares text, which matches date order
        /// only if the producer writes one fixed, zero-padded format.
        /// </summary>
        public string Date { get; set; }
        public string Workstation { get; set; }
        /// <summary>
        /// Decimal rather than int, so fractional quantities are kept without rounding.
        /// </summary>
        public decimal InMachineQty { get; set; }
        /// <summary>
        /// A long that defaults to zero on a new instance, so a zero value cannot be told apart
        /// from a value that was never assigned.
        /// </summary>
        public long CurrId { get; set; }
        /// <summary>营业额</summary>
        public decimal Turnover { get; set; }
        /// <summary>交易次数</summary>
        public int DealCount { get; set; }
        /// <summary>每笔平均交易金额</summary>
        public decimal AverageDealAmount { get; set; }
        /// <summary>人数</summary>
        public int PeopleCount { get; set; }
        /// <summary>人均消费</summary>
        public decimal PeopleAverageAmount { get; set; }

        /// <summary>早餐次数</summary>
        public int BreakfastCount { get; set; }
        /// <summary>早餐金额</summary>
        public decimal BreakfastAmount { get; set; }
        /// <summary>早餐占比</summary>
        public string BreakfastRate { get; set; }

        /// <summary>午餐次数</summary>
        public int LunchCount { get; set; }
        /// <summary>午餐金额</summary>
        public decimal LunchAmount { get; set; }
        /// <summary>午餐占比</summary>
        public string LunchRate { get; set; }

        /// <summary>晚餐次数</summary>
        public int SupperCount { get; set; }
        /// <summary>晚餐金额</summary>
        public decimal SupperAmount { get; set; }
        /// <summary>晚餐占比</summary>
        public string SupperRate { get; set; }


        /// <summary>堂食次数</summary>
        public int EatInCount { get; set; }
        /// <summary>堂食金额</summary>
        public decimal EatInAmount { get; set; }
        /// <summary>堂食占比</summary>
        public string EatInRate { get; set; }

        /// <summary>外卖次数</summary>
        public int TakeOutCount { get; set; }
        /// <summary>外卖金额</summary>
        public decimal TakeOutAmount { get; set; }
        /// <summary>外卖占比</summary>
        public string TakeOutRate { get; set; }

        /// <summary>其他次数</summary>
        public int BesidesCount { get; set; }
        /// <summary>其他金额</summary>
        public decimal BesidesAmount { get; set; }
        /// <summary>其他占比</summary>
        public string BesidesRate { get; set; }

        /// <summary>退单次数</summary>
        public int ReturnCount { get; set; }
        /// <summary>退单金额</summary>
        public decimal ReturnAmount { get; set; }


        /// <summary>非转台加价金额</summary>
        public decimal NotTurnTableAmount { get; set; }

        /// <summary>提前加价</summary>
        public decimal EarlyAndAmount { get; set; }

        /// <summary>超时收费</summary>
        public decimal MoreLateAmount { get; set; }

        /// <summary>出品数量</summary>
        public decimal SalesSumQty { get; set; }

        /// <summary>赠送次数</summary>
        public int GiveCount { get; set; }
        /// <summary>赠送金额</summary>
        public decimal GiveAmount { get; set; }

        /// <summary>撤销次数</summary>
        public int CancelCount { get; set; }
        /// <summary>撤销金额</summary>
        public decimal CancelAmount { get; set; }

        /// <summary>餐券次数</summary>
        public int MealsCount { get; set; }
        /// <summary>餐券金额</summary>
        public decimal MealsAmount { get; set; }

        /// <summary>免单次数</summary>
        public int DiscardCount { get; set; }
        /// <summary>免单金额</summary>
        public decimal DiscardAmount { get; set; }

        /// <summary>免零支付</summary>
        public decimal RoundoffAmount { get; set; }
        /// <summary>溢短款</summary>
        public decimal ShortageAmount { get; set; }
        //排除以前日期统计的补充备用金
        public decimal  ReplenishingTheFund { get; set; }
        /// <summary>应交款</summary>
        public decimal ShouldSaveAmount { get; set; }
        /// <summary>实交款</summary>
        public decimal RealitySaveAmount { get; set; }
        /// <summary>当日溢短款</summary>
        public decimal DayDiffAmount { get; set; }
        /// <summary>实交合计</summary>
        public decimal RealitySumAmount { get; set; }
        /// <summary>暂存款</summary>
        public decimal PresentAmount { get; set; }
        /// <summary>实补备用金</summary>
        public decimal RealFillingAmount { get; set; }
    }
}
