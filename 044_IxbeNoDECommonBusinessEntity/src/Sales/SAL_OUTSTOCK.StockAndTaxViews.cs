/*
 * Wraps the raw DynamicObject records reachable from a sales outbound document in typed, read-only
 * views. Each nested class declares static DynamicProperty descriptors. Each descriptor is
 * registered once, when the class is first initialized, against a type object held on
 * SAL_OUTSTOCK, such as SAL_OUTSTOCK.BD_StockType. Every getter then reads its value from the
 * wrapped DataEntity through the matching descriptor. Referenced records are exposed twice: as a
 * complex property that yields a wrapper view, and as an "_Id" simple property that yields the raw
 * key. Each class also supplies an implicit conversion from DynamicObject, so a null record
 * becomes a null view.
 */
using System;
using System.Runtime;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.Sales;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	/// 销售出库单
	/// </summary>
	public partial class SAL_OUTSTOCK : IdView
	{

		/// <summary>
		/// 业务员
		/// </summary>
		public partial class BD_Saler : NameNumberView
		{
			/// <summary>
			/// Unboxes the value under IdProperty as Int64. A stored null throws
			/// NullReferenceException, and a value of another type throws InvalidCastException.
			/// </summary>
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 结算方式
		/// </summary>
		public class BD_SETTLETYPE : NameNumberMasterIdView
		{
			/// <summary>
			/// Static readonly, so it registers on BD_SETTLETYPEType once per type initialization.
			/// Like every Id descriptor in this file, it passes true to SimplePropertyAttribute,
			/// while the other simple properties use the parameterless form. The alias here is FID.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_SETTLETYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FID"});
			public BD_SETTLETYPE(DynamicObject obj) : base(obj)
			{
			}
			/// <summary>
			/// Null in gives null out. Without this check, an absent reference would produce a view
			/// that wraps null, and reading it would fail later rather than at the null test.
			/// </summary>
			public static implicit operator BD_SETTLETYPE(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_SETTLETYPE(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					// A direct unbox: the entity must already hold a boxed Int64 here, because
					// neither long-to-int nor string conversion is attempted.
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 仓库
		/// </summary>
		public class BD_Stock : NameNumberMasterIdView
		{
			/// <summary>
			/// The complex descriptor carries DbIgnoreAttribute and resolves to a BD_StockStatus
			/// record. Its twin below carries the alias FDEFSTOCKSTATUSID and holds only the Int64
			/// key, so the key can be read even when the referenced record is not present.
			/// </summary>
			public static readonly DynamicProperty DefStockStatusIdProperty = SAL_OUTSTOCK.BD_StockType.RegisterComplexProperty("DefStockStatusId", SAL_OUTSTOCK.BD_StockStatusType, false, new DbIgnoreAttribute());
			public static readonly DynamicProperty DefStockStatusId_IdProperty = SAL_OUTSTOCK.BD_StockType.RegisterSimpleProperty("DefStockStatusId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() {Alias = "FDEFSTOCKSTATUSID"});
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_StockType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FStockId"});
			/// <summary>
			/// Declared with DbType StringFixedLength but typed Boolean. The getter unboxes
			/// directly, so the entity must already hold a bool, not the stored string.
			/// </summary>
			public static readonly DynamicProperty IsOpenLocationProperty = SAL_OUTSTOCK.BD_StockType.RegisterSimpleProperty("IsOpenLocation", typeof(Boolean), null, false, new SimplePropertyAttribute() {Alias = "FISOPENLOCATION", DbType = System.Data.DbType.StringFixedLength});
			public BD_Stock(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_Stock(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_Stock(obj);
				}
				return null;
			}
			public BD_StockStatus DefStockStatusId
			{
				get
				{
					// Two casts run in order. First, object is cast to DynamicObject, which throws
					// if the stored value is some other type. Then the implicit operator builds
					// the view. For example, a stored null passes the first cast and comes out as
					// a null BD_StockStatus.
					return (BD_StockStatus)(DynamicObject)DefStockStatusIdProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 DefStockStatusId_Id
			{
				get
				{
					// Reads the key stored alongside DefStockStatusId. It can be non-zero while
					// DefStockStatusId is null, since the two are separate properties of the
					// entity.
					return (Int64)DefStockStatusId_IdProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// 开启库位
			/// </summary>
			public Boolean IsOpenLocation
			{
				get
				{
					return (Boolean)IsOpenLocationProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 仓库
		/// </summary>
		public class BD_STOCK : NameNumberMasterIdView
		{
			/// <summary>
			/// BD_STOCK differs from BD_Stock only by letter case. It is a separate class with its
			/// own type object, BD_STOCKType, and it exposes only the FStockId key without the
			/// status or location fields.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_STOCKType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FStockId"});
			public BD_STOCK(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_STOCK(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_STOCK(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 仓库状态
		/// </summary>
		public class BD_StockStatus : NameNumberMasterIdView
		{
			/// <summary>
			/// Registered on BD_StockStatusType. BD_Stock's DefStockStatusId descriptor also points
			/// at this type object, which is what lets that property resolve into a BD_StockStatus.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_StockStatusType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FStockStatusId"});
			public BD_StockStatus(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_StockStatus(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_StockStatus(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 税制
		/// </summary>
		public class BD_TAXMIX : NameNumberMasterIdView
		{
			/// <summary>
			/// A collection descriptor whose items use BD_TAXMIXENTRYType. The null argument is its
			/// only option here.
			/// </summary>
			public static readonly DynamicProperty BD_TAXMIXENTRYListProperty = SAL_OUTSTOCK.BD_TAXMIXType.RegisterCollectionProperty("BD_TAXMIXENTRY", SAL_OUTSTOCK.BD_TAXMIXENTRYType, null);
			/// <summary>
			/// Caches the wrapper built on first access to BD_TAXMIXENTRYList.
			/// </summary>
			private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_TAXMIXType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FTAXMIXID"});
			public BD_TAXMIX(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_TAXMIX(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_TAXMIX(obj);
				}
				return null;
			}
			public DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
			{
				get
				{
					// Lazy, single construction: the first call wraps whatever collection the
					// entity holds at that moment. Later calls return the same wrapper even if the
					// entity's collection property is later set to a different collection object.
					_BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList ?? new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)BD_TAXMIXENTRYListProperty.GetValue(this.DataEntity));
					return _BD_TAXMIXENTRYList;
				}
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		public class BD_TAXMIXENTRY : IdView
		{
			public static readonly DynamicProperty TaxBenchMarkProperty = SAL_OUTSTOCK.BD_TAXMIXENTRYType.RegisterComplexProperty("TaxBenchMark", SAL_OUTSTOCK.BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
			/// <summary>
			/// The key is a String, matching BOS_ASSISTANTDATA_SELECT.Id, whereas the other "_Id"
			/// keys in this file are Int64.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMark_IdProperty = SAL_OUTSTOCK.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMark_Id", typeof(String), null, false, new SimplePropertyAttribute() {Alias = "FTAXBENCHMARK"});
			/// <summary>
			/// Unboxed as Decimal. A stored double or int here would throw rather than convert.
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkCorrValueProperty = SAL_OUTSTOCK.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMarkCorrValue", typeof(Decimal), null, false, new SimplePropertyAttribute() {Alias = "FTAXBENCHMARKCORRVALUE"});
			public static readonly DynamicProperty TaxRateIDProperty = SAL_OUTSTOCK.BD_TAXMIXENTRYType.RegisterComplexProperty("TaxRateID", SAL_OUTSTOCK.BD_TaxRateType, false, new DbIgnoreAttribute());
			/// <summary>
			/// Key of the BD_TaxRate record exposed by TaxRateID, aliased FTAXRATEID.
			/// </summary>
			public static readonly DynamicProperty TaxRateID_IdProperty = SAL_OUTSTOCK.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxRateID_Id", typeof(Int64), null, false, new SimplePropertyAttribute() {Alias = "FTAXRATEID"});
			public BD_TAXMIXENTRY(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_TAXMIXENTRY(obj);
				}
				return null;
			}
			/// <summary>
			/// 基准税率类型
			/// </summary>
			public BOS_ASSISTANTDATA_SELECT TaxBenchMark
			{
				get
				{
					// Same two-step cast as the other complex getters: object to DynamicObject,
					// then DynamicObject to the view, with null preserved.
					return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxBenchMarkProperty.GetValue(this.DataEntity);
				}
			}
			public String TaxBenchMark_Id
			{
				get
				{
					return (String)TaxBenchMark_IdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// 基准税率修正值
			/// </summary>
			public Decimal TaxBenchMarkCorrValue
			{
				get
				{
					return (Decimal)TaxBenchMarkCorrValueProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// 税率
			/// </summary>
			public BD_TaxRate TaxRateID
			{
				get
				{
					return (BD_TaxRate)(DynamicObject)TaxRateIDProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 TaxRateID_Id
			{
				get
				{
					return (Int64)TaxRateID_IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 税率
		/// </summary>
		public class BD_TaxRate : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_TaxRateType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FID"});
			public BD_TaxRate(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_TaxRate(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_TaxRate(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 税码
		/// </summary>
		public class BD_TAXTYPE : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_TAXTYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FTAXTYPEID"});
			public BD_TAXTYPE(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_TAXTYPE(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_TAXTYPE(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 单位
		/// </summary>
		public class BD_UNIT : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_UNITType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FUNITID"});
			public BD_UNIT(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BD_UNIT(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_UNIT(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 基本信息
		/// </summary>
		public class BillHead : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BillHeadType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FID"});
			/// <summary>
			/// The header's tax type reference uses the same pair pattern. This ignored complex
			/// descriptor points at BD_TAXTYPEType, and the next descriptor holds the Int64 key
			/// under FTAXTYPEID, the same alias BD_TAXTYPE uses for its own Id.
			/// </summary>
			public static readonly DynamicProperty TaxTypeProperty = SAL_OUTSTOCK.BillHeadType.RegisterComplexProperty("TaxType", SAL_OUTSTOCK.BD_TAXTYPEType, false, new DbIgnoreAttribute());
			public static readonly DynamicProperty TaxType_IdProperty = SAL_OUTSTOCK.BillHeadType.RegisterSimpleProperty("TaxType_Id", typeof(Int64), null, false, new SimplePropertyAttribute() {Alias = "FTAXTYPEID"});
			public BillHead(DynamicObject obj) : base(obj)
			{
			}
			/// <summary>
			/// Same null-preserving conversion as the other views. Because a null header record
			/// yields a null BillHead, callers need to check for null before reading Id or TaxType.
			/// </summary>
			public static implicit operator BillHead(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BillHead(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// 税种
			/// </summary>
			public BD_TAXTYPE TaxType
			{
				get
				{
					return (BD_TAXTYPE)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 TaxType_Id
			{
				get
				{
					return (Int64)TaxType_IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		public class BOS_ASSISTANTDATA_SELECT : NameNumberView
		{
			/// <summary>
			/// Unlike the other views, this Id is a String, aliased FEntryId, so comparisons
			/// against it are string comparisons, not numeric ones.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty("Id", typeof(String), null, false, new SimplePropertyAttribute(true) {Alias = "FEntryId"});
			public BOS_ASSISTANTDATA_SELECT(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator BOS_ASSISTANTDATA_SELECT(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BOS_ASSISTANTDATA_SELECT(obj);
				}
				return null;
			}
			public String Id
			{
				get
				{
					return (String)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 运输方式
		/// </summary>
		public class Condition : NameNumberView
		{
			/// <summary>
			/// Registered on ConditionType. FID also appears as the Id alias for BD_SETTLETYPE,
			/// BD_TaxRate, BillHead and ENG_BOM, but each one registers on its own type object.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.ConditionType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FID"});
			public Condition(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator Condition(DynamicObject obj)
			{
				if(obj != null)
				{
					return new Condition(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 部门
		/// </summary>
		public class Department : NameNumberMasterIdView
		{
			/// <summary>
			/// The department key is aliased FDEPTID and read as Int64 like the other keys.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.DepartmentType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FDEPTID"});
			public Department(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator Department(DynamicObject obj)
			{
				if(obj != null)
				{
					return new Department(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
		/// <summary>
		/// 物料清单
		/// </summary>
		public class ENG_BOM : NameNumberMasterIdView
		{
			/// <summary>
			/// Registered on ENG_BOMType with the alias FID. The view offers only this key beyond
			/// what NameNumberMasterIdView provides.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.ENG_BOMType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) {Alias = "FID"});
			public ENG_BOM(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator ENG_BOM(DynamicObject obj)
			{
				if(obj != null)
				{
					return new ENG_BOM(obj);
				}
				return null;
			}
			public Int64 Id
			{
				get
				{
					// Unboxes Int64 like the other Id getters, so a null or non-Int64 value in the
					// entity throws here.
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
		}
	}
}
