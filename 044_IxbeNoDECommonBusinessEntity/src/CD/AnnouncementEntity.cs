/*
 * Defines a query argument for announcements, with an organisation, a date range held as strings,
 * paging values and a keyword, and the announcement record it goes with; both are plain property
 * bags with no logic.
 */
namespace IxbeNo.DE.Common.BusinessEntity.CD
{   public class AnnouncementArgEntity
    {
        public long FOrgId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// StartRow and Limit are plain ints with no range checks here, so any paging bounds are up
        /// to the code that reads them.
        /// </summary>
        public int StartRow { get; set; }
        public int Limit { get; set; }
        public string SearchKeyword { get; set; }
    }
     public class Announcement
    {
        public long FOrgId { get; set; }
         /// <summary>
        /// 标题
        /// </summary>
        public string FTitle {get;set;}
        /// <summary>
        /// 内容
        /// </summary>
        public string FContent { get;set;}
        /// <summary>
        /// 发布日期
        /// </summary>
        public string FApproveDate {get;set;}
        /// <summary>
        /// 轮播间隔时间
        /// </summary>
        public long FRotationLength { get; set; }
        /// <summary>
        /// 有效截止时间
        /// </summary>
        public string FDistrDate { get; set; }
    }
}
