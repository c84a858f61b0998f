/*
 * Typed views over platform DynamicObject records, nested inside SAL_RETURNNOTICE: department,
 * customer, inventory property, lot, material category, material, plan entry, and one writable
 * detail view named BD_FLEXSITEMDETAILV. Each view wraps the DynamicObject passed to its
 * constructor. It reads fields through static DynamicProperty handles that its static constructor
 * registers once, on a dynamic type descriptor held by the enclosing class. Reference fields come
 * in pairs: a complex property that yields a nested view, and a simple "_Id" property that yields
 * the raw key. Each implicit conversion shown here maps null to null and otherwise wraps the
 * object, which lets a getter turn a stored DynamicObject into a view with a plain cast.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System.Runtime.CompilerServices;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;



namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    ///<para>Billhead</para>
    /// </summary>
    public partial class SAL_RETURNNOTICE : IdView
    {
        #region 对象内嵌类型的定义

        #region BD_Department

        /// <summary>
        ///<para>old BD_Department</para>
        /// </summary>
        [Description("old BD_Department")]
        public class BD_Department : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>Id</para>
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            ///<para>初始化BD_Department</para>
            /// </summary>
            public BD_Department(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_Department对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_Department(DynamicObject obj)
            {
                // Null maps to null instead of a wrapper around nothing, so a getter that casts an
                // empty reference returns null. Any other object gets a new BD_Department on every
                // conversion, so two reads of the same field give two distinct wrapper instances.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_Department(obj);
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Unboxes the value stored under "Id". A stored value that is not a boxed long
                    // makes this cast throw InvalidCastException, and a null value makes it throw
                    // NullReferenceException, because a null object cannot be unboxed to long.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// The static constructor runs once, before the first instance is created or any static
            /// member is touched, so IdProperty is set before the getter can read it. Because the
            /// field is static readonly, this constructor or an initializer is the only place it
            /// can be assigned.
            /// </summary>
            static BD_Department()
            {
                // Registers "Id" as a long with alias FDEPTID on the descriptor held in
                // SAL_RETURNNOTICE.BD_DepartmentType. In this file only the Id registrations pass
                // true to SimplePropertyAttribute; reference-id and text fields use its
                // parameterless constructor.
                IdProperty = SAL_RETURNNOTICE.BD_DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FDEPTID"});
            }

        }
        #endregion

        #region BD_CUSTOMER

        /// <summary>
        ///<para>old BD_CUSTOMER</para>
        /// </summary>
        public partial class BD_CUSTOMER : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>BD_CUSTCONTACTList</para>
            /// </summary>
            [Description("联系人集合")]
            public DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_CUSTCONTACT> BD_CUSTCONTACTList
            {
                get
                {
                    // The collection view is built lazily on the first read and then cached in
                    // _BD_CUSTCONTACTList, so later reads return the same wrapper instance.
                    if(_BD_CUSTCONTACTList == null)
                    {
                        // The raw value is cast to DynamicObjectCollection before wrapping, so it
                        // must hold that type; the wrapper is bound to the collection value read
                        // on this first access.
                        _BD_CUSTCONTACTList = new DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_CUSTCONTACT>((DynamicObjectCollection)BD_CUSTCONTACTListProperty.GetValue(this.DataEntity));
                    }
                    return _BD_CUSTCONTACTList;
                }
            }

            /// <summary>
            ///<para>客户类型</para>
            /// </summary>
            public SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECT CustTypeId
            {
                get
                {
                    // The inner cast treats the stored value as a DynamicObject; the outer cast
                    // then applies the user-defined conversion to BOS_ASSISTANTDATA_SELECT. Any
                    // other stored type fails at the inner cast.
                    return (SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECT)(DynamicObject)CustTypeIdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>客户类型ID</para>
            /// </summary>
            public string CustTypeId_Id
            {
                get
                {
                    // Unlike most keys here, this one is registered as a string, so the cast is to
                    // string; TaxType_Id is the only other string-typed key on this view.
                    return (string)CustTypeId_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>优惠方案</para>
            /// </summary>
            [Description("优惠方案")]
            public SAL_RETURNNOTICE.BD_SAL_DiscountList DISCOUNTLISTID
            {
                get
                {
                    // Read separately from DISCOUNTLISTID_Id: the nested object and its key are
                    // two registered values, so one can be read without the other.
                    return (SAL_RETURNNOTICE.BD_SAL_DiscountList)(DynamicObject)DISCOUNTLISTIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>优惠方案ID</para>
            /// </summary>
            [Description("优惠方案ID")]
            public long DISCOUNTLISTID_Id
            {
                get
                {
                    // Unboxes the long registered with alias FDISCOUNTLISTID; the same unboxing
                    // rules as every other long key in this file apply.
                    return (long)DISCOUNTLISTID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Customer key, registered with alias FCUSTID and with true passed to
                    // SimplePropertyAttribute, like the other Id fields in this file.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>价目表</para>
            /// </summary>
            [Description("价目表")]
            public SAL_RETURNNOTICE.BD_SAL_PriceList PRICELISTID
            {
                get
                {
                    // Same two-step cast as the other complex getters, here ending in
                    // BD_SAL_PriceList.
                    return (SAL_RETURNNOTICE.BD_SAL_PriceList)(DynamicObject)PRICELISTIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>价目表ID</para>
            /// </summary>
            [Description("价目表ID")]
            public long PRICELISTID_Id
            {
                get
                {
                    return (long)PRICELISTID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>付款条件</para>
            /// </summary>
            [Description("付款条件")]
            public SAL_RETURNNOTICE.BD_RecCondition RECCONDITIONID
            {
                get
                {
                    // Yields the nested BD_RecCondition view built from the stored DynamicObject;
                    // its key comes from RECCONDITIONID_Id.
                    return (SAL_RETURNNOTICE.BD_RecCondition)(DynamicObject)RECCONDITIONIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>付款条件ID</para>
            /// </summary>
            [Description("付款条件ID")]
            public long RECCONDITIONID_Id
            {
                get
                {
                    return (long)RECCONDITIONID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>销售部门</para>
            /// </summary>
            [Description("销售部门")]
            public SAL_RETURNNOTICE.BD_Department SALDEPTID
            {
                get
                {
                    // Uses the BD_Department conversion defined above. For example, a stored null
                    // gives null, and a stored department object gives a new BD_Department whose
                    // Id reads FDEPTID from that object.
                    return (SAL_RETURNNOTICE.BD_Department)(DynamicObject)SALDEPTIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>销售部门ID</para>
            /// </summary>
            [Description("销售部门ID")]
            public long SALDEPTID_Id
            {
                get
                {
                    // The key is stored independently of SALDEPTID, so reading it does not require
                    // the nested department object to be present.
                    return (long)SALDEPTID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>销售组</para>
            /// </summary>
            [Description("销售组")]
            public SAL_RETURNNOTICE.BD_OperatorGroup SALGROUPID
            {
                get
                {
                    // Converts the stored object to BD_OperatorGroup through the same two-step
                    // cast.
                    return (SAL_RETURNNOTICE.BD_OperatorGroup)(DynamicObject)SALGROUPIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>销售组ID</para>
            /// </summary>
            [Description("销售组ID")]
            public long SALGROUPID_Id
            {
                get
                {
                    return (long)SALGROUPID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>客户专营业务员</para>
            /// </summary>
            [Description("客户专营业务员")]
            public SAL_RETURNNOTICE.BD_Saler SELLER
            {
                get
                {
                    // Converts the stored object to BD_Saler; the matching key is SELLER_Id,
                    // registered with alias FSELLER.
                    return (SAL_RETURNNOTICE.BD_Saler)(DynamicObject)SELLERProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>客户专营业务员ID</para>
            /// </summary>
            [Description("客户专营业务员ID")]
            public long SELLER_Id
            {
                get
                {
                    return (long)SELLER_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>结算方式</para>
            /// </summary>
            [Description("结算方式")]
            public SAL_RETURNNOTICE.BD_SETTLETYPE SETTLETYPEID
            {
                get
                {
                    // Converts the stored object to BD_SETTLETYPE; its key is read through
                    // SETTLETYPEID_Id.
                    return (SAL_RETURNNOTICE.BD_SETTLETYPE)(DynamicObject)SETTLETYPEIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>结算方式ID</para>
            /// </summary>
            [Description("结算方式ID")]
            public long SETTLETYPEID_Id
            {
                get
                {
                    return (long)SETTLETYPEID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>增值税类型</para>
            /// </summary>
            [Description("增值税类型")]
            public SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECT TaxType
            {
                get
                {
                    // Shares the BOS_ASSISTANTDATA_SELECT view type with CustTypeId, because both
                    // fields are registered against the same descriptor.
                    return (SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>增值税类型ID</para>
            /// </summary>
            [Description("增值税类型ID")]
            public string TaxType_Id
            {
                get
                {
                    return (string)TaxType_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>交易币别</para>
            /// </summary>
            [Description("交易币别")]
            public SAL_RETURNNOTICE.BD_Currency TRADINGCURRID
            {
                get
                {
                    // Converts the stored object to BD_Currency; its key is TRADINGCURRID_Id.
                    return (SAL_RETURNNOTICE.BD_Currency)(DynamicObject)TRADINGCURRIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            ///<para>交易币别ID</para>
            /// </summary>
            [Description("交易币别ID")]
            public long TRADINGCURRID_Id
            {
                get
                {
                    return (long)TRADINGCURRID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// Registers one collection and then each reference field as a pair: the complex
            /// property first, then its "_Id" simple property. The name strings passed here are the
            /// keys under which the values live in the wrapped DynamicObject.
            /// </summary>
            static BD_CUSTOMER()
            {
                // The collection is registered under the name "BD_CUSTCONTACT", not the C#
                // property name, and its item type is BD_CUSTCONTACTType. The list getter relies
                // on this value being a DynamicObjectCollection.
                BD_CUSTCONTACTListProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTCONTACT", SAL_RETURNNOTICE.BD_CUSTCONTACTType, (Type)null, new object[0]);
                // Complex reference properties carry DbIgnoreAttribute, while each matching "_Id"
                // property carries the alias; that split recurs for every pair below.
                CustTypeIdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("CustTypeId", SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                // Registered as string with alias FCUSTTYPEID, which is why the CustTypeId_Id
                // getter casts to string rather than long.
                CustTypeId_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("CustTypeId_Id", typeof(string), null, false, new SimplePropertyAttribute()
                { Alias="FCUSTTYPEID"});
                DISCOUNTLISTIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("DISCOUNTLISTID", SAL_RETURNNOTICE.BD_SAL_DiscountListType, false, new DbIgnoreAttribute());
                DISCOUNTLISTID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("DISCOUNTLISTID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FDISCOUNTLISTID"});
                // Only this registration on the customer type passes true to
                // SimplePropertyAttribute; its alias is FCUSTID.
                IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FCUSTID"});
                PRICELISTIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("PRICELISTID", SAL_RETURNNOTICE.BD_SAL_PriceListType, false, new DbIgnoreAttribute());
                PRICELISTID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("PRICELISTID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FPRICELISTID"});
                RECCONDITIONIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("RECCONDITIONID", SAL_RETURNNOTICE.BD_RecConditionType, false, new DbIgnoreAttribute());
                RECCONDITIONID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FRECCONDITIONID"});
                // The department reference reuses BD_DepartmentType, the same descriptor the
                // nested BD_Department view registers its Id on.
                SALDEPTIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("SALDEPTID", SAL_RETURNNOTICE.BD_DepartmentType, false, new DbIgnoreAttribute());
                SALDEPTID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FSALDEPTID"});
                SALGROUPIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("SALGROUPID", SAL_RETURNNOTICE.BD_OperatorGroupType, false, new DbIgnoreAttribute());
                SALGROUPID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FSALGROUPID"});
                SELLERProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("SELLER", SAL_RETURNNOTICE.BD_SalerType, false, new DbIgnoreAttribute());
                SELLER_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FSELLER"});
                SETTLETYPEIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("SETTLETYPEID", SAL_RETURNNOTICE.BD_SETTLETYPEType, false, new DbIgnoreAttribute());
                SETTLETYPEID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("SETTLETYPEID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FSETTLETYPEID"});
                // TaxType is registered on BOS_ASSISTANTDATA_SELECTType, the same descriptor as
                // CustTypeId.
                TaxTypeProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("TaxType", SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                // Registered as a string with alias FTAXTYPE; the getter's string cast must stay
                // in step with this type.
                TaxType_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, false, new SimplePropertyAttribute()
                { Alias="FTAXTYPE"});
                TRADINGCURRIDProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterComplexProperty("TRADINGCURRID", SAL_RETURNNOTICE.BD_CurrencyType, false, new DbIgnoreAttribute());
                TRADINGCURRID_IdProperty = SAL_RETURNNOTICE.BD_CUSTOMERType.RegisterSimpleProperty("TRADINGCURRID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FTRADINGCURRID"});
            }

        }
        #endregion

        #region BD_InvPty

        /// <summary>
        ///<para>BD_InvPty</para>
        /// </summary>
        public class BD_InvPty : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>Id</para>
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            ///<para>初始化BD_InvPty</para>
            /// </summary>
            public BD_InvPty(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_InvPty对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_InvPty(DynamicObject obj)
            {
                // Null stays null; otherwise a new BD_InvPty wraps the object on every conversion.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_InvPty(obj);
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Unboxes the long registered with alias FID; a missing or non-long value
                    // throws during unboxing, as with the other Id getters.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// The static constructor runs before first use of the type, so IdProperty is assigned
            /// before any getter call.
            /// </summary>
            static BD_InvPty()
            {
                // Registers Id with alias FID and with true passed to SimplePropertyAttribute.
                IdProperty = SAL_RETURNNOTICE.BD_InvPtyType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FID"});
            }

        }
        #endregion

        #region BD_LOTMASTER

        /// <summary>
        ///<para>BD_LOTMASTER</para>
        /// </summary>
        public class BD_LOTMASTER : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>Id</para>
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            ///<para>初始化BD_LOTMASTER</para>
            /// </summary>
            public BD_LOTMASTER(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_LOTMASTER对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_LOTMASTER(DynamicObject obj)
            {
                // Null stays null; otherwise a new BD_LOTMASTER wraps the object on each
                // conversion.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_LOTMASTER(obj);
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Unboxes the long registered with alias FLOTID.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            static BD_LOTMASTER()
            {
                // The alias FLOTID ties this Id to its stored column name; the registration name
                // stays "Id".
                IdProperty = SAL_RETURNNOTICE.BD_LOTMASTERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FLOTID"});
            }

        }
        #endregion

        #region BD_FLEXSITEMDETAILV

        /// <summary>
        ///<para>辅助属性</para>
        /// </summary>
        [Description("辅助属性")]
        public class BD_FLEXSITEMDETAILV : IdView
        {
            /// <summary>
            ///<para>初始化BD_FLEXSITEMDETAILV</para>
            /// </summary>
            public BD_FLEXSITEMDETAILV(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>初始化BD_FLEXSITEMDETAILV</para>
            /// </summary>
            public BD_FLEXSITEMDETAILV(IDynamicFormModel model, DynamicObject dataEntity):base(model, dataEntity)
            {
            }

            /// <summary>
            ///<para>提供BD_FLEXSITEMDETAILV对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_FLEXSITEMDETAILV(DynamicObject obj)
            {
                // The conversion uses the single-argument constructor; the constructor that takes
                // an IDynamicFormModel is reached only by calling it directly.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_FLEXSITEMDETAILV(obj);
            }

            /// <summary>
            ///<para>F10001</para>
            /// </summary>
            [Description("草稿单据号")]
            public SAL_RETURNNOTICE.BD_CUSTOMER F10001
            {
                get
                {
                    // The stored value is treated as a DynamicObject and then converted to
                    // BD_CUSTOMER, matching the BD_CUSTOMERType descriptor this property is
                    // registered with.
                    return (SAL_RETURNNOTICE.BD_CUSTOMER)(DynamicObject)F10001Property.GetValue(this.DataEntity);
                }
                set
                {
                    // Stores the wrapped DataEntity rather than the view object, and null clears
                    // the reference. F10001_Id is not touched here; it is a separate registered
                    // value with its own setter.
                    F10001Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity);
                }
            }

            /// <summary>
            ///<para>F10001_Id</para>
            /// </summary>
            [Description("草稿单据号Id")]
            public long F10001_Id
            {
                get
                {
                    // Unboxes the long stored with alias FF10001; like every long key, it throws
                    // if the stored value is not a boxed long.
                    return (long)F10001_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Boxes the long into the DynamicObject. Writing a key here leaves F10001
                    // unchanged, just as the F10001 setter leaves this key unchanged.
                    F10001_IdProperty.SetValue(this.DataEntity, value);
                }
            }

            /// <summary>
            ///<para>F10001</para>
            /// </summary>
            public static readonly DynamicProperty F10001Property;

            /// <summary>
            ///<para>F10001_Id</para>
            /// </summary>
            public static readonly DynamicProperty F10001_IdProperty;

            /// <summary>
            ///<para>OPCODE</para>
            /// </summary>
            [Description("OPCODE")]
            public string OPCODE
            {
                get
                {
                    // Returns the string stored with alias FOPCODE; null passes through the cast
                    // as null.
                    return (string)OPCODEProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes the given string as is, null included.
                    OPCODEProperty.SetValue(this.DataEntity, value);
                }
            }

            /// <summary>
            ///<para>OPCODE</para>
            /// </summary>
            public static readonly DynamicProperty OPCODEProperty;

            /// <summary>
            /// Registers F10001, then F10001_Id, then OPCODE; all three are static readonly fields,
            /// so this constructor is where they get their values.
            /// </summary>
            static BD_FLEXSITEMDETAILV()
            {
                // F10001 is a complex property whose value type is the customer descriptor, which
                // is why its getter converts to BD_CUSTOMER.
                F10001Property = SAL_RETURNNOTICE.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10001", SAL_RETURNNOTICE.BD_CUSTOMERType, false, new DbIgnoreAttribute());
                // The key is registered as long with alias FF10001, matching the long cast and the
                // boxed long in the F10001_Id accessors.
                F10001_IdProperty = SAL_RETURNNOTICE.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10001_Id", typeof(long), null, false, new SimplePropertyAttribute()
                { Alias="FF10001"});
                // OPCODE is a plain string field with alias FOPCODE and no paired complex
                // property.
                OPCODEProperty = SAL_RETURNNOTICE.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute()
                { Alias="FOPCODE"});
            }

        }
        #endregion

        #region BD_MATERIALCATEGORY

        /// <summary>
        ///<para>BD_MATERIALCATEGORY</para>
        /// </summary>
        public class BD_MATERIALCATEGORY : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>Id</para>
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            ///<para>初始化BD_MATERIALCATEGORY</para>
            /// </summary>
            public BD_MATERIALCATEGORY(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_MATERIALCATEGORY对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_MATERIALCATEGORY(DynamicObject obj)
            {
                // Null stays null; otherwise a new BD_MATERIALCATEGORY wraps the object on each
                // conversion.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_MATERIALCATEGORY(obj);
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Unboxes the long registered with alias FCATEGORYID.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            static BD_MATERIALCATEGORY()
            {
                // Registers Id with alias FCATEGORYID and with true passed to
                // SimplePropertyAttribute, like the other Id registrations.
                IdProperty = SAL_RETURNNOTICE.BD_MATERIALCATEGORYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FCATEGORYID"});
            }

        }
        #endregion

        #region BD_MATERIAL

        /// <summary>
        ///<para>BD_MATERIAL</para>
        /// </summary>
        public class BD_MATERIAL : NameNumberMasterIdView
        {
            /// <summary>
            ///<para>Id</para>
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            ///<para>初始化BD_MATERIAL</para>
            /// </summary>
            public BD_MATERIAL(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_MATERIAL对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_MATERIAL(DynamicObject obj)
            {
                // Null stays null; otherwise a new BD_MATERIAL wraps the object on each
                // conversion.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_MATERIAL(obj);
            }

            /// <summary>
            ///<para>Id</para>
            /// </summary>
            [Description("Id")]
            public long Id
            {
                get
                {
                    // Unboxes the long registered with alias FMATERIALID; a non-long stored value
                    // throws InvalidCastException.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            static BD_MATERIAL()
            {
                // Registers Id with alias FMATERIALID; the static constructor runs before the
                // getter's first call, so the field is already set when it is read.
                IdProperty = SAL_RETURNNOTICE.BD_MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                { Alias="FMATERIALID"});
            }

        }
        #endregion

        #region BD_MaterialPlanEntry

        /// <summary>
        ///<para>计划跟踪号</para>
        /// </summary>
        [Description("计划跟踪号")]
        public partial class BD_MaterialPlanEntry : IdView
        {
            /// <summary>
            ///<para>PlanBOMId</para>
            /// </summary>
            public static readonly DynamicProperty PlanBOMIdProperty;

            /// <summary>
            ///<para>PlanBOMId_Id</para>
            /// </summary>
            public static readonly DynamicProperty PlanBOMId_IdProperty;

            /// <summary>
            ///<para>初始化BD_MaterialPlanEntry</para>
            /// </summary>
            public BD_MaterialPlanEntry(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            ///<para>提供BD_MaterialPlanEntry对象到行标识的隐式转换</para>
            /// </summary>
            public static implicit operator SAL_RETURNNOTICE.BD_MaterialPlanEntry(DynamicObject obj)
            {
                // Null stays null; otherwise a new BD_MaterialPlanEntry wraps the object.
                // PlanBOMIdProperty and PlanBOMId_IdProperty are static readonly, so only a static
                // constructor or initializer of this class can assign them.
                return obj == null ? null : new SAL_RETURNNOTICE.BD_MaterialPlanEntry(obj);
            }

        }
        #endregion

        #endregion

    }
}
