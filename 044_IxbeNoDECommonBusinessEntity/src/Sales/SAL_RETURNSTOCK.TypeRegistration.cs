/*
 * Builds the runtime schema of the sales return document for the Kingdee BOS ORM. A static
 * constructor first creates a DynamicObjectType for the document head, then one for each record
 * type the document refers to or holds. It then registers the head's properties on the head type,
 * pointing them at those types. Each type's DataEntityTypeAttribute Alias names a table or view,
 * and each simple property's SimplePropertyAttribute Alias names its column. References to other
 * records are registered in pairs: an object-valued complex property typed by a sub-type, and a
 * long-valued _Id property that carries the column. Everything is stored in static members, so all
 * instances of the class share one set of types built once.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.Sales;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 销售退货单
    /// </summary>
    public partial class SAL_RETURNSTOCK : IdView
    {
        #region Default constructor
        /// <summary>
        /// C# runs this static constructor once, before the first instance is created or any static
        /// member is used, so the schema is complete before any object of this class exists. The
        /// three calls depend on their order. The property step registers on SAL_RETURNSTOCKType
        /// and passes sub-types such as UserType, ItemType and SAL_RETURNSTOCKENTRYType into
        /// Register calls. If it ran earlier, those calls would receive members that have not yet
        /// been assigned.
        /// </summary>
        static SAL_RETURNSTOCK()
        {
            //register DynamicObjectType for current dynamic object
            InitializeSAL_RETURNSTOCKType();
            //register all of sub DynamicObjectTypes
            InitializeSubTypeForSAL_RETURNSTOCKType();
            //register all of simple, complex and entity properties for SAL_RETURNSTOCKType
            InitializeSimplePropertyForSAL_RETURNSTOCKType();
        }

        #endregion
        #region Type Initializer
        /// <summary>
        /// SAL_RETURNSTOCK's DynamicObjectType global registration
        /// </summary>
        private static void InitializeSAL_RETURNSTOCKType()
        {
            // Creates the head type named SAL_RETURNSTOCK with IdViewType as its parent and maps
            // it to T_SAL_RETURNSTOCK. IdViewType must already hold its value when this line runs,
            // because it is passed in as the parent rather than copied later.
            SAL_RETURNSTOCKType = new DynamicObjectType("SAL_RETURNSTOCK", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETURNSTOCK"});
        }

        /// <summary>
        /// SAL_RETURNSTOCK's type initializer
        /// </summary>
        static void InitializeSubTypeForSAL_RETURNSTOCKType()
        {
            // Each call here follows one shape: type name, parent type, null,
            // DataEntityTypeFlag.None, and an Alias for the table or view. The parent is
            // NameNumberMasterIdView.NameNumberMasterIdViewType, NameNumberView.NameNumberViewType
            // or IdViewType, except for two types that pass null. Each result goes into its own
            // static member, and the property step reuses one instance wherever several references
            // share a type.
            AccountBookType = new DynamicObjectType("AccountBook", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_ACCOUNTBOOK"});
            // ASSISTANTDATAENTRY passes null as its parent, so it is built without IdViewType or
            // either name/number view type under it. FDiscount_Detail further down is the only
            // other type built this way.
            ASSISTANTDATAENTRYType = new DynamicObjectType("ASSISTANTDATAENTRY", null , null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BAS_ASSISTANTDATAENTRY"});
            BD_AccountGroupType = new DynamicObjectType("BD_AccountGroup", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_ACCOUNTGROUP"});
            // BD_Currency above and BD_CURRENCY here are two separate type objects whose names
            // differ only in case. Both map to T_BD_CURRENCY, so two objects built from them are
            // of different types even though they read the same table.
            BD_CurrencyType = new DynamicObjectType("BD_Currency", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_CURRENCY"});
            BD_CURRENCYType = new DynamicObjectType("BD_CURRENCY", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_CURRENCY"});
            // BD_CUSTCONTACT and the next type, BD_CUSTCONTACTION, both map to T_BD_CUSTLOCATION.
            // Among the head properties registered below, only BD_CUSTCONTACTION is used, serving
            // the pay, receive and settle customer references.
            BD_CUSTCONTACTType = new DynamicObjectType("BD_CUSTCONTACT", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_CUSTLOCATION"});
            BD_CUSTCONTACTIONType = new DynamicObjectType("BD_CUSTCONTACTION", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_CUSTLOCATION"});
            // BD_CUSTOMER backs the head's RetcustId reference, which is kept apart from the three
            // references typed by BD_CUSTCONTACTION.
            BD_CUSTOMERType = new DynamicObjectType("BD_CUSTOMER", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_CUSTOMER"});
            BD_DepartmentType = new DynamicObjectType("BD_Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_DEPARTMENT"});
            BD_FLEXSITEMDETAILVType = new DynamicObjectType("BD_FLEXSITEMDETAILV", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_FLEXSITEMDETAILV"});
            BD_FLEXVALUESDETAILType = new DynamicObjectType("BD_FLEXVALUESDETAIL", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BAS_FLEXVALUESDETAIL"});
            BD_InvPtyType = new DynamicObjectType("BD_InvPty", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_INVPROPERTY"});
            BD_LOTMASTERType = new DynamicObjectType("BD_LOTMASTER", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_LOTMASTER"});
            BD_MATERIALType = new DynamicObjectType("BD_MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_MATERIAL"});
            BD_MATERIALCATEGORYType = new DynamicObjectType("BD_MATERIALCATEGORY", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_MATERIALCATEGORY"});
            BD_MaterialPlanEntryType = new DynamicObjectType("BD_MaterialPlanEntry", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialPlanEntry"});
            // BD_OperatorGroup and V_BD_OPERATORGROUP further down both sit on NameNumberViewType
            // with alias V_BD_OPERATORGROUP. The head's SaleGroupId and StockerGroupId use the
            // latter.
            BD_OperatorGroupType = new DynamicObjectType("BD_OperatorGroup", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_OPERATORGROUP"});
            BD_RATETYPEType = new DynamicObjectType("BD_RATETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_RATETYPE"});
            BD_RecConditionType = new DynamicObjectType("BD_RecCondition", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_RecCondition"});
            BD_SAL_DiscountListType = new DynamicObjectType("BD_SAL_DiscountList", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_DISCOUNTLIST"});
            BD_SAL_PriceListType = new DynamicObjectType("BD_SAL_PriceList", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_PRICELIST"});
            // BD_Saler and V_BD_SALESMAN further down both map to V_BD_SALESMAN on
            // NameNumberViewType. Only V_BD_SALESMAN is used, by the head's SalesManId.
            BD_SalerType = new DynamicObjectType("BD_Saler", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_SALESMAN"});
            BD_SALESMANENTRYType = new DynamicObjectType("BD_SALESMANENTRY", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_SALESMANENTRY"});
            BD_SETTLETYPEType = new DynamicObjectType("BD_SETTLETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_SETTLETYPE"});
            BD_StockType = new DynamicObjectType("BD_Stock", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_Stock"});
            BD_StockStatusType = new DynamicObjectType("BD_StockStatus", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_StockStatus"});
            BD_TAXMIXType = new DynamicObjectType("BD_TAXMIX", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_TAXMIX"});
            BD_TAXMIXENTRYType = new DynamicObjectType("BD_TAXMIXENTRY", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_TAXMIXENTRY"});
            BD_TaxRateType = new DynamicObjectType("BD_TaxRate", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_TAXRATE"});
            BD_TAXTYPEType = new DynamicObjectType("BD_TAXTYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_TAXTYPE"});
            BD_UNITType = new DynamicObjectType("BD_UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_UNIT"});
            BD_WHYENTRYType = new DynamicObjectType("BD_WHYENTRY", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_WHYENTRY"});
            BillHeadType = new DynamicObjectType("BillHead", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_TAXRATE"});
            BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType("BOS_ASSISTANTDATA_SELECT", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BAS_ASSISTANTDATAENTRY"});
            // Condition and BD_RecCondition above both map to T_BD_RecCondition and share the
            // NameNumberViewType parent.
            ConditionType = new DynamicObjectType("Condition", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_RecCondition"});
            // Department and BD_Department above both map to T_BD_DEPARTMENT. The head's Sledeptid
            // and StockDeptId both use this Department instance.
            DepartmentType = new DynamicObjectType("Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_DEPARTMENT"});
            ENG_BOMType = new DynamicObjectType("ENG_BOM", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_ENG_BOM"});
            // FDiscount_Detail has a null parent, like ASSISTANTDATAENTRY, and maps to
            // T_SAL_RETSTOCKDISCDETAIL.
            FDiscount_DetailType = new DynamicObjectType("FDiscount_Detail", null , null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETSTOCKDISCDETAIL"});
            FEntity_LinkType = new DynamicObjectType("FEntity_Link", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETURNSTOCKENTRY_LK"});
            FLEXVALUESENTRYType = new DynamicObjectType("FLEXVALUESENTRY", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BAS_FLEXVALUESENTRY"});
            // Item maps to v_itemclass_owner on the name/number/master-id parent and is the type
            // behind the head's OwnerIdHead reference.
            ItemType = new DynamicObjectType("Item", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "v_itemclass_owner"});
            // MATERIAL and BD_MATERIAL both map to T_BD_MATERIAL. The same doubling occurs for
            // UNIT and BD_UNIT, SAL_DISCOUNTLIST and BD_SAL_DiscountList, and SAL_PRICELIST and
            // BD_SAL_PriceList.
            MATERIALType = new DynamicObjectType("MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_MATERIAL"});
            MaterialAuxPtyType = new DynamicObjectType("MaterialAuxPty", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialAuxPty"});
            MaterialBaseType = new DynamicObjectType("MaterialBase", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialBase"});
            MaterialInvPtyType = new DynamicObjectType("MaterialInvPty", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialInvPty"});
            MaterialPurchaseType = new DynamicObjectType("MaterialPurchase", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_bd_MaterialPurchase"});
            MaterialSaleType = new DynamicObjectType("MaterialSale", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialSale"});
            MaterialStockType = new DynamicObjectType("MaterialStock", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_MaterialStock"});
            // Organization maps to T_ORG_Organizations. The head's SaleOrgId and StockOrgId share
            // this one instance.
            OrganizationType = new DynamicObjectType("Organization", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_ORG_Organizations"});
            ORMBD_ACCOUNType = new DynamicObjectType("ORMBD_ACCOUN", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_ACCOUNTCALENDAR"});
            SAL_CUSTMATERIALType = new DynamicObjectType("SAL_CUSTMATERIAL", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_CUSTMATERIAL"});
            SAL_DISCOUNTLISTType = new DynamicObjectType("SAL_DISCOUNTLIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_DISCOUNTLIST"});
            SAL_PRICELISTType = new DynamicObjectType("SAL_PRICELIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_PRICELIST"});
            // SAL_RETURNSTOCKENTRY is the item type of the head's SAL_RETURNSTOCKENTRY collection
            // registered below. Its T_SAL_RETURNSTOCKENTRY alias is the only table alias tied to
            // that collection, because the collection itself is registered without an attribute.
            SAL_RETURNSTOCKENTRYType = new DynamicObjectType("SAL_RETURNSTOCKENTRY", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETURNSTOCKENTRY"});
            SAL_RETURNSTOCKENTRYTAXType = new DynamicObjectType("SAL_RETURNSTOCKENTRYTAX", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETURNSTOCKENTRYTAX"});
            // SAL_RETURNSTOCKFIN plays the same role for the SAL_RETURNSTOCKFIN collection and
            // maps to T_SAL_RETURNSTOCKFIN.
            SAL_RETURNSTOCKFINType = new DynamicObjectType("SAL_RETURNSTOCKFIN", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SAL_RETURNSTOCKFIN"});
            SupplierType = new DynamicObjectType("Supplier", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "t_BD_Supplier"});
            UNITType = new DynamicObjectType("UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_UNIT"});
            UNITCONVERTRATEType = new DynamicObjectType("UNITCONVERTRATE", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_BD_UNITCONVERTRATE"});
            // User maps to T_SEC_user and types four head references: ApproverId, CancellerId,
            // CreatorId and ModifierId.
            UserType = new DynamicObjectType("User", IdViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "T_SEC_user"});
            V_BD_OPERATORGROUPType = new DynamicObjectType("V_BD_OPERATORGROUP", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_OPERATORGROUP"});
            V_BD_SALESMANType = new DynamicObjectType("V_BD_SALESMAN", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_SALESMAN"});
            // V_BD_WAREHOUSEWORKERS is the last type built, and the head's StockerId uses it.
            V_BD_WAREHOUSEWORKERSType = new DynamicObjectType("V_BD_WAREHOUSEWORKERS", NameNumberView.NameNumberViewType, null , DataEntityTypeFlag.None 
        , new DataEntityTypeAttribute()
        {            Alias = "V_BD_WAREHOUSEWORKERS"});
        }

        /// <summary>
        /// SAL_RETURNSTOCK's type initializer for simple, complex and entity properties
        /// </summary>
        static void InitializeSimplePropertyForSAL_RETURNSTOCKType()
        {
            // Every property here is registered on SAL_RETURNSTOCKType, so the head type must
            // already exist. Dates are registered as DateTime?, so an unset date is stored as null
            // rather than as a placeholder DateTime.
            ApproveDateProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ApproveDate", typeof(DateTime?), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FAPPROVEDATE"});
            // ApproverId is the object side of a pair. It is typed by UserType and carries
            // DbIgnoreAttribute with no column alias, while ApproverId_Id on the next line is a
            // long mapped to FAPPROVERID. Every complex property below has a matching X_Id simple
            // property registered right after it, and that X_Id property is where the column alias
            // lives.
            ApproverIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("ApproverId", UserType, false 
        , new DbIgnoreAttribute());
            // The id side is typed long, not long?, so unlike the dates it has no null state of
            // its own.
            ApproverId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ApproverId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FAPPROVERID"});
            BillNoProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("BillNo", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FBILLNO"});
            CancelDateProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("CancelDate", typeof(DateTime?), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FCANCELDATE"});
            CancellerIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("CancellerId", UserType, false 
        , new DbIgnoreAttribute());
            CancellerId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("CancellerId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FCANCELLERID"});
            // CancelStatus, DocumentStatus and FBillTypeID are registered as plain strings, so
            // these registrations place no limit on which values they hold.
            CancelStatusProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("CancelStatus", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FCANCELSTATUS"});
            CreateDateProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("CreateDate", typeof(DateTime?), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FCREATEDATE"});
            CreatorIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("CreatorId", UserType, false 
        , new DbIgnoreAttribute());
            CreatorId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("CreatorId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FCREATORID"});
            DateProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("Date", typeof(DateTime?), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FDATE"});
            DocumentStatusProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("DocumentStatus", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FDOCUMENTSTATUS"});
            // FBillTypeID and FNote keep their F prefix in the property name, while other head
            // properties drop it. In both cases the column alias is the property name in upper
            // case.
            FBillTypeIDProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("FBillTypeID", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FBILLTYPEID"});
            FNoteProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("FNote", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FNOTE"});
            ModifierIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("ModifierId", UserType, false 
        , new DbIgnoreAttribute());
            ModifierId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ModifierId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FMODIFIERID"});
            ModifyDateProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ModifyDate", typeof(DateTime?), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FMODIFYDATE"});
            // OwnerIdHead is typed by ItemType and its id maps to FOWNERID. OwnerTypeIdHead,
            // registered two lines down, stores a string in FOWNERTYPEID beside it. The property
            // names end in Head, but the column names do not.
            OwnerIdHeadProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("OwnerIdHead", ItemType, false 
        , new DbIgnoreAttribute());
            OwnerIdHead_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("OwnerIdHead_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FOWNERID"});
            OwnerTypeIdHeadProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("OwnerTypeIdHead", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FOWNERTYPEID"});
            // PayCustId, ReceiveCustId and SettleCustId all use the single BD_CUSTCONTACTIONType
            // instance. Their ids go to FPAYCUSTID, FRECEIVECUSTID and FSETTLECUSTID.
            PayCustIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("PayCustId", BD_CUSTCONTACTIONType, false 
        , new DbIgnoreAttribute());
            PayCustId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("PayCustId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FPAYCUSTID"});
            ReceiveCustIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("ReceiveCustId", BD_CUSTCONTACTIONType, false 
        , new DbIgnoreAttribute());
            ReceiveCustId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ReceiveCustId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FRECEIVECUSTID"});
            // RetcustId differs from the other customer references because it is typed by
            // BD_CUSTOMERType. Its id maps to FRETCUSTID.
            RetcustIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("RetcustId", BD_CUSTOMERType, false 
        , new DbIgnoreAttribute());
            RetcustId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("RetcustId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FRETCUSTID"});
            ReturnReasonProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("ReturnReason", typeof(string), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FRETURNREASON"});
            // Registers the entry rows as a collection of SAL_RETURNSTOCKENTRYType objects. Where
            // the other Register calls pass an attribute, this one passes null, so no alias is set
            // on the collection.
            SAL_RETURNSTOCKENTRYListProperty = SAL_RETURNSTOCKType.RegisterCollectionProperty("SAL_RETURNSTOCKENTRY", SAL_RETURNSTOCKENTRYType, null );
            // Registers the finance rows as a collection of SAL_RETURNSTOCKFINType objects, also
            // with a null attribute.
            SAL_RETURNSTOCKFINListProperty = SAL_RETURNSTOCKType.RegisterCollectionProperty("SAL_RETURNSTOCKFIN", SAL_RETURNSTOCKFINType, null );
            // SaleGroupId and StockerGroupId both use V_BD_OPERATORGROUPType, so two different
            // columns, FSALEGROUPID and FSTOCKERGROUPID, resolve to the same type.
            SaleGroupIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("SaleGroupId", V_BD_OPERATORGROUPType, false 
        , new DbIgnoreAttribute());
            SaleGroupId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("SaleGroupId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSALEGROUPID"});
            // SaleOrgId and StockOrgId are both typed by OrganizationType. Their ids go to
            // FSALEORGID and FSTOCKORGID.
            SaleOrgIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("SaleOrgId", OrganizationType, false 
        , new DbIgnoreAttribute());
            SaleOrgId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("SaleOrgId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSALEORGID"});
            // SalesManId is typed by V_BD_SALESMANType, not BD_SalerType, even though both were
            // built with the same alias.
            SalesManIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("SalesManId", V_BD_SALESMANType, false 
        , new DbIgnoreAttribute());
            SalesManId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("SalesManId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSALESMANID"});
            SettleCustIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("SettleCustId", BD_CUSTCONTACTIONType, false 
        , new DbIgnoreAttribute());
            SettleCustId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("SettleCustId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSETTLECUSTID"});
            // The property name Sledeptid does not match its column: Sledeptid_Id maps to
            // FSALEDEPTID, so searching for the column name will not find the property. It shares
            // DepartmentType with StockDeptId.
            SledeptidProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("Sledeptid", DepartmentType, false 
        , new DbIgnoreAttribute());
            Sledeptid_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("Sledeptid_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSALEDEPTID"});
            StockDeptIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("StockDeptId", DepartmentType, false 
        , new DbIgnoreAttribute());
            StockDeptId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("StockDeptId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSTOCKDEPTID"});
            StockerGroupIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("StockerGroupId", V_BD_OPERATORGROUPType, false 
        , new DbIgnoreAttribute());
            StockerGroupId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("StockerGroupId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSTOCKERGROUPID"});
            // StockerId is the only reference typed by V_BD_WAREHOUSEWORKERSType, and its id maps
            // to FSTOCKERID.
            StockerIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("StockerId", V_BD_WAREHOUSEWORKERSType, false 
        , new DbIgnoreAttribute());
            StockerId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("StockerId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSTOCKERID"});
            // This is the last pair registered on the head. Any property added here must reference
            // a type that InitializeSubTypeForSAL_RETURNSTOCKType has already built.
            StockOrgIdProperty = SAL_RETURNSTOCKType.RegisterComplexProperty("StockOrgId", OrganizationType, false 
        , new DbIgnoreAttribute());
            StockOrgId_IdProperty = SAL_RETURNSTOCKType.RegisterSimpleProperty("StockOrgId_Id", typeof(long), null , false 
        , new SimplePropertyAttribute()
        {            Alias = "FSTOCKORGID"});
        }

        #endregion
    }

}
