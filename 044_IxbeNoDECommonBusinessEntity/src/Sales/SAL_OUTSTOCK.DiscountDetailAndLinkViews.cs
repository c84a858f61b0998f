/*
 * Typed views over dynamic data entities, nested in SAL_OUTSTOCK: FDiscount_Detail, FEntity_Link,
 * FLEXVALUESENTRY, Item and MATERIAL. Each view wraps one DynamicObject held as DataEntity. Its
 * fields are registered once as static DynamicProperty objects on a shared type descriptor, as
 * static initializers that run the first time the class is used. Getters read the boxed value
 * through that property and cast it to the C# type. The implicit operators turn a raw
 * DynamicObject into a view, and null stays null. MATERIAL also builds wrappers over its child
 * collections on first access and caches them.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS;
using System;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_OUTSTOCK : IdView
	{
		#region FDiscount_Detail

		/// <summary>
		/// A row view whose setters write straight into DataEntity through
		/// DynamicProperty.SetValue. FEntity_Link setters instead go through the view's inherited
		/// SetValue with a key string, so the two classes follow different write paths.
		/// </summary>
		public class FDiscount_Detail : DynamicObjectView4Model
		{
			/// <summary>
			/// Wraps only the data object; no form model is passed to the base.
			/// </summary>
			public FDiscount_Detail(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
			{
				
			}
			/// <summary>
			/// Same wrapping, but the form model also goes to the base, for callers that work
			/// inside a dynamic form.
			/// </summary>
			public FDiscount_Detail(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity):base(model, dataEntity)
			{
			}
			
			/// <summary>
			/// 计算方式
			/// </summary>
			public static readonly DynamicProperty ComputeModeProperty = FDiscount_DetailType.RegisterSimpleProperty("ComputeMode", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FCOMPUTEMODE" });
			/// <summary>
			/// 备注
			/// </summary>
			public static readonly DynamicProperty DescriptionProperty = FDiscount_DetailType.RegisterSimpleProperty("Description", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FDESCRIPTION" });
			/// <summary>
			/// 优惠金额
			/// </summary>
			public static readonly DynamicProperty DiscountProperty = FDiscount_DetailType.RegisterSimpleProperty("Discount", typeof(System.Decimal), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNT" });
			/// <summary>
			/// DiscountEntryId
			/// </summary>
			public static readonly DynamicProperty DiscountEntryIdProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountEntryId", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTENTRYID" });
			/// <summary>
			/// 整单优惠率(%)
			/// </summary>
			public static readonly DynamicProperty DiscountRateProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountRate", typeof(System.Decimal), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTRATE" });
			/// <summary>
			/// 折扣类型
			/// </summary>
			public static readonly DynamicProperty DiscountTypeProperty = FDiscount_DetailType.RegisterSimpleProperty("DiscountType", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTTYPE" });
			/// <summary>
			/// 优惠后金额
			/// </summary>
			public static readonly DynamicProperty EndAmountProperty = FDiscount_DetailType.RegisterSimpleProperty("EndAmount", typeof(System.Decimal), null, false, new SimplePropertyAttribute { Alias = "FENDAMOUNT" });
			/// <summary>
			/// FDetailID
			/// </summary>
			public static readonly DynamicProperty FDetailIDProperty = FDiscount_DetailType.RegisterSimpleProperty("FDetailID", typeof(System.Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FDetailID" });
			/// <summary>
			/// FENTRYID
			/// </summary>
			public static readonly DynamicProperty FENTRYIDProperty = FDiscount_DetailType.RegisterSimpleProperty("FENTRYID", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FENTRYID" });
			/// <summary>
			/// 序号
			/// </summary>
			public static readonly DynamicProperty SeqProperty = FDiscount_DetailType.RegisterSimpleProperty("Seq", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FSEQ" });
			
			/// <summary>
			/// 计算方式[Comment]:
			/// </summary>
			public string ComputeMode
			{
				get
				{
					// A string cast of a null stored value gives null rather than throwing, so
					// callers must handle a null ComputeMode.
					return (System.String)ComputeModeProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Writes the value directly into DataEntity. Nothing else on this view is
					// recalculated, so related amounts stay as they were.
					ComputeModeProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 备注[Comment]:
			/// </summary>
			public string Description
			{
				get
				{
					return (System.String)DescriptionProperty.GetValue(this.DataEntity);
				}
				set
				{
					DescriptionProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 优惠金额[Comment]:
			/// </summary>
			public decimal Discount
			{
				get
				{
					// This is an unboxing cast. A stored null throws NullReferenceException, and a
					// boxed value of another type throws InvalidCastException. For example, a
					// boxed double 1.5 fails even though it could be converted to decimal.
					return (System.Decimal)DiscountProperty.GetValue(this.DataEntity);
				}
				set
				{
					DiscountProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// DiscountEntryId[Comment]:
			/// </summary>
			public long DiscountEntryId
			{
				get
				{
					// Unboxes to Int64, so a boxed Int32 such as 7 throws InvalidCastException
					// instead of widening to 7L.
					return (System.Int64)DiscountEntryIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					DiscountEntryIdProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 整单优惠率(%)[Comment]:
			/// </summary>
			public decimal DiscountRate
			{
				get
				{
					// Returns the number exactly as stored, with no scaling. A stored 5 comes back
					// as 5, not 0.05, whatever unit the rate is meant in.
					return (System.Decimal)DiscountRateProperty.GetValue(this.DataEntity);
				}
				set
				{
					DiscountRateProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 折扣类型[Comment]:
			/// </summary>
			public string DiscountType
			{
				get
				{
					return (System.String)DiscountTypeProperty.GetValue(this.DataEntity);
				}
				set
				{
					DiscountTypeProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 优惠后金额[Comment]:
			/// </summary>
			public decimal EndAmount
			{
				get
				{
					// EndAmount is read as stored and is never derived here from Discount or
					// DiscountRate. Setting Discount to 10 leaves EndAmount unchanged until it is
					// written too.
					return (System.Decimal)EndAmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					EndAmountProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// FDetailID[Comment]:
			/// </summary>
			public long FDetailID
			{
				get
				{
					// FDetailID is the only field in this class registered with
					// SimplePropertyAttribute(true). Its property name and alias are the same
					// text.
					return (System.Int64)FDetailIDProperty.GetValue(this.DataEntity);
				}
				set
				{
					FDetailIDProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// FENTRYID[Comment]:
			/// </summary>
			public long FENTRYID
			{
				get
				{
					return (System.Int64)FENTRYIDProperty.GetValue(this.DataEntity);
				}
				set
				{
					FENTRYIDProperty.SetValue(this.DataEntity, value);
				}
			}
			/// <summary>
			/// 序号[Comment]:
			/// </summary>
			public long Seq
			{
				get
				{
					// Seq is stored as Int64, so the same unboxing rules apply: a boxed int value
					// throws rather than converting.
					return (System.Int64)SeqProperty.GetValue(this.DataEntity);
				}
				set
				{
					SeqProperty.SetValue(this.DataEntity, value);
				}
			}

			/// <summary>
			/// Implicit Define DynamicObject Convert To FDiscount_Detail
			/// </summary>
			/// <param name="obj">DynamicObject Data Entity</param>
			public static implicit operator FDiscount_Detail(DynamicObject obj)
			{
				// Only a null input returns null; any other object gets a view around it.
				if (obj != null)
				{
					// Each conversion builds a new view instance. Two conversions of the same
					// DynamicObject give two distinct views, so reference comparisons between
					// views do not match.
					return new FDiscount_Detail(obj);
				}
				return null;
			}
		}
		#endregion
		#region FEntity_Link

		/// <summary>
		/// Link row view. Getters read straight through the DynamicProperty, while every setter
		/// calls the inherited SetValue with the property, a key string, DataEntity and the value.
		/// The key is "FEntity_Link_" followed by the field's alias. For SBillId, whose alias is
		/// FSBillId, the key is "FEntity_Link_FSBillId", not "FEntity_Link_SBillId".
		/// </summary>
		public class FEntity_Link : IdView
		{
			/// <summary>
			/// Wraps only the data object.
			/// </summary>
			public FEntity_Link(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
			{
				
			}
			/// <summary>
			/// Also hands the form model to the base, next to the data entity.
			/// </summary>
			public FEntity_Link(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity):base(model, dataEntity)
			{
			}
			
			/// <summary>
			/// FLnk1Amount
			/// </summary>
			public static readonly DynamicProperty FLnk1AmountProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1Amount", typeof(System.Decimal), null, false, new SimplePropertyAttribute { Alias = "FLnk1Amount" });
			/// <summary>
			/// FLnk1SState
			/// </summary>
			public static readonly DynamicProperty FLnk1SStateProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1SState", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FLnk1SState" });
			/// <summary>
			/// FLnk1TrackerId
			/// </summary>
			public static readonly DynamicProperty FLnk1TrackerIdProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1TrackerId", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FLnk1TrackerId" });
			/// <summary>
			/// FLnkAmount
			/// </summary>
			public static readonly DynamicProperty FLnkAmountProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(System.Decimal), null, false, new SimplePropertyAttribute { Alias = "FLnkAmount" });
			/// <summary>
			/// FLnkSState
			/// </summary>
			public static readonly DynamicProperty FLnkSStateProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkSState", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FLnkSState" });
			/// <summary>
			/// FLnkTrackerId
			/// </summary>
			public static readonly DynamicProperty FLnkTrackerIdProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(System.String), null, false, new SimplePropertyAttribute { Alias = "FLnkTrackerId" });
			/// <summary>
			/// FSBillId
			/// </summary>
			public static readonly DynamicProperty SBillIdProperty = FEntity_LinkType.RegisterSimpleProperty("SBillId", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FSBillId" });
			/// <summary>
			/// FSId
			/// </summary>
			public static readonly DynamicProperty SIdProperty = FEntity_LinkType.RegisterSimpleProperty("SId", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FSId" });
			/// <summary>
			/// FSTableId
			/// </summary>
			public static readonly DynamicProperty STableIdProperty = FEntity_LinkType.RegisterSimpleProperty("STableId", typeof(System.Int64), null, false, new SimplePropertyAttribute { Alias = "FSTableId" });
			
			/// <summary>
			/// FLnk1Amount[Comment]:
			/// </summary>
			public decimal FLnk1Amount
			{
				get
				{
					// Reads directly from DataEntity; the inherited SetValue path is used only for
					// writes.
					return (System.Decimal)FLnk1AmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The key repeats the alias "FLnk1Amount" after the "FEntity_Link_" prefix. A
					// renamed alias has to be changed both in the registration and in this string
					// to keep the pattern.
					this.SetValue(FLnk1AmountProperty, "FEntity_Link_FLnk1Amount", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FLnk1SState[Comment]:
			/// </summary>
			public string FLnk1SState
			{
				get
				{
					return (System.String)FLnk1SStateProperty.GetValue(this.DataEntity);
				}
				set
				{
					// String fields follow the same setter pattern as the amounts; only the
					// registered property and key change.
					this.SetValue(FLnk1SStateProperty, "FEntity_Link_FLnk1SState", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FLnk1TrackerId[Comment]:
			/// </summary>
			public string FLnk1TrackerId
			{
				get
				{
					return (System.String)FLnk1TrackerIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(FLnk1TrackerIdProperty, "FEntity_Link_FLnk1TrackerId", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FLnkAmount[Comment]:
			/// </summary>
			public decimal FLnkAmount
			{
				get
				{
					return (System.Decimal)FLnkAmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					// FLnkAmount and FLnk1Amount are separate registrations with separate keys. A
					// write to one does not touch the other here.
					this.SetValue(FLnkAmountProperty, "FEntity_Link_FLnkAmount", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FLnkSState[Comment]:
			/// </summary>
			public string FLnkSState
			{
				get
				{
					return (System.String)FLnkSStateProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(FLnkSStateProperty, "FEntity_Link_FLnkSState", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FLnkTrackerId[Comment]:
			/// </summary>
			public string FLnkTrackerId
			{
				get
				{
					return (System.String)FLnkTrackerIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(FLnkTrackerIdProperty, "FEntity_Link_FLnkTrackerId", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FSBillId[Comment]:
			/// </summary>
			public long SBillId
			{
				get
				{
					// Unboxes to Int64, so a null stored value throws NullReferenceException.
					return (System.Int64)SBillIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The property is named SBillId, but the key is built from the alias FSBillId.
					// Searching the key by the C# property name finds nothing.
					this.SetValue(SBillIdProperty, "FEntity_Link_FSBillId", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FSId[Comment]:
			/// </summary>
			public long SId
			{
				get
				{
					return (System.Int64)SIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Same naming split as SBillId: property SId, alias and key suffix FSId.
					this.SetValue(SIdProperty, "FEntity_Link_FSId", this.DataEntity, value);
				}
			}
			/// <summary>
			/// FSTableId[Comment]:
			/// </summary>
			public long STableId
			{
				get
				{
					return (System.Int64)STableIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// STableId follows the same split, with alias FSTableId used in the key.
					this.SetValue(STableIdProperty, "FEntity_Link_FSTableId", this.DataEntity, value);
				}
			}

			/// <summary>
			/// Implicit Define DynamicObject Convert To FEntity_Link
			/// </summary>
			/// <param name="obj">DynamicObject Data Entity</param>
			public static implicit operator FEntity_Link(DynamicObject obj)
			{
				if (obj != null)
				{
					// Each conversion builds a fresh link view over the given object.
					return new FEntity_Link(obj);
				}
				return null;
			}
		}
		#endregion
		#region FLEXVALUESENTRY

		/// <summary>
		/// A view whose only member registered here is Id; the other members come from the
		/// NameNumberView base. It has only the data-object constructor and no form-model variant.
		/// </summary>
		public class FLEXVALUESENTRY : NameNumberView
		{
			/// <summary>
			/// No form model can be supplied, unlike the two row views above.
			/// </summary>
			public FLEXVALUESENTRY(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
			{
				
			}
			
			/// <summary>
			/// FEntryID
			/// </summary>
			public static readonly DynamicProperty IdProperty = FLEXVALUESENTRYType.RegisterSimpleProperty("Id", typeof(System.Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryID" });
			
			/// <summary>
			/// FEntryID[Comment]:
			/// </summary>
			public long Id
			{
				get
				{
					// Registered under the name "Id" with alias "FEntryID" and the true attribute
					// argument. There is no setter, so the view cannot change the id.
					return (System.Int64)IdProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// Implicit Define DynamicObject Convert To FLEXVALUESENTRY
			/// </summary>
			/// <param name="obj">DynamicObject Data Entity</param>
			public static implicit operator FLEXVALUESENTRY(DynamicObject obj)
			{
				// Null maps to null; otherwise a new view is made on every conversion.
				if (obj != null)
				{
					return new FLEXVALUESENTRY(obj);
				}
				return null;
			}
		}
		#endregion
		#region Item

		/// <summary>
		/// Same shape as FLEXVALUESENTRY, built on NameNumberMasterIdView, with Id aliased to
		/// FItemID and exposed read-only.
		/// </summary>
		public class Item : NameNumberMasterIdView
		{
			public Item(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
			{
				
			}
			
			/// <summary>
			/// FItemID
			/// </summary>
			public static readonly DynamicProperty IdProperty = ItemType.RegisterSimpleProperty("Id", typeof(System.Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FItemID" });
			
			/// <summary>
			/// FItemID[Comment]:
			/// </summary>
			public long Id
			{
				get
				{
					// An unboxing cast to Int64, so a missing or null id throws instead of
					// returning 0.
					return (System.Int64)IdProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// Implicit Define DynamicObject Convert To Item
			/// </summary>
			/// <param name="obj">DynamicObject Data Entity</param>
			public static implicit operator Item(DynamicObject obj)
			{
				if (obj != null)
				{
					// A new Item view is made on each conversion, so views over one object are
					// distinct instances.
					return new Item(obj);
				}
				return null;
			}
		}
		#endregion
		#region MATERIAL

		public partial class MATERIAL : NameNumberMasterIdView
		{
			/// <summary>
			/// Only wraps the object. None of the six collection wrappers is built here; each is
			/// built on first read of its property.
			/// </summary>
			public MATERIAL(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj)
			{
				
			}
			/// <summary>
			/// These caches are null until their property is first read. The getter then wraps the
			/// DynamicObjectCollection taken from DataEntity and keeps that wrapper for later
			/// reads. If the collection object stored in DataEntity is later replaced, the cached
			/// wrapper still points at the one it was first built over.
			/// </summary>
			private DynamicObjectViewCollection<BD_MaterialPlanEntry> _BD_MaterialPlanEntryList;            private DynamicObjectViewCollection<MaterialAuxPty> _MaterialAuxPtyList;            private DynamicObjectViewCollection<MaterialBase> _MaterialBaseList;            private DynamicObjectViewCollection<MaterialInvPty> _MaterialInvPtyList;            private DynamicObjectViewCollection<MaterialSale> _MaterialSaleList;            private DynamicObjectViewCollection<MaterialStock> _MaterialStockList;
			/// <summary>
			/// BD_MaterialPlanEntry
			/// </summary>
			public static readonly DynamicProperty BD_MaterialPlanEntryListProperty = MATERIALType.RegisterComplexProperty("BD_MaterialPlanEntryList", null, BD_MaterialPlanEntryType);			
			/// <summary>
			/// FMATERIALID
			/// </summary>
			public static readonly DynamicProperty IdProperty = MATERIALType.RegisterSimpleProperty("Id", typeof(System.Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FMATERIALID" });
			/// <summary>
			/// MaterialAuxPtyList
			/// </summary>
			public static readonly DynamicProperty MaterialAuxPtyListProperty = MATERIALType.RegisterComplexProperty("MaterialAuxPtyList", null, MaterialAuxPtyType);			
			/// <summary>
			/// MaterialBaseList
			/// </summary>
			public static readonly DynamicProperty MaterialBaseListProperty = MATERIALType.RegisterComplexProperty("MaterialBaseList", null, MaterialBaseType);			
			/// <summary>
			/// MaterialInvPtyList
			/// </summary>
			public static readonly DynamicProperty MaterialInvPtyListProperty = MATERIALType.RegisterComplexProperty("MaterialInvPtyList", null, MaterialInvPtyType);			
			/// <summary>
			/// MaterialSaleList
			/// </summary>
			public static readonly DynamicProperty MaterialSaleListProperty = MATERIALType.RegisterComplexProperty("MaterialSaleList", null, MaterialSaleType);			
			/// <summary>
			/// MaterialStockList
			/// </summary>
			public static readonly DynamicProperty MaterialStockListProperty = MATERIALType.RegisterComplexProperty("MaterialStockList", null, MaterialStockType);			
			/// <summary>
			/// FSPECIFICATION
			/// </summary>
			public static readonly DynamicProperty SpecificationProperty = MATERIALType.RegisterSimpleProperty("Specification", typeof(Kingdee.BOS.LocaleValue), null, true, new SimplePropertyAttribute { Alias = "FSPECIFICATION" });
			/// <summary>
			/// BD_MaterialPlanEntry
			/// </summary>
			public DynamicObjectViewCollection<BD_MaterialPlanEntry> BD_MaterialPlanEntryList{get{_BD_MaterialPlanEntryList = _BD_MaterialPlanEntryList ?? new DynamicObjectViewCollection<BD_MaterialPlanEntry>((DynamicObjectCollection)BD_MaterialPlanEntryListProperty.GetValue(this.DataEntity));return _BD_MaterialPlanEntryList;}}
			/// <summary>
			/// FMATERIALID[Comment]:
			/// </summary>
			public long Id
			{
				get
				{
					// Id is registered under the name "Id" with alias FMATERIALID and can only be
					// read through this view.
					return (System.Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
            /// <summary>
			/// MaterialAuxPtyList
			/// </summary>
			public DynamicObjectViewCollection<MaterialAuxPty> MaterialAuxPtyList{get{_MaterialAuxPtyList = _MaterialAuxPtyList ?? new DynamicObjectViewCollection<MaterialAuxPty>((DynamicObjectCollection)MaterialAuxPtyListProperty.GetValue(this.DataEntity));return _MaterialAuxPtyList;}}
			/// <summary>
			/// MaterialBaseList
			/// </summary>
			public DynamicObjectViewCollection<MaterialBase> MaterialBaseList{get{_MaterialBaseList = _MaterialBaseList ?? new DynamicObjectViewCollection<MaterialBase>((DynamicObjectCollection)MaterialBaseListProperty.GetValue(this.DataEntity));return _MaterialBaseList;}}
			/// <summary>
			/// MaterialInvPtyList
			/// </summary>
			public DynamicObjectViewCollection<MaterialInvPty> MaterialInvPtyList{get{_MaterialInvPtyList = _MaterialInvPtyList ?? new DynamicObjectViewCollection<MaterialInvPty>((DynamicObjectCollection)MaterialInvPtyListProperty.GetValue(this.DataEntity));return _MaterialInvPtyList;}}
			/// <summary>
			/// MaterialSaleList
			/// </summary>
			public DynamicObjectViewCollection<MaterialSale> MaterialSaleList{get{_MaterialSaleList = _MaterialSaleList ?? new DynamicObjectViewCollection<MaterialSale>((DynamicObjectCollection)MaterialSaleListProperty.GetValue(this.DataEntity));return _MaterialSaleList;}}
			/// <summary>
			/// MaterialStockList
			/// </summary>
			public DynamicObjectViewCollection<MaterialStock> MaterialStockList{get{_MaterialStockList = _MaterialStockList ?? new DynamicObjectViewCollection<MaterialStock>((DynamicObjectCollection)MaterialStockListProperty.GetValue(this.DataEntity));return _MaterialStockList;}}
			/// <summary>
			/// FSPECIFICATION[Comment]:物料规格型号
			/// </summary>
			public LocaleValue Specification
			{
				get
				{
					// LocaleValue is a reference type, so a null stored value comes back as null.
					// This registration is the only one in the class passing true as its fourth
					// argument.
					return (LocaleValue)SpecificationProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// Implicit Define DynamicObject Convert To MATERIAL
			/// </summary>
			/// <param name="obj">DynamicObject Data Entity</param>
			public static implicit operator MATERIAL(DynamicObject obj)
			{
				// Each conversion builds a new MATERIAL view with empty collection caches, so
				// wrappers cached on one view are not shared with another.
				if (obj != null)
				{
					return new MATERIAL(obj);
				}
				return null;
			}
		}
		#endregion
	}
}
