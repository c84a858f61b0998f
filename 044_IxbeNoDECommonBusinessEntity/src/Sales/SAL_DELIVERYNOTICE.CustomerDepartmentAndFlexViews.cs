/*
 * Wraps platform DynamicObject rows in typed views nested in SAL_DELIVERYNOTICE, so code can read
 * customer, department and flex detail values by property instead of by string key. Each view
 * keeps its row as DataEntity and reads or writes it through static DynamicProperty handles. The
 * static constructors of BD_CUSTOMER and BD_Department register their handles against a type
 * descriptor before any instance is created. Most reference fields appear twice: a complex
 * property that returns the referenced row as another view, and an _Id property that holds the raw
 * key stored in the named column.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	using Kingdee.BOS;
	using Kingdee.BOS.Core;
	using Kingdee.BOS.Core.Util;
	using Kingdee.BOS.Core.Metadata;
	using Kingdee.BOS.Core.DynamicForm;
	using Kingdee.BOS.Orm;
	using Kingdee.BOS.Orm.Metadata;
	using Kingdee.BOS.Orm.DataEntity;
	using Kingdee.BOS.Orm.Metadata.DataEntity;

	public partial class SAL_DELIVERYNOTICE : IdView
	{
		/// <summary>
		/// Read-only view over a customer row. Every accessor is a getter, so any change has to be
		/// made on the underlying DataEntity.
		/// </summary>
		public class BD_CUSTOMER : NameNumberMasterIdView
		{
			/// <summary>
			/// Runs once, before BD_CUSTOMER is first used, and fills every static handle that the
			/// getters below read. Each call registers against BD_CUSTOMERType, so that descriptor
			/// and the element types passed in must already be set when this runs.
			/// </summary>
			static BD_CUSTOMER()
			{
				// Collection properties register a child element type. The list getters later cast
				// the stored value to DynamicObjectCollection.
				BD_CUSTCONTACTListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTCONTACT", BD_CUSTCONTACTType);
				BD_CUSTLOCATIONListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTLOCATION", BD_CUSTLOCATIONType);
				// Complex properties carry DbIgnoreAttribute, so they get no column of their own.
				// The key for the same reference is registered next as a simple property whose
				// Alias names the column; for example, CustTypeId reads its key from FCUSTTYPEID.
				CustTypeIdProperty = BD_CUSTOMERType.RegisterComplexProperty("CustTypeId", BOS_ASSISTANTDATA_SELECTType, new DbIgnoreAttribute());
				// This key is a string, while the other keys here are long. Only CustTypeId_Id and
				// TaxType_Id use string.
				CustTypeId_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("CustTypeId_Id", typeof(string), null, new SimplePropertyAttribute() {Alias = @"FCUSTTYPEID"});
				DISCOUNTLISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("DISCOUNTLISTID", BD_SAL_DiscountListType, new DbIgnoreAttribute());
				DISCOUNTLISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("DISCOUNTLISTID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FDISCOUNTLISTID"});
				// Unlike every other simple property in this class, Id is registered with a
				// SimplePropertyAttribute built with true, and it maps to FCUSTID.
				IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("Id", typeof(long), null, new SimplePropertyAttribute(true) {Alias = @"FCUSTID"});
				PRICELISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("PRICELISTID", BD_SAL_PriceListType, new DbIgnoreAttribute());
				PRICELISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("PRICELISTID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FPRICELISTID"});
				RECCONDITIONIDProperty = BD_CUSTOMERType.RegisterComplexProperty("RECCONDITIONID", BD_RecConditionType, new DbIgnoreAttribute());
				RECCONDITIONID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FRECCONDITIONID"});
				SALDEPTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALDEPTID", BD_DepartmentType, new DbIgnoreAttribute());
				SALDEPTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FSALDEPTID"});
				SALGROUPIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALGROUPID", BD_OperatorGroupType, new DbIgnoreAttribute());
				SALGROUPID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FSALGROUPID"});
				SELLERProperty = BD_CUSTOMERType.RegisterComplexProperty("SELLER", BD_SalerType, new DbIgnoreAttribute());
				SELLER_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FSELLER"});
				SETTLETYPEIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SETTLETYPEID", BD_SETTLETYPEType, new DbIgnoreAttribute());
				SETTLETYPEID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SETTLETYPEID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FSETTLETYPEID"});
				TaxTypeProperty = BD_CUSTOMERType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, new DbIgnoreAttribute());
				TaxType_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, new SimplePropertyAttribute() {Alias = @"FTAXTYPE"});
				TRADINGCURRIDProperty = BD_CUSTOMERType.RegisterComplexProperty("TRADINGCURRID", BD_CurrencyType, new DbIgnoreAttribute());
				TRADINGCURRID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRADINGCURRID_Id", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FTRADINGCURRID"});
				// TRANSLEADTIME is a plain long value with no paired reference property.
				TRANSLEADTIMEProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRANSLEADTIME", typeof(long), null, new SimplePropertyAttribute() {Alias = @"FTRANSLEADTIME"});
			}
			
			/// <summary>
			/// Getters read through DataEntity each time they are called and keep no values of
			/// their own, except the two collection wrappers.
			/// </summary>
			public BD_CUSTOMER(DynamicObject obj) : base(obj)
			{
			}
			
			/// <summary>
			/// Lets a DynamicObject be cast straight to BD_CUSTOMER. A null row converts to null
			/// rather than to a view around null.
			/// </summary>
			public static implicit operator BD_CUSTOMER(DynamicObject obj)
			{
				if ( obj != null) return new BD_CUSTOMER(obj); return null;
			}
			
			public static readonly DynamicProperty BD_CUSTCONTACTListProperty;
			
			/// <summary>
			/// Cache for the wrapper. It stays null until BD_CUSTCONTACTList is first read.
			/// </summary>
			private DynamicObjectViewCollection<BD_CUSTCONTACT> _BD_CUSTCONTACTList;
			
			public DynamicObjectViewCollection<BD_CUSTCONTACT> BD_CUSTCONTACTList
			{
				get
				{
					// The ?? builds the wrapper at most once per view instance. Later reads return
					// that same wrapper, even if the row's property is later pointed at a
					// different collection object.
					this._BD_CUSTCONTACTList = this._BD_CUSTCONTACTList ?? new DynamicObjectViewCollection<BD_CUSTCONTACT>((DynamicObjectCollection)BD_CUSTCONTACTListProperty.GetValue(DataEntity));
					return this._BD_CUSTCONTACTList;
				}
			}
			
			public static readonly DynamicProperty BD_CUSTLOCATIONListProperty;
			
			private DynamicObjectViewCollection<BD_CUSTLOCATION> _BD_CUSTLOCATIONList;
			
			public DynamicObjectViewCollection<BD_CUSTLOCATION> BD_CUSTLOCATIONList
			{
				get
				{
					// Same build-once caching as the contact list, applied to the location child
					// rows.
					this._BD_CUSTLOCATIONList = this._BD_CUSTLOCATIONList ?? new DynamicObjectViewCollection<BD_CUSTLOCATION>((DynamicObjectCollection)BD_CUSTLOCATIONListProperty.GetValue(DataEntity));
					return this._BD_CUSTLOCATIONList;
				}
			}
			
			public static readonly DynamicProperty CustTypeIdProperty;
			
			public BOS_ASSISTANTDATA_SELECT CustTypeId
			{
				get
				{
					// The (DynamicObject) cast is needed because GetValue returns object. It
					// throws if the stored value has any other type, while null passes through.
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)CustTypeIdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty CustTypeId_IdProperty;
			
			public string CustTypeId_Id
			{
				get
				{
					// A string cast accepts null, so a missing key comes back as null instead of
					// throwing.
					return (string)CustTypeId_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty DISCOUNTLISTIDProperty;
			
			public BD_SAL_DiscountList DISCOUNTLISTID
			{
				get
				{
					return (BD_SAL_DiscountList)(DynamicObject)DISCOUNTLISTIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty DISCOUNTLISTID_IdProperty;
			
			public long DISCOUNTLISTID_Id
			{
				get
				{
					// Unboxing to long needs a boxed long in the row. A null, or a boxed value of
					// another numeric type such as int, throws instead of giving 0. The same rule
					// holds for every long getter in this file.
					return (long)DISCOUNTLISTID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty IdProperty;
			
			public long Id
			{
				get
				{
					// Reads the customer's primary key, and the same unboxing rule applies.
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty PRICELISTIDProperty;
			
			public BD_SAL_PriceList PRICELISTID
			{
				get
				{
					return (BD_SAL_PriceList)(DynamicObject)PRICELISTIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty PRICELISTID_IdProperty;
			
			public long PRICELISTID_Id
			{
				get
				{
					return (long)PRICELISTID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty RECCONDITIONIDProperty;
			
			public BD_RecCondition RECCONDITIONID
			{
				get
				{
					return (BD_RecCondition)(DynamicObject)RECCONDITIONIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty RECCONDITIONID_IdProperty;
			
			public long RECCONDITIONID_Id
			{
				get
				{
					return (long)RECCONDITIONID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SALDEPTIDProperty;
			
			public BD_Department SALDEPTID
			{
				get
				{
					// Goes through BD_Department's null-preserving conversion, so this returns
					// null when the row holds no department.
					return (BD_Department)(DynamicObject)SALDEPTIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SALDEPTID_IdProperty;
			
			public long SALDEPTID_Id
			{
				get
				{
					return (long)SALDEPTID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SALGROUPIDProperty;
			
			public BD_OperatorGroup SALGROUPID
			{
				get
				{
					return (BD_OperatorGroup)(DynamicObject)SALGROUPIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SALGROUPID_IdProperty;
			
			public long SALGROUPID_Id
			{
				get
				{
					return (long)SALGROUPID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SELLERProperty;
			
			public BD_Saler SELLER
			{
				get
				{
					return (BD_Saler)(DynamicObject)SELLERProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SELLER_IdProperty;
			
			public long SELLER_Id
			{
				get
				{
					return (long)SELLER_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SETTLETYPEIDProperty;
			
			public BD_SETTLETYPE SETTLETYPEID
			{
				get
				{
					// Returns the settlement type as a BD_SETTLETYPE view, while SETTLETYPEID_Id
					// below reads only its long key from FSETTLETYPEID.
					return (BD_SETTLETYPE)(DynamicObject)SETTLETYPEIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty SETTLETYPEID_IdProperty;
			
			public long SETTLETYPEID_Id
			{
				get
				{
					return (long)SETTLETYPEID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty TaxTypeProperty;
			
			public BOS_ASSISTANTDATA_SELECT TaxType
			{
				get
				{
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxTypeProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty TaxType_IdProperty;
			
			public string TaxType_Id
			{
				get
				{
					// Returns null when no tax type key is stored, because of the string cast.
					return (string)TaxType_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty TRADINGCURRIDProperty;
			
			public BD_Currency TRADINGCURRID
			{
				get
				{
					return (BD_Currency)(DynamicObject)TRADINGCURRIDProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty TRADINGCURRID_IdProperty;
			
			public long TRADINGCURRID_Id
			{
				get
				{
					return (long)TRADINGCURRID_IdProperty.GetValue(DataEntity);
				}
			}
			
			public static readonly DynamicProperty TRANSLEADTIMEProperty;
			
			public long TRANSLEADTIME
			{
				get
				{
					// Read as a bare number. This code does not fix its unit.
					return (long)TRANSLEADTIMEProperty.GetValue(DataEntity);
				}
			}
		}
		
		/// <summary>
		/// Minimal view over a department row that maps only its key.
		/// </summary>
		public class BD_Department : NameNumberMasterIdView
		{
			static BD_Department()
			{
				// Registers only Id, mapped to FDEPTID with the same true flag used for the
				// customer's Id.
				IdProperty = BD_DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, new SimplePropertyAttribute(true) {Alias = @"FDEPTID"});
			}
			
			public BD_Department(DynamicObject obj) : base(obj)
			{
			}
			
			/// <summary>
			/// Null in gives null out. SALDEPTID relies on this when the customer has no
			/// department.
			/// </summary>
			public static implicit operator BD_Department(DynamicObject obj)
			{
				if ( obj != null) return new BD_Department(obj); return null;
			}
			
			public static readonly DynamicProperty IdProperty;
			
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}
		}
		
		public partial class BD_FLEXSITEMDETAILV : IdView
		{
			/// <summary>
			/// This view is writable: each property has a setter that writes through its static
			/// handle into DataEntity.
			/// </summary>
			public BD_FLEXSITEMDETAILV(DynamicObject obj) : base(obj)
			{
			}
			
			/// <summary>
			/// Passes an IDynamicFormModel to the base together with the row. The single-argument
			/// constructor and the implicit conversion do not supply one.
			/// </summary>
			public BD_FLEXSITEMDETAILV(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
			{
			}
			
			/// <summary>
			/// Same null-preserving conversion as the views above.
			/// </summary>
			public static implicit operator BD_FLEXSITEMDETAILV(DynamicObject obj)
			{
				if ( obj != null) return new BD_FLEXSITEMDETAILV(obj); return null;
			}
			
			/// <summary>
			/// F10001 and F10002 share one pattern: a reference to an ASSISTANTDATAENTRY row plus
			/// its string key.
			/// </summary>
			public static readonly DynamicProperty F10001Property;
			
			public ASSISTANTDATAENTRY F10001
			{
				get
				{
					return (ASSISTANTDATAENTRY)(DynamicObject)F10001Property.GetValue(DataEntity);
				}
				set
				{
					// Stores the wrapped row, not the view, and assigning null clears the
					// reference. This writes only the reference; F10001_Id is a separate property
					// with its own setter.
					F10001Property.SetValue(DataEntity, value == null ? null : ((DynamicObjectView)value).DataEntity);
				}
			}
			
			public static readonly DynamicProperty F10001_IdProperty;
			
			public string F10001_Id
			{
				get
				{
					return (string)F10001_IdProperty.GetValue(DataEntity);
				}
				set
				{
					// Writes the raw key exactly as given, null included.
					F10001_IdProperty.SetValue(DataEntity, value);
				}
			}
			
			public static readonly DynamicProperty F10002Property;
			
			public ASSISTANTDATAENTRY F10002
			{
				get
				{
					return (ASSISTANTDATAENTRY)(DynamicObject)F10002Property.GetValue(DataEntity);
				}
				set
				{
					// Same unwrap-and-store step as F10001, so a null view clears the reference.
					F10002Property.SetValue(DataEntity, value == null ? null : ((DynamicObjectView)value).DataEntity);
				}
			}
			
			public static readonly DynamicProperty F10002_IdProperty;
			
			public string F10002_Id
			{
				get
				{
					return (string)F10002_IdProperty.GetValue(DataEntity);
				}
				set
				{
					// Writes the key for F10002 unchanged.
					F10002_IdProperty.SetValue(DataEntity, value);
				}
			}
			
			public static readonly DynamicProperty OPCODEProperty;
			
			/// <summary>
			/// OPCODE is a plain string with no reference pair.
			/// </summary>
			public string OPCODE
			{
				get
				{
					return (string)OPCODEProperty.GetValue(DataEntity);
				}
				set
				{
					// Stores the value unchanged, null included.
					OPCODEProperty.SetValue(DataEntity, value);
				}
			}
		}
	}
}
