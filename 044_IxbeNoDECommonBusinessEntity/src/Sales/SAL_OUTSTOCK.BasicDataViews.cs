/*
 * Declares typed wrappers over DynamicObject instances for several referenced base-data records,
 * nested as partial classes of SAL_OUTSTOCK. Each wrapper's static constructor registers its
 * fields on a matching SAL_OUTSTOCK.<name>Type dynamic type and keeps the returned DynamicProperty
 * objects in static readonly fields. Instance getters then read values from the wrapped DataEntity
 * through those shared descriptors. A referenced record usually appears as two registered
 * properties: a complex one typed by another SAL_OUTSTOCK type and tagged with DbIgnoreAttribute,
 * and a simple _Id property that carries the column alias. Implicit operators let a DynamicObject
 * be assigned straight to a wrapper, and a null source passes through as null.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
namespace IxbeNo.DE.Common.BusinessEntity.Sales{
public partial class SAL_OUTSTOCK : IdView{


	/// <summary>
	/// BD_FLEXSITEMDETAILV
	/// </summary>
	public partial class BD_FLEXSITEMDETAILV : IdView{
		/// <summary>
		/// Runs once, before the class is first used, and fills the static DynamicProperty fields
		/// of this class before any member that reads them runs. Each complex property is followed
		/// by its _Id twin. The twin's alias is the property name without the _Id suffix, prefixed
		/// by F: for example, F10001_Id maps to FF10001.
		/// </summary>
		static BD_FLEXSITEMDETAILV()
		{
			// F10001 points at a BD_CUSTOMERType record and F10002 at a SupplierType record, and
			// both ids are stored as long.
			F10001Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10001", SAL_OUTSTOCK.BD_CUSTOMERType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10001_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10001_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10001"}});
			F10002Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10002", SAL_OUTSTOCK.SupplierType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10002_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10002_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10002"}});
			F10004Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10004", SAL_OUTSTOCK.ASSISTANTDATAENTRYType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			// Unlike the other id fields here, F10004_Id and F10005_Id are registered as string,
			// matching their ASSISTANTDATAENTRYType references, so code reading them must not cast
			// to long.
			F10004_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10004_Id", typeof(string), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10004"}});
			F10005Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10005", SAL_OUTSTOCK.ASSISTANTDATAENTRYType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10005_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10005_Id", typeof(string), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10005"}});
			// F10006 is a plain long with no complex reference registered beside it.
			F10006Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10006", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10006"}});
			// F10007, F10009 and F10011 follow the same pairing against ORMBD_ACCOUNType,
			// AccountBookType and BD_AccountGroupType, and each of their ids is a long.
			F10007Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10007", SAL_OUTSTOCK.ORMBD_ACCOUNType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10007_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10007_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10007"}});
			F10009Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10009", SAL_OUTSTOCK.AccountBookType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10009_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10009_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10009"}});
			F10011Property = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10011", SAL_OUTSTOCK.BD_AccountGroupType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10011_IdProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10011_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10011"}});
			// OPCODE is a plain string column aliased FOPCODE, and BD_FLEXVALUESDETAIL registers
			// the same name and alias on its own dynamic type.
			OPCODEProperty = SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FOPCODE"}});
		}
	}

	/// <summary>
	/// BD_FLEXVALUESDETAIL
	/// </summary>
	public partial class BD_FLEXVALUESDETAIL : IdView{
		/// <summary>
		/// Static descriptors shared by all instances; they are assigned only in the static
		/// constructor below and are used by the getters to read from DataEntity.
		/// </summary>
		public static readonly DynamicProperty F10001Property;
		public static readonly DynamicProperty F10001_IdProperty;
		public static readonly DynamicProperty OPCODEProperty;

		/// <summary>
		/// Hands the given DynamicObject to the base view, and every getter reads from the
		/// DataEntity it exposes.
		/// </summary>
		public BD_FLEXVALUESDETAIL(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_FLEXVALUESDETAIL(DynamicObject obj)
		{
			// A null source gives null rather than a wrapper around null, so callers can test the
			// result for null. A non-null source gets a new wrapper on each conversion, so
			// repeated conversions give distinct instances over the same object.
			if(obj!=null)return new BD_FLEXVALUESDETAIL(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The F10001 of The Document
		/// </summary>
		public SAL_OUTSTOCK.FLEXVALUESENTRY F10001
		{
			get
			{
				// Reads the stored F10001 value, casts it to DynamicObject and then to the
				// FLEXVALUESENTRY wrapper. A stored value that is not a DynamicObject makes the
				// first cast throw InvalidCastException.
				return (SAL_OUTSTOCK.FLEXVALUESENTRY)((DynamicObject)F10001Property.GetValue(this.DataEntity));
			}
		}
		
		/// <summary>
		/// The F10001_Id of The Document
		/// </summary>
		public long F10001_Id
		{
			get
			{
				// Unboxes the stored value as long; if the entity holds null here, the cast throws
				// NullReferenceException rather than giving 0.
				return (long)(F10001_IdProperty.GetValue(this.DataEntity));
			}
		}
		
		/// <summary>
		/// The OPCODE of The Document
		/// </summary>
		public string OPCODE
		{
			get
			{
				// A string cast lets null through, so OPCODE can be null when no value is stored.
				return (string)(OPCODEProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		/// <summary>
		/// Registers the three properties on SAL_OUTSTOCK.BD_FLEXVALUESDETAILType. The complex
		/// F10001 refers to FLEXVALUESENTRYType and is tagged DbIgnoreAttribute, while F10001_Id
		/// carries the column alias FF10001.
		/// </summary>
		static BD_FLEXVALUESDETAIL()
		{
			F10001Property = SAL_OUTSTOCK.BD_FLEXVALUESDETAILType.RegisterComplexProperty("F10001", SAL_OUTSTOCK.FLEXVALUESENTRYType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			F10001_IdProperty = SAL_OUTSTOCK.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("F10001_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FF10001"}});
			OPCODEProperty = SAL_OUTSTOCK.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FOPCODE"}});
		}
	}

	/// <summary>
	/// BD_InvPty
	/// </summary>
	public partial class BD_InvPty : NameNumberMasterIdView{
		/// <summary>
		/// Descriptor for the Id column; it is assigned in the static constructor below before any
		/// getter can use it.
		/// </summary>
		public static readonly DynamicProperty IdProperty;

		public BD_InvPty(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_InvPty(DynamicObject obj)
		{
			if(obj!=null)return new BD_InvPty(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// Same unboxing rule as the other long getters: a null stored value throws instead
				// of returning 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_InvPty()
		{
			// Only the Id registrations in this file build SimplePropertyAttribute with the
			// constructor argument true. The alias FID is also used by BD_RecCondition,
			// BD_SAL_DiscountList and BD_SAL_PriceList, each on its own dynamic type.
			IdProperty = SAL_OUTSTOCK.BD_InvPtyType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FID"}});
		}
	}

	/// <summary>
	/// BD_LOTMASTER
	/// </summary>
	public partial class BD_LOTMASTER : NameNumberMasterIdView{
		public static readonly DynamicProperty IdProperty;

		public BD_LOTMASTER(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_LOTMASTER(DynamicObject obj)
		{
			if(obj!=null)return new BD_LOTMASTER(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_LOTMASTER()
		{
			// The Id is read from column FLOTID rather than FID.
			IdProperty = SAL_OUTSTOCK.BD_LOTMASTERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FLOTID"}});
		}
	}

	/// <summary>
	/// BD_MATERIAL
	/// </summary>
	public partial class BD_MATERIAL : NameNumberMasterIdView{
		public static readonly DynamicProperty IdProperty;

		public BD_MATERIAL(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_MATERIAL(DynamicObject obj)
		{
			if(obj!=null)return new BD_MATERIAL(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_MATERIAL()
		{
			// The Id is bound to the alias FMATERIALID on BD_MATERIALType.
			IdProperty = SAL_OUTSTOCK.BD_MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FMATERIALID"}});
		}
	}

	/// <summary>
	/// BD_MATERIALCATEGORY
	/// </summary>
	public partial class BD_MATERIALCATEGORY : NameNumberMasterIdView{
		public static readonly DynamicProperty IdProperty;

		public BD_MATERIALCATEGORY(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_MATERIALCATEGORY(DynamicObject obj)
		{
			if(obj!=null)return new BD_MATERIALCATEGORY(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_MATERIALCATEGORY()
		{
			// The Id is bound to the alias FCATEGORYID on BD_MATERIALCATEGORYType.
			IdProperty = SAL_OUTSTOCK.BD_MATERIALCATEGORYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FCATEGORYID"}});
		}
	}

	/// <summary>
	/// BD_MaterialPlanEntry
	/// </summary>
	public partial class BD_MaterialPlanEntry : IdView{
		/// <summary>
		/// Two descriptors for one reference: the complex ENG_BOM object and its long id.
		/// </summary>
		public static readonly DynamicProperty PlanBOMIdProperty;
		public static readonly DynamicProperty PlanBOMId_IdProperty;

		public BD_MaterialPlanEntry(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_MaterialPlanEntry(DynamicObject obj)
		{
			if(obj!=null)return new BD_MaterialPlanEntry(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The PlanBOMId of The Document
		/// </summary>
		public SAL_OUTSTOCK.ENG_BOM PlanBOMId
		{
			get
			{
				// Turns the stored DynamicObject into the ENG_BOM wrapper by a cast. Whether a
				// null stored value stays null depends on that wrapper's conversion from
				// DynamicObject.
				return (SAL_OUTSTOCK.ENG_BOM)((DynamicObject)PlanBOMIdProperty.GetValue(this.DataEntity));
			}
		}
		
		/// <summary>
		/// The PlanBOMId_Id of The Document
		/// </summary>
		public long PlanBOMId_Id
		{
			get
			{
				// Reads the id half of the pair; a null stored value makes this cast throw instead
				// of giving 0.
				return (long)(PlanBOMId_IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_MaterialPlanEntry()
		{
			// PlanBOMId refers to ENG_BOMType and is tagged DbIgnoreAttribute. Its id is stored
			// under FPLANBOMID, an alias that does not follow the F-plus-name pattern used by the
			// F1000x fields.
			PlanBOMIdProperty = SAL_OUTSTOCK.BD_MaterialPlanEntryType.RegisterComplexProperty("PlanBOMId", SAL_OUTSTOCK.ENG_BOMType, false, new SimplePropertyAttribute[]{new DbIgnoreAttribute()});
			PlanBOMId_IdProperty = SAL_OUTSTOCK.BD_MaterialPlanEntryType.RegisterSimpleProperty("PlanBOMId_Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FPLANBOMID"}});
		}
	}

	/// <summary>
	/// BD_OperatorGroup
	/// </summary>
	public partial class BD_OperatorGroup : NameNumberView{
		/// <summary>
		/// Descriptor for the Id column, assigned in the static constructor below.
		/// </summary>
		public static readonly DynamicProperty IdProperty;

		public BD_OperatorGroup(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_OperatorGroup(DynamicObject obj)
		{
			if(obj!=null)return new BD_OperatorGroup(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_OperatorGroup()
		{
			// This view's Id is aliased FEntryId, unlike the FID-style aliases used for Id by the
			// other views here.
			IdProperty = SAL_OUTSTOCK.BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FEntryId"}});
		}
	}

	/// <summary>
	/// BD_RATETYPE
	/// </summary>
	public partial class BD_RATETYPE : NameNumberMasterIdView{
		/// <summary>
		/// Three long descriptors, of which only Id is built with the true attribute argument.
		/// </summary>
		public static readonly DynamicProperty DigitsProperty;
		public static readonly DynamicProperty IdProperty;
		public static readonly DynamicProperty ReverseDigitsProperty;

		public BD_RATETYPE(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_RATETYPE(DynamicObject obj)
		{
			if(obj!=null)return new BD_RATETYPE(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Digits of The Document
		/// </summary>
		public long Digits
		{
			get
			{
				// Digits and ReverseDigits are separate long columns, and neither getter derives
				// one value from the other.
				return (long)(DigitsProperty.GetValue(this.DataEntity));
			}
		}
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		
		/// <summary>
		/// The ReverseDigits of The Document
		/// </summary>
		public long ReverseDigits
		{
			get
			{
				return (long)(ReverseDigitsProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_RATETYPE()
		{
			// Registers Digits under FDIGITS, Id under FRATETYPEID with the true argument, and
			// ReverseDigits under FREVERSEDIGITS, all on BD_RATETYPEType.
			DigitsProperty = SAL_OUTSTOCK.BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FDIGITS"}});
			IdProperty = SAL_OUTSTOCK.BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FRATETYPEID"}});
			ReverseDigitsProperty = SAL_OUTSTOCK.BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute {Alias="FREVERSEDIGITS"}});
		}
	}

	/// <summary>
	/// BD_RecCondition
	/// </summary>
	public partial class BD_RecCondition : NameNumberView{
		public static readonly DynamicProperty IdProperty;

		public BD_RecCondition(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_RecCondition(DynamicObject obj)
		{
			if(obj!=null)return new BD_RecCondition(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_RecCondition()
		{
			// Uses the alias FID, the same as BD_InvPty but on BD_RecConditionType.
			IdProperty = SAL_OUTSTOCK.BD_RecConditionType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FID"}});
		}
	}

	/// <summary>
	/// BD_SAL_DiscountList
	/// </summary>
	public partial class BD_SAL_DiscountList : NameNumberMasterIdView{
		public static readonly DynamicProperty IdProperty;

		public BD_SAL_DiscountList(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_SAL_DiscountList(DynamicObject obj)
		{
			if(obj!=null)return new BD_SAL_DiscountList(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_SAL_DiscountList()
		{
			// The Id is bound to FID on BD_SAL_DiscountListType.
			IdProperty = SAL_OUTSTOCK.BD_SAL_DiscountListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FID"}});
		}
	}

	/// <summary>
	/// BD_SAL_PriceList
	/// </summary>
	public partial class BD_SAL_PriceList : NameNumberMasterIdView{
		public static readonly DynamicProperty IdProperty;

		public BD_SAL_PriceList(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_SAL_PriceList(DynamicObject obj)
		{
			if(obj!=null)return new BD_SAL_PriceList(obj); 
			return null;
		}


		#region Property
		
		/// <summary>
		/// The Id of The Document
		/// </summary>
		public long Id
		{
			get
			{
				// A null stored value makes this unboxing cast throw rather than return 0.
				return (long)(IdProperty.GetValue(this.DataEntity));
			}
		}
		#endregion


		static BD_SAL_PriceList()
		{
			// The Id is bound to FID on BD_SAL_PriceListType.
			IdProperty = SAL_OUTSTOCK.BD_SAL_PriceListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute[]{new SimplePropertyAttribute(true){Alias="FID"}});
		}
	}

	/// <summary>
	/// BD_Saler
	/// </summary>
	public partial class BD_Saler : NameNumberView{
		public static readonly DynamicProperty IdProperty;

		/// <summary>
		/// Hands the wrapped object to the NameNumberView base, as BD_OperatorGroup and
		/// BD_RecCondition also do.
		/// </summary>
		public BD_Saler(DynamicObject obj):base(obj){}


		/// <summary>
		/// implicit operator to convert obj to DynamicObject
		/// </summary>
		public static implicit operator BD_Saler(DynamicObject obj)
		{
			// Works like the other views: null stays null, and a non-null object gets a new
			// wrapper.
			if(obj!=null)return new BD_Saler(obj); 
			return null;
		}
	}
}
}
