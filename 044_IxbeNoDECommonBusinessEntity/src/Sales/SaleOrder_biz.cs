/*
 * Defines typed, read-only views, nested inside the sales order entity, over Kingdee BOS
 * DynamicObject data for an assistant-data entry row, two currency shapes, customer contacts,
 * customer contact finance records and the customer. The static constructors register fields as
 * DynamicProperty objects on type descriptors, each with an alias; a reference field gets a
 * complex property plus a separate Int64 _Id property. Every getter reads its registered property
 * from the wrapped DataEntity on each access and casts the result. Implicit conversions from
 * DynamicObject let getters of reference fields return a nested view directly, mapping a null
 * object to a null view.
 */
using System;
using System.Data;

using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	/// <para>销售订单</para>
	/// </summary>
	public partial class SaleOrder : IdView
	{
		/// <summary>
		/// <para>单据体</para>
		/// </summary>
		public class ASSISTANTDATAENTRY : DynamicObjectView4Model 
		{
			/// <summary>
			/// Wraps an existing DynamicObject; the base class keeps it as DataEntity, which every
			/// getter below reads through a static DynamicProperty.
			/// </summary>
			public ASSISTANTDATAENTRY(DynamicObject obj):base(obj)
			{
			}
			/// <summary>
			/// Runs once, before the first instance is created or any static member is touched, so
			/// the static property fields are set before any getter can call GetValue on them.
			/// </summary>
			static ASSISTANTDATAENTRY()
			{
				// This is the only registration in this class that carries DbIgnoreAttribute, so
				// FDataValue is handled differently from FNumber and Id, which get only an alias.
				FDataValueProperty = ASSISTANTDATAENTRYType.RegisterSimpleProperty(
					"FDataValue",typeof(LocaleValue),null,false,
					new SimplePropertyAttribute{Alias="FDATAVALUE"},
					new DbIgnoreAttribute()
				);
				FNumberProperty = ASSISTANTDATAENTRYType.RegisterSimpleProperty(
					"FNumber",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FNUMBER"}
				);
				// The Id registration uses the SimplePropertyAttribute(true) constructor, unlike
				// the other fields, and aliases the FEntryID name; every Id property in this file
				// follows the same pattern.
				IdProperty = ASSISTANTDATAENTRYType.RegisterSimpleProperty(
					"Id",typeof(String),null,false,
					new SimplePropertyAttribute(true){Alias="FEntryID"}
				);
			}	
			
			/// <summary>
			/// Lets a raw DynamicObject be assigned or cast to this view. A null input gives a null
			/// view instead of a wrapper around null, so callers can test the result against null.
			/// </summary>
			public static implicit operator ASSISTANTDATAENTRY(DynamicObject obj)
			{
				if (obj != null)
					return new ASSISTANTDATAENTRY(obj);
				return null;
			}
			/// <summary>
			/// Reads the value stored under FDataValueProperty and casts it to LocaleValue; a
			/// reference cast, so a null stored value comes back as null.
			/// </summary>
			public Kingdee.BOS.LocaleValue FDataValue
			{
				get
				{
					return (Kingdee.BOS.LocaleValue)FDataValueProperty.GetValue(this.DataEntity);
				}
			}
			public String FNumber
			{
				get
				{
					return (String)FNumberProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// The entry Id is registered and returned as a String, while the Id of every other
			/// view in this file that registers one is Int64.
			/// </summary>
			public String Id
			{
				get
				{
					return (String)IdProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// <para>编码</para>
			/// </summary>
			/// <remarks>LocaleValue</remarks>
			public readonly static DynamicProperty FDataValueProperty;

			/// <summary>
			/// <para>编码</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty FNumberProperty;

			/// <summary>
			/// <para>分录内码</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty IdProperty;

		}

		/// <summary>
		/// <para>币别</para>
		/// </summary>
		public class BD_Currency : NameNumberMasterIdView 
		{
			/// <summary>
			/// Narrow currency view that exposes only the Id; BD_CUSTCONTACTION.SETTLECURRID
			/// returns this type, so the digit and symbol fields of BD_CURRENCY are not reachable
			/// through it.
			/// </summary>
			public BD_Currency(DynamicObject obj):base(obj)
			{
			}
			/// <summary>
			/// Registers only the Id, aliased FCURRENCYID, on BD_CurrencyType, the same descriptor
			/// BD_CUSTCONTACTION passes when it registers SETTLECURRID.
			/// </summary>
			static BD_Currency()
			{
				IdProperty = BD_CurrencyType.RegisterSimpleProperty(
					"Id",typeof(Int64),null,false,
					new SimplePropertyAttribute(true){Alias="FCURRENCYID"}
				);
			}	
			
			/// <summary>
			/// Null in, null out; any other DynamicObject is wrapped without checking which type it
			/// was built from.
			/// </summary>
			public static implicit operator BD_Currency(DynamicObject obj)
			{
				if (obj != null)
					return new BD_Currency(obj);
				return null;
			}
			/// <summary>
			/// Unboxes directly to Int64, so if GetValue returns null the cast throws a
			/// NullReferenceException instead of yielding 0.
			/// </summary>
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// <para>内码</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty IdProperty;

		}

		/// <summary>
		/// <para>币别</para>
		/// </summary>
		public class BD_CURRENCY : NameNumberMasterIdView 
		{
			/// <summary>
			/// Separate from BD_Currency because C# names are case-sensitive; this wider view adds
			/// amount and price digit counts and the currency symbol.
			/// </summary>
			public BD_CURRENCY(DynamicObject obj):base(obj)
			{
			}
			static BD_CURRENCY()
			{
				// Each field here is registered on BD_CURRENCYType with a plain alias; only the Id
				// uses the SimplePropertyAttribute(true) form.
				AmountDigitsProperty = BD_CURRENCYType.RegisterSimpleProperty(
					"AmountDigits",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FAMOUNTDIGITS"}
				);
				IdProperty = BD_CURRENCYType.RegisterSimpleProperty(
					"Id",typeof(Int64),null,false,
					new SimplePropertyAttribute(true){Alias="FCURRENCYID"}
				);
				// PriceDigits and AmountDigits are two separate counts, so a currency can carry
				// different decimal precision for unit prices and amounts.
				PriceDigitsProperty = BD_CURRENCYType.RegisterSimpleProperty(
					"PriceDigits",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FPRICEDIGITS"}
				);
				// The property name and alias are spelled Sysmbol, FSYSMBOL; lookups by name must
				// use this spelling.
				SysmbolProperty = BD_CURRENCYType.RegisterSimpleProperty(
					"Sysmbol",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FSYSMBOL"}
				);
			}	
			
			/// <summary>
			/// Same null-preserving wrap as the other views; it does not convert a BD_Currency into
			/// this type.
			/// </summary>
			public static implicit operator BD_CURRENCY(DynamicObject obj)
			{
				if (obj != null)
					return new BD_CURRENCY(obj);
				return null;
			}
			/// <summary>
			/// Like every Int64 getter in this file, it unboxes the stored value, so a null value
			/// throws rather than returning 0.
			/// </summary>
			public Int64 AmountDigits
			{
				get
				{
					return (Int64)AmountDigitsProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 Id
			{
				get
				{
					return (Int64)IdProperty.GetValue(this.DataEntity);
				}
			}
			public Int64 PriceDigits
			{
				get
				{
					return (Int64)PriceDigitsProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// Returns the stored symbol as-is; a null stored value passes through as null.
			/// </summary>
			public String Sysmbol
			{
				get
				{
					return (String)SysmbolProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// <para>金额小数位数</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty AmountDigitsProperty;

			/// <summary>
			/// <para>内码</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty IdProperty;

			/// <summary>
			/// <para>单价小数位数</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty PriceDigitsProperty;

			/// <summary>
			/// <para>货币符号</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty SysmbolProperty;

		}

		/// <summary>
		/// <para>客户联系人</para>
		/// </summary>
		public class BD_CUSTCONTACT : IdView 
		{
			/// <summary>
			/// Contact view with four Boolean flags, registered on BD_CUSTCONTACTType; it is also
			/// the element type of the customer's contact list.
			/// </summary>
			public BD_CUSTCONTACT(DynamicObject obj):base(obj)
			{
			}
			static BD_CUSTCONTACT()
			{
				// Each flag is typed Boolean but registered with DbType StringFixedLength, so its
				// stored form is declared as a fixed-length string rather than a bit.
				IsDefaultConsigneeProperty = BD_CUSTCONTACTType.RegisterSimpleProperty(
					"IsDefaultConsignee",typeof(Boolean),null,false,
					new SimplePropertyAttribute{Alias="FISDEFAULTCONSIGNEE",DbType=DbType.StringFixedLength}
				);
				IsDefaultPayerProperty = BD_CUSTCONTACTType.RegisterSimpleProperty(
					"IsDefaultPayer",typeof(Boolean),null,false,
					new SimplePropertyAttribute{Alias="FISDEFAULTPAYER",DbType=DbType.StringFixedLength}
				);
				IsDefaultSettleProperty = BD_CUSTCONTACTType.RegisterSimpleProperty(
					"IsDefaultSettle",typeof(Boolean),null,false,
					new SimplePropertyAttribute{Alias="FISDEFAULTSETTLE",DbType=DbType.StringFixedLength}
				);
				IsUsedProperty = BD_CUSTCONTACTType.RegisterSimpleProperty(
					"IsUsed",typeof(Boolean),null,false,
					new SimplePropertyAttribute{Alias="FISUSED",DbType=DbType.StringFixedLength}
				);
			}	
			
			/// <summary>
			/// Converting a null DynamicObject gives a null view, so callers must check for null
			/// before reading any flag.
			/// </summary>
			public static implicit operator BD_CUSTCONTACT(DynamicObject obj)
			{
				if (obj != null)
					return new BD_CUSTCONTACT(obj);
				return null;
			}
			/// <summary>
			/// The getter unboxes to Boolean; the stored value must already be a Boolean, not the
			/// fixed-length string form, or the cast fails.
			/// </summary>
			public Boolean IsDefaultConsignee
			{
				get
				{
					return (Boolean)IsDefaultConsigneeProperty.GetValue(this.DataEntity);
				}
			}
			public Boolean IsDefaultPayer
			{
				get
				{
					return (Boolean)IsDefaultPayerProperty.GetValue(this.DataEntity);
				}
			}
			public Boolean IsDefaultSettle
			{
				get
				{
					return (Boolean)IsDefaultSettleProperty.GetValue(this.DataEntity);
				}
			}
			public Boolean IsUsed
			{
				get
				{
					return (Boolean)IsUsedProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// <para>默认交货</para>
			/// </summary>
			/// <remarks>Boolean</remarks>
			public readonly static DynamicProperty IsDefaultConsigneeProperty;

			/// <summary>
			/// <para>默认付款</para>
			/// </summary>
			/// <remarks>Boolean</remarks>
			public readonly static DynamicProperty IsDefaultPayerProperty;

			/// <summary>
			/// <para>默认结算</para>
			/// </summary>
			/// <remarks>Boolean</remarks>
			public readonly static DynamicProperty IsDefaultSettleProperty;

			/// <summary>
			/// <para>使用</para>
			/// </summary>
			/// <remarks>Boolean</remarks>
			public readonly static DynamicProperty IsUsedProperty;

		}

		/// <summary>
		/// <para>客户联系人财务</para>
		/// </summary>
		public class BD_CUSTCONTACTION : IdView 
		{
			/// <summary>
			/// Finance view of a customer contact: plain text fields, four references each stored
			/// as a view plus an Int64 id, and a lead-time count.
			/// </summary>
			public BD_CUSTCONTACTION(DynamicObject obj):base(obj)
			{
			}
			static BD_CUSTCONTACTION()
			{
				// Text fields are simple properties aliased by column-style names; only the
				// reference fields below use RegisterComplexProperty.
				ADDRESSProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"ADDRESS",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FADDRESS"}
				);
				ContactProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"Contact",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FCONTACT"}
				);
				NameProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"Name",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FNAME"}
				);
				NumberProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"Number",typeof(String),null,false,
					new SimplePropertyAttribute{Alias="FNUMBER"}
				);
				// Each reference is registered in pairs: a complex property typed by the
				// referenced descriptor and marked DbIgnoreAttribute, then an Int64 _Id property
				// carrying the alias FRECCONDITIONID, so the alias sits on the id, not on the
				// object.
				RECCONDITIONIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty(
					"RECCONDITIONID",BD_RecConditionType,false,
					new DbIgnoreAttribute()
				);
				// Keep this alias aligned with the complex RECCONDITIONID property above; each of
				// the two getters reads only its own property.
				RECCONDITIONID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"RECCONDITIONID_Id",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FRECCONDITIONID"}
				);
				SALDEPTIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty(
					"SALDEPTID",BD_DepartmentType,false,
					new DbIgnoreAttribute()
				);
				SALDEPTID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"SALDEPTID_Id",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FSALDEPTID"}
				);
				SALGROUPIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty(
					"SALGROUPID",BD_OperatorGroupType,false,
					new DbIgnoreAttribute()
				);
				SALGROUPID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"SALGROUPID_Id",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FSALGROUPID"}
				);
				SELLERProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty(
					"SELLER",BD_SalerType,false,
					new DbIgnoreAttribute()
				);
				SELLER_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"SELLER_Id",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FSELLER"}
				);
				SETTLECURRIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty(
					"SETTLECURRID",BD_CurrencyType,false,
					new DbIgnoreAttribute()
				);
				// SETTLECURRID_Id pairs with SETTLECURRID, whose complex property uses
				// BD_CurrencyType, so the object side is the narrow BD_Currency view.
				SETTLECURRID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"SETTLECURRID_Id",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FSETTLECURRID"}
				);
				// Lead time is a plain Int64 with no paired reference object.
				TRANSLEADTIMEProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty(
					"TRANSLEADTIME",typeof(Int64),null,false,
					new SimplePropertyAttribute{Alias="FTRANSLEADTIME"}
				);
			}	
			
			public static implicit operator BD_CUSTCONTACTION(DynamicObject obj)
			{
				if (obj != null)
					return new BD_CUSTCONTACTION(obj);
				return null;
			}
			public String ADDRESS
			{
				get
				{
					return (String)ADDRESSProperty.GetValue(this.DataEntity);
				}
			}
			public String Contact
			{
				get
				{
					return (String)ContactProperty.GetValue(this.DataEntity);
				}
			}
			public String Name
			{
				get
				{
					return (String)NameProperty.GetValue(this.DataEntity);
				}
			}
			public String Number
			{
				get
				{
					return (String)NumberProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// Casts GetValue to DynamicObject first, then uses BD_RecCondition's conversion from
			/// DynamicObject; a null reference yields a null view, while RECCONDITIONID_Id is still
			/// read separately.
			/// </summary>
			public BD_RecCondition RECCONDITIONID
			{
				get
				{
					return (BD_RecCondition)((DynamicObject)RECCONDITIONIDProperty.GetValue(this.DataEntity));
				}
			}
			/// <summary>
			/// Returns the raw id from its own property; it can be read even when the object side
			/// RECCONDITIONID is null, but a null stored id throws on unboxing.
			/// </summary>
			public Int64 RECCONDITIONID_Id
			{
				get
				{
					return (Int64)RECCONDITIONID_IdProperty.GetValue(this.DataEntity);
				}
			}
			public BD_Department SALDEPTID
			{
				get
				{
					return (BD_Department)((DynamicObject)SALDEPTIDProperty.GetValue(this.DataEntity));
				}
			}
			public Int64 SALDEPTID_Id
			{
				get
				{
					return (Int64)SALDEPTID_IdProperty.GetValue(this.DataEntity);
				}
			}
			public BD_OperatorGroup SALGROUPID
			{
				get
				{
					return (BD_OperatorGroup)((DynamicObject)SALGROUPIDProperty.GetValue(this.DataEntity));
				}
			}
			public Int64 SALGROUPID_Id
			{
				get
				{
					return (Int64)SALGROUPID_IdProperty.GetValue(this.DataEntity);
				}
			}
			public BD_Saler SELLER
			{
				get
				{
					return (BD_Saler)((DynamicObject)SELLERProperty.GetValue(this.DataEntity));
				}
			}
			public Int64 SELLER_Id
			{
				get
				{
					return (Int64)SELLER_IdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// Example: a contact whose settlement currency object is loaded returns a BD_Currency
			/// wrapping it; reading its Id then goes through BD_Currency.IdProperty, aliased
			/// FCURRENCYID.
			/// </summary>
			public BD_Currency SETTLECURRID
			{
				get
				{
					return (BD_Currency)((DynamicObject)SETTLECURRIDProperty.GetValue(this.DataEntity));
				}
			}
			public Int64 SETTLECURRID_Id
			{
				get
				{
					return (Int64)SETTLECURRID_IdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			/// Unboxes to Int64 like the _Id getters, so a null stored lead time throws rather than
			/// returning 0.
			/// </summary>
			public Int64 TRANSLEADTIME
			{
				get
				{
					return (Int64)TRANSLEADTIMEProperty.GetValue(this.DataEntity);
				}
			}

			/// <summary>
			/// <para>地址</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty ADDRESSProperty;

			/// <summary>
			/// <para>联系</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty ContactProperty;

			/// <summary>
			/// <para>名称</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty NameProperty;

			/// <summary>
			/// <para>代码</para>
			/// </summary>
			/// <remarks>String</remarks>
			public readonly static DynamicProperty NumberProperty;

			/// <summary>
			/// <para>收款条件</para>
			/// </summary>
			/// <remarks>BD_RecCondition</remarks>
			public readonly static DynamicProperty RECCONDITIONIDProperty;

			/// <summary>
			/// <para>收款条件</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty RECCONDITIONID_IdProperty;

			/// <summary>
			/// <para>销售部门</para>
			/// </summary>
			/// <remarks>BD_Department</remarks>
			public readonly static DynamicProperty SALDEPTIDProperty;

			/// <summary>
			/// <para>销售部门</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SALDEPTID_IdProperty;

			/// <summary>
			/// <para>销售组织</para>
			/// </summary>
			/// <remarks>BD_OperatorGroup</remarks>
			public readonly static DynamicProperty SALGROUPIDProperty;

			/// <summary>
			/// <para>销售组织</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SALGROUPID_IdProperty;

			/// <summary>
			/// <para>销售员</para>
			/// </summary>
			/// <remarks>BD_Saler</remarks>
			public readonly static DynamicProperty SELLERProperty;

			/// <summary>
			/// <para>销售员</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SELLER_IdProperty;

			/// <summary>
			/// <para>币别</para>
			/// </summary>
			/// <remarks>BD_Currency</remarks>
			public readonly static DynamicProperty SETTLECURRIDProperty;

			/// <summary>
			/// <para>币别</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SETTLECURRID_IdProperty;

			/// <summary>
			/// <para>前置期</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty TRANSLEADTIMEProperty;

		}

		/// <summary>
		/// <para>客户</para>
		/// </summary>
		public partial class BD_CUSTOMER : NameNumberMasterIdView 
		{
			private DynamicObjectViewCollection<BD_CUSTCONTACT> _BD_CUSTCONTACTList;
			/// <summary>
			/// Customer view; only the wrapping constructor and conversion sit in this class body,
			/// alongside static properties for its contact list, customer type, default trade
			/// settings, sales assignments and lead time.
			/// </summary>
			public BD_CUSTOMER(DynamicObject obj):base(obj)
			{
			}
			
			/// <summary>
			/// Null stays null; any other DynamicObject is wrapped as a customer view without
			/// checking its type.
			/// </summary>
			public static implicit operator BD_CUSTOMER(DynamicObject obj)
			{
				if (obj != null)
					return new BD_CUSTOMER(obj);
				return null;
			}

			/// <summary>
			/// <para>客户联系人</para>
			/// </summary>
			/// <remarks>DynamicObjectCollection</remarks>
			public readonly static DynamicProperty BD_CUSTCONTACTListProperty;

			/// <summary>
			/// <para>客户类别</para>
			/// </summary>
			/// <remarks>BD_CustType</remarks>
			public readonly static DynamicProperty CustTypeIdProperty;

			/// <summary>
			/// <para>客户类别</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty CustTypeId_IdProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>BD_DiscountLIST</remarks>
			public readonly static DynamicProperty DISCOUNTLISTIDProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty DISCOUNTLISTID_IdProperty;

			/// <summary>
			/// <para>内码</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty IdProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>BD_PriceList</remarks>
			public readonly static DynamicProperty PRICELISTIDProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty PRICELISTID_IdProperty;

			/// <summary>
			/// <para>收款条件</para>
			/// </summary>
			/// <remarks>BD_RecCondition</remarks>
			public readonly static DynamicProperty RECCONDITIONIDProperty;

			/// <summary>
			/// <para>收款条件</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty RECCONDITIONID_IdProperty;

			/// <summary>
			/// <para>销售部门</para>
			/// </summary>
			/// <remarks>BD_Department</remarks>
			public readonly static DynamicProperty SALDEPTIDProperty;

			/// <summary>
			/// <para>销售部门</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SALDEPTID_IdProperty;

			/// <summary>
			/// <para>销售组织</para>
			/// </summary>
			/// <remarks>BD_OperatorGroup</remarks>
			public readonly static DynamicProperty SALGROUPIDProperty;

			/// <summary>
			/// <para>销售组织</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SALGROUPID_IdProperty;

			/// <summary>
			/// <para>销售员</para>
			/// </summary>
			/// <remarks>BD_Saler</remarks>
			public readonly static DynamicProperty SELLERProperty;

			/// <summary>
			/// <para>销售员</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SELLER_IdProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>BD_SettleType</remarks>
			public readonly static DynamicProperty SETTLETYPEIDProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty SETTLETYPEID_IdProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>BD_Currency</remarks>
			public readonly static DynamicProperty TRADINGCURRIDProperty;

			/// <summary>
			/// <para>默认交易</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty TRADINGCURRID_IdProperty;

			/// <summary>
			/// <para>前置期</para>
			/// </summary>
			/// <remarks>Int64</remarks>
			public readonly static DynamicProperty TRANSLEADTIMEProperty;

		}
	}
}
