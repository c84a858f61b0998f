using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Metadata;
using System.Data;
using Kingdee.BOS.Log;
using IxbeNo.DE.Common.BusinessEntity.Sales; using IxbeNo.DE.Common.BusinessEntity;


namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_DELIVERYNOTICE : IdView
	{
		/// <summary>
		/// [POCO ReferTo] 
		/// </summary>
		public partial class BD_SALESMANENTRY : IdView
		{
		}

		/// <summary>
		/// [POCO ReferTo] 结算方式
		/// </summary>
		public partial class BD_SETTLETYPE : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_SETTLETYPEType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FID"});
			
			public BD_SETTLETYPE(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_SETTLETYPE(DynamicObject obj)
			{
			    // Returns null for a null object so that a missing reference converts to a null
			    // view instead of a wrapper around nothing.
			    return obj==null?null:new BD_SETTLETYPE(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The unboxing cast throws InvalidCastException or NullReferenceException if the
			    // stored Id is null or not a long.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 仓库
		/// </summary>
		public partial class BD_Stock : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_StockType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FStockId"});
			
			/// <summary>
			/// [POCO Property Name:IsOpenLocation]
			/// </summary>
			public static readonly DynamicProperty IsOpenLocationProperty =
			    SAL_DELIVERYNOTICE.BD_StockType.RegisterSimpleProperty("IsOpenLocation", 
			        typeof(bool),
			        null,
			        false,
			        new SimplePropertyAttribute() { Alias = "FISOPENLOCATION",DbType = DbType.StringFixedLength});
			
			public BD_Stock(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_Stock(DynamicObject obj)
			{
			    // A null object gives a null view; any other object is wrapped without checking
			    // that it belongs to BD_StockType.
			    return obj==null?null:new BD_Stock(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:IsOpenLocation]
			/// </summary>
			public  bool IsOpenLocation
			{
			    // FISOPENLOCATION is declared with DbType.StringFixedLength but read as bool, so
			    // the stored value has to be converted to a boolean before this cast can succeed.
			    get { return (bool)IsOpenLocationProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 库存
		/// </summary>
		public partial class BD_STOCK : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_STOCKType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FStockId"});
			
			public BD_STOCK(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_STOCK(DynamicObject obj)
			{
			    // BD_STOCK is a separate type from BD_Stock even though both map Id to FStockId;
			    // keep their registrations apart when editing either one.
			    return obj==null?null:new BD_STOCK(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // Reads from BD_STOCKType, not BD_StockType, since the two classes register Id on
			    // different types.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 库存状态
		/// </summary>
		public partial class BD_StockStatus : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_StockStatusType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FStockStatusId"});
			
			public BD_StockStatus(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_StockStatus(DynamicObject obj)
			{
			    return obj==null?null:new BD_StockStatus(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 
		/// </summary>
		public partial class BD_TAXMIX : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:BD_TAXMIXENTRYList]
			/// [POCO Property DisplayName:BD_TAXMIXENTRYList]
			/// </summary>
			public static readonly DynamicProperty BD_TAXMIXENTRYListProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXType.RegisterCollectionProperty("BD_TAXMIXENTRY",
			        SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType,
			        null);
			
			/// <summary>
			/// Filled lazily on the first read of BD_TAXMIXENTRYList and never reset, so it stays
			/// bound to the collection seen at that moment.
			/// </summary>
			private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FTAXMIXID"});
			
			public BD_TAXMIX(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_TAXMIX(DynamicObject obj)
			{
			    return obj==null?null:new BD_TAXMIX(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:BD_TAXMIXENTRYList]
			/// [POCO Property DisplayName:BD_TAXMIXENTRYList]
			/// </summary>
			public  DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
			{
			    get
			    {
			        // The wrapper is built once and cached, so later reads return the same view
			        // even if the underlying collection object on DataEntity is replaced; the cast
			        // throws if the stored value is not a DynamicObjectCollection.
			        _BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList??new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)BD_TAXMIXENTRYListProperty.GetValue(this.DataEntity));
			        return _BD_TAXMIXENTRYList;
			    }
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The Id of the tax mix maps to FTAXMIXID; a null value makes the cast throw.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 
		/// </summary>
		public partial class BD_TAXMIXENTRY : IdView
		{
			/// <summary>
			/// [POCO Property Name:TaxBenchMark]
			/// [POCO Property DisplayName:TaxBenchMark]
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType.RegisterComplexProperty("TaxBenchMark", 
			        SAL_DELIVERYNOTICE.BOS_ASSISTANTDATA_SELECTType,
			        false,
			        new DbIgnoreAttribute() );
			
			/// <summary>
			/// [POCO Property Name:TaxBenchMark]
			/// [POCO Property DisplayName:TaxBenchMark]
			/// </summary>
			public static readonly DynamicProperty TaxBenchMark_IdProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMark_Id", 
			        typeof(string),
			        null,
			        false,
			        new SimplePropertyAttribute() { Alias = "FTAXBENCHMARK"});
			
			/// <summary>
			/// [POCO Property Name:TaxBenchMarkCorrValue]
			/// [POCO Property DisplayName:系数]
			/// </summary>
			public static readonly DynamicProperty TaxBenchMarkCorrValueProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMarkCorrValue", 
			        typeof(decimal),
			        null,
			        false,
			        new SimplePropertyAttribute() { Alias = "FTAXBENCHMARKCORRVALUE"});
			
			/// <summary>
			/// [POCO Property Name:TaxRateID]
			/// [POCO Property DisplayName:TaxRateID]
			/// </summary>
			public static readonly DynamicProperty TaxRateIDProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType.RegisterComplexProperty("TaxRateID", 
			        SAL_DELIVERYNOTICE.BD_TaxRateType,
			        false,
			        new DbIgnoreAttribute() );
			
			/// <summary>
			/// [POCO Property Name:TaxRateID]
			/// [POCO Property DisplayName:TaxRateID]
			/// </summary>
			public static readonly DynamicProperty TaxRateID_IdProperty =
			    SAL_DELIVERYNOTICE.BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxRateID_Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute() { Alias = "FTAXRATEID"});
			
			public BD_TAXMIXENTRY(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
			{
			    // Wraps one row of the tax mix entry collection; a null row gives a null view.
			    return obj==null?null:new BD_TAXMIXENTRY(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:TaxBenchMark]
			/// [POCO Property DisplayName:TaxBenchMark]
			/// </summary>
			public  BOS_ASSISTANTDATA_SELECT TaxBenchMark
			{
			    // The stored value is cast to DynamicObject first so the implicit operator
			    // applies; a null reference comes back as null rather than an empty view.
			    get { return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxBenchMarkProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxBenchMark]
			/// [POCO Property DisplayName:TaxBenchMark]
			/// </summary>
			public  string TaxBenchMark_Id
			{
			    // The tax benchmark key is a string, matching the string Id of
			    // BOS_ASSISTANTDATA_SELECT, unlike the long keys used by the other references.
			    get { return (string)TaxBenchMark_IdProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxBenchMarkCorrValue]
			/// [POCO Property DisplayName:系数]
			/// </summary>
			public  decimal TaxBenchMarkCorrValue
			{
			    // The unboxing cast throws if the stored value is null or not a decimal, so the
			    // property is expected to always hold a value.
			    get { return (decimal)TaxBenchMarkCorrValueProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxRateID]
			/// [POCO Property DisplayName:TaxRateID]
			/// </summary>
			public  BD_TaxRate TaxRateID
			{
			    // A null stored reference yields null, so callers need to check it before reading
			    // Id; TaxRateID_Id holds the key even when this object is not loaded.
			    get { return (BD_TaxRate)(DynamicObject)TaxRateIDProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxRateID]
			/// [POCO Property DisplayName:TaxRateID]
			/// </summary>
			public  long TaxRateID_Id
			{
			    // Unboxing to long throws when the stored value is null, so a missing tax rate has
			    // to be stored as a number, not as null.
			    get { return (long)TaxRateID_IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 
		/// </summary>
		public partial class BD_TaxRate : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_TaxRateType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FID"});
			
			public BD_TaxRate(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_TaxRate(DynamicObject obj)
			{
			    return obj==null?null:new BD_TaxRate(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 税种
		/// </summary>
		public partial class BD_TAXTYPE : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_TAXTYPEType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FTAXTYPEID"});
			
			public BD_TAXTYPE(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_TAXTYPE(DynamicObject obj)
			{
			    return obj==null?null:new BD_TAXTYPE(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 单位
		/// </summary>
		public partial class BD_UNIT : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BD_UNITType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FUNITID"});
			
			public BD_UNIT(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BD_UNIT(DynamicObject obj)
			{
			    return obj==null?null:new BD_UNIT(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The unit Id maps to FUNITID; the cast throws if the value is null.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 销售发货通知单
		/// </summary>
		public partial class BillHead : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BillHeadType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FID"});
			
			/// <summary>
			/// [POCO Property Name:TaxType]
			/// [POCO Property DisplayName:TaxType]
			/// </summary>
			public static readonly DynamicProperty TaxTypeProperty =
			    SAL_DELIVERYNOTICE.BillHeadType.RegisterComplexProperty("TaxType", 
			        SAL_DELIVERYNOTICE.BD_TAXTYPEType,
			        false,
			        new DbIgnoreAttribute() );
			
			/// <summary>
			/// [POCO Property Name:TaxType]
			/// [POCO Property DisplayName:TaxType]
			/// </summary>
			public static readonly DynamicProperty TaxType_IdProperty =
			    SAL_DELIVERYNOTICE.BillHeadType.RegisterSimpleProperty("TaxType_Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute() { Alias = "FTAXTYPEID"});
			
			public BillHead(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BillHead(DynamicObject obj)
			{
			    return obj==null?null:new BillHead(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The bill head Id maps to FID; the cast throws if the value is null.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxType]
			/// [POCO Property DisplayName:TaxType]
			/// </summary>
			public  BD_TAXTYPE TaxType
			{
			    // The TaxType reference is registered with DbIgnoreAttribute, so it is not a
			    // column of its own; the key read from FTAXTYPEID comes through TaxType_Id.
			    get { return (BD_TAXTYPE)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity); }
			}
			
			/// <summary>
			/// [POCO Property Name:TaxType]
			/// [POCO Property DisplayName:TaxType]
			/// </summary>
			public  long TaxType_Id
			{
			    // Reads the raw tax type key, which is available without loading the BD_TAXTYPE
			    // object; the cast throws if the value is null.
			    get { return (long)TaxType_IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 
		/// </summary>
		public partial class BOS_ASSISTANTDATA_SELECT : NameNumberView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty("Id", 
			        typeof(string),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FEntryId"});
			
			public BOS_ASSISTANTDATA_SELECT(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator BOS_ASSISTANTDATA_SELECT(DynamicObject obj)
			{
			    // A null object gives a null view, which lets TaxBenchMark return null for an
			    // unset benchmark.
			    return obj==null?null:new BOS_ASSISTANTDATA_SELECT(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  string Id
			{
			    // The assistant data key is a string mapped to FEntryId, so comparing it with the
			    // long ids of the other views needs a conversion.
			    get { return (string)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 销售条件
		/// </summary>
		public partial class Condition : NameNumberView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.ConditionType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FID"});
			
			public Condition(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator Condition(DynamicObject obj)
			{
			    return obj==null?null:new Condition(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The condition Id maps to FID and is read as long.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 部门
		/// </summary>
		public partial class Department : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.DepartmentType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FDEPTID"});
			
			public Department(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator Department(DynamicObject obj)
			{
			    return obj==null?null:new Department(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The department Id maps to FDEPTID; the cast throws if the value is null.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}

		/// <summary>
		/// [POCO ReferTo] 物料清单
		/// </summary>
		public partial class ENG_BOM : NameNumberMasterIdView
		{
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public static readonly DynamicProperty IdProperty =
			    SAL_DELIVERYNOTICE.ENG_BOMType.RegisterSimpleProperty("Id", 
			        typeof(long),
			        null,
			        false,
			        new SimplePropertyAttribute(true) { Alias = "FID"});
			
			public ENG_BOM(DynamicObject obj)
			    :base(obj)
			{
			    
			}
			
			public static implicit operator ENG_BOM(DynamicObject obj)
			{
			    return obj==null?null:new ENG_BOM(obj);
			}
			
			/// <summary>
			/// [POCO Property Name:Id]
			/// [POCO Property DisplayName:Id]
			/// </summary>
			public  long Id
			{
			    // The bill of materials Id maps to FID and is read as long.
			    get { return (long)IdProperty.GetValue(this.DataEntity); }
			}
		}
	}
}
