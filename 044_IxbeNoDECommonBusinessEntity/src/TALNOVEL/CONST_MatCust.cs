/*
 * Holds the string names for a food material consumption document, which the class's Description
 * attribute names: CONST_FBillHead covers the document head and CONST_FEntity the detail rows.
 * Most fields come as a KEY_ string with a leading F and an ORM_ string without it, and many add
 * an ORM_*_Id string. Both nested classes are static and contain only const strings, so they hold
 * no state and need no call order. Spelling, letter case and suffixes vary from field to field, so
 * each value must be used as written rather than rebuilt from the constant name.
 */
using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// The outer class has no members of its own; all the names live in the two nested static
    /// classes.
    /// </summary>
    [Description("食品材料耗用单")]
    public class CONST_MatCust
    {
        #region 单据头
        /// <summary>
        /// 食品材料耗用单单据头
        /// </summary>
        public static class CONST_FBillHead
        {
            /// <summary>
            /// 实体标识
            /// </summary>
            public const string ENTITY_FBillHead = "FBillHead";

            /// <summary>
            /// 单据体|表数据实体标识
            /// </summary>
            public const string ENTITY_TABLE = "T_SP_MatCust";

            /// <summary>
            /// 主键
            /// </summary>
            public const string KEY_FID = "FID";

            /// <summary>
            /// 单据编码
            /// </summary>
            public const string KEY_FBillNo = "FBillNo";
            /// <summary>
            /// ORM_ names drop the leading F of the KEY_ names; code must pick the form its lookup
            /// expects, since the strings differ.
            /// </summary>
            public const string ORM_BillNo = "BillNo";

            /// <summary>
            /// 单据类型
            /// </summary>
            public const string KEY_FBILLTYPE = "FBILLTYPE";
            public const string ORM_BILLTYPE = "BILLTYPE";
            /// <summary>
            /// The _Id form is a separate string from ORM_BILLTYPE; each field that has it keeps
            /// both forms side by side.
            /// </summary>
            public const string ORM_BILLTYPE_Id = "BILLTYPE_Id";

            /// <summary>
            /// 单据状态
            /// </summary>
            public const string KEY_FDocumentStatus = "FDocumentStatus";
            public const string ORM_DocumentStatus = "DocumentStatus";

            /// <summary>
            /// 日期
            /// </summary>
            public const string KEY_FDate = "FDate";
            public const string ORM_Date = "Date";

            /// <summary>
            /// 业务日期
            /// </summary>
            public const string KEY_FBusinessDate = "FBusinessDate";
            public const string ORM_BusinessDate = "BusinessDate";

            /// <summary>
            /// 库存组织
            /// </summary>
            public const string KEY_FStockOrgId = "FStockOrgId";
            /// <summary>
            /// Stock organisation has three strings: the F key, the ORM name and its _Id companion.
            /// </summary>
            public const string ORM_StockOrgId = "StockOrgId";
            public const string ORM_StockOrgId_Id = "StockOrgId_Id";

            /// <summary>
            /// 生产组织
            /// </summary>
            public const string KEY_FPrdOrgId = "FPrdOrgId";
            /// <summary>
            /// Production organisation follows the same three-string pattern as the stock
            /// organisation.
            /// </summary>
            public const string ORM_PrdOrgId = "PrdOrgId";
            public const string ORM_PrdOrgId_Id = "PrdOrgId_Id";

            /// <summary>
            /// 生产部门
            /// </summary>
            public const string KEY_FWorkShopId = "FWorkShopId";
            public const string ORM_WorkShopId = "WorkShopId";
            public const string ORM_WorkShopId_Id = "WorkShopId_Id";

            /// <summary>
            /// 库存方向
            /// </summary>
            public const string KEY_FStockDirect = "FStockDirect";
            public const string ORM_StockDirect = "FStockDirect";

            /// <summary>
            /// 币种
            /// </summary>
            public const string KEY_FCurrId = "FCurrId";
            public const string ORM_CurrId = "CurrId";
            public const string ORM_CurrId_Id = "CurrId_Id";

            /// <summary>
            /// 货主类型
            /// </summary>
            public const string KEY_FOwnerTypeId = "FOwnerTypeId0";
            /// <summary>
            /// The head's KEY_FOwnerTypeId value ends in 0 and its ORM name does not, so the key is
            /// a different string from CONST_FEntity.KEY_FOwnerTypeId while the two ORM names
            /// match.
            /// </summary>
            public const string ORM_OwnerTypeId = "OwnerTypeId";

            /// <summary>
            /// 货主
            /// </summary>
            public const string KEY_FOwnerId = "FOwnerId0";
            /// <summary>
            /// Owner keys split the same way: KEY_FOwnerId is FOwnerId0 here and FOwnerId in the
            /// entry, while ORM_OwnerId and ORM_OwnerId_Id are identical in both classes.
            /// </summary>
            public const string ORM_OwnerId = "OwnerId";
            public const string ORM_OwnerId_Id = "OwnerId_Id";

            /// <summary>
            /// 虚仓
            /// </summary>
            public const string KEY_FNonStock = "FNonStock";
            /// <summary>
            /// NonStock, like the dates and the document status, has no _Id form.
            /// </summary>
            public const string ORM_NonStock = "NonStock";

            /// <summary>
            /// 备注
            /// </summary>
            public const string KEY_FDescription = "FDescription";
            public const string ORM_Description = "Description";
        }
        #endregion

        #region 单据体
        /// <summary>
        /// Names for the detail rows: ENTITY_FEntity with its ORM form, the table name, the
        /// FENTRYID key, then per-column KEY_, ORM_ and, for some columns, ORM_*_Id strings.
        /// </summary>
        public static class CONST_FEntity
        {
            /// <summary>
            /// 实体标识
            /// </summary>
            public const string ENTITY_FEntity = "FEntity";
            /// <summary>
            /// ORM name of the entry entity, the counterpart of ENTITY_FEntity.
            /// </summary>
            public const string ENTITY_ORM = "Entity";
            /// <summary>
            /// 表数据实体标识
            /// </summary>
            public const string ENTITY_TABLE_T_TALNOVEL_MaterialList = "T_SP_MatCustData";

            /// <summary>
            /// 物料明细ID
            /// </summary>
            public const string KEY_FENTRYID = "FENTRYID";

            /// <summary>
            /// 行号
            /// </summary> 
            public const string KEY_FSEQ = "FSEQ";
            /// <summary>
            /// KEY_FSEQ and ORM_SEQ are upper case, unlike the mixed-case keys around them.
            /// </summary>
            public const string ORM_SEQ = "SEQ";

            /// <summary>
            /// 商品ID
            /// </summary>
            public const string KEY_FSUMFOODID = "FSumFoodId";
            /// <summary>
            /// The key is mixed case, FSumFoodId, while the constant name is upper case, so the
            /// name is no guide to the string's case.
            /// </summary>
            public const string ORM_SUMFOODID = "SumFoodId";
            /// <summary>
            /// The suffix is _ID here, not _Id; suffix case differs across this class (StockId_ID,
            /// StockStatusId_Id, OwnerId_Id), so copy the constant rather than appending a suffix.
            /// </summary>
            public const string ORM_SUMFOODID_ID = "SumFoodId_ID";

            /// <summary>
            /// 物料
            /// </summary>
            public const string KEY_FMATERIALID = "FMATERIALID";
            public const string ORM_MATERIALID = "MATERIALID";
            /// <summary>
            /// MATERIALID_ID is upper case throughout, suffix included.
            /// </summary>
            public const string ORM_MATERIALID_Id = "MATERIALID_ID";

            /// <summary>
            /// 组合
            /// </summary>
            public const string KEY_FCOMBINEID = "FCombineId";
            public const string ORM_COMBINEID = "CombineId";
            public const string ORM_COMBINEID_ID = "CombineId_ID";

            /// <summary>
            /// 发料仓库
            /// </summary>
            public const string KEY_FStockId = "FStockId";
            public const string ORM_StockId = "StockId";
            public const string ORM_StockId_Id = "StockId_ID";

            /// <summary>
            /// 库存状态
            /// </summary>
            public const string KEY_FStockStatusId = "FStockStatusId";
            public const string ORM_StockStatusId = "StockStatusId";
            public const string ORM_StockStatusId_Id = "StockStatusId_Id";

            /// <summary>
            /// 货主
            /// </summary>
            public const string KEY_FOwnerId = "FOwnerId";
            /// <summary>
            /// Entry-level owner; unlike the head, this key has no trailing 0.
            /// </summary>
            public const string ORM_OwnerId = "OwnerId";
            public const string ORM_OwnerId_Id = "OwnerId_Id";

            /// <summary>
            /// 货主类型
            /// </summary>
            public const string KEY_FOwnerTypeId = "FOwnerTypeId";
            /// <summary>
            /// The entry's owner type key likewise has no trailing 0.
            /// </summary>
            public const string ORM_OwnerTypeId = "OwnerTypeId";

            /// <summary>
            /// 保管者类型
            /// </summary>
            public const string KEY_FKeeperTypeId = "FKeeperTypeId";
            /// <summary>
            /// Keeper fields mirror the owner fields: a type with no _Id form and an id that has
            /// one.
            /// </summary>
            public const string ORM_KeeperTypeId = "KeeperTypeId";

            /// <summary>
            /// 保管者
            /// </summary>
            public const string KEY_FKeeperId = "FKeeperId";
            public const string ORM_KeeperId = "KeeperId";
            public const string ORM_KeeperId_Id = "KeeperId_Id";

            /// <summary>
            /// 批号
            /// </summary>
            public const string KEY_FLot = "FLot";
            /// <summary>
            /// Lot has Lot and Lot_Id here but, unlike the price-list keys, no Lot_Text form in
            /// this class.
            /// </summary>
            public const string ORM_Lot = "Lot";
            public const string ORM_Lot_Id = "Lot_Id";

            /// <summary>
            /// 辅助属性
            /// </summary>
            public const string KEY_FAuxPropId = "FAuxPropId";
            public const string ORM_AuxPropId = "AuxPropId";
            public const string ORM_AuxPropId_Id = "AuxPropId_Id";

            /// <summary>
            /// 生产日期
            /// </summary>
            public const string KEY_FProduceDate = "FProduceDate";
            /// <summary>
            /// Produce and expiry dates have no _Id form.
            /// </summary>
            public const string ORM_ProduceDate = "ProduceDate";

            /// <summary>
            /// 有效期至
            /// </summary>
            public const string KEY_FExpiryDate = "FExpiryDate";
            public const string ORM_ExpiryDate = "ExpiryDate";

            /// <summary>
            /// 单位
            /// </summary>
            public const string KEY_FUNITID = "FUNITID";
            /// <summary>
            /// KEY_FUNITID and ORM_UNITID are upper case, and ORM_UNITID_Id holds UNITID_ID.
            /// </summary>
            public const string ORM_UNITID = "UNITID";
            public const string ORM_UNITID_Id = "UNITID_ID";

            /// <summary>
            /// 申领数量
            /// </summary>
            public const string KEY_FAppQty = "FAppQty";
            /// <summary>
            /// Four quantity columns follow, each with a KEY_ and an ORM_ string and no _Id form:
            /// applied, due, actual and replacement.
            /// </summary>
            public const string ORM_AppQty = "AppQty";

            /// <summary>
            /// 应发数量
            /// </summary>
            public const string KEY_FQty = "FQty";
            public const string ORM_Qty = "Qty";

            /// <summary>
            /// 实发数量
            /// </summary>
            public const string KEY_FActualQty = "FActualQty";
            public const string ORM_ActualQty = "ActualQty";

            /// <summary>
            /// 替代数量
            /// </summary>
            public const string KEY_FReplaceQty = "FReplaceQty";
            public const string ORM_ReplaceQty = "ReplaceQty";

            /// <summary>
            /// 基本单位
            /// </summary>
            public const string KEY_FBaseUnitID = "FBASEUNITID";
            /// <summary>
            /// KEY_FBaseUnitID holds FBASEUNITID in upper case while ORM_BaseUnitID is mixed case,
            /// so the two differ in case as well as in the leading F.
            /// </summary>
            public const string ORM_BaseUnitID = "BaseUnitID";
            public const string ORM_BaseUnitID_Id = "BaseUnitID_ID";

            /// <summary>
            /// 基本单位申请数量
            /// </summary>
            public const string KEY_FBaseAppQty = "FBaseAppQty";
            /// <summary>
            /// The base-unit quantities mirror the four unit quantities above.
            /// </summary>
            public const string ORM_BaseAppQty = "BaseAppQty";

            /// <summary>
            /// 基本单位应发数量
            /// </summary>
            public const string KEY_FBaseQty = "FBaseQty";
            public const string ORM_BaseQty = "BaseQty";

            /// <summary>
            /// 基本单位实发数量
            /// </summary>
            public const string KEY_FBaseActualQty = "FBaseActualQty";
            public const string ORM_BaseActualQty = "BaseActualQty";

            /// <summary>
            /// 基本单位替代数量
            /// </summary>
            public const string KEY_FBaseReplaceQty = "FReplaceBaseQty";
            /// <summary>
            /// The string reads ReplaceBaseQty, Replace before Base, while the constant name is
            /// BaseReplaceQty; KEY_FBaseReplaceQty likewise holds FReplaceBaseQty.
            /// </summary>
            public const string ORM_BaseReplaceQty = "ReplaceBaseQty";

            /// <summary>
            /// 库存单位
            /// </summary>
            public const string KEY_FStockUnitId = "FStockUnitId";
            public const string ORM_StockUnitId = "StockUnitId";
            public const string ORM_StockUnitId_Id = "StockUnitId_ID";

            /// <summary>
            /// 库存单位实发数量
            /// </summary>
            public const string KEY_FStockActualQty = "FStockActualQty";
            public const string ORM_StockActualQty = "StockActualQty";

            /// <summary>
            /// 辅助单位
            /// </summary>
            public const string KEY_FExtAuxUnitId = "FExtAuxUnitId";
            public const string ORM_ExtAuxUnitId = "ExtAuxUnitId";
            public const string ORM_ExtAuxUnitId_Id = "ExtAuxUnitId_ID";

            /// <summary>
            /// 辅助单位申领数量
            /// </summary>
            public const string KEY_FExtAuxUnitQty = "FExtAuxUnitQty";
            /// <summary>
            /// The auxiliary quantity has a single KEY and ORM pair, with no base or stock
            /// counterpart in this class.
            /// </summary>
            public const string ORM_ExtAuxUnitQty = "ExtAuxUnitQty";

            /// <summary>
            /// 第二单位
            /// </summary>
            public const string KEY_FSecUnitId = "FSecUnitId";
            /// <summary>
            /// The second unit and its actual quantity follow the same KEY, ORM and _ID pattern.
            /// </summary>
            public const string ORM_SecUnitId = "SecUnitId";
            public const string ORM_SecUnitId_Id = "SecUnitId_ID";

            /// <summary>
            /// 第二单位实发数量
            /// </summary>
            public const string KEY_FSecActualQty = "FSecActualQty";
            public const string ORM_SecActualQty = "SecActualQty";

            /// <summary>
            /// 成本均价
            /// </summary>
            public const string KEY_FPrice = "FReferencePrice";
            /// <summary>
            /// KEY_FPrice holds FReferencePrice and ORM_Price holds ReferencePrice, so the constant
            /// names drop the Reference part of the string.
            /// </summary>
            public const string ORM_Price = "ReferencePrice";
            /// <summary>
            /// 成本金额
            /// </summary>
            public const string KEY_FAmount = "FReferenceAmount";
            /// <summary>
            /// The amount works the same way: KEY_FAmount is FReferenceAmount and ORM_Amount is
            /// ReferenceAmount.
            /// </summary>
            public const string ORM_Amount = "ReferenceAmount";
        }
        #endregion
    }
    
}
