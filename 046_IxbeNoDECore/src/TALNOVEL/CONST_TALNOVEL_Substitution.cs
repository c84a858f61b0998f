/*
 * Gathers string names for one substitution form: its header, a sub-entity grid, a main-items
 * grid, the sub-entity toolbar and its layout controls. Each nested static class holds only
 * constants: ENTITY_ for entity and table names, ORM_ for data property names and KEY_ for form
 * field or control keys. Most KEY_ values are the ORM_ value with an F prefix, e.g. "Number" and
 * "FNumber", though some pairs differ in casing. Because these are const, their values are copied
 * into every assembly compiled against them, so a change reaches those assemblies only after they
 * are rebuilt.
 */
namespace IxbeNo.DE.Core.TALNOVEL
{
    /// <summary>
    /// 替代管理
    /// </summary>
    public class CONST_TALNOVEL_Substitution
    {
        #region 上游字段

        /// <summary>
        ///  基础资料常量
        /// </summary>

        public static class CONST_FBillHead
        {
            /// <summary>
            /// The two constants that follow give the header's data entity name and its table name;
            /// the data entity value does not follow the T_TALNOVEL pattern of the table name, so
            /// use it exactly as written.
            /// </summary>
            public const string ENTITY_FBillHead = "FBillHead";

            // 表名
            public const string ENTITY_ORM_TALNOVEL_SUBSTITUTE = "JALMEREN_Substitution";
            public const string ENTITY_TABLE_T_TALNOVEL_SUBSTITUTE = "T_TALNOVEL_SUBSTITUTE";

            // 编码
            public const string ORM_ApproveDate = "ApproveDate";
            /// <summary>
            /// Reference fields appear twice, once as the plain name and once with an _Id suffix;
            /// the strings differ only by that suffix, so choosing the wrong one addresses a
            /// different property.
            /// </summary>
            public const string ORM_ApproverId = "ApproverId";
            public const string ORM_ApproverId_Id = "ApproverId_Id";
            public const string ORM_CreateDate = "CreateDate";
            public const string ORM_CreateOrgId = "CreateOrgId";
            public const string ORM_CreateOrgId_Id = "CreateOrgId_Id";
            public const string ORM_CreatorId = "CreatorId";
            public const string ORM_CreatorId_Id = "CreatorId_Id";
            public const string ORM_Description = "Description";
            public const string ORM_DocumentStatus = "DocumentStatus";
            public const string ORM_FBillType = "FBillType";
            public const string ORM_FBillType_Id = "FBillType_Id";
            public const string ORM_ForbidDate = "ForbidDate";
            public const string ORM_ForbidderId = "ForbidderId";
            public const string ORM_ForbidderId_Id = "ForbidderId_Id";
            public const string ORM_ForbidStatus = "ForbidStatus";
            public const string ORM_ID = "ID";
            public const string ORM_ModifierId = "ModifierId";
            public const string ORM_ModifierId_Id = "ModifierId_Id";
            public const string ORM_ModifyDate = "ModifyDate";
            public const string ORM_Name = "Name";
            public const string ORM_Number = "Number";
            /// <summary>
            /// The front-end key for this field is "FReplaceNO" with uppercase NO, so it is not
            /// simply F plus this value.
            /// </summary>
            public const string ORM_ReplaceNo = "ReplaceNo";
            public const string ORM_ReplaceNo_Id = "ReplaceNo_Id";
            public const string ORM_UseOrgId = "UseOrgId";
            public const string ORM_UseOrgId_Id = "UseOrgId_Id";

            // 前端标识
            public const string KEY_FApproveDate = "FApproveDate";
            /// <summary>
            /// No KEY_ constant exists for the _Id variants above; each front-end key pairs with
            /// the plain ORM name.
            /// </summary>
            public const string KEY_FApproverId = "FApproverId";
            public const string KEY_FBillType = "FBillType";
            public const string KEY_FCreateDate = "FCreateDate";
            public const string KEY_FCreateOrgId = "FCreateOrgId";
            public const string KEY_FCreatorId = "FCreatorId";
            public const string KEY_FDescription = "FDescription";
            public const string KEY_FDocumentStatus = "FDocumentStatus";
            public const string KEY_FForbidDate = "FForbidDate";
            public const string KEY_FForbidderId = "FForbidderId";
            public const string KEY_FForbidStatus = "FForbidStatus";
            /// <summary>
            /// FID pairs with ORM_ID, which has no F prefix and the same upper-case spelling.
            /// </summary>
            public const string KEY_FID = "FID";
            public const string KEY_FModifierId = "FModifierId";
            public const string KEY_FModifyDate = "FModifyDate";
            public const string KEY_FName = "FName";
            public const string KEY_FNumber = "FNumber";
            public const string KEY_FReplaceNO = "FReplaceNO";
            public const string KEY_FUseOrgId = "FUseOrgId";
        }

        /// <summary>
        ///  基础资料分录常量
        ///  
        /// </summary>

        public static class CONST_FEntity
        {
            /// <summary>
            /// The class name says FEntity, but the grid key is "FSubEntity". The table constant's
            /// name ends in SUBITEMS while its value ends in SUBENTRY, so go by the values as
            /// written.
            /// </summary>
            public const string ENTITY_FEntity = "FSubEntity";

            // 表名
            public const string ENTITY_ORM_Entity = "SubEntity";
            public const string ENTITY_TABLE_T_TALNOVEL_SUBSTITUTESUBITEMS = "T_TALNOVEL_SUBSTITUTESUBENTRY";
            // 编码
            public const string ORM_EffectDate = "EffectDate";
            public const string ORM_ExpireDate = "ExpireDate";
            /// <summary>
            /// The value is all upper case ("MEMO"), while the front-end key is "FMemo".
            /// </summary>
            public const string ORM_MEMO = "MEMO";
            public const string ORM_Priority = "Priority";
            public const string ORM_SubAuxPropID = "SubAuxPropID";
            public const string ORM_SubAuxPropID_Id = "SubAuxPropID_Id";
            public const string ORM_SubBaseNumerator = "SubBaseNumerator";
            public const string ORM_SubBaseUnitID = "SubBaseUnitID";
            public const string ORM_SubBaseUnitID_Id = "SubBaseUnitID_Id";
            public const string ORM_SubBOMRowId = "SubBOMRowId";
            public const string ORM_SubIsKeyItem = "SubIsKeyItem";
            public const string ORM_SubMaterialErpClsID = "SubMaterialErpClsID";
            public const string ORM_SubMaterialID = "SubMaterialID";
            public const string ORM_SubMaterialID_Id = "SubMaterialID_Id";
            public const string ORM_SubMaterialModel = "SubMaterialModel";
            public const string ORM_SubMaterialName = "SubMaterialName";
            public const string ORM_SubNumerator = "SubNumerator";
            public const string ORM_SubUnitID = "SubUnitID";
            public const string ORM_SubUnitID_Id = "SubUnitID_Id";
            public const string ORM_SubRate = "SubRate";
            public const string ORM_SubNetQty = "SubNetQty";
            public const string ORM_SubNetBaseQty = "SubNetBaseQty";
            public const string ORM_SubOrderGoods = "SubOrderGoods";

            // 前端标识
            public const string KEY_FEffectDate = "FEffectDate";
            /// <summary>
            /// FDetailID and FSeq have no ORM_ counterpart in this class; the same "FSeq" string
            /// also appears in CONST_FEntityMainItems.
            /// </summary>
            public const string KEY_FDetailID = "FDetailID";
            public const string KEY_FExpireDate = "FExpireDate";
            public const string KEY_FMemo = "FMemo";
            public const string KEY_FPriority = "FPriority";
            public const string KEY_FSeq = "FSeq";
            public const string KEY_FSubAuxPropID = "FSubAuxPropID";
            public const string KEY_FSubBaseNumerator = "FSubBaseNumerator";
            public const string KEY_FSubBaseUnitID = "FSubBaseUnitID";
            public const string KEY_FSubBOMRowId = "FSubBOMRowId";
            public const string KEY_FSubIsKeyItem = "FSubIsKeyItem";
            public const string KEY_FSubMaterialErpClsID = "FSubMaterialErpClsID";
            public const string KEY_FSubMaterialID = "FSubMaterialID";
            public const string KEY_FSubMaterialModel = "FSubMaterialModel";
            public const string KEY_FSubMaterialName = "FSubMaterialName";
            public const string KEY_FSubNumerator = "FSubNumerator";
            public const string KEY_FSubUnitID = "FSubUnitID";
            public const string KEY_FSubRate = "FSubRate";
            public const string KEY_FSubNetQty = "FSubNetQty";
            public const string KEY_FSubNetBaseQty = "FSubNetBaseQty";
            public const string KEY_FSubOrderGoods = "FSubOrderGoods";

        }

        /// <summary>
        /// 分录
        /// </summary>
        public static class CONST_FEntityMainItems
        {
            /// <summary>
            /// This grid shares field roots such as Numerator, Rate, NetQty and OrderGoods with the
            /// sub-entity grid above. The sub-entity versions carry a Sub prefix, e.g. Rate here
            /// and SubRate there.
            /// </summary>
            public const string ENTITY_FEntityMainItems = "FEntityMainItems";

            // 表名
            public const string ENTITY_ORM_EntityMainItems = "EntityMainItems";
            public const string ENTITY_TABLE_T_TALNOVEL_SUBSTITUTEMAINITEMS = "T_TALNOVEL_SUBSTITUTEMAINITEMS";
            // 编码
            public const string ORM_AuxPropID = "AuxPropID";
            public const string ORM_AuxPropID_Id = "AuxPropID_Id";
            public const string ORM_BaseNumerator = "BaseNumerator";
            /// <summary>
            /// The value ends in lowercase "id" ("BaseUnitid"), while the constant name and the
            /// front-end key FBaseUnitID use "ID", so a case-sensitive lookup must use the value as
            /// written.
            /// </summary>
            public const string ORM_BaseUnitID = "BaseUnitid";

            public const string ORM_BaseUnitID_Id = "BaseUnitid_Id";

            public const string ORM_BOMRowId = "BOMRowId";
            public const string ORM_IsKeyItem = "IsKeyItem";
            /// <summary>
            /// The priority field here is MainPriority, while the sub-entity grid's priority field
            /// is plain Priority.
            /// </summary>
            public const string ORM_MainPriority = "MainPriority";
            public const string ORM_MaterialID = "MaterialID";
            public const string ORM_MaterialID_Id = "MaterialID_Id";
            public const string ORM_MaterialModel = "MaterialModel";
            public const string ORM_MaterialName = "MaterialName";
            public const string ORM_MaterialProperty = "MaterialProperty";
            public const string ORM_Numerator = "Numerator";
            public const string ORM_UnitID = "UnitID";
            public const string ORM_UnitID_Id = "UnitID_Id";

            public const string ORM_Rate = "Rate";
            public const string ORM_NetQty = "NetQty";
            public const string ORM_NetBaseQty = "NetBaseQty";
            public const string ORM_OrderGoods = "OrderGoods";
            // 前端标识
            public const string KEY_FAuxPropID = "FAuxPropID";
            public const string KEY_FBaseNumerator = "FBaseNumerator";
            public const string KEY_FBaseUnitID = "FBaseUnitID";
            public const string KEY_FBOMRowId = "FBOMRowId";
            /// <summary>
            /// FEntryID and FSeq are front-end keys with no ORM_ counterpart in this class.
            /// </summary>
            public const string KEY_FEntryID = "FEntryID";
            public const string KEY_FIsKeyItem = "FIsKeyItem";
            public const string KEY_FMainPriority = "FMainPriority";
            public const string KEY_FMaterialID = "FMaterialID";
            public const string KEY_FMaterialModel = "FMaterialModel";
            public const string KEY_FMaterialName = "FMaterialName";
            public const string KEY_FMaterialProperty = "FMaterialProperty";
            public const string KEY_FNumerator = "FNumerator";
            public const string KEY_FSeq = "FSeq";
            public const string KEY_FUnitID = "FUnitID";

            public const string KEY_FRate = "FRate";
            public const string KEY_FNetQty = "FNetQty";
            public const string KEY_FNetBaseQty = "FNetBaseQty";
            public const string KEY_FOrderGoods = "FOrderGoods";

        }

        /// <summary>
        ///  基础资料菜单标识常量
        ///  
        /// </summary>

        public static class CONST_FMenu_FEntity
        {
            // 前端标识
            public const string KEY_FEntityToolBar = "FEntityToolBar";
            /// <summary>
            /// The constant names omit Sub but the values include it, e.g. KEY_tbCopyEntryRow is
            /// "tbCopySubEntryRow". The two batch items have no Sub in either their names or their
            /// values.
            /// </summary>
            public const string KEY_tbCopyEntryRow = "tbCopySubEntryRow";
            public const string KEY_tbDeleteEntry = "tbDeleteSubEntry";
            public const string KEY_tbInsertEntryRow = "tbInsertSubEntryRow";
            public const string KEY_tbMoveDown = "tbSubMoveDown";
            public const string KEY_tbMoveUp = "tbSubMoveUp";
            public const string KEY_tbNewEntry = "tbNewSubEntry";
            public const string KEY_tbNewList = "tbNewSubList";
            public const string KEY_tbBatchCancel = "tbBatchCancel";
            public const string KEY_tbBatchSet = "tbBatchSet";
        }

        /// <summary>
        ///  基础资料控件
        ///  
        /// </summary>

        public static class CONST_FControl
        {
            /// <summary>
            /// These are layout keys for the form's panels, splitter and tabs; "_Bill" starts with
            /// an underscore rather than an F like the rest.
            /// </summary>
            public const string KEY__Bill = "_Bill";
            public const string KEY_FPanel = "FPanel";
            public const string KEY_FPanel1 = "FPanel1";
            public const string KEY_FSpliteContainer1 = "FSpliteContainer1";
            public const string KEY_FTab = "FTab";
            public const string KEY_FTab_P = "FTab_P";
            public const string KEY_FTab_P0 = "FTab_P0";
            public const string KEY_FTabEntry = "FTabEntry";
            public const string KEY_FTabEntryGeneral = "FTabEntryGeneral";
            public const string KEY_FTabHead = "FTabHead";
            public const string KEY_FTabHeadGeneral = "FTabHeadGeneral";
            public const string KEY_FTabHeadOther = "FTabHeadOther";
        }

        #endregion

    }
}
