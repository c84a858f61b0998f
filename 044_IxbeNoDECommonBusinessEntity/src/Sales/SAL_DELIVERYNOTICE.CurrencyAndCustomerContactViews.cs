/*
 * Defines read-only typed views, nested in the SAL_DELIVERYNOTICE partial class, over Kingdee
 * DynamicObject instances: an auxiliary-data entry, two currency views, a customer contact, a
 * customer contact-action record and a customer location. Each view class registers its fields
 * once, as static readonly DynamicProperty objects on a matching dynamic type held by the outer
 * class, giving each field a property name, CLR type and column alias. An instance only hands a
 * DynamicObject to its base view, and every getter reads the wrapped DataEntity through the
 * registered property and casts the result. A reference field is exposed as a pair: a complex
 * property marked DbIgnoreAttribute that yields a nested view, and a simple _Id property mapped to
 * the id column. Implicit conversions from DynamicObject let callers and the complex getters turn
 * a raw object, or null, straight into a view.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 发货通知单
    /// </summary>
	public partial class SAL_DELIVERYNOTICE: IdView {
		
		#region Properties
		
		/// <summary>
		/// 辅助资料分录
		/// </summary>
		public class ASSISTANTDATAENTRY: DynamicObjectView4Model
		{
			#region static Properties
			
			/// <summary>
			/// Registered on the ASSISTANTDATAENTRY dynamic type kept by the outer class. It is
			/// typed LocaleValue, so one field can hold text per locale. Unlike FNumber and Id, it
			/// carries DbIgnoreAttribute, so it is not tied to a stored column.
			/// </summary>
			public static readonly DynamicProperty FDataValueProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.ASSISTANTDATAENTRYType.RegisterSimpleProperty
			(
				"FDataValue", 
				typeof(Kingdee.BOS.LocaleValue), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FDATAVALUE"
					},
					new DbIgnoreAttribute
					()
				}
			);
			
			/// <summary>
			/// Plain string field mapped to FNUMBER with no default value, the same null default
			/// that every registration in this file passes.
			/// </summary>
			public static readonly DynamicProperty FNumberProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.ASSISTANTDATAENTRYType.RegisterSimpleProperty
			(
				"FNumber", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FNUMBER"
					}
				}
			);
			
			/// <summary>
			/// The entry key is a string here, aliased to FEntryID, while the other views in this
			/// file use long ids. The true passed to the SimplePropertyAttribute constructor
			/// appears only on the Id registrations.
			/// </summary>
			public static readonly DynamicProperty IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.ASSISTANTDATAENTRYType.RegisterSimpleProperty
			(
				"Id", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					(
						true
					)
					{
						 Alias="FEntryID"
					}
				}
			);
			#endregion
			#region Constructors
			
			/// <summary>
			/// Only passes the object to the base view; every getter below reads from that object's
			/// DataEntity, so the view holds no field values of its own.
			/// </summary>
			public ASSISTANTDATAENTRY(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// 辅助资料分录
			/// </summary>
			public static implicit operator ASSISTANTDATAENTRY(DynamicObject obj)
			{
				// A null object gives a null view rather than a wrapper around null, so a missing
				// entry reaches the caller as plain null.
				if(obj != null)
				{
					return new ASSISTANTDATAENTRY(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			public LocaleValue FDataValue
			{
				get
				{
					// Casts the stored object to LocaleValue: a null stays null, and a value of
					// any other type throws InvalidCastException.
					return (LocaleValue)(FDataValueProperty.GetValue(this.DataEntity));
				}
			}
			
			public string FNumber
			{
				get
				{
					return (string)(FNumberProperty.GetValue(this.DataEntity));
				}
			}
			
			public string Id
			{
				get
				{
					return (string)(IdProperty.GetValue(this.DataEntity));
				}
			}
			#endregion
		}
		
		
		/// <summary>
		/// Slim currency view exposing only Id; it is the type returned by
		/// BD_CUSTCONTACTION.SETTLECURRID. C# is case-sensitive, so it is a separate class from
		/// BD_CURRENCY below, registered on BD_CurrencyType rather than BD_CURRENCYType.
		/// </summary>
		public class BD_Currency: NameNumberMasterIdView
		{
			#region static Properties
			
			/// <summary>
			/// Maps to FCURRENCYID, the same alias as BD_CURRENCY.IdProperty, but it belongs to
			/// this class's own dynamic type, so the two properties are not interchangeable.
			/// </summary>
			public static readonly DynamicProperty IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CurrencyType.RegisterSimpleProperty
			(
				"Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					(
						true
					)
					{
						 Alias="FCURRENCYID"
					}
				}
			);
			#endregion
			#region Constructors
			
			public BD_Currency(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// This operator runs inside the cast in BD_CUSTCONTACTION.SETTLECURRID, so a null
			/// settlement-currency object yields a null BD_Currency there.
			/// </summary>
			public static implicit operator BD_Currency(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_Currency(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			/// <summary>
			/// 币别ID
			/// </summary>
			public long Id
			{
				get
				{
					// Unboxes straight to long: the stored value must be a boxed long, because
					// unboxing an int or any other numeric type throws InvalidCastException.
					return (long)(IdProperty.GetValue(this.DataEntity));
				}
			}
			#endregion
		}
		
		
		/// <summary>
		/// Fuller currency view with id, amount precision, price precision and symbol, registered
		/// on BD_CURRENCYType. It shares only the FCURRENCYID alias with BD_Currency.
		/// </summary>
		public class BD_CURRENCY: NameNumberMasterIdView
		{
			#region static Properties
			
			/// <summary>
			/// Both precision fields are stored as long and read back through unboxing casts, so
			/// the dynamic type must hold them as long values.
			/// </summary>
			public static readonly DynamicProperty AmountDigitsProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CURRENCYType.RegisterSimpleProperty
			(
				"AmountDigits", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FAMOUNTDIGITS"
					}
				}
			);
			
			public static readonly DynamicProperty IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CURRENCYType.RegisterSimpleProperty
			(
				"Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					(
						true
					)
					{
						 Alias="FCURRENCYID"
					}
				}
			);
			
			public static readonly DynamicProperty PriceDigitsProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CURRENCYType.RegisterSimpleProperty
			(
				"PriceDigits", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FPRICEDIGITS"
					}
				}
			);
			
			/// <summary>
			/// 币别代号
			/// </summary>
			public static readonly DynamicProperty SysmbolProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CURRENCYType.RegisterSimpleProperty
			(
				"Sysmbol", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FSYSMBOL"
					}
				}
			);
			#endregion
			#region Constructors
			
			/// <summary>
			/// Same pattern as every view here: the object goes to the base view and all reads go
			/// through it.
			/// </summary>
			public BD_CURRENCY(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// Null input gives a null view. Any other object is wrapped in a new BD_CURRENCY on
			/// each conversion.
			/// </summary>
			public static implicit operator BD_CURRENCY(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_CURRENCY(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			/// <summary>
			/// 金额精度
			/// </summary>
			public long AmountDigits
			{
				get
				{
					return (long)(AmountDigitsProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 币别ID
			/// </summary>
			public long Id
			{
				get
				{
					return (long)(IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 单价精度
			/// </summary>
			public long PriceDigits
			{
				get
				{
					return (long)(PriceDigitsProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 币别代号
			/// </summary>
			public string Sysmbol
			{
				get
				{
					return (string)(SysmbolProperty.GetValue(this.DataEntity));
				}
			}
			
			#endregion
		}
		
		
		/// <summary>
		/// Contact view that registers only three default-role flags: consignee, payer and
		/// settlement.
		/// </summary>
		public class BD_CUSTCONTACT: IdView
		{
			#region static Properties
			
			public static readonly DynamicProperty IsDefaultConsigneeProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTType.RegisterSimpleProperty
			(
				"IsDefaultConsignee", 
				typeof(bool), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						// The column is declared as a fixed-length string while the property is
						// typed bool, so conversion between the two is left to the ORM layer.
						// IsDefaultPayer and IsDefaultSettle use the same pairing.
						Alias = "FISDEFAULTCONSIGNEE",DbType=System.Data.DbType.StringFixedLength
					}
				}
			);
			
			public static readonly DynamicProperty IsDefaultPayerProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTType.RegisterSimpleProperty
			(
				"IsDefaultPayer", 
				typeof(bool), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FISDEFAULTPAYER",DbType=System.Data.DbType.StringFixedLength
					}
				}
			);
			
			public static readonly DynamicProperty IsDefaultSettleProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTType.RegisterSimpleProperty
			(
				"IsDefaultSettle", 
				typeof(bool), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FISDEFAULTSETTLE",DbType=System.Data.DbType.StringFixedLength
					}
				}
			);
			#endregion
			#region Constructors
			
			public BD_CUSTCONTACT(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// Null maps to null, so a missing contact object surfaces as a null view, not as an
			/// exception.
			/// </summary>
			public static implicit operator BD_CUSTCONTACT(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_CUSTCONTACT(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			/// <summary>
			/// 默认收货
			/// </summary>
			public bool IsDefaultConsignee
			{
				get
				{
					// Unboxes to bool, so by the time it is read, the stored value must already be
					// a bool and not the raw string from the column.
					return (bool)(IsDefaultConsigneeProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 默认付款
			/// </summary>
			public bool IsDefaultPayer
			{
				get
				{
					return (bool)(IsDefaultPayerProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 默认结算
			/// </summary>
			public bool IsDefaultSettle
			{
				get
				{
					return (bool)(IsDefaultSettleProperty.GetValue(this.DataEntity));
				}
			}
			
			#endregion
		}
		
		
		/// <summary>
		/// Customer contact-action view carrying address, contact, name, number, transport lead
		/// time and five references: receipt condition, sales department, sales group, seller and
		/// settlement currency.
		/// </summary>
		public class BD_CUSTCONTACTION: IdView
		{
			#region static Properties
			
			/// <summary>
			/// 地址
			/// </summary>
			public static readonly DynamicProperty ADDRESSProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"ADDRESS", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FADDRESS"
					}
				}
			);
			
			/// <summary>
			/// 联系人
			/// </summary>
			public static readonly DynamicProperty ContactProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"Contact", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FCONTACT"
					}
				}
			);
			
			/// <summary>
			/// 名称
			/// </summary>
			public static readonly DynamicProperty NameProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"Name", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FNAME"
					}
				}
			);
			
			/// <summary>
			/// 编码
			/// </summary>
			public static readonly DynamicProperty NumberProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"Number", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FNUMBER"
					}
				}
			);
			
			/// <summary>
			/// 收款条件
			/// </summary>
			public static readonly DynamicProperty RECCONDITIONIDProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterComplexProperty
			(
				"RECCONDITIONID", 
				IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_RecConditionType, 
				false,
				new DbIgnoreAttribute
				()
			);
			
			/// <summary>
			/// Holds the stored id behind RECCONDITIONID and maps to FRECCONDITIONID. The complex
			/// property carries DbIgnoreAttribute and has no column of its own.
			/// </summary>
			public static readonly DynamicProperty RECCONDITIONID_IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"RECCONDITIONID_Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FRECCONDITIONID"
					}
				}
			);
			
			/// <summary>
			/// 销售部门
			/// </summary>
			public static readonly DynamicProperty SALDEPTIDProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterComplexProperty
			(
				"SALDEPTID", 
				IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_DepartmentType, 
				false,
				new DbIgnoreAttribute
				()
			);
			
			/// <summary>
			/// Id column for SALDEPTID, split the same way as RECCONDITIONID_Id: the id is mapped
			/// and the department object is not.
			/// </summary>
			public static readonly DynamicProperty SALDEPTID_IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"SALDEPTID_Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FSALDEPTID"
					}
				}
			);
			
			/// <summary>
			/// 销售组
			/// </summary>
			public static readonly DynamicProperty SALGROUPIDProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterComplexProperty
			(
				"SALGROUPID", 
				IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_OperatorGroupType, 
				false,
				new DbIgnoreAttribute
				()
			);
			
			/// <summary>
			/// Id column for SALGROUPID, mapped to FSALGROUPID while the group object itself
			/// carries DbIgnoreAttribute.
			/// </summary>
			public static readonly DynamicProperty SALGROUPID_IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"SALGROUPID_Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FSALGROUPID"
					}
				}
			);
			
			/// <summary>
			/// 销售员
			/// </summary>
			public static readonly DynamicProperty SELLERProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterComplexProperty
			(
				"SELLER", 
				IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_SalerType, 
				false,
				new DbIgnoreAttribute
				()
			);
			
			/// <summary>
			/// Id column for SELLER, mapped to FSELLER. Its value is a long read by unboxing, like
			/// the other _Id fields.
			/// </summary>
			public static readonly DynamicProperty SELLER_IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"SELLER_Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FSELLER"
					}
				}
			);
			
			/// <summary>
			/// 结算币别
			/// </summary>
			public static readonly DynamicProperty SETTLECURRIDProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterComplexProperty
			(
				"SETTLECURRID", 
				IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CurrencyType, 
				false,
				new DbIgnoreAttribute
				()
			);
			
			/// <summary>
			/// Id column for SETTLECURRID. The complex side is typed BD_CurrencyType, so it
			/// resolves to the slim BD_Currency view with Id only, not to BD_CURRENCY and its
			/// precision fields.
			/// </summary>
			public static readonly DynamicProperty SETTLECURRID_IdProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"SETTLECURRID_Id", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FSETTLECURRID"
					}
				}
			);
			
			/// <summary>
			/// 运输提前期
			/// </summary>
			public static readonly DynamicProperty TRANSLEADTIMEProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTCONTACTIONType.RegisterSimpleProperty
			(
				"TRANSLEADTIME", 
				typeof(long), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						// Lead time is a plain long with no unit attached in this code, and it is
						// read by an unboxing cast like the other long fields.
						Alias = "FTRANSLEADTIME"
					}
				}
			);
			#endregion
			#region Constructors
			
			public BD_CUSTCONTACTION(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// A null object gives a null view. Any other object gets a new BD_CUSTCONTACTION
			/// wrapper on each conversion.
			/// </summary>
			public static implicit operator BD_CUSTCONTACTION(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_CUSTCONTACTION(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			/// <summary>
			/// 地址
			/// </summary>
			public string ADDRESS
			{
				get
				{
					return (string)(ADDRESSProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 联系人
			/// </summary>
			public string Contact
			{
				get
				{
					return (string)(ContactProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 名称
			/// </summary>
			public string Name
			{
				get
				{
					return (string)(NameProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 编码
			/// </summary>
			public string Number
			{
				get
				{
					return (string)(NumberProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 收款条件
			/// </summary>
			public BD_RecCondition RECCONDITIONID
			{
				get
				{
					// Two casts run in turn. The cast to DynamicObject throws InvalidCastException
					// for any other stored type, and the step to BD_RecCondition uses that view
					// class's own implicit operator.
					return (BD_RecCondition)((DynamicObject)(RECCONDITIONIDProperty.GetValue(this.DataEntity)));
				}
			}
			
			/// <summary>
			/// Returns the raw id from the FRECCONDITIONID mapping as a long rather than as a view
			/// object.
			/// </summary>
			public long RECCONDITIONID_Id
			{
				get
				{
					return (long)(RECCONDITIONID_IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 销售部门
			/// </summary>
			public BD_Department SALDEPTID
			{
				get
				{
					// Same two-step cast as RECCONDITIONID, ending in BD_Department's implicit
					// conversion.
					return (BD_Department)((DynamicObject)(SALDEPTIDProperty.GetValue(this.DataEntity)));
				}
			}
			
			public long SALDEPTID_Id
			{
				get
				{
					return (long)(SALDEPTID_IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 销售组
			/// </summary>
			public BD_OperatorGroup SALGROUPID
			{
				get
				{
					// Same two-step cast, ending in BD_OperatorGroup's implicit conversion.
					return (BD_OperatorGroup)((DynamicObject)(SALGROUPIDProperty.GetValue(this.DataEntity)));
				}
			}
			
			public long SALGROUPID_Id
			{
				get
				{
					return (long)(SALGROUPID_IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 销售员
			/// </summary>
			public BD_Saler SELLER
			{
				get
				{
					// Same two-step cast, ending in BD_Saler's implicit conversion.
					return (BD_Saler)((DynamicObject)(SELLERProperty.GetValue(this.DataEntity)));
				}
			}
			
			public long SELLER_Id
			{
				get
				{
					return (long)(SELLER_IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 结算币别
			/// </summary>
			public BD_Currency SETTLECURRID
			{
				get
				{
					// Goes through BD_Currency's implicit operator shown above. A null object
					// gives null, and any other DynamicObject gives a new BD_Currency wrapper each
					// time the getter runs, so two reads return distinct instances.
					return (BD_Currency)((DynamicObject)(SETTLECURRIDProperty.GetValue(this.DataEntity)));
				}
			}
			
			/// <summary>
			/// The id may be read here without going through the BD_Currency view returned by
			/// SETTLECURRID.
			/// </summary>
			public long SETTLECURRID_Id
			{
				get
				{
					return (long)(SETTLECURRID_IdProperty.GetValue(this.DataEntity));
				}
			}
			
			/// <summary>
			/// 运输提前期
			/// </summary>
			public long TRANSLEADTIME
			{
				get
				{
					return (long)(TRANSLEADTIMEProperty.GetValue(this.DataEntity));
				}
			}
			
			#endregion
		}
		
		
		/// <summary>
		/// Customer location view that registers a single contact field. Its alias FCONTACT matches
		/// BD_CUSTCONTACTION.Contact, but the two are registered on different dynamic types.
		/// </summary>
		public class BD_CUSTLOCATION: IdView
		{
			#region static Properties
			
			/// <summary>
			/// 联系人
			/// </summary>
			public static readonly DynamicProperty CONTACTProperty = IxbeNo.DE.Common.BusinessEntity.Sales.SAL_DELIVERYNOTICE.BD_CUSTLOCATIONType.RegisterSimpleProperty
			(
				"CONTACT", 
				typeof(string), 
				null,
				false,
				new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute()
					{
						Alias = "FCONTACT"
					}
				}
			);
			#endregion
			#region Constructors
			
			public BD_CUSTLOCATION(DynamicObject obj):
			base(obj)
			{
			}
			
			#endregion
			#region Cast Methods
			
			/// <summary>
			/// Null maps to null, the same as every conversion operator in this file.
			/// </summary>
			public static implicit operator BD_CUSTLOCATION(DynamicObject obj)
			{
				if(obj != null)
				{
					return new BD_CUSTLOCATION(obj);
				}
				return null;
			}
			
			#endregion
			#region Simple Properties
			
			/// <summary>
			/// 联系人
			/// </summary>
			public string CONTACT
			{
				get
				{
					// Reads the one registered field. A null passes through unchanged, and a
					// non-string value throws InvalidCastException.
					return (string)(CONTACTProperty.GetValue(this.DataEntity));
				}
			}
			
			#endregion
		}
		#endregion
	}
}
