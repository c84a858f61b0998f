/*
 * Wraps one entry row of the outer SAL_DELIVERYNOTICE, held as a Kingdee DynamicObject, in a typed
 * view whose properties read and write that row's fields. Each field has a static DynamicProperty
 * descriptor, resolved from a lambda naming the property. The matching instance property calls
 * that descriptor with this view's DataEntity. Most scalar setters go through the base SetValue
 * with a literal field key, while reference setters and a few others write straight into the
 * descriptor. Base-data links come back as typed views over the linked DynamicObject, usually
 * paired with an _Id property holding the key. The three child collections are wrapped on first
 * read and cached per wrapper instance.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using System;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE : IdView
    {
		/// 发货通知单分录
		public partial class SAL_DELIVERYNOTICEENTRY : IdView
		{
			/// <summary>
			/// Builds the view from a bare row object with no form model passed in; the two
			/// collection properties that hand Model to their wrappers get whatever the base holds
			/// in that case.
			/// </summary>
			public SAL_DELIVERYNOTICEENTRY(DynamicObject obj) : base(obj) { }
			/// 扩展
			public SAL_DELIVERYNOTICEENTRY(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity){}
			/// <summary>
			/// Lets a DynamicObject row be assigned straight to this type, e.g.
			/// SAL_DELIVERYNOTICEENTRY e = row;. Each conversion builds a fresh wrapper, so
			/// converting the same row twice gives two views, each with its own lazily cached child
			/// collections.
			/// </summary>
			public static implicit operator SAL_DELIVERYNOTICEENTRY(DynamicObject obj)
			{			
				// A null row maps to a null view rather than to a view wrapping null, so callers
				// can test the converted result for null.
				if (obj == null)
				   return null;
				return new SAL_DELIVERYNOTICEENTRY(obj);
			}
			/// <summary>
			/// Resolved once per type, at static initialization, from the lambda naming AllAmount;
			/// the descriptor is shared by every instance, and each accessor passes its own
			/// DataEntity to it. Every *Property field in this class follows the same pattern.
			/// </summary>
			public static readonly DynamicProperty AllAmountProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.AllAmount);
			/// 价税合计
			public decimal AllAmount {
				get
				{
					// The direct cast unboxes, so it succeeds only when the stored object is
					// exactly a boxed decimal: a boxed double or int throws InvalidCastException,
					// and a null value throws NullReferenceException instead of reading as 0.
					return (decimal)(AllAmountProperty.GetValue(this.DataEntity));
				}
				set
				{
					// The setter hands both the descriptor and the literal key "FAllAmount" to the
					// base SetValue; the key is a plain string, so renaming the C# property leaves
					// it unchanged.
					this.SetValue(AllAmountProperty,"FAllAmount",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty AllAmount_LCProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.AllAmount_LC);
			/// 含税本位币
			public decimal AllAmount_LC {
				get
				{
					// Same unboxing rule as AllAmount: the stored value must be a boxed decimal,
					// and null throws rather than giving 0.
					return (decimal)(AllAmount_LCProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(AllAmount_LCProperty,"FAllAmount_LC",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty AmountProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Amount);
			/// 金额
			public decimal Amount {
				get
				{
					return (decimal)(AmountProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(AmountProperty,"FAmount",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty Amount_LCProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Amount_LC);
			/// 不含税本位币
			public decimal Amount_LC {
				get
				{
					return (decimal)(Amount_LCProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(Amount_LCProperty,"FAmount_LC",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty AuxpropIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.AuxpropID);
			/// 辅助属性
			public BD_FLEXSITEMDETAILV AuxpropID {
				get
				{
					// The intermediate (DynamicObject) cast is needed because C# cannot apply a
					// user-defined conversion from object; it throws InvalidCastException if the
					// stored value is some other type, while null passes on to
					// BD_FLEXSITEMDETAILV's conversion.
					return (BD_FLEXSITEMDETAILV)(DynamicObject)(AuxpropIDProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Unwraps the given view to its underlying DynamicObject and stores that
					// object in the row; null clears the link. This writes straight to the
					// descriptor with no field key, and this setter does not touch AuxpropID_Id.
					AuxpropIDProperty.SetValue(this.DataEntity, value==null ? null : ((DynamicObjectView)value).DataEntity);
				}
			}
			public static readonly DynamicProperty AuxpropID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.AuxpropID_Id);
			/// 辅助属性ID
			public long AuxpropID_Id {
				get
				{
					// Unboxing to long needs a boxed Int64; a key stored as Int32 would throw
					// InvalidCastException here, unlike the Convert.ToInt64 getters further down.
					return (long)(AuxpropID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(AuxpropID_IdProperty,"FAuxpropID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BACKUPSTOCKIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BACKUPSTOCKID);
			/// 备货仓库
			public BD_Stock BACKUPSTOCKID {
				get
				{
					// Get-only: in this class the backup stock link can be changed only through
					// BACKUPSTOCKID_Id, whereas AuxpropID and the two location references also
					// accept a view.
					return (BD_Stock)(DynamicObject)(BACKUPSTOCKIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty BACKUPSTOCKID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BACKUPSTOCKID_Id);
			/// 备货仓库ID
			public long BACKUPSTOCKID_Id {
				get
				{
					return (long)(BACKUPSTOCKID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					// The only setter for the backup stock link in this class; it passes the key
					// "FBACKUPSTOCKID" to the base SetValue.
					this.SetValue(BACKUPSTOCKID_IdProperty,"FBACKUPSTOCKID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BACKUPSTOCKLOCIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BACKUPSTOCKLOCID);
			/// 备货库位
			public BD_FLEXVALUESDETAIL BACKUPSTOCKLOCID {
				get
				{
					return (BD_FLEXVALUESDETAIL)(DynamicObject)(BACKUPSTOCKLOCIDProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Same unwrap-and-store as AuxpropID: a null view clears the link, no field
					// key is passed, and BACKUPSTOCKLOCID_Id is not written by this setter.
					BACKUPSTOCKLOCIDProperty.SetValue(this.DataEntity, value==null ? null : ((DynamicObjectView)value).DataEntity);
				}
			}
			public static readonly DynamicProperty BACKUPSTOCKLOCID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BACKUPSTOCKLOCID_Id);
			/// 备货仓位ID
			public long BACKUPSTOCKLOCID_Id {
				get
				{
					return (long)(BACKUPSTOCKLOCID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BACKUPSTOCKLOCID_IdProperty,"FBACKUPSTOCKLOCID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BASETRANSFERQTYProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BASETRANSFERQTY);
			/// 基本转换数量
			public decimal BASETRANSFERQTY {
				get
				{
					// Plain decimal unboxing like the other quantities; a null here throws
					// NullReferenceException.
					return (decimal)(BASETRANSFERQTYProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BASETRANSFERQTYProperty,"FBASETRANSFERQTY",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BaseUnitIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BaseUnitID);
			/// 基本单位
			public UNIT BaseUnitID {
				get
				{
					// Get-only, as are PriceUnitId and UnitID; the base unit is changed only
					// through BaseUnitID_Id.
					return (UNIT)(DynamicObject)(BaseUnitIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty BaseUnitID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BaseUnitID_Id);
			/// 基本单位ID
			public long BaseUnitID_Id {
				get
				{
					return (long)(BaseUnitID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Writes the base unit key under "FBaseUnitID"; BaseUnitID above reads the
					// linked object through its own descriptor.
					this.SetValue(BaseUnitID_IdProperty,"FBaseUnitID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BaseUnitQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BaseUnitQty);
			/// 基本单位数量
			public decimal BaseUnitQty {
				get
				{
					return (decimal)(BaseUnitQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BaseUnitQtyProperty,"FBaseUnitQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BefDisAllAmtProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BefDisAllAmt);
			/// 折前价税合计
			public decimal BefDisAllAmt {
				get
				{
					return (decimal)(BefDisAllAmtProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BefDisAllAmtProperty,"FBefDisAllAmt",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BefDisAmtProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BefDisAmt);
			/// 折前不含税金额
			public decimal BefDisAmt {
				get
				{
					return (decimal)(BefDisAmtProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BefDisAmtProperty,"FBefDisAmt",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty BomIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BomID);
			/// BOM版本
			public ENG_BOM BomID {
				get
				{
					// Get-only; set BomID_Id to change the BOM link.
					return (ENG_BOM)(DynamicObject)(BomIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty BomID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.BomID_Id);
			/// BOM版本ID
			public long BomID_Id {
				get
				{
					return (long)(BomID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(BomID_IdProperty,"FBomID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty CarryLeadTimeProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.CarryLeadTime);
			/// 发货天数
			public long CarryLeadTime {
				get
				{
					// Held as a whole number and unboxed to long, so a value boxed as Int32 would
					// throw InvalidCastException.
					return (long)(CarryLeadTimeProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(CarryLeadTimeProperty,"FCarryLeadTime",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty CLOSESTATUSProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.CLOSESTATUS);
			/// 关闭状态
			public string CLOSESTATUS {
				get
				{
					// A null stored value reads as null, since casting a null object to string
					// does not throw; a stored non-string throws InvalidCastException.
					return (string)(CLOSESTATUSProperty.GetValue(this.DataEntity));
				}
				set
				{
					// The key passed is "FCLOSESTATUS_MX", which differs from the property name;
					// keys are literals, so look them up in these setters rather than deriving
					// them from property names.
					this.SetValue(CLOSESTATUSProperty,"FCLOSESTATUS_MX",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty CustMatIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.CustMatID);
			/// 客户物料
			public SAL_CUSTMATERIAL CustMatID {
				get
				{
					// Get-only like the other base-data links; CustMatID_Id is the writable side.
					return (SAL_CUSTMATERIAL)(DynamicObject)(CustMatIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty CustMatID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.CustMatID_Id);
			/// 客户物料ID
			public long CustMatID_Id {
				get
				{
					return (long)(CustMatID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(CustMatID_IdProperty,"FCustMatID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty DeliveryDateProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.DeliveryDate);
			/// 发货日期
			public DateTime? DeliveryDate {
				get
				{
					// Casting to DateTime? turns a stored null into null instead of throwing, so a
					// row with no date reads as null; a stored value of any type other than
					// DateTime still throws InvalidCastException.
					return (DateTime?)(DeliveryDateProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(DeliveryDateProperty,"FDeliveryDate",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty DeliveryLAddressProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.DeliveryLAddress);
			/// 交货地点
			public string DeliveryLAddress {
				get
				{
					// DeliveryLAddress is a separate string field from the DeliveryLoc link below;
					// the two have their own descriptors and keys.
					return (string)(DeliveryLAddressProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(DeliveryLAddressProperty,"FDeliveryLAddress",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty DeliveryLocProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.DeliveryLoc);
			/// 交货地点选项
			public BD_CUSTCONTACTION DeliveryLoc {
				get
				{
					// Get-only; the linked contact is changed only through DeliveryLoc_Id.
					return (BD_CUSTCONTACTION)(DynamicObject)(DeliveryLocProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty DeliveryLoc_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.DeliveryLoc_Id);
			/// 交货地点选项ID
			public long DeliveryLoc_Id {
				get
				{
					return (long)(DeliveryLoc_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(DeliveryLoc_IdProperty,"FDeliveryLoc",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty DiscountProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Discount);
			/// 折扣额
			public decimal Discount {
				get
				{
					return (decimal)(DiscountProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(DiscountProperty,"FDiscount",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty Discount_DetailListProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Discount_DetailList);
			/// <summary>
			/// Per-instance cache for the wrapper built on the first read of Discount_DetailList;
			/// it starts null and is assigned once.
			/// </summary>
			private DynamicObjectViewCollection<FDiscount_Detail> _Discount_DetailList;
			/// 多种折扣方式
			public DynamicObjectViewCollection<FDiscount_Detail> Discount_DetailList {
				get
				{
					// The first read wraps the DynamicObjectCollection held in the row at that
					// moment; later reads return the cached wrapper, which stays bound to that
					// same collection object. Unlike the other two collections, no Model or entity
					// key is passed to this wrapper.
					_Discount_DetailList = (_Discount_DetailList == null)? new DynamicObjectViewCollection4Model<FDiscount_Detail>((DynamicObjectCollection)Discount_DetailListProperty.GetValue(this.DataEntity)) : _Discount_DetailList;
					return _Discount_DetailList;
				}
			}
			public static readonly DynamicProperty DiscountRateProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.DiscountRate);
			/// 折扣率%
			public decimal DiscountRate {
				get
				{
					return (decimal)(DiscountRateProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(DiscountRateProperty,"FDiscountRate",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty FBaseActualQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FBaseActualQty);
			/// 基本实收数量
			public decimal FBaseActualQty {
				get
				{
					return (decimal)(FBaseActualQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					// The key is the upper-case "FBASEACTUALQTY" while the property is
					// FBaseActualQty; the literal is used as written.
					this.SetValue(FBaseActualQtyProperty,"FBASEACTUALQTY",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty FBASEJOINOUTQTYProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FBASEJOINOUTQTY);
			/// 基本关联出库数量
			public decimal FBASEJOINOUTQTY {
				get
				{
					return (decimal)(FBASEJOINOUTQTYProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(FBASEJOINOUTQTYProperty,"FBASEJOINOUTQTY",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty FBASESUMOUTQTYProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FBASESUMOUTQTY);
			/// 基本累计出库数量
			public decimal FBASESUMOUTQTY {
				get
				{
					return (decimal)(FBASESUMOUTQTYProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(FBASESUMOUTQTYProperty,"FBASESUMOUTQTY",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty FEntity_LinkListProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FEntity_LinkList);
			private DynamicObjectViewCollection<FEntity_Link> _FEntity_LinkList;
			/// FEntity_Link
			public DynamicObjectViewCollection<FEntity_Link> FEntity_LinkList {
				get
				{
					// Built like the discount list but with Model and the key "FEntity_Link"
					// passed to the wrapper; cached after the first read in the same way, so each
					// view instance keeps one wrapper.
					_FEntity_LinkList = (_FEntity_LinkList == null)? new DynamicObjectViewCollection4Model<FEntity_Link>(Model, "FEntity_Link", (DynamicObjectCollection)FEntity_LinkListProperty.GetValue(this.DataEntity)) : _FEntity_LinkList;
					return _FEntity_LinkList;
				}
			}
			public static readonly DynamicProperty FEXPIRYDATEProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FEXPIRYDATE);
			/// 有效期至
			public DateTime? FEXPIRYDATE {
				get
				{
					return (DateTime?)(FEXPIRYDATEProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(FEXPIRYDATEProperty,"FEXPIRYDATE",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty FEXPPERIODProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.FEXPPERIOD);
			/// 保质期（天）
			public long FEXPPERIOD {
				get
				{
					return (long)(FEXPPERIODProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(FEXPPERIODProperty,"FEXPPERIOD",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty IsFreeProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.IsFree);
			/// 赠品
			public bool IsFree {
				get
				{
					// Unboxes to bool, so a null stored flag throws NullReferenceException instead
					// of reading as false.
					return (bool)(IsFreeProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(IsFreeProperty,"FIsFree",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty JoinOutQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.JoinOutQty);
			/// 关联出库数量
			public decimal JoinOutQty {
				get
				{
					return (decimal)(JoinOutQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(JoinOutQtyProperty,"FJoinOutQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty LimitDownPriceProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.LimitDownPrice);
			/// 限价
			public decimal LimitDownPrice {
				get
				{
					return (decimal)(LimitDownPriceProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(LimitDownPriceProperty,"FLimitDownPrice",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty LotProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Lot);
			/// 批号
			public BD_LOTMASTER Lot {
				get
				{
					// Get-only; the lot is written through Lot_Id, and its text separately through
					// Lot_Text.
					return (BD_LOTMASTER)(DynamicObject)(LotProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty Lot_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Lot_Id);
			/// 批号ID
			public long Lot_Id {
				get
				{
					return (long)(Lot_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(Lot_IdProperty,"FLot",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty Lot_TextProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Lot_Text);
			/// 批号文本
			public string Lot_Text {
				get
				{
					return (string)(Lot_TextProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Writes straight to the descriptor without a field key, so the base SetValue
					// used by Lot_Id's setter is bypassed for the lot text.
					Lot_TextProperty.SetValue(this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty MaterialIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.MaterialID);
			/// 物料名称
			public MATERIAL MaterialID {
				get
				{
					// Get-only; set MaterialID_Id to change the material link.
					return (MATERIAL)(DynamicObject)(MaterialIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty MaterialID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.MaterialID_Id);
			/// 物料名称ID
			public long MaterialID_Id {
				get
				{
					return (long)(MaterialID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(MaterialID_IdProperty,"FMaterialID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty NoteEntryProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.NoteEntry);
			/// 备注
			public string NoteEntry {
				get
				{
					return (string)(NoteEntryProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(NoteEntryProperty,"FNoteEntry",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty OrderNoProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.OrderNo);
			/// 订单编号
			public string OrderNo {
				get
				{
					return (string)(OrderNoProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(OrderNoProperty,"FOrderNo",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty OrderSeqProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.OrderSeq);
			/// 订单行号
			public string OrderSeq {
				get
				{
					return (string)(OrderSeqProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(OrderSeqProperty,"FOrderSeq",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty OutContROLProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.OutContROL);
			/// 完工产品出库控制
			public bool OutContROL {
				get
				{
					// Same bool unboxing as IsFree; a null flag throws.
					return (bool)(OutContROLProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(OutContROLProperty,"FOutContROL",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty OutMaxQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.OutMaxQty);
			/// 上限比例
			public decimal OutMaxQty {
				// OutMaxQty and OutMinQty are plain decimals read and written independently; no
				// check here relates one to the other or to Qty.
				get
				{
					return (decimal)(OutMaxQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(OutMaxQtyProperty,"FOutMaxQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty OutMinQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.OutMinQty);
			/// 下限比例
			public decimal OutMinQty {
				get
				{
					return (decimal)(OutMinQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(OutMinQtyProperty,"FOutMinQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PlanDeliveryDateProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PlanDeliveryDate);
			/// 计划交货日期
			public DateTime? PlanDeliveryDate {
				get
				{
					return (DateTime?)(PlanDeliveryDateProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PlanDeliveryDateProperty,"FPlanDeliveryDate",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PriceProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Price);
			/// 不含税单价
			public decimal Price {
				get
				{
					return (decimal)(PriceProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PriceProperty,"FPrice",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PriceCoefficientProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PriceCoefficient);
			/// 换算系数
			public decimal PriceCoefficient {
				get
				{
					return (decimal)(PriceCoefficientProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PriceCoefficientProperty,"FPriceCoefficient",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PriceUnitIdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PriceUnitId);
			/// 计价单位
			public UNIT PriceUnitId {
				get
				{
					// Get-only; the pricing unit is changed only through PriceUnitId_Id.
					return (UNIT)(DynamicObject)(PriceUnitIdProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty PriceUnitId_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PriceUnitId_Id);
			/// 计价单位ID
			public long PriceUnitId_Id {
				get
				{
					return (long)(PriceUnitId_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PriceUnitId_IdProperty,"FPriceUnitId",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PriceUnitQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PriceUnitQty);
			/// 计价数量
			public decimal PriceUnitQty {
				get
				{
					return (decimal)(PriceUnitQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PriceUnitQtyProperty,"FPriceUnitQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty PRODUCEDATEProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.PRODUCEDATE);
			/// 生产日期
			public DateTime? PRODUCEDATE {
				get
				{
					return (DateTime?)(PRODUCEDATEProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(PRODUCEDATEProperty,"FPRODUCEDATE",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty QtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Qty);
			/// 发货数量
			public decimal Qty {
				get
				{
					// Qty, BaseUnitQty and PriceUnitQty are separate stored fields; nothing in
					// this class converts between them.
					return (decimal)(QtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(QtyProperty,"FQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty RemainOutQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.RemainOutQty);
			/// 剩余出库数量
			public decimal RemainOutQty {
				get
				{
					return (decimal)(RemainOutQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(RemainOutQtyProperty,"FRemainOutQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty SAL_DELIVERYNOTICEENTRYTAXListProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.SAL_DELIVERYNOTICEENTRYTAXList);
			private DynamicObjectViewCollection<SAL_DELIVERYNOTICEENTRYTAX> _SAL_DELIVERYNOTICEENTRYTAXList;
			/// 多税率明细
			public DynamicObjectViewCollection<SAL_DELIVERYNOTICEENTRYTAX> SAL_DELIVERYNOTICEENTRYTAXList {
				get
				{
					// Cached tax-detail wrapper, created on first read with Model and the key
					// "FTaxDetailSubEntity"; the key differs from the property name and is passed
					// as written.
					_SAL_DELIVERYNOTICEENTRYTAXList = (_SAL_DELIVERYNOTICEENTRYTAXList == null)? new DynamicObjectViewCollection4Model<SAL_DELIVERYNOTICEENTRYTAX>(Model, "FTaxDetailSubEntity", (DynamicObjectCollection)SAL_DELIVERYNOTICEENTRYTAXListProperty.GetValue(this.DataEntity)) : _SAL_DELIVERYNOTICEENTRYTAXList;
					return _SAL_DELIVERYNOTICEENTRYTAXList;
				}
			}
			public static readonly DynamicProperty SeqProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.Seq);
			/// 序号
			public int Seq {
				get
				{
					// Seq is the only int in this class; unboxing needs a boxed Int32, so a value
					// stored as long would throw InvalidCastException.
					return (int)(SeqProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Like Lot_Text, writes straight into the row without a field key, bypassing
					// the base SetValue.
					SeqProperty.SetValue(this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty SrcBillNoProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.SrcBillNo);
			/// 源单编号
			public string SrcBillNo {
				get
				{
					return (string)(SrcBillNoProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(SrcBillNoProperty,"FSrcBillNo",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty SrcTypeProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.SrcType);
			/// 源单类型
			public string SrcType {
				get
				{
					return (string)(SrcTypeProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(SrcTypeProperty,"FSrcType",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty StockIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockID);
			/// 发货仓库
			public BD_Stock StockID {
				get
				{
					// Get-only; StockID_Id is the writable side of the stock link.
					return (BD_Stock)(DynamicObject)(StockIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty StockID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockID_Id);
			/// 发货仓库ID
			public long StockID_Id {
				get
				{
					return (long)(StockID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(StockID_IdProperty,"FStockID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty StockLocIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockLocID);
			/// 发货仓位
			public BD_FLEXVALUESDETAIL StockLocID {
				get
				{
					return (BD_FLEXVALUESDETAIL)(DynamicObject)(StockLocIDProperty.GetValue(this.DataEntity));
				}
				set
				{
					// Same unwrap-and-store as the other location setter: null clears the link, no
					// key is passed, and StockLocID_Id is not written here.
					StockLocIDProperty.SetValue(this.DataEntity, value==null ? null : ((DynamicObjectView)value).DataEntity);
				}
			}
			public static readonly DynamicProperty StockLocID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockLocID_Id);
			/// 发货仓位ID
			public long StockLocID_Id {
				get
				{
					return (long)(StockLocID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(StockLocID_IdProperty,"FStockLocID",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty StockStatusIdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockStatusId);
			/// 库存状态
			public BD_StockStatus StockStatusId {
				get
				{
					return (BD_StockStatus)(DynamicObject)(StockStatusIdProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty StockStatusId_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.StockStatusId_Id);
			/// 库存状态ID
			public long StockStatusId_Id {
				get
				{
					// From here on the getters use Convert instead of unboxing: Convert.ToInt64
					// accepts any numeric box, e.g. a boxed int 5 gives 5L, and returns 0 for null
					// where (long) would throw.
					return Convert.ToInt64(StockStatusId_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(StockStatusId_IdProperty,"FStockStatusId",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty SumOutQtyProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.SumOutQty);
			/// 累计出库数量
			public decimal SumOutQty {
				get
				{
					// Convert.ToDecimal returns 0m for null and widens other numeric types, e.g. a
					// boxed double 12.5 becomes 12.5m; a string that is not a number throws
					// FormatException.
					return Convert.ToDecimal(SumOutQtyProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(SumOutQtyProperty,"FSumOutQty",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty SysPriceProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.SysPrice);
			/// 系统价
			public decimal SysPrice {
				get
				{
					return Convert.ToDecimal(SysPriceProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(SysPriceProperty,"FSysPrice",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxAmountProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxAmount);
			/// 税额
			public decimal TaxAmount {
				get
				{
					return Convert.ToDecimal(TaxAmountProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxAmountProperty,"FTaxAmount",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxAmount_LCProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxAmount_LC);
			/// 税额
			public decimal TaxAmount_LC {
				get
				{
					// Shares its label with TaxAmount but has its own descriptor and the key
					// "FTaxAmount_LC"; the two are stored separately.
					return Convert.ToDecimal(TaxAmount_LCProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxAmount_LCProperty,"FTaxAmount_LC",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxCombinationProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxCombination);
			/// 税码
			public BD_TAXMIX TaxCombination {
				get
				{
					// Get-only; the tax combination is changed only through TaxCombination_Id.
					return (BD_TAXMIX)(DynamicObject)(TaxCombinationProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty TaxCombination_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxCombination_Id);
			/// 税码ID
			public long TaxCombination_Id {
				get
				{
					// Convert-based, so a missing key reads as 0 rather than throwing.
					return Convert.ToInt64(TaxCombination_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxCombination_IdProperty,"FTaxCombination",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxNetPriceProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxNetPrice);
			/// 理论含税单价
			public decimal TaxNetPrice {
				get
				{
					return Convert.ToDecimal(TaxNetPriceProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxNetPriceProperty,"FTaxNetPrice",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxPriceProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxPrice);
			/// 含税单价
			public decimal TaxPrice {
				get
				{
					return Convert.ToDecimal(TaxPriceProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxPriceProperty,"FTaxPrice",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TaxRateProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TaxRate);
			/// 税率%
			public decimal TaxRate {
				get
				{
					// Read with Convert.ToDecimal like the prices above; a null rate reads as 0m.
					return Convert.ToDecimal(TaxRateProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TaxRateProperty,"FTaxRate",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty TRANSFERQTYProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.TRANSFERQTY);
			/// 库存转换数量
			public decimal TRANSFERQTY {
				get
				{
					return Convert.ToDecimal(TRANSFERQTYProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(TRANSFERQTYProperty,"FTRANSFERQTY",this.DataEntity,value);
				}
			}
			public static readonly DynamicProperty UnitIDProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.UnitID);
			/// 单位
			public UNIT UnitID {
				get
				{
					// Get-only; UnitID_Id below is the only member in this class that changes the
					// unit link.
					return (UNIT)(DynamicObject)(UnitIDProperty.GetValue(this.DataEntity));
				}
			}
			public static readonly DynamicProperty UnitID_IdProperty = RuntimeInfo.GetProperty<SAL_DELIVERYNOTICEENTRY>(p => p.UnitID_Id);
			/// 单位ID
			public long UnitID_Id {
				get
				{
					// Last of the Convert-based getters: null reads as 0 and any numeric box is
					// widened to long.
					return Convert.ToInt64(UnitID_IdProperty.GetValue(this.DataEntity));
				}
				set
				{
					this.SetValue(UnitID_IdProperty,"FUnitID",this.DataEntity,value);
				}
			}
		}
    }
}
