namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 材料预估决算材料分组 加权平均方案
    /// </summary>
    public enum Arithmetic
    {
        /// <summary>
        /// 移动加权平均
        /// </summary>
        MoveWeightedAverage = 1,

        /// <summary>
        /// 算数平均
        /// </summary>
        Average = 2,

        /// <summary>
        /// 订货预测：单个周期天数×统计周期个数（预测方案 FPredictAlgorithm = 1）
        /// </summary>
        Recently = 1,

        /// <summary>
        /// 订货预测：统计历史数据时长（预测方案 FPredictAlgorithm = 2）
        /// </summary>
        Status = 2
    }
}
