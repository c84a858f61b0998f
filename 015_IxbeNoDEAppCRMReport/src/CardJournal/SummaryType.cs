namespace IxbeNo.DE.App.CRM.Report.CardJournal
{
    /// <summary>
    ///  需要执行汇总的类型
    /// </summary>
    public enum SummaryType
    {
        /// <summary>
        /// 根据单据列表汇总
        /// </summary>
        SUAMMAYBYBILLLIST = 0,
        /// <summary>
        /// 根据商品列表汇总
        /// </summary>
        SUAMMAYBYFOODLIST = 1
    }
}
