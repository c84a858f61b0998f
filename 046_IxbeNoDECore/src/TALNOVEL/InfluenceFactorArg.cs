using System;

namespace IxbeNo.DE.Core.TALNOVEL
{

    /// <summary>
    /// 季节因素参数
    /// </summary>
    [Serializable]
    public class InfluenceFactorArg
    {

        /// <summary>
        /// 影响因素
        /// </summary>
        public string InfluenceFactor { get; set; }

        /// <summary>
        /// 影响因素权重
        /// </summary>
        public decimal EffectValue { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        public string EntryText { get; set; }

        /// <summary>
        /// 类型
        ///  default 正常事件、holiday 节假日、Auto  自然周期
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 性质
        /// 剔除 excludes
        /// </summary>
        public string NatureCompute { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime EstimateDate { get; set; }

        /// <summary>
        /// 特殊类型 X 法
        /// </summary>
        public string SpecialType { get; set; }

        /// <summary>
        /// 事件明称
        /// </summary>
        public string EventName { get; set; }


    }
}
