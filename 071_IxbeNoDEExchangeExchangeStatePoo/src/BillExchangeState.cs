using System;

namespace IxbeNo.DE.Exchange.ExchangeStatePool
{
    /// <summary>
    /// 同步单据状态
    /// </summary>
    public class BillExchangeState
    {
        /// <summary>
        /// 业务对象内码
        /// </summary>
        public long BillID { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime ShopDay { get; set; }
        /// <summary>
        /// 同步单据的MD5摘要
        /// </summary>
        public string BillMD5 { get; set; }

        /// <summary>
        /// 同步的序列号
        /// </summary>
        public string SeqUID { get; set; }
        /// <summary>
        /// -1:导入调整 0：导入成功 2：未收到客户端的反馈 3：客户端执行成功
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 同步反馈的信息
        /// </summary>
        public string Msg { get; set; }
    }
}
