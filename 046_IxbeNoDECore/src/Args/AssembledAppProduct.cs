using System;

namespace IxbeNo.DE.Core.Args
{
    /// <summary>
    /// 组装件数据
    /// </summary>
    [Serializable]
    public class AssembledAppProduct
    {
        /// <summary>
        /// BOM的物料内码
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 组装件的当前选择的物料内码
        /// </summary>
        public int MaterialId { get; set; }
    }
}
