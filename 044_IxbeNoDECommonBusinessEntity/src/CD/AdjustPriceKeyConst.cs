/*
 * Gathers the string keys for price-adjustment data: two entity names at the top and, in the
 * detail region, the field names of a detail row. All members are const strings, so nothing here
 * holds state or needs a call order. Several fields come as a pair, a plain name and one ending in
 * _Id (the lot also has a _Text form), and the plain and suffixed strings are separate keys that
 * cannot stand in for each other.
 */
namespace IxbeNo.DE.Common.BusinessEntity.CD
{
    public class AdjustPriceKeyConst
    {
        //调态方案
        public const string Rece_AdjustPriceResult = "SCMS_ADJUSTPRICERESULT";
        //调态计划
        public const string Rece_AdjustPricePlan = "SCMS_ADJUSTPRICEPLAN";

        #region 调态计划明细

        /// <summary>
        /// Row sequence key; its value Seq is the same string as PriceListKeyConst.ReceSeq.
        /// </summary>
        public const string AdjustSeq = "Seq";
        /// <summary>
        /// 调价单号
        /// </summary>
        public const string AdjustNo = "AdjustNo";
        /// <summary>
        /// 调后价格
        /// </summary>
        public const string AdjustAfterPrice = "AfterPrice";
        /// <summary>
        /// 调后含税价
        /// </summary>
        public const string AdjustAfterTaxPrice = "AfterTaxPrice";
        /// <summary>
        /// 税率%
        /// </summary>
        public const string AdjustTaxRate = "TaxRate";
        /// <summary>
        /// 调后底价
        /// </summary>
        public const string AdjustAfterDownPrice = "AfterDownPrice";
        /// <summary>
        /// 调前生效日期
        /// </summary>
        public const string AdjustBeforeEffDate = "BeforeEffDate";
        /// <summary>
        /// 调后生效日期
        /// </summary>
        public const string AdjustAfterEffDate = "AfterEffDate";
        /// <summary>
        /// 调前失效日期
        /// </summary>
        public const string AdjustBeforeUnEffDate = "BeforeUnEffDate";
        /// <summary>
        /// 调后失效日期
        /// </summary>
        public const string AdjustAfterUnEffDate = "AfterUnEffDate";
        /// <summary>
        /// 物料单位ID
        /// </summary>
        public const string AdjustMatUnitId_Id = "MatUnitId_Id";
        /// <summary>
        /// Plain form of the unit field that pairs with AdjustMatUnitId_Id; the two strings are
        /// different keys.
        /// </summary>
        public const string AdjustMatUnitId = "MatUnitId";
        /// <summary>
        /// 价格数量
        /// </summary>
        public const string AdjustToQty = "ToQty";
        /// <summary>
        /// 辅助属性ID
        /// </summary>
        public const string AdjustAuxPropId_Id = "AuxPropId_Id";
        public const string AdjustAuxPropId = "AuxPropId";
        /// <summary>
        /// 物料属性
        /// </summary>
        public const string AdjustMaterialTypeIdA_Id = "MaterialTypeIdA_Id";
        /// <summary>
        /// Both the constant name and its value end in A, unlike
        /// PriceListKeyConst.ReceMaterialTypeId, so the two classes do not share this key.
        /// </summary>
        public const string AdjustMaterialTypeIdA = "MaterialTypeIdA";
        /// <summary>
        /// 物料FMaterialId_Id
        /// </summary>
        public const string AdjustMaterialId_Id = "MaterialId_Id";
        public const string AdjustMaterialId = "MaterialId";
        /// <summary>
        /// 批号
        /// </summary>
        public const string AdjustLot_Text = "Lot_Text";
        /// <summary>
        /// The lot field has three keys, Lot_Text, Lot_Id and Lot, and the same three strings
        /// appear in PriceListKeyConst.
        /// </summary>
        public const string AdjustLot_Id = "Lot_Id";
        public const string AdjustLot = "Lot";
        #endregion
    }
}
