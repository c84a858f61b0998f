/*
 * Wraps one purchase order DynamicObject in a typed view. Static DynamicProperty descriptors,
 * registered against the shared POOrderType, locate each value inside DataEntity. Instance
 * properties read through those descriptors and write through the inherited SetValue, passing an
 * F-prefixed field key. Header values come in three shapes: scalars (strings and nullable dates),
 * referenced records exposed read-only as wrapper types such as User or Supplier, and the writable
 * long _Id companion of each reference. The three entry collections are wrapped lazily in view
 * collections that receive this.Model.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
	///<Summary>
	///PUR_PurchaseOrder:采购订单
	///</Summary>
	public partial class POOrder : IdView
	{
		/// <summary>
		/// Builds the view over a bare data object, with no form model, by handing it to the base
		/// class; every getter below reads through the inherited DataEntity rather than through obj
		/// directly.
		/// </summary>
		public POOrder(DynamicObject obj) : base(obj)
		{
		}
		/// <summary>
		/// Builds the view with a form model as well as the data object. The three entry-collection
		/// getters pass this.Model on to DynamicObjectViewCollection4Model, so this constructor is
		/// the one that supplies a model for them to pass.
		/// </summary>
		public POOrder (IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
		{
		}
		/// <summary>
		/// Lets a DynamicObject be assigned or cast to POOrder directly, as in POOrder order =
		/// someObject. A null reference maps to a null POOrder rather than to a view over nothing.
		/// </summary>
		public static implicit operator POOrder (DynamicObject obj)
		{
			// Without this check a null input would reach the constructor instead of producing
			// null, and callers that test the converted result for null could no longer detect a
			// missing object.
			if (obj != null) {
				// Each conversion allocates a new wrapper, so converting the same object twice
				// gives two views. The lazily cached collection views below are instance fields,
				// so the two wrappers do not share them.
				return new POOrder(obj);
			}
			return null;
		}
		
		///<summary>类型=POOrder</summary>
		protected static readonly DynamicObjectType POOrderType = new DynamicObjectType();
		///<summary>类型=BD_BUYER</summary>
		protected static readonly DynamicObjectType BD_BUYERType = new DynamicObjectType();
		///<summary>类型=BD_BuyerEntry</summary>
		protected static readonly DynamicObjectType BD_BuyerEntryType = new DynamicObjectType();
		///<summary>类型=BD_Currency</summary>
		protected static readonly DynamicObjectType BD_CurrencyType = new DynamicObjectType();
		///<summary>类型=BD_CURRENCY</summary>
		protected static readonly DynamicObjectType BD_CURRENCYType = new DynamicObjectType();
		///<summary>类型=BD_Department</summary>
		protected static readonly DynamicObjectType BD_DepartmentType = new DynamicObjectType();
		///<summary>类型=BD_FLEXSITEMDETAILV</summary>
		protected static readonly DynamicObjectType BD_FLEXSITEMDETAILVType = new DynamicObjectType();
		///<summary>类型=BD_LOTMASTER</summary>
		protected static readonly DynamicObjectType BD_LOTMASTERType = new DynamicObjectType();
		///<summary>类型=BD_OperatorGroup</summary>
		protected static readonly DynamicObjectType BD_OperatorGroupType = new DynamicObjectType();
		///<summary>类型=BD_PaymentCondition</summary>
		protected static readonly DynamicObjectType BD_PaymentConditionType = new DynamicObjectType();
		///<summary>类型=BD_PURCLAUSE</summary>
		protected static readonly DynamicObjectType BD_PURCLAUSEType = new DynamicObjectType();
		///<summary>类型=BD_PurDiscount</summary>
		protected static readonly DynamicObjectType BD_PurDiscountType = new DynamicObjectType();
		///<summary>类型=BD_RATETYPE</summary>
		protected static readonly DynamicObjectType BD_RATETYPEType = new DynamicObjectType();
		///<summary>类型=BD_SETTLETYPE</summary>
		protected static readonly DynamicObjectType BD_SETTLETYPEType = new DynamicObjectType();
		///<summary>类型=BD_StockStatus</summary>
		protected static readonly DynamicObjectType BD_StockStatusType = new DynamicObjectType();
		///<summary>类型=BD_Supplier</summary>
		protected static readonly DynamicObjectType BD_SupplierType = new DynamicObjectType();
		///<summary>类型=BD_TAXMIX</summary>
		protected static readonly DynamicObjectType BD_TAXMIXType = new DynamicObjectType();
		///<summary>类型=BD_TAXMIXENTRY</summary>
		protected static readonly DynamicObjectType BD_TAXMIXENTRYType = new DynamicObjectType();
		///<summary>类型=BD_TaxRate</summary>
		protected static readonly DynamicObjectType BD_TaxRateType = new DynamicObjectType();
		///<summary>类型=BD_TAXTYPE</summary>
		protected static readonly DynamicObjectType BD_TAXTYPEType = new DynamicObjectType();
		///<summary>类型=BillHead</summary>
		protected static readonly DynamicObjectType BillHeadType = new DynamicObjectType();
		///<summary>类型=BOS_ASSISTANTDATA_SELECT</summary>
		protected static readonly DynamicObjectType BOS_ASSISTANTDATA_SELECTType = new DynamicObjectType();
		///<summary>类型=Condition</summary>
		protected static readonly DynamicObjectType ConditionType = new DynamicObjectType();
		///<summary>类型=Department</summary>
		protected static readonly DynamicObjectType DepartmentType = new DynamicObjectType();
		///<summary>类型=ENG_BOM</summary>
		protected static readonly DynamicObjectType ENG_BOMType = new DynamicObjectType();
		///<summary>类型=FPOOrderEntry_Link</summary>
		protected static readonly DynamicObjectType FPOOrderEntry_LinkType = new DynamicObjectType();
		///<summary>类型=MATERIAL</summary>
		protected static readonly DynamicObjectType MATERIALType = new DynamicObjectType();
		///<summary>类型=MaterialBase</summary>
		protected static readonly DynamicObjectType MaterialBaseType = new DynamicObjectType();
		///<summary>类型=MATERIALCATEGORY</summary>
		protected static readonly DynamicObjectType MATERIALCATEGORYType = new DynamicObjectType();
		///<summary>类型=MaterialPurchase</summary>
		protected static readonly DynamicObjectType MaterialPurchaseType = new DynamicObjectType();
		///<summary>类型=MaterialSale</summary>
		protected static readonly DynamicObjectType MaterialSaleType = new DynamicObjectType();
		///<summary>类型=MaterialStock</summary>
		protected static readonly DynamicObjectType MaterialStockType = new DynamicObjectType();
		///<summary>类型=Organization</summary>
		protected static readonly DynamicObjectType OrganizationType = new DynamicObjectType();
		///<summary>类型=PAYBILL</summary>
		protected static readonly DynamicObjectType PAYBILLType = new DynamicObjectType();
		///<summary>类型=POOrderClause</summary>
		protected static readonly DynamicObjectType POOrderClauseType = new DynamicObjectType();
		///<summary>类型=POOrderEntry</summary>
		protected static readonly DynamicObjectType POOrderEntryType = new DynamicObjectType();
		///<summary>类型=POORDERENTRY_TAX</summary>
		protected static readonly DynamicObjectType POORDERENTRY_TAXType = new DynamicObjectType();
		///<summary>类型=POOrderEntryDeliPlan</summary>
		protected static readonly DynamicObjectType POOrderEntryDeliPlanType = new DynamicObjectType();
		///<summary>类型=POOrderFinance</summary>
		protected static readonly DynamicObjectType POOrderFinanceType = new DynamicObjectType();
		///<summary>类型=PriceList</summary>
		protected static readonly DynamicObjectType PriceListType = new DynamicObjectType();
		///<summary>类型=PUR_CATALOG</summary>
		protected static readonly DynamicObjectType PUR_CATALOGType = new DynamicObjectType();
		///<summary>类型=PUR_DisCountList</summary>
		protected static readonly DynamicObjectType PUR_DisCountListType = new DynamicObjectType();
		///<summary>类型=PUR_PriceCategory</summary>
		protected static readonly DynamicObjectType PUR_PriceCategoryType = new DynamicObjectType();
		///<summary>类型=Staff</summary>
		protected static readonly DynamicObjectType StaffType = new DynamicObjectType();
		///<summary>类型=Supplier</summary>
		protected static readonly DynamicObjectType SupplierType = new DynamicObjectType();
		///<summary>类型=SupplierBusiness</summary>
		protected static readonly DynamicObjectType SupplierBusinessType = new DynamicObjectType();
		///<summary>类型=SupplierFinance</summary>
		protected static readonly DynamicObjectType SupplierFinanceType = new DynamicObjectType();
		///<summary>类型=SupplierLocation</summary>
		protected static readonly DynamicObjectType SupplierLocationType = new DynamicObjectType();
		///<summary>类型=UNIT</summary>
		protected static readonly DynamicObjectType UNITType = new DynamicObjectType();
		///<summary>类型=UNITCONVERTRATE</summary>
		protected static readonly DynamicObjectType UNITCONVERTRATEType = new DynamicObjectType();
		///<summary>类型=User</summary>
		protected static readonly DynamicObjectType UserType = new DynamicObjectType();
		///<summary>类型=V_BD_OPERATORGROUP</summary>
		protected static readonly DynamicObjectType V_BD_OPERATORGROUPType = new DynamicObjectType();
		///<summary>审核日期</summary>
		///<remarks>
		/// FApproveDate
		///</remarks>
		public static readonly DynamicProperty ApproveDateProperty = RegisterProperty("ApproveDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>审核人</summary>
		///<remarks>
		/// FApproverId
		///</remarks>
		public static readonly DynamicProperty ApproverIdProperty = RegisterProperty("ApproverId", typeof(DynamicObject), POOrderType, 0);
		///<summary>审核人_Id</summary>
		///<remarks>
		/// FApproverId
		///</remarks>
		public static readonly DynamicProperty ApproverId_IdProperty = RegisterProperty("ApproverId_Id", typeof(long), POOrderType, 0);
		///<summary>单据编号</summary>
		///<remarks>
		/// FBillNo
		///</remarks>
		public static readonly DynamicProperty BillNoProperty = RegisterProperty("BillNo", typeof(string), POOrderType, 0);
		///<summary>单据类型</summary>
		///<remarks>
		/// FBillTypeID
		///</remarks>
		public static readonly DynamicProperty BillTypeIdProperty = RegisterProperty("BillTypeId", typeof(string), POOrderType, 0);
		///<summary>业务类型</summary>
		///<remarks>
		/// FBusinessType
		///</remarks>
		public static readonly DynamicProperty BusinessTypeProperty = RegisterProperty("BusinessType", typeof(string), POOrderType, 0);
		///<summary>作废日期</summary>
		///<remarks>
		/// FCancelDate
		///</remarks>
		public static readonly DynamicProperty CancelDateProperty = RegisterProperty("CancelDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>作废人</summary>
		///<remarks>
		/// FCancellerId
		///</remarks>
		public static readonly DynamicProperty CancellerIdProperty = RegisterProperty("CancellerId", typeof(DynamicObject), POOrderType, 0);
		///<summary>作废人_Id</summary>
		///<remarks>
		/// FCancellerId
		///</remarks>
		public static readonly DynamicProperty CancellerId_IdProperty = RegisterProperty("CancellerId_Id", typeof(long), POOrderType, 0);
		///<summary>作废状态</summary>
		///<remarks>
		/// FCancelStatus
		///</remarks>
		public static readonly DynamicProperty CancelStatusProperty = RegisterProperty("CancelStatus", typeof(string), POOrderType, 0);
		///<summary>变更日期</summary>
		///<remarks>
		/// FChangeDate
		///</remarks>
		public static readonly DynamicProperty ChangeDateProperty = RegisterProperty("ChangeDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>变更原因</summary>
		///<remarks>
		/// FChangeReason
		///</remarks>
		public static readonly DynamicProperty ChangeReasonProperty = RegisterProperty("ChangeReason", typeof(string), POOrderType, 0);
		///<summary>变更人</summary>
		///<remarks>
		/// FChangerId
		///</remarks>
		public static readonly DynamicProperty ChangerIdProperty = RegisterProperty("ChangerId", typeof(DynamicObject), POOrderType, 0);
		///<summary>变更人_Id</summary>
		///<remarks>
		/// FChangerId
		///</remarks>
		public static readonly DynamicProperty ChangerId_IdProperty = RegisterProperty("ChangerId_Id", typeof(long), POOrderType, 0);
		///<summary>对方收货方</summary>
		///<remarks>
		/// FChargeId
		///</remarks>
		public static readonly DynamicProperty ChargeIdProperty = RegisterProperty("ChargeId", typeof(DynamicObject), POOrderType, 0);
		///<summary>对方收货方_Id</summary>
		///<remarks>
		/// FChargeId
		///</remarks>
		public static readonly DynamicProperty ChargeId_IdProperty = RegisterProperty("ChargeId_Id", typeof(long), POOrderType, 0);
		///<summary>关闭日期</summary>
		///<remarks>
		/// FCloseDate
		///</remarks>
		public static readonly DynamicProperty CloseDateProperty = RegisterProperty("CloseDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>关闭人</summary>
		///<remarks>
		/// FCloserId
		///</remarks>
		public static readonly DynamicProperty CloserIdProperty = RegisterProperty("CloserId", typeof(DynamicObject), POOrderType, 0);
		///<summary>关闭人_Id</summary>
		///<remarks>
		/// FCloserId
		///</remarks>
		public static readonly DynamicProperty CloserId_IdProperty = RegisterProperty("CloserId_Id", typeof(long), POOrderType, 0);
		///<summary>关闭状态</summary>
		///<remarks>
		/// FCloseStatus
		///</remarks>
		public static readonly DynamicProperty CloseStatusProperty = RegisterProperty("CloseStatus", typeof(string), POOrderType, 0);
		///<summary>创建时间</summary>
		///<remarks>
		/// FCreateDate
		///</remarks>
		public static readonly DynamicProperty CreateDateProperty = RegisterProperty("CreateDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>创建人</summary>
		///<remarks>
		/// FCreatorId
		///</remarks>
		public static readonly DynamicProperty CreatorIdProperty = RegisterProperty("CreatorId", typeof(DynamicObject), POOrderType, 0);
		///<summary>创建人_Id</summary>
		///<remarks>
		/// FCreatorId
		///</remarks>
		public static readonly DynamicProperty CreatorId_IdProperty = RegisterProperty("CreatorId_Id", typeof(long), POOrderType, 0);
		///<summary>采购日期</summary>
		///<remarks>
		/// FDate
		///</remarks>
		public static readonly DynamicProperty DateProperty = RegisterProperty("Date", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>单据状态</summary>
		///<remarks>
		/// FDocumentStatus
		///</remarks>
		public static readonly DynamicProperty DocumentStatusProperty = RegisterProperty("DocumentStatus", typeof(string), POOrderType, 0);
		///<summary>修改人</summary>
		///<remarks>
		/// FModifierId
		///</remarks>
		public static readonly DynamicProperty ModifierIdProperty = RegisterProperty("ModifierId", typeof(DynamicObject), POOrderType, 0);
		///<summary>修改人_Id</summary>
		///<remarks>
		/// FModifierId
		///</remarks>
		public static readonly DynamicProperty ModifierId_IdProperty = RegisterProperty("ModifierId_Id", typeof(long), POOrderType, 0);
		///<summary>修改时间</summary>
		///<remarks>
		/// FModifyDate
		///</remarks>
		public static readonly DynamicProperty ModifyDateProperty = RegisterProperty("ModifyDate", typeof(Nullable<DateTime>), POOrderType, 0);
		///<summary>订单条款</summary>
		///<remarks>
		/// FPOOrderClause
		///</remarks>
		public static readonly DynamicProperty POOrderClauseListProperty = RegisterProperty("POOrderClauseList", typeof(DynamicObjectCollection), POOrderType);
		/// <summary>
		/// Cached view over the order clause rows; it stays null until the first read of
		/// POOrderClauseList and is reused after that. Within this file, C# runs static
		/// initializers in textual order, so the DynamicObjectType fields declared above already
		/// exist when each RegisterProperty call receives POOrderType. Moving a descriptor above
		/// those fields would pass null instead.
		/// </summary>
		private DynamicObjectViewCollection<POOrderClause> _POOrderClauseList;
		///<summary>订单明细</summary>
		///<remarks>
		/// FPOOrderEntry
		///</remarks>
		public static readonly DynamicProperty POOrderEntryListProperty = RegisterProperty("POOrderEntryList", typeof(DynamicObjectCollection), POOrderType);
		/// <summary>
		/// Cached view over the order detail lines, filled on the first read of POOrderEntryList.
		/// Like the other two caches, it belongs to one POOrder wrapper only.
		/// </summary>
		private DynamicObjectViewCollection<POOrderEntry> _POOrderEntryList;
		///<summary>订单资金</summary>
		///<remarks>
		/// FPOOrderFinance
		///</remarks>
		public static readonly DynamicProperty POOrderFinanceListProperty = RegisterProperty("POOrderFinanceList", typeof(DynamicObjectCollection), POOrderType);
		/// <summary>
		/// Cached view over the order finance rows, filled on the first read of POOrderFinanceList.
		/// Its descriptor is registered with the three-argument RegisterProperty call, as are the
		/// other two collection descriptors, without the trailing 0 that the scalar and reference
		/// descriptors pass.
		/// </summary>
		private DynamicObjectViewCollection<POOrderFinance> _POOrderFinanceList;
		///<summary>供应方</summary>
		///<remarks>
		/// FProviderId
		///</remarks>
		public static readonly DynamicProperty ProviderIdProperty = RegisterProperty("ProviderId", typeof(DynamicObject), POOrderType, 0);
		///<summary>供应方_Id</summary>
		///<remarks>
		/// FProviderId
		///</remarks>
		public static readonly DynamicProperty ProviderId_IdProperty = RegisterProperty("ProviderId_Id", typeof(long), POOrderType, 0);
		///<summary>采购目录</summary>
		///<remarks>
		/// FPurCatalogId
		///</remarks>
		public static readonly DynamicProperty PurCatalogIdProperty = RegisterProperty("PurCatalogId", typeof(DynamicObject), POOrderType, 0);
		///<summary>采购目录_Id</summary>
		///<remarks>
		/// FPurCatalogId
		///</remarks>
		public static readonly DynamicProperty PurCatalogId_IdProperty = RegisterProperty("PurCatalogId_Id", typeof(long), POOrderType, 0);
		///<summary>采购部门</summary>
		///<remarks>
		/// FPurchaseDeptId
		///</remarks>
		public static readonly DynamicProperty PurchaseDeptIdProperty = RegisterProperty("PurchaseDeptId", typeof(DynamicObject), POOrderType, 0);
		///<summary>采购部门_Id</summary>
		///<remarks>
		/// FPurchaseDeptId
		///</remarks>
		public static readonly DynamicProperty PurchaseDeptId_IdProperty = RegisterProperty("PurchaseDeptId_Id", typeof(long), POOrderType, 0);
		///<summary>采购组织</summary>
		///<remarks>
		/// FPurchaseOrgId
		///</remarks>
		public static readonly DynamicProperty PurchaseOrgIdProperty = RegisterProperty("PurchaseOrgId", typeof(DynamicObject), POOrderType, 0);
		///<summary>采购组织_Id</summary>
		///<remarks>
		/// FPurchaseOrgId
		///</remarks>
		public static readonly DynamicProperty PurchaseOrgId_IdProperty = RegisterProperty("PurchaseOrgId_Id", typeof(long), POOrderType, 0);
		///<summary>采购组</summary>
		///<remarks>
		/// FPurchaserGroupId
		///</remarks>
		public static readonly DynamicProperty PurchaserGroupIdProperty = RegisterProperty("PurchaserGroupId", typeof(DynamicObject), POOrderType, 0);
		///<summary>采购组_Id</summary>
		///<remarks>
		/// FPurchaserGroupId
		///</remarks>
		public static readonly DynamicProperty PurchaserGroupId_IdProperty = RegisterProperty("PurchaserGroupId_Id", typeof(long), POOrderType, 0);
		///<summary>采购员</summary>
		///<remarks>
		/// FPurchaserId
		///</remarks>
		public static readonly DynamicProperty PurchaserIdProperty = RegisterProperty("PurchaserId", typeof(DynamicObject), POOrderType, 0);
		///<summary>采购员_Id</summary>
		///<remarks>
		/// FPurchaserId
		///</remarks>
		public static readonly DynamicProperty PurchaserId_IdProperty = RegisterProperty("PurchaserId_Id", typeof(long), POOrderType, 0);
		///<summary>对方结算方</summary>
		///<remarks>
		/// FSettleId
		///</remarks>
		public static readonly DynamicProperty SettleIdProperty = RegisterProperty("SettleId", typeof(DynamicObject), POOrderType, 0);
		///<summary>对方结算方_Id</summary>
		///<remarks>
		/// FSettleId
		///</remarks>
		public static readonly DynamicProperty SettleId_IdProperty = RegisterProperty("SettleId_Id", typeof(long), POOrderType, 0);
		///<summary>供应商</summary>
		///<remarks>
		/// FSupplierId
		///</remarks>
		public static readonly DynamicProperty SupplierIdProperty = RegisterProperty("SupplierId", typeof(DynamicObject), POOrderType, 0);
		///<summary>供应商_Id</summary>
		///<remarks>
		/// FSupplierId
		///</remarks>
		public static readonly DynamicProperty SupplierId_IdProperty = RegisterProperty("SupplierId_Id", typeof(long), POOrderType, 0);
		///<summary>版本号</summary>
		///<remarks>
		/// FVersionNo
		///</remarks>
		public static readonly DynamicProperty VersionNoProperty = RegisterProperty("VersionNo", typeof(string), POOrderType, 0);

		///<summary>
		///审核日期
		///</summary>
		///<remarks>
		/// FApproveDate
		///</remarks>
		public Nullable<DateTime> ApproveDate
		{
			get
			{
				// Unboxing to Nullable<DateTime> turns a stored null into a value with HasValue
				// false rather than throwing. A stored value of any type other than DateTime would
				// raise InvalidCastException here.
				return (Nullable<DateTime>)ApproveDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The setter goes through the inherited SetValue instead of the descriptor,
				// passing both the descriptor and the key FApproveDate. The key is passed
				// verbatim, so it has to be kept in step with the key named in the remarks if
				// either changes.
				this.SetValue(ApproveDateProperty, "FApproveDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///审核人
		///</summary>
		///<remarks>
		/// FApproverId
		///</remarks>
		public User ApproverId
		{
			get
			{
				// ApproverId has no setter, so the user reference is read-only through this view;
				// the only write path is ApproverId_Id, whose setter uses the same FApproverId
				// key. The inner cast gives the stored value the static type DynamicObject before
				// it is converted to User.
				return (User)(DynamicObject)ApproverIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///审核人
		///</summary>
		///<remarks>
		/// FApproverId
		///</remarks>
		public long ApproverId_Id
		{
			get
			{
				// Unboxes the stored id, so the stored value must be a boxed long. A null or a
				// boxed int throws here rather than reading as 0.
				return (long)ApproverId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes under FApproverId, the key that also backs the ApproverId reference, so
				// the id and the user view describe one field.
				this.SetValue(ApproverId_IdProperty, "FApproverId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///单据编号
		///</summary>
		///<remarks>
		/// FBillNo
		///</remarks>
		public string BillNo
		{
			get
			{
				// A null bill number comes back as null, because a reference cast to string passes
				// null through. A non-string value raises InvalidCastException.
				return (string)BillNoProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(BillNoProperty, "FBillNo", this.DataEntity, value);
			}
		}
		
		///<summary>
		///单据类型
		///</summary>
		///<remarks>
		/// FBillTypeID
		///</remarks>
		public string BillTypeId
		{
			get
			{
				return (string)BillTypeIdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The key here is FBillTypeID with upper-case ID, while the property and
				// descriptor are spelled BillTypeId. Keys are passed exactly as written, so that
				// casing has to be kept.
				this.SetValue(BillTypeIdProperty, "FBillTypeID", this.DataEntity, value);
			}
		}
		
		///<summary>
		///业务类型
		///</summary>
		///<remarks>
		/// FBusinessType
		///</remarks>
		public string BusinessType
		{
			get
			{
				return (string)BusinessTypeProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(BusinessTypeProperty, "FBusinessType", this.DataEntity, value);
			}
		}
		
		///<summary>
		///作废日期
		///</summary>
		///<remarks>
		/// FCancelDate
		///</remarks>
		public Nullable<DateTime> CancelDate
		{
			get
			{
				// Uses the same nullable unboxing as ApproveDate: a missing cancel date reads as a
				// value with HasValue false.
				return (Nullable<DateTime>)CancelDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(CancelDateProperty, "FCancelDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///作废人
		///</summary>
		///<remarks>
		/// FCancellerId
		///</remarks>
		public User CancellerId
		{
			get
			{
				// This reference is read-only like the other user references; to change the
				// canceller, set CancellerId_Id below.
				return (User)(DynamicObject)CancellerIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///作废人
		///</summary>
		///<remarks>
		/// FCancellerId
		///</remarks>
		public long CancellerId_Id
		{
			get
			{
				return (long)CancellerId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Uses the key FCancellerId, which it shares with the CancellerId reference above.
				this.SetValue(CancellerId_IdProperty, "FCancellerId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///作废状态
		///</summary>
		///<remarks>
		/// FCancelStatus
		///</remarks>
		public string CancelStatus
		{
			get
			{
				return (string)CancelStatusProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Status values are plain strings in this view, and nothing here checks them, so
				// any string is passed on to SetValue.
				this.SetValue(CancelStatusProperty, "FCancelStatus", this.DataEntity, value);
			}
		}
		
		///<summary>
		///变更日期
		///</summary>
		///<remarks>
		/// FChangeDate
		///</remarks>
		public Nullable<DateTime> ChangeDate
		{
			get
			{
				return (Nullable<DateTime>)ChangeDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(ChangeDateProperty, "FChangeDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///变更原因
		///</summary>
		///<remarks>
		/// FChangeReason
		///</remarks>
		public string ChangeReason
		{
			get
			{
				return (string)ChangeReasonProperty.GetValue(this.DataEntity);
			}
			set
			{
				// A null reason is passed on as null; this view does no trimming and no length
				// check.
				this.SetValue(ChangeReasonProperty, "FChangeReason", this.DataEntity, value);
			}
		}
		
		///<summary>
		///变更人
		///</summary>
		///<remarks>
		/// FChangerId
		///</remarks>
		public User ChangerId
		{
			get
			{
				// The changer is read from ChangerIdProperty on every call. This view keeps no
				// copy of it, so the result reflects whatever DataEntity holds at that moment.
				return (User)(DynamicObject)ChangerIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///变更人
		///</summary>
		///<remarks>
		/// FChangerId
		///</remarks>
		public long ChangerId_Id
		{
			get
			{
				return (long)ChangerId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// This id setter is the only write path in this class for the changer, because
				// ChangerId itself has no setter.
				this.SetValue(ChangerId_IdProperty, "FChangerId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///对方收货方
		///</summary>
		///<remarks>
		/// FChargeId
		///</remarks>
		public SupplierLocation ChargeId
		{
			get
			{
				// ChargeId resolves to a SupplierLocation view rather than a Supplier, as do
				// ProviderId and SettleId below; only SupplierId returns the Supplier wrapper.
				return (SupplierLocation)(DynamicObject)ChargeIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///对方收货方
		///</summary>
		///<remarks>
		/// FChargeId
		///</remarks>
		public long ChargeId_Id
		{
			get
			{
				return (long)ChargeId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// ChargeId holds no cached copy, so whatever SetValue leaves in ChargeIdProperty
				// after this write is what the next read of ChargeId returns.
				this.SetValue(ChargeId_IdProperty, "FChargeId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///关闭日期
		///</summary>
		///<remarks>
		/// FCloseDate
		///</remarks>
		public Nullable<DateTime> CloseDate
		{
			get
			{
				// A stored null close date reads as a value with HasValue false; a DateTime is
				// returned as is.
				return (Nullable<DateTime>)CloseDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(CloseDateProperty, "FCloseDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///关闭人
		///</summary>
		///<remarks>
		/// FCloserId
		///</remarks>
		public User CloserId
		{
			get
			{
				return (User)(DynamicObject)CloserIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///关闭人
		///</summary>
		///<remarks>
		/// FCloserId
		///</remarks>
		public long CloserId_Id
		{
			get
			{
				return (long)CloserId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the closing user's id under FCloserId, the same key that backs the
				// read-only CloserId view.
				this.SetValue(CloserId_IdProperty, "FCloserId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///关闭状态
		///</summary>
		///<remarks>
		/// FCloseStatus
		///</remarks>
		public string CloseStatus
		{
			get
			{
				return (string)CloseStatusProperty.GetValue(this.DataEntity);
			}
			set
			{
				// CloseStatus and CancelStatus are separate strings with separate keys, so setting
				// one does not touch the other in this view.
				this.SetValue(CloseStatusProperty, "FCloseStatus", this.DataEntity, value);
			}
		}
		
		///<summary>
		///创建时间
		///</summary>
		///<remarks>
		/// FCreateDate
		///</remarks>
		public Nullable<DateTime> CreateDate
		{
			get
			{
				return (Nullable<DateTime>)CreateDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The creation time has an ordinary setter here. This view places no restriction
				// on writing it or the other audit values (creator, modifier and their dates).
				this.SetValue(CreateDateProperty, "FCreateDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///创建人
		///</summary>
		///<remarks>
		/// FCreatorId
		///</remarks>
		public User CreatorId
		{
			get
			{
				// Returns the creator as a User view. As with every reference getter, a null
				// stored reference passes through the inner DynamicObject cast unchanged.
				return (User)(DynamicObject)CreatorIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///创建人
		///</summary>
		///<remarks>
		/// FCreatorId
		///</remarks>
		public long CreatorId_Id
		{
			get
			{
				return (long)CreatorId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the creator's id under FCreatorId; the CreatorId view above has no
				// setter, so this setter is the way to change the creator.
				this.SetValue(CreatorId_IdProperty, "FCreatorId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购日期
		///</summary>
		///<remarks>
		/// FDate
		///</remarks>
		public Nullable<DateTime> Date
		{
			get
			{
				// Date is the order's own date, separate from CreateDate and ModifyDate; a stored
				// null reads as a value with HasValue false.
				return (Nullable<DateTime>)DateProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(DateProperty, "FDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///单据状态
		///</summary>
		///<remarks>
		/// FDocumentStatus
		///</remarks>
		public string DocumentStatus
		{
			get
			{
				// Returned as the raw stored string. No mapping to an enum happens here, so
				// comparisons must use the stored codes.
				return (string)DocumentStatusProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(DocumentStatusProperty, "FDocumentStatus", this.DataEntity, value);
			}
		}
		
		///<summary>
		///修改人
		///</summary>
		///<remarks>
		/// FModifierId
		///</remarks>
		public User ModifierId
		{
			get
			{
				// The modifier is read-only through this view, like every other User reference in
				// the class.
				return (User)(DynamicObject)ModifierIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///修改人
		///</summary>
		///<remarks>
		/// FModifierId
		///</remarks>
		public long ModifierId_Id
		{
			get
			{
				return (long)ModifierId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes under FModifierId. The modifier's user view is re-read from its own
				// descriptor on each access.
				this.SetValue(ModifierId_IdProperty, "FModifierId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///修改时间
		///</summary>
		///<remarks>
		/// FModifyDate
		///</remarks>
		public Nullable<DateTime> ModifyDate
		{
			get
			{
				return (Nullable<DateTime>)ModifyDateProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Like CreateDate, this audit date can be written freely through this view.
				this.SetValue(ModifyDateProperty, "FModifyDate", this.DataEntity, value);
			}
		}
		
		///<summary>
		///订单条款
		///</summary>
		///<remarks>
		/// FPOOrderClause
		///</remarks>
		public DynamicObjectViewCollection<POOrderClause> POOrderClauseList
		{
			get
			{
				// The ?? assignment builds the view only while the cache is null. The clause
				// collection is read from DataEntity once, at that moment, so if DataEntity later
				// held a different clause collection, this cached view would still wrap the
				// earlier one. The key FPOOrderClause and this.Model are passed along with the
				// collection.
				this._POOrderClauseList = this._POOrderClauseList ?? new DynamicObjectViewCollection4Model<POOrderClause>(this.Model, "FPOOrderClause", (DynamicObjectCollection)POOrderClauseListProperty.GetValue(this.DataEntity));
				// Returns the cached instance, so repeated reads yield the same view and allocate
				// nothing.
				return this._POOrderClauseList;
			}
		}
		
		///<summary>
		///订单明细
		///</summary>
		///<remarks>
		/// FPOOrderEntry
		///</remarks>
		public DynamicObjectViewCollection<POOrderEntry> POOrderEntryList
		{
			get
			{
				// Detail lines follow the same lazy pattern under the key FPOOrderEntry. The
				// stored instance is a DynamicObjectViewCollection4Model, assigned to a field
				// typed DynamicObjectViewCollection<POOrderEntry>.
				this._POOrderEntryList = this._POOrderEntryList ?? new DynamicObjectViewCollection4Model<POOrderEntry>(this.Model, "FPOOrderEntry", (DynamicObjectCollection)POOrderEntryListProperty.GetValue(this.DataEntity));
				return this._POOrderEntryList;
			}
		}
		
		///<summary>
		///订单资金
		///</summary>
		///<remarks>
		/// FPOOrderFinance
		///</remarks>
		public DynamicObjectViewCollection<POOrderFinance> POOrderFinanceList
		{
			get
			{
				// Finance rows use the key FPOOrderFinance. The cast to DynamicObjectCollection
				// requires the stored value to be that type; a null stays null and is passed on as
				// null.
				this._POOrderFinanceList = this._POOrderFinanceList ?? new DynamicObjectViewCollection4Model<POOrderFinance>(this.Model, "FPOOrderFinance", (DynamicObjectCollection)POOrderFinanceListProperty.GetValue(this.DataEntity));
				return this._POOrderFinanceList;
			}
		}
		
		///<summary>
		///供应方
		///</summary>
		///<remarks>
		/// FProviderId
		///</remarks>
		public SupplierLocation ProviderId
		{
			get
			{
				// The provider is read as a SupplierLocation view; it has no setter, so
				// ProviderId_Id is its write path.
				return (SupplierLocation)(DynamicObject)ProviderIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///供应方
		///</summary>
		///<remarks>
		/// FProviderId
		///</remarks>
		public long ProviderId_Id
		{
			get
			{
				return (long)ProviderId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the provider id under FProviderId, the key shared with the ProviderId
				// view.
				this.SetValue(ProviderId_IdProperty, "FProviderId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购目录
		///</summary>
		///<remarks>
		/// FPurCatalogId
		///</remarks>
		public PUR_CATALOG PurCatalogId
		{
			get
			{
				// The purchase catalog comes back as a PUR_CATALOG view and is read-only here.
				return (PUR_CATALOG)(DynamicObject)PurCatalogIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///采购目录
		///</summary>
		///<remarks>
		/// FPurCatalogId
		///</remarks>
		public long PurCatalogId_Id
		{
			get
			{
				return (long)PurCatalogId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The catalog id is written under FPurCatalogId; PurCatalogId reads its own
				// descriptor afresh on each call.
				this.SetValue(PurCatalogId_IdProperty, "FPurCatalogId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购部门
		///</summary>
		///<remarks>
		/// FPurchaseDeptId
		///</remarks>
		public Department PurchaseDeptId
		{
			get
			{
				// The purchasing department is returned as a Department view built from the stored
				// DynamicObject.
				return (Department)(DynamicObject)PurchaseDeptIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///采购部门
		///</summary>
		///<remarks>
		/// FPurchaseDeptId
		///</remarks>
		public long PurchaseDeptId_Id
		{
			get
			{
				return (long)PurchaseDeptId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The department id setter is the only way this class changes the department
				// reference.
				this.SetValue(PurchaseDeptId_IdProperty, "FPurchaseDeptId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购组织
		///</summary>
		///<remarks>
		/// FPurchaseOrgId
		///</remarks>
		public Organization PurchaseOrgId
		{
			get
			{
				// The purchasing organization comes back as an Organization view and, like the
				// other references, has no setter.
				return (Organization)(DynamicObject)PurchaseOrgIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///采购组织
		///</summary>
		///<remarks>
		/// FPurchaseOrgId
		///</remarks>
		public long PurchaseOrgId_Id
		{
			get
			{
				return (long)PurchaseOrgId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the organization id under FPurchaseOrgId; the value must fit a long, with
				// 0 passed through unchanged.
				this.SetValue(PurchaseOrgId_IdProperty, "FPurchaseOrgId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购组
		///</summary>
		///<remarks>
		/// FPurchaserGroupId
		///</remarks>
		public V_BD_OPERATORGROUP PurchaserGroupId
		{
			get
			{
				// PurchaserGroupId is read as a V_BD_OPERATORGROUP view, through the same double
				// cast as the other references.
				return (V_BD_OPERATORGROUP)(DynamicObject)PurchaserGroupIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///采购组
		///</summary>
		///<remarks>
		/// FPurchaserGroupId
		///</remarks>
		public long PurchaserGroupId_Id
		{
			get
			{
				return (long)PurchaserGroupId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the group id under FPurchaserGroupId, the key shared with the group view
				// above.
				this.SetValue(PurchaserGroupId_IdProperty, "FPurchaserGroupId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///采购员
		///</summary>
		///<remarks>
		/// FPurchaserId
		///</remarks>
		public BD_BUYER PurchaserId
		{
			get
			{
				// The purchaser reference is returned as a BD_BUYER view, not as a User or Staff
				// view.
				return (BD_BUYER)(DynamicObject)PurchaserIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///采购员
		///</summary>
		///<remarks>
		/// FPurchaserId
		///</remarks>
		public long PurchaserId_Id
		{
			get
			{
				return (long)PurchaserId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// Writes the purchaser id under FPurchaserId; reading PurchaserId afterwards goes
				// back to DataEntity rather than to any cached value.
				this.SetValue(PurchaserId_IdProperty, "FPurchaserId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///对方结算方
		///</summary>
		///<remarks>
		/// FSettleId
		///</remarks>
		public SupplierLocation SettleId
		{
			get
			{
				// The settlement party is a SupplierLocation view, the same wrapper type used for
				// ChargeId and ProviderId.
				return (SupplierLocation)(DynamicObject)SettleIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///对方结算方
		///</summary>
		///<remarks>
		/// FSettleId
		///</remarks>
		public long SettleId_Id
		{
			get
			{
				return (long)SettleId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The settlement id setter is this class's only write path for SettleId, under the
				// key FSettleId.
				this.SetValue(SettleId_IdProperty, "FSettleId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///供应商
		///</summary>
		///<remarks>
		/// FSupplierId
		///</remarks>
		public Supplier SupplierId
		{
			get
			{
				// SupplierId is the one header reference returned as a Supplier view rather than
				// as a SupplierLocation.
				return (Supplier)(DynamicObject)SupplierIdProperty.GetValue(this.DataEntity);
			}
		}
		
		///<summary>
		///供应商
		///</summary>
		///<remarks>
		/// FSupplierId
		///</remarks>
		public long SupplierId_Id
		{
			get
			{
				// The supplier id unboxes as a long, so a null stored value throws here instead of
				// reading as 0.
				return (long)SupplierId_IdProperty.GetValue(this.DataEntity);
			}
			set
			{
				this.SetValue(SupplierId_IdProperty, "FSupplierId", this.DataEntity, value);
			}
		}
		
		///<summary>
		///版本号
		///</summary>
		///<remarks>
		/// FVersionNo
		///</remarks>
		public string VersionNo
		{
			get
			{
				// The version number is kept as a string, so ordering by it is textual: for
				// example, "10" sorts before "9".
				return (string)VersionNoProperty.GetValue(this.DataEntity);
			}
			set
			{
				// The last header setter; like the rest, it hands the descriptor, the key
				// FVersionNo and DataEntity to SetValue with no checks of its own.
				this.SetValue(VersionNoProperty, "FVersionNo", this.DataEntity, value);
			}
		}
	}
}
