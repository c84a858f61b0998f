/*
 * Defines typed, get-only views nested in SAL_RETURNNOTICE over Kingdee BOS DynamicObject records
 * for assistant data entries, currencies, customer contacts and customers. Each view class
 * registers its DynamicProperty descriptors once, in a static constructor, against a
 * DynamicObjectType exposed as a static member of SAL_RETURNNOTICE. An instance wraps one
 * DynamicObject passed to its constructor, and every getter calls the matching descriptor's
 * GetValue on the wrapped DataEntity and casts the result. An implicit conversion from
 * DynamicObject lets a raw object be used where a view is expected, with null staying null.
 * Lookups appear as pairs: a complex property typed as another view plus a long key property that
 * carries the column alias.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Permission;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    public partial class SAL_RETURNNOTICE : IdView
    {
        /// <summary>
        /// View over one object of SAL_RETURNNOTICE.ASSISTANTDATAENTRYType holding a localized data
        /// value, a number and an id. Unlike the currency views below, its Id is a string, and its
        /// alias is FEntryID.
        /// </summary>
        public class ASSISTANTDATAENTRY : DynamicObjectView4Model
        {
            /// <summary>
            /// The descriptors are static readonly and assigned only in the static constructor, so
            /// every instance shares them and contributes only its own DataEntity to each GetValue
            /// call.
            /// </summary>
            public static readonly DynamicProperty FDataValueProperty;
            public static readonly DynamicProperty FNumberProperty;
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            /// Runs once, before the first use of this class. It reads
            /// SAL_RETURNNOTICE.ASSISTANTDATAENTRYType, so that static member must already hold the
            /// type when this runs. Each registration follows the same steps: owner type, property
            /// name, CLR type, read-only flag false, then the attribute array.
            /// </summary>
            static ASSISTANTDATAENTRY()
            {
                DynamicObjectType assistantdataentryType = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string propertyName = "FDataValue";
                Type propertyType = typeof(LocaleValue);
                bool isReadonly = false;
                // FDataValue is the only property here that carries both an alias and a
                // DbIgnoreAttribute. The array is typed object[] so it can hold both attribute
                // types, while the other registrations use SimplePropertyAttribute[].
                object[] attributes = new object[] { new SimplePropertyAttribute { Alias = "FDATAVALUE" }, new DbIgnoreAttribute() };
                FDataValueProperty = assistantdataentryType.RegisterSimpleProperty(propertyName, propertyType, null, isReadonly, attributes);
                DynamicObjectType fNumberOwnerType = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string fNumberPropertyName = "FNumber";
                Type fNumberPropertyType = typeof(string);
                bool fNumberIsReadonly = false;
                SimplePropertyAttribute[] fNumberAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNUMBER" } };
                FNumberProperty = fNumberOwnerType.RegisterSimpleProperty(fNumberPropertyName, fNumberPropertyType, null, fNumberIsReadonly, fNumberAttributes);
                DynamicObjectType idOwnerType = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string idPropertyName = "Id";
                Type idPropertyType = typeof(string);
                bool idIsReadonly = false;
                // The SimplePropertyAttribute(true) constructor is used in this document only when
                // registering Id properties. Here it is combined with the FEntryID alias.
                SimplePropertyAttribute[] idAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FEntryID" } };
                IdProperty = idOwnerType.RegisterSimpleProperty(idPropertyName, idPropertyType, null, idIsReadonly, idAttributes);
            }

            /// <summary>
            /// The wrapped object goes to the base view, which exposes it as DataEntity for every
            /// getter below.
            /// </summary>
            public ASSISTANTDATAENTRY(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// A null input gives a null view rather than a wrapper around null. A non-null input
            /// gets a new wrapper on each conversion, so converting the same object twice yields
            /// two distinct view instances over one DataEntity.
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.ASSISTANTDATAENTRY(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.ASSISTANTDATAENTRY(obj) : null);
            }

            public LocaleValue FDataValue
            {
                get
                {
                    // The cast is a reference conversion, so a null stored value comes back as
                    // null instead of throwing. The same holds for the string getters below.
                    return (LocaleValue) FDataValueProperty.GetValue(base.DataEntity);
                }
            }

            public string FNumber
            {
                get
                {
                    return (string) FNumberProperty.GetValue(base.DataEntity);
                }
            }

            public string Id
            {
                get
                {
                    return (string) IdProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// This class differs from BD_CURRENCY only in letter case. C# treats the two as separate
        /// classes, and each registers on its own type: SAL_RETURNNOTICE.BD_CurrencyType here and
        /// BD_CURRENCYType below. This one exposes only Id. It is the view that
        /// BD_CUSTCONTACTION.SETTLECURRID returns.
        /// </summary>
        public class BD_Currency : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_Currency()
            {
                DynamicObjectType idOwnerType = SAL_RETURNNOTICE.BD_CurrencyType;
                string idPropertyName = "Id";
                Type idPropertyType = typeof(long);
                bool idIsReadonly = false;
                // Both currency views map Id to the alias FCURRENCYID, each on its own owner type.
                SimplePropertyAttribute[] idAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FCURRENCYID" } };
                IdProperty = idOwnerType.RegisterSimpleProperty(idPropertyName, idPropertyType, null, idIsReadonly, idAttributes);
            }

            public BD_Currency(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.BD_Currency(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_Currency(obj) : null);
            }

            public long Id
            {
                get
                {
                    // This is an unboxing cast. The stored value must be a boxed long: null throws
                    // NullReferenceException, and a boxed int or decimal throws
                    // InvalidCastException. The same rule applies to every long and bool getter in
                    // this document.
                    return (long) IdProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// Richer currency view on BD_CURRENCYType. Besides Id, it exposes the two digit counts and
        /// the Sysmbol string.
        /// </summary>
        public class BD_CURRENCY : NameNumberMasterIdView
        {
            public static readonly DynamicProperty AmountDigitsProperty;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty PriceDigitsProperty;
            public static readonly DynamicProperty SysmbolProperty;

            /// <summary>
            /// Registers four properties in this order: AmountDigits, Id, PriceDigits, Sysmbol.
            /// Only Id uses the SimplePropertyAttribute(true) form.
            /// </summary>
            static BD_CURRENCY()
            {
                DynamicObjectType bd_CURRENCYType = SAL_RETURNNOTICE.BD_CURRENCYType;
                string propertyName = "AmountDigits";
                Type propertyType = typeof(long);
                bool isReadonly = false;
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FAMOUNTDIGITS" } };
                AmountDigitsProperty = bd_CURRENCYType.RegisterSimpleProperty(propertyName, propertyType, null, isReadonly, attributes);
                DynamicObjectType idOwnerType = SAL_RETURNNOTICE.BD_CURRENCYType;
                string idPropertyName = "Id";
                Type idPropertyType = typeof(long);
                bool idIsReadonly = false;
                SimplePropertyAttribute[] idAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FCURRENCYID" } };
                IdProperty = idOwnerType.RegisterSimpleProperty(idPropertyName, idPropertyType, null, idIsReadonly, idAttributes);
                DynamicObjectType priceDigitsOwnerType = SAL_RETURNNOTICE.BD_CURRENCYType;
                string priceDigitsPropertyName = "PriceDigits";
                Type priceDigitsPropertyType = typeof(long);
                bool priceDigitsIsReadonly = false;
                // PriceDigits and AmountDigits are both registered as long, so their getters unbox
                // long as well, not int.
                SimplePropertyAttribute[] priceDigitsAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FPRICEDIGITS" } };
                PriceDigitsProperty = priceDigitsOwnerType.RegisterSimpleProperty(priceDigitsPropertyName, priceDigitsPropertyType, null, priceDigitsIsReadonly, priceDigitsAttributes);
                DynamicObjectType sysmbolOwnerType = SAL_RETURNNOTICE.BD_CURRENCYType;
                string sysmbolPropertyName = "Sysmbol";
                Type sysmbolPropertyType = typeof(string);
                bool sysmbolIsReadonly = false;
                SimplePropertyAttribute[] sysmbolAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSYSMBOL" } };
                SysmbolProperty = sysmbolOwnerType.RegisterSimpleProperty(sysmbolPropertyName, sysmbolPropertyType, null, sysmbolIsReadonly, sysmbolAttributes);
            }

            public BD_CURRENCY(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.BD_CURRENCY(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_CURRENCY(obj) : null);
            }

            public long AmountDigits
            {
                get
                {
                    return (long) AmountDigitsProperty.GetValue(base.DataEntity);
                }
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(base.DataEntity);
                }
            }

            public long PriceDigits
            {
                get
                {
                    return (long) PriceDigitsProperty.GetValue(base.DataEntity);
                }
            }

            public string Sysmbol
            {
                get
                {
                    // Returns the string as stored under the FSYSMBOL alias. A null value passes
                    // through.
                    return (string) SysmbolProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// View exposing three default-role flags on BD_CUSTCONTACTType. It is also the element
        /// type of the contact collection that BD_CUSTOMER holds.
        /// </summary>
        public class BD_CUSTCONTACT : IdView
        {
            public static readonly DynamicProperty IsDefaultConsigneeProperty;
            public static readonly DynamicProperty IsDefaultPayerProperty;
            public static readonly DynamicProperty IsDefaultSettleProperty;

            static BD_CUSTCONTACT()
            {
                DynamicObjectType bd_CUSTCONTACTType = SAL_RETURNNOTICE.BD_CUSTCONTACTType;
                string propertyName = "IsDefaultConsignee";
                Type propertyType = typeof(bool);
                bool isReadonly = false;
                // The property is declared as a CLR bool, but its attribute sets
                // DbType.StringFixedLength, so the column is described as a fixed-length string.
                // Converting between the two is left to the ORM. The other two flags below are
                // registered the same way.
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTCONSIGNEE", DbType = DbType.StringFixedLength } };
                IsDefaultConsigneeProperty = bd_CUSTCONTACTType.RegisterSimpleProperty(propertyName, propertyType, null, isReadonly, attributes);
                DynamicObjectType isDefaultPayerOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTType;
                string isDefaultPayerPropertyName = "IsDefaultPayer";
                Type isDefaultPayerPropertyType = typeof(bool);
                bool isDefaultPayerIsReadonly = false;
                SimplePropertyAttribute[] isDefaultPayerAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTPAYER", DbType = DbType.StringFixedLength } };
                IsDefaultPayerProperty = isDefaultPayerOwnerType.RegisterSimpleProperty(isDefaultPayerPropertyName, isDefaultPayerPropertyType, null, isDefaultPayerIsReadonly, isDefaultPayerAttributes);
                DynamicObjectType isDefaultSettleOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTType;
                string isDefaultSettlePropertyName = "IsDefaultSettle";
                Type isDefaultSettlePropertyType = typeof(bool);
                bool isDefaultSettleIsReadonly = false;
                SimplePropertyAttribute[] isDefaultSettleAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTSETTLE", DbType = DbType.StringFixedLength } };
                IsDefaultSettleProperty = isDefaultSettleOwnerType.RegisterSimpleProperty(isDefaultSettlePropertyName, isDefaultSettlePropertyType, null, isDefaultSettleIsReadonly, isDefaultSettleAttributes);
            }

            public BD_CUSTCONTACT(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.BD_CUSTCONTACT(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_CUSTCONTACT(obj) : null);
            }

            public bool IsDefaultConsignee
            {
                get
                {
                    // The unboxing cast needs GetValue to return a boxed bool, not the raw text of
                    // the fixed-length column.
                    return (bool) IsDefaultConsigneeProperty.GetValue(base.DataEntity);
                }
            }

            public bool IsDefaultPayer
            {
                get
                {
                    return (bool) IsDefaultPayerProperty.GetValue(base.DataEntity);
                }
            }

            public bool IsDefaultSettle
            {
                get
                {
                    return (bool) IsDefaultSettleProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// View on BD_CUSTCONTACTIONType. It holds four strings, a long lead time, and five
        /// lookups: receipt condition, sales department, sales group, seller and settle currency.
        /// Each lookup is exposed both as a view object and as its long key.
        /// </summary>
        public class BD_CUSTCONTACTION : IdView
        {
            public static readonly DynamicProperty ADDRESSProperty;
            public static readonly DynamicProperty ContactProperty;
            public static readonly DynamicProperty NameProperty;
            public static readonly DynamicProperty NumberProperty;
            public static readonly DynamicProperty RECCONDITIONIDProperty;
            public static readonly DynamicProperty RECCONDITIONID_IdProperty;
            public static readonly DynamicProperty SALDEPTIDProperty;
            public static readonly DynamicProperty SALDEPTID_IdProperty;
            public static readonly DynamicProperty SALGROUPIDProperty;
            public static readonly DynamicProperty SALGROUPID_IdProperty;
            public static readonly DynamicProperty SELLERProperty;
            public static readonly DynamicProperty SELLER_IdProperty;
            public static readonly DynamicProperty SETTLECURRIDProperty;
            public static readonly DynamicProperty SETTLECURRID_IdProperty;
            public static readonly DynamicProperty TRANSLEADTIMEProperty;

            /// <summary>
            /// After the four strings, each lookup registers its complex property first and its _Id
            /// key immediately after. TRANSLEADTIME is registered last.
            /// </summary>
            static BD_CUSTCONTACTION()
            {
                DynamicObjectType bd_CUSTCONTACTIONType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string propertyName = "ADDRESS";
                Type propertyType = typeof(string);
                bool isReadonly = false;
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FADDRESS" } };
                ADDRESSProperty = bd_CUSTCONTACTIONType.RegisterSimpleProperty(propertyName, propertyType, null, isReadonly, attributes);
                DynamicObjectType contactOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string contactPropertyName = "Contact";
                Type contactPropertyType = typeof(string);
                bool contactIsReadonly = false;
                SimplePropertyAttribute[] contactAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FCONTACT" } };
                ContactProperty = contactOwnerType.RegisterSimpleProperty(contactPropertyName, contactPropertyType, null, contactIsReadonly, contactAttributes);
                DynamicObjectType nameOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string namePropertyName = "Name";
                Type namePropertyType = typeof(string);
                bool nameIsReadonly = false;
                SimplePropertyAttribute[] nameAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNAME" } };
                NameProperty = nameOwnerType.RegisterSimpleProperty(namePropertyName, namePropertyType, null, nameIsReadonly, nameAttributes);
                DynamicObjectType numberOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string numberPropertyName = "Number";
                Type numberPropertyType = typeof(string);
                bool numberIsReadonly = false;
                SimplePropertyAttribute[] numberAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNUMBER" } };
                NumberProperty = numberOwnerType.RegisterSimpleProperty(numberPropertyName, numberPropertyType, null, numberIsReadonly, numberAttributes);
                DynamicObjectType recConditionIdOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string recConditionIdPropertyName = "RECCONDITIONID";
                DynamicObjectType recConditionIdComplexType = SAL_RETURNNOTICE.BD_RecConditionType;
                // The flag is passed the same way as isReadonly in the simple registrations,
                // so the lookup object is not read-only.
                bool recConditionIdIsReadonly = false;
                // The complex property gets only a DbIgnoreAttribute and no alias. The column
                // alias FRECCONDITIONID goes on the RECCONDITIONID_Id key registered next, so the
                // long key is the part that names a column. The other four lookups follow this
                // pattern.
                RECCONDITIONIDProperty = recConditionIdOwnerType.RegisterComplexProperty(recConditionIdPropertyName, recConditionIdComplexType, recConditionIdIsReadonly, new DbIgnoreAttribute());
                DynamicObjectType recConditionIdKeyOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string recConditionIdKeyPropertyName = "RECCONDITIONID_Id";
                Type recConditionIdKeyPropertyType = typeof(long);
                bool recConditionIdKeyIsReadonly = false;
                SimplePropertyAttribute[] recConditionIdKeyAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FRECCONDITIONID" } };
                RECCONDITIONID_IdProperty = recConditionIdKeyOwnerType.RegisterSimpleProperty(recConditionIdKeyPropertyName, recConditionIdKeyPropertyType, null, recConditionIdKeyIsReadonly, recConditionIdKeyAttributes);
                DynamicObjectType salDeptIdOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string salDeptIdPropertyName = "SALDEPTID";
                DynamicObjectType salDeptIdComplexType = SAL_RETURNNOTICE.BD_DepartmentType;
                bool salDeptIdIsReadonly = false;
                SALDEPTIDProperty = salDeptIdOwnerType.RegisterComplexProperty(salDeptIdPropertyName, salDeptIdComplexType, salDeptIdIsReadonly, new DbIgnoreAttribute());
                DynamicObjectType salDeptIdKeyOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string salDeptIdKeyPropertyName = "SALDEPTID_Id";
                Type salDeptIdKeyPropertyType = typeof(long);
                bool salDeptIdKeyIsReadonly = false;
                SimplePropertyAttribute[] salDeptIdKeyAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSALDEPTID" } };
                SALDEPTID_IdProperty = salDeptIdKeyOwnerType.RegisterSimpleProperty(salDeptIdKeyPropertyName, salDeptIdKeyPropertyType, null, salDeptIdKeyIsReadonly, salDeptIdKeyAttributes);
                DynamicObjectType salGroupIdOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string salGroupIdPropertyName = "SALGROUPID";
                DynamicObjectType salGroupIdComplexType = SAL_RETURNNOTICE.BD_OperatorGroupType;
                bool salGroupIdIsReadonly = false;
                SALGROUPIDProperty = salGroupIdOwnerType.RegisterComplexProperty(salGroupIdPropertyName, salGroupIdComplexType, salGroupIdIsReadonly, new DbIgnoreAttribute());
                DynamicObjectType salGroupIdKeyOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string salGroupIdKeyPropertyName = "SALGROUPID_Id";
                Type salGroupIdKeyPropertyType = typeof(long);
                bool salGroupIdKeyIsReadonly = false;
                SimplePropertyAttribute[] salGroupIdKeyAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSALGROUPID" } };
                SALGROUPID_IdProperty = salGroupIdKeyOwnerType.RegisterSimpleProperty(salGroupIdKeyPropertyName, salGroupIdKeyPropertyType, null, salGroupIdKeyIsReadonly, salGroupIdKeyAttributes);
                DynamicObjectType sellerOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string sellerPropertyName = "SELLER";
                DynamicObjectType sellerComplexType = SAL_RETURNNOTICE.BD_SalerType;
                bool sellerIsReadonly = false;
                SELLERProperty = sellerOwnerType.RegisterComplexProperty(sellerPropertyName, sellerComplexType, sellerIsReadonly, new DbIgnoreAttribute());
                DynamicObjectType sellerKeyOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string sellerKeyPropertyName = "SELLER_Id";
                Type sellerKeyPropertyType = typeof(long);
                bool sellerKeyIsReadonly = false;
                SimplePropertyAttribute[] sellerKeyAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSELLER" } };
                SELLER_IdProperty = sellerKeyOwnerType.RegisterSimpleProperty(sellerKeyPropertyName, sellerKeyPropertyType, null, sellerKeyIsReadonly, sellerKeyAttributes);
                DynamicObjectType settleCurrIdOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string settleCurrIdPropertyName = "SETTLECURRID";
                // SETTLECURRID is typed by BD_CurrencyType, not BD_CURRENCYType, which matches the
                // BD_Currency view its getter returns. Keep these matched: the implicit conversion
                // does not check the type, and BD_Currency.IdProperty is registered only on
                // BD_CurrencyType.
                DynamicObjectType settleCurrIdComplexType = SAL_RETURNNOTICE.BD_CurrencyType;
                bool settleCurrIdIsReadonly = false;
                SETTLECURRIDProperty = settleCurrIdOwnerType.RegisterComplexProperty(settleCurrIdPropertyName, settleCurrIdComplexType, settleCurrIdIsReadonly, new DbIgnoreAttribute());
                DynamicObjectType settleCurrIdKeyOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string settleCurrIdKeyPropertyName = "SETTLECURRID_Id";
                Type settleCurrIdKeyPropertyType = typeof(long);
                bool settleCurrIdKeyIsReadonly = false;
                SimplePropertyAttribute[] settleCurrIdKeyAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSETTLECURRID" } };
                SETTLECURRID_IdProperty = settleCurrIdKeyOwnerType.RegisterSimpleProperty(settleCurrIdKeyPropertyName, settleCurrIdKeyPropertyType, null, settleCurrIdKeyIsReadonly, settleCurrIdKeyAttributes);
                DynamicObjectType transLeadTimeOwnerType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string transLeadTimePropertyName = "TRANSLEADTIME";
                Type transLeadTimePropertyType = typeof(long);
                bool transLeadTimeIsReadonly = false;
                SimplePropertyAttribute[] transLeadTimeAttributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FTRANSLEADTIME" } };
                // TRANSLEADTIME is a plain long with the alias FTRANSLEADTIME and no lookup pair.
                TRANSLEADTIMEProperty = transLeadTimeOwnerType.RegisterSimpleProperty(transLeadTimePropertyName, transLeadTimePropertyType, null, transLeadTimeIsReadonly, transLeadTimeAttributes);
            }

            public BD_CUSTCONTACTION(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.BD_CUSTCONTACTION(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_CUSTCONTACTION(obj) : null);
            }

            public string ADDRESS
            {
                get
                {
                    // ADDRESS, Contact, Name and Number are all plain string reads, so a missing
                    // value comes back as null.
                    return (string) ADDRESSProperty.GetValue(base.DataEntity);
                }
            }

            public string Contact
            {
                get
                {
                    return (string) ContactProperty.GetValue(base.DataEntity);
                }
            }

            public string Name
            {
                get
                {
                    return (string) NameProperty.GetValue(base.DataEntity);
                }
            }

            public string Number
            {
                get
                {
                    return (string) NumberProperty.GetValue(base.DataEntity);
                }
            }

            public BD_RecCondition RECCONDITIONID
            {
                get
                {
                    // GetValue's result is first cast to DynamicObject, and the return then relies
                    // on a conversion from DynamicObject to the return type. BD_Currency above
                    // defines that conversion and maps null to null.
                    return (DynamicObject) RECCONDITIONIDProperty.GetValue(base.DataEntity);
                }
            }

            public long RECCONDITIONID_Id
            {
                get
                {
                    // The key getter reads the long directly from this object and never touches
                    // the referenced view. It still needs a boxed long to be present, or the
                    // unboxing throws.
                    return (long) RECCONDITIONID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Department SALDEPTID
            {
                get
                {
                    return (DynamicObject) SALDEPTIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SALDEPTID_Id
            {
                get
                {
                    return (long) SALDEPTID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_OperatorGroup SALGROUPID
            {
                get
                {
                    // This works the same way as RECCONDITIONID: the object comes from the complex
                    // property typed by BD_OperatorGroupType, and the conversion produces the
                    // return type.
                    return (DynamicObject) SALGROUPIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SALGROUPID_Id
            {
                get
                {
                    return (long) SALGROUPID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Saler SELLER
            {
                get
                {
                    return (DynamicObject) SELLERProperty.GetValue(base.DataEntity);
                }
            }

            public long SELLER_Id
            {
                get
                {
                    return (long) SELLER_IdProperty.GetValue(base.DataEntity);
                }
            }

            /// <summary>
            /// BD_Currency's implicit operator turns a null object into a null view, so callers
            /// must check for null before reading .Id. The returned view exposes only Id, not the
            /// digit counts or the symbol.
            /// </summary>
            public BD_Currency SETTLECURRID
            {
                get
                {
                    return (DynamicObject) SETTLECURRIDProperty.GetValue(base.DataEntity);
                }
            }

            /// <summary>
            /// This reads the key from the contact object itself, while SETTLECURRID.Id reads Id
            /// from the referenced currency object. The key needs no referenced object, so it stays
            /// readable even when SETTLECURRID is null.
            /// </summary>
            public long SETTLECURRID_Id
            {
                get
                {
                    return (long) SETTLECURRID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public long TRANSLEADTIME
            {
                get
                {
                    // Exposed as long, matching its registration. The cast unboxes a long.
                    return (long) TRANSLEADTIMEProperty.GetValue(base.DataEntity);
                }
            }
        }

        public partial class BD_CUSTOMER : NameNumberMasterIdView
        {
            /// <summary>
            /// This collection descriptor is paired with the private _BD_CUSTCONTACTList field,
            /// whose elements are BD_CUSTCONTACT views.
            /// </summary>
            public static readonly DynamicProperty BD_CUSTCONTACTListProperty;
            /// <summary>
            /// An instance field, so each customer wrapper holds its own collection. Elements are
            /// BD_CUSTCONTACT views, and each element's flags are read through BD_CUSTCONTACT's
            /// static descriptors.
            /// </summary>
            private DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_CUSTCONTACT> _BD_CUSTCONTACTList;
            /// <summary>
            /// From here the descriptors mostly come in the same complex-plus-_Id pairs used by
            /// BD_CUSTCONTACTION, for example CustTypeId with CustTypeId_Id. IdProperty is the only
            /// unpaired one.
            /// </summary>
            public static readonly DynamicProperty CustTypeIdProperty;
            public static readonly DynamicProperty CustTypeId_IdProperty;
            public static readonly DynamicProperty DISCOUNTLISTIDProperty;
            public static readonly DynamicProperty DISCOUNTLISTID_IdProperty;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty PRICELISTIDProperty;
            public static readonly DynamicProperty PRICELISTID_IdProperty;
            public static readonly DynamicProperty RECCONDITIONIDProperty;
            public static readonly DynamicProperty RECCONDITIONID_IdProperty;
            public static readonly DynamicProperty SALDEPTIDProperty;
            public static readonly DynamicProperty SALDEPTID_IdProperty;
            public static readonly DynamicProperty SALGROUPIDProperty;
            public static readonly DynamicProperty SALGROUPID_IdProperty;
            public static readonly DynamicProperty SELLERProperty;
            public static readonly DynamicProperty SELLER_IdProperty;
            public static readonly DynamicProperty SETTLETYPEIDProperty;
            public static readonly DynamicProperty SETTLETYPEID_IdProperty;
            public static readonly DynamicProperty TaxTypeProperty;
            public static readonly DynamicProperty TaxType_IdProperty;
            public static readonly DynamicProperty TRADINGCURRIDProperty;
            public static readonly DynamicProperty TRADINGCURRID_IdProperty;

            /// <summary>
            /// The customer object goes to the NameNumberMasterIdView base and becomes the
            /// DataEntity for every read through this view.
            /// </summary>
            public BD_CUSTOMER(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// As in the other views, null converts to null, and each non-null conversion creates a
            /// new BD_CUSTOMER wrapper.
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_CUSTOMER(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_CUSTOMER(obj) : null);
            }
        }
    }
}
