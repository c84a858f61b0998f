/*
 * Holds one set of dining summary figures as plain settable properties with no logic of their own.
 * Counts are int, amounts and the two quantity totals are decimal, and the per-category shares are
 * strings, so a finished text such as a rounded percentage with its sign can be stored as is.
 * Store name, store number, date range and terminal are text too, so a single string can carry
 * several joined values. Nothing is computed here: whatever fills an instance decides every value,
 * and any string left unset stays null.
 */
namespace IxbeNo.DE.App.Dining.Report
{
    // 描述报表数据的类
    internal class BusinessStatusData
    {
        // 平均成交金额
        public decimal AverageDealAmount { get; set; }

        // 其他金额
        public decimal BesidesAmount { get; set; }

        // 其他数量
        public int BesidesCount { get; set; }

        // 其他比例
        public string BesidesRate { get; set; }

        // 早餐金额
        public decimal BreakfastAmount { get; set; }

        // 早餐数量
        public int BreakfastCount { get; set; }

        // 早餐比例
        public string BreakfastRate { get; set; }

        // 退菜金额
        public decimal CancelAmount { get; set; }

        // 退菜数量
        public int CancelCount { get; set; }

        // Id
        public long CurrId { get; set; }

        // 日期
        public string Date { get; set; }

        // 日结差异金额
        public decimal DayDiffAmount { get; set; }

        // 成交单数
        public int DealCount { get; set; }

        /// <summary>
        /// Amount partner of DiscardCount, following the same decimal-amount and int-count pairing
        /// used for the give, cancel, meals and return figures.
        /// </summary>
        public decimal DiscardAmount { get; set; }

        /// <summary>
        /// Count partner of DiscardAmount, an int like every other property whose name ends in
        /// Count.
        /// </summary>
        public int DiscardCount { get; set; }

        // 促销优惠金额
        public decimal EarlyAndAmount { get; set; }

        // 堂食金额
        public decimal EatInAmount { get; set; }

        // 堂食数量
        public int EatInCount { get; set; }

        // 堂食比例
        public string EatInRate { get; set; }

        // 赠送金额
        public decimal GiveAmount { get; set; }

        // 赠送数量
        public int GiveCount { get; set; }

        // 上机营业额
        public decimal InMachineQty { get; set; }

        // 午餐金额
        public decimal LunchAmount { get; set; }

        // 午餐数量
        public int LunchCount { get; set; }

        // 午餐比例
        public string LunchRate { get; set; }

        // 就餐金额
        public decimal MealsAmount { get; set; }

        // 就餐数量
        public int MealsCount { get; set; }

        // 超时优惠金额
        public decimal MoreLateAmount { get; set; }

        // 未转台金额
        public decimal NotTurnTableAmount { get; set; }

        // 门店名称
        public string OrgName { get; set; }

        // 门店代码
        public string OrgNumber { get; set; }

        // 人均消费
        public decimal PeopleAverageAmount { get; set; }

        // 就餐人数
        public int PeopleCount { get; set; }

        // 赠送金额
        public decimal PresentAmount { get; set; }

        // 实收备用金金额
        public decimal RealFillingAmount { get; set; }

        // 实存金额
        public decimal RealitySaveAmount { get; set; }

        // 实际总金额
        public decimal RealitySumAmount { get; set; }

        // 补零金额
        public decimal ReplenishingTheFund { get; set; }

        // 退款金额
        public decimal ReturnAmount { get; set; }

        // 退款数量
        public int ReturnCount { get; set; }

        // 抹零金额
        public decimal RoundoffAmount { get; set; }

        // 销售数量合计
        public decimal SalesSumQty { get; set; }

        // 溢收金额
        public decimal ShortageAmount { get; set; }

        // 应存金额
        public decimal ShouldSaveAmount { get; set; }

        // 夜宵金额
        public decimal SupperAmount { get; set; }

        // 夜宵数量
        public int SupperCount { get; set; }

        // 夜宵比例
        public string SupperRate { get; set; }

        // 外卖金额
        public decimal TakeOutAmount { get; set; }

        // 外卖数量
        public int TakeOutCount { get; set; }

        // 外卖比例
        public string TakeOutRate { get; set; }

        // 营业总额
        public decimal Turnover { get; set; }

        // 上机终端
        public string Workstation { get; set; }
    }
}
