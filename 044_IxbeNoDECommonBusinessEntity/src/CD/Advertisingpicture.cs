namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// One advertisement with up to five picture fields; unused slots are left null.
    /// </summary>
    public class Advertisingpicture
    {
         /// <summary>
        /// 组织ID
        /// </summary>
        public long FOrgId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string FTitle{get;set;}
        /// <summary>
        /// 发布日期
        /// </summary>
        public string FApproveDate {get;set;}
        /// <summary>
        /// 有效截止时间
        /// </summary>
        public string FDistrDate {get;set;}
        /// <summary>
        /// 轮播间隔时间
        /// </summary>
        public long FRotationLength { get; set; }
        /// <summary>
        /// 广告图1
        /// </summary>
        public string FPicture1 { get; set; }
         /// <summary>
        /// 广告图2
        /// </summary>
        public string FPicture2 { get; set; }
         /// <summary>
        /// 广告图3
        /// </summary>
        public string FPicture3 { get; set; }
        /// <summary>
        /// 广告图4
        /// </summary>
        public string FPicture4 { get; set; }
         /// <summary>
        /// 广告图5
        /// </summary>
        public string FPicture5 { get; set; }
    }
}
