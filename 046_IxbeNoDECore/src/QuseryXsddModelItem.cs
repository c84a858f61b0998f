namespace IxbeNo.DE.Core
{
    /// <summary>
    /// One sales order as the supply platform's order query returns it, and the outcome of that
    /// query: code 200 found, -1 the call failed, other codes not (yet) found.
    /// </summary>
    public class QuseryXsddModelItem
    {
        public int code { get; set; }

        public string message { get; set; }

        /// <summary>
        /// 平台销售订单号
        /// </summary>
        public string omsOrderNo { get; set; }
    }
}
