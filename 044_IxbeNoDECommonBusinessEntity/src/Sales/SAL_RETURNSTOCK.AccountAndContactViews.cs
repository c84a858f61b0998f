/*
 * Typed views over the DynamicObject rows that a sales return document links to: an account book,
 * an account group, assistant data entries, two shapes of currency, and customer contact and
 * address data. Each nested view wraps one DynamicObject as DataEntity. Each of its fields is a
 * static DynamicProperty registered on a matching SAL_RETURNSTOCK.*Type when the view class is
 * initialized, and each getter reads that property from DataEntity and casts the result. Reference
 * fields come in pairs: a complex property that returns another view, and an _Id property that
 * holds the raw key under its column alias. The implicit conversions from DynamicObject map null
 * to null, so a reference getter returns null rather than a view over nothing.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Bill;

using System.Data;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNSTOCK : IdView
    {
        #region 类实现
        
        /// <summary>
        /// 账簿 
        /// </summary>
        public class AccountBook : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
                    /// <summary>
                    /// Wraps an existing entity row and passes it to the base view; the implicit
                    /// conversion below goes through this constructor.
                    /// </summary>
                    public AccountBook(DynamicObject obj) : base(obj) {}
        /// <summary>
        /// This second form also takes the form model and passes both arguments to the base. In
        /// this document only AccountBook and BD_AccountGroup offer it, so the other views can be
        /// built only from a bare DynamicObject.
        /// </summary>
        public AccountBook(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }
            
            /// <summary>
            /// Lets a DynamicObject be assigned or cast straight to AccountBook. A null source
            /// yields null, so callers must test the result before they read Id.
            /// </summary>
            public static implicit operator AccountBook(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new AccountBook(obj);
                }
                return null;
            }
            #region 属性
            
            /// <summary>
            /// This static initializer registers Id as a long on AccountBookType under alias
            /// FBOOKID. It runs once, before the class is first used, and static fields register in
            /// textual order. SimplePropertyAttribute(true) appears on every Id field in this
            /// document and on no plain field.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.AccountBookType.RegisterSimpleProperty("Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias="FBOOKID"});
            public long Id
            {
                // This is an unboxing cast. A stored null throws NullReferenceException instead of
                // giving 0, and a value boxed as another numeric type, such as int, throws
                // InvalidCastException.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
                // Writes the key into DataEntity through the registered property. This setter and
                // BD_AccountGroup.Id are the only writable members in the document; every other
                // member is read-only.
                set { IdProperty.SetValue(this.DataEntity, value); }
            }
            
            #endregion
        }
        
        /// <summary>
        /// 单据头_辅助资料分录头 
        /// </summary>
        public class ASSISTANTDATAENTRY : Kingdee.BOS.Core.Util.DynamicObjectView4Model
        {
                    /// <summary>
                    /// Has only a single-argument constructor. The base is DynamicObjectView4Model
                    /// rather than a name/number master view, so the entry's number and value come
                    /// from the fields declared below.
                    /// </summary>
                    public ASSISTANTDATAENTRY(DynamicObject obj) : base(obj) {}
        
            
            /// <summary>
            /// Null in gives null out, the same rule as the other conversions here.
            /// </summary>
            public static implicit operator ASSISTANTDATAENTRY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new ASSISTANTDATAENTRY(obj);
                }
                return null;
            }
            #region 属性
            
            /// <summary>
            /// The value is typed LocaleValue and tagged DbIgnoreAttribute, while FNumber and Id
            /// carry only a column alias.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FDataValueProperty = SAL_RETURNSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("FDataValue", typeof(Kingdee.BOS.LocaleValue), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias="FDATAVALUE"}, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 辅助属性值 
            /// </summary>
            public Kingdee.BOS.LocaleValue FDataValue
            {
                // This is a reference cast, so a missing value comes back as null without
                // throwing, unlike the long getters in this document.
                get { return (Kingdee.BOS.LocaleValue)FDataValueProperty.GetValue(this.DataEntity); }
            }
            
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FNumberProperty = SAL_RETURNSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("FNumber", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias="FNUMBER"});
            /// <summary>
            /// 编码 
            /// </summary>
            public string FNumber
            {
                // A string getter, so an entry without a number yields null rather than an
                // exception.
                get { return (string)FNumberProperty.GetValue(this.DataEntity); }
            }
            
            /// <summary>
            /// The entry key is typed string and mapped to FEntryID, while every other Id here is
            /// long. Code that compares it with long keys has to convert it first.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("Id", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias="FEntryID"});
            public string Id
            {
                get { return (string)IdProperty.GetValue(this.DataEntity); }
            }
            
            #endregion
        }
        
        /// <summary>
        /// 科目组 
        /// </summary>
        public class BD_AccountGroup : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
                    /// <summary>
                    /// Same shape as AccountBook, but over BD_AccountGroupType.
                    /// </summary>
                    public BD_AccountGroup(DynamicObject obj) : base(obj) {}
        /// <summary>
        /// Model-aware constructor, as on AccountBook.
        /// </summary>
        public BD_AccountGroup(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }
            
            public static implicit operator BD_AccountGroup(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_AccountGroup(obj);
                }
                return null;
            }
            #region 属性
            
            /// <summary>
            /// The key is registered as long under alias FACCTGROUPID.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_AccountGroupType.RegisterSimpleProperty("Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias="FACCTGROUPID"});
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); }
                // Stores a boxed long, so the getter's unboxing cast reads it back without
                // conversion.
                set { IdProperty.SetValue(this.DataEntity, value); }
            }
            
            #endregion
        }
        
        /// <summary>
        /// 币别 
        /// </summary>
        public class BD_Currency : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
                    /// <summary>
                    /// This currency view exposes only Id. BD_CUSTCONTACTION.SETTLECURRID returns
                    /// this type, so only the key is reachable from a contact's settlement
                    /// currency.
                    /// </summary>
                    public BD_Currency(DynamicObject obj) : base(obj) {}
        
            
            /// <summary>
            /// Example: SETTLECURRID reads a null value, "as DynamicObject" yields null, this
            /// operator returns null, and the contact getter returns null.
            /// </summary>
            public static implicit operator BD_Currency(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_Currency(obj);
                }
                return null;
            }
            #region 属性
            
            /// <summary>
            /// Registered on BD_CurrencyType with alias FCURRENCYID. BD_CURRENCY registers the same
            /// alias on a separate type, BD_CURRENCYType, so the two views do not share
            /// DynamicProperty instances.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_CurrencyType.RegisterSimpleProperty("Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias="FCURRENCYID"});
            public long Id
            {
                // Read-only; unboxes to long, so a stored null throws.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
            
            #endregion
        }

        /// <summary>
        /// 币别 
        /// </summary>
        public class BD_CURRENCY : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary>
            /// The fuller currency view over BD_CURRENCYType adds amount digits, price digits and
            /// the symbol. Its name differs from BD_Currency only in letter case, so picking a view
            /// by name must respect the case.
            /// </summary>
            public BD_CURRENCY(DynamicObject obj) : base(obj) { }

            /// <summary>
            /// Null in gives null out, as with BD_Currency.
            /// </summary>
            public static implicit operator BD_CURRENCY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CURRENCY(obj);
                }
                return null;
            }
            #region 属性

            /// <summary>
            /// The digits are read as long. The boxed value in DataEntity must be exactly long for
            /// the unboxing cast to succeed.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty AmountDigitsProperty = SAL_RETURNSTOCK.BD_CURRENCYType.RegisterSimpleProperty("AmountDigits", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FAMOUNTDIGITS" });
            public long AmountDigits
            {
                get { return (long)AmountDigitsProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Uses the same FCURRENCYID alias as BD_Currency.Id, but registered on
            /// BD_CURRENCYType.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.BD_CURRENCYType.RegisterSimpleProperty("Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FCURRENCYID" });
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Same long mapping as AmountDigits, under FPRICEDIGITS.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceDigitsProperty = SAL_RETURNSTOCK.BD_CURRENCYType.RegisterSimpleProperty("PriceDigits", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FPRICEDIGITS" });
            public long PriceDigits
            {
                get { return (long)PriceDigitsProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// The registered name "Sysmbol", the C# property name and the FSYSMBOL alias are
            /// independent strings. Renaming one leaves the others unchanged.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SysmbolProperty = SAL_RETURNSTOCK.BD_CURRENCYType.RegisterSimpleProperty("Sysmbol", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSYSMBOL" });
            public string Sysmbol
            {
                // A string getter, so an absent symbol returns null.
                get { return (string)SysmbolProperty.GetValue(this.DataEntity); }
            }

            #endregion
        }
        /// <summary>
        /// 富信息 - 客户地址 
        /// </summary>
        public class BD_CUSTCONTACT : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// An address view on IdView. It declares only three bool flags and no key field of its
            /// own here.
            /// </summary>
            public BD_CUSTCONTACT(DynamicObject obj) : base(obj) { }

            public static implicit operator BD_CUSTCONTACT(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CUSTCONTACT(obj);
                }
                return null;
            }
            #region 属性

            /// <summary>
            /// The entity holds a bool, but DbType marks the column as a fixed-length string. The
            /// getter's (bool) unboxing works only if DataEntity already holds a real bool, and a
            /// stored null throws.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsDefaultConsigneeProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultConsignee", typeof(bool), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISDEFAULTCONSIGNEE", DbType = DbType.StringFixedLength });
            /// <summary>
            /// 是否默认 
            /// </summary>
            public bool IsDefaultConsignee
            {
                get { return (bool)IsDefaultConsigneeProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Same bool-over-fixed-length-string mapping as IsDefaultConsignee, under alias
            /// FISDEFAULTPAYER.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsDefaultPayerProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultPayer", typeof(bool), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISDEFAULTPAYER", DbType = DbType.StringFixedLength });
            /// <summary>
            /// 是否默认 
            /// </summary>
            public bool IsDefaultPayer
            {
                get { return (bool)IsDefaultPayerProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Same mapping again, under alias FISDEFAULTSETTLE.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsDefaultSettleProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultSettle", typeof(bool), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISDEFAULTSETTLE", DbType = DbType.StringFixedLength });
            /// <summary>
            /// 是否默认 
            /// </summary>
            public bool IsDefaultSettle
            {
                // Unboxes to bool; a null value throws rather than reading as false.
                get { return (bool)IsDefaultSettleProperty.GetValue(this.DataEntity); }
            }

            #endregion
        }
        /// <summary>
        /// 客户联系信息 
        /// </summary>
        public class BD_CUSTCONTACTION : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// The contact view holds four strings, one long and five references. Each reference is
            /// paired with an _Id key field.
            /// </summary>
            public BD_CUSTCONTACTION(DynamicObject obj) : base(obj) { }

            /// <summary>
            /// Null in gives null out.
            /// </summary>
            public static implicit operator BD_CUSTCONTACTION(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CUSTCONTACTION(obj);
                }
                return null;
            }
            #region 属性

            /// <summary>
            /// Plain string read from alias FADDRESS; null when no address is stored.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ADDRESSProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("ADDRESS", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FADDRESS" });
            /// <summary>
            /// 地址 
            /// </summary>
            public string ADDRESS
            {
                get { return (string)ADDRESSProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// String read from alias FCONTACT.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ContactProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Contact", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FCONTACT" });
            /// <summary>
            /// 联系人 
            /// </summary>
            public string Contact
            {
                get { return (string)ContactProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Registered and aliased as Name/FNAME; code must use the Name key, whatever the
            /// summary says.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty NameProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Name", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FNAME" });
            /// <summary>
            /// 联系方式 
            /// </summary>
            public string Name
            {
                get { return (string)NameProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Registered as Number under FNUMBER, the same alias text that
            /// ASSISTANTDATAENTRY.FNumber uses, but on a different type.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty NumberProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Number", typeof(string), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FNUMBER" });
            /// <summary>
            /// 国家或地区编码 
            /// </summary>
            public string Number
            {
                get { return (string)NumberProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// This complex property over BD_RecConditionType has no alias and is tagged
            /// DbIgnoreAttribute. The aliased link is RECCONDITIONID_Id under FRECCONDITIONID.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RECCONDITIONIDProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("RECCONDITIONID", SAL_RETURNSTOCK.BD_RecConditionType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 收款条件 
            /// </summary>
            public BD_RecCondition RECCONDITIONID
            {
                // The value first goes through "as DynamicObject", so a null or any
                // non-DynamicObject value becomes null. The cast then applies the user-defined
                // conversion to BD_RecCondition.
                get { return (BD_RecCondition)(RECCONDITIONIDProperty.GetValue(this.DataEntity) as DynamicObject); }
            }

            /// <summary>
            /// The raw key, read separately from RECCONDITIONID; reading it does not touch the
            /// referenced object.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RECCONDITIONID_IdProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FRECCONDITIONID" });
            /// <summary>
            /// 收款条件 
            /// </summary>
            public long RECCONDITIONID_Id
            {
                // Unboxes to long; a stored null throws.
                get { return (long)RECCONDITIONID_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// The department reference follows the same pattern: a complex property over
            /// BD_DepartmentType tagged DbIgnoreAttribute, with the key held in SALDEPTID_Id.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SALDEPTIDProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SALDEPTID", SAL_RETURNSTOCK.BD_DepartmentType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 销售部门 
            /// </summary>
            public BD_Department SALDEPTID
            {
                // "as DynamicObject" turns a null or non-object value into null before the
                // conversion to BD_Department runs.
                get { return (BD_Department)(SALDEPTIDProperty.GetValue(this.DataEntity) as DynamicObject); }
            }

            /// <summary>
            /// Key alias FSALDEPTID.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SALDEPTID_IdProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSALDEPTID" });
            /// <summary>
            /// 销售部门 
            /// </summary>
            public long SALDEPTID_Id
            {
                get { return (long)SALDEPTID_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// The group reference is over BD_OperatorGroupType, and its key is in SALGROUPID_Id.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SALGROUPIDProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SALGROUPID", SAL_RETURNSTOCK.BD_OperatorGroupType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 销售组 
            /// </summary>
            public BD_OperatorGroup SALGROUPID
            {
                // Same as-then-convert chain, yielding a BD_OperatorGroup.
                get { return (BD_OperatorGroup)(SALGROUPIDProperty.GetValue(this.DataEntity) as DynamicObject); }
            }

            /// <summary>
            /// Key alias FSALGROUPID.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SALGROUPID_IdProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSALGROUPID" });
            /// <summary>
            /// 销售组 
            /// </summary>
            public long SALGROUPID_Id
            {
                get { return (long)SALGROUPID_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// The seller reference is over BD_SalerType, and its key is in SELLER_Id.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SELLERProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SELLER", SAL_RETURNSTOCK.BD_SalerType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 销售员 
            /// </summary>
            public BD_Saler SELLER
            {
                // Same as-then-convert chain, yielding a BD_Saler.
                get { return (BD_Saler)(SELLERProperty.GetValue(this.DataEntity) as DynamicObject); }
            }

            /// <summary>
            /// Key alias FSELLER.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SELLER_IdProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSELLER" });
            /// <summary>
            /// 销售员 
            /// </summary>
            public long SELLER_Id
            {
                get { return (long)SELLER_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// The settlement currency is registered against BD_CurrencyType, so the returned
            /// BD_Currency exposes only Id. Digits and the symbol are available only through a
            /// BD_CURRENCY view over a BD_CURRENCYType object.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SETTLECURRIDProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SETTLECURRID", SAL_RETURNSTOCK.BD_CurrencyType, false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
            /// <summary>
            /// 结算币别 
            /// </summary>
            public BD_Currency SETTLECURRID
            {
                // Example: a DynamicObject value is wrapped by BD_Currency's operator; a null
                // value makes the getter return null.
                get { return (BD_Currency)(SETTLECURRIDProperty.GetValue(this.DataEntity) as DynamicObject); }
            }

            /// <summary>
            /// Key alias FSETTLECURRID; this is the same key that SETTLECURRID.Id would show when
            /// the object is present.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SETTLECURRID_IdProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SETTLECURRID_Id", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSETTLECURRID" });
            /// <summary>
            /// 结算币别 
            /// </summary>
            public long SETTLECURRID_Id
            {
                get { return (long)SETTLECURRID_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// Lead time is a long read from FTRANSLEADTIME.
            /// </summary>
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TRANSLEADTIMEProperty = SAL_RETURNSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("TRANSLEADTIME", typeof(long), null, false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FTRANSLEADTIME" });
            /// <summary>
            /// 运输提前天数 
            /// </summary>
            public long TRANSLEADTIME
            {
                // The getter does no range check, so zero or negative values come back as stored,
                // and a null throws on unboxing.
                get { return (long)TRANSLEADTIMEProperty.GetValue(this.DataEntity); }
            }

            #endregion
        }
        
        
        #endregion
    }
}
