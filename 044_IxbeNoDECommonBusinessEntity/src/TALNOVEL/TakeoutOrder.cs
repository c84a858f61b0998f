/*
 * Holds one downloaded takeaway order, with its dish lines in foodInfo and with FOrgID and FDate
 * for the organization and business date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [Description("外卖订单信息(智龙)")]
    public class TakeoutOrder
    {
        /// <summary>
        /// 创建组织ID
        /// </summary>
        public long FOrgID { get; set; }
        /// <summary>
        /// 订单业务日期
        /// </summary>
        public DateTime FDate { get; set; }

        /// <summary>
        /// Amounts, times and PersonNum are strings, unlike the decimals in TakeAwayOrder, so
        /// consumers must parse them and handle null or empty values.
        /// </summary>
        public string channelId { get; set; }
        public string orderId { get; set; }
        public string orderStatusCode { get; set; }
        public string orderstatus { get; set; }
        public string orderTime { get; set; }
        public string orderAmount { get; set; }
        public string payAmount { get; set; }
        public string PersonNum { get; set; }

        public List<TakeoutOrderEntity> foodInfo { get; set; }

    }
}
