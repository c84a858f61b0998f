using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	///<Summary>
	///销售订单
	///</Summary>
	public partial class SaleOrder : IdView
	{
		#region ChildEntity_ClassDefine
		///<Summary>
		///销售订单明细
		///</Summary>
		public partial class SaleOrderEntry : IdView
		{
			#region Constructor
			/// <summary>
			/// This wraps a bare record with no form model. The collection properties that bind to
			/// the model then receive whatever Model the base leaves unset.
			/// </summary>
			public SaleOrderEntry(DynamicObject obj) : base(obj){}
			/// <summary>
			/// This wraps a record owned by a form model, so model-bound collections can route
			/// their edits through it.
			/// </summary>
			public SaleOrderEntry(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity){}
			// This is added to support conversion statement like :
			// var salOrderEntryView = saleOrder.SaleOrderEntryList.First(x=>x.MaterialId.Id == 11);
			public static implicit operator SaleOrderEntry(DynamicObject obj)
			{
				// Null converts to null rather than to a view over nothing. Every conversion wraps
				// the object in a new view, so two conversions of the same object give two
				// distinct views that share one underlying record.
				return obj == null ? null : new SaleOrderEntry(obj);
			}
			#endregion
			#region PropertyDefine
			/// <summary>
			/// Property handles are resolved once, when the type is first used, and are shared by
			/// every view. All entries must therefore come from the same metadata.
			/// </summary>
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty AllAmountProperty = R.FindProperty("FAllAmount");
#endif
			///<Summary>
			///价税合计
			///</Summary>
			public decimal AllAmount
			{
				// The boxed value is unboxed straight to decimal. A null or differently typed
				// value in the record throws instead of reading as zero. The other non-nullable
				// getters follow the same rule.
				get { return (decimal)AllAmountProperty.GetValue(DataEntity);}
				// Each setter passes the property together with its field key string. The key must
				// match the one used to resolve the property.
				set { SetValue(AllAmountProperty, "FAllAmount", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty AllAmount_LCProperty = R.FindProperty("FAllAmount_LC");
#endif
			///<Summary>
			///价税合计_LC
			///</Summary>
			public decimal AllAmount_LC
			{
				get { return (decimal)AllAmount_LCProperty.GetValue(DataEntity);}
				set { SetValue(AllAmount_LCProperty, "FAllAmount_LC", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty AmountProperty = R.FindProperty("FAmount");
#endif
			///<Summary>
			///折前金额
			///</Summary>
			public decimal Amount
			{
				get { return (decimal)AmountProperty.GetValue(DataEntity);}
				set { SetValue(AmountProperty, "FAmount", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty Amount_LCProperty = R.FindProperty("FAmount_LC");
#endif
			///<Summary>
			///折前金额_LC
			///</Summary>
			public decimal Amount_LC
			{
				get { return (decimal)Amount_LCProperty.GetValue(DataEntity);}
				set { SetValue(Amount_LCProperty, "FAmount_LC", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty AuxPropIdProperty = R.FindProperty("FAuxPropId");
#endif
			///<Summary>
			///辅助属性
			///</Summary>
			public BD_FLEXSITEMDETAILV AuxPropId
			{
				get { return (BD_FLEXSITEMDETAILV)(DynamicObject)AuxPropIdProperty.GetValue(DataEntity);}
				// This setter stores the referenced view's own record, or null to clear the field.
				// It calls the property directly and skips the keyed SetValue helper that the
				// plain-value setters use.
				set { AuxPropIdProperty.SetValue(DataEntity, value == null ? null : value.DataEntity);}
			}
			
			/// <summary>
			/// This uses the same key as AuxPropIdProperty but resolves the simple id column behind
			/// the reference. Setting the id and setting the object are two ways to change one
			/// field.
			/// </summary>
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty AuxPropId_IdProperty = R.FindSimpleProperty("FAuxPropId");
#endif
			public long AuxPropId_Id
			{
				get { return (long)AuxPropId_IdProperty.GetValue(DataEntity);}
				set { SetValue(AuxPropId_IdProperty, "FAuxPropId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseDeliJoinQtyProperty = R.FindProperty("FBaseDeliJoinQty");
#endif
			///<Summary>
			///累计关联数量
			///</Summary>
			public decimal BaseDeliJoinQty
			{
				get { return (decimal)BaseDeliJoinQtyProperty.GetValue(DataEntity);}
				// The joined and base quantities are independent fields. Setting one does not
				// change any other quantity.
				set { SetValue(BaseDeliJoinQtyProperty, "FBaseDeliJoinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseDeliQtyProperty = R.FindProperty("FBaseDeliQty");
#endif
			///<Summary>
			///基本单位发货数量
			///</Summary>
			public decimal BaseDeliQty
			{
				get { return (decimal)BaseDeliQtyProperty.GetValue(DataEntity);}
				set { SetValue(BaseDeliQtyProperty, "FBaseDeliQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseInvoiceJoinQtyProperty = R.FindProperty("FBaseInvoiceJoinQty");
#endif
			///<Summary>
			///关联已开票数
			///</Summary>
			public decimal BaseInvoiceJoinQty
			{
				get { return (decimal)BaseInvoiceJoinQtyProperty.GetValue(DataEntity);}
				set { SetValue(BaseInvoiceJoinQtyProperty, "FBaseInvoiceJoinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BasePurJoinQtyProperty = R.FindProperty("FBasePurJoinQty");
#endif
			///<Summary>
			///累计采购订单关联数量
			///</Summary>
			public decimal BasePurJoinQty
			{
				get { return (decimal)BasePurJoinQtyProperty.GetValue(DataEntity);}
				set { SetValue(BasePurJoinQtyProperty, "FBasePurJoinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BasePurOrderQtyProperty = R.FindProperty("FBasePurOrderQty");
#endif
			///<Summary>
			///基本单位采购订单数量
			///</Summary>
			public decimal BasePurOrderQty
			{
				get { return (decimal)BasePurOrderQtyProperty.GetValue(DataEntity);}
				set { SetValue(BasePurOrderQtyProperty, "FBasePurOrderQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BasePurReqQtyProperty = R.FindProperty("FBasePurReqQty");
#endif
			///<Summary>
			///基本单位采购申请数量
			///</Summary>
			public decimal BasePurReqQty
			{
				get { return (decimal)BasePurReqQtyProperty.GetValue(DataEntity);}
				set { SetValue(BasePurReqQtyProperty, "FBasePurReqQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseReturnQtyProperty = R.FindProperty("FBaseReturnQty");
#endif
			///<Summary>
			///基本单位退货数量
			///</Summary>
			public decimal BaseReturnQty
			{
				get { return (decimal)BaseReturnQtyProperty.GetValue(DataEntity);}
				set { SetValue(BaseReturnQtyProperty, "FBaseReturnQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseRNoticeQtyProperty = R.FindProperty("FBaseRNoticeQty");
#endif
			///<Summary>
			///基本单位退货通知单数量
			///</Summary>
			public decimal BaseRNoticeQty
			{
				get { return (decimal)BaseRNoticeQtyProperty.GetValue(DataEntity);}
				set { SetValue(BaseRNoticeQtyProperty, "FBaseRNoticeQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseStockOutQtyProperty = R.FindProperty("FBaseStockOutQty");
#endif
			///<Summary>
			///关联出库数量
			///</Summary>
			public decimal BaseStockOutQty
			{
				get { return (decimal)BaseStockOutQtyProperty.GetValue(DataEntity);}
				set { SetValue(BaseStockOutQtyProperty, "FBaseStockOutQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseUnitIdProperty = R.FindProperty("FBaseUnitId");
#endif
			///<Summary>
			///基本单位
			///</Summary>
			public UNIT BaseUnitId
			{
				// The reference is read-only on this view, so the base unit changes only through
				// BaseUnitId_Id.
				get { return (UNIT)(DynamicObject)BaseUnitIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseUnitId_IdProperty = R.FindSimpleProperty("FBaseUnitId");
#endif
			public long BaseUnitId_Id
			{
				get { return (long)BaseUnitId_IdProperty.GetValue(DataEntity);}
				set { SetValue(BaseUnitId_IdProperty, "FBaseUnitId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BaseUnitQtyProperty = R.FindProperty("FBaseUnitQty");
#endif
			///<Summary>
			///基本单位数量
			///</Summary>
			public decimal BaseUnitQty
			{
				get { return (decimal)BaseUnitQtyProperty.GetValue(DataEntity);}
				// The quantity in base units is stored apart from BaseUnitId_Id. Changing the unit
				// does not rescale this value.
				set { SetValue(BaseUnitQtyProperty, "FBaseUnitQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BefDisAllAmtProperty = R.FindProperty("FBefDisAllAmt");
#endif
			///<Summary>
			///折前价税合计
			///</Summary>
			public decimal BefDisAllAmt
			{
				get { return (decimal)BefDisAllAmtProperty.GetValue(DataEntity);}
				set { SetValue(BefDisAllAmtProperty, "FBefDisAllAmt", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BefDisAmtProperty = R.FindProperty("FBefDisAmt");
#endif
			///<Summary>
			///折前不含税金额
			///</Summary>
			public decimal BefDisAmt
			{
				get { return (decimal)BefDisAmtProperty.GetValue(DataEntity);}
				set { SetValue(BefDisAmtProperty, "FBefDisAmt", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BomIdProperty = R.FindProperty("FBomId");
#endif
			///<Summary>
			///Bom版本
			///</Summary>
			public ENG_BOM BomId
			{
				// The BOM reference is read-only, so change it through BomId_Id.
				get { return (ENG_BOM)(DynamicObject)BomIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty BomId_IdProperty = R.FindSimpleProperty("FBomId");
#endif
			public long BomId_Id
			{
				get { return (long)BomId_IdProperty.GetValue(DataEntity);}
				set { SetValue(BomId_IdProperty, "FBomId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty ChangeFlagProperty = R.FindProperty("FChangeFlag");
#endif
			///<Summary>
			///修订标记
			///</Summary>
			public string ChangeFlag
			{
				get { return (string)ChangeFlagProperty.GetValue(DataEntity);}
				set { SetValue(ChangeFlagProperty, "FChangeFlag", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliJoinQtyProperty = R.FindProperty("FDeliJoinQty");
#endif
			///<Summary>
			///累计销售发货关联数量
			///</Summary>
			public decimal DeliJoinQty
			{
				get { return (decimal)DeliJoinQtyProperty.GetValue(DataEntity);}
				set { SetValue(DeliJoinQtyProperty, "FDeliJoinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliQtyProperty = R.FindProperty("FDeliQty");
#endif
			///<Summary>
			///发货数量
			///</Summary>
			public decimal DeliQty
			{
				get { return (decimal)DeliQtyProperty.GetValue(DataEntity);}
				set { SetValue(DeliQtyProperty, "FDeliQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliveryControlProperty = R.FindProperty("FDeliveryControl");
#endif
			///<Summary>
			///发货管控
			///</Summary>
			public bool DeliveryControl
			{
				get { return (bool)DeliveryControlProperty.GetValue(DataEntity);}
				set { SetValue(DeliveryControlProperty, "FDeliveryControl", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliveryDateProperty = R.FindProperty("FDeliveryDate");
#endif
			///<Summary>
			///要货日期
			///</Summary>
			public DateTime? DeliveryDate
			{
				// This reads as nullable, so an unset date comes back as null rather than
				// throwing.
				get { return (DateTime?)DeliveryDateProperty.GetValue(DataEntity);}
				set { SetValue(DeliveryDateProperty, "FDeliveryDate", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliveryMaxQtyProperty = R.FindProperty("FDeliveryMaxQty");
#endif
			///<Summary>
			///允许发货超额
			///</Summary>
			public decimal DeliveryMaxQty
			{
				get { return (decimal)DeliveryMaxQtyProperty.GetValue(DataEntity);}
				// The delivery tolerances are stored as plain decimals, and no range is enforced
				// here.
				set { SetValue(DeliveryMaxQtyProperty, "FDeliveryMaxQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DeliveryMinQtyProperty = R.FindProperty("FDeliveryMinQty");
#endif
			///<Summary>
			///允许发货欠额
			///</Summary>
			public decimal DeliveryMinQty
			{
				get { return (decimal)DeliveryMinQtyProperty.GetValue(DataEntity);}
				set { SetValue(DeliveryMinQtyProperty, "FDeliveryMinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DiscountProperty = R.FindProperty("FDiscount");
#endif
			///<Summary>
			///折扣额
			///</Summary>
			public decimal Discount
			{
				get { return (decimal)DiscountProperty.GetValue(DataEntity);}
				// The discount amount, the rate and the pre-discount amounts are separate fields.
				// A setter changes only its own field.
				set { SetValue(DiscountProperty, "FDiscount", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty Discount_DetailListProperty = R.FindProperty("FDiscount_DetailList");
#endif
			
			private DynamicObjectViewCollection<FDiscount_Detail> _Discount_DetailList = null;
			///<Summary>
			///特殊折扣信息
			///</Summary>
			public DynamicObjectViewCollection<FDiscount_Detail> Discount_DetailList
			{
				get 
				{ 
					// The wrapper is built on first access and kept for the life of this view. If
					// the record's collection object is later replaced, this property keeps
					// returning the old wrapper. Unlike the link and plan lists, this wrapper is
					// not bound to the form model.
					_Discount_DetailList = _Discount_DetailList ?? new DynamicObjectViewCollection<FDiscount_Detail>((DynamicObjectCollection) Discount_DetailListProperty.GetValue(DataEntity));
					return _Discount_DetailList;
				}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty DiscountRateProperty = R.FindProperty("FDiscountRate");
#endif
			///<Summary>
			///折扣率%
			///</Summary>
			public decimal DiscountRate
			{
				// The value is stored as a percentage figure rather than a fraction.
				get { return (decimal)DiscountRateProperty.GetValue(DataEntity);}
				set { SetValue(DiscountRateProperty, "FDiscountRate", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty ExpiryDateProperty = R.FindProperty("FExpiryDate");
#endif
			///<Summary>
			///有效期至
			///</Summary>
			public DateTime? ExpiryDate
			{
				get { return (DateTime?)ExpiryDateProperty.GetValue(DataEntity);}
				set { SetValue(ExpiryDateProperty, "FExpiryDate", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty ExpPeriodProperty = R.FindProperty("FExpPeriod");
#endif
			///<Summary>
			///有效期(天)
			///</Summary>
			public long ExpPeriod
			{
				// The period is stored as a whole number. Its unit is held separately in ExpUnit,
				// so the count means nothing without that unit.
				get { return (long)ExpPeriodProperty.GetValue(DataEntity);}
				set { SetValue(ExpPeriodProperty, "FExpPeriod", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty ExpUnitProperty = R.FindProperty("FExpUnit");
#endif
			///<Summary>
			///有效期单位
			///</Summary>
			public string ExpUnit
			{
				get { return (string)ExpUnitProperty.GetValue(DataEntity);}
				set { SetValue(ExpUnitProperty, "FExpUnit", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty FLOCKFLAGProperty = R.FindProperty("FLOCKFLAG");
#endif
			///<Summary>
			///冻结 标志
			///</Summary>
			public bool FLOCKFLAG
			{
				// This freeze flag sits alongside FreezeDate, FreezerId_Id and LOCKQTY. The
				// setters do not keep those fields in step with each other.
				get { return (bool)FLOCKFLAGProperty.GetValue(DataEntity);}
				set { SetValue(FLOCKFLAGProperty, "FLOCKFLAG", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty FreezeDateProperty = R.FindProperty("FFreezeDate");
#endif
			///<Summary>
			///冻结日期
			///</Summary>
			public DateTime? FreezeDate
			{
				get { return (DateTime?)FreezeDateProperty.GetValue(DataEntity);}
				set { SetValue(FreezeDateProperty, "FFreezeDate", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty FreezerIdProperty = R.FindProperty("FFreezerId");
#endif
			///<Summary>
			///冻结人
			///</Summary>
			public User FreezerId
			{
				// The freezer is read-only here, so assign it through FreezerId_Id.
				get { return (User)(DynamicObject)FreezerIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty FreezerId_IdProperty = R.FindSimpleProperty("FFreezerId");
#endif
			public long FreezerId_Id
			{
				get { return (long)FreezerId_IdProperty.GetValue(DataEntity);}
				set { SetValue(FreezerId_IdProperty, "FFreezerId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty FSaleOrderEntry_LinkListProperty = R.FindProperty("FSaleOrderEntry_LinkList");
#endif
			
			private DynamicObjectViewCollection<FSaleOrderEntry_Link> _FSaleOrderEntry_LinkList = null;
			///<Summary>
			///交叉引用
			///</Summary>
			public DynamicObjectViewCollection<FSaleOrderEntry_Link> FSaleOrderEntry_LinkList
			{
				get 
				{ 
					// The wrapper is built once and cached like the discount list. It is bound to
					// the model under the entity key "FSaleOrderEntry_Link", so rows changed
					// through it go through the model rather than straight into the record.
					_FSaleOrderEntry_LinkList = _FSaleOrderEntry_LinkList ?? new DynamicObjectViewCollection4Model<FSaleOrderEntry_Link>(Model, "FSaleOrderEntry_Link", (DynamicObjectCollection) FSaleOrderEntry_LinkListProperty.GetValue(DataEntity));
					return _FSaleOrderEntry_LinkList;
				}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty InvoiceAmountProperty = R.FindProperty("FInvoiceAmount");
#endif
			///<Summary>
			///累计开票金额
			///</Summary>
			public decimal InvoiceAmount
			{
				get { return (decimal)InvoiceAmountProperty.GetValue(DataEntity);}
				set { SetValue(InvoiceAmountProperty, "FInvoiceAmount", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty InvoiceJoinQtyProperty = R.FindProperty("FInvoiceJoinQty");
#endif
			///<Summary>
			///累计关联开票数量
			///</Summary>
			public decimal InvoiceJoinQty
			{
				get { return (decimal)InvoiceJoinQtyProperty.GetValue(DataEntity);}
				set { SetValue(InvoiceJoinQtyProperty, "FInvoiceJoinQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty InvoiceQtyProperty = R.FindProperty("FInvoiceQty");
#endif
			///<Summary>
			///已开票数量
			///</Summary>
			public decimal InvoiceQty
			{
				get { return (decimal)InvoiceQtyProperty.GetValue(DataEntity);}
				set { SetValue(InvoiceQtyProperty, "FInvoiceQty", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty IsFreeProperty = R.FindProperty("FIsFree");
#endif
			///<Summary>
			///赠品
			///</Summary>
			public bool IsFree
			{
				get { return (bool)IsFreeProperty.GetValue(DataEntity);}
				// The gift flag is stored on its own. Amounts are not zeroed when it is set.
				set { SetValue(IsFreeProperty, "FIsFree", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty LimitDownPriceProperty = R.FindProperty("FLimitDownPrice");
#endif
			///<Summary>
			///最低限价
			///</Summary>
			public decimal LimitDownPrice
			{
				get { return (decimal)LimitDownPriceProperty.GetValue(DataEntity);}
				// The minimum price is stored but not compared with any amount here.
				set { SetValue(LimitDownPriceProperty, "FLimitDownPrice", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty LOCKQTYProperty = R.FindProperty("FLOCKQTY");
#endif
			///<Summary>
			///已冻结数量
			///</Summary>
			public decimal LOCKQTY
			{
				get { return (decimal)LOCKQTYProperty.GetValue(DataEntity);}
				set { SetValue(LOCKQTYProperty, "FLOCKQTY", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty LotProperty = R.FindProperty("FLot");
#endif
			///<Summary>
			///批号
			///</Summary>
			public BD_LOTMASTER Lot
			{
				// The lot reference is read-only, so assign it through Lot_Id or the lot text.
				get { return (BD_LOTMASTER)(DynamicObject)LotProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty Lot_IdProperty = R.FindSimpleProperty("FLot");
#endif
			public long Lot_Id
			{
				get { return (long)Lot_IdProperty.GetValue(DataEntity);}
				set { SetValue(Lot_IdProperty, "FLot", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty Lot_TextProperty = R.FindProperty("FLot_Text");
#endif
			///<Summary>
			///批号文本
			///</Summary>
			public string Lot_Text
			{
				get { return (string)Lot_TextProperty.GetValue(DataEntity);}
				// The lot text is written straight to the property, without the keyed SetValue
				// helper the other setters use.
				set { Lot_TextProperty.SetValue(DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MapIdProperty = R.FindProperty("FMapId");
#endif
			///<Summary>
			///客户物料对应
			///</Summary>
			public SAL_CUSTMATERIAL MapId
			{
				// The mapping is read-only here, so assign it through MapId_Id.
				get { return (SAL_CUSTMATERIAL)(DynamicObject)MapIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MapId_IdProperty = R.FindSimpleProperty("FMapId");
#endif
			public long MapId_Id
			{
				get { return (long)MapId_IdProperty.GetValue(DataEntity);}
				set { SetValue(MapId_IdProperty, "FMapId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MaterialIdProperty = R.FindProperty("FMaterialId");
#endif
			///<Summary>
			///物料编码
			///</Summary>
			public MATERIAL MaterialId
			{
				// The material reference is read-only, so assign it through MaterialId_Id.
				get { return (MATERIAL)(DynamicObject)MaterialIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MaterialId_IdProperty = R.FindSimpleProperty("FMaterialId");
#endif
			public long MaterialId_Id
			{
				// Only the id is written. The MaterialId reference reflects it only as far as the
				// record refreshes it.
				get { return (long)MaterialId_IdProperty.GetValue(DataEntity);}
				set { SetValue(MaterialId_IdProperty, "FMaterialId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MrpCloseStatusProperty = R.FindProperty("FMrpCloseStatus");
#endif
			///<Summary>
			///MRP关闭状态
			///</Summary>
			public string MrpCloseStatus
			{
				get { return (string)MrpCloseStatusProperty.GetValue(DataEntity);}
				// The MRP states are held as strings and are not checked here. Any value written
				// goes straight into the record.
				set { SetValue(MrpCloseStatusProperty, "FMrpCloseStatus", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MrpFreezeStatusProperty = R.FindProperty("FMrpFreezeStatus");
#endif
			///<Summary>
			///MRP冻结状态
			///</Summary>
			public string MrpFreezeStatus
			{
				get { return (string)MrpFreezeStatusProperty.GetValue(DataEntity);}
				set { SetValue(MrpFreezeStatusProperty, "FMrpFreezeStatus", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty MrpTerminateStatusProperty = R.FindProperty("FMrpTerminateStatus");
#endif
			///<Summary>
			///MRP终止状态
			///</Summary>
			public string MrpTerminateStatus
			{
				get { return (string)MrpTerminateStatusProperty.GetValue(DataEntity);}
				set { SetValue(MrpTerminateStatusProperty, "FMrpTerminateStatus", DataEntity, value);}
			}
			/// <summary>
			/// The property is named Note, but the field key is "FEntryNote", and the setter must
			/// pass that same key.
			/// </summary>
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty NoteProperty = R.FindProperty("FEntryNote");
#endif
			///<Summary>
			///备注
			///</Summary>
			public string Note
			{
				get { return (string)NoteProperty.GetValue(DataEntity);}
				set { SetValue(NoteProperty, "FEntryNote", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty OrderEntryPlanListProperty = R.FindProperty("FOrderEntryPlan");
#endif
			
			private DynamicObjectViewCollection<OrderEntryPlan> _OrderEntryPlanList = null;
			///<Summary>
			///计划跟踪表
			///</Summary>
			public DynamicObjectViewCollection<OrderEntryPlan> OrderEntryPlanList
			{
				get 
				{ 
					// The entity key here is "FOrderEntryPlan", matching the property key. It
					// carries no "List" suffix, so any rename must keep both strings in step.
					_OrderEntryPlanList = _OrderEntryPlanList ?? new DynamicObjectViewCollection4Model<OrderEntryPlan>(Model, "FOrderEntryPlan", (DynamicObjectCollection) OrderEntryPlanListProperty.GetValue(DataEntity));
					return _OrderEntryPlanList;
				}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty OwnerIdProperty = R.FindProperty("FOwnerId");
#endif
			///<Summary>
			///货主
			///</Summary>
			public Item OwnerId
			{
				// The owner is read-only and typed only as Item, so assign it through OwnerId_Id.
				// Read it together with OwnerTypeId.
				get { return (Item)(DynamicObject)OwnerIdProperty.GetValue(DataEntity);}
			}
			
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty OwnerId_IdProperty = R.FindSimpleProperty("FOwnerId");
#endif
			public long OwnerId_Id
			{
				get { return (long)OwnerId_IdProperty.GetValue(DataEntity);}
				set { SetValue(OwnerId_IdProperty, "FOwnerId", DataEntity, value);}
			}
#if LEFT_OUT_DUPLICATE // registered in SaleOrder.EntryRegistrations.cs
			public static readonly DynamicProperty OwnerTypeIdProperty = R.FindProperty("FOwnerTypeId");
#endif
			///<Summary>
			///货主类型
			///</Summary>
			public string OwnerTypeId
			{
				get { return (string)OwnerTypeIdProperty.GetValue(DataEntity);}
				// The owner type is written independently of OwnerId_Id. A mismatched pair is not
				// rejected here.
				set { SetValue(OwnerTypeIdProperty, "FOwnerTypeId", DataEntity, value);}
			}
			#endregion
		}
		#endregion
	}
}
