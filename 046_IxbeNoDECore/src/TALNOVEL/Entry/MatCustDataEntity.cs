using System;

namespace IxbeNo.DE.Core.TALNOVEL.Entry
{
    /// <summary>
    /// 物料替代
    /// </summary>
    public class MatCustDataEntity
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 货主类型
        /// </summary>
        public long OwnerId { get; set; }
        /// <summary>
        /// 所属货主
        /// </summary>
        public long ParentOwnerId { get; set; }
        /// <summary>
        /// 库存组织
        /// </summary>
        public long KeeperId { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public long StockId { get; set; }
        /// <summary>
        /// 仓位
        /// </summary>
        public long CombineId { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public long FoodId { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public long FeelId { get; set; }
        /// <summary>
        /// 库存状态
        /// </summary>
        public long SubStockStatusId { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public long Lot { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime ProduceDate { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// 辅助属性ID
        /// </summary>
        public long AuxPropId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public long BaseUnitId { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        public long StockUnitId { get; set; }
        /// <summary>
        /// 转换单位
        /// </summary>
        public long ExtAuxUnitId { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public long SecUnitId { get; set; }

        /// <summary>
        /// 上游单据类型
        /// </summary>
        public string SubSrcBillType { get; set; }

        /// <summary>
        /// 基本数量
        /// </summary>
        public decimal BaseQty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 实收（领）基本数量
        /// </summary>
        public decimal BaseActualQty { get; set; }
        /// <summary>
        /// 实收（领）数量
        /// </summary>
        public decimal ActualQty { get; set; }
        /// <summary>
        /// 已可替代基本数量
        /// </summary>
        public decimal ReplaceBaseQty { get; set; }
        /// <summary>
        /// 已可替代数量
        /// </summary>
        public decimal ReplaceQty { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal ExtAuxUnitQty { get; set; }
        /// <summary>
        /// 第二辅助单位实收（领）数量
        /// </summary>
        public decimal SecActualQty { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockQty { get; set; }

        /// <summary>
        /// 分录序号
        /// </summary>
        public int SEQ { get; set; }
    }
}
