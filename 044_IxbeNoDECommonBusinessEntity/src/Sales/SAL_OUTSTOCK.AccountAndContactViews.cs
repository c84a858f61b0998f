/*
 * Wraps loosely typed DynamicObject records in typed, serializable view classes nested inside
 * SAL_OUTSTOCK, with one view class per related record shape. Each view registers its fields once,
 * as static DynamicProperty descriptors on a matching SAL_OUTSTOCK type object. Where a field maps
 * to a column, it gets an alias. The view's properties then read or write through those
 * descriptors against the wrapped base.DataEntity. Reference fields are registered twice: once as
 * a complex property typed by another view's type object, and once as a long _Id property that
 * carries the key column alias. Every view also converts implicitly from DynamicObject, turning
 * null into a null view, and the reference getters use that conversion to hand back nested views.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using System;
    using System.Data;
    using Kingdee.BOS;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;

    /// <summary>This Class is designed for View DynamicObject.</summary>
    [Serializable]
    public partial class SAL_OUTSTOCK : IdView
    {
        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class AccountBook : NameNumberMasterIdView
        {
            /// <summary>
            /// Static initializers run once per class, in textual order, the first time the class
            /// is used. Every AccountBook instance therefore shares this one descriptor on
            /// SAL_OUTSTOCK.AccountBookType. In this file only the Id properties pass true to
            /// SimplePropertyAttribute; every other simple property uses the parameterless form.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.AccountBookType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute(true)
                {
                    // The alias ties the code-side name "Id" to the FBOOKID column, so the
                    // property name and the stored column name differ.
                    Alias = "FBOOKID"
                }
            });

            /// <summary>
            /// The implicit conversion at the end of the class calls this constructor and only ever
            /// passes it a non-null object.
            /// </summary>
            public AccountBook(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// Only the three writable views, AccountBook, ASSISTANTDATAENTRY and BD_AccountGroup,
            /// offer this model-taking constructor. The other views have just the single-argument
            /// form.
            /// </summary>
            public AccountBook(IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            public long Id
            {
                get
                {
                    // GetValue returns object, so this line unboxes to long. A null stored value
                    // would throw NullReferenceException. A value boxed as another numeric type,
                    // such as int, would throw InvalidCastException instead of converting.
                    return (long)IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The value is written into the wrapped DynamicObject through the shared
                    // static descriptor. The view declares no field of its own to hold it.
                    IdProperty.SetValue(base.DataEntity, value);
                }
            }

            /// <summary>
            /// Lets a DynamicObject be assigned wherever an AccountBook is expected. For example,
            /// AccountBook b = (DynamicObject)null gives a null reference, while any non-null
            /// object gives a new wrapper. Converting the same object twice therefore yields two
            /// distinct view instances over one record.
            /// </summary>
            public static implicit operator AccountBook(DynamicObject obj)
            {
                // Testing for null first keeps null references null, instead of passing null to
                // the base constructor.
                if (obj != null)
                {
                    return new AccountBook(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class ASSISTANTDATAENTRY : DynamicObjectView4Model
        {
            /// <summary>
            /// This entry view has three fields. FDataValue is typed LocaleValue rather than string
            /// and carries DbIgnoreAttribute, the same marker every complex property in this file
            /// carries. FNumber and Id carry only an alias.
            /// </summary>
            public static readonly DynamicProperty FDataValueProperty = SAL_OUTSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("FDataValue", typeof(LocaleValue), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FDATAVALUE"
                },
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty FNumberProperty = SAL_OUTSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("FNumber", typeof(string), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FNUMBER"
                }
            });

            /// <summary>
            /// Unlike the long Id of the other views, this Id is a string mapped to FEntryID.
            /// Callers comparing it with a numeric key must convert first.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.ASSISTANTDATAENTRYType.RegisterSimpleProperty("Id", typeof(string), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute(true)
                {
                    Alias = "FEntryID"
                }
            });

            public ASSISTANTDATAENTRY(DynamicObject obj)
                : base(obj)
            {
            }

            public ASSISTANTDATAENTRY(IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            public LocaleValue FDataValue
            {
                get
                {
                    // LocaleValue is a reference type, so this cast lets a null stored value
                    // through as null instead of throwing the way the long getters would.
                    return (LocaleValue)FDataValueProperty.GetValue(base.DataEntity);
                }
                set
                {
                    FDataValueProperty.SetValue(base.DataEntity, value);
                }
            }

            public string FNumber
            {
                get
                {
                    return (string)FNumberProperty.GetValue(base.DataEntity);
                }
                set
                {
                    FNumberProperty.SetValue(base.DataEntity, value);
                }
            }

            public string Id
            {
                get
                {
                    // This is a string cast, so a missing value comes back as null rather than
                    // failing.
                    return (string)IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    IdProperty.SetValue(base.DataEntity, value);
                }
            }

            /// <summary>
            /// Same null-preserving conversion as AccountBook: null in gives null out, and any
            /// other object is wrapped in a new ASSISTANTDATAENTRY.
            /// </summary>
            public static implicit operator ASSISTANTDATAENTRY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new ASSISTANTDATAENTRY(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class BD_AccountGroup : NameNumberMasterIdView
        {
            /// <summary>
            /// BD_AccountGroup repeats the AccountBook shape exactly. It differs only in its type
            /// object and in the FACCTGROUPID alias on its Id.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_AccountGroupType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute(true)
                {
                    Alias = "FACCTGROUPID"
                }
            });

            public BD_AccountGroup(DynamicObject obj)
                : base(obj)
            {
            }

            public BD_AccountGroup(IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            public long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    IdProperty.SetValue(base.DataEntity, value);
                }
            }

            public static implicit operator BD_AccountGroup(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_AccountGroup(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class BD_Currency : NameNumberMasterIdView
        {
            /// <summary>
            /// BD_Currency registers only Id, on BD_CurrencyType. Both SETTLECURRID references
            /// later in this file register against BD_CurrencyType, so their getters return this
            /// class.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_CurrencyType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute(true)
                {
                    Alias = "FCURRENCYID"
                }
            });

            /// <summary>
            /// There is only the single-argument constructor, and Id has no setter, so this view
            /// can read but never change its record.
            /// </summary>
            public BD_Currency(DynamicObject obj)
                : base(obj)
            {
            }

            public long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(base.DataEntity);
                }
            }

            public static implicit operator BD_Currency(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_Currency(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class BD_CURRENCY : NameNumberMasterIdView
        {
            /// <summary>
            /// BD_CURRENCY differs from BD_Currency only in letter case, which C# treats as a
            /// separate class with its own BD_CURRENCYType. It maps the same FCURRENCYID key and
            /// adds AmountDigits, PriceDigits and Sysmbol, all read-only. The reference getters in
            /// this file convert to BD_Currency, not to this class.
            /// </summary>
            public static readonly DynamicProperty AmountDigitsProperty = SAL_OUTSTOCK.BD_CURRENCYType.RegisterSimpleProperty("AmountDigits", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FAMOUNTDIGITS"
                }
            });

            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.BD_CURRENCYType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute(true)
                {
                    Alias = "FCURRENCYID"
                }
            });

            public static readonly DynamicProperty PriceDigitsProperty = SAL_OUTSTOCK.BD_CURRENCYType.RegisterSimpleProperty("PriceDigits", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FPRICEDIGITS"
                }
            });

            public static readonly DynamicProperty SysmbolProperty = SAL_OUTSTOCK.BD_CURRENCYType.RegisterSimpleProperty("Sysmbol", typeof(string), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSYSMBOL"
                }
            });

            public BD_CURRENCY(DynamicObject obj)
                : base(obj)
            {
            }

            public long AmountDigits
            {
                get
                {
                    // AmountDigits and PriceDigits are registered as long, so both getters unbox
                    // to long and share the null and boxed-type limits of the Id getters.
                    return (long)AmountDigitsProperty.GetValue(base.DataEntity);
                }
            }

            public long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(base.DataEntity);
                }
            }

            public long PriceDigits
            {
                get
                {
                    return (long)PriceDigitsProperty.GetValue(base.DataEntity);
                }
            }

            public string Sysmbol
            {
                get
                {
                    // Sysmbol is a string cast, so an absent symbol is returned as null.
                    return (string)SysmbolProperty.GetValue(base.DataEntity);
                }
            }

            /// <summary>
            /// The null check keeps a missing currency record as a null BD_CURRENCY rather than a
            /// wrapper.
            /// </summary>
            public static implicit operator BD_CURRENCY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CURRENCY(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public class BD_CUSTCONTACT : IdView
        {
            /// <summary>
            /// The three default flags are bool in code, but their column DbType is
            /// StringFixedLength. Converting the stored text into a bool happens outside this
            /// class, and the (bool) unbox in each getter relies on that conversion having already
            /// produced a bool.
            /// </summary>
            public static readonly DynamicProperty IsDefaultConsigneeProperty = SAL_OUTSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultConsignee", typeof(bool), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    // The alias and the fixed-length string type describe the stored column; they
                    // do not change the bool type the getter expects.
                    Alias = "FISDEFAULTCONSIGNEE",
                    DbType = DbType.StringFixedLength
                }
            });

            public static readonly DynamicProperty IsDefaultPayerProperty = SAL_OUTSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultPayer", typeof(bool), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FISDEFAULTPAYER",
                    DbType = DbType.StringFixedLength
                }
            });

            public static readonly DynamicProperty IsDefaultSettleProperty = SAL_OUTSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("IsDefaultSettle", typeof(bool), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FISDEFAULTSETTLE",
                    DbType = DbType.StringFixedLength
                }
            });

            /// <summary>
            /// SETTLECURRID and SETTLECURRID_Id describe one reference. The complex property,
            /// marked DbIgnoreAttribute, holds the related record as a DynamicObject shaped by
            /// BD_CurrencyType. The long _Id property is the one aliased to FSETTLECURRID. Nothing
            /// in this class keeps the two in step.
            /// </summary>
            public static readonly DynamicProperty SETTLECURRIDProperty = SAL_OUTSTOCK.BD_CUSTCONTACTType.RegisterComplexProperty("SETTLECURRID", SAL_OUTSTOCK.BD_CurrencyType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty SETTLECURRID_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTType.RegisterSimpleProperty("SETTLECURRID_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSETTLECURRID"
                }
            });

            public BD_CUSTCONTACT(DynamicObject obj)
                : base(obj)
            {
            }

            public bool IsDefaultConsignee
            {
                get
                {
                    // bool is a value type, so a null stored flag would make this unbox throw
                    // rather than read as false.
                    return (bool)IsDefaultConsigneeProperty.GetValue(base.DataEntity);
                }
            }

            public bool IsDefaultPayer
            {
                get
                {
                    return (bool)IsDefaultPayerProperty.GetValue(base.DataEntity);
                }
            }

            public bool IsDefaultSettle
            {
                get
                {
                    return (bool)IsDefaultSettleProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Currency SETTLECURRID
            {
                get
                {
                    // The conversion happens in two steps. The explicit cast turns object into
                    // DynamicObject: null stays null, and a value of another type throws
                    // InvalidCastException. Then BD_Currency's implicit operator wraps the result,
                    // so a null reference yields a null BD_Currency.
                    return (BD_Currency)(DynamicObject)SETTLECURRIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SETTLECURRID_Id
            {
                get
                {
                    // The key is read through its own descriptor, independent of the complex
                    // property. Callers that only compare keys never need to build a BD_Currency
                    // view.
                    return (long)SETTLECURRID_IdProperty.GetValue(base.DataEntity);
                }
            }

            /// <summary>
            /// Null in gives null out; any other object becomes a new read-only BD_CUSTCONTACT
            /// view.
            /// </summary>
            public static implicit operator BD_CUSTCONTACT(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CUSTCONTACT(obj);
                }
                return null;
            }
        }

        /// <summary>This Class is designed for View DynamicObject.</summary>
        [Serializable]
        public partial class BD_CUSTCONTACTION : IdView
        {
            /// <summary>
            /// ADDRESS, Contact, Name and Number are registered with an empty attribute array.
            /// Unlike every other simple property in this file, they carry no column alias.
            /// </summary>
            public static readonly DynamicProperty ADDRESSProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("ADDRESS", typeof(string), null, false, new MetadataAttributeBase[0]);

            public static readonly DynamicProperty ContactProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Contact", typeof(string), null, false, new MetadataAttributeBase[0]);

            public static readonly DynamicProperty NameProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Name", typeof(string), null, false, new MetadataAttributeBase[0]);

            public static readonly DynamicProperty NumberProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("Number", typeof(string), null, false, new MetadataAttributeBase[0]);

            /// <summary>
            /// BD_CUSTCONTACTION holds five reference pairs. Each complex property is registered
            /// against another view's type object: BD_RecConditionType, BD_DepartmentType,
            /// BD_OperatorGroupType, BD_SalerType or BD_CurrencyType. Each carries
            /// DbIgnoreAttribute and is followed by its long _Id twin, which carries the F...ID
            /// column alias.
            /// </summary>
            public static readonly DynamicProperty RECCONDITIONIDProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("RECCONDITIONID", SAL_OUTSTOCK.BD_RecConditionType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            /// <summary>
            /// The RECCONDITIONID key column is FRECCONDITIONID. The complex property above stores
            /// the related record, and this property stores only its long key.
            /// </summary>
            public static readonly DynamicProperty RECCONDITIONID_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FRECCONDITIONID"
                }
            });

            /// <summary>
            /// SALDEPTID follows the same pairing, with its key aliased to FSALDEPTID.
            /// </summary>
            public static readonly DynamicProperty SALDEPTIDProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SALDEPTID", SAL_OUTSTOCK.BD_DepartmentType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty SALDEPTID_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSALDEPTID"
                }
            });

            /// <summary>
            /// SALGROUPID pairs with a key aliased to FSALGROUPID.
            /// </summary>
            public static readonly DynamicProperty SALGROUPIDProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SALGROUPID", SAL_OUTSTOCK.BD_OperatorGroupType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty SALGROUPID_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSALGROUPID"
                }
            });

            /// <summary>
            /// Here the code name SELLER differs from the column stem: the key below is aliased to
            /// FSELLERID, not FSELLER.
            /// </summary>
            public static readonly DynamicProperty SELLERProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SELLER", SAL_OUTSTOCK.BD_SalerType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty SELLER_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSELLERID"
                }
            });

            /// <summary>
            /// This settlement currency pair repeats BD_CUSTCONTACT's, with the same
            /// BD_CurrencyType and FSETTLECURRID alias, so both views return BD_Currency.
            /// </summary>
            public static readonly DynamicProperty SETTLECURRIDProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterComplexProperty("SETTLECURRID", SAL_OUTSTOCK.BD_CurrencyType, false, new MetadataAttributeBase[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty SETTLECURRID_IdProperty = SAL_OUTSTOCK.BD_CUSTCONTACTIONType.RegisterSimpleProperty("SETTLECURRID_Id", typeof(long), null, false, new MetadataAttributeBase[]
            {
                new SimplePropertyAttribute
                {
                    Alias = "FSETTLECURRID"
                }
            });

            /// <summary>
            /// The class is partial and has only this read-only constructor. No property here has a
            /// setter.
            /// </summary>
            public BD_CUSTCONTACTION(DynamicObject obj)
                : base(obj)
            {
            }

            public string ADDRESS
            {
                get
                {
                    // The four plain strings are reference casts, so unset values come back as
                    // null.
                    return (string)ADDRESSProperty.GetValue(base.DataEntity);
                }
            }

            public string Contact
            {
                get
                {
                    return (string)ContactProperty.GetValue(base.DataEntity);
                }
            }

            public string Name
            {
                get
                {
                    return (string)NameProperty.GetValue(base.DataEntity);
                }
            }

            public string Number
            {
                get
                {
                    return (string)NumberProperty.GetValue(base.DataEntity);
                }
            }

            public BD_RecCondition RECCONDITIONID
            {
                get
                {
                    // Same two-step conversion as the currency getter: cast to DynamicObject, then
                    // BD_RecCondition's implicit operator wraps it, keeping null as null.
                    return (BD_RecCondition)(DynamicObject)RECCONDITIONIDProperty.GetValue(base.DataEntity);
                }
            }

            public long RECCONDITIONID_Id
            {
                get
                {
                    return (long)RECCONDITIONID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Department SALDEPTID
            {
                get
                {
                    // The department reference converts the same way into BD_Department.
                    return (BD_Department)(DynamicObject)SALDEPTIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SALDEPTID_Id
            {
                get
                {
                    return (long)SALDEPTID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_OperatorGroup SALGROUPID
            {
                get
                {
                    // The group reference converts into BD_OperatorGroup by the same two steps.
                    return (BD_OperatorGroup)(DynamicObject)SALGROUPIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SALGROUPID_Id
            {
                get
                {
                    return (long)SALGROUPID_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Saler SELLER
            {
                get
                {
                    // The SELLER reference converts into BD_Saler, even though the property is
                    // named SELLER.
                    return (BD_Saler)(DynamicObject)SELLERProperty.GetValue(base.DataEntity);
                }
            }

            public long SELLER_Id
            {
                get
                {
                    return (long)SELLER_IdProperty.GetValue(base.DataEntity);
                }
            }

            public BD_Currency SETTLECURRID
            {
                get
                {
                    // This getter converts into the lower-case-only BD_Currency, not BD_CURRENCY,
                    // matching the BD_CurrencyType it was registered with.
                    return (BD_Currency)(DynamicObject)SETTLECURRIDProperty.GetValue(base.DataEntity);
                }
            }

            public long SETTLECURRID_Id
            {
                get
                {
                    // Like the other _Id getters, this one unboxes to long, so a null key would
                    // throw NullReferenceException.
                    return (long)SETTLECURRID_IdProperty.GetValue(base.DataEntity);
                }
            }

            /// <summary>
            /// The null check keeps a missing contact record as a null BD_CUSTCONTACTION. Every
            /// other object gets a fresh wrapper over the same DynamicObject.
            /// </summary>
            public static implicit operator BD_CUSTCONTACTION(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new BD_CUSTCONTACTION(obj);
                }
                return null;
            }
        }
    }
}
