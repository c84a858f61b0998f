/*
 * Builds the ORM metadata for the sales return notice entity. It creates a DynamicObjectType for
 * the header and for each related type it uses, giving each a base type and a
 * DataEntityTypeAttribute whose Alias names a table or view. It then registers the header's fields
 * on the header type: plain values mapped to columns, references stored as a DbIgnore object
 * property paired with a long "_Id" property that carries the column, and two child collections.
 * Every result is kept in a static field of the partial class. All the types are created before
 * any property is registered, because each registration reads one of those fields.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales {
    #region SAL_RETURNNOTICE
    using System;
    using Kingdee.BOS;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Orm.DataEntity;

    public partial class SAL_RETURNNOTICE : IdView {
        /// <summary>
        /// The runtime runs this static constructor once, before the first instance is created or
        /// any static member is read, so every field set here is filled before other code can use
        /// it. If a call in here throws, the runtime reports a TypeInitializationException, and
        /// every later use of the class fails the same way.
        /// </summary>
        static SAL_RETURNNOTICE() {
            // Header type. Its base, IdView.IdViewType, matches the IdView base class this class
            // inherits from. Every Register call at the end of this constructor is made on this
            // object, so it has to be created first. The null third argument and the default
            // DataEntityTypeFlag are passed through unchanged to the DynamicObjectType
            // constructor.
            SAL_RETURNNOTICEType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_RETURNNOTICE", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            // The header's Alias gives the table name that the header's simple
                            // properties below are mapped to through their own column aliases.
                            // Changing it moves every header column at once.
                            Alias = "T_SAL_RETURNNOTICE"}});
            // Unlike most types here, this one is created with a null base type. FDiscount_Detail
            // is the only other one, so neither inherits the members of an IdView-family view
            // type.
            ASSISTANTDATAENTRYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("ASSISTANTDATAENTRY", null, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            // BOS_ASSISTANTDATA_SELECT, created further down, also points at
                            // T_BAS_ASSISTANTDATAENTRY, but it has a NameNumberView base where
                            // this one has none.
                            Alias = "T_BAS_ASSISTANTDATAENTRY"}});
            // BD_Currency and BD_CURRENCY, the next type, are two separate objects whose names
            // differ only in letter case. Both alias T_BD_CURRENCY, so code must read the field it
            // actually means.
            BD_CurrencyType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_Currency", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_CURRENCY"}});
            // Same table and same base as BD_CurrencyType, but a distinct DynamicObjectType
            // instance with its own name string.
            BD_CURRENCYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_CURRENCY", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_CURRENCY"}});
            // BD_CUSTCONTACT and BD_CUSTCONTACTION, the next type, both map to T_BD_CUSTLOCATION
            // on an IdView base. Only the second one is used by the header registrations at the
            // end of this constructor.
            BD_CUSTCONTACTType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_CUSTCONTACT", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_CUSTLOCATION"}});
            // This is the type behind the header's PayCusId, ReceiveCusId and SettleCusId
            // references. All three properties share this one object, and each stores its id in a
            // different column.
            BD_CUSTCONTACTIONType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_CUSTCONTACTION", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_CUSTLOCATION"}});
            // Target type of the header's RetcustId reference. Its id is stored in FRETCUSTID.
            BD_CUSTOMERType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_CUSTOMER", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_CUSTOMER"}});
            // BD_Department and the later Department type both alias T_BD_DEPARTMENT with the same
            // base. RetDeptId and Sledeptid are registered against DepartmentType, not this field.
            BD_DepartmentType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_Department", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_DEPARTMENT"}});
            // The base passed for each type decides which inherited view members its objects
            // carry. This file uses three bases, IdView, NameNumberView and
            // NameNumberMasterIdView, plus null in two places. Changing a base here changes every
            // object of that type.
            BD_FLEXSITEMDETAILVType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_FLEXSITEMDETAILV", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_FLEXSITEMDETAILV"}});
            // The alias T_BD_INVPROPERTY differs from the type name BD_InvPty. The alias, not the
            // name, is what identifies the table.
            BD_InvPtyType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_InvPty", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_INVPROPERTY"}});
            // NameNumberMasterIdView base, like most of the master-data types in this list.
            BD_LOTMASTERType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_LOTMASTER", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_LOTMASTER"}});
            // BD_MATERIAL and the later MATERIAL type share T_BD_MATERIAL and the same base, yet
            // remain separate objects.
            BD_MATERIALType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_MATERIAL", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_MATERIAL"}});
            // T_BD_MATERIALCATEGORY, on the NameNumberMasterIdView base.
            BD_MATERIALCATEGORYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_MATERIALCATEGORY", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_MATERIALCATEGORY"}});
            // The alias is written with a lowercase "t_" prefix, as are the four Material* aliases
            // further down. The string is passed unchanged, so whether it matches a table name
            // depends on how the database compares names.
            BD_MaterialPlanEntryType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_MaterialPlanEntry", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "t_BD_MaterialPlanEntry"}});
            // BD_OperatorGroup and V_BD_OPERATORGROUP, built later, both use the view alias
            // V_BD_OPERATORGROUP on a NameNumberView base. The header's SaleGroupId and
            // StockerGroupId reference the later one.
            BD_OperatorGroupType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_OperatorGroup", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_OPERATORGROUP"}});
            // T_BD_RATETYPE, on the NameNumberMasterIdView base.
            BD_RATETYPEType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_RATETYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_RATETYPE"}});
            // BD_RecCondition and the later Condition type share T_BD_RecCondition and the
            // NameNumberView base.
            BD_RecConditionType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_RecCondition", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_RecCondition"}});
            // Shares T_SAL_DISCOUNTLIST with SAL_DISCOUNTLISTType, which is created later with the
            // same base.
            BD_SAL_DiscountListType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_SAL_DiscountList", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_DISCOUNTLIST"}});
            // Shares T_SAL_PRICELIST with SAL_PRICELISTType, which is created later with the same
            // base.
            BD_SAL_PriceListType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_SAL_PriceList", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_PRICELIST"}});
            // BD_Saler and the later V_BD_SALESMAN both alias the view V_BD_SALESMAN. The header's
            // SalesManId uses V_BD_SALESMANType.
            BD_SalerType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_Saler", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_SALESMAN"}});
            // The alias here is a view name, V_BD_SALESMANENTRY, on the IdView base.
            BD_SALESMANENTRYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_SALESMANENTRY", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_SALESMANENTRY"}});
            // T_BD_SETTLETYPE, on the NameNumberMasterIdView base.
            BD_SETTLETYPEType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_SETTLETYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_SETTLETYPE"}});
            // BD_TAXMIX and BD_TAXMIXENTRY, the next type, map to two tables with different bases:
            // NameNumberMasterIdView for the mix and IdView for its entry.
            BD_TAXMIXType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_TAXMIX", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_TAXMIX"}});
            BD_TAXMIXENTRYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_TAXMIXENTRY", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_TAXMIXENTRY"}});
            // BD_TaxRate and BillHead, created further down, both carry the T_BD_TAXRATE alias
            // with the same base.
            BD_TaxRateType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_TaxRate", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_TAXRATE"}});
            // T_BD_TAXTYPE, on the NameNumberMasterIdView base.
            BD_TAXTYPEType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_TAXTYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_TAXTYPE"}});
            // BD_UNIT and the later UNIT type share T_BD_UNIT and the same base.
            BD_UNITType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_UNIT", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_UNIT"}});
            // Another type aliased to a view, V_BD_WHYENTRY, on the IdView base.
            BD_WHYENTRYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BD_WHYENTRY", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_WHYENTRY"}});
            // Named BillHead, but aliased to T_BD_TAXRATE, the same table as BD_TaxRateType.
            BillHeadType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BillHead", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_TAXRATE"}});
            BOS_ASSISTANTDATA_SELECTType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("BOS_ASSISTANTDATA_SELECT", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BAS_ASSISTANTDATAENTRY"}});
            // Same alias and base as BD_RecConditionType, created above.
            ConditionType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("Condition", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_RecCondition"}});
            // This is the department type that the header's RetDeptId and Sledeptid references
            // use.
            DepartmentType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("Department", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_DEPARTMENT"}});
            // T_ENG_BOM, on the NameNumberMasterIdView base.
            ENG_BOMType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("ENG_BOM", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_ENG_BOM"}});
            // The second type created with a null base, aliased to T_SAL_RETNOTICEDISCDETAIL.
            FDiscount_DetailType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("FDiscount_Detail", null, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_RETNOTICEDISCDETAIL"}});
            // Aliased to T_SAL_RETURNNOTICEENTRY_LK, a table distinct from the entry table itself,
            // on the IdView base.
            FEntity_LinkType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("FEntity_Link", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_RETURNNOTICEENTRY_LK"}});
            // Aliased to the view v_itemclass_owner. The header's OwnerIdHead reference is typed
            // with it.
            ItemType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("Item", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "v_itemclass_owner"}});
            // Same alias and base as BD_MATERIALType.
            MATERIALType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("MATERIAL", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_MATERIAL"}});
            // MaterialBase, MaterialInvPty, MaterialSale and MaterialStock are all IdView-based.
            // Each maps to its own lowercase-prefixed table.
            MaterialBaseType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("MaterialBase", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "t_BD_MaterialBase"}});
            MaterialInvPtyType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("MaterialInvPty", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "t_BD_MaterialInvPty"}});
            MaterialSaleType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("MaterialSale", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "t_BD_MaterialSale"}});
            MaterialStockType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("MaterialStock", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "t_BD_MaterialStock"}});
            // The only organization type here. Both RetorgId and SaleOrgId on the header reference
            // this single object.
            OrganizationType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("Organization", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_ORG_Organizations"}});
            // T_SAL_CUSTMATERIAL, on the NameNumberView base.
            SAL_CUSTMATERIALType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_CUSTMATERIAL", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_CUSTMATERIAL"}});
            SAL_DISCOUNTLISTType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_DISCOUNTLIST", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_DISCOUNTLIST"}});
            SAL_PRICELISTType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_PRICELIST", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_PRICELIST"}});
            // Element type of the header's SAL_RETURNNOTICEENTRY collection. It has to exist
            // before that collection is registered at the end of this constructor, or the
            // registration would receive a null field.
            SAL_RETURNNOTICEENTRYType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_RETURNNOTICEENTRY", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_RETURNNOTICEENTRY"}});
            // Its own table, T_SAL_RETURNNOTICEENTRYTAX, on the IdView base.
            SAL_RETURNNOTICEENTRYTAXType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_RETURNNOTICEENTRYTAX", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_RETURNNOTICEENTRYTAX"}});
            // Element type of the header's SAL_RETURNNOTICEFIN collection. Like the entry type, it
            // must be set before its collection is registered.
            SAL_RETURNNOTICEFINType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("SAL_RETURNNOTICEFIN", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SAL_RETURNNOTICEFIN"}});
            UNITType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("UNIT", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_UNIT"}});
            // T_BD_UNITCONVERTRATE, on the IdView base.
            UNITCONVERTRATEType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("UNITCONVERTRATE", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_BD_UNITCONVERTRATE"}});
            // User type aliased to T_SEC_user. ApproverId, CancellerId, FCreatorId and ModifierId
            // are all registered against this one object.
            UserType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("User", Kingdee.BOS.Core.Util.IdView.IdViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "T_SEC_user"}});
            // The operator-group view type that SaleGroupId and StockerGroupId use.
            V_BD_OPERATORGROUPType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("V_BD_OPERATORGROUP", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_OPERATORGROUP"}});
            // The salesman view type that SalesManId uses.
            V_BD_SALESMANType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("V_BD_SALESMAN", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_SALESMAN"}});
            // The last type created. StockerId references it, and property registration starts
            // only after it.
            V_BD_WAREHOUSEWORKERSType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("V_BD_WAREHOUSEWORKERS", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, default(Kingdee.BOS.Orm.Metadata.DataEntity.DataEntityTypeFlag), new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute() {
                            Alias = "V_BD_WAREHOUSEWORKERS"}});
            // From here on, fields are registered on the header type. ApproveDate is declared as
            // Nullable<DateTime>, so an empty FAPPROVEDATE can be held as null. The same applies
            // to CancelDate, Date, FCreateDate and FModifyDate.
            ApproveDateProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("ApproveDate", typeof(System.Nullable<System.DateTime>), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FAPPROVEDATE"}});
            // Reference pattern used for every reference on the header. The object property, here
            // ApproverId typed UserType, carries DbIgnoreAttribute and has no column. The paired
            // "_Id" long property, here ApproverId_Id, carries the column alias. For example, a
            // stored FAPPROVERID of 1001 lands in ApproverId_Id as 1001.
            ApproverIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("ApproverId", UserType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            // The "_Id" name is the reference name plus "_Id". Renaming one side without the other
            // breaks the pairing that code reading these values relies on.
            ApproverId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("ApproverId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FAPPROVERID"}});
            // BillNo is a string mapped to FBILLNO. The null passed after the type is the default
            // value argument for this property.
            BillNoProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("BillNo", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FBILLNO"}});
            // CancelDate, CancellerId with its id, and CancelStatus are registered next to each
            // other, mapped to FCANCELDATE, FCANCELLERID and FCANCELSTATUS.
            CancelDateProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("CancelDate", typeof(System.Nullable<System.DateTime>), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FCANCELDATE"}});
            // Same object-plus-id pattern as ApproverId, again targeting UserType.
            CancellerIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("CancellerId", UserType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            CancellerId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("CancellerId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FCANCELLERID"}});
            // CancelStatus and DocumentStatus are plain strings. This registration sets no list of
            // allowed values, so any text stored in the column is accepted.
            CancelStatusProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("CancelStatus", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FCANCELSTATUS"}});
            // The notice date, mapped to FDATE and nullable like the other date fields.
            DateProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("Date", typeof(System.Nullable<System.DateTime>), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FDATE"}});
            // Free-text description, mapped to FDESCRIPTION.
            DescriptionProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("Description", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FDESCRIPTION"}});
            // DocumentStatus is a string mapped to FDOCUMENTSTATUS.
            DocumentStatusProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("DocumentStatus", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FDOCUMENTSTATUS"}});
            // FBillTypeID is stored as a string column with no paired object property. Unlike the
            // long "_Id" references, it is not registered through RegisterComplexProperty.
            FBillTypeIDProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("FBillTypeID", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FBILLTYPEID"}});
            // FCreateDate, FCreatorId and FModifyDate keep an F prefix in their property names,
            // while ModifierId does not. Property names are how values are looked up, so use each
            // one exactly as registered.
            FCreateDateProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("FCreateDate", typeof(System.Nullable<System.DateTime>), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FCREATEDATE"}});
            // Creator reference, typed UserType. Its id is in FCreatorId_Id, mapped to FCREATORID.
            FCreatorIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("FCreatorId", UserType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            FCreatorId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("FCreatorId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FCREATORID"}});
            // Mapped to FMODIFYDATE and nullable.
            FModifyDateProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("FModifyDate", typeof(System.Nullable<System.DateTime>), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FMODIFYDATE"}});
            // Modifier reference, typed UserType. Its id lives in FMODIFIERID.
            ModifierIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("ModifierId", UserType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            ModifierId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("ModifierId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FMODIFIERID"}});
            // OwnerIdHead references ItemType, and its id is stored in FOWNERID. OwnerTypeIdHead,
            // right after it, is a separate string column, FOWNERTYPEID.
            OwnerIdHeadProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("OwnerIdHead", ItemType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            OwnerIdHead_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("OwnerIdHead_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FOWNERID"}});
            // Stored as a string. Its value is not linked to OwnerIdHead by anything in this
            // registration.
            OwnerTypeIdHeadProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("OwnerTypeIdHead", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FOWNERTYPEID"}});
            // PayCusId, ReceiveCusId and SettleCusId all use BD_CUSTCONTACTIONType. Only their
            // column aliases tell them apart: FPAYCUSID, FRECEIVECUSID and FSETTLECUSID.
            PayCusIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("PayCusId", BD_CUSTCONTACTIONType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            PayCusId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("PayCusId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FPAYCUSID"}});
            // Second of the three BD_CUSTCONTACTION references. Its id is in FRECEIVECUSID.
            ReceiveCusIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("ReceiveCusId", BD_CUSTCONTACTIONType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            ReceiveCusId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("ReceiveCusId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FRECEIVECUSID"}});
            // Customer reference, typed BD_CUSTOMERType. Its id is in FRETCUSTID.
            RetcustIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("RetcustId", BD_CUSTOMERType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            RetcustId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("RetcustId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FRETCUSTID"}});
            // Department reference using DepartmentType. Its id is in FRETDEPTID.
            RetDeptIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("RetDeptId", DepartmentType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            RetDeptId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("RetDeptId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FRETDEPTID"}});
            // Organization reference. Its id is in FRETORGID, and it shares OrganizationType with
            // SaleOrgId.
            RetorgIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("RetorgId", OrganizationType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            RetorgId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("RetorgId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FRETORGID"}});
            // ReturnReason is a string column, FRETURNREASON.
            ReturnReasonProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("ReturnReason", typeof(string), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FRETURNREASON"}});
            // The collection properties take an empty attribute array and no column alias. Their
            // rows are stored through the element type's own alias, T_SAL_RETURNNOTICEENTRY here.
            // That is why the element type was created earlier in this constructor.
            SAL_RETURNNOTICEENTRYListProperty = SAL_RETURNNOTICEType.RegisterCollectionProperty("SAL_RETURNNOTICEENTRY", SAL_RETURNNOTICEENTRYType, null, new object[0]);
            // Second collection, with rows typed SAL_RETURNNOTICEFINType and aliased
            // T_SAL_RETURNNOTICEFIN.
            SAL_RETURNNOTICEFINListProperty = SAL_RETURNNOTICEType.RegisterCollectionProperty("SAL_RETURNNOTICEFIN", SAL_RETURNNOTICEFINType, null, new object[0]);
            // SaleGroupId and StockerGroupId both use V_BD_OPERATORGROUPType, stored in
            // FSALEGROUPID and FSTOCKERGROUPID.
            SaleGroupIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("SaleGroupId", V_BD_OPERATORGROUPType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            SaleGroupId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("SaleGroupId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSALEGROUPID"}});
            // Uses the same OrganizationType object as RetorgId, stored in FSALEORGID.
            SaleOrgIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("SaleOrgId", OrganizationType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            SaleOrgId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("SaleOrgId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSALEORGID"}});
            // Salesman reference typed V_BD_SALESMANType, with its id in FSALESMANID.
            SalesManIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("SalesManId", V_BD_SALESMANType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            SalesManId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("SalesManId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSALESMANID"}});
            // Third BD_CUSTCONTACTION reference. Its id is in FSETTLECUSID.
            SettleCusIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("SettleCusId", BD_CUSTCONTACTIONType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            SettleCusId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("SettleCusId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSETTLECUSID"}});
            // The property is named Sledeptid while its column is FSALEDEPTID. Code must use
            // "Sledeptid" and "Sledeptid_Id" exactly as spelled here to reach these values.
            SledeptidProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("Sledeptid", DepartmentType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            Sledeptid_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("Sledeptid_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSALEDEPTID"}});
            // Second reference to V_BD_OPERATORGROUPType, with its id in FSTOCKERGROUPID.
            StockerGroupIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("StockerGroupId", V_BD_OPERATORGROUPType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            StockerGroupId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("StockerGroupId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSTOCKERGROUPID"}});
            // The only reference typed V_BD_WAREHOUSEWORKERSType.
            StockerIdProperty = SAL_RETURNNOTICEType.RegisterComplexProperty("StockerId", V_BD_WAREHOUSEWORKERSType, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            // Last registration. Its id column is FSTOCKERID. When this line returns, the header
            // type holds all the simple, reference and collection properties set up in this
            // constructor.
            StockerId_IdProperty = SAL_RETURNNOTICEType.RegisterSimpleProperty("StockerId_Id", typeof(long), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {
                            Alias = "FSTOCKERID"}});
        }
    }
    #endregion
}
