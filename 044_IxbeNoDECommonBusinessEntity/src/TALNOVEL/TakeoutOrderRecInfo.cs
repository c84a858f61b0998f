/*
 * Wraps one download response for takeaway orders: code and message report the outcome, and
 * orderList carries the TakeoutOrder items.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [Description("下载的外卖订单信息（智龙）")]
    public class TakeoutOrderRecInfo
    {
        /// <summary>
        /// 错误编码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public List<TakeoutOrder> orderList { get; set; }

        public string message { get; set; }

        /// <summary>
        /// totalCount is set on its own; nothing here keeps it equal to orderList.Count.
        /// </summary>
        public int totalCount { get; set; }
    }
}
