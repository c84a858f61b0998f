/*
 * Wraps untyped DynamicObject data entities in typed, read-only view classes nested in
 * SAL_RETURNSTOCK, one class per related record kind. Each class registers DynamicProperty
 * descriptors as static fields against a matching *Type metadata object. A descriptor ties a
 * property name and CLR type to a database column through its Alias. The getters read values from
 * the wrapped DataEntity through those descriptors, then unbox them or wrap them in another view.
 * Reference fields come in pairs: a complex property marked DbIgnoreAttribute that yields the
 * related record, and a simple _Id property that holds the stored key column. An implicit
 * conversion from DynamicObject lets callers assign raw entities directly.
 */
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;

//***************实体类代码由引擎生成，请勿手动修改.***************
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_RETURNSTOCK:Kingdee.BOS.Core.Util.IdView
	{
		public partial class BD_SAL_PriceList:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			static BD_SAL_PriceList()
			{
				// Runs once, before the type is first used, to register the Id descriptor under
				// the FID column alias with the same true-flagged SimplePropertyAttribute that
				// every Id registration in this file uses.
				IdProperty = BD_SAL_PriceListType.RegisterSimpleProperty(
				"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FID"});
			}
		}
		/// <summary>
		/// Exposes only the key, mapped to FID, on top of what NameNumberView provides.
		/// </summary>
		public class BD_Saler:Kingdee.BOS.Core.Util.NameNumberView
		{
			///<Summary>
			/// 
			/// Internal Name: FID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_SalerType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FID"});
			public BD_Saler(DynamicObject obj):base(obj){}
			public static implicit operator BD_Saler(DynamicObject obj)
			{
				// A null entity converts to a null view rather than to a wrapper around null, so
				// an absent reference stays testable with == null.
				return obj == null ? null : new BD_Saler(obj);
			}
			public long Id
			{
				get
				{
				// The target is a non-nullable long, so unboxing a null stored value would throw a
				// NullReferenceException instead of reading as 0; any other boxed type would throw
				// InvalidCastException.
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Entry row with a default flag and an operator-group reference. ISDEFAULT is registered
		/// as bool but with DbType.StringFixedLength, so the column it maps to is a fixed-length
		/// string that the ORM presents as a bool.
		/// </summary>
		public class BD_SALESMANENTRY:Kingdee.BOS.Core.Util.IdView
		{
			///<Summary>
			/// 
			/// Internal Name: FISDEFAULT
			///</Summary>
			public static readonly DynamicProperty ISDEFAULTProperty = BD_SALESMANENTRYType.RegisterSimpleProperty(
			"ISDEFAULT",typeof(bool),null,false, new SimplePropertyAttribute(){Alias = "FISDEFAULT",DbType = System.Data.DbType.StringFixedLength});
			/// <summary>
			/// This is the complex half of the OPERATORGROUPID pair. DbIgnoreAttribute keeps it out
			/// of the column mapping, while the key itself is mapped by OPERATORGROUPID_Id below
			/// under the FOPERATORGROUPID alias.
			/// </summary>
			public static readonly DynamicProperty OPERATORGROUPIDProperty = BD_SALESMANENTRYType.RegisterComplexProperty(
			"OPERATORGROUPID",BD_OperatorGroupType,false, new DbIgnoreAttribute());
			///<Summary>
			/// 
			/// Internal Name: FOPERATORGROUPID
			///</Summary>
			public static readonly DynamicProperty OPERATORGROUPID_IdProperty = BD_SALESMANENTRYType.RegisterSimpleProperty(
			"OPERATORGROUPID_Id",typeof(long),null,false, new SimplePropertyAttribute() { Alias = "FOPERATORGROUPID"});
			public BD_SALESMANENTRY(DynamicObject obj):base(obj){}
			public static implicit operator BD_SALESMANENTRY(DynamicObject obj)
			{
				return obj == null ? null : new BD_SALESMANENTRY(obj);
			}
			public bool ISDEFAULT
			{
				get
				{
				// The cast needs a boxed bool, so a null value or a raw string at this point would
				// throw.
				return (bool)(ISDEFAULTProperty.GetValue(DataEntity));
				}
			}
			public BD_OperatorGroup OPERATORGROUPID
			{
				get
				{
				// The inner cast turns the boxed value into a DynamicObject so that the outer cast
				// can convert it to the BD_OperatorGroup view.
				return (BD_OperatorGroup)(DynamicObject)(OPERATORGROUPIDProperty.GetValue(DataEntity));
				}
			}
			public long OPERATORGROUPID_Id
			{
				get
				{
				return (long)(OPERATORGROUPID_IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Settlement-type view whose only added member is the key, mapped to FID.
		/// </summary>
		public class BD_SETTLETYPE:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 
			/// Internal Name: FID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_SETTLETYPEType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FID"});
			public BD_SETTLETYPE(DynamicObject obj):base(obj){}
			public static implicit operator BD_SETTLETYPE(DynamicObject obj)
			{
				return obj == null ? null : new BD_SETTLETYPE(obj);
			}
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Stock view. Its key maps to FStockId rather than FID. The default stock-status reference
		/// is exposed twice: once as a BD_StockStatus view and once as the raw FDEFSTOCKSTATUSID
		/// key.
		/// </summary>
		public class BD_Stock:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 默认仓位
			///</Summary>
			public static readonly DynamicProperty DefStockStatusIdProperty = BD_StockType.RegisterComplexProperty(
			"DefStockStatusId",BD_StockStatusType,false, new DbIgnoreAttribute());
			///<Summary>
			/// 
			/// Internal Name: FDEFSTOCKSTATUSID
			///</Summary>
			public static readonly DynamicProperty DefStockStatusId_IdProperty = BD_StockType.RegisterSimpleProperty(
			"DefStockStatusId_Id",typeof(long),null,false, new SimplePropertyAttribute() { Alias = "FDEFSTOCKSTATUSID"});
			///<Summary>
			/// 主键
			/// Internal Name: FStockId
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_StockType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FStockId"});
			///<Summary>
			/// 有货位管理
			/// Internal Name: FISOPENLOCATION
			///</Summary>
			public static readonly DynamicProperty IsOpenLocationProperty = BD_StockType.RegisterSimpleProperty(
			"IsOpenLocation",typeof(bool),null,false, new SimplePropertyAttribute(){Alias = "FISOPENLOCATION",DbType = System.Data.DbType.StringFixedLength});
			///<Summary>
			/// 仓位管理类型
			/// Internal Name: FSTOCKSTATUSTYPE
			///</Summary>
			public static readonly DynamicProperty StockStatusTypeProperty = BD_StockType.RegisterSimpleProperty(
			"StockStatusType",typeof(string),null,false, new SimplePropertyAttribute() { Alias = "FSTOCKSTATUSTYPE"});
			public BD_Stock(DynamicObject obj):base(obj){}
			public static implicit operator BD_Stock(DynamicObject obj)
			{
				return obj == null ? null : new BD_Stock(obj);
			}
			///<Summary>
			///默认仓位
			///</Summary>
			public BD_StockStatus DefStockStatusId
			{
				get
				{
				// The outer cast goes through BD_StockStatus's implicit operator. A null value
				// therefore yields null, and any other value yields a new view over the referenced
				// entity.
				return (BD_StockStatus)(DynamicObject)(DefStockStatusIdProperty.GetValue(DataEntity));
				}
			}
			///<Summary>
			/// 默认仓位
			///</Summary>
			public long DefStockStatusId_Id
			{
				get
				{
				// Reads the key column directly without building a view, so it can be used when
				// only the id is needed.
				return (long)(DefStockStatusId_IdProperty.GetValue(DataEntity));
				}
			}
			///<Summary>
			/// 主键
			///</Summary>
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
			///<Summary>
			/// 有货位管理
			///</Summary>
			public bool IsOpenLocation
			{
				get
				{
				// Like the ISDEFAULT flags, this bool is registered with DbType.StringFixedLength,
				// and the cast still expects a boxed bool.
				return (bool)(IsOpenLocationProperty.GetValue(DataEntity));
				}
			}
			///<Summary>
			/// 仓位管理类型
			///</Summary>
			public string StockStatusType
			{
				get
				{
				// A reference-type cast accepts null, so an unset value comes back as null instead
				// of throwing.
				return (string)(StockStatusTypeProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Target of BD_Stock.DefStockStatusId. Its key maps to FStockStatusId.
		/// </summary>
		public class BD_StockStatus:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 主键
			/// Internal Name: FStockStatusId
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_StockStatusType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FStockStatusId"});
			public BD_StockStatus(DynamicObject obj):base(obj){}
			public static implicit operator BD_StockStatus(DynamicObject obj)
			{
				return obj == null ? null : new BD_StockStatus(obj);
			}
			///<Summary>
			/// 主键
			///</Summary>
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Tax-mix header whose entry rows are exposed as a typed collection built over the
		/// BD_TAXMIXENTRY collection property.
		/// </summary>
		public class BD_TAXMIX:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 
			/// Internal Name: BD_TAXMIXENTRY
			///</Summary>
			public static readonly DynamicProperty BD_TAXMIXENTRYListProperty = BD_TAXMIXType.RegisterCollectionProperty(
			"BD_TAXMIXENTRY", BD_TAXMIXENTRYType,null);
			/// <summary>
			/// Caches the typed wrapper and stays null until BD_TAXMIXENTRYList is first read.
			/// </summary>
			private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;
			///<Summary>
			/// 
			/// Internal Name: FTAXMIXID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_TAXMIXType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FTAXMIXID"});
			public BD_TAXMIX(DynamicObject obj):base(obj){}
			public static implicit operator BD_TAXMIX(DynamicObject obj)
			{
				return obj == null ? null : new BD_TAXMIX(obj);
			}
			public DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
			{
				get
				{
					// The wrapper is built only when the cache is null. Later reads reuse it and
					// do not re-read the property, so they keep seeing the collection object
					// fetched on the first access.
					_BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList ?? new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)(BD_TAXMIXENTRYListProperty.GetValue(DataEntity)));
					return _BD_TAXMIXENTRYList;
				}
			}
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// One entry row of a tax mix. It pairs a tax benchmark reference and its decimal
		/// corresponding value with a tax rate reference. The complex and simple benchmark
		/// descriptors share the FTAXBENCHMARK internal name.
		/// </summary>
		public class BD_TAXMIXENTRY:Kingdee.BOS.Core.Util.IdView
		{
			///<Summary>
			/// 
			/// Internal Name: FTAXBENCHMARK
			///</Summary>
			public static readonly DynamicProperty TaxBenchMarkProperty = BD_TAXMIXENTRYType.RegisterComplexProperty(
			"TaxBenchMark",BOS_ASSISTANTDATA_SELECTType,false, new DbIgnoreAttribute());
			///<Summary>
			/// 
			/// Internal Name: FTAXBENCHMARK
			///</Summary>
			public static readonly DynamicProperty TaxBenchMark_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
			"TaxBenchMark_Id",typeof(string),null,false, new SimplePropertyAttribute() { Alias = "FTAXBENCHMARK"});
			///<Summary>
			/// 
			/// Internal Name: FTAXBENCHMARKCORRVALUE
			///</Summary>
			public static readonly DynamicProperty TaxBenchMarkCorrValueProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
			"TaxBenchMarkCorrValue",typeof(decimal),null,false, new SimplePropertyAttribute() { Alias = "FTAXBENCHMARKCORRVALUE"});
			///<Summary>
			/// 
			/// Internal Name: FTAXRATEID
			///</Summary>
			public static readonly DynamicProperty TaxRateIDProperty = BD_TAXMIXENTRYType.RegisterComplexProperty(
			"TaxRateID",BD_TaxRateType,false, new DbIgnoreAttribute());
			///<Summary>
			/// 
			/// Internal Name: FTAXRATEID
			///</Summary>
			public static readonly DynamicProperty TaxRateID_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty(
			"TaxRateID_Id",typeof(long),null,false, new SimplePropertyAttribute() { Alias = "FTAXRATEID"});
			public BD_TAXMIXENTRY(DynamicObject obj):base(obj){}
			public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
			{
				return obj == null ? null : new BD_TAXMIXENTRY(obj);
			}
			public BOS_ASSISTANTDATA_SELECT TaxBenchMark
			{
				get
				{
				// The cast is resolved through a conversion from DynamicObject to
				// BOS_ASSISTANTDATA_SELECT, the same route the other complex getters use.
				return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)(TaxBenchMarkProperty.GetValue(DataEntity));
				}
			}
			public string TaxBenchMark_Id
			{
				get
				{
				// Unlike every other _Id key in this file, this key is a string, so it is read as
				// text and a null value comes back as null.
				return (string)(TaxBenchMark_IdProperty.GetValue(DataEntity));
				}
			}
			public decimal TaxBenchMarkCorrValue
			{
				get
				{
				// Decimal unboxing, so a null stored value would throw rather than read as zero.
				return (decimal)(TaxBenchMarkCorrValueProperty.GetValue(DataEntity));
				}
			}
			public BD_TaxRate TaxRateID
			{
				get
				{
				// Wraps the value through BD_TaxRate's implicit operator below, which turns a null
				// reference into a null view.
				return (BD_TaxRate)(DynamicObject)(TaxRateIDProperty.GetValue(DataEntity));
				}
			}
			public long TaxRateID_Id
			{
				get
				{
				return (long)(TaxRateID_IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Tax-rate view that TaxRateID wraps. Its key maps to FID.
		/// </summary>
		public class BD_TaxRate:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 
			/// Internal Name: FID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_TaxRateType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FID"});
			public BD_TaxRate(DynamicObject obj):base(obj){}
			public static implicit operator BD_TaxRate(DynamicObject obj)
			{
				return obj == null ? null : new BD_TaxRate(obj);
			}
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Tax-type view. Its key maps to FTAXTYPEID.
		/// </summary>
		public class BD_TAXTYPE:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 
			/// Internal Name: FTAXTYPEID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_TAXTYPEType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FTAXTYPEID"});
			public BD_TAXTYPE(DynamicObject obj):base(obj){}
			public static implicit operator BD_TAXTYPE(DynamicObject obj)
			{
				return obj == null ? null : new BD_TAXTYPE(obj);
			}
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Unit view. Its key maps to FUNITID.
		/// </summary>
		public class BD_UNIT:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 
			/// Internal Name: FUNITID
			///</Summary>
			public static readonly DynamicProperty IdProperty = BD_UNITType.RegisterSimpleProperty(
			"Id",typeof(long),null,false, new SimplePropertyAttribute(true) { Alias = "FUNITID"});
			public BD_UNIT(DynamicObject obj):base(obj){}
			public static implicit operator BD_UNIT(DynamicObject obj)
			{
				return obj == null ? null : new BD_UNIT(obj);
			}
			public long Id
			{
				get
				{
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
		/// <summary>
		/// Same shape as BD_SALESMANENTRY, but the flag is registered under the property name
		/// FISDEFAULT. Name-based lookups must use FISDEFAULT here and ISDEFAULT there, even though
		/// both map to the FISDEFAULT column.
		/// </summary>
		public class BD_WHYENTRY:Kingdee.BOS.Core.Util.IdView
		{
			///<Summary>
			/// 
			/// Internal Name: FISDEFAULT
			///</Summary>
			public static readonly DynamicProperty FISDEFAULTProperty = BD_WHYENTRYType.RegisterSimpleProperty(
			"FISDEFAULT",typeof(bool),null,false, new SimplePropertyAttribute(){Alias = "FISDEFAULT",DbType = System.Data.DbType.StringFixedLength});
			/// <summary>
			/// Complex reference excluded from the column mapping by DbIgnoreAttribute. Its stored
			/// key is OPERATORGROUPID_Id under the FOPERATORGROUPID alias.
			/// </summary>
			public static readonly DynamicProperty OPERATORGROUPIDProperty = BD_WHYENTRYType.RegisterComplexProperty(
			"OPERATORGROUPID",BD_OperatorGroupType,false, new DbIgnoreAttribute());
			///<Summary>
			/// 
			/// Internal Name: FOPERATORGROUPID
			///</Summary>
			public static readonly DynamicProperty OPERATORGROUPID_IdProperty = BD_WHYENTRYType.RegisterSimpleProperty(
			"OPERATORGROUPID_Id",typeof(long),null,false, new SimplePropertyAttribute() { Alias = "FOPERATORGROUPID"});
			public BD_WHYENTRY(DynamicObject obj):base(obj){}
			public static implicit operator BD_WHYENTRY(DynamicObject obj)
			{
				return obj == null ? null : new BD_WHYENTRY(obj);
			}
			public bool FISDEFAULT
			{
				get
				{
				return (bool)(FISDEFAULTProperty.GetValue(DataEntity));
				}
			}
			public BD_OperatorGroup OPERATORGROUPID
			{
				get
				{
				return (BD_OperatorGroup)(DynamicObject)(OPERATORGROUPIDProperty.GetValue(DataEntity));
				}
			}
			public long OPERATORGROUPID_Id
			{
				get
				{
				return (long)(OPERATORGROUPID_IdProperty.GetValue(DataEntity));
				}
			}
		}
		public partial class BillHead:Kingdee.BOS.Core.Util.NameNumberMasterIdView
		{
			///<Summary>
			/// 主键
			///</Summary>
			public static readonly DynamicProperty IdProperty;
			public static readonly DynamicProperty TaxTypeProperty;
			public static readonly DynamicProperty TaxType_IdProperty;
			/// <summary>
			/// Bill-header view, which is a partial class like the enclosing SAL_RETURNSTOCK.
			/// </summary>
			public BillHead(DynamicObject obj):base(obj){}
			public static implicit operator BillHead(DynamicObject obj)
			{
				return obj == null ? null : new BillHead(obj);
			}
			///<Summary>
			///主键
			///</Summary>
			public long Id
			{
				get
				{
				// IdProperty is static readonly and has no initializer on its declaration, so only
				// this type's static constructor can set it. It must be set before this getter
				// dereferences it.
				return (long)(IdProperty.GetValue(DataEntity));
				}
			}
		}
	}
}
