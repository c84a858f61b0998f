using System;

namespace IxbeNo.DE.Core.Args
{
    /// <summary>
    /// 物料BOM信息
    /// </summary>
    [Serializable]
    public class MaterialBomInfo
    {
        // 物料
        public int MaterialId { get; set; }
        // BOM
        public int BomId { get; set; }
        // 数量
        public int NeedQty { get; set; }

    }
}
