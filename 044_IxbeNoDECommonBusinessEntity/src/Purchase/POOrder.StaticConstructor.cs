/*
 * Builds the ORM metadata that lets a purchase order be handled as a DynamicObject. There is one
 * DynamicObjectType for the order itself and one for each base-data or child record it can refer
 * to, and each type is tied to a table or view name through its Alias attribute. Once every type
 * exists, properties are registered onto the order type in three kinds: simple values mapped to
 * columns, complex references to other types, and collections of child rows. Each complex
 * reference is paired with a long-valued companion property that carries the column alias. The
 * reference itself carries DbIgnoreAttribute. Every type is assigned before any registration names
 * it, which is why all types are built first and all properties last.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    /// <summary>
    /// 采购订单(标准单据)
    /// </summary>
    public partial class POOrder : IdView
    {
        /// <summary>
        /// A static constructor runs at most once, before the first instance of POOrder is created
        /// or any static member is read, so every type and property field assigned here is set
        /// before other code can use it. If any line throws, the runtime raises a
        /// TypeInitializationException, and every later use of POOrder fails the same way. The
        /// error therefore shows up the first time the class is touched, not at the statement that
        /// caused it.
        /// </summary>
        static POOrder()
        {
            // This is the order's own type, derived from IdView's type, matching the class's
            // IdView base; the alias names the header table. Every header property registered at
            // the end of this constructor is attached to this object, so it has to exist before
            // those calls run.
            POOrderType = new DynamicObjectType("POOrder", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_POOrder" } });
            // The second argument picks the base type each record type derives from, so that
            // choice decides which inherited properties a loaded reference exposes. The buyer type
            // built here derives from NameNumberView's type, and the PurchaserId reference
            // registered below points at it.
            BD_BUYERType = new DynamicObjectType("BD_BUYER", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="V_BD_BUYER" } });
            BD_BuyerEntryType = new DynamicObjectType("BD_BuyerEntry", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="V_BD_BUYERENTRY" } });
            // Two currency types are built whose names differ only in letter case, and both carry
            // the alias T_BD_CURRENCY. They are still separate DynamicObjectType instances, so an
            // object created from one is not of the other's type even though both name the same
            // table.
            BD_CurrencyType = new DynamicObjectType("BD_Currency", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_CURRENCY" } });
            BD_CURRENCYType = new DynamicObjectType("BD_CURRENCY", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_CURRENCY" } });
            BD_DepartmentType = new DynamicObjectType("BD_Department", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_DEPARTMENT" } });
            BD_FLEXSITEMDETAILVType = new DynamicObjectType("BD_FLEXSITEMDETAILV", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_FLEXSITEMDETAILV" } });
            BD_LOTMASTERType = new DynamicObjectType("BD_LOTMASTER", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_LOTMASTER" } });
            BD_OperatorGroupType = new DynamicObjectType("BD_OperatorGroup", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="V_BD_OPERATORGROUP" } });
            BD_PaymentConditionType = new DynamicObjectType("BD_PaymentCondition", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_PaymentCondition" } });
            BD_PURCLAUSEType = new DynamicObjectType("BD_PURCLAUSE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_PURCLAUSE" } });
            BD_PurDiscountType = new DynamicObjectType("BD_PurDiscount", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_PUR_DISCOUNTLIST" } });
            BD_RATETYPEType = new DynamicObjectType("BD_RATETYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_RATETYPE" } });
            BD_SETTLETYPEType = new DynamicObjectType("BD_SETTLETYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_SETTLETYPE" } });
            BD_StockStatusType = new DynamicObjectType("BD_StockStatus", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_StockStatus" } });
            BD_SupplierType = new DynamicObjectType("BD_Supplier", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_Supplier" } });
            BD_TAXMIXType = new DynamicObjectType("BD_TAXMIX", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_TAXMIX" } });
            BD_TAXMIXENTRYType = new DynamicObjectType("BD_TAXMIXENTRY", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_TAXMIXENTRY" } });
            BD_TaxRateType = new DynamicObjectType("BD_TaxRate", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_TAXRATE" } });
            BD_TAXTYPEType = new DynamicObjectType("BD_TAXTYPE", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_TAXTYPE" } });
            BillHeadType = new DynamicObjectType("BillHead", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_TAXRATE" } });
            BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType("BOS_ASSISTANTDATA_SELECT", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BAS_ASSISTANTDATAENTRY" } });
            // Condition and BD_PaymentCondition likewise share the alias T_BD_PaymentCondition
            // while remaining distinct type objects.
            ConditionType = new DynamicObjectType("Condition", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_PaymentCondition" } });
            // PurchaseDeptId below references this type, not BD_DepartmentType, although both
            // carry T_BD_DEPARTMENT. Code that checks or builds the department reference of an
            // order must use DepartmentType.
            DepartmentType = new DynamicObjectType("Department", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_DEPARTMENT" } });
            ENG_BOMType = new DynamicObjectType("ENG_BOM", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_ENG_BOM" } });
            FPOOrderEntry_LinkType = new DynamicObjectType("FPOOrderEntry_Link", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_POOrderEntry_lk" } });
            MATERIALType = new DynamicObjectType("MATERIAL", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_MATERIAL" } });
            MaterialBaseType = new DynamicObjectType("MaterialBase", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_MaterialBase" } });
            MATERIALCATEGORYType = new DynamicObjectType("MATERIALCATEGORY", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_MATERIALCATEGORY" } });
            MaterialPurchaseType = new DynamicObjectType("MaterialPurchase", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_bd_MaterialPurchase" } });
            MaterialSaleType = new DynamicObjectType("MaterialSale", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_MaterialSale" } });
            MaterialStockType = new DynamicObjectType("MaterialStock", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_MaterialStock" } });
            OrganizationType = new DynamicObjectType("Organization", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_ORG_Organizations" } });
            // PAYBILL is built on NameView's type, unlike the IdView, NameNumberView and
            // NameNumberMasterIdView bases used for every other record type in this constructor.
            PAYBILLType = new DynamicObjectType("PAYBILL", Kingdee.BOS.Core.Util.NameView.NameViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="v_SCM_PayBill" } });
            // POOrderClause, POOrderEntry and POOrderFinance become the element types of the three
            // collection properties registered on the order. Their aliases are the only place the
            // child table names are given, because the collections themselves carry no alias.
            POOrderClauseType = new DynamicObjectType("POOrderClause", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_POOrderClause" } });
            POOrderEntryType = new DynamicObjectType("POOrderEntry", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_POOrderEntry" } });
            POORDERENTRY_TAXType = new DynamicObjectType("POORDERENTRY_TAX", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_PUR_POORDERENTRY_TAX" } });
            POOrderEntryDeliPlanType = new DynamicObjectType("POOrderEntryDeliPlan", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_POENTRYDELIPLAN" } });
            POOrderFinanceType = new DynamicObjectType("POOrderFinance", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_PUR_POORDERFIN" } });
            PriceListType = new DynamicObjectType("PriceList", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_PriceList" } });
            PUR_CATALOGType = new DynamicObjectType("PUR_CATALOG", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_PUR_CATALOG" } });
            PUR_DisCountListType = new DynamicObjectType("PUR_DisCountList", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_PUR_DISCOUNTLIST" } });
            PUR_PriceCategoryType = new DynamicObjectType("PUR_PriceCategory", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_PUR_PriceList" } });
            StaffType = new DynamicObjectType("Staff", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_STAFF" } });
            // SupplierId below uses this type rather than BD_SupplierType, though both carry the
            // alias t_BD_Supplier.
            SupplierType = new DynamicObjectType("Supplier", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_Supplier" } });
            SupplierBusinessType = new DynamicObjectType("SupplierBusiness", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_SupplierBusiness" } });
            SupplierFinanceType = new DynamicObjectType("SupplierFinance", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_SupplierFinance" } });
            // One type serves three references: ChargeId, ProviderId and SettleId all point at
            // SupplierLocationType, so a change to this type's definition affects all three.
            SupplierLocationType = new DynamicObjectType("SupplierLocation", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="t_BD_SupplierLocation" } });
            UNITType = new DynamicObjectType("UNIT", Kingdee.BOS.Core.Util.NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_UNIT" } });
            UNITCONVERTRATEType = new DynamicObjectType("UNITCONVERTRATE", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_BD_UNITCONVERTRATE" } });
            // UserType is the target of six references on the order: ApproverId, CancellerId,
            // ChangerId, CloserId, CreatorId and ModifierId. It is built before them in this
            // sequence, so those registrations receive an assigned type.
            UserType = new DynamicObjectType("User", Kingdee.BOS.Core.Util.IdView.IdViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="T_SEC_user" } });
            // This type and BD_OperatorGroupType share the alias V_BD_OPERATORGROUP, and
            // PurchaserGroupId below points at this one. It is the last type built, so every type
            // named by the registrations that follow already exists.
            V_BD_OPERATORGROUPType = new DynamicObjectType("V_BD_OPERATORGROUP", Kingdee.BOS.Core.Util.NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[] { new Kingdee.BOS.Orm.DataEntity.DataEntityTypeAttribute { Alias="V_BD_OPERATORGROUP" } });
            // Dates are registered as DateTime?, so a date column with no value can be held as
            // null on the object.
            ApproveDateProperty = POOrderType.RegisterSimpleProperty("ApproveDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FAPPROVEDATE" } });
            // Each reference uses the same pattern. The complex property holds the related User
            // object and carries DbIgnoreAttribute, so it is not mapped to any column. The next
            // line registers ApproverId_Id as a long with the alias FAPPROVERID, and that is the
            // column the ORM maps. Removing the _Id registration would leave the approver with no
            // column at all.
            ApproverIdProperty = POOrderType.RegisterComplexProperty("ApproverId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            // The key is typed long rather than long?, so this property cannot hold null.
            ApproverId_IdProperty = POOrderType.RegisterSimpleProperty("ApproverId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FAPPROVERID" } });
            // Each Alias is the database column the ORM maps to, while the registered name
            // ("BillNo") is the name code uses to read and write the value. The two can differ,
            // but the alias has to match an actual column of the table.
            BillNoProperty = POOrderType.RegisterSimpleProperty("BillNo", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FBILLNO" } });
            // BillTypeId is a plain String mapped to FBILLTYPEID. Unlike ApproverId and the other
            // keyed members, it has no complex partner and no long key, so it is read and written
            // as text.
            BillTypeIdProperty = POOrderType.RegisterSimpleProperty("BillTypeId", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FBILLTYPEID" } });
            // BusinessType is held as free text, and no set of allowed values is attached to it
            // here.
            BusinessTypeProperty = POOrderType.RegisterSimpleProperty("BusinessType", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FBUSINESSTYPE" } });
            CancelDateProperty = POOrderType.RegisterSimpleProperty("CancelDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCANCELDATE" } });
            CancellerIdProperty = POOrderType.RegisterComplexProperty("CancellerId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            CancellerId_IdProperty = POOrderType.RegisterSimpleProperty("CancellerId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCANCELLERID" } });
            // CancelStatus, CloseStatus and DocumentStatus are all registered as String, so
            // nothing in this metadata limits them to particular codes.
            CancelStatusProperty = POOrderType.RegisterSimpleProperty("CancelStatus", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCANCELSTATUS" } });
            ChangeDateProperty = POOrderType.RegisterSimpleProperty("ChangeDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCHANGEDATE" } });
            ChangeReasonProperty = POOrderType.RegisterSimpleProperty("ChangeReason", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCHANGEREASON" } });
            ChangerIdProperty = POOrderType.RegisterComplexProperty("ChangerId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            ChangerId_IdProperty = POOrderType.RegisterSimpleProperty("ChangerId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCHANGERID" } });
            // ChargeId refers to a supplier location rather than a supplier, and is the first of
            // three such references.
            ChargeIdProperty = POOrderType.RegisterComplexProperty("ChargeId", SupplierLocationType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            ChargeId_IdProperty = POOrderType.RegisterSimpleProperty("ChargeId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCHARGEID" } });
            CloseDateProperty = POOrderType.RegisterSimpleProperty("CloseDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCLOSEDATE" } });
            CloserIdProperty = POOrderType.RegisterComplexProperty("CloserId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            CloserId_IdProperty = POOrderType.RegisterSimpleProperty("CloserId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCLOSERID" } });
            CloseStatusProperty = POOrderType.RegisterSimpleProperty("CloseStatus", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCLOSESTATUS" } });
            CreateDateProperty = POOrderType.RegisterSimpleProperty("CreateDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCREATEDATE" } });
            CreatorIdProperty = POOrderType.RegisterComplexProperty("CreatorId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            CreatorId_IdProperty = POOrderType.RegisterSimpleProperty("CreatorId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FCREATORID" } });
            // Date is the order's own date column FDATE and, like every date in this type, is
            // nullable.
            DateProperty = POOrderType.RegisterSimpleProperty("Date", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FDATE" } });
            DocumentStatusProperty = POOrderType.RegisterSimpleProperty("DocumentStatus", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FDOCUMENTSTATUS" } });
            ModifierIdProperty = POOrderType.RegisterComplexProperty("ModifierId", UserType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            ModifierId_IdProperty = POOrderType.RegisterSimpleProperty("ModifierId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FMODIFIERID" } });
            ModifyDateProperty = POOrderType.RegisterSimpleProperty("ModifyDate", typeof(DateTime?), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FMODIFYDATE" } });
            // The collection is registered under the same name as its element type and with an
            // empty attribute array, so the table name comes only from POOrderClauseType's alias.
            // Collections have no _Id companion, unlike the complex references.
            POOrderClauseListProperty = POOrderType.RegisterCollectionProperty("POOrderClause", POOrderClauseType, null, new object[0]);
            // The field is named POOrderEntryListProperty, but the registered property name is
            // "POOrderEntry". Code that reads the entry rows by name must use that string.
            POOrderEntryListProperty = POOrderType.RegisterCollectionProperty("POOrderEntry", POOrderEntryType, null, new object[0]);
            POOrderFinanceListProperty = POOrderType.RegisterCollectionProperty("POOrderFinance", POOrderFinanceType, null, new object[0]);
            // ProviderId and SettleId below both point at SupplierLocationType, the same type as
            // ChargeId, each with its own key column.
            ProviderIdProperty = POOrderType.RegisterComplexProperty("ProviderId", SupplierLocationType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            ProviderId_IdProperty = POOrderType.RegisterSimpleProperty("ProviderId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPROVIDERID" } });
            // The catalogue reference is built on PUR_CATALOGType, whose base is IdView's type,
            // and its key is stored in FPURCATALOGID.
            PurCatalogIdProperty = POOrderType.RegisterComplexProperty("PurCatalogId", PUR_CATALOGType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            PurCatalogId_IdProperty = POOrderType.RegisterSimpleProperty("PurCatalogId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPURCATALOGID" } });
            PurchaseDeptIdProperty = POOrderType.RegisterComplexProperty("PurchaseDeptId", DepartmentType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            PurchaseDeptId_IdProperty = POOrderType.RegisterSimpleProperty("PurchaseDeptId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPURCHASEDEPTID" } });
            // The purchasing organisation reference uses OrganizationType, which derives from
            // NameNumberView's type rather than the master-id variant used for supplier and
            // department.
            PurchaseOrgIdProperty = POOrderType.RegisterComplexProperty("PurchaseOrgId", OrganizationType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            PurchaseOrgId_IdProperty = POOrderType.RegisterSimpleProperty("PurchaseOrgId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPURCHASEORGID" } });
            // This reference uses V_BD_OPERATORGROUPType, not BD_OperatorGroupType, even though
            // both share one alias.
            PurchaserGroupIdProperty = POOrderType.RegisterComplexProperty("PurchaserGroupId", V_BD_OPERATORGROUPType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            PurchaserGroupId_IdProperty = POOrderType.RegisterSimpleProperty("PurchaserGroupId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPURCHASERGROUPID" } });
            // PurchaserId points at BD_BUYERType, built on NameNumberView's type with the alias
            // V_BD_BUYER, and its key is stored in FPURCHASERID.
            PurchaserIdProperty = POOrderType.RegisterComplexProperty("PurchaserId", BD_BUYERType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            PurchaserId_IdProperty = POOrderType.RegisterSimpleProperty("PurchaserId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FPURCHASERID" } });
            SettleIdProperty = POOrderType.RegisterComplexProperty("SettleId", SupplierLocationType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            SettleId_IdProperty = POOrderType.RegisterSimpleProperty("SettleId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FSETTLEID" } });
            // SupplierId points at SupplierType, while ProviderId, SettleId and ChargeId point at
            // SupplierLocationType, so one order carries four supplier-related keys in separate
            // columns.
            SupplierIdProperty = POOrderType.RegisterComplexProperty("SupplierId", SupplierType, false, new object[] { new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute() });
            SupplierId_IdProperty = POOrderType.RegisterSimpleProperty("SupplierId_Id", typeof(long), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FSUPPLIERID" } });
            // VersionNo is a String like BillNo, so any ordering of versions is textual: under
            // ordinal comparison "10" sorts before "9".
            VersionNoProperty = POOrderType.RegisterSimpleProperty("VersionNo", typeof(String), null, false, new object[] { new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute { Alias="FVERSIONNO" } });
        }
    }
}
