/*
 * Maps a sales delivery notice's finance sub-entity, and the base-data records it links to, onto
 * Kingdee BOS dynamic entity types. Each class wraps a DynamicObject in a typed, read-only view.
 * Its getters read values through static DynamicProperty handles. Static constructors fill those
 * handles by registering each property, with its column alias, on a shared type descriptor held by
 * SAL_DELIVERYNOTICE. The UNIT view links to UNITCONVERTRATE rows through a registered collection
 * property, which it exposes as a cached wrapper.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_DELIVERYNOTICE : IdView
	{
		public partial class SAL_DELIVERYNOTICEFIN : IdView
		{
			/// <summary>
			/// C# runs this once, before the class is first used. Eight references are each
			/// registered twice: discount list, exchange type, local currency, price list, receipt
			/// org, settle currency, settle org and settle type. One registration is a complex
			/// property typed with the referenced view's descriptor and tagged DbIgnoreAttribute.
			/// The other is a long "_Id" property that carries the column alias.
			/// </summary>
			static SAL_DELIVERYNOTICEFIN()
			{
				// The amounts come in three pairs, all-in, plain and tax. Each has an "_LC" twin
				// mapped to its own "_LC" column, so the two figures of a pair are stored
				// separately.
				BillAllAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLALLAMOUNT" });
				BillAllAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLALLAMOUNT_LC" });
				BillAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLAMOUNT" });
				BillAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLAMOUNT_LC" });
				BillTaxAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLTAXAMOUNT" });
				BillTaxAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBILLTAXAMOUNT_LC" });
				// No alias here, because DbIgnoreAttribute keeps this property off the table. The
				// stored key lives in DiscountListId_Id on the next line.
				DiscountListIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("DiscountListId", SAL_DELIVERYNOTICE.SAL_DISCOUNTLISTType, false, new DbIgnoreAttribute());
				DiscountListId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTLISTID" });
				ExchangeRateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FEXCHANGERATE" });
				ExchangeTypeIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("ExchangeTypeID", SAL_DELIVERYNOTICE.BD_RATETYPEType, false, new DbIgnoreAttribute());
				ExchangeTypeID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("ExchangeTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FEXCHANGETYPEID" });
				// The property is bool but is declared with DbType.StringFixedLength, so the
				// column type differs from the property type.
				IsIncludedTaxProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength });
				LocalCurrIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("LocalCurrID", SAL_DELIVERYNOTICE.BD_CURRENCYType, false, new DbIgnoreAttribute());
				LocalCurrID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("LocalCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FLOCALCURRID" });
				PriceListIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("PriceListId", SAL_DELIVERYNOTICE.SAL_PRICELISTType, false, new DbIgnoreAttribute());
				PriceListId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FPRICELISTID" });
				ReceiptOrgIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("ReceiptOrgID", SAL_DELIVERYNOTICE.OrganizationType, false, new DbIgnoreAttribute());
				ReceiptOrgID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("ReceiptOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FRECEIPTORGID" });
				SettleCurrIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("SettleCurrID", SAL_DELIVERYNOTICE.BD_CURRENCYType, false, new DbIgnoreAttribute());
				SettleCurrID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("SettleCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSETTLECURRID" });
				SettleOrgIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("SettleOrgID", SAL_DELIVERYNOTICE.OrganizationType, false, new DbIgnoreAttribute());
				SettleOrgID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("SettleOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSETTLEORGID" });
				SettleTypeIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty("SettleTypeID", SAL_DELIVERYNOTICE.BD_SETTLETYPEType, false, new DbIgnoreAttribute());
				SettleTypeID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty("SettleTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSETTLETYPEID" });
			}
		}
		
		/// <summary>
		/// Read-only view of a discount list record exposing its Id and DiscountObject.
		/// </summary>
		public class SAL_DISCOUNTLIST : NameNumberMasterIdView
		{
			public static readonly DynamicProperty DiscountObjectProperty;
			
			public static readonly DynamicProperty IdProperty;
			
			public SAL_DISCOUNTLIST(DynamicObject obj) : 
					base(obj)
			{
			}

			/// <summary>
			/// A null DynamicObject converts to null rather than to a view wrapping null. A plain
			/// assignment from a DynamicObject can therefore yield null, and callers must check for
			/// it.
			/// </summary>
			public static implicit operator SAL_DISCOUNTLIST(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new SAL_DISCOUNTLIST(obj);
				}
				else
				{
					return null;
				}
			}
			
			public string DiscountObject
			{
				get
				{
					// Casting to string lets a missing value come back as null without throwing.
					return ((string)(DiscountObjectProperty.GetValue(this.DataEntity)));
				}
			}
			
			public long Id
			{
				get
				{
					// Unboxing to long throws NullReferenceException when the stored value is
					// null. It throws InvalidCastException if the value is boxed as another
					// numeric type, such as int.
					return ((long)(IdProperty.GetValue(this.DataEntity)));
				}
			}
			
			static SAL_DISCOUNTLIST()
			{
				DiscountObjectProperty = SAL_DELIVERYNOTICE.SAL_DISCOUNTLISTType.RegisterSimpleProperty("DiscountObject", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTOBJECT" });
				// Only Id is built with SimplePropertyAttribute(true). DiscountObject uses the
				// parameterless attribute. The same split appears on every Id in this file.
				IdProperty = SAL_DELIVERYNOTICE.SAL_DISCOUNTLISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
			}
		}
		
		/// <summary>
		/// Read-only view of a price list record: Id, tax-inclusion flag and PriceObject.
		/// </summary>
		public class SAL_PRICELIST : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;
			
			public static readonly DynamicProperty IsIncludedTaxProperty;
			
			public static readonly DynamicProperty PriceObjectProperty;
			
			public SAL_PRICELIST(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator SAL_PRICELIST(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new SAL_PRICELIST(obj);
				}
				else
				{
					return null;
				}
			}
			
			public long Id
			{
				get
				{
					return ((long)(IdProperty.GetValue(this.DataEntity)));
				}
			}
			
			public bool IsIncludedTax
			{
				get
				{
					// Unboxing to bool throws when the stored value is null, just as the long
					// getters do.
					return ((bool)(IsIncludedTaxProperty.GetValue(this.DataEntity)));
				}
			}
			
			public string PriceObject
			{
				get
				{
					return ((string)(PriceObjectProperty.GetValue(this.DataEntity)));
				}
			}
			
			static SAL_PRICELIST()
			{
				IdProperty = SAL_DELIVERYNOTICE.SAL_PRICELISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
				// Uses the same fixed-length-string DbType as the finance entity's IsIncludedTax.
				// Both read as bool through the view.
				IsIncludedTaxProperty = SAL_DELIVERYNOTICE.SAL_PRICELISTType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength });
				PriceObjectProperty = SAL_DELIVERYNOTICE.SAL_PRICELISTType.RegisterSimpleProperty("PriceObject", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FPRICEOBJECT" });
			}
		}
		
		/// <summary>
		/// Supplier view exposing only its Id. Name and number come from NameNumberMasterIdView.
		/// </summary>
		public class Supplier : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;
			
			public Supplier(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator Supplier(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new Supplier(obj);
				}
				else
				{
					return null;
				}
			}
			
			public long Id
			{
				get
				{
					return ((long)(IdProperty.GetValue(this.DataEntity)));
				}
			}
			
			static Supplier()
			{
				// The alias here is mixed-case "FSupplierId", while the other views use upper-case
				// aliases such as "FUNITID".
				IdProperty = SAL_DELIVERYNOTICE.SupplierType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FSupplierId" });
			}
		}
		
		/// <summary>
		/// Unit view with Id, Precision and the unit's conversion-rate rows.
		/// </summary>
		public class UNIT : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;
			
			public static readonly DynamicProperty PrecisionProperty;
			
			public static readonly DynamicProperty UNITCONVERTRATEListProperty;
			
			/// <summary>
			/// Stays null until UNITCONVERTRATEList is first read, then holds the wrapper for the
			/// life of this view.
			/// </summary>
			DynamicObjectViewCollection<UNITCONVERTRATE> _UNITCONVERTRATEList;
			
			public UNIT(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator UNIT(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new UNIT(obj);
				}
				else
				{
					return null;
				}
			}
			
			public long Id
			{
				get
				{
					return ((long)(IdProperty.GetValue(this.DataEntity)));
				}
			}
			
			/// <summary>
			/// Precision is registered as long, so it unboxes the same way as Id and throws on
			/// null.
			/// </summary>
			public long Precision
			{
				get
				{
					return ((long)(PrecisionProperty.GetValue(this.DataEntity)));
				}
			}
			
			public DynamicObjectViewCollection<UNITCONVERTRATE> UNITCONVERTRATEList
			{
				get
				{
					// The first read wraps whatever collection the entity holds at that moment.
					// Later reads return that same wrapper. If the entity's collection object is
					// later replaced, this view keeps pointing at the old one.
					this._UNITCONVERTRATEList = (this._UNITCONVERTRATEList ?? new DynamicObjectViewCollection<UNITCONVERTRATE>(((DynamicObjectCollection)(UNITCONVERTRATEListProperty.GetValue(this.DataEntity)))));
					return this._UNITCONVERTRATEList;
				}
			}
			
			static UNIT()
			{
				IdProperty = SAL_DELIVERYNOTICE.UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FUNITID" });
				PrecisionProperty = SAL_DELIVERYNOTICE.UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FPRECISION" });
				// The collection is registered under the name "UNITCONVERTRATE", while C# exposes
				// it as UNITCONVERTRATEList. Its element type is UNITCONVERTRATEType, reached
				// unqualified through the enclosing SAL_DELIVERYNOTICE.
				UNITCONVERTRATEListProperty = SAL_DELIVERYNOTICE.UNITType.RegisterCollectionProperty("UNITCONVERTRATE", UNITCONVERTRATEType, null);
			}
		}
		
		/// <summary>
		/// Row view for one conversion-rate entry of a unit. It exposes only ConvertType.
		/// </summary>
		public class UNITCONVERTRATE : IdView
		{
			public static readonly DynamicProperty ConvertTypeProperty;
			
			public UNITCONVERTRATE(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator UNITCONVERTRATE(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new UNITCONVERTRATE(obj);
				}
				else
				{
					return null;
				}
			}
			
			public string ConvertType
			{
				get
				{
					// A null ConvertType comes back as null, since the cast is to a reference
					// type.
					return ((string)(ConvertTypeProperty.GetValue(this.DataEntity)));
				}
			}
			
			static UNITCONVERTRATE()
			{
				// Registers ConvertType on UNITCONVERTRATEType, the same descriptor UNIT uses as
				// its collection's element type.
				ConvertTypeProperty = SAL_DELIVERYNOTICE.UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FCONVERTTYPE" });
			}
		}
		
		/// <summary>
		/// User view derives from IdView and registers only Name. It has no Id property of its own
		/// here, unlike the other referenced views.
		/// </summary>
		public class User : IdView
		{
			public static readonly DynamicProperty NameProperty;
			
			public User(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator User(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new User(obj);
				}
				else
				{
					return null;
				}
			}
			
			public string Name
			{
				get
				{
					return ((string)(NameProperty.GetValue(this.DataEntity)));
				}
			}
			
			static User()
			{
				// Name maps to column alias "FNAME" on UserType.
				NameProperty = SAL_DELIVERYNOTICE.UserType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FNAME" });
			}
		}
		
		/// <summary>
		/// Operator group view derives from NameNumberView rather than NameNumberMasterIdView.
		/// </summary>
		public class V_BD_OPERATORGROUP : NameNumberView
		{
			public static readonly DynamicProperty IdProperty;
			
			public V_BD_OPERATORGROUP(DynamicObject obj) : 
					base(obj)
			{
			}

			public static implicit operator V_BD_OPERATORGROUP(DynamicObject obj)
			{
				if ((obj != null))
				{
					return new V_BD_OPERATORGROUP(obj);
				}
				else
				{
					return null;
				}
			}
			
			public long Id
			{
				get
				{
					return ((long)(IdProperty.GetValue(this.DataEntity)));
				}
			}
			
			static V_BD_OPERATORGROUP()
			{
				// The Id is read from column alias "FEntryId" rather than an "FID"-style column.
				IdProperty = SAL_DELIVERYNOTICE.V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryId" });
			}
		}
	}
}
