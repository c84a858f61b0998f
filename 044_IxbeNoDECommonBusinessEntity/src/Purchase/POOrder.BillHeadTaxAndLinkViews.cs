/*
 * Defines typed view wrappers over Kingdee BOS DynamicObject data, nested in the purchase order
 * class: the bill header with its tax type, the tax type, tax rate, tax mix and its entry rows,
 * payment condition, assistant data, department, BOM, and the order entry's link rows. Every
 * wrapper except the link rows registers its DynamicProperty descriptors once in a static
 * constructor, mapping a property name to a column through a SimplePropertyAttribute alias.
 * Instance getters then read those shared descriptors against the wrapped DataEntity. References
 * come in pairs: a complex property typed as another wrapper here, plus a simple _Id property
 * carrying the key column. Implicit conversions from DynamicObject turn a null object into a null
 * wrapper, and only the link wrapper has setters, each routed through SetValue with a field key
 * string.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Resources;   
    using Kingdee.BOS.Util;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Util;

    /// <summary>
	///采购订单
	/// </summary>
    public partial class POOrder : IdView
    {
        /// <summary>
	///单据头
	/// </summary>
		public class BillHead : NameNumberMasterIdView
		{
			/// <summary>
			/// The descriptors are static, so they are registered once per type and shared by every
			/// BillHead instance; each getter applies them to its own DataEntity.
			/// </summary>
			public static readonly DynamicProperty IdProperty;
			public static readonly DynamicProperty TaxTypeProperty;
			public static readonly DynamicProperty TaxType_IdProperty;

			#region Static Constructor
			static BillHead()
			{
				// Id maps to column FID. In this file, SimplePropertyAttribute is given true only
				// in the Id registrations; every other simple property uses the parameterless
				// form.
				IdProperty = BillHeadType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FID" }//内码
					                               );
				
				// The referenced tax type object is typed by BD_TAXTYPEType, is not lazy loaded,
				// and is marked DbIgnore. The FTAXTYPEID column alias belongs to TaxType_Id below,
				// not to this property.
				TaxTypeProperty = BillHeadType.RegisterComplexProperty(
					/*Property name*/"TaxType",
					/*Dynamic property type*/BD_TAXTYPEType,
					/*Lazy loading*/false
					,new DbIgnoreAttribute()//税种
					                               );
				// Uses the same FTAXTYPEID alias that BD_TAXTYPE registers for its own Id.
				TaxType_IdProperty = BillHeadType.RegisterSimpleProperty(
					/*Property name*/"TaxType_Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute() { Alias = "FTAXTYPEID" }//税种
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BillHead(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BillHead(DynamicObject obj)
			{
				// Example: converting a null header object gives a null BillHead, so a caller must
				// null-check the wrapper before reading Id from it.
				return obj == null ? null : new BillHead(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				// This is an unboxing cast, so the stored value must be a boxed Int64 or the cast
				// throws.
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///税种
			/// </summary>
			public BD_TAXTYPE TaxType
			{
				// The value is first cast to DynamicObject and then passed through BD_TAXTYPE's
				// implicit operator. An unset reference therefore yields null rather than an empty
				// wrapper.
				get { return  ((BD_TAXTYPE)(DynamicObject)(TaxTypeProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///税种Id
			/// </summary>
			public Int64 TaxType_Id
			{
				// Reads the key column value directly, without going through the TaxType wrapper.
				get { return ((Int64)(TaxType_IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///税种
	/// </summary>
		public class BD_TAXTYPE : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static BD_TAXTYPE()
			{
				// Keyed by FTAXTYPEID, the same alias that BillHead.TaxType_Id registers.
				IdProperty = BD_TAXTYPEType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FTAXTYPEID" }//内码
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BD_TAXTYPE(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BD_TAXTYPE(DynamicObject obj)
			{
				// Same null-in, null-out rule as BillHead. The TaxType getter depends on this
				// conversion to produce its wrapper.
				return obj == null ? null : new BD_TAXTYPE(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///税率
	/// </summary>
		public class BD_TaxRate : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static BD_TaxRate()
			{
				// Tax rate key on column FID. BD_TAXMIXENTRY.TaxRateID is typed by BD_TaxRateType
				// and wraps its value with this class.
				IdProperty = BD_TaxRateType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FID" }//内码
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BD_TaxRate(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BD_TaxRate(DynamicObject obj)
			{
				// Used by BD_TAXMIXENTRY.TaxRateID to wrap the referenced rate object, returning
				// null when no rate is set.
				return obj == null ? null : new BD_TaxRate(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///税组分录
	/// </summary>
		public class BD_TAXMIXENTRY : IdView
		{
			/// <summary>
			/// Holds two reference pairs: the tax benchmark, an assistant data item keyed by
			/// String, and the tax rate, keyed by Int64. Between them sits the benchmark's Decimal
			/// corresponding value.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkProperty;
			public static readonly DynamicProperty TaxBenchMark_IdProperty;
			public static readonly DynamicProperty TaxBenchMarkCorrValueProperty;
			public static readonly DynamicProperty TaxRateIDProperty;
			public static readonly DynamicProperty TaxRateID_IdProperty;

			#region Static Constructor
			/// <summary>
			/// Registers no Id property. This type derives from IdView rather than
			/// NameNumberMasterIdView.
			/// </summary>
			static BD_TAXMIXENTRY()
			{
				// The benchmark object is typed as BOS_ASSISTANTDATA_SELECT and marked DbIgnore.
				// Its key is stored through TaxBenchMark_Id on column FTAXBENCHMARK.
				TaxBenchMarkProperty = BD_TAXMIXENTRYType.RegisterComplexProperty(
					/*Property name*/"TaxBenchMark",
					/*Dynamic property type*/BOS_ASSISTANTDATA_SELECTType,
					/*Lazy loading*/false
					,new DbIgnoreAttribute()//计税基准
					                               );
				// Typed String rather than Int64, matching the String Id that
				// BOS_ASSISTANTDATA_SELECT registers on FEntryId.
				TaxBenchMark_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
					/*Property name*/"TaxBenchMark_Id",
					/*Property type*/typeof(String),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute() { Alias = "FTAXBENCHMARK" }//计税基准
					                               );
				// The Decimal value stored beside the chosen benchmark in each entry row, on
				// column FTAXBENCHMARKCORRVALUE.
				TaxBenchMarkCorrValueProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
					/*Property name*/"TaxBenchMarkCorrValue",
					/*Property type*/typeof(Decimal),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute() { Alias = "FTAXBENCHMARKCORRVALUE" }//计税基准对应值
					                               );
				// The rate object is typed by BD_TaxRateType and marked DbIgnore. Its key column
				// FTAXRATEID belongs to TaxRateID_Id below.
				TaxRateIDProperty = BD_TAXMIXENTRYType.RegisterComplexProperty(
					/*Property name*/"TaxRateID",
					/*Dynamic property type*/BD_TaxRateType,
					/*Lazy loading*/false
					,new DbIgnoreAttribute()//税率
					                               );
				TaxRateID_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
					/*Property name*/"TaxRateID_Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute() { Alias = "FTAXRATEID" }//税率
					                               );
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BD_TAXMIXENTRY(DynamicObject obj):base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
			{
				// Wraps a single entry row. BD_TAXMIXENTRYList builds its collection view from the
				// BD_TAXMIXENTRYType rows.
				return obj == null ? null : new BD_TAXMIXENTRY(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///计税基准
			/// </summary>
			public BOS_ASSISTANTDATA_SELECT TaxBenchMark
			{
				// Casts to DynamicObject and then through BOS_ASSISTANTDATA_SELECT's implicit
				// operator, so a missing benchmark comes back as null.
				get { return  ((BOS_ASSISTANTDATA_SELECT)(DynamicObject)(TaxBenchMarkProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///计税基准Id
			/// </summary>
			public String TaxBenchMark_Id
			{
				// A reference cast, so a null key passes through as null instead of throwing.
				get { return ((String)(TaxBenchMark_IdProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///计税基准对应值
			/// </summary>
			public Decimal TaxBenchMarkCorrValue
			{
				// An unboxing cast: the stored value must be a boxed Decimal for it to succeed.
				get { return ((Decimal)(TaxBenchMarkCorrValueProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///税率
			/// </summary>
			public BD_TaxRate TaxRateID
			{
				// Same pattern as TaxBenchMark. BD_TaxRate's conversion turns an unset rate into
				// null.
				get { return  ((BD_TaxRate)(DynamicObject)(TaxRateIDProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///税率Id
			/// </summary>
			public Int64 TaxRateID_Id
			{
				// The Int64 key read straight from FTAXRATEID, independent of the TaxRateID
				// wrapper.
				get { return ((Int64)(TaxRateID_IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///整单税组
	/// </summary>
		public class BD_TAXMIX : NameNumberMasterIdView
		{
			/// <summary>
			/// One collection descriptor for the entry rows and one key descriptor.
			/// </summary>
			public static readonly DynamicProperty BD_TAXMIXENTRYListProperty;
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static BD_TAXMIX()
			{
				// Registers a collection property named BD_TAXMIXENTRY whose items are typed by
				// BD_TAXMIXENTRYType. Unlike the simple properties, it is given no alias.
				BD_TAXMIXENTRYListProperty = BD_TAXMIXType.RegisterCollectionProperty("BD_TAXMIXENTRY",BD_TAXMIXENTRYType);
				// The tax mix key maps to FTAXMIXID.
				IdProperty = BD_TAXMIXType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FTAXMIXID" }//整单税组
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BD_TAXMIX(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BD_TAXMIX(DynamicObject obj)
			{
				// Only creates the wrapper. The entry view is built later, on the first read of
				// BD_TAXMIXENTRYList.
				return obj == null ? null : new BD_TAXMIX(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///税组分录
			/// </summary>
			private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;
			/// <summary>
			/// Declared as a per-instance field, so each BD_TAXMIX wrapper keeps its own cached
			/// view.
			/// </summary>
			public DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
			{
				get
				{
					// The view is built lazily on the first read and stored in the field, and
					// every later read returns that same view without reading the property again.
					// The cast throws if the stored value is not a DynamicObjectCollection.
					_BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList ?? new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)BD_TAXMIXENTRYListProperty.GetValue(DataEntity));
					return _BD_TAXMIXENTRYList;
				}
			}
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///条件
	/// </summary>
		public class Condition : NameNumberView
		{
			/// <summary>
			/// Derives from NameNumberView rather than the master-id variant, and exposes only a
			/// payment rate and its key.
			/// </summary>
			public static readonly DynamicProperty FPAYRATEProperty;
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static Condition()
			{
				// The property name and the column alias are both FPAYRATE, so the accessor keeps
				// the column-style name.
				FPAYRATEProperty = ConditionType.RegisterSimpleProperty(
					/*Property name*/"FPAYRATE",
					/*Property type*/typeof(Decimal),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute() { Alias = "FPAYRATE" }//付款比例
					                               );
				// The key maps to FID and is marked with SimplePropertyAttribute(true), like the
				// other Id registrations.
				IdProperty = ConditionType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FID" }//付款条件
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public Condition(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator Condition(DynamicObject obj)
			{
				return obj == null ? null : new Condition(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///付款比例
			/// </summary>
			public Decimal FPAYRATE
			{
				// An unboxing cast: a stored value that is null or not a Decimal makes the cast
				// throw.
				get { return ((Decimal)(FPAYRATEProperty.GetValue(DataEntity))); }
			}
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///BOS资料
	/// </summary>
		public class BOS_ASSISTANTDATA_SELECT : NameNumberView
		{
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static BOS_ASSISTANTDATA_SELECT()
			{
				// The key is a String mapped to FEntryId, unlike the Int64 keys of the other
				// wrappers here. BD_TAXMIXENTRY.TaxBenchMark_Id is typed String to match.
				IdProperty = BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(String),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FEntryId" }//分录内码(EntryId)
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public BOS_ASSISTANTDATA_SELECT(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator BOS_ASSISTANTDATA_SELECT(DynamicObject obj)
			{
				return obj == null ? null : new BOS_ASSISTANTDATA_SELECT(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码(EntryId)
			/// </summary>
			public String Id
			{
				// A reference cast, so a null key is returned as null.
				get { return ((String)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///部门
	/// </summary>
		public class Department : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static Department()
			{
				// Mapped to FDEPTID. The property name stays Id, so callers use the same Id
				// accessor as on the other wrappers.
				IdProperty = DepartmentType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FDEPTID" }//采购部门
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public Department(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator Department(DynamicObject obj)
			{
				return obj == null ? null : new Department(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///BOM
	/// </summary>
		public class ENG_BOM : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;

			#region Static Constructor
			static ENG_BOM()
			{
				// Key column FID, the same alias used by BillHead and BD_TaxRate. Each of these
				// registrations is made on its own type descriptor, ENG_BOMType here.
				IdProperty = ENG_BOMType.RegisterSimpleProperty(
					/*Property name*/"Id",
					/*Property type*/typeof(Int64),
					/*Getter*/null,
					/*Is localizable*/false
					,new SimplePropertyAttribute(true) { Alias = "FID" }//物料清单id
					                               );
				
			
			}
			#endregion Static Constructor
			
			#region Instance Constructor
	
			public ENG_BOM(DynamicObject obj): base(obj) {}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator ENG_BOM(DynamicObject obj)
			{
				return obj == null ? null : new ENG_BOM(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///内码
			/// </summary>
			public Int64 Id
			{
				get { return ((Int64)(IdProperty.GetValue(DataEntity))); }
			}
		
			#endregion Property
		}
		
		/// <summary>
	///FPOOrderEntry_Link
	/// </summary>
		public partial class FPOOrderEntry_Link : IdView
		{
			/// <summary>
			/// Twelve descriptors for the link row fields. As static readonly fields, they can only
			/// be assigned by a static initializer or static constructor of this class.
			/// </summary>
			public static readonly DynamicProperty FLinkAmountProperty;
			public static readonly DynamicProperty FLinkSStateProperty;
			public static readonly DynamicProperty FLinkTrackerIdProperty;
			public static readonly DynamicProperty FLnk1AmountProperty;
			public static readonly DynamicProperty FLnk1SStateProperty;
			public static readonly DynamicProperty FLnk1TrackerIdProperty;
			public static readonly DynamicProperty FLnkAmountProperty;
			public static readonly DynamicProperty FLnkSStateProperty;
			public static readonly DynamicProperty FLnkTrackerIdProperty;
			public static readonly DynamicProperty SBillIdProperty;
			public static readonly DynamicProperty SIdProperty;
			public static readonly DynamicProperty STableIdProperty;
			
			#region Instance Constructor
	
			/// <summary>
			/// The single-argument constructor, which the implicit conversion below uses.
			/// </summary>
			public FPOOrderEntry_Link(DynamicObject obj): base(obj) {}
			/// <summary>
			/// An overload that also passes an IDynamicFormModel to the base class. No other
			/// wrapper in this file has such a constructor.
			/// </summary>
			public FPOOrderEntry_Link(IDynamicFormModel model, DynamicObject dataEntity)
            : base(model, dataEntity)
			{}
			/// <summary>
			///创建一个动态对象包装对象
			/// </summary>
			/// <remarks><para>!注意：如果obj为空，则返回一个空对象！</para></remarks>
			/// <param name="obj">需要包装的动态对象</param>
			public static implicit operator FPOOrderEntry_Link(DynamicObject obj)
			{
				// Builds the wrapper through the single-argument constructor, so a wrapper made by
				// conversion is created without a form model argument.
				return obj == null ? null : new FPOOrderEntry_Link(obj);
			}
			#endregion Instance Constructor
			
			#region Property
		
			/// <summary>
			///累计下游单据金额
			/// </summary>
			public String FLinkAmount
			{
				// Every property in this class is typed String, including the amounts and states.
				// The getters use reference casts, so null passes through.
				get { return ((String)(FLinkAmountProperty.GetValue(DataEntity))); }
				// Each setter calls the base SetValue with the descriptor, a key made of the
				// entity key, an underscore and the field key, then DataEntity and the value. Here
				// the key is FPOOrderEntry_Link_FLinkAmount.
				set { SetValue(FLinkAmountProperty, "FPOOrderEntry_Link_FLinkAmount",DataEntity, value); }
			}
		
			/// <summary>
			///下游单据关闭状态
			/// </summary>
			public String FLinkSState
			{
				get { return ((String)(FLinkSStateProperty.GetValue(DataEntity))); }
				set { SetValue(FLinkSStateProperty, "FPOOrderEntry_Link_FLinkSState",DataEntity, value); }
			}
		
			/// <summary>
			///关联跟踪表内码
			/// </summary>
			public String FLinkTrackerId
			{
				get { return ((String)(FLinkTrackerIdProperty.GetValue(DataEntity))); }
				set { SetValue(FLinkTrackerIdProperty, "FPOOrderEntry_Link_FLinkTrackerId",DataEntity, value); }
			}
		
			/// <summary>
			///源单本次下推单据金额
			/// </summary>
			public String FLnk1Amount
			{
				// The FLnk1 fields form a third group beside FLink and FLnk, each with its own
				// amount, state and tracker id.
				get { return ((String)(FLnk1AmountProperty.GetValue(DataEntity))); }
				set { SetValue(FLnk1AmountProperty, "FPOOrderEntry_Link_FLnk1Amount",DataEntity, value); }
			}
		
			/// <summary>
			///源单关闭状态
			/// </summary>
			public String FLnk1SState
			{
				get { return ((String)(FLnk1SStateProperty.GetValue(DataEntity))); }
				set { SetValue(FLnk1SStateProperty, "FPOOrderEntry_Link_FLnk1SState",DataEntity, value); }
			}
		
			/// <summary>
			///关联关系内码
			/// </summary>
			public String FLnk1TrackerId
			{
				get { return ((String)(FLnk1TrackerIdProperty.GetValue(DataEntity))); }
				set { SetValue(FLnk1TrackerIdProperty, "FPOOrderEntry_Link_FLnk1TrackerId",DataEntity, value); }
			}
		
			/// <summary>
			///累计源单下推单据金额
			/// </summary>
			public String FLnkAmount
			{
				get { return ((String)(FLnkAmountProperty.GetValue(DataEntity))); }
				set { SetValue(FLnkAmountProperty, "FPOOrderEntry_Link_FLnkAmount",DataEntity, value); }
			}
		
			/// <summary>
			///源单关闭状态
			/// </summary>
			public String FLnkSState
			{
				get { return ((String)(FLnkSStateProperty.GetValue(DataEntity))); }
				set { SetValue(FLnkSStateProperty, "FPOOrderEntry_Link_FLnkSState",DataEntity, value); }
			}
		
			/// <summary>
			///关联跟踪表内码
			/// </summary>
			public String FLnkTrackerId
			{
				get { return ((String)(FLnkTrackerIdProperty.GetValue(DataEntity))); }
				set { SetValue(FLnkTrackerIdProperty, "FPOOrderEntry_Link_FLnkTrackerId",DataEntity, value); }
			}
		
			/// <summary>
			///源单表头内码
			/// </summary>
			public String SBillId
			{
				// The property name drops the F prefix, but the key string keeps it: SBillId
				// writes through FPOOrderEntry_Link_FSBillId, and SId and STableId follow the same
				// rule.
				get { return ((String)(SBillIdProperty.GetValue(DataEntity))); }
				set { SetValue(SBillIdProperty, "FPOOrderEntry_Link_FSBillId",DataEntity, value); }
			}
		
			/// <summary>
			///源单分录行内码
			/// </summary>
			public String SId
			{
				get { return ((String)(SIdProperty.GetValue(DataEntity))); }
				set { SetValue(SIdProperty, "FPOOrderEntry_Link_FSId",DataEntity, value); }
			}
		
			/// <summary>
			///源单分录表标识
			/// </summary>
			public String STableId
			{
				get { return ((String)(STableIdProperty.GetValue(DataEntity))); }
				set { SetValue(STableIdProperty, "FPOOrderEntry_Link_FSTableId",DataEntity, value); }
			}
		
			#endregion Property
		}
		
    }
}
