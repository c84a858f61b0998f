/*
 * Gives typed read and write access to a bill record held in a Kingdee DynamicObject, which the
 * IdView base exposes as DataEntity. Each getter reads through one of the static DynamicProperty
 * descriptors and casts the boxed result. Each setter hands the descriptor, a literal field key,
 * the entity and the new value to the inherited SetValue. References come in pairs: a read-only
 * getter returning a nested wrapper type, and a read-write _Id property holding the key, so a
 * reference can only be changed through its _Id side. The two child lists are wrapped lazily and
 * cached per instance.
 */
using System;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_OUTSTOCK: IdView
	{
			/// <summary>
			/// Static descriptors of the entity types the bill and its referenced records use,
			/// shared by every instance. Being static readonly, they can only be assigned by a
			/// static initializer or static constructor of this type. BD_CurrencyType and
			/// BD_CURRENCYType are separate fields, as are BD_StockType and BD_STOCKType, because
			/// C# names are case sensitive.
			/// </summary>
			protected readonly static DynamicObjectType SAL_OUTSTOCKType;
   protected readonly static DynamicObjectType AccountBookType;
   protected readonly static DynamicObjectType ASSISTANTDATAENTRYType;
   protected readonly static DynamicObjectType BD_AccountGroupType;
   protected readonly static DynamicObjectType BD_CurrencyType;
   protected readonly static DynamicObjectType BD_CURRENCYType;
   protected readonly static DynamicObjectType BD_CUSTCONTACTType;
   protected readonly static DynamicObjectType BD_CUSTCONTACTIONType;
   protected readonly static DynamicObjectType BD_CUSTLOCATIONType;
   protected readonly static DynamicObjectType BD_CUSTOMERType;
   protected readonly static DynamicObjectType BD_DepartmentType;
   protected readonly static DynamicObjectType BD_FLEXSITEMDETAILVType;
   protected readonly static DynamicObjectType BD_FLEXVALUESDETAILType;
   protected readonly static DynamicObjectType BD_InvPtyType;
   protected readonly static DynamicObjectType BD_LOTMASTERType;
   protected readonly static DynamicObjectType BD_MATERIALType;
   protected readonly static DynamicObjectType BD_MATERIALCATEGORYType;
   protected readonly static DynamicObjectType BD_MaterialPlanEntryType;
   protected readonly static DynamicObjectType BD_OperatorGroupType;
   protected readonly static DynamicObjectType BD_RATETYPEType;
   protected readonly static DynamicObjectType BD_RecConditionType;
   protected readonly static DynamicObjectType BD_SAL_DiscountListType;
   protected readonly static DynamicObjectType BD_SAL_PriceListType;
   protected readonly static DynamicObjectType BD_SalerType;
   protected readonly static DynamicObjectType BD_SETTLETYPEType;
   protected readonly static DynamicObjectType BD_StockType;
   protected readonly static DynamicObjectType BD_STOCKType;
   protected readonly static DynamicObjectType BD_StockStatusType;
   protected readonly static DynamicObjectType BD_TAXMIXType;
   protected readonly static DynamicObjectType BD_TAXMIXENTRYType;
   protected readonly static DynamicObjectType BD_TaxRateType;
   protected readonly static DynamicObjectType BD_TAXTYPEType;
   protected readonly static DynamicObjectType BD_UNITType;
   protected readonly static DynamicObjectType BillHeadType;
   protected readonly static DynamicObjectType BOS_ASSISTANTDATA_SELECTType;
   protected readonly static DynamicObjectType ConditionType;
   protected readonly static DynamicObjectType DepartmentType;
   protected readonly static DynamicObjectType ENG_BOMType;
   protected readonly static DynamicObjectType FDiscount_DetailType;
   protected readonly static DynamicObjectType FEntity_LinkType;
   protected readonly static DynamicObjectType FLEXVALUESENTRYType;
   protected readonly static DynamicObjectType ItemType;
   protected readonly static DynamicObjectType MATERIALType;
   protected readonly static DynamicObjectType MaterialAuxPtyType;
   protected readonly static DynamicObjectType MaterialBaseType;
   protected readonly static DynamicObjectType MaterialInvPtyType;
   protected readonly static DynamicObjectType MaterialSaleType;
   protected readonly static DynamicObjectType MaterialStockType;
   protected readonly static DynamicObjectType OrganizationType;
   protected readonly static DynamicObjectType ORMBD_ACCOUNType;
   protected readonly static DynamicObjectType SAL_CUSTMATERIALType;
   protected readonly static DynamicObjectType SAL_DISCOUNTLISTType;
   protected readonly static DynamicObjectType SAL_OUTSTOCKENTRYType;
   protected readonly static DynamicObjectType SAL_OUTSTOCKENTRYTAXType;
   protected readonly static DynamicObjectType SAL_OUTSTOCKFINType;
   protected readonly static DynamicObjectType SAL_PRICELISTType;
   protected readonly static DynamicObjectType SupplierType;
   protected readonly static DynamicObjectType UNITType;
   protected readonly static DynamicObjectType UNITCONVERTRATEType;
   protected readonly static DynamicObjectType UserType;
   protected readonly static DynamicObjectType V_BD_OPERATORGROUPType;
   protected readonly static DynamicObjectType V_BD_SALESMANType;
   protected readonly static DynamicObjectType V_BD_WAREHOUSEWORKERSType;
   /// <summary>
   /// Static property descriptors used by the accessors below. Each reads from whatever entity is
   /// passed to GetValue, so one descriptor serves all instances. A name ending in _IdProperty
   /// holds a reference's key, and the same name without _Id holds the referenced DynamicObject.
   /// </summary>
   public readonly static DynamicProperty ApproveDateProperty;
   public readonly static DynamicProperty ApproverIDProperty;
   public readonly static DynamicProperty ApproverID_IdProperty;
   public readonly static DynamicProperty BillNoProperty;
   public readonly static DynamicProperty BillTypeIDProperty;
   public readonly static DynamicProperty CancelDateProperty;
   public readonly static DynamicProperty CancellerIDProperty;
   public readonly static DynamicProperty CancellerID_IdProperty;
   public readonly static DynamicProperty CancelStatusProperty;
   public readonly static DynamicProperty CarriageNOProperty;
   public readonly static DynamicProperty CarrierIDProperty;
   public readonly static DynamicProperty CarrierID_IdProperty;
   public readonly static DynamicProperty CustomerIDProperty;
   public readonly static DynamicProperty CustomerID_IdProperty;
   public readonly static DynamicProperty DateProperty;
   public readonly static DynamicProperty DeliveryDeptIDProperty;
   public readonly static DynamicProperty DeliveryDeptID_IdProperty;
   public readonly static DynamicProperty DocumentStatusProperty;
   public readonly static DynamicProperty FCreateDateProperty;
   public readonly static DynamicProperty FCreatorIdProperty;
   public readonly static DynamicProperty FCreatorId_IdProperty;
   public readonly static DynamicProperty FModifierIdProperty;
   public readonly static DynamicProperty FModifierId_IdProperty;
   public readonly static DynamicProperty FModifyDateProperty;
   public readonly static DynamicProperty HeadLocAddressProperty;
   public readonly static DynamicProperty HEADLOCIDProperty;
   public readonly static DynamicProperty HEADLOCID_IdProperty;
   public readonly static DynamicProperty NoteProperty;
   public readonly static DynamicProperty OwnerIdHeadProperty;
   public readonly static DynamicProperty OwnerIdHead_IdProperty;
   public readonly static DynamicProperty OwnerTypeIdHeadProperty;
   public readonly static DynamicProperty PayerIDProperty;
   public readonly static DynamicProperty PayerID_IdProperty;
   public readonly static DynamicProperty ReceiverIDProperty;
   public readonly static DynamicProperty ReceiverID_IdProperty;
   /// <summary>
   /// Descriptor of the child collection behind SAL_OUTSTOCKENTRYList. The private field after it
   /// caches the view built over that collection and stays null until the first read.
   /// </summary>
   public readonly static DynamicProperty SAL_OUTSTOCKENTRYListProperty;
   private DynamicObjectViewCollection<SAL_OUTSTOCKENTRY> _SAL_OUTSTOCKENTRYList;
   /// <summary>
   /// Same pairing for the SAL_OUTSTOCKFINList child collection and its cached view.
   /// </summary>
   public readonly static DynamicProperty SAL_OUTSTOCKFINListProperty;
   private DynamicObjectViewCollection<SAL_OUTSTOCKFIN> _SAL_OUTSTOCKFINList;
   public readonly static DynamicProperty SaleDeptIDProperty;
   public readonly static DynamicProperty SaleDeptID_IdProperty;
   public readonly static DynamicProperty SaleOrgIdProperty;
   public readonly static DynamicProperty SaleOrgId_IdProperty;
   public readonly static DynamicProperty SalesGroupIDProperty;
   public readonly static DynamicProperty SalesGroupID_IdProperty;
   public readonly static DynamicProperty SalesManIDProperty;
   public readonly static DynamicProperty SalesManID_IdProperty;
   public readonly static DynamicProperty SettleIDProperty;
   public readonly static DynamicProperty SettleID_IdProperty;
   public readonly static DynamicProperty StockerGroupIDProperty;
   public readonly static DynamicProperty StockerGroupID_IdProperty;
   public readonly static DynamicProperty StockerIDProperty;
   public readonly static DynamicProperty StockerID_IdProperty;
   public readonly static DynamicProperty StockOrgIdProperty;
   public readonly static DynamicProperty StockOrgId_IdProperty;

			/// <summary>
			/// Wraps obj with no form model; every accessor below then works on the base's
			/// DataEntity.
			/// </summary>
			public SAL_OUTSTOCK(DynamicObject obj) : base(obj) {}
      /// <summary>
      /// Wraps an entity that belongs to a form model; this.Model is what the two list properties
      /// hand to the collection views they create.
      /// </summary>
      public SAL_OUTSTOCK(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) {}
      /// <summary>
      /// Lets a DynamicObject be assigned or cast directly to SAL_OUTSTOCK, using the constructor
      /// that takes no model.
      /// </summary>
      public static implicit operator SAL_OUTSTOCK(DynamicObject obj)
      {
       // A null entity maps to a null wrapper rather than a wrapper around nothing, so code
       // receiving a missing record can test for null.
       if (obj != null)
       {
        // Each conversion builds a fresh wrapper, so two conversions of the same entity do not
        // share cached list views.
        return new SAL_OUTSTOCK(obj);
       }
       return null;
      }
		/// <summary>
		/// 审核日期
		/// </summary>
		public DateTime? ApproveDate {
   // A null stored value comes back as a null DateTime?, because casting null to a nullable type
   // succeeds.
   get {
    return (DateTime?)ApproveDateProperty.GetValue(this.DataEntity);
   }
   set {
    // Passes the descriptor, the key "FApproveDate", the entity and the value to the inherited
    // SetValue, which decides how the change is applied. Every setter in this class follows this
    // form with its own key.
    this.SetValue(ApproveDateProperty, "FApproveDate", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 审核人
		/// </summary>
		public SAL_OUTSTOCK.User ApproverID {
   get {
    // Returns the referenced user as a nested wrapper. There is no setter, so the approver is
    // changed through ApproverID_Id.
    return (SAL_OUTSTOCK.User)((DynamicObject)ApproverIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 审核人
		/// </summary>
		public long ApproverID_Id {
   get {
    // Unboxing to long throws NullReferenceException on a null value, and InvalidCastException on
    // a value boxed as another type such as int. The stored key must therefore be a boxed long.
    return (long)ApproverID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    // The key string is a literal, so renaming the property leaves the key it writes unchanged.
    this.SetValue(ApproverID_IdProperty, "FApproverID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 编号
		/// </summary>
		public string BillNo {
   get {
    // Casting to string lets null through, so an unset number reads as null instead of throwing; a
    // non-string value would throw InvalidCastException.
    return (string)BillNoProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(BillNoProperty, "FBillNo", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 单据类型
		/// </summary>
		public string BillTypeID {
   get {
    // BillTypeID is held as a string rather than a long key, and it has no object getter paired
    // with it.
    return (string)BillTypeIDProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(BillTypeIDProperty, "FBillTypeID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 作废日期
		/// </summary>
		public DateTime? CancelDate {
   get {
    return (DateTime?)CancelDateProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CancelDateProperty, "FCancelDate", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 作废人
		/// </summary>
		public SAL_OUTSTOCK.User CancellerID {
   get {
    // Reads the cancelling user; changing it goes through CancellerID_Id.
    return (SAL_OUTSTOCK.User)((DynamicObject)CancellerIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 作废人
		/// </summary>
		public long CancellerID_Id {
   get {
    // Same unboxing rule as the other _Id getters: the stored value must be a non-null boxed long.
    return (long)CancellerID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CancellerID_IdProperty, "FCancellerID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 作废状态
		/// </summary>
		public string CancelStatus {
   get {
    // CancelStatus is kept as a string code, and nothing in this class checks or maps its values.
    return (string)CancelStatusProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CancelStatusProperty, "FCancelStatus", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 运输号
		/// </summary>
		public string CarriageNO {
   get {
    return (string)CarriageNOProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CarriageNOProperty, "FCarriageNO", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 承运商
		/// </summary>
		public SAL_OUTSTOCK.Supplier CarrierID {
   get {
    // The carrier comes back as a Supplier wrapper, a different nested type from the
    // BD_CUSTCONTACTION used for payer and receiver.
    return (SAL_OUTSTOCK.Supplier)((DynamicObject)CarrierIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 承运商
		/// </summary>
		public long CarrierID_Id {
   get {
    return (long)CarrierID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CarrierID_IdProperty, "FCarrierID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 客户
		/// </summary>
		public SAL_OUTSTOCK.BD_CUSTOMER CustomerID {
   get {
    // Returns the customer as a BD_CUSTOMER wrapper; the customer is set through CustomerID_Id.
    return (SAL_OUTSTOCK.BD_CUSTOMER)((DynamicObject)CustomerIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 客户
		/// </summary>
		public long CustomerID_Id {
   get {
    // Throws if the customer key is null or is not boxed as a long.
    return (long)CustomerID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(CustomerID_IdProperty, "FCustomerID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 日期
		/// </summary>
		public DateTime? Date {
   get {
    return (DateTime?)DateProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(DateProperty, "FDate", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 送货部门
		/// </summary>
		public SAL_OUTSTOCK.Department DeliveryDeptID {
   get {
    // DeliveryDeptID and SaleDeptID both return Department wrappers but use separate descriptors
    // and keys.
    return (SAL_OUTSTOCK.Department)((DynamicObject)DeliveryDeptIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 送货部门
		/// </summary>
		public long DeliveryDeptID_Id {
   get {
    return (long)DeliveryDeptID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(DeliveryDeptID_IdProperty, "FDeliveryDeptID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 状态
		/// </summary>
		public string DocumentStatus {
   get {
    // DocumentStatus is a plain string, and this class places no limit on which status values can
    // be written.
    return (string)DocumentStatusProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(DocumentStatusProperty, "FDocumentStatus", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 创建日期
		/// </summary>
		public DateTime? FCreateDate {
   get {
    return (DateTime?)FCreateDateProperty.GetValue(this.DataEntity);
   }
   set {
    // FCreateDate, FCreatorId, FModifierId and FModifyDate keep their F prefix in the property
    // name, so each name matches the key it writes.
    this.SetValue(FCreateDateProperty, "FCreateDate", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 创建人
		/// </summary>
		public SAL_OUTSTOCK.User FCreatorId {
   get {
    return (SAL_OUTSTOCK.User)((DynamicObject)FCreatorIdProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 创建人
		/// </summary>
		public long FCreatorId_Id {
   get {
    return (long)FCreatorId_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(FCreatorId_IdProperty, "FCreatorId", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 最后修改人
		/// </summary>
		public SAL_OUTSTOCK.User FModifierId {
   get {
    return (SAL_OUTSTOCK.User)((DynamicObject)FModifierIdProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 最后修改人
		/// </summary>
		public long FModifierId_Id {
   get {
    return (long)FModifierId_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(FModifierId_IdProperty, "FModifierId", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 最后修改时间
		/// </summary>
		public DateTime? FModifyDate {
   get {
    return (DateTime?)FModifyDateProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(FModifyDateProperty, "FModifyDate", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 收货地址
		/// </summary>
		public string HeadLocAddress {
   get {
    return (string)HeadLocAddressProperty.GetValue(this.DataEntity);
   }
   set {
    // HeadLocAddress is stored separately from HEADLOCID, and setting one here does not change the
    // other.
    this.SetValue(HeadLocAddressProperty, "FHeadLocAddress", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 物流联系人
		/// </summary>
		public SAL_OUTSTOCK.BD_CUSTCONTACTION HEADLOCID {
   get {
    // HEADLOCID returns a BD_CUSTCONTACTION wrapper, the same nested type used by PayerID,
    // ReceiverID and SettleID.
    return (SAL_OUTSTOCK.BD_CUSTCONTACTION)((DynamicObject)HEADLOCIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 物流联系人
		/// </summary>
		public long HEADLOCID_Id {
   get {
    return (long)HEADLOCID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    // The key is "FHeadLocId", cased differently from the property name HEADLOCID_Id, so it cannot
    // be derived from that name.
    this.SetValue(HEADLOCID_IdProperty, "FHeadLocId", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 备注
		/// </summary>
		public string Note {
   get {
    return (string)NoteProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(NoteProperty, "FNote", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 货主
		/// </summary>
		public SAL_OUTSTOCK.Item OwnerIdHead {
   get {
    // OwnerIdHead returns an Item wrapper. The string OwnerTypeIdHead goes with it but is set on
    // its own.
    return (SAL_OUTSTOCK.Item)((DynamicObject)OwnerIdHeadProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 货主
		/// </summary>
		public long OwnerIdHead_Id {
   get {
    return (long)OwnerIdHead_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(OwnerIdHead_IdProperty, "FOwnerIdHead", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 货主类型
		/// </summary>
		public string OwnerTypeIdHead {
   get {
    return (string)OwnerTypeIdHeadProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(OwnerTypeIdHeadProperty, "FOwnerTypeIdHead", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 付款方
		/// </summary>
		public SAL_OUTSTOCK.BD_CUSTCONTACTION PayerID {
   get {
    return (SAL_OUTSTOCK.BD_CUSTCONTACTION)((DynamicObject)PayerIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 付款方
		/// </summary>
		public long PayerID_Id {
   get {
    // Same unboxing rule: a null or non-long stored payer key makes this getter throw.
    return (long)PayerID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(PayerID_IdProperty, "FPayerID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 收货方
		/// </summary>
		public SAL_OUTSTOCK.BD_CUSTCONTACTION ReceiverID {
   get {
    return (SAL_OUTSTOCK.BD_CUSTCONTACTION)((DynamicObject)ReceiverIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 收货方
		/// </summary>
		public long ReceiverID_Id {
   get {
    return (long)ReceiverID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(ReceiverID_IdProperty, "FReceiverID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 物料明细行
		/// </summary>
		public DynamicObjectViewCollection<SAL_OUTSTOCK.SAL_OUTSTOCKENTRY> SAL_OUTSTOCKENTRYList {
   get {
    // Built once on first read and kept in the field. The view gets this.Model, the entry key
    // "FEntity" and the child collection taken from DataEntity at that moment. Later reads return
    // the same view, even if the entity's collection object is replaced afterwards. A stored value
    // of another type makes the cast throw.
    _SAL_OUTSTOCKENTRYList = _SAL_OUTSTOCKENTRYList ?? new DynamicObjectViewCollection4Model<SAL_OUTSTOCK.SAL_OUTSTOCKENTRY>(this.Model, "FEntity", (DynamicObjectCollection)SAL_OUTSTOCKENTRYListProperty.GetValue(this.DataEntity));
    return _SAL_OUTSTOCKENTRYList;
   }
  }
		
		/// <summary>
		/// 收款协议（已启用）
		/// </summary>
		public DynamicObjectViewCollection<SAL_OUTSTOCK.SAL_OUTSTOCKFIN> SAL_OUTSTOCKFINList {
   get {
    // Same lazy, cached pattern as SAL_OUTSTOCKENTRYList, but the view is keyed "SubHeadEntity"
    // and built over the SAL_OUTSTOCKFINListProperty collection.
    _SAL_OUTSTOCKFINList = _SAL_OUTSTOCKFINList ?? new DynamicObjectViewCollection4Model<SAL_OUTSTOCK.SAL_OUTSTOCKFIN>(this.Model, "SubHeadEntity", (DynamicObjectCollection)SAL_OUTSTOCKFINListProperty.GetValue(this.DataEntity));
    return _SAL_OUTSTOCKFINList;
   }
  }
		
		/// <summary>
		/// 销售部门
		/// </summary>
		public SAL_OUTSTOCK.Department SaleDeptID {
   get {
    return (SAL_OUTSTOCK.Department)((DynamicObject)SaleDeptIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 销售部门
		/// </summary>
		public long SaleDeptID_Id {
   get {
    return (long)SaleDeptID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(SaleDeptID_IdProperty, "FSaleDeptID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 销售组织
		/// </summary>
		public SAL_OUTSTOCK.Organization SaleOrgId {
   get {
    // SaleOrgId and StockOrgId both return Organization wrappers but are separate references with
    // separate keys.
    return (SAL_OUTSTOCK.Organization)((DynamicObject)SaleOrgIdProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 销售组织
		/// </summary>
		public long SaleOrgId_Id {
   get {
    return (long)SaleOrgId_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(SaleOrgId_IdProperty, "FSaleOrgId", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 销售组
		/// </summary>
		public SAL_OUTSTOCK.V_BD_OPERATORGROUP SalesGroupID {
   get {
    // SalesGroupID and StockerGroupID share the V_BD_OPERATORGROUP wrapper type but read different
    // descriptors.
    return (SAL_OUTSTOCK.V_BD_OPERATORGROUP)((DynamicObject)SalesGroupIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 销售组
		/// </summary>
		public long SalesGroupID_Id {
   get {
    return (long)SalesGroupID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(SalesGroupID_IdProperty, "FSalesGroupID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 销售员
		/// </summary>
		public SAL_OUTSTOCK.V_BD_SALESMAN SalesManID {
   get {
    // SalesManID returns a V_BD_SALESMAN wrapper and is set through SalesManID_Id.
    return (SAL_OUTSTOCK.V_BD_SALESMAN)((DynamicObject)SalesManIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 销售员
		/// </summary>
		public long SalesManID_Id {
   get {
    return (long)SalesManID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(SalesManID_IdProperty, "FSalesManID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 结算者
		/// </summary>
		public SAL_OUTSTOCK.BD_CUSTCONTACTION SettleID {
   get {
    // SettleID, like PayerID and ReceiverID, is a BD_CUSTCONTACTION reference with its own
    // descriptor and key.
    return (SAL_OUTSTOCK.BD_CUSTCONTACTION)((DynamicObject)SettleIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 结算者
		/// </summary>
		public long SettleID_Id {
   get {
    return (long)SettleID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(SettleID_IdProperty, "FSettleID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 发货组
		/// </summary>
		public SAL_OUTSTOCK.V_BD_OPERATORGROUP StockerGroupID {
   get {
    return (SAL_OUTSTOCK.V_BD_OPERATORGROUP)((DynamicObject)StockerGroupIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 发货组
		/// </summary>
		public long StockerGroupID_Id {
   get {
    return (long)StockerGroupID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(StockerGroupID_IdProperty, "FStockerGroupID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 发货人
		/// </summary>
		public SAL_OUTSTOCK.V_BD_WAREHOUSEWORKERS StockerID {
   get {
    // StockerID returns a V_BD_WAREHOUSEWORKERS wrapper; change it through StockerID_Id.
    return (SAL_OUTSTOCK.V_BD_WAREHOUSEWORKERS)((DynamicObject)StockerIDProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 发货人
		/// </summary>
		public long StockerID_Id {
   get {
    return (long)StockerID_IdProperty.GetValue(this.DataEntity);
   }
   set {
    this.SetValue(StockerID_IdProperty, "FStockerID", this.DataEntity, value);
   }
  }
		
		/// <summary>
		/// 发货组织
		/// </summary>
		public SAL_OUTSTOCK.Organization StockOrgId {
   get {
    return (SAL_OUTSTOCK.Organization)((DynamicObject)StockOrgIdProperty.GetValue(this.DataEntity));
   }
  }
		
		/// <summary>
		/// 发货组织
		/// </summary>
		public long StockOrgId_Id {
   get {
    // Like the other _Id getters, this unboxes straight to long and throws on a null value.
    return (long)StockOrgId_IdProperty.GetValue(this.DataEntity);
   }
   set {
    // Writes the key under "FStockOrgId" through the same SetValue call used by every other
    // setter.
    this.SetValue(StockOrgId_IdProperty, "FStockOrgId", this.DataEntity, value);
   }
  }
	}
}
