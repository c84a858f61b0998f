using System;

namespace IxbeNo.DE.Common.BusinessEntity.CK
{
    /// <summary>
    /// Detail row of a production processing sheet, one row per finished material and process step.
    /// </summary>
    [System.ComponentModel.Description("生产加工过程单明细信息")]
    public class ProductProcessEntity
    {
        /// <summary>
        /// 加工成品物料
        /// </summary>
        public Int64 FMaterialID { get; set; }

        /// <summary>
        /// 物料属性，10=外购，15=自制
        /// </summary>
        public Int32 FMaterialType { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public Int64 FUnitID { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        public Int32 FProcessSeq { get; set; }

        /// <summary>
        /// 产品车间
        /// </summary>
        public Int32 FWorkShopID { get; set; }

        /// <summary>
        /// 工艺路线
        /// </summary>
        public System.String FProcessTechnic { get; set; }

        /// <summary>
        /// 成品率
        /// </summary>
        public Decimal FYieldRate { get; set; }

        /// <summary>
        /// 用量比
        /// </summary>
        public Decimal FQtyRate { get; set; }

        /// <summary>
        /// BOM投入数量
        /// </summary>
        public Decimal FBOMInQty { get; set; }

        /// <summary>
        /// BOM产出数量
        /// </summary>
        public Decimal FBOMOutQty { get; set; }

        /// <summary>
        /// Pick material bill number and its entry id, linking the row to a pick line.
        /// </summary>
        public System.String FPickMtrlNo { get; set; }

        /// <summary>
        /// Entry id of the pick line named by FPickMtrlNo.
        /// </summary>
        public Int64 FPickMtrlEntryID { get; set; }
    }
}
