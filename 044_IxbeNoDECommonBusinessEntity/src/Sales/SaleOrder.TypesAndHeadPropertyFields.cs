/*
 * Declares the metadata that lets the dynamic-object ORM load and save the head of a sales order.
 * A list of static DynamicObjectType objects comes first, each with a name, a base type (or none)
 * and a table or view alias. Then the head's fields are registered onto SaleOrderType. Static
 * initializers within one file run in textual order, so each type object exists before a property
 * field passes it to RegisterComplexProperty or RegisterCollectionProperty. Most references come
 * in pairs: a DbIgnore complex property that holds the referenced object, and a simple "_Id"
 * property bound to the stored column. Three collection properties attach clause, entry and
 * finance rows as child collections.
 */
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// _销售订单
    /// </summary>
    public partial class SaleOrder : IdView
    {
        /// <summary>
        /// Root type for the order head, built on IdView's type and mapped to T_SAL_ORDER. Every
        /// property field in this file registers onto this one object while the class initializes,
        /// so it has to stay declared above them. Being static, the object and everything
        /// registered on it are shared by every use of SaleOrder, not built per order.
        /// </summary>
        static public readonly DynamicObjectType SaleOrderType = new DynamicObjectType("SaleOrder",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDER" });

        /// <summary>
        /// Unlike most types here, this one and FDiscount_Detail pass null as the base type, so
        /// they are built on no IdView or name/number view type. HeadDeliveryWay refers to this
        /// type, and its key column is typed as a string rather than a long.
        /// </summary>
        static public readonly DynamicObjectType ASSISTANTDATAENTRYType = new DynamicObjectType("ASSISTANTDATAENTRY",null,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BAS_ASSISTANTDATAENTRY" });

        /// <summary>
        /// BD_Currency and BD_CURRENCY are separate type objects that differ only in the case of
        /// their names and share one alias, as do BD_Stock and BD_STOCK. A property bound to one is
        /// not bound to the other, so keep the exact field a registration uses when editing.
        /// </summary>
        static public readonly DynamicObjectType BD_CurrencyType = new DynamicObjectType("BD_Currency",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_CURRENCY" });

        static public readonly DynamicObjectType BD_CURRENCYType = new DynamicObjectType("BD_CURRENCY",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_CURRENCY" });

        /// <summary>
        /// BD_CUSTCONTACT and BD_CUSTCONTACTION both map to T_BD_CUSTLOCATION. The head's ChargeId,
        /// HeadLocId, ReceiveId and SettleId all reference the BD_CUSTCONTACTION object, not this
        /// one.
        /// </summary>
        static public readonly DynamicObjectType BD_CUSTCONTACTType = new DynamicObjectType("BD_CUSTCONTACT",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_CUSTLOCATION" });

        static public readonly DynamicObjectType BD_CUSTCONTACTIONType = new DynamicObjectType("BD_CUSTCONTACTION",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_CUSTLOCATION" });

        static public readonly DynamicObjectType BD_CUSTOMERType = new DynamicObjectType("BD_CUSTOMER",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_CUSTOMER" });

        static public readonly DynamicObjectType BD_DepartmentType = new DynamicObjectType("BD_Department",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_DEPARTMENT" });

        static public readonly DynamicObjectType BD_FLEXSITEMDETAILVType = new DynamicObjectType("BD_FLEXSITEMDETAILV",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_FLEXSITEMDETAILV" });

        static public readonly DynamicObjectType BD_LOTMASTERType = new DynamicObjectType("BD_LOTMASTER",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_LOTMASTER" });

        /// <summary>
        /// BD_MATERIAL and MATERIAL both map to T_BD_MATERIAL, just as BD_UNIT and UNIT both map to
        /// T_BD_UNIT. Each pair is still two distinct objects, so whatever is registered on one
        /// does not appear on the other.
        /// </summary>
        static public readonly DynamicObjectType BD_MATERIALType = new DynamicObjectType("BD_MATERIAL",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_MATERIAL" });

        static public readonly DynamicObjectType BD_MATERIALCATEGORYType = new DynamicObjectType("BD_MATERIALCATEGORY",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_MATERIALCATEGORY" });

        static public readonly DynamicObjectType BD_MaterialPlanEntryType = new DynamicObjectType("BD_MaterialPlanEntry",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_MaterialPlanEntry" });

        /// <summary>
        /// BD_OperatorGroup and V_BD_OPERATORGROUP share the alias V_BD_OPERATORGROUP, and BD_Saler
        /// and V_BD_SALESMAN share V_BD_SALESMAN. The head's SaleGroupId and SalerId reference the
        /// V_-named objects declared near the end of the list, not these.
        /// </summary>
        static public readonly DynamicObjectType BD_OperatorGroupType = new DynamicObjectType("BD_OperatorGroup",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_BD_OPERATORGROUP" });

        static public readonly DynamicObjectType BD_RATETYPEType = new DynamicObjectType("BD_RATETYPE",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_RATETYPE" });

        static public readonly DynamicObjectType BD_RecConditionType = new DynamicObjectType("BD_RecCondition",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_RecCondition" });

        /// <summary>
        /// BD_SAL_DiscountList and SAL_DISCOUNTLIST share T_SAL_DISCOUNTLIST, as BD_SAL_PriceList
        /// and SAL_PRICELIST share T_SAL_PRICELIST. All four are built on NameNumberView's type but
        /// remain separate objects.
        /// </summary>
        static public readonly DynamicObjectType BD_SAL_DiscountListType = new DynamicObjectType("BD_SAL_DiscountList",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_DISCOUNTLIST" });

        static public readonly DynamicObjectType BD_SAL_PriceListType = new DynamicObjectType("BD_SAL_PriceList",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_PRICELIST" });

        static public readonly DynamicObjectType BD_SALCLAUSEType = new DynamicObjectType("BD_SALCLAUSE",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_SALCLAUSE" });

        static public readonly DynamicObjectType BD_SalerType = new DynamicObjectType("BD_Saler",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_BD_SALESMAN" });

        static public readonly DynamicObjectType BD_SALESMANENTRYType = new DynamicObjectType("BD_SALESMANENTRY",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_BD_SALESMANENTRY" });

        static public readonly DynamicObjectType BD_SETTLETYPEType = new DynamicObjectType("BD_SETTLETYPE",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_SETTLETYPE" });

        static public readonly DynamicObjectType BD_StockType = new DynamicObjectType("BD_Stock",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_Stock" });

        static public readonly DynamicObjectType BD_STOCKType = new DynamicObjectType("BD_STOCK",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_Stock" });

        static public readonly DynamicObjectType BD_TAXMIXType = new DynamicObjectType("BD_TAXMIX",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_TAXMIX" });

        static public readonly DynamicObjectType BD_TAXMIXENTRYType = new DynamicObjectType("BD_TAXMIXENTRY",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_TAXMIXENTRY" });

        static public readonly DynamicObjectType BD_TaxRateType = new DynamicObjectType("BD_TaxRate",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_TAXRATE" });

        static public readonly DynamicObjectType BD_TAXTYPEType = new DynamicObjectType("BD_TAXTYPE",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_TAXTYPE" });

        static public readonly DynamicObjectType BD_UNITType = new DynamicObjectType("BD_UNIT",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_UNIT" });

        static public readonly DynamicObjectType BillHeadType = new DynamicObjectType("BillHead",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_TAXRATE" });

        static public readonly DynamicObjectType BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType("BOS_ASSISTANTDATA_SELECT",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BAS_ASSISTANTDATAENTRY" });

        /// <summary>
        /// Condition and BD_RecCondition share T_BD_RecCondition. BOS_ASSISTANTDATA_SELECT shares
        /// T_BAS_ASSISTANTDATAENTRY with ASSISTANTDATAENTRY but, unlike it, is built on
        /// NameNumberView's type instead of having no base.
        /// </summary>
        static public readonly DynamicObjectType ConditionType = new DynamicObjectType("Condition",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_RecCondition" });

        /// <summary>
        /// DepartmentType and BD_DepartmentType both map to T_BD_DEPARTMENT, and the head's
        /// SaleDeptId is registered against this one.
        /// </summary>
        static public readonly DynamicObjectType DepartmentType = new DynamicObjectType("Department",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_DEPARTMENT" });

        static public readonly DynamicObjectType ENG_BOMType = new DynamicObjectType("ENG_BOM",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_ENG_BOM" });

        static public readonly DynamicObjectType FDiscount_DetailType = new DynamicObjectType("FDiscount_Detail",null,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERDISCDETAIL" });

        static public readonly DynamicObjectType FSaleOrderEntry_LinkType = new DynamicObjectType("FSaleOrderEntry_Link",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERENTRY_LK" });

        static public readonly DynamicObjectType ItemType = new DynamicObjectType("Item",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "v_itemclass_owner" });

        static public readonly DynamicObjectType MATERIALType = new DynamicObjectType("MATERIAL",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_MATERIAL" });

        /// <summary>
        /// MaterialBase, MaterialPurchase, MaterialSale and MaterialStock are each built on
        /// IdView's type rather than on one of the name or number view types, and each has its own
        /// alias.
        /// </summary>
        static public readonly DynamicObjectType MaterialBaseType = new DynamicObjectType("MaterialBase",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_MaterialBase" });

        static public readonly DynamicObjectType MaterialPurchaseType = new DynamicObjectType("MaterialPurchase",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_bd_MaterialPurchase" });

        static public readonly DynamicObjectType MaterialSaleType = new DynamicObjectType("MaterialSale",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_MaterialSale" });

        static public readonly DynamicObjectType MaterialStockType = new DynamicObjectType("MaterialStock",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "t_BD_MaterialStock" });

        /// <summary>
        /// ObjectType is the only type here built on NameView's type. The others use IdView,
        /// NameNumberView or NameNumberMasterIdView as their base, or pass null.
        /// </summary>
        static public readonly DynamicObjectType ObjectTypeType = new DynamicObjectType("ObjectType",NameView.NameViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_META_OBJECTTYPE" });

        static public readonly DynamicObjectType OrderEntryPlanType = new DynamicObjectType("OrderEntryPlan",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERENTRYDELIPLAN" });

        static public readonly DynamicObjectType OrganizationType = new DynamicObjectType("Organization",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_ORG_Organizations" });

        static public readonly DynamicObjectType RecBillEntryType = new DynamicObjectType("RecBillEntry",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_SCM_RECBILLENTRY" });

        static public readonly DynamicObjectType SAL_CUSTMATERIALType = new DynamicObjectType("SAL_CUSTMATERIAL",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_CUSTMATERIAL" });

        static public readonly DynamicObjectType SAL_DISCOUNTLISTType = new DynamicObjectType("SAL_DISCOUNTLIST",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_DISCOUNTLIST" });

        static public readonly DynamicObjectType SAL_ORDERENTRYTAXType = new DynamicObjectType("SAL_ORDERENTRYTAX",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERENTRYTAX" });

        static public readonly DynamicObjectType SAL_PRICELISTType = new DynamicObjectType("SAL_PRICELIST",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_PRICELIST" });

        static public readonly DynamicObjectType SaleOrderClauseType = new DynamicObjectType("SaleOrderClause",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERCLAUSE" });

        /// <summary>
        /// Row type for the SaleOrderEntry collection registered below. SaleOrderClauseType and
        /// SaleOrderFinanceType play the same part for the other two collections, so a change to
        /// any of these three alters the shape of every child row of that collection.
        /// </summary>
        static public readonly DynamicObjectType SaleOrderEntryType = new DynamicObjectType("SaleOrderEntry",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERENTRY" });

        static public readonly DynamicObjectType SaleOrderFinanceType = new DynamicObjectType("SaleOrderFinance",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SAL_ORDERFIN" });

        static public readonly DynamicObjectType UNITType = new DynamicObjectType("UNIT",NameNumberMasterIdView.NameNumberMasterIdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_UNIT" });

        static public readonly DynamicObjectType UNITCONVERTRATEType = new DynamicObjectType("UNITCONVERTRATE",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_BD_UNITCONVERTRATE" });

        /// <summary>
        /// Every audit user reference on the head (approver, canceller, changer, closer, creator
        /// and modifier) registers against this single User type. A change here therefore affects
        /// all six complex properties at once.
        /// </summary>
        static public readonly DynamicObjectType UserType = new DynamicObjectType("User",IdView.IdViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "T_SEC_user" });

        static public readonly DynamicObjectType V_BD_OPERATORGROUPType = new DynamicObjectType("V_BD_OPERATORGROUP",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_BD_OPERATORGROUP" });

        /// <summary>
        /// Declared last among the types but still above every property field. If a type were moved
        /// below a registration that uses it, its field would still be null when that registration
        /// runs, because static initializers here run top to bottom.
        /// </summary>
        static public readonly DynamicObjectType V_BD_SALESMANType = new DynamicObjectType("V_BD_SALESMAN",NameNumberView.NameNumberViewType,null,default(DataEntityTypeFlag)
                ,new DataEntityTypeAttribute { Alias = "V_BD_SALESMAN" });
        /// <summary>
        /// ApproveDate, like the other date fields on the head, uses DateTime?. An order that was
        /// never approved, cancelled, changed or closed can therefore hold no value rather than a
        /// default date.
        /// </summary>
        static public readonly DynamicProperty ApproveDateProperty = SaleOrderType.RegisterSimpleProperty("ApproveDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FAPPROVEDATE" });
        /// <summary>
        /// Pair pattern: this complex property holds the loaded User object and is marked DbIgnore,
        /// so no column is bound to it. ApproverId_Id below keeps the long key in FAPPROVERID. The
        /// two registered names differ only by the _Id suffix.
        /// </summary>
        static public readonly DynamicComplexProperty ApproverIdProperty = SaleOrderType.RegisterComplexProperty("ApproverId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty ApproverId_IdProperty = SaleOrderType.RegisterSimpleProperty("ApproverId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FAPPROVERID" });
        /// <summary>
        /// BillNo, BillTypeId, BusinessType and the status fields are plain strings bound directly
        /// to their columns. BillTypeId is a string key with no paired complex property, so no bill
        /// type object is loaded alongside it.
        /// </summary>
        static public readonly DynamicProperty BillNoProperty = SaleOrderType.RegisterSimpleProperty("BillNo",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FBILLNO" });
        static public readonly DynamicProperty BillTypeIdProperty = SaleOrderType.RegisterSimpleProperty("BillTypeId",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FBILLTYPEID" });
        static public readonly DynamicProperty BusinessTypeProperty = SaleOrderType.RegisterSimpleProperty("BusinessType",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FBUSINESSTYPE" });
        static public readonly DynamicProperty CancelDateProperty = SaleOrderType.RegisterSimpleProperty("CancelDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FCANCELDATE" });
        static public readonly DynamicComplexProperty CancellerIdProperty = SaleOrderType.RegisterComplexProperty("CancellerId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty CancellerId_IdProperty = SaleOrderType.RegisterSimpleProperty("CancellerId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCANCELLERID" });
        static public readonly DynamicProperty CancelStatusProperty = SaleOrderType.RegisterSimpleProperty("CancelStatus",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FCANCELSTATUS" });
        static public readonly DynamicProperty ChangeDateProperty = SaleOrderType.RegisterSimpleProperty("ChangeDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FCHANGEDATE" });
        static public readonly DynamicProperty ChangeReasonProperty = SaleOrderType.RegisterSimpleProperty("ChangeReason",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FCHANGEREASON" });
        static public readonly DynamicComplexProperty ChangerIdProperty = SaleOrderType.RegisterComplexProperty("ChangerId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty ChangerId_IdProperty = SaleOrderType.RegisterSimpleProperty("ChangerId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCHANGERID" });
        /// <summary>
        /// ChargeId, HeadLocId, ReceiveId and SettleId all reference the same BD_CUSTCONTACTION
        /// type, and each stores its long key in its own column. One location type thus backs four
        /// different head roles.
        /// </summary>
        static public readonly DynamicComplexProperty ChargeIdProperty = SaleOrderType.RegisterComplexProperty("ChargeId",BD_CUSTCONTACTIONType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty ChargeId_IdProperty = SaleOrderType.RegisterSimpleProperty("ChargeId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCHARGEID" });
        static public readonly DynamicProperty CloseDateProperty = SaleOrderType.RegisterSimpleProperty("CloseDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FCLOSEDATE" });
        static public readonly DynamicComplexProperty CloserIdProperty = SaleOrderType.RegisterComplexProperty("CloserId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty CloserId_IdProperty = SaleOrderType.RegisterSimpleProperty("CloserId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCLOSERID" });
        static public readonly DynamicProperty CloseStatusProperty = SaleOrderType.RegisterSimpleProperty("CloseStatus",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FCLOSESTATUS" });
        static public readonly DynamicProperty CreateDateProperty = SaleOrderType.RegisterSimpleProperty("CreateDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FCREATEDATE" });
        static public readonly DynamicComplexProperty CreatorIdProperty = SaleOrderType.RegisterComplexProperty("CreatorId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty CreatorId_IdProperty = SaleOrderType.RegisterSimpleProperty("CreatorId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCREATORID" });
        /// <summary>
        /// Customer reference: CustId holds a BD_CUSTOMER object, which is built on
        /// NameNumberMasterIdView's type, while CustId_Id stores its long key in FCUSTID.
        /// </summary>
        static public readonly DynamicComplexProperty CustIdProperty = SaleOrderType.RegisterComplexProperty("CustId",BD_CUSTOMERType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty CustId_IdProperty = SaleOrderType.RegisterSimpleProperty("CustId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FCUSTID" });
        static public readonly DynamicProperty DateProperty = SaleOrderType.RegisterSimpleProperty("Date",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FDATE" });
        static public readonly DynamicProperty DocumentStatusProperty = SaleOrderType.RegisterSimpleProperty("DocumentStatus",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FDOCUMENTSTATUS" });
        /// <summary>
        /// HeadDeliveryWay points at ASSISTANTDATAENTRY, the type declared with no base type.
        /// </summary>
        static public readonly DynamicComplexProperty HeadDeliveryWayProperty = SaleOrderType.RegisterComplexProperty("HeadDeliveryWay",ASSISTANTDATAENTRYType,false
			,new DbIgnoreAttribute()
			);
        /// <summary>
        /// This is the only head reference whose key is typed as a string rather than a long, so
        /// code that reads HeadDeliveryWay_Id has to treat the value as a string, not cast it to
        /// long.
        /// </summary>
        static public readonly DynamicProperty HeadDeliveryWay_IdProperty = SaleOrderType.RegisterSimpleProperty("HeadDeliveryWay_Id",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FHEADDELIVERYWAY" });
        /// <summary>
        /// HeadLocAddress is a plain text column kept beside the HeadLocId reference, so address
        /// text is stored on the order row itself rather than only through the referenced location.
        /// </summary>
        static public readonly DynamicProperty HeadLocAddressProperty = SaleOrderType.RegisterSimpleProperty("HeadLocAddress",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FHEADLOCADDRESS" });
        static public readonly DynamicComplexProperty HeadLocIdProperty = SaleOrderType.RegisterComplexProperty("HeadLocId",BD_CUSTCONTACTIONType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty HeadLocId_IdProperty = SaleOrderType.RegisterSimpleProperty("HeadLocId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FHEADLOCID" });
        static public readonly DynamicComplexProperty ModifierIdProperty = SaleOrderType.RegisterComplexProperty("ModifierId",UserType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty ModifierId_IdProperty = SaleOrderType.RegisterSimpleProperty("ModifierId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FMODIFIERID" });
        /// <summary>
        /// The registered name is MOdifyDate with that capitalization, while the column is
        /// FMODIFYDATE. Code that looks the property up by name has to use the registered spelling
        /// as it stands.
        /// </summary>
        static public readonly DynamicProperty MOdifyDateProperty = SaleOrderType.RegisterSimpleProperty("MOdifyDate",typeof(DateTime?),null,false
			,new SimplePropertyAttribute { Alias = "FMODIFYDATE" });
        static public readonly DynamicProperty NoteProperty = SaleOrderType.RegisterSimpleProperty("Note",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FNOTE" });
        static public readonly DynamicComplexProperty ReceiveIdProperty = SaleOrderType.RegisterComplexProperty("ReceiveId",BD_CUSTCONTACTIONType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty ReceiveId_IdProperty = SaleOrderType.RegisterSimpleProperty("ReceiveId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FRECEIVEID" });
        /// <summary>
        /// SaleDeptId references DepartmentType rather than BD_DepartmentType, even though both
        /// share T_BD_DEPARTMENT; its key is stored in FSALEDEPTID.
        /// </summary>
        static public readonly DynamicComplexProperty SaleDeptIdProperty = SaleOrderType.RegisterComplexProperty("SaleDeptId",DepartmentType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty SaleDeptId_IdProperty = SaleOrderType.RegisterSimpleProperty("SaleDeptId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FSALEDEPTID" });
        /// <summary>
        /// SaleGroupId references V_BD_OPERATORGROUPType, which is built on NameNumberView's type
        /// rather than on NameNumberMasterIdView's.
        /// </summary>
        static public readonly DynamicComplexProperty SaleGroupIdProperty = SaleOrderType.RegisterComplexProperty("SaleGroupId",V_BD_OPERATORGROUPType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty SaleGroupId_IdProperty = SaleOrderType.RegisterSimpleProperty("SaleGroupId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FSALEGROUPID" });
        /// <summary>
        /// The collection is registered under the name SaleOrderClause, without the List suffix the
        /// field carries, so lookups by name use that string. No column alias is passed here; the
        /// row type carries the alias T_SAL_ORDERCLAUSE.
        /// </summary>
        static public readonly DynamicCollectionProperty SaleOrderClauseListProperty = SaleOrderType.RegisterCollectionProperty("SaleOrderClause",SaleOrderClauseType,null
			);
        /// <summary>
        /// Order lines: each item in this collection is built from SaleOrderEntryType, mapped to
        /// T_SAL_ORDERENTRY, and it is registered under the name SaleOrderEntry.
        /// </summary>
        static public readonly DynamicCollectionProperty SaleOrderEntryListProperty = SaleOrderType.RegisterCollectionProperty("SaleOrderEntry",SaleOrderEntryType,null
			);
        /// <summary>
        /// Finance rows are registered under the name SaleOrderFinance and use
        /// SaleOrderFinanceType, mapped to T_SAL_ORDERFIN.
        /// </summary>
        static public readonly DynamicCollectionProperty SaleOrderFinanceListProperty = SaleOrderType.RegisterCollectionProperty("SaleOrderFinance",SaleOrderFinanceType,null
			);
        /// <summary>
        /// SaleOrgId references OrganizationType, which is built on NameNumberView's type, and
        /// keeps its long key in FSALEORGID.
        /// </summary>
        static public readonly DynamicComplexProperty SaleOrgIdProperty = SaleOrderType.RegisterComplexProperty("SaleOrgId",OrganizationType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty SaleOrgId_IdProperty = SaleOrderType.RegisterSimpleProperty("SaleOrgId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FSALEORGID" });
        /// <summary>
        /// SalerId references V_BD_SALESMANType rather than BD_SalerType, though both use the same
        /// view alias; the long key goes to FSALERID.
        /// </summary>
        static public readonly DynamicComplexProperty SalerIdProperty = SaleOrderType.RegisterComplexProperty("SalerId",V_BD_SALESMANType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty SalerId_IdProperty = SaleOrderType.RegisterSimpleProperty("SalerId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FSALERID" });
        /// <summary>
        /// SettleId is the fourth head reference to BD_CUSTCONTACTIONType, alongside ChargeId,
        /// HeadLocId and ReceiveId.
        /// </summary>
        static public readonly DynamicComplexProperty SettleIdProperty = SaleOrderType.RegisterComplexProperty("SettleId",BD_CUSTCONTACTIONType,false
			,new DbIgnoreAttribute()
			);
        static public readonly DynamicProperty SettleId_IdProperty = SaleOrderType.RegisterSimpleProperty("SettleId_Id",typeof(long),null,false
			,new SimplePropertyAttribute { Alias = "FSETTLEID" });
        /// <summary>
        /// VersionNo is stored as a string, so an ordinal comparison of two version values is
        /// textual: "10" sorts before "9" unless the values are converted to numbers first.
        /// </summary>
        static public readonly DynamicProperty VersionNoProperty = SaleOrderType.RegisterSimpleProperty("VersionNo",typeof(string),null,false
			,new SimplePropertyAttribute { Alias = "FVERSIONNO" });
    }
}
