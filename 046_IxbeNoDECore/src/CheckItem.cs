using System.Collections.Generic;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 巡检项目对象
    /// </summary>
    public class CheckItem
    {


        /// <summary>
        /// 巡检项目
        /// </summary>
        public string FCheckItem { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string FBillName { get; set; }
        /// <summary>
        /// 评分项目
        /// </summary>
        public string FCheckItemName { get; set; }

        /// <summary>
        /// 参考类型（1-AI模型，2-参考值范围）
        /// </summary>
        public int FCheckType { get; set; }

        /// <summary>
        /// 评分类型（1-打分，2-评级）
        /// </summary>
        public int FItemType { get; set; }

        /// <summary>
        /// 项目明细
        /// </summary>
        public List<CheckItemDetail> FItemDetials { get; set; }
    }

    /// <summary>
    /// 巡检项目明细对象
    /// </summary>
    public class CheckItemDetail
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string FDate { get; set; }

        /// <summary>
        /// SQL
        /// </summary>
        public string FSql { get; set; }
    }


    /// <summary>
    /// 巡检项目考核结果对象
    /// </summary>
    public class CheckItemResult
    {
        /// <summary>
        /// 巡检项目
        /// </summary>
        public string FCheckItem { get; set; }

        /// <summary>
        /// 评分项目
        /// </summary>
        public string FCheckItemName { get; set; }

        /// <summary>
        /// 考核结果(0-不合格，1-合格)
        /// </summary>
        public int FCheckResult { get; set; }

        /// <summary>
        /// 考核结果明细
        /// </summary>
        public List<CheckItemResultDetail> FDetails { get; set; }
    }

    /// <summary>
    /// 巡检项目考核结果明细对象
    /// </summary>
    public class CheckItemResultDetail
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int FSeq { get; set; }

        /// <summary>
        /// 结果消息
        /// </summary>
        public string FMessage { get; set; }
    }
}
