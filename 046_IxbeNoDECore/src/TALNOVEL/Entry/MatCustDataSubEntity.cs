using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core.TALNOVEL.Entry
{
    /// <summary>
    /// 物料内容数据明细
    /// </summary>
    public class MatCustDataSubEntity
    {

        /// <summary>
        /// 物料编码
        /// </summary>
        public long FoodId { get; set; }
        /// <summary>
        /// 组装类型
        /// </summary>
        public long FoodCombineId { get; set; }


        /// <summary>
        /// 上游物料编码
        /// </summary>
        public long ParentMaterialId { get; set; }

        /// <summary>
        /// 下游物料编码
        /// </summary>
        public long SubMaterialId { get; set; }

        /// <summary>
        /// 下游仓库
        /// </summary>
        public long SubStockId { get; set; }
        /// <summary>
        /// 下游库存状态
        /// </summary>
        public long SubStockStatusId { get; set; }


        /// <summary>
        /// 下游单位
        /// </summary>
        public long SubUnitId { get; set; }
        /// <summary>
        /// 下游基本单位
        /// </summary>
        public long SubBaseUnitId { get; set; }

        /// <summary>
        /// 父项物料单位
        /// </summary>
        public long ParentUnitId { get; set; }
        /// <summary>
        /// Holds the parent unit as a DynamicObject beside its id ParentUnitId. The two are
        /// independent properties and nothing in this class keeps them in step, so whoever fills
        /// one must fill the other.
        /// </summary>
        public DynamicObject ParentUnitIdDyObj { get; set; }



        /// <summary>
        /// 上游物料基本单位
        /// </summary>
        public long ParentBaseUnitId { get; set; }

        /// <summary>
        /// 上游单据类型
        /// </summary>
        public string SubSrcBillType { get; set; }

        /// <summary>
        /// 下游实际基本数量（下游基本单位）
        /// </summary>
        public decimal SubActualBaseQty { get; set; }

        /// <summary>
        /// 父项基本数量（父项基本单位）
        /// </summary>
        public decimal ParentBaseQty { get; set; }

        /// <summary>
        /// 下游实际数量（下游单位）
        /// </summary>
        public decimal SubActualQty { get; set; }

        /// <summary>
        /// 父项数量（父项单位）
        /// </summary>
        public decimal ParentQty { get; set; }

        /// <summary>
        /// 分录序号
        /// </summary>
        public int SEQ { get; set; }
    }
}
