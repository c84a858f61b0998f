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
        /// A read-only view over one auxiliary-data entry row. Values come from the wrapped
        /// DataEntity through the registered properties; nothing is cached in the view.
        /// </summary>
        public class ASSISTANTDATAENTRY : DynamicObjectView4Model
        {
            public static readonly DynamicProperty FDataValueProperty;
            public static readonly DynamicProperty FNumberProperty;
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            /// Static setup runs once per type, before first use. The static Property fields are
            /// null until it has run, and the getters depend on them.
            /// </summary>
            static ASSISTANTDATAENTRY()
            {
                DynamicObjectType assistantdataentryType = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string propertyName = "FDataValue";
                Type propertyType = typeof(LocaleValue);
                bool hasDefaultValue = false;
                // FDataValue carries DbIgnoreAttribute, so it has no column of its own even though
                // it has an alias; only FNumber and Id are bound to stored columns in this entry.
                object[] attributes = new object[] { new SimplePropertyAttribute { Alias = "FDATAVALUE" }, new DbIgnoreAttribute() };
                FDataValueProperty = assistantdataentryType.RegisterSimpleProperty(propertyName, propertyType, null, hasDefaultValue, attributes);
                DynamicObjectType type2 = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string str2 = "FNumber";
                Type type3 = typeof(string);
                bool flag2 = false;
                SimplePropertyAttribute[] attributeArray2 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNUMBER" } };
                FNumberProperty = type2.RegisterSimpleProperty(str2, type3, null, flag2, attributeArray2);
                DynamicObjectType type4 = SAL_RETURNNOTICE.ASSISTANTDATAENTRYType;
                string str3 = "Id";
                Type type5 = typeof(string);
                bool flag3 = false;
                // Passing true to SimplePropertyAttribute marks this as the primary key property,
                // mapped to FEntryID. The key is a string here, unlike the long keys used by the
                // currency views.
                SimplePropertyAttribute[] attributeArray3 = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FEntryID" } };
                IdProperty = type4.RegisterSimpleProperty(str3, type5, null, flag3, attributeArray3);
            }

            /// <summary>
            /// The record is kept by the base view and not copied, so later changes to it show up
            /// through these getters.
            /// </summary>
            public ASSISTANTDATAENTRY(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.ASSISTANTDATAENTRY(DynamicObject obj)
            {
                // A null record converts to a null view, so a missing child or lookup passes
                // through as null and does not fail in the constructor.
                return ((obj != null) ? new SAL_RETURNNOTICE.ASSISTANTDATAENTRY(obj) : null);
            }

            public LocaleValue FDataValue
            {
                get
                {
                    // The value is not stored, so it holds only what the loading code put on the
                    // object, and may be null.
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
        /// A slim currency view used as the target type of SETTLECURRID; it differs from
        /// BD_CURRENCY only in letter case and in the properties it registers.
        /// </summary>
        public class BD_Currency : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_Currency()
            {
                DynamicObjectType bd_CurrencyType = SAL_RETURNNOTICE.BD_CurrencyType;
                string propertyName = "Id";
                Type propertyType = typeof(long);
                bool hasDefaultValue = false;
                // BD_Currency registers only the key, so a currency reached through SETTLECURRID
                // exposes Id plus whatever NameNumberMasterIdView adds, and not the digit or
                // symbol fields of BD_CURRENCY.
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FCURRENCYID" } };
                IdProperty = bd_CurrencyType.RegisterSimpleProperty(propertyName, propertyType, null, hasDefaultValue, attributes);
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
                    // The cast unboxes to long. A property that was registered but never filled
                    // would fail here, because the default value is not requested at registration.
                    return (long) IdProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// A fuller currency view with precision settings and the symbol; both currency views map
        /// their key to FCURRENCYID.
        /// </summary>
        public class BD_CURRENCY : NameNumberMasterIdView
        {
            public static readonly DynamicProperty AmountDigitsProperty;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty PriceDigitsProperty;
            public static readonly DynamicProperty SysmbolProperty;

            static BD_CURRENCY()
            {
                DynamicObjectType bd_CURRENCYType = SAL_RETURNNOTICE.BD_CURRENCYType;
                string propertyName = "AmountDigits";
                Type propertyType = typeof(long);
                bool hasDefaultValue = false;
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FAMOUNTDIGITS" } };
                AmountDigitsProperty = bd_CURRENCYType.RegisterSimpleProperty(propertyName, propertyType, null, hasDefaultValue, attributes);
                DynamicObjectType type2 = SAL_RETURNNOTICE.BD_CURRENCYType;
                string str2 = "Id";
                Type type3 = typeof(long);
                bool flag2 = false;
                SimplePropertyAttribute[] attributeArray2 = new SimplePropertyAttribute[] { new SimplePropertyAttribute(true) { Alias = "FCURRENCYID" } };
                IdProperty = type2.RegisterSimpleProperty(str2, type3, null, flag2, attributeArray2);
                DynamicObjectType type4 = SAL_RETURNNOTICE.BD_CURRENCYType;
                string str3 = "PriceDigits";
                Type type5 = typeof(long);
                bool flag3 = false;
                SimplePropertyAttribute[] attributeArray3 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FPRICEDIGITS" } };
                PriceDigitsProperty = type4.RegisterSimpleProperty(str3, type5, null, flag3, attributeArray3);
                DynamicObjectType type6 = SAL_RETURNNOTICE.BD_CURRENCYType;
                // The property name is spelled "Sysmbol" and must stay that way, because it must
                // match the property name and the FSYSMBOL column alias exactly.
                string str4 = "Sysmbol";
                Type type7 = typeof(string);
                bool flag4 = false;
                SimplePropertyAttribute[] attributeArray4 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSYSMBOL" } };
                SysmbolProperty = type6.RegisterSimpleProperty(str4, type7, null, flag4, attributeArray4);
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
                    // The number of decimal places for amounts in this currency. It is a long and
                    // is not limited to any range here.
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
                    return (string) SysmbolProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// Default-role flags for a customer contact, kept as a child list of BD_CUSTOMER through
        /// BD_CUSTCONTACTList.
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
                bool hasDefaultValue = false;
                // Each flag is a bool in memory but is declared as a fixed-length string in the
                // database, so the ORM converts between the two on read and write.
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTCONSIGNEE", DbType = DbType.StringFixedLength } };
                IsDefaultConsigneeProperty = bd_CUSTCONTACTType.RegisterSimpleProperty(propertyName, propertyType, null, hasDefaultValue, attributes);
                DynamicObjectType type2 = SAL_RETURNNOTICE.BD_CUSTCONTACTType;
                string str2 = "IsDefaultPayer";
                Type type3 = typeof(bool);
                bool flag2 = false;
                SimplePropertyAttribute[] attributeArray2 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTPAYER", DbType = DbType.StringFixedLength } };
                IsDefaultPayerProperty = type2.RegisterSimpleProperty(str2, type3, null, flag2, attributeArray2);
                DynamicObjectType type4 = SAL_RETURNNOTICE.BD_CUSTCONTACTType;
                string str3 = "IsDefaultSettle";
                Type type5 = typeof(bool);
                bool flag3 = false;
                SimplePropertyAttribute[] attributeArray3 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FISDEFAULTSETTLE", DbType = DbType.StringFixedLength } };
                IsDefaultSettleProperty = type4.RegisterSimpleProperty(str3, type5, null, flag3, attributeArray3);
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
        /// Trading terms for a customer. Each linked record appears twice: once as a lookup object
        /// that is not stored, and once as a long key that is stored.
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

            static BD_CUSTCONTACTION()
            {
                DynamicObjectType bd_CUSTCONTACTIONType = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string propertyName = "ADDRESS";
                Type propertyType = typeof(string);
                bool hasDefaultValue = false;
                SimplePropertyAttribute[] attributes = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FADDRESS" } };
                ADDRESSProperty = bd_CUSTCONTACTIONType.RegisterSimpleProperty(propertyName, propertyType, null, hasDefaultValue, attributes);
                DynamicObjectType type2 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str2 = "Contact";
                Type type3 = typeof(string);
                bool flag2 = false;
                SimplePropertyAttribute[] attributeArray2 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FCONTACT" } };
                ContactProperty = type2.RegisterSimpleProperty(str2, type3, null, flag2, attributeArray2);
                DynamicObjectType type4 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str3 = "Name";
                Type type5 = typeof(string);
                bool flag3 = false;
                SimplePropertyAttribute[] attributeArray3 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNAME" } };
                NameProperty = type4.RegisterSimpleProperty(str3, type5, null, flag3, attributeArray3);
                DynamicObjectType type6 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str4 = "Number";
                Type type7 = typeof(string);
                bool flag4 = false;
                SimplePropertyAttribute[] attributeArray4 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FNUMBER" } };
                NumberProperty = type6.RegisterSimpleProperty(str4, type7, null, flag4, attributeArray4);
                DynamicObjectType type8 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string name = "RECCONDITIONID";
                // The lookup's type is the shared BD_RecConditionType held on SAL_RETURNNOTICE, so
                // every view that refers to receipt conditions shares one type definition.
                DynamicObjectType createInstance = SAL_RETURNNOTICE.BD_RecConditionType;
                // The flag is passed the same way as hasDefaultValue in the simple registrations,
                // so the lookup object starts without a default value.
                bool flag15 = false;
                // The lookup object is registered with DbIgnoreAttribute, so it is never read from
                // or written to its own column; only RECCONDITIONID_Id below carries the stored
                // key in FRECCONDITIONID.
                RECCONDITIONIDProperty = type8.RegisterComplexProperty(name, createInstance, flag15, new DbIgnoreAttribute());
                DynamicObjectType type10 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str5 = "RECCONDITIONID_Id";
                Type type11 = typeof(long);
                bool flag5 = false;
                SimplePropertyAttribute[] attributeArray5 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FRECCONDITIONID" } };
                // This is the stored foreign key behind RECCONDITIONID. Keep the two in step:
                // changing the alias here changes which column fills the key while the lookup
                // object keeps its name.
                RECCONDITIONID_IdProperty = type10.RegisterSimpleProperty(str5, type11, null, flag5, attributeArray5);
                DynamicObjectType type12 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str6 = "SALDEPTID";
                DynamicObjectType type13 = SAL_RETURNNOTICE.BD_DepartmentType;
                bool flag6 = false;
                SALDEPTIDProperty = type12.RegisterComplexProperty(str6, type13, flag6, new DbIgnoreAttribute());
                DynamicObjectType type14 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str7 = "SALDEPTID_Id";
                Type type15 = typeof(long);
                bool flag7 = false;
                SimplePropertyAttribute[] attributeArray6 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSALDEPTID" } };
                SALDEPTID_IdProperty = type14.RegisterSimpleProperty(str7, type15, null, flag7, attributeArray6);
                DynamicObjectType type16 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str8 = "SALGROUPID";
                DynamicObjectType type17 = SAL_RETURNNOTICE.BD_OperatorGroupType;
                bool flag8 = false;
                SALGROUPIDProperty = type16.RegisterComplexProperty(str8, type17, flag8, new DbIgnoreAttribute());
                DynamicObjectType type18 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str9 = "SALGROUPID_Id";
                Type type19 = typeof(long);
                bool flag9 = false;
                SimplePropertyAttribute[] attributeArray7 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSALGROUPID" } };
                SALGROUPID_IdProperty = type18.RegisterSimpleProperty(str9, type19, null, flag9, attributeArray7);
                DynamicObjectType type20 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str10 = "SELLER";
                DynamicObjectType type21 = SAL_RETURNNOTICE.BD_SalerType;
                bool flag10 = false;
                SELLERProperty = type20.RegisterComplexProperty(str10, type21, flag10, new DbIgnoreAttribute());
                DynamicObjectType type22 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str11 = "SELLER_Id";
                Type type23 = typeof(long);
                bool flag11 = false;
                SimplePropertyAttribute[] attributeArray8 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSELLER" } };
                SELLER_IdProperty = type22.RegisterSimpleProperty(str11, type23, null, flag11, attributeArray8);
                DynamicObjectType type24 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str12 = "SETTLECURRID";
                // Settlement currency uses the slim BD_CurrencyType, so SETTLECURRID gives back a
                // BD_Currency and not a BD_CURRENCY.
                DynamicObjectType type25 = SAL_RETURNNOTICE.BD_CurrencyType;
                bool flag12 = false;
                SETTLECURRIDProperty = type24.RegisterComplexProperty(str12, type25, flag12, new DbIgnoreAttribute());
                DynamicObjectType type26 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str13 = "SETTLECURRID_Id";
                Type type27 = typeof(long);
                bool flag13 = false;
                SimplePropertyAttribute[] attributeArray9 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FSETTLECURRID" } };
                SETTLECURRID_IdProperty = type26.RegisterSimpleProperty(str13, type27, null, flag13, attributeArray9);
                DynamicObjectType type28 = SAL_RETURNNOTICE.BD_CUSTCONTACTIONType;
                string str14 = "TRANSLEADTIME";
                Type type29 = typeof(long);
                bool flag14 = false;
                SimplePropertyAttribute[] attributeArray10 = new SimplePropertyAttribute[] { new SimplePropertyAttribute { Alias = "FTRANSLEADTIME" } };
                // The transport lead time is kept as a whole number (long), not as a duration
                // type.
                TRANSLEADTIMEProperty = type28.RegisterSimpleProperty(str14, type29, null, flag14, attributeArray10);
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
                    // The value is cast to DynamicObject and then passed through BD_RecCondition's
                    // implicit conversion; when no record is loaded the result is null rather than
                    // an exception.
                    return (DynamicObject) RECCONDITIONIDProperty.GetValue(base.DataEntity);
                }
            }

            public long RECCONDITIONID_Id
            {
                get
                {
                    // This is unboxed straight to long, so it throws if the stored value is null
                    // and not a boxed long.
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

            public BD_Currency SETTLECURRID
            {
                get
                {
                    // As with the other lookups, a missing currency record gives null, while
                    // SETTLECURRID_Id can still hold the key.
                    return (DynamicObject) SETTLECURRIDProperty.GetValue(base.DataEntity);
                }
            }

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
                    // This is unboxed to long just like the key fields, so it needs a stored
                    // value.
                    return (long) TRANSLEADTIMEProperty.GetValue(base.DataEntity);
                }
            }
        }

        public partial class BD_CUSTOMER : NameNumberMasterIdView
        {
            /// <summary>
            /// Child contact rows. The view field below wraps them lazily in the other half of this
            /// partial class.
            /// </summary>
            public static readonly DynamicProperty BD_CUSTCONTACTListProperty;
            /// <summary>
            /// The cached wrapper for the list. It must stay bound to the same DataEntity that the
            /// base view holds.
            /// </summary>
            private DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_CUSTCONTACT> _BD_CUSTCONTACTList;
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
            /// The static properties are registered in the other part of this partial class; this
            /// part declares the fields only.
            /// </summary>
            public BD_CUSTOMER(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_RETURNNOTICE.BD_CUSTOMER(DynamicObject obj)
            {
                return ((obj != null) ? new SAL_RETURNNOTICE.BD_CUSTOMER(obj) : null);
            }
        }
    }
}
