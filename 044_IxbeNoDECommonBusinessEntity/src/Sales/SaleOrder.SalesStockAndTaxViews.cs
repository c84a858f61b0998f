/*
 * Wraps the ORM's untyped DynamicObject records in typed, read-only view classes nested in
 * SaleOrder. Each class registers its DynamicProperty descriptors once, in static initializers,
 * against a type object; each getter then reads through its descriptor from the wrapped
 * DataEntity. An implicit conversion from DynamicObject lets callers assign raw records straight
 * to a view variable and maps null to null. A reference to another record is registered as a pair:
 * a DbIgnore complex property that holds the loaded object, and a simple "_Id" property that holds
 * the stored key.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SaleOrder : IdView
	{
		public partial class BD_RATETYPE : NameNumberMasterIdView
		{
			/// <summary>
			/// The static constructor fills DigitsProperty, IdProperty and ReverseDigitsProperty
			/// before any instance or static member of BD_RATETYPE is first used, so the getters
			/// below never read through an unset descriptor.
			/// </summary>
			static BD_RATETYPE()
			{
				// Digits and ReverseDigits are both long with no default value, and each is tied
				// by its alias to its own stored field.
				DigitsProperty = BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FDIGITS"
				});
				// Every Id registration in this file passes true to the SimplePropertyAttribute
				// constructor, and no other registration here does.
				IdProperty = BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
				{
					Alias = "FRATETYPEID"
				});
				ReverseDigitsProperty = BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FREVERSEDIGITS"
				});
			}

			/// <summary>
			/// Returning null for a null record lets callers test the converted result against null
			/// instead of receiving a wrapper around nothing.
			/// </summary>
			public static implicit operator BD_RATETYPE(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_RATETYPE(obj);
				}
				return null;
			}

			public long Digits
			{
				get
				{
					// The unboxing cast needs the stored value to be a boxed long: a null throws
					// NullReferenceException, and a boxed int or other numeric type throws
					// InvalidCastException. The same holds for every value-type getter in this
					// file.
					return (long)DigitsProperty.GetValue(base.DataEntity);
				}
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}

			public long ReverseDigits
			{
				get
				{
					return (long)ReverseDigitsProperty.GetValue(base.DataEntity);
				}
			}
		}

		/// <summary>
		/// Here the descriptor is a static field initializer rather than a static constructor, and
		/// it still runs before the first instance is created or any static member is used.
		/// </summary>
		public class BD_RecCondition : NameNumberView
		{
			public static readonly DynamicProperty IdProperty = BD_RecConditionType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			/// <summary>
			/// Keeps a reference to the given record and copies nothing, so every getter reads the
			/// record's current values.
			/// </summary>
			public BD_RecCondition(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_RecCondition(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_RecCondition(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_SAL_DiscountList : NameNumberView
		{
			/// <summary>
			/// The FID alias also appears on BD_RecCondition, BD_SAL_PriceList, BD_Saler,
			/// BD_SETTLETYPE and BD_TaxRate, but each registers against its own type object.
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_SAL_DiscountListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			public BD_SAL_DiscountList(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_SAL_DiscountList(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_SAL_DiscountList(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_SAL_PriceList : NameNumberView
		{
			public static readonly DynamicProperty IdProperty = BD_SAL_PriceListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			public BD_SAL_PriceList(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_SAL_PriceList(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_SAL_PriceList(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_SALCLAUSE : NameNumberMasterIdView
		{
			/// <summary>
			/// The clause type key is stored as a string, unlike the long Id keys.
			/// </summary>
			public static readonly DynamicProperty ClauseTypeIdProperty = BD_SALCLAUSEType.RegisterSimpleProperty("ClauseTypeId", typeof(string), null, false, new SimplePropertyAttribute
			{
				Alias = "FCLAUSETYPEID"
			});

			/// <summary>
			/// FClauseContent holds per-locale text as a LocaleValue and carries DbIgnoreAttribute,
			/// which keeps it out of the ORM's database mapping even though it has an alias.
			/// </summary>
			public static readonly DynamicProperty FClauseContentProperty = BD_SALCLAUSEType.RegisterSimpleProperty("FClauseContent", typeof(LocaleValue), null, false, new SimplePropertyAttribute
			{
				Alias = "FCLAUSECONTENT"
			}, new DbIgnoreAttribute());

			public static readonly DynamicProperty IdProperty = BD_SALCLAUSEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FCLAUSEID"
			});

			public BD_SALCLAUSE(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_SALCLAUSE(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_SALCLAUSE(obj);
				}
				return null;
			}

			public string ClauseTypeId
			{
				get
				{
					return (string)ClauseTypeIdProperty.GetValue(base.DataEntity);
				}
			}

			/// <summary>
			/// Returns the LocaleValue object itself, so the caller chooses which locale's text to
			/// read from it.
			/// </summary>
			public LocaleValue FClauseContent
			{
				get
				{
					return (LocaleValue)FClauseContentProperty.GetValue(base.DataEntity);
				}
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_Saler : NameNumberView
		{
			public static readonly DynamicProperty IdProperty = BD_SalerType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			public BD_Saler(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_Saler(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_Saler(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		/// <summary>
		/// Derives from IdView, not a name/number view, and registers no Id property of its own.
		/// </summary>
		public class BD_SALESMANENTRY : IdView
		{
			/// <summary>
			/// The stored column is a fixed-length string while the property is bool, so the
			/// getter's cast relies on the ORM having already turned the stored value into a
			/// boolean.
			/// </summary>
			public static readonly DynamicProperty ISDEFAULTProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("ISDEFAULT", typeof(bool), null, false, new SimplePropertyAttribute
			{
				Alias = "FISDEFAULT",
				DbType = DbType.StringFixedLength
			});

			/// <summary>
			/// Holds the loaded operator group record and is excluded from the database mapping;
			/// the key itself lives in OPERATORGROUPID_Id.
			/// </summary>
			public static readonly DynamicProperty OPERATORGROUPIDProperty = BD_SALESMANENTRYType.RegisterComplexProperty("OPERATORGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());

			public static readonly DynamicProperty OPERATORGROUPID_IdProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("OPERATORGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute
			{
				Alias = "FOPERATORGROUPID"
			});

			public BD_SALESMANENTRY(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_SALESMANENTRY(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_SALESMANENTRY(obj);
				}
				return null;
			}

			public bool ISDEFAULT
			{
				get
				{
					return (bool)ISDEFAULTProperty.GetValue(base.DataEntity);
				}
			}

			public BD_OperatorGroup OPERATORGROUPID
			{
				get
				{
					// The DynamicObject cast selects the implicit conversion to BD_OperatorGroup,
					// so each read builds a new wrapper around the current record.
					return (DynamicObject)OPERATORGROUPIDProperty.GetValue(base.DataEntity);
				}
			}

			public long OPERATORGROUPID_Id
			{
				get
				{
					// Reads the stored key directly and does not go through the complex property.
					return (long)OPERATORGROUPID_IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_SETTLETYPE : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = BD_SETTLETYPEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			public BD_SETTLETYPE(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_SETTLETYPE(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_SETTLETYPE(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_Stock : NameNumberMasterIdView
		{
			/// <summary>
			/// The alias FStockId also appears on BD_STOCK below, whose descriptor is registered
			/// against BD_STOCKType rather than BD_StockType.
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_StockType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FStockId"
			});

			public BD_Stock(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_Stock(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_Stock(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_STOCK : NameNumberMasterIdView
		{
			/// <summary>
			/// Same alias and shape as BD_Stock; which class applies depends on which type object
			/// the record was built from.
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_STOCKType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FStockId"
			});

			public BD_STOCK(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_STOCK(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_STOCK(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_TAXMIX : NameNumberMasterIdView
		{
			/// <summary>
			/// Registers a collection property on BD_TAXMIXType whose items take their shape from
			/// BD_TAXMIXENTRYType, with no attribute for a stored field.
			/// </summary>
			public static readonly DynamicProperty BD_TAXMIXENTRYListProperty = BD_TAXMIXType.RegisterCollectionProperty("BD_TAXMIXENTRY", BD_TAXMIXENTRYType, null);

			/// <summary>
			/// The cached wrapper for the entry collection stays null until BD_TAXMIXENTRYList is
			/// first read.
			/// </summary>
			private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;

			public static readonly DynamicProperty IdProperty = BD_TAXMIXType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FTAXMIXID"
			});

			public BD_TAXMIX(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_TAXMIX(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_TAXMIX(obj);
				}
				return null;
			}

			public DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
			{
				get
				{
					// The first read wraps the record's DynamicObjectCollection and caches the
					// wrapper, and later reads return that same wrapper. If the record's
					// collection property is later replaced, this view keeps pointing at the
					// collection it saw first. The cast requires the stored value to be a
					// DynamicObjectCollection.
					_BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList ?? new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)BD_TAXMIXENTRYListProperty.GetValue(base.DataEntity));
					return _BD_TAXMIXENTRYList;
				}
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		/// <summary>
		/// Row type for BD_TAXMIX.BD_TAXMIXENTRYList. It carries two references, each as a complex
		/// property plus a key, and one decimal value.
		/// </summary>
		public class BD_TAXMIXENTRY : IdView
		{
			/// <summary>
			/// The loaded record uses BOS_ASSISTANTDATA_SELECTType, and its stored key is the
			/// string in TaxBenchMark_Id.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkProperty = BD_TAXMIXENTRYType.RegisterComplexProperty("TaxBenchMark", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());

			/// <summary>
			/// This key is a string, while TaxRateID_Id is a long.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMark_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMark_Id", typeof(string), null, false, new SimplePropertyAttribute
			{
				Alias = "FTAXBENCHMARK"
			});

			/// <summary>
			/// Decimal with no default, so the getter's unboxing cast needs the record to hold a
			/// boxed decimal.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkCorrValueProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMarkCorrValue", typeof(decimal), null, false, new SimplePropertyAttribute
			{
				Alias = "FTAXBENCHMARKCORRVALUE"
			});

			public static readonly DynamicProperty TaxRateIDProperty = BD_TAXMIXENTRYType.RegisterComplexProperty("TaxRateID", BD_TaxRateType, false, new DbIgnoreAttribute());

			public static readonly DynamicProperty TaxRateID_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxRateID_Id", typeof(long), null, false, new SimplePropertyAttribute
			{
				Alias = "FTAXRATEID"
			});

			public BD_TAXMIXENTRY(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_TAXMIXENTRY(obj);
				}
				return null;
			}

			public BOS_ASSISTANTDATA_SELECT TaxBenchMark
			{
				get
				{
					// Converts through BOS_ASSISTANTDATA_SELECT's implicit conversion from
					// DynamicObject, so each read builds a fresh view over the loaded record.
					return (DynamicObject)TaxBenchMarkProperty.GetValue(base.DataEntity);
				}
			}

			public string TaxBenchMark_Id
			{
				get
				{
					return (string)TaxBenchMark_IdProperty.GetValue(base.DataEntity);
				}
			}

			public decimal TaxBenchMarkCorrValue
			{
				get
				{
					return (decimal)TaxBenchMarkCorrValueProperty.GetValue(base.DataEntity);
				}
			}

			public BD_TaxRate TaxRateID
			{
				get
				{
					// Converts through BD_TaxRate's own implicit operator, so a missing loaded
					// record comes back as null.
					return (DynamicObject)TaxRateIDProperty.GetValue(base.DataEntity);
				}
			}

			public long TaxRateID_Id
			{
				get
				{
					return (long)TaxRateID_IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_TaxRate : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = BD_TaxRateType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FID"
			});

			public BD_TaxRate(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_TaxRate(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_TaxRate(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_TAXTYPE : NameNumberMasterIdView
		{
			/// <summary>
			/// The FTAXTYPEID alias ties Id to this record's own key field rather than to FID.
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_TAXTYPEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FTAXTYPEID"
			});

			public BD_TAXTYPE(DynamicObject obj)
				: base(obj)
			{
			}

			public static implicit operator BD_TAXTYPE(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_TAXTYPE(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class BD_UNIT : NameNumberMasterIdView
		{
			/// <summary>
			/// The FUNITID alias ties Id to the unit record's own key field.
			/// </summary>
			public static readonly DynamicProperty IdProperty = BD_UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
			{
				Alias = "FUNITID"
			});

			public BD_UNIT(DynamicObject obj)
				: base(obj)
			{
			}

			/// <summary>
			/// Same null-preserving conversion as the other views, so a DynamicObject holding a
			/// unit record can be assigned directly to a BD_UNIT variable.
			/// </summary>
			public static implicit operator BD_UNIT(DynamicObject obj)
			{
				if (obj != null)
				{
					return new BD_UNIT(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(base.DataEntity);
				}
			}
		}
	}
}
