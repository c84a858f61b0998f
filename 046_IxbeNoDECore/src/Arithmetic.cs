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
        Average = 2
    }
}
