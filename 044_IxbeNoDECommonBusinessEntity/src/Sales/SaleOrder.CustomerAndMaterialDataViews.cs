/*
 * Wraps raw sales-order records held as Kingdee DynamicObject data in nested view classes that
 * expose their fields as typed C# properties. Each class registers its DynamicProperty handles
 * once, in a static constructor, against its dynamic type. Every getter then reads through those
 * handles from DataEntity, and the flex-detail view's setters write through them. A referenced
 * record appears as a pair: an object-valued property, plus an _Id property that carries the
 * column alias. Implicit conversions from DynamicObject let getters turn stored values into views,
 * mapping null to null; the customer contact list is wrapped lazily and cached.
 */
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using System.Data;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SaleOrder : Kingdee.BOS.Core.Util.IdView
	{
		public partial class BD_CUSTOMER : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			/// <summary>
			/// Contact entries of the customer, exposed as a collection of BD_CUSTCONTACT views
			/// over the stored DynamicObjectCollection.
			/// </summary>
			public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<BD_CUSTCONTACT> BD_CUSTCONTACTList
			{
				get
				{
					// The ?? builds the wrapper only on the first read and caches it in
					// _BD_CUSTCONTACTList. Later reads return that same wrapper, built around
					// whatever collection the property held at the first read. The cast throws
					// InvalidCastException if the stored value is not a DynamicObjectCollection.
					_BD_CUSTCONTACTList = _BD_CUSTCONTACTList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<BD_CUSTCONTACT>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)BD_CUSTCONTACTListProperty.GetValue(DataEntity));
					return _BD_CUSTCONTACTList;
				}
			}

			public BOS_ASSISTANTDATA_SELECT CustTypeId
			{
				get
				{
					// GetValue returns object, so the value is first cast to DynamicObject; only
					// then can a conversion to the view type apply, since C# allows no
					// user-defined conversion from object. Every object-valued getter in this file
					// uses the same two-step cast.
					return (BOS_ASSISTANTDATA_SELECT)(Kingdee.BOS.Orm.DataEntity.DynamicObject)CustTypeIdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Unlike the other _Id keys of this view, this one is a string, registered as
			/// typeof(string) with alias FCUSTTYPEID.
			/// </summary>
			public string CustTypeId_Id
			{
				get
				{
					return (string)CustTypeId_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_SAL_DiscountList DISCOUNTLISTID
			{
				get
				{
					return (BD_SAL_DiscountList)(Kingdee.BOS.Orm.DataEntity.DynamicObject)DISCOUNTLISTIDProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Unboxing to long needs a boxed long in the property. A null value makes the cast
			/// throw NullReferenceException, and a boxed value of another numeric type, such as
			/// int, throws InvalidCastException. The same holds for every long getter in this file.
			/// </summary>
			public long DISCOUNTLISTID_Id
			{
				get
				{
					return (long)DISCOUNTLISTID_IdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Key of the customer record. Its registration is the only one in BD_CUSTOMER that
			/// passes true to SimplePropertyAttribute, with alias FCUSTID.
			/// </summary>
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			public BD_SAL_PriceList PRICELISTID
			{
				get
				{
					return (BD_SAL_PriceList)(Kingdee.BOS.Orm.DataEntity.DynamicObject)PRICELISTIDProperty.GetValue(DataEntity);
				}
			}

			public long PRICELISTID_Id
			{
				get
				{
					return (long)PRICELISTID_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_RecCondition RECCONDITIONID
			{
				get
				{
					return (BD_RecCondition)(Kingdee.BOS.Orm.DataEntity.DynamicObject)RECCONDITIONIDProperty.GetValue(DataEntity);
				}
			}

			public long RECCONDITIONID_Id
			{
				get
				{
					return (long)RECCONDITIONID_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_Department SALDEPTID
			{
				get
				{
					return (BD_Department)(Kingdee.BOS.Orm.DataEntity.DynamicObject)SALDEPTIDProperty.GetValue(DataEntity);
				}
			}

			public long SALDEPTID_Id
			{
				get
				{
					return (long)SALDEPTID_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_OperatorGroup SALGROUPID
			{
				get
				{
					return (BD_OperatorGroup)(Kingdee.BOS.Orm.DataEntity.DynamicObject)SALGROUPIDProperty.GetValue(DataEntity);
				}
			}

			public long SALGROUPID_Id
			{
				get
				{
					return (long)SALGROUPID_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_Saler SELLER
			{
				get
				{
					return (BD_Saler)(Kingdee.BOS.Orm.DataEntity.DynamicObject)SELLERProperty.GetValue(DataEntity);
				}
			}

			public long SELLER_Id
			{
				get
				{
					return (long)SELLER_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_SETTLETYPE SETTLETYPEID
			{
				get
				{
					return (BD_SETTLETYPE)(Kingdee.BOS.Orm.DataEntity.DynamicObject)SETTLETYPEIDProperty.GetValue(DataEntity);
				}
			}

			public long SETTLETYPEID_Id
			{
				get
				{
					return (long)SETTLETYPEID_IdProperty.GetValue(DataEntity);
				}
			}

			public BD_Currency TRADINGCURRID
			{
				get
				{
					return (BD_Currency)(Kingdee.BOS.Orm.DataEntity.DynamicObject)TRADINGCURRIDProperty.GetValue(DataEntity);
				}
			}

			public long TRADINGCURRID_Id
			{
				get
				{
					return (long)TRADINGCURRID_IdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Plain scalar with no object-valued partner, mapped to FTRANSLEADTIME.
			/// </summary>
			public long TRANSLEADTIME
			{
				get
				{
					return (long)TRANSLEADTIMEProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Runs once, before the first use of BD_CUSTOMER, so every handle the getters read
			/// through is assigned before any getter can run. Each call registers a named property
			/// on BD_CUSTOMERType and stores the returned handle in the matching static field.
			/// </summary>
			static BD_CUSTOMER()
			{
				// The contact list is registered as a collection whose items are of
				// BD_CUSTCONTACTType; it is the only collection property of this view.
				BD_CUSTCONTACTListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTCONTACT", BD_CUSTCONTACTType, null);
				// Each reference is registered twice. The object-valued property is marked
				// DbIgnoreAttribute, and the next line registers its _Id partner with a
				// SimplePropertyAttribute alias, so only the key carries a column name. The pairs
				// below follow the same pattern.
				CustTypeIdProperty = BD_CUSTOMERType.RegisterComplexProperty("CustTypeId", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
				CustTypeId_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("CustTypeId_Id", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FCUSTTYPEID" });
				DISCOUNTLISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("DISCOUNTLISTID", BD_SAL_DiscountListType, false, new DbIgnoreAttribute());
				DISCOUNTLISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("DISCOUNTLISTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FDISCOUNTLISTID" });
				// Passing true here, and only for Id registrations in this file, sets this
				// property apart from the other simple properties.
				IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FCUSTID" });
				PRICELISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("PRICELISTID", BD_SAL_PriceListType, false, new DbIgnoreAttribute());
				PRICELISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("PRICELISTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FPRICELISTID" });
				RECCONDITIONIDProperty = BD_CUSTOMERType.RegisterComplexProperty("RECCONDITIONID", BD_RecConditionType, false, new DbIgnoreAttribute());
				RECCONDITIONID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FRECCONDITIONID" });
				SALDEPTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALDEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());
				SALDEPTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALDEPTID" });
				SALGROUPIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
				SALGROUPID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALGROUPID" });
				SELLERProperty = BD_CUSTOMERType.RegisterComplexProperty("SELLER", BD_SalerType, false, new DbIgnoreAttribute());
				SELLER_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSELLER" });
				SETTLETYPEIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SETTLETYPEID", BD_SETTLETYPEType, false, new DbIgnoreAttribute());
				SETTLETYPEID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SETTLETYPEID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSETTLETYPEID" });
				TRADINGCURRIDProperty = BD_CUSTOMERType.RegisterComplexProperty("TRADINGCURRID", BD_CurrencyType, false, new DbIgnoreAttribute());
				TRADINGCURRID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRADINGCURRID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FTRADINGCURRID" });
				TRANSLEADTIMEProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRANSLEADTIME", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FTRANSLEADTIME" });
			}
		}
		/// <summary>
		/// Department record; only its Id, aliased FDEPTID, is exposed. SALDEPTID returns views of
		/// this type.
		/// </summary>
		public class BD_Department : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Lets object-valued getters such as SALDEPTID convert a stored DynamicObject into
			/// this view. A null object yields null rather than a view around null, so callers must
			/// check the reference before reading Id.
			/// </summary>
			public static implicit operator BD_Department(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_Department(obj);
				}
				return null;
			}
			public BD_Department(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_Department()
			{
				IdProperty = BD_DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FDEPTID" });
			}
		}
		/// <summary>
		/// Unlike the read-only views around it, this view has setters, so it can change the
		/// wrapped record as well as read it. It derives from IdView rather than a name-number
		/// view.
		/// </summary>
		public class BD_FLEXSITEMDETAILV : Kingdee.BOS.Core.Util.IdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Flex4Property;
			public ASSISTANTDATAENTRY Flex4
			{
				get
				{
					return (ASSISTANTDATAENTRY)(Kingdee.BOS.Orm.DataEntity.DynamicObject)Flex4Property.GetValue(DataEntity);
				}
				set
				{
					// The setter unwraps the view back to its DynamicObject before storing it,
					// because the property holds DynamicObject values, not views. Assigning null
					// clears the reference. This setter writes only Flex4, and Flex4_Id is set
					// through its own property.
					Flex4Property.SetValue(this.DataEntity, (value == null ? null : ((Kingdee.BOS.Orm.DataEntity.DynamicObjectView)value).DataEntity));
				}
			}

			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Flex4_IdProperty;
			/// <summary>
			/// String key of the Flex4 reference, aliased FFLEX4; the setter stores the value as
			/// given, null included.
			/// </summary>
			public string Flex4_Id
			{
				get
				{
					return (string)Flex4_IdProperty.GetValue(DataEntity);
				}
				set
				{
					Flex4_IdProperty.SetValue(this.DataEntity, value);
				}
			}

			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OPCODEProperty;
			/// <summary>
			/// String value aliased FOPCODE, read and written directly with no conversion.
			/// </summary>
			public string OPCODE
			{
				get
				{
					return (string)OPCODEProperty.GetValue(DataEntity);
				}
				set
				{
					OPCODEProperty.SetValue(this.DataEntity, value);
				}
			}

			public static implicit operator BD_FLEXSITEMDETAILV(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_FLEXSITEMDETAILV(obj);
				}
				return null;
			}
			public BD_FLEXSITEMDETAILV(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }
			/// <summary>
			/// Also hands an IDynamicFormModel to the base view together with the data, for callers
			/// that hold a form model.
			/// </summary>
			public BD_FLEXSITEMDETAILV(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : base(model, dataEntity) { }
			/// <summary>
			/// Registers Flex4 as an ignored complex property, paired with its string key Flex4_Id,
			/// and registers OPCODE as a plain string.
			/// </summary>
			static BD_FLEXSITEMDETAILV()
			{
				Flex4Property = BD_FLEXSITEMDETAILVType.RegisterComplexProperty("Flex4", ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
				Flex4_IdProperty = BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("Flex4_Id", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FFLEX4" });
				OPCODEProperty = BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FOPCODE" });
			}
		}
		/// <summary>
		/// Lot record exposing only its Id, aliased FLOTID.
		/// </summary>
		public class BD_LOTMASTER : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			public static implicit operator BD_LOTMASTER(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_LOTMASTER(obj);
				}
				return null;
			}
			public BD_LOTMASTER(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_LOTMASTER()
			{
				IdProperty = BD_LOTMASTERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FLOTID" });
			}
		}
		/// <summary>
		/// Material record exposing only its Id, aliased FMATERIALID.
		/// </summary>
		public class BD_MATERIAL : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			public static implicit operator BD_MATERIAL(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_MATERIAL(obj);
				}
				return null;
			}
			public BD_MATERIAL(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_MATERIAL()
			{
				IdProperty = BD_MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FMATERIALID" });
			}
		}
		/// <summary>
		/// Material-category record exposing only its Id, aliased FCATEGORYID.
		/// </summary>
		public class BD_MATERIALCATEGORY : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			public static implicit operator BD_MATERIALCATEGORY(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_MATERIALCATEGORY(obj);
				}
				return null;
			}
			public BD_MATERIALCATEGORY(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_MATERIALCATEGORY()
			{
				IdProperty = BD_MATERIALCATEGORYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FCATEGORYID" });
			}
		}
		/// <summary>
		/// Derives from IdView and exposes a single reference pair, PlanBOMId and PlanBOMId_Id,
		/// rather than its own Id.
		/// </summary>
		public class BD_MaterialPlanEntry : Kingdee.BOS.Core.Util.IdView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PlanBOMIdProperty;
			public ENG_BOM PlanBOMId
			{
				get
				{
					// Returns null when no DynamicObject is stored, through the same two-step cast
					// as the other object-valued getters.
					return (ENG_BOM)(Kingdee.BOS.Orm.DataEntity.DynamicObject)PlanBOMIdProperty.GetValue(DataEntity);
				}
			}

			/// <summary>
			/// Key of the referenced ENG_BOM, aliased FPLANBOMID. Like the other long keys, it
			/// throws if the stored value is null.
			/// </summary>
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PlanBOMId_IdProperty;
			public long PlanBOMId_Id
			{
				get
				{
					return (long)PlanBOMId_IdProperty.GetValue(DataEntity);
				}
			}

			public static implicit operator BD_MaterialPlanEntry(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_MaterialPlanEntry(obj);
				}
				return null;
			}
			public BD_MaterialPlanEntry(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_MaterialPlanEntry()
			{
				PlanBOMIdProperty = BD_MaterialPlanEntryType.RegisterComplexProperty("PlanBOMId", ENG_BOMType, false, new DbIgnoreAttribute());
				PlanBOMId_IdProperty = BD_MaterialPlanEntryType.RegisterSimpleProperty("PlanBOMId_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FPLANBOMID" });
			}
		}
		/// <summary>
		/// Derives from NameNumberView rather than NameNumberMasterIdView. Its Id is registered
		/// with alias FEntryId instead of a header-style key name. SALGROUPID returns views of this
		/// type.
		/// </summary>
		public class BD_OperatorGroup : Kingdee.BOS.Core.Util.NameNumberView
		{
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(DataEntity);
				}
			}

			public static implicit operator BD_OperatorGroup(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_OperatorGroup(obj);
				}
				return null;
			}
			public BD_OperatorGroup(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }

			static BD_OperatorGroup()
			{
				IdProperty = BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryId" });
			}
		}
		public partial class BD_RATETYPE : Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			/// <summary>
			/// These three handles are static readonly, so only a static initializer or
			/// BD_RATETYPE's static constructor can assign them. Until one does, they stay null.
			/// </summary>
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DigitsProperty;
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
			public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ReverseDigitsProperty;
			public BD_RATETYPE(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }
		}
	}
}
