namespace IxbeNo.DE.App.Dining.Report
{
    /// <summary>
    /// 营业状况统计表
    /// </summary>
    class BusinessStatusData_New
    {
        /// <summary>
        /// 平均消费
        /// </summary>
        public decimal AverageDealAmount { get; set; }

        /// <summary>
        /// 其他消费金额
        /// </summary>
        public decimal BesidesAmount { get; set; }

        /// <summary>
        /// 其他消费人数
        /// </summary>
        public int BesidesCount { get; set; }

        /// <summary>
        /// 其他比率
        /// </summary>
        public string BesidesRate { get; set; }

        /// <summary>
        /// 早餐消费金额
        /// </summary>
        public decimal BreakfastAmount { get; set; }

        /// <summary>
        /// 早餐消费人数
        /// </summary>
        public int BreakfastCount { get; set; }

        /// <summary>
        /// 早餐比率
        /// </summary>
        public string BreakfastRate { get; set; }

        /// <summary>
        /// 退单金额
        /// </summary>
        public decimal CancelAmount { get; set; }

        /// <summary>
        /// 退单份数
        /// </summary>
        public int CancelCount { get; set; }

        /// <summary>
        /// 货币ID
        /// </summary>
        public long CurrId { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// 日溢缺的回款
        /// </summary>
        public decimal DayDiffAmount { get; set; }

        /// <summary>
        /// 营业单数
        /// </summary>
        public int DealCount { get; set; }

        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal DiscardAmount { get; set; }

        /// <summary>
        /// 抹零人数
        /// </summary>
        public int DiscardCount { get; set; }

        /// <summary>
        /// 早点及夜宵
        /// </summary>
        public decimal EarlyAndAmount { get; set; }

        /// <summary>
        /// 堂吃消费金额
        /// </summary>
        public decimal EatInAmount { get; set; }

        /// <summary>
        /// 堂吃消费人数
        /// </summary>
        public int EatInCount { get; set; }

        /// <summary>
        /// 堂吃比率
        /// </summary>
        public string EatInRate { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveAmount { get; set; }

        /// <summary>
        /// 赠送份数
        /// </summary>
        public int GiveCount { get; set; }

        /// <summary>
        /// 在机台数
        /// </summary>
        public decimal InMachineQty { get; set; }

        /// <summary>
        /// 午餐消费金额
        /// </summary>
        public decimal LunchAmount { get; set; }

        /// <summary>
        /// 午餐消费人数
        /// </summary>
        public int LunchCount { get; set; }

        /// <summary>
        /// 午餐比率
        /// </summary>
        public string LunchRate { get; set; }


        /// <summary>
        /// 就餐金额
        /// </summary>
        public decimal MealsAmount { get; set; }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int MealsCount { get; set; }

        /// <summary>
        /// 过晚及久候
        /// </summary>
        public decimal MoreLateAmount { get; set; }

        /// <summary>
        /// 未转金额
        /// </summary>
        public decimal NotTurnTableAmount { get; set; }

        /// <summary>
        /// 组织名称
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// 组织编码
        /// </summary>
        public string OrgNumber { get; set; }

        /// <summary>
        /// 人均消费
        /// </summary>
        public decimal PeopleAverageAmount { get; set; }

        /// <summary>
        /// 营业人数
        /// </summary>
        public int PeopleCount { get; set; }

        /// <summary>
        /// 招待金额
        /// </summary>
        public decimal PresentAmount { get; set; }

        /// <summary>
        /// 短溢
        /// </summary>
        public decimal RealFillingAmount { get; set; }

        /// <summary>
        /// 实存金额
        /// </summary>
        public decimal RealitySaveAmount { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal RealitySumAmount { get; set; }

        /// <summary>
        /// 上缴金额
        /// </summary>
        public decimal ReplenishingTheFund { get; set; }

        /// <summary>
        /// 返回金额
        /// </summary>
        public decimal ReturnAmount { get; set; }

        /// <summary>
        /// 返回份数
        /// </summary>
        public int ReturnCount { get; set; }

        /// <summary>
        /// 舍零金额
        /// </summary>
        public decimal RoundoffAmount { get; set; }

        /// <summary>
        /// 出品数量
        /// </summary>
        public decimal SalesSumQty { get; set; }

        /// <summary>
        /// 短缺金额
        /// </summary>
        public decimal ShortageAmount { get; set; }

        /// <summary>
        /// 应存金额
        /// </summary>
        public decimal ShouldSaveAmount { get; set; }

        /// <summary>
        /// 宵夜消费金额
        /// </summary>
        public decimal SupperAmount { get; set; }

        /// <summary>
        /// 宵夜消费人数
        /// </summary>
        public int SupperCount { get; set; }

        /// <summary>
        /// 宵夜比率
        /// </summary>
        public string SupperRate { get; set; }

        /// <summary>
        /// 外卖消费金额
        /// </summary>
        public decimal TakeOutAmount { get; set; }

        /// <summary>
        /// 外卖消费人数
        /// </summary>
        public int TakeOutCount { get; set; }

        /// <summary>
        /// 外卖比率
        /// </summary>
        public string TakeOutRate { get; set; }

        /// <summary>
        /// 营业额
        /// </summary>
        public decimal Turnover{ get; set; }

        /// <summary>
        /// 工作站名称
        /// </summary>
        public string Workstation { get; set; }
    }
}
