/*
 * Builds, once per process, the runtime metadata of the bill as DynamicObjectType objects. It
 * first creates one type for each table or view it touches, each tagged with a
 * DataEntityTypeAttribute alias naming that table or view, and then registers the bill's own
 * properties on SAL_DELIVERYNOTICEType. Values backed by a column are simple properties whose
 * SimplePropertyAttribute alias names the column. Each reference to another entity is a pair: a
 * complex property marked DbIgnoreAttribute and a simple "_Id" property that holds the key column.
 * Everything lands in static fields of this partial class, so a type must exist before any
 * property that points at it is registered.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	/// 销售出库通知单元数据
	/// </summary>
	public partial class SAL_DELIVERYNOTICE : IdView
	{
		/// <summary>
		/// The CLR runs this static constructor once, before the first access to a static member or
		/// the first instance, so every field assigned here is ready whenever instance code reads
		/// it. If any call here throws, the type fails to initialise and every later use raises
		/// TypeInitializationException. A bad registration therefore shows up on the first touch of
		/// the class rather than at the faulty line.
		/// </summary>
		static SAL_DELIVERYNOTICE()
		{
			#region 数据包
			// The bill's own type derives from IdViewType, the static type inherited from the
			// IdView base class, so it starts with whatever properties that view type defines. The
			// remaining header properties are added to it further down.
			SAL_DELIVERYNOTICEType = new DynamicObjectType("SAL_DELIVERYNOTICE", IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELIVERYNOTICE"}
			});
			// Passing null as the base type gives this type no inherited properties, unlike the
			// types here that derive from IdViewType, NameNumberViewType or
			// NameNumberMasterIdViewType. It is the target type of HeadDeliveryWay below.
			ASSISTANTDATAENTRYType = new DynamicObjectType("ASSISTANTDATAENTRY", null, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BAS_ASSISTANTDATAENTRY"}
			});
			// Each referenced type is its own DynamicObjectType even when several share one alias.
			// BD_Currency and BD_CURRENCY both point at the same table, as do BD_Stock and
			// BD_STOCK, MATERIAL and BD_MATERIAL, and UNIT and BD_UNIT. Code must therefore use
			// the exact static field whose type it expects, since the objects are distinct.
			BD_CurrencyType = new DynamicObjectType("BD_Currency", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CURRENCY"}
			});
			BD_CURRENCYType = new DynamicObjectType("BD_CURRENCY", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CURRENCY"}
			});
			BD_CUSTCONTACTType = new DynamicObjectType("BD_CUSTCONTACT", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CUSTLOCATION"}
			});
			BD_CUSTCONTACTIONType = new DynamicObjectType("BD_CUSTCONTACTION", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CUSTLOCATION"}
			});
			BD_CUSTLOCATIONType = new DynamicObjectType("BD_CUSTLOCATION", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CUSTCONTACT"}
			});
			BD_CUSTOMERType = new DynamicObjectType("BD_CUSTOMER", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_CUSTOMER"}
			});
			BD_DepartmentType = new DynamicObjectType("BD_Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_DEPARTMENT"}
			});
			BD_FLEXSITEMDETAILVType = new DynamicObjectType("BD_FLEXSITEMDETAILV", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_FLEXSITEMDETAILV"}
			});
			BD_FLEXVALUESDETAILType = new DynamicObjectType("BD_FLEXVALUESDETAIL", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BAS_FLEXVALUESDETAIL"}
			});
			BD_InvPtyType = new DynamicObjectType("BD_InvPty", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_INVPROPERTY"}
			});
			BD_LOTMASTERType = new DynamicObjectType("BD_LOTMASTER", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_LOTMASTER"}
			});
			BD_MATERIALType = new DynamicObjectType("BD_MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_MATERIAL"}
			});
			BD_MATERIALCATEGORYType = new DynamicObjectType("BD_MATERIALCATEGORY", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_MATERIALCATEGORY"}
			});
			BD_MaterialPlanEntryType = new DynamicObjectType("BD_MaterialPlanEntry", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_MaterialPlanEntry"}
			});
			// Types built on NameNumberViewType, such as this one and the V_ views near the end,
			// derive from a different base than those built on NameNumberMasterIdViewType. The
			// chosen base decides which inherited properties objects of the type carry.
			BD_OperatorGroupType = new DynamicObjectType("BD_OperatorGroup", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_OPERATORGROUP"}
			});
			BD_RATETYPEType = new DynamicObjectType("BD_RATETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_RATETYPE"}
			});
			BD_RecConditionType = new DynamicObjectType("BD_RecCondition", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_RecCondition"}
			});
			BD_SAL_DiscountListType = new DynamicObjectType("BD_SAL_DiscountList", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DISCOUNTLIST"}
			});
			BD_SAL_PriceListType = new DynamicObjectType("BD_SAL_PriceList", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_PRICELIST"}
			});
			BD_SalerType = new DynamicObjectType("BD_Saler", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_SALESMAN"}
			});
			BD_SALESMANENTRYType = new DynamicObjectType("BD_SALESMANENTRY", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_SALESMANENTRY"}
			});
			BD_SETTLETYPEType = new DynamicObjectType("BD_SETTLETYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_SETTLETYPE"}
			});
			BD_StockType = new DynamicObjectType("BD_Stock", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_Stock"}
			});
			BD_STOCKType = new DynamicObjectType("BD_STOCK", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_Stock"}
			});
			BD_StockStatusType = new DynamicObjectType("BD_StockStatus", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_StockStatus"}
			});
			BD_TAXMIXType = new DynamicObjectType("BD_TAXMIX", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_TAXMIX"}
			});
			BD_TAXMIXENTRYType = new DynamicObjectType("BD_TAXMIXENTRY", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_TAXMIXENTRY"}
			});
			BD_TaxRateType = new DynamicObjectType("BD_TaxRate", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_TAXRATE"}
			});
			BD_TAXTYPEType = new DynamicObjectType("BD_TAXTYPE", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_TAXTYPE"}
			});
			BD_UNITType = new DynamicObjectType("BD_UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_UNIT"}
			});
			BillHeadType = new DynamicObjectType("BillHead", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_TAXRATE"}
			});
			BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType("BOS_ASSISTANTDATA_SELECT", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BAS_ASSISTANTDATAENTRY"}
			});
			ConditionType = new DynamicObjectType("Condition", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_RecCondition"}
			});
			DepartmentType = new DynamicObjectType("Department", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_DEPARTMENT"}
			});
			ENG_BOMType = new DynamicObjectType("ENG_BOM", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_ENG_BOM"}
			});
			// Like ASSISTANTDATAENTRY, this type has a null base and so begins with no inherited
			// properties.
			FDiscount_DetailType = new DynamicObjectType("FDiscount_Detail", null, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELNOTICEDISCDETAIL"}
			});
			FEntity_LinkType = new DynamicObjectType("FEntity_Link", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELIVERYNOTICEENTRY_LK"}
			});
			FLEXVALUESENTRYType = new DynamicObjectType("FLEXVALUESENTRY", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BAS_FLEXVALUESENTRY"}
			});
			// The alias is passed exactly as written, in lower case here, while most aliases in
			// this list are upper or mixed case.
			ItemType = new DynamicObjectType("Item", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="v_itemclass_owner"}
			});
			MATERIALType = new DynamicObjectType("MATERIAL", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_MATERIAL"}
			});
			MaterialBaseType = new DynamicObjectType("MaterialBase", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_MaterialBase"}
			});
			MaterialInvPtyType = new DynamicObjectType("MaterialInvPty", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_MaterialInvPty"}
			});
			MaterialSaleType = new DynamicObjectType("MaterialSale", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_MaterialSale"}
			});
			MaterialStockType = new DynamicObjectType("MaterialStock", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_MaterialStock"}
			});
			OrganizationType = new DynamicObjectType("Organization", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_ORG_Organizations"}
			});
			SAL_CUSTMATERIALType = new DynamicObjectType("SAL_CUSTMATERIAL", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_CUSTMATERIAL"}
			});
			// This entry type is the element type of the SAL_DELIVERYNOTICEENTRY collection
			// registered on the bill near the end of this constructor, and its alias names the
			// table its rows map to. It must be assigned before that registration runs.
			SAL_DELIVERYNOTICEENTRYType = new DynamicObjectType("SAL_DELIVERYNOTICEENTRY", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELIVERYNOTICEENTRY"}
			});
			SAL_DELIVERYNOTICEENTRYTAXType = new DynamicObjectType("SAL_DELIVERYNOTICEENTRYTAX", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELIVERYNOTICEENTRYTAX"}
			});
			// Likewise, this is the element type of the SAL_DELIVERYNOTICEFIN collection
			// registered on the bill further down.
			SAL_DELIVERYNOTICEFINType = new DynamicObjectType("SAL_DELIVERYNOTICEFIN", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DELIVERYNOTICEFIN"}
			});
			SAL_DISCOUNTLISTType = new DynamicObjectType("SAL_DISCOUNTLIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_DISCOUNTLIST"}
			});
			SAL_PRICELISTType = new DynamicObjectType("SAL_PRICELIST", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SAL_PRICELIST"}
			});
			SupplierType = new DynamicObjectType("Supplier", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="t_BD_Supplier"}
			});
			UNITType = new DynamicObjectType("UNIT", NameNumberMasterIdView.NameNumberMasterIdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_UNIT"}
			});
			UNITCONVERTRATEType = new DynamicObjectType("UNITCONVERTRATE", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_BD_UNITCONVERTRATE"}
			});
			// UserType is shared by every user reference on the header. The approver, canceller,
			// creator, modifier and closer all register complex properties of this one type, each
			// with its own key column.
			UserType = new DynamicObjectType("User", IdView.IdViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="T_SEC_user"}
			});
			// SaleGroupID and StockerGroupID both use this operator group type, while SalesManID
			// uses V_BD_SALESMANType and StockerID uses V_BD_WAREHOUSEWORKERSType.
			V_BD_OPERATORGROUPType = new DynamicObjectType("V_BD_OPERATORGROUP", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_OPERATORGROUP"}
			});
			V_BD_SALESMANType = new DynamicObjectType("V_BD_SALESMAN", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_SALESMAN"}
			});
			V_BD_WAREHOUSEWORKERSType = new DynamicObjectType("V_BD_WAREHOUSEWORKERS", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.None, new object[]{ 
			new DataEntityTypeAttribute{Alias="V_BD_WAREHOUSEWORKERS"}
			});
			// From here on, every call registers a property on SAL_DELIVERYNOTICEType and keeps
			// the returned descriptor in a static field. Date properties are typed DateTime?, so
			// they can hold null for an empty column instead of a fixed date value.
			ApproveDateProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("ApproveDate",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FAPPROVEDATE"}
			});
			// This is the first instance of the reference pattern. ApproverID is typed as UserType
			// and marked DbIgnoreAttribute, so it has no column of its own. The key is stored
			// through ApproverID_Id, a long mapped to FAPPROVERID. Every later reference field
			// repeats this pair shape.
			ApproverIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("ApproverID",UserType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			ApproverID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("ApproverID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FAPPROVERID"}
			});
			// BillNo and BillTypeID are plain string columns. BillTypeID is kept as a string value
			// rather than an _Id pair, so no referenced object is registered for it.
			BillNoProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("BillNo",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FBILLNO"}
			});
			BillTypeIDProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("BillTypeID",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FBILLTYPEID"}
			});
			CancelDateProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CancelDate",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCANCELDATE"}
			});
			CancellerIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("CancellerID",UserType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			CancellerID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CancellerID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCANCELLERID"}
			});
			CancelStatusProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CancelStatus",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCANCELSTATUS"}
			});
			CarriageNOProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CarriageNO",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCARRIAGENO"}
			});
			// CarrierID refers to SupplierType rather than a customer or user type, and its key
			// goes to FCARRIERID.
			CarrierIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("CarrierID",SupplierType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			CarrierID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CarrierID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCARRIERID"}
			});
			CreateDateProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CreateDate",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCREATEDATE"}
			});
			CreatorIdProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("CreatorId",UserType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			CreatorId_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CreatorId_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCREATORID"}
			});
			// CustomerID points at BD_CUSTOMERType, whose base is NameNumberMasterIdViewType, and
			// stores its key in FCUSTOMERID.
			CustomerIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("CustomerID",BD_CUSTOMERType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			CustomerID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("CustomerID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCUSTOMERID"}
			});
			DateProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("Date",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FDATE"}
			});
			// DeliveryDeptID and SaleDeptID both use DepartmentType rather than BD_DepartmentType,
			// although the two types share one alias.
			DeliveryDeptIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("DeliveryDeptID",DepartmentType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			DeliveryDeptID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("DeliveryDeptID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FDELIVERYDEPTID"}
			});
			// DeliveryOrgID and SaleOrgId both refer to OrganizationType, and each keeps its key
			// in its own column.
			DeliveryOrgIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("DeliveryOrgID",OrganizationType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			DeliveryOrgID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("DeliveryOrgID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FDELIVERYORGID"}
			});
			// DocumentStatus and CancelStatus are plain strings, and this registration enforces no
			// set of allowed values for them.
			DocumentStatusProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("DocumentStatus",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FDOCUMENTSTATUS"}
			});
			// The close fields keep the F prefix in their property names, so each name equals its
			// column alias. Fields such as ApproveDate drop that prefix, so searches by property
			// name must use the exact spelling.
			FCLOSEDATEProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("FCLOSEDATE",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCLOSEDATE"}
			});
			FCLOSERIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("FCLOSERID",UserType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			FCLOSERID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("FCLOSERID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCLOSERID"}
			});
			FCLOSESTATUSProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("FCLOSESTATUS",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FCLOSESTATUS"}
			});
			// The receipt condition uses ConditionType rather than BD_RecConditionType, although
			// both share the same alias.
			FRECEIPTCONDITIONIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("FRECEIPTCONDITIONID",ConditionType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			FRECEIPTCONDITIONID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("FRECEIPTCONDITIONID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FRECEIPTCONDITIONID"}
			});
			// HeadDeliveryWay is the only reference here whose key is not a long.
			// HeadDeliveryWay_Id is typed string and maps to FHEADDELIVERYWAY, while every other
			// _Id property is a long. Code that sets it must pass a string key.
			HeadDeliveryWayProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("HeadDeliveryWay",ASSISTANTDATAENTRYType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			HeadDeliveryWay_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("HeadDeliveryWay_Id",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FHEADDELIVERYWAY"}
			});
			// HeadLocAddress is a plain string column stored beside the HeadLocId reference.
			// Nothing in this registration ties the two values together.
			HeadLocAddressProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("HeadLocAddress",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FHEADLOCADDRESS"}
			});
			// HeadLocId, PayerID, ReceiverID and SettleID all refer to BD_CUSTCONTACTIONType, so
			// four header references share one referenced type, each with its own key column.
			HeadLocIdProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("HeadLocId",BD_CUSTCONTACTIONType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			HeadLocId_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("HeadLocId_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FHEADLOCID"}
			});
			// IsSysClose is a bool in memory, but its SimplePropertyAttribute sets
			// DbType.StringFixedLength. The ORM therefore reads and writes it through a
			// fixed-length string column rather than a numeric or bit column.
			IsSysCloseProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("IsSysClose",typeof(bool),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FISSYSCLOSE", DbType=DbType.StringFixedLength}
			});
			ModifierIdProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("ModifierId",UserType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			ModifierId_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("ModifierId_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FMODIFIERID"}
			});
			ModifyDateProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("ModifyDate",typeof(DateTime?),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FMODIFYDATE"}
			});
			NoteProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("Note",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FNOTE"}
			});
			// OwnerIdHead refers to ItemType. The names differ from the columns here:
			// OwnerIdHead_Id maps to FOWNERID. OwnerTypeIdHead, registered just after, is a
			// separate string column, FOWNERTYPEID.
			OwnerIdHeadProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("OwnerIdHead",ItemType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			OwnerIdHead_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("OwnerIdHead_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FOWNERID"}
			});
			OwnerTypeIdHeadProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("OwnerTypeIdHead",typeof(string),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FOWNERTYPEID"}
			});
			PayerIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("PayerID",BD_CUSTCONTACTIONType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			PayerID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("PayerID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FPAYERID"}
			});
			ReceiverIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("ReceiverID",BD_CUSTCONTACTIONType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			ReceiverID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("ReceiverID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FRECEIVERID"}
			});
			// Collection properties take the element type and null attributes, so no column alias
			// is set at this point. Each row maps through its entry type's own alias, which is why
			// the entry type must already be built above.
			SAL_DELIVERYNOTICEENTRYListProperty = SAL_DELIVERYNOTICEType.RegisterCollectionProperty("SAL_DELIVERYNOTICEENTRY",SAL_DELIVERYNOTICEENTRYType, null);
			// The FIN collection follows the same pattern, with SAL_DELIVERYNOTICEFINType as its
			// element type.
			SAL_DELIVERYNOTICEFINListProperty = SAL_DELIVERYNOTICEType.RegisterCollectionProperty("SAL_DELIVERYNOTICEFIN",SAL_DELIVERYNOTICEFINType, null);
			SaleDeptIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("SaleDeptID",DepartmentType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			SaleDeptID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("SaleDeptID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSALEDEPTID"}
			});
			// SaleGroupID and StockerGroupID share V_BD_OPERATORGROUPType rather than
			// BD_OperatorGroupType, although both types are aliased to the same view.
			SaleGroupIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("SaleGroupID",V_BD_OPERATORGROUPType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			SaleGroupID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("SaleGroupID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSALEGROUPID"}
			});
			SaleOrgIdProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("SaleOrgId",OrganizationType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			SaleOrgId_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("SaleOrgId_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSALEORGID"}
			});
			// SalesManID uses V_BD_SALESMANType rather than BD_SalerType, which shares its alias,
			// and keeps its key in FSALESMANID.
			SalesManIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("SalesManID",V_BD_SALESMANType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			SalesManID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("SalesManID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSALESMANID"}
			});
			SettleIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("SettleID",BD_CUSTCONTACTIONType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			SettleID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("SettleID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSETTLEID"}
			});
			StockerGroupIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("StockerGroupID",V_BD_OPERATORGROUPType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			StockerGroupID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("StockerGroupID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSTOCKERGROUPID"}
			});
			// StockerID uses V_BD_WAREHOUSEWORKERSType, with its key in FSTOCKERID. This is the
			// last header property registered.
			StockerIDProperty = SAL_DELIVERYNOTICEType.RegisterComplexProperty("StockerID",V_BD_WAREHOUSEWORKERSType, false, new object[]{ 
			new DbIgnoreAttribute()
			});
			StockerID_IdProperty = SAL_DELIVERYNOTICEType.RegisterSimpleProperty("StockerID_Id",typeof(long),null, false, new object[]{ 
			new SimplePropertyAttribute (){Alias = "FSTOCKERID"}
			});

			#endregion
		}
	}
}
