using System;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// 外卖平台访问的返回信息
    /// </summary>
    public class TakeAwayResponseInfo
    {
        /// <summary>
        /// 创建组织ID
        /// </summary>
        public long FOrgID { get; set; }

        /// <summary>
        /// 执行时间
        /// </summary>
        public DateTime FExecuteTime { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime FDate { get; set; }

        /// <summary>
        /// 成功还是失败
        /// </summary>
        public bool FStatus { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string FMessage { get; set; }
    }
}
