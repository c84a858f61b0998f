namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    /// <summary>
    /// Field-key names for the supplier price list entry; values must match the form model's keys.
    /// </summary>
    public class PriceListKeyConst
    {
        /// <summary>
        /// Head field key of the price list; unlike most keys here it keeps the "F" prefix.
        /// </summary>
        public const string RecePriceList = "FPriceListIdHead";

        #region 供应商保价单列表

        /// <summary>
        /// 保价单分录实体
        /// </summary>
        public const string Rece_PriceListEntry = "SCMS_PRICELISTENTRY";
        /// <summary>
        /// 物料编码ID
        /// </summary>
        public const string ReceMaterialId_Id = "MaterialId_Id";
        /// <summary>
        /// Object key for the material; the "_Id" variant above holds its id.
        /// </summary>
        public const string ReceMaterialId = "MaterialId";

        /// <summary>
        /// Key of the entry id, the bare string "Id".
        /// </summary>
        public const string RecePriceListId = "Id";

        /// <summary>
        /// 价格
        /// </summary>
        public const string RecePrice = "Price";
        /// <summary>
        /// 含税单价
        /// </summary>
        public const string ReceTaxPrice = "FTaxPrice";
        /// <summary>
        /// 增值税率%
        /// </summary>
        public const string ReceTaxRate = "FTaxRate";

        /// <summary>
        /// 底价
        /// </summary>
        public const string ReceDownPrice = "DownPrice";
        /// <summary>
        /// 生效日期
        /// </summary>
        public const string ReceEffectiveDate = "EffectiveDate";
        /// <summary>
        /// 失效日期
        /// </summary>
        public const string ReceExpiryDate = "ExpiryDate";
        /// <summary>
        /// 序号
        /// </summary>
        public const string ReceSeq = "Seq";
        /// <summary>
        /// 价格单位id
        /// </summary>
        public const string RecePriceUnitId_Id = "PriceUnitId_Id";
        /// <summary>
        /// Object key for the price unit; the "_Id" variant holds its id.
        /// </summary>
        public const string RecePriceUnitId = "PriceUnitId";

        /// <summary>
        /// 价格单位为单位数量
        /// </summary>
        public const string RecePriceBase = "PriceBase";
        /// <summary>
        /// 价格数量，指供应商该价格对应的UnitID的数量
        /// </summary>
        public const string ReceToQty = "ToQty";
        /// <summary>
        /// 基本单位Id
        /// </summary>
        public const string ReceBaseUnitId_Id = "BaseUnitId_Id";
        /// <summary>
        /// Object key for the base unit; the "_Id" variant holds its id.
        /// </summary>
        public const string ReceBaseUnitId = "BaseUnitId";

        /// <summary>
        /// 价格基础
        /// </summary>
        public const string ReceBasePriceBase = "BasePriceBase";
        /// <summary>
        /// PriceBase的换算值，即基本数量
        /// </summary>
        public const string ReceBaseToQty = "BaseToQty";
        /// <summary>
        /// 禁用否
        /// </summary>
        public const string ReceForbidStatus = "ForbidStatus";
        /// <summary>
        /// 禁用人
        /// </summary>
        public const string ReceForbiderId_Id = "ForbiderId_Id";
        /// <summary>
        /// Object key for the user who forbade the row; the "_Id" variant holds its id.
        /// </summary>
        public const string ReceForbiderId = "ForbiderId";

        /// <summary>
        /// 禁用日期
        /// </summary>
        public const string ReceForbidDate = "ForbidDate";

        /// <summary>
        /// 辅助属性ID
        /// </summary>
        public const string ReceAuxPropId_Id = "AuxPropId_Id";
        /// <summary>
        /// Object key for the auxiliary property; the "_Id" variant holds its id.
        /// </summary>
        public const string ReceAuxPropId = "AuxPropId";
        /// <summary>
        /// 物料属性ID
        /// </summary>
        public const string ReceMaterialTypeId_Id = "MaterialTypeId_Id";
        /// <summary>
        /// Object key for the material type; note the adjust plan uses "MaterialTypeIdA" instead,
        /// so the two are not interchangeable.
        /// </summary>
        public const string ReceMaterialTypeId = "MaterialTypeId";
        /// <summary>
        /// 行审批状态
        /// </summary>
        public const string ReceRowAuditStatus = "RowAuditStatus";
        /// <summary>
        /// 批号Id
        /// </summary>
        public const string ReceLot_Id = "Lot_Id";
        /// <summary>
        /// 批号Text
        /// </summary>
        public const string ReceLotText = "Lot_Text";
        /// <summary>
        /// 批号
        /// </summary>
        public const string ReceLot = "Lot";

        #endregion

    }
}
