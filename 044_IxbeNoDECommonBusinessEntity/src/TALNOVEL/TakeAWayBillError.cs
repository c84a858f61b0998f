using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Error body returned by the platform, which uses message in some replies and msg in others,
    /// so both are kept.
    /// </summary>
    [Description("外卖账单错误信息")]
    public class TakeAWayBillError
    {
        /// <summary>
        /// 错误编码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 错误描述
        /// </summary>
        public string msg { get; set; }
    }
}
