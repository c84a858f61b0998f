/*
 * Builds, in a static constructor, the ORM metadata that lets the framework read and write a
 * SAL_OUTSTOCK bill as a DynamicObject. It first creates a DynamicObjectType for the bill and for
 * each referenced type, giving each a base type (IdView, NameNumberView, NameNumberMasterIdView or
 * none) and an Alias naming its table or view. It then registers the head's properties on
 * SAL_OUTSTOCKType: plain values mapped to F-prefixed columns, references stored as a DbIgnore
 * object property plus a long _Id key column, and two entry collections. The static fields
 * assigned here are what the rest of the class reads, so each type must be created before any
 * registration that names it.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_OUTSTOCK : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// The CLR runs a static constructor at most once per application domain, before the first
        /// static member access or instance creation, so all fields below are set before other code
        /// can read them. An exception thrown here leaves the class unusable and surfaces as
        /// TypeInitializationException on every later access.
        /// </summary>
        static SAL_OUTSTOCK()
        {
            #region 实体类型定义
            // Root type of the bill head, extending IdView's type and aliased to table
            // T_SAL_OUTSTOCK. Every head property further down is registered on this object, so it
            // has to exist before any of those Register calls run.
            SAL_OUTSTOCKType = new DynamicObjectType("SAL_OUTSTOCK", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCK"
            });
            // Each type is built with the same argument pattern: its entity name, the base type it
            // extends, null as the third argument, the default (empty) DataEntityTypeFlag, and a
            // DataEntityTypeAttribute whose Alias gives the backing table or view.
            AccountBookType = new DynamicObjectType("AccountBook", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_ACCOUNTBOOK"
            });
            // Passes null as the base type, unlike most types here, so ASSISTANTDATAENTRY starts
            // with no IdView or name-number parent; FDiscount_Detail further down is the only
            // other type built this way.
            ASSISTANTDATAENTRYType = new DynamicObjectType("ASSISTANTDATAENTRY", null, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BAS_ASSISTANTDATAENTRY"
            });
            BD_AccountGroupType = new DynamicObjectType("BD_AccountGroup", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_ACCOUNTGROUP"
            });
            // BD_Currency and BD_CURRENCY differ only in letter case, yet they are two separate
            // DynamicObjectType objects that share alias T_BD_CURRENCY. Code that compares types
            // by reference gets a mismatch if it mixes the two.
            BD_CurrencyType = new DynamicObjectType("BD_Currency", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CURRENCY"
            });
            BD_CURRENCYType = new DynamicObjectType("BD_CURRENCY", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CURRENCY"
            });
            BD_CUSTCONTACTType = new DynamicObjectType("BD_CUSTCONTACT", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CUSTLOCATION"
            });
            // BD_CUSTCONTACTIONType is the one type object shared by four head references below
            // (HEADLOCID, PayerID, ReceiverID, SettleID), so changing it changes all four.
            BD_CUSTCONTACTIONType = new DynamicObjectType("BD_CUSTCONTACTION", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CUSTLOCATION"
            });
            BD_CUSTLOCATIONType = new DynamicObjectType("BD_CUSTLOCATION", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CUSTCONTACT"
            });
            BD_CUSTOMERType = new DynamicObjectType("BD_CUSTOMER", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_CUSTOMER"
            });
            BD_DepartmentType = new DynamicObjectType("BD_Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_DEPARTMENT"
            });
            BD_FLEXSITEMDETAILVType = new DynamicObjectType("BD_FLEXSITEMDETAILV", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_FLEXSITEMDETAILV"
            });
            BD_FLEXVALUESDETAILType = new DynamicObjectType("BD_FLEXVALUESDETAIL", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BAS_FLEXVALUESDETAIL"
            });
            BD_InvPtyType = new DynamicObjectType("BD_InvPty", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_INVPROPERTY"
            });
            BD_LOTMASTERType = new DynamicObjectType("BD_LOTMASTER", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_LOTMASTER"
            });
            BD_MATERIALType = new DynamicObjectType("BD_MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_MATERIAL"
            });
            BD_MATERIALCATEGORYType = new DynamicObjectType("BD_MATERIALCATEGORY", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_MATERIALCATEGORY"
            });
            BD_MaterialPlanEntryType = new DynamicObjectType("BD_MaterialPlanEntry", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialPlanEntry"
            });
            // BD_OperatorGroup extends NameNumberView's type and is aliased to a view name.
            // V_BD_OPERATORGROUPType further down has the same alias and base but is a distinct
            // object, and the head's group references use that one.
            BD_OperatorGroupType = new DynamicObjectType("BD_OperatorGroup", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "V_BD_OPERATORGROUP"
            });
            BD_RATETYPEType = new DynamicObjectType("BD_RATETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_RATETYPE"
            });
            BD_RecConditionType = new DynamicObjectType("BD_RecCondition", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_RecCondition"
            });
            BD_SAL_DiscountListType = new DynamicObjectType("BD_SAL_DiscountList", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_DISCOUNTLIST"
            });
            BD_SAL_PriceListType = new DynamicObjectType("BD_SAL_PriceList", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_PRICELIST"
            });
            BD_SalerType = new DynamicObjectType("BD_Saler", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "V_BD_SALESMAN"
            });
            BD_SETTLETYPEType = new DynamicObjectType("BD_SETTLETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_SETTLETYPE"
            });
            // BD_Stock and BD_STOCK follow the same pattern as the two currency types: separate
            // objects, same alias t_BD_Stock, names differing only in case.
            BD_StockType = new DynamicObjectType("BD_Stock", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_Stock"
            });
            BD_STOCKType = new DynamicObjectType("BD_STOCK", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_Stock"
            });
            BD_StockStatusType = new DynamicObjectType("BD_StockStatus", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_StockStatus"
            });
            BD_TAXMIXType = new DynamicObjectType("BD_TAXMIX", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_TAXMIX"
            });
            BD_TAXMIXENTRYType = new DynamicObjectType("BD_TAXMIXENTRY", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_TAXMIXENTRY"
            });
            BD_TaxRateType = new DynamicObjectType("BD_TaxRate", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_TAXRATE"
            });
            BD_TAXTYPEType = new DynamicObjectType("BD_TAXTYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_TAXTYPE"
            });
            BD_UNITType = new DynamicObjectType("BD_UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_UNIT"
            });
            BillHeadType = new DynamicObjectType("BillHead", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_TAXRATE"
            });
            BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType("BOS_ASSISTANTDATA_SELECT", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BAS_ASSISTANTDATAENTRY"
            });
            ConditionType = new DynamicObjectType("Condition", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_RecCondition"
            });
            DepartmentType = new DynamicObjectType("Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_DEPARTMENT"
            });
            ENG_BOMType = new DynamicObjectType("ENG_BOM", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_ENG_BOM"
            });
            FDiscount_DetailType = new DynamicObjectType("FDiscount_Detail", null, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCKDISCDETAIL"
            });
            FEntity_LinkType = new DynamicObjectType("FEntity_Link", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCKENTRY_LK"
            });
            FLEXVALUESENTRYType = new DynamicObjectType("FLEXVALUESENTRY", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BAS_FLEXVALUESENTRY"
            });
            // ItemType is the target of OwnerIdHead. Its alias is a view name (v_itemclass_owner)
            // rather than a T_ table, and it extends the master-id base like the other base-data
            // types.
            ItemType = new DynamicObjectType("Item", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "v_itemclass_owner"
            });
            MATERIALType = new DynamicObjectType("MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_MATERIAL"
            });
            MaterialAuxPtyType = new DynamicObjectType("MaterialAuxPty", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialAuxPty"
            });
            MaterialBaseType = new DynamicObjectType("MaterialBase", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialBase"
            });
            MaterialInvPtyType = new DynamicObjectType("MaterialInvPty", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialInvPty"
            });
            MaterialSaleType = new DynamicObjectType("MaterialSale", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialSale"
            });
            MaterialStockType = new DynamicObjectType("MaterialStock", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_MaterialStock"
            });
            // OrganizationType is shared by SaleOrgId and StockOrgId, so both organization
            // references resolve to this one NameNumberView-based type aliased
            // T_ORG_Organizations.
            OrganizationType = new DynamicObjectType("Organization", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_ORG_Organizations"
            });
            ORMBD_ACCOUNType = new DynamicObjectType("ORMBD_ACCOUN", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_ACCOUNTCALENDAR"
            });
            SAL_CUSTMATERIALType = new DynamicObjectType("SAL_CUSTMATERIAL", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_CUSTMATERIAL"
            });
            SAL_DISCOUNTLISTType = new DynamicObjectType("SAL_DISCOUNTLIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_DISCOUNTLIST"
            });
            // Element type of the SAL_OUTSTOCKENTRY collection registered on the head below; it
            // must be assigned before RegisterCollectionProperty receives it.
            SAL_OUTSTOCKENTRYType = new DynamicObjectType("SAL_OUTSTOCKENTRY", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCKENTRY"
            });
            SAL_OUTSTOCKENTRYTAXType = new DynamicObjectType("SAL_OUTSTOCKENTRYTAX", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCKENTRYTAX"
            });
            // Element type of the SAL_OUTSTOCKFIN collection on the head, aliased to
            // T_SAL_OUTSTOCKFIN.
            SAL_OUTSTOCKFINType = new DynamicObjectType("SAL_OUTSTOCKFIN", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_OUTSTOCKFIN"
            });
            SAL_PRICELISTType = new DynamicObjectType("SAL_PRICELIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SAL_PRICELIST"
            });
            SupplierType = new DynamicObjectType("Supplier", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "t_BD_Supplier"
            });
            UNITType = new DynamicObjectType("UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_UNIT"
            });
            UNITCONVERTRATEType = new DynamicObjectType("UNITCONVERTRATE", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_BD_UNITCONVERTRATE"
            });
            // UserType backs four head references (ApproverID, CancellerID, FCreatorId,
            // FModifierId); its alias keeps the mixed-case spelling T_SEC_user as given.
            UserType = new DynamicObjectType("User", IdView.IdViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "T_SEC_user"
            });
            // The three V_BD_* types extend NameNumberView's type and are aliased to their own
            // names. They are the targets of the sales group, stocker group, salesman and stocker
            // references on the head.
            V_BD_OPERATORGROUPType = new DynamicObjectType("V_BD_OPERATORGROUP", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "V_BD_OPERATORGROUP"
            });
            V_BD_SALESMANType = new DynamicObjectType("V_BD_SALESMAN", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "V_BD_SALESMAN"
            });
            V_BD_WAREHOUSEWORKERSType = new DynamicObjectType("V_BD_WAREHOUSEWORKERS", NameNumberView.NameNumberViewType, null, default(DataEntityTypeFlag), new DataEntityTypeAttribute
            {
                Alias = "V_BD_WAREHOUSEWORKERS"
            });
            // Head properties start here, and each is registered on SAL_OUTSTOCKType. A
            // SimplePropertyAttribute's Alias is the column the value maps to. Dates are
            // DateTime?, so a bill can hold no approval, cancel or business date at all.
            ApproveDateProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("ApproveDate", typeof(DateTime?), null, false, new SimplePropertyAttribute
            {
                Alias = "FAPPROVEDATE"
            });
            // References come in pairs. First a complex property typed by the referenced
            // DynamicObjectType and marked DbIgnoreAttribute, so it has no column of its own. Then
            // a long simple property named with an _Id suffix that holds the stored key. Here
            // ApproverID points at a UserType object while ApproverID_Id maps to FAPPROVERID;
            // every pair in this constructor follows the X and X_Id naming.
            ApproverIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("ApproverID", UserType, false, new DbIgnoreAttribute());
            // Because the key is a long, it cannot hold null; code that checks whether a reference
            // is set has to test the key's value, not null.
            ApproverID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("ApproverID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FAPPROVERID"
            });
            // BillNo and BillTypeID are plain strings: the bill type is kept as a text key in
            // FBILLTYPEID, not as a reference pair like ApproverID.
            BillNoProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("BillNo", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FBILLNO"
            });
            BillTypeIDProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("BillTypeID", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FBILLTYPEID"
            });
            // CancelDate, CancellerID and CancelStatus together describe cancellation.
            // CancelStatus, like DocumentStatus, is a plain string column, so this metadata does
            // not restrict which codes it may hold.
            CancelDateProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CancelDate", typeof(DateTime?), null, false, new SimplePropertyAttribute
            {
                Alias = "FCANCELDATE"
            });
            CancellerIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("CancellerID", UserType, false, new DbIgnoreAttribute());
            CancellerID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CancellerID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FCANCELLERID"
            });
            CancelStatusProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CancelStatus", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FCANCELSTATUS"
            });
            CarriageNOProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CarriageNO", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FCARRIAGENO"
            });
            // CarrierID is the only reference to SupplierType here, with its key in FCARRIERID.
            CarrierIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("CarrierID", SupplierType, false, new DbIgnoreAttribute());
            CarrierID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CarrierID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FCARRIERID"
            });
            // CustomerID targets BD_CUSTOMERType, while the contact-style references further down
            // (HEADLOCID, PayerID, ReceiverID, SettleID) use BD_CUSTCONTACTIONType instead.
            CustomerIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("CustomerID", BD_CUSTOMERType, false, new DbIgnoreAttribute());
            CustomerID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("CustomerID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FCUSTOMERID"
            });
            DateProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("Date", typeof(DateTime?), null, false, new SimplePropertyAttribute
            {
                Alias = "FDATE"
            });
            // DeliveryDeptID and SaleDeptID both use DepartmentType, not BD_DepartmentType,
            // although the two types share alias T_BD_DEPARTMENT.
            DeliveryDeptIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("DeliveryDeptID", DepartmentType, false, new DbIgnoreAttribute());
            DeliveryDeptID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("DeliveryDeptID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FDELIVERYDEPTID"
            });
            // DocumentStatus is stored as a string in FDOCUMENTSTATUS, with no reference type
            // behind it.
            DocumentStatusProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("DocumentStatus", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FDOCUMENTSTATUS"
            });
            // FCreateDate, FCreatorId, FModifierId and FModifyDate keep the F prefix in their
            // property names, unlike the other head fields. Their columns are FCREATEDATE,
            // FCREATORID, FMODIFIERID and FMODIFYDATE.
            FCreateDateProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("FCreateDate", typeof(DateTime?), null, false, new SimplePropertyAttribute
            {
                Alias = "FCREATEDATE"
            });
            FCreatorIdProperty = SAL_OUTSTOCKType.RegisterComplexProperty("FCreatorId", UserType, false, new DbIgnoreAttribute());
            FCreatorId_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("FCreatorId_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FCREATORID"
            });
            FModifierIdProperty = SAL_OUTSTOCKType.RegisterComplexProperty("FModifierId", UserType, false, new DbIgnoreAttribute());
            FModifierId_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("FModifierId_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FMODIFIERID"
            });
            FModifyDateProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("FModifyDate", typeof(DateTime?), null, false, new SimplePropertyAttribute
            {
                Alias = "FMODIFYDATE"
            });
            // HeadLocAddress is free text in FHEADLOCADDRESS, held apart from the HEADLOCID
            // reference that follows, so the two are not linked by this metadata.
            HeadLocAddressProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("HeadLocAddress", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FHEADLOCADDRESS"
            });
            // HEADLOCID_Id maps to column FHEADLOCATIONID, so the column name cannot be formed
            // from the property name by adding an F prefix. Read the Alias when writing SQL
            // against it.
            HEADLOCIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("HEADLOCID", BD_CUSTCONTACTIONType, false, new DbIgnoreAttribute());
            HEADLOCID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("HEADLOCID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FHEADLOCATIONID"
            });
            NoteProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("Note", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FNOTE"
            });
            // OwnerIdHead_Id maps to FOWNERID; the Head suffix exists only in the property names,
            // not in the columns.
            OwnerIdHeadProperty = SAL_OUTSTOCKType.RegisterComplexProperty("OwnerIdHead", ItemType, false, new DbIgnoreAttribute());
            OwnerIdHead_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("OwnerIdHead_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FOWNERID"
            });
            // OwnerTypeIdHead is a plain string in FOWNERTYPEID. The OwnerIdHead reference above
            // is typed by ItemType whatever this string holds.
            OwnerTypeIdHeadProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("OwnerTypeIdHead", typeof(string), null, false, new SimplePropertyAttribute
            {
                Alias = "FOWNERTYPEID"
            });
            // PayerID, ReceiverID and SettleID each store their own key column (FPAYERID,
            // FRECEIVERID, FSETTLEID), so one bill can point at three different records of the
            // shared BD_CUSTCONTACTION type.
            PayerIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("PayerID", BD_CUSTCONTACTIONType, false, new DbIgnoreAttribute());
            PayerID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("PayerID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FPAYERID"
            });
            ReceiverIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("ReceiverID", BD_CUSTCONTACTIONType, false, new DbIgnoreAttribute());
            ReceiverID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("ReceiverID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FRECEIVERID"
            });
            // RegisterCollectionProperty adds the one-to-many entry part, with
            // SAL_OUTSTOCKENTRYType as its element type; the empty Object[] passes no attributes.
            // The field carries a List suffix but the registered name does not, so string lookups
            // must use SAL_OUTSTOCKENTRY.
            SAL_OUTSTOCKENTRYListProperty = SAL_OUTSTOCKType.RegisterCollectionProperty("SAL_OUTSTOCKENTRY", SAL_OUTSTOCKENTRYType, null, new Object[0]);
            // SAL_OUTSTOCKFIN is registered the same way, with its own element type and the name
            // SAL_OUTSTOCKFIN.
            SAL_OUTSTOCKFINListProperty = SAL_OUTSTOCKType.RegisterCollectionProperty("SAL_OUTSTOCKFIN", SAL_OUTSTOCKFINType, null, new Object[0]);
            SaleDeptIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("SaleDeptID", DepartmentType, false, new DbIgnoreAttribute());
            SaleDeptID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("SaleDeptID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSALEDEPTID"
            });
            // SaleOrgId and StockOrgId share OrganizationType, but FSALEORGID and FSTOCKORGID hold
            // their keys separately, so one bill can name a different sales and stock
            // organization.
            SaleOrgIdProperty = SAL_OUTSTOCKType.RegisterComplexProperty("SaleOrgId", OrganizationType, false, new DbIgnoreAttribute());
            SaleOrgId_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("SaleOrgId_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSALEORGID"
            });
            // SalesGroupID and StockerGroupID both target V_BD_OPERATORGROUPType, with keys in
            // FSALESGROUPID and FSTOCKERGROUPID.
            SalesGroupIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("SalesGroupID", V_BD_OPERATORGROUPType, false, new DbIgnoreAttribute());
            SalesGroupID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("SalesGroupID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSALESGROUPID"
            });
            SalesManIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("SalesManID", V_BD_SALESMANType, false, new DbIgnoreAttribute());
            SalesManID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("SalesManID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSALESMANID"
            });
            SettleIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("SettleID", BD_CUSTCONTACTIONType, false, new DbIgnoreAttribute());
            SettleID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("SettleID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSETTLEID"
            });
            StockerGroupIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("StockerGroupID", V_BD_OPERATORGROUPType, false, new DbIgnoreAttribute());
            StockerGroupID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("StockerGroupID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSTOCKERGROUPID"
            });
            // StockerID is the only reference to V_BD_WAREHOUSEWORKERSType, with its key in
            // FSTOCKERID.
            StockerIDProperty = SAL_OUTSTOCKType.RegisterComplexProperty("StockerID", V_BD_WAREHOUSEWORKERSType, false, new DbIgnoreAttribute());
            StockerID_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("StockerID_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSTOCKERID"
            });
            // Last registration. A new head reference must come after the line that assigns its
            // target type: a static field read before its assignment is still null, and that null
            // would be passed to RegisterComplexProperty.
            StockOrgIdProperty = SAL_OUTSTOCKType.RegisterComplexProperty("StockOrgId", OrganizationType, false, new DbIgnoreAttribute());
            StockOrgId_IdProperty = SAL_OUTSTOCKType.RegisterSimpleProperty("StockOrgId_Id", typeof(long), null, false, new SimplePropertyAttribute
            {
                Alias = "FSTOCKORGID"
            });
            #endregion 实体类型定义
        }

    }
}
