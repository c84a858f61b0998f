/*
 * Wraps a downloaded batch of takeaway orders: success flags the outcome and data carries the
 * TakeAwayOrder list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [Description("下载的外卖订单信息")]
    public class TakeAwayOrderRecInfo
    {
        /// <summary>
        /// 成功
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public List<TakeAwayOrder> data { get; set; }
    }
}
