/*
 * Typed views over Kingdee BOS DynamicObject data for the customer records that an outbound sales
 * stock bill refers to: a customer contact, a customer delivery location and the customer itself,
 * each nested in SAL_OUTSTOCK. Each view wraps the one DynamicObject passed to its constructor and
 * reads fields through static DynamicProperty descriptors, so those descriptors are registered
 * first, by a static constructor or a field initializer, before any getter can use them. Reference
 * fields come in pairs: a complex property that yields the linked record as its own view, and a
 * long _Id property mapped to the database column named in its alias. The customer's child entry
 * lists are wrapped on first access and then cached on the view instance.
 */
using System.Runtime.ConstrainedExecution;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.DynamicForm;


namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_OUTSTOCK : IdView
    {
        /// <summary>
        /// 客户-联系人
        /// </summary>
        public partial class BD_CUSTCONTACTION : IdView
        {
            /// <summary>
            /// Runs once, before BD_CUSTCONTACTION's statics are first used, and fills every
            /// descriptor field of this view on BD_CUSTCONTACTIONType; getters that read these
            /// fields rely on the runtime having run it first.
            /// </summary>
            static BD_CUSTCONTACTION()
            {
                // Each simple string property pairs a property name with the column alias in
                // SimplePropertyAttribute, so ADDRESS is read from FADDRESS, with null passed as
                // the default value.
                ADDRESSProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("ADDRESS", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FADDRESS", });
                ContactProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("Contact", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FCONTACT", });
                // Name and Number follow the same form as ADDRESS and Contact; a new text field is
                // added by one more registration with its own alias.
                NameProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FNAME", });
                NumberProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("Number", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FNUMBER", });
                // 收款条件
                RECCONDITIONIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty("RECCONDITIONID", BD_RecConditionType, false, new DbIgnoreAttribute());
                // The RECCONDITIONID complex property above carries DbIgnoreAttribute and has no
                // alias, so this long key, aliased to FRECCONDITIONID, is the part tied to a
                // column; the pair follows the naming pattern of name and name_Id.
                RECCONDITIONID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FRECCONDITIONID", });
                // 销售部门
                SALDEPTIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty("SALDEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());
                // Same pairing for the sales department: the complex SALDEPTID is described by
                // BD_DepartmentType, and the key is a long read from FSALDEPTID.
                SALDEPTID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALDEPTID", });
                // 销售小组
                SALGROUPIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty("SALGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
                // Sales group pair; the complex side uses BD_OperatorGroupType and the key comes
                // from FSALGROUPID.
                SALGROUPID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALGROUPID", });
                // 销售员
                SELLERProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty("SELLER", BD_SalerType, false, new DbIgnoreAttribute());
                // Seller pair; the linked record is described by BD_SalerType and its long key is
                // aliased to FSELLER.
                SELLER_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSELLER", });
                // 结算币别
                SETTLECURRIDProperty = BD_CUSTCONTACTIONType.RegisterComplexProperty("SETTLECURRID", BD_CurrencyType, false, new DbIgnoreAttribute());
                // Settlement currency is the last registered pair, described by BD_CurrencyType
                // with its key in FSETTLECURRID.
                SETTLECURRID_IdProperty = BD_CUSTCONTACTIONType.RegisterSimpleProperty("SETTLECURRID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSETTLECURRID", });
            }
        }

        /// <summary>
        /// _BD_CUSTLOCATION
        /// 客户-发货地址
        /// </summary>
        public class BD_CUSTLOCATION : IdView
        {
            /// <summary>
            /// CONTACT
            /// FCONTACT
            /// </summary>
            public static readonly DynamicProperty CONTACTProperty = BD_CUSTLOCATIONType.RegisterSimpleProperty("CONTACT", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FCONTACT", });
            /// <summary>
            /// Hands the DynamicObject to the IdView base; CONTACT later reads from it through
            /// DataEntity, so the wrapper reflects that object's current value on each read.
            /// </summary>
            public BD_CUSTLOCATION(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Lets a DynamicObject be cast or assigned straight to BD_CUSTLOCATION; a null object
            /// gives a null view instead of a wrapper around null, so callers check the result for
            /// null.
            /// </summary>
            public static implicit operator BD_CUSTLOCATION(DynamicObject obj) => obj != null ? new BD_CUSTLOCATION(obj) : null;
            /// <summary>
            /// CONTACT
            /// <para/>
            /// FCONTACT:联系人
            /// </summary>
            public string CONTACT => (string)CONTACTProperty.GetValue(DataEntity);
        }

        /// <summary>
        /// _BD_CUSTOMER
        /// 客户
        /// </summary>
        public partial class BD_CUSTOMER : NameNumberMasterIdView
        {
            /// <summary>
            /// Descriptor fields for the customer view; as static readonly fields with no
            /// initializer, each can be set only by a static constructor of BD_CUSTOMER, and every
            /// getter below reads through one of them.
            /// </summary>
            public static readonly DynamicProperty CustTypeIdProperty;
            /// <summary>
            /// CustTypeId_Id is read as a string, not a long like most _Id keys here; TaxType_Id is
            /// the other string key.
            /// </summary>
            public static readonly DynamicProperty CustTypeId_IdProperty;
            public static readonly DynamicProperty TELProperty;
            /// <summary>
            /// Backs Id, the customer's internal key, which the getter unboxes as a long.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            /// <summary>
            /// Trading currency pair: TRADINGCURRID yields a BD_Currency view, TRADINGCURRID_Id the
            /// long key.
            /// </summary>
            public static readonly DynamicProperty TRADINGCURRIDProperty;
            public static readonly DynamicProperty TRADINGCURRID_IdProperty;
            public static readonly DynamicProperty SETTLETYPEIDProperty;
            public static readonly DynamicProperty SETTLETYPEID_IdProperty;
            public static readonly DynamicProperty TaxTypeProperty;
            public static readonly DynamicProperty TaxType_IdProperty;
            /// <summary>
            /// The discount and price list pairs resolve their records by casting the value first
            /// to DynamicObject and then to BD_SAL_DiscountList or BD_SAL_PriceList.
            /// </summary>
            public static readonly DynamicProperty DISCOUNTLISTIDProperty;
            public static readonly DynamicProperty DISCOUNTLISTID_IdProperty;
            public static readonly DynamicProperty PRICELISTIDProperty;
            public static readonly DynamicProperty PRICELISTID_IdProperty;
            public static readonly DynamicProperty RECCONDITIONIDProperty;
            /// <summary>
            /// The long _Id getters unbox the stored value with (long); a null or a value of
            /// another type there throws rather than giving 0.
            /// </summary>
            public static readonly DynamicProperty RECCONDITIONID_IdProperty;
            public static readonly DynamicProperty SALDEPTIDProperty;
            public static readonly DynamicProperty SALDEPTID_IdProperty;
            public static readonly DynamicProperty SALGROUPIDProperty;
            public static readonly DynamicProperty SALGROUPID_IdProperty;
            public static readonly DynamicProperty SELLERProperty;
            public static readonly DynamicProperty SELLER_IdProperty;
            /// <summary>
            /// Describes the delivery-location entry collection; its getter casts the value to
            /// DynamicObjectCollection, so the property holds a collection of entry rows.
            /// </summary>
            public static readonly DynamicProperty BD_CUSTLOCATIONListProperty;
            /// <summary>
            /// Null until BD_CUSTLOCATIONList is first read, then reused, so the view wrapper is
            /// built once per BD_CUSTOMER instance and stays bound to the collection object fetched
            /// that first time.
            /// </summary>
            private DynamicObjectViewCollection<BD_CUSTLOCATION> _BD_CUSTLOCATIONList;
            public static readonly DynamicProperty BD_CUSTCONTACTListProperty;
            /// <summary>
            /// Separate lazy cache for the contact list; the two caches are independent, so reading
            /// one list does not build the other.
            /// </summary>
            private DynamicObjectViewCollection<BD_CUSTCONTACT> _BD_CUSTCONTACTList;
            /// <summary>
            /// Wraps one customer DynamicObject; since the list caches live on the instance, two
            /// views over the same object each build their own list wrappers.
            /// </summary>
            public BD_CUSTOMER(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// A null DynamicObject converts to null, so a reference getter that casts to
            /// DynamicObject and then to BD_CUSTOMER returns null when the link is empty.
            /// </summary>
            public static implicit operator BD_CUSTOMER(DynamicObject obj) => obj != null ? new BD_CUSTOMER(obj) : null;
            /// <summary>
            /// BD_CUSTCONTACTList
            /// <para/>
            /// 联系人信息
            /// </summary>
            public DynamicObjectViewCollection<BD_CUSTCONTACT> BD_CUSTCONTACTList => _BD_CUSTCONTACTList ?? (_BD_CUSTCONTACTList = new DynamicObjectViewCollection<BD_CUSTCONTACT>((DynamicObjectCollection)BD_CUSTCONTACTListProperty.GetValue(DataEntity)));
            /// <summary>
            /// BD_CUSTLOCATIONList
            /// <para/>
            /// 发货地址
            /// </summary>
            public DynamicObjectViewCollection<BD_CUSTLOCATION> BD_CUSTLOCATIONList => _BD_CUSTLOCATIONList ?? (_BD_CUSTLOCATIONList = new DynamicObjectViewCollection<BD_CUSTLOCATION>((DynamicObjectCollection)BD_CUSTLOCATIONListProperty.GetValue(DataEntity)));
            /// <summary>
            /// CustTypeId
            /// <para/>
            /// 客户分类
            /// </summary>
            public BOS_ASSISTANTDATA_SELECT CustTypeId => (BOS_ASSISTANTDATA_SELECT)(DynamicObject)CustTypeIdProperty.GetValue(DataEntity);
            /// <summary>
            /// CustTypeId_Id
            /// <para/>
            /// 客户分类
            /// </summary>
            public string CustTypeId_Id => (string)CustTypeId_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// DISCOUNTLISTID
            /// <para/>
            /// 折扣表
            /// </summary>
            public BD_SAL_DiscountList DISCOUNTLISTID => (BD_SAL_DiscountList)(DynamicObject)DISCOUNTLISTIDProperty.GetValue(DataEntity);
            /// <summary>
            /// DISCOUNTLISTID_Id
            /// <para/>
            /// 折扣表
            /// </summary>
            public long DISCOUNTLISTID_Id => (long)DISCOUNTLISTID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// Id
            /// <para/>
            /// 客户内码
            /// </summary>
            public long Id => (long)IdProperty.GetValue(DataEntity);
            /// <summary>
            /// PRICELISTID
            /// <para/>
            /// 价格表
            /// </summary>
            public BD_SAL_PriceList PRICELISTID => (BD_SAL_PriceList)(DynamicObject)PRICELISTIDProperty.GetValue(DataEntity);
            /// <summary>
            /// PRICELISTID_Id
            /// <para/>
            /// 价格表
            /// </summary>
            public long PRICELISTID_Id => (long)PRICELISTID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// RECCONDITIONID
            /// <para/>
            /// 收款条件
            /// </summary>
            public BD_RecCondition RECCONDITIONID => (BD_RecCondition)(DynamicObject)RECCONDITIONIDProperty.GetValue(DataEntity);
            /// <summary>
            /// RECCONDITIONID_Id
            /// <para/>
            /// 收款条件
            /// </summary>
            public long RECCONDITIONID_Id => (long)RECCONDITIONID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// SALDEPTID
            /// <para/>
            /// 销售部门
            /// </summary>
            public BD_Department SALDEPTID => (BD_Department)(DynamicObject)SALDEPTIDProperty.GetValue(DataEntity);
            /// <summary>
            /// SALDEPTID_Id
            /// <para/>
            /// 销售部门
            /// </summary>
            public long SALDEPTID_Id => (long)SALDEPTID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// SALGROUPID
            /// <para/>
            /// 销售小组
            /// </summary>
            public BD_OperatorGroup SALGROUPID => (BD_OperatorGroup)(DynamicObject)SALGROUPIDProperty.GetValue(DataEntity);
            /// <summary>
            /// SALGROUPID_Id
            /// <para/>
            /// 销售小组
            /// </summary>
            public long SALGROUPID_Id => (long)SALGROUPID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// SELLER
            /// <para/>
            /// 销售员
            /// </summary>
            public BD_Saler SELLER => (BD_Saler)(DynamicObject)SELLERProperty.GetValue(DataEntity);
            /// <summary>
            /// SELLER_Id
            /// <para/>
            /// 销售员
            /// </summary>
            public long SELLER_Id => (long)SELLER_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// SETTLETYPEID
            /// <para/>
            /// 结算方式
            /// </summary>
            public BD_SETTLETYPE SETTLETYPEID => (BD_SETTLETYPE)(DynamicObject)SETTLETYPEIDProperty.GetValue(DataEntity);
            /// <summary>
            /// SETTLETYPEID_Id
            /// <para/>
            /// 结算方式
            /// </summary>
            public long SETTLETYPEID_Id => (long)SETTLETYPEID_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// TaxType
            /// </summary>
            public BOS_ASSISTANTDATA_SELECT TaxType => (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxTypeProperty.GetValue(DataEntity);
            /// <summary>
            /// TaxType_Id
            /// </summary>
            public string TaxType_Id => (string)TaxType_IdProperty.GetValue(DataEntity);
            /// <summary>
            /// TEL
            /// <para/>
            /// 固定电话
            /// </summary>
            public string TEL => (string)TELProperty.GetValue(DataEntity);
            /// <summary>
            /// TRADINGCURRID
            /// <para/>
            /// 币别
            /// </summary>
            public BD_Currency TRADINGCURRID => (BD_Currency)(DynamicObject)TRADINGCURRIDProperty.GetValue(DataEntity);
            /// <summary>
            /// TRADINGCURRID_Id
            /// <para/>
            /// 币别
            /// </summary>
            public long TRADINGCURRID_Id => (long)TRADINGCURRID_IdProperty.GetValue(DataEntity);
        }
    }
}
