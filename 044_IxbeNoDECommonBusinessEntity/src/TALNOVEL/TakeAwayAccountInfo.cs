namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// 外卖平台访问的参数信息
    /// </summary>
    public class TakeAwayAccountInfo
    {
        /// <summary>
        /// 账号ID
        /// </summary>
        public long FAccountId { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public string FAppID { get; set; }

        /// <summary>
        /// KEY
        /// </summary>
        public string FMD5Key { get; set; }

        /// <summary>
        /// 服务器的地址
        /// </summary>
        public string FServerUrl { get; set; }

        /// <summary>
        /// 商家编码
        /// </summary>
        public string FMCode { get; set; }

        /// <summary>
        /// 外卖地址
        /// </summary>
        public string FTakeawayUrl { get; set; }

        /// <summary>
        /// 每天下载订单的时间间隔
        /// </summary>
        public int FAccIntervalDays { get; set; }

        /// <summary>
        /// 第三方平台
        /// </summary>
        public string FThirdPlat { get; set; }
    }
}
