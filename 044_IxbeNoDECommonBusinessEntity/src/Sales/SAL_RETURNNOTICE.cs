/*
 * Wraps one DynamicObject record of a sales return notice in a typed view built on IdView, so
 * callers read and write its header fields through properties instead of raw property lookups.
 * Each getter reads its value through a static DynamicProperty handle applied to DataEntity and
 * casts the result. Each setter passes the handle, a field key string, DataEntity and the new
 * value to the inherited SetValue. Each referenced record appears twice: as a get-only view object
 * and as a writable long id. The two child row collections are wrapped on first read and cached
 * for the life of the view.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// SAL_RETURNNOTICE(退货通知单)
    /// </summary>
    public partial class SAL_RETURNNOTICE : IdView
    {
        /// <summary>
        /// Static readonly type descriptor. Because it is readonly it can receive its value only
        /// during type initialization, and because it is static every instance of this view shares
        /// it.
        /// </summary>
        protected static readonly DynamicObjectType SAL_RETURNNOTICEType;

        /// <summary>
        /// Protected static type descriptors for the related base data and the entry rows. They are
        /// set once per type and can be reached from subclasses of this view.
        /// </summary>
        protected static readonly DynamicObjectType ASSISTANTDATAENTRYType;
        protected static readonly DynamicObjectType BD_CurrencyType;
        protected static readonly DynamicObjectType BD_CURRENCYType;
        protected static readonly DynamicObjectType BD_CUSTCONTACTType;
        protected static readonly DynamicObjectType BD_CUSTCONTACTIONType;
        protected static readonly DynamicObjectType BD_CUSTOMERType;
        protected static readonly DynamicObjectType BD_DepartmentType;
        protected static readonly DynamicObjectType BD_FLEXSITEMDETAILVType;
        protected static readonly DynamicObjectType BD_InvPtyType;
        protected static readonly DynamicObjectType BD_LOTMASTERType;
        protected static readonly DynamicObjectType BD_MATERIALType;
        protected static readonly DynamicObjectType BD_MATERIALCATEGORYType;
        protected static readonly DynamicObjectType BD_MaterialPlanEntryType;
        protected static readonly DynamicObjectType BD_OperatorGroupType;
        protected static readonly DynamicObjectType BD_RATETYPEType;
        protected static readonly DynamicObjectType BD_RecConditionType;
        protected static readonly DynamicObjectType BD_SAL_DiscountListType;
        protected static readonly DynamicObjectType BD_SAL_PriceListType;
        protected static readonly DynamicObjectType BD_SalerType;
        protected static readonly DynamicObjectType BD_SALESMANENTRYType;
        protected static readonly DynamicObjectType BD_SETTLETYPEType;
        protected static readonly DynamicObjectType BD_TAXMIXType;
        protected static readonly DynamicObjectType BD_TAXMIXENTRYType;
        protected static readonly DynamicObjectType BD_TaxRateType;
        protected static readonly DynamicObjectType BD_TAXTYPEType;
        protected static readonly DynamicObjectType BD_UNITType;
        protected static readonly DynamicObjectType BD_WHYENTRYType;
        protected static readonly DynamicObjectType BillHeadType;
        protected static readonly DynamicObjectType BOS_ASSISTANTDATA_SELECTType;
        protected static readonly DynamicObjectType ConditionType;
        protected static readonly DynamicObjectType DepartmentType;
        protected static readonly DynamicObjectType ENG_BOMType;
        protected static readonly DynamicObjectType FDiscount_DetailType;
        protected static readonly DynamicObjectType FEntity_LinkType;
        protected static readonly DynamicObjectType ItemType;
        protected static readonly DynamicObjectType MATERIALType;
        protected static readonly DynamicObjectType MaterialBaseType;
        protected static readonly DynamicObjectType MaterialInvPtyType;
        protected static readonly DynamicObjectType MaterialSaleType;
        protected static readonly DynamicObjectType MaterialStockType;
        protected static readonly DynamicObjectType OrganizationType;
        protected static readonly DynamicObjectType SAL_CUSTMATERIALType;
        protected static readonly DynamicObjectType SAL_DISCOUNTLISTType;
        protected static readonly DynamicObjectType SAL_PRICELISTType;
        protected static readonly DynamicObjectType SAL_RETURNNOTICEENTRYType;
        protected static readonly DynamicObjectType SAL_RETURNNOTICEENTRYTAXType;
        protected static readonly DynamicObjectType SAL_RETURNNOTICEFINType;
        protected static readonly DynamicObjectType UNITType;
        protected static readonly DynamicObjectType UNITCONVERTRATEType;
        protected static readonly DynamicObjectType UserType;
        protected static readonly DynamicObjectType V_BD_OPERATORGROUPType;
        protected static readonly DynamicObjectType V_BD_SALESMANType;
        protected static readonly DynamicObjectType V_BD_WAREHOUSEWORKERSType;
        /// <summary>
        /// Public static handles, one for each field, which the getters apply to DataEntity. Each
        /// reference field comes as a pair, such as ApproverIdProperty and ApproverId_IdProperty:
        /// the first yields the related record and the second yields its long id.
        /// </summary>
        public static readonly DynamicProperty ApproveDateProperty;
        public static readonly DynamicProperty ApproverIdProperty;
        public static readonly DynamicProperty ApproverId_IdProperty;
        public static readonly DynamicProperty BillNoProperty;
        public static readonly DynamicProperty CancelDateProperty;
        public static readonly DynamicProperty CancellerIdProperty;
        public static readonly DynamicProperty CancellerId_IdProperty;
        public static readonly DynamicProperty CancelStatusProperty;
        public static readonly DynamicProperty DateProperty;
        public static readonly DynamicProperty DescriptionProperty;
        public static readonly DynamicProperty DocumentStatusProperty;
        public static readonly DynamicProperty FBillTypeIDProperty;
        public static readonly DynamicProperty FCreateDateProperty;
        public static readonly DynamicProperty FCreatorIdProperty;
        public static readonly DynamicProperty FCreatorId_IdProperty;
        public static readonly DynamicProperty FModifyDateProperty;
        public static readonly DynamicProperty ModifierIdProperty;
        public static readonly DynamicProperty ModifierId_IdProperty;
        public static readonly DynamicProperty OwnerIdHeadProperty;
        public static readonly DynamicProperty OwnerIdHead_IdProperty;
        public static readonly DynamicProperty OwnerTypeIdHeadProperty;
        public static readonly DynamicProperty PayCusIdProperty;
        public static readonly DynamicProperty PayCusId_IdProperty;
        public static readonly DynamicProperty ReceiveCusIdProperty;
        public static readonly DynamicProperty ReceiveCusId_IdProperty;
        public static readonly DynamicProperty RetcustIdProperty;
        public static readonly DynamicProperty RetcustId_IdProperty;
        public static readonly DynamicProperty RetDeptIdProperty;
        public static readonly DynamicProperty RetDeptId_IdProperty;
        public static readonly DynamicProperty RetorgIdProperty;
        public static readonly DynamicProperty RetorgId_IdProperty;
        public static readonly DynamicProperty ReturnReasonProperty;
        /// <summary>
        /// Handle for the entry rows. The list getter casts its value on DataEntity to
        /// DynamicObjectCollection, so a null value passes the cast but a value of any other type
        /// throws.
        /// </summary>
        public static readonly DynamicProperty SAL_RETURNNOTICEENTRYListProperty;
        /// <summary>
        /// Cache for the wrapped entry rows. It stays null until SAL_RETURNNOTICEENTRYList is first
        /// read, and this class never resets it.
        /// </summary>
        private DynamicObjectViewCollection<SAL_RETURNNOTICEENTRY> _SAL_RETURNNOTICEENTRYList;
        /// <summary>
        /// Handle for the finance rows. The finance getter uses it the same way as the entry
        /// handle, but under the "SubHeadEntity" key.
        /// </summary>
        public static readonly DynamicProperty SAL_RETURNNOTICEFINListProperty;
        /// <summary>
        /// Cache for the finance rows wrapper. It is filled on the first read of
        /// SAL_RETURNNOTICEFINList and reused after that.
        /// </summary>
        private DynamicObjectViewCollection<SAL_RETURNNOTICEFIN> _SAL_RETURNNOTICEFINList;
        public static readonly DynamicProperty SaleGroupIdProperty;
        public static readonly DynamicProperty SaleGroupId_IdProperty;
        public static readonly DynamicProperty SaleOrgIdProperty;
        public static readonly DynamicProperty SaleOrgId_IdProperty;
        public static readonly DynamicProperty SalesManIdProperty;
        public static readonly DynamicProperty SalesManId_IdProperty;
        public static readonly DynamicProperty SettleCusIdProperty;
        public static readonly DynamicProperty SettleCusId_IdProperty;
        public static readonly DynamicProperty SledeptidProperty;
        public static readonly DynamicProperty Sledeptid_IdProperty;
        public static readonly DynamicProperty StockerGroupIdProperty;
        public static readonly DynamicProperty StockerGroupId_IdProperty;
        public static readonly DynamicProperty StockerIdProperty;
        public static readonly DynamicProperty StockerId_IdProperty;
        /// <summary>
        /// Wraps an existing record without passing a form model, so the collection getters hand on
        /// whatever Model the base class holds in that case.
        /// </summary>
        public SAL_RETURNNOTICE(DynamicObject obj) : base(obj)
        {
        }
        /// <summary>
        /// Used when the record belongs to a dynamic form model. The collection getters later pass
        /// Model to their wrappers together with an entity key.
        /// </summary>
        public SAL_RETURNNOTICE(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }
        /// <summary>
        /// Lets a DynamicObject be used wherever a SAL_RETURNNOTICE is expected, including through
        /// a cast such as (SAL_RETURNNOTICE)(DynamicObject)value. This is the same two-step pattern
        /// this class uses for its own reference properties.
        /// </summary>
        public static implicit operator SAL_RETURNNOTICE(DynamicObject obj)
        {
            // A null record converts to a null view rather than to a view over null. Any other
            // record gets a new wrapper on each conversion, so converting the same object twice
            // yields two instances, each with its own collection caches.
            return (obj != null) ? new SAL_RETURNNOTICE(obj) : null;
        }
        /// <summary>
        /// 审批日期
        /// </summary>
        public DateTime? ApproveDate
        {
            get
            {
                // Unboxing to DateTime? lets an empty field come back as null. A stored value of
                // any type other than DateTime throws InvalidCastException.
                return (DateTime?)ApproveDateProperty.GetValue(DataEntity);
            }
            set
            {
                // The setter hands SetValue both the handle and the field key, here
                // "FApproveDate". Every setter in this class follows this pattern with its own
                // key.
                SetValue(ApproveDateProperty, "FApproveDate", DataEntity, value);
            }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public User ApproverId
        {
            get
            {
                // GetValue returns object, so the value is first cast to DynamicObject and then
                // converted to User. This class offers no setter for the view; the writable side
                // is ApproverId_Id.
                return (User)(DynamicObject)ApproverIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 审核人
        /// </summary>

        public long ApproverId_Id
        {
            get
            {
                // The unboxing cast needs a boxed long. A stored 100001L returns 100001, but a
                // null or a boxed int throws, so read this only when the field holds a long.
                return (long)ApproverId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                // The id setter writes under a key without an id suffix, "FApproverId", rather
                // than under a separate id key. Every _Id setter here does the same with its own
                // key.
                SetValue(ApproverId_IdProperty, "FApproverId", DataEntity, value);
            }
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo
        {
            get
            {
                // A plain reference cast, so an empty bill number reads as null instead of
                // throwing.
                return (string)BillNoProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(BillNoProperty, "FBillNo", DataEntity, value);
            }
        }
        /// <summary>
        /// 作废日期
        /// </summary>
        public DateTime? CancelDate
        {
            get
            {
                // Uses the same nullable unboxing as ApproveDate, so an unset cancel date reads as
                // null.
                return (DateTime?)CancelDateProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(CancelDateProperty, "FCancelDate", DataEntity, value);
            }
        }
        /// <summary>
        /// 作废人
        /// </summary>
        public User CancellerId
        {
            get
            {
                // Read-only view of the cancelling user, converted through DynamicObject in the
                // same way as ApproverId.
                return (User)(DynamicObject)CancellerIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 作废人
        /// </summary>

        public long CancellerId_Id
        {
            get
            {
                return (long)CancellerId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(CancellerId_IdProperty, "FCancellerId", DataEntity, value);
            }
        }
        /// <summary>
        /// 作废状态
        /// </summary>
        public string CancelStatus
        {
            get
            {
                // The status text is returned exactly as stored. This class does not check or map
                // its values, and the setter passes any string, including null, straight to
                // SetValue.
                return (string)CancelStatusProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(CancelStatusProperty, "FCancelStatus", DataEntity, value);
            }
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return (DateTime?)DateProperty.GetValue(DataEntity);
            }
            set
            {
                // Assigning null hands SetValue a null DateTime?, which is how this class writes
                // an empty date.
                SetValue(DateProperty, "FDate", DataEntity, value);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Description
        {
            get
            {
                return (string)DescriptionProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(DescriptionProperty, "FDescription", DataEntity, value);
            }
        }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string DocumentStatus
        {
            get
            {
                // Like CancelStatus, the document status comes back as the raw stored string, so
                // any comparison against status codes is left to the caller.
                return (string)DocumentStatusProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(DocumentStatusProperty, "FDocumentStatus", DataEntity, value);
            }
        }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string FBillTypeID
        {
            get
            {
                // The bill type is typed as a plain string, with no view object and no _Id pair,
                // so it is read and written directly.
                return (string)FBillTypeIDProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(FBillTypeIDProperty, "FBillTypeID", DataEntity, value);
            }
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? FCreateDate
        {
            get
            {
                return (DateTime?)FCreateDateProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(FCreateDateProperty, "FCreateDate", DataEntity, value);
            }
        }
        /// <summary>
        /// 创建人
        /// </summary>
        public User FCreatorId
        {
            get
            {
                // Creator view, get-only like the other user references. The matching writable id
                // is FCreatorId_Id.
                return (User)(DynamicObject)FCreatorIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 创建人
        /// </summary>

        public long FCreatorId_Id
        {
            get
            {
                return (long)FCreatorId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(FCreatorId_IdProperty, "FCreatorId", DataEntity, value);
            }
        }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? FModifyDate
        {
            get
            {
                return (DateTime?)FModifyDateProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(FModifyDateProperty, "FModifyDate", DataEntity, value);
            }
        }
        /// <summary>
        /// 修改人
        /// </summary>
        public User ModifierId
        {
            get
            {
                return (User)(DynamicObject)ModifierIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 修改人
        /// </summary>

        public long ModifierId_Id
        {
            get
            {
                return (long)ModifierId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(ModifierId_IdProperty, "FModifierId", DataEntity, value);
            }
        }
        /// <summary>
        /// 所有者组织
        /// </summary>
        public Item OwnerIdHead
        {
            get
            {
                // The owner is converted to Item, while OwnerTypeIdHead holds the owner's type as
                // a separate string field with its own setter.
                return (Item)(DynamicObject)OwnerIdHeadProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 所有者组织
        /// </summary>

        public long OwnerIdHead_Id
        {
            get
            {
                // Unboxes directly to long, so the owner id has the same precondition as every
                // other id getter: the stored value must be a boxed long.
                return (long)OwnerIdHead_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(OwnerIdHead_IdProperty, "FOwnerIdHead", DataEntity, value);
            }
        }
        /// <summary>
        /// 所有者组织类型
        /// </summary>
        public string OwnerTypeIdHead
        {
            get
            {
                return (string)OwnerTypeIdHeadProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(OwnerTypeIdHeadProperty, "FOwnerTypeIdHead", DataEntity, value);
            }
        }
        /// <summary>
        /// 付款客户
        /// </summary>
        public BD_CUSTCONTACTION PayCusId
        {
            get
            {
                // The paying, receiving and settling customers all use the BD_CUSTCONTACTION view.
                // The returning customer instead uses BD_CUSTOMER.
                return (BD_CUSTCONTACTION)(DynamicObject)PayCusIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 付款客户
        /// </summary>

        public long PayCusId_Id
        {
            get
            {
                return (long)PayCusId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(PayCusId_IdProperty, "FPayCusId", DataEntity, value);
            }
        }
        /// <summary>
        /// 收货客户
        /// </summary>
        public BD_CUSTCONTACTION ReceiveCusId
        {
            get
            {
                return (BD_CUSTCONTACTION)(DynamicObject)ReceiveCusIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 收货客户
        /// </summary>

        public long ReceiveCusId_Id
        {
            get
            {
                return (long)ReceiveCusId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(ReceiveCusId_IdProperty, "FReceiveCusId", DataEntity, value);
            }
        }
        /// <summary>
        /// 退货客户
        /// </summary>
        public BD_CUSTOMER RetcustId
        {
            get
            {
                // RetcustId converts to BD_CUSTOMER. Its pair, RetcustId_Id, follows the same long
                // unboxing rule as the other ids.
                return (BD_CUSTOMER)(DynamicObject)RetcustIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 退货客户
        /// </summary>

        public long RetcustId_Id
        {
            get
            {
                return (long)RetcustId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(RetcustId_IdProperty, "FRetcustId", DataEntity, value);
            }
        }
        /// <summary>
        /// 退货部门
        /// </summary>
        public Department RetDeptId
        {
            get
            {
                // RetDeptId and Sledeptid both convert to Department, but they are separate fields
                // with separate handles and ids.
                return (Department)(DynamicObject)RetDeptIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 退货部门
        /// </summary>

        public long RetDeptId_Id
        {
            get
            {
                return (long)RetDeptId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(RetDeptId_IdProperty, "FRetDeptId", DataEntity, value);
            }
        }
        /// <summary>
        /// 退货组织
        /// </summary>
        public Organization RetorgId
        {
            get
            {
                // RetorgId and SaleOrgId both convert to Organization and read from different
                // handles, so the return side and the sales side can hold different organizations.
                return (Organization)(DynamicObject)RetorgIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 退货组织
        /// </summary>

        public long RetorgId_Id
        {
            get
            {
                return (long)RetorgId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(RetorgId_IdProperty, "FRetorgId", DataEntity, value);
            }
        }
        /// <summary>
        /// 退货原因
        /// </summary>
        public string ReturnReason
        {
            get
            {
                return (string)ReturnReasonProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(ReturnReasonProperty, "FReturnReason", DataEntity, value);
            }
        }
        /// <summary>
        /// 退回单明细
        /// </summary>
        public DynamicObjectViewCollection<SAL_RETURNNOTICEENTRY> SAL_RETURNNOTICEENTRYList
        {
            get
            {
                // The first read builds the wrapper from Model, the entity key "FEntity" and the
                // row collection held on DataEntity. The ?? operator stops later reads from
                // rebuilding it, so all callers of this instance share one wrapper.
                _SAL_RETURNNOTICEENTRYList = _SAL_RETURNNOTICEENTRYList ?? new DynamicObjectViewCollection4Model<SAL_RETURNNOTICEENTRY>(Model, "FEntity", (DynamicObjectCollection)SAL_RETURNNOTICEENTRYListProperty.GetValue(DataEntity));
                // Returns the cached wrapper. For example, reading the list twice gives the same
                // object both times, and only the first read touched DataEntity.
                return _SAL_RETURNNOTICEENTRYList;
            }
        }
        /// <summary>
        /// 财务信息
        /// </summary>
        public DynamicObjectViewCollection<SAL_RETURNNOTICEFIN> SAL_RETURNNOTICEFINList
        {
            get
            {
                // Applies the same lazy pattern to the finance rows under "SubHeadEntity". The two
                // wrappers are cached independently, so reading one does not build the other.
                _SAL_RETURNNOTICEFINList = _SAL_RETURNNOTICEFINList ?? new DynamicObjectViewCollection4Model<SAL_RETURNNOTICEFIN>(Model, "SubHeadEntity", (DynamicObjectCollection)SAL_RETURNNOTICEFINListProperty.GetValue(DataEntity));
                return _SAL_RETURNNOTICEFINList;
            }
        }
        /// <summary>
        /// 销售组
        /// </summary>
        public V_BD_OPERATORGROUP SaleGroupId
        {
            get
            {
                // SaleGroupId and StockerGroupId both use V_BD_OPERATORGROUP. They differ only by
                // their handles and by the keys "FSaleGroupId" and "FStockerGroupId".
                return (V_BD_OPERATORGROUP)(DynamicObject)SaleGroupIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 销售组
        /// </summary>

        public long SaleGroupId_Id
        {
            get
            {
                return (long)SaleGroupId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(SaleGroupId_IdProperty, "FSaleGroupId", DataEntity, value);
            }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public Organization SaleOrgId
        {
            get
            {
                return (Organization)(DynamicObject)SaleOrgIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 销售组织
        /// </summary>

        public long SaleOrgId_Id
        {
            get
            {
                return (long)SaleOrgId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(SaleOrgId_IdProperty, "FSaleOrgId", DataEntity, value);
            }
        }
        /// <summary>
        /// 销售员
        /// </summary>
        public V_BD_SALESMAN SalesManId
        {
            get
            {
                // SalesManId converts to V_BD_SALESMAN, while StockerId converts to
                // V_BD_WAREHOUSEWORKERS, so the salesman and the stock keeper are read through
                // different view types.
                return (V_BD_SALESMAN)(DynamicObject)SalesManIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 销售员
        /// </summary>

        public long SalesManId_Id
        {
            get
            {
                return (long)SalesManId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(SalesManId_IdProperty, "FSalesManId", DataEntity, value);
            }
        }
        /// <summary>
        /// 结算客户
        /// </summary>
        public BD_CUSTCONTACTION SettleCusId
        {
            get
            {
                return (BD_CUSTCONTACTION)(DynamicObject)SettleCusIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 结算客户
        /// </summary>

        public long SettleCusId_Id
        {
            get
            {
                return (long)SettleCusId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(SettleCusId_IdProperty, "FSettleCusId", DataEntity, value);
            }
        }
        /// <summary>
        /// 销售部门
        /// </summary>
        public Department Sledeptid
        {
            get
            {
                return (Department)(DynamicObject)SledeptidProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 销售部门
        /// </summary>

        public long Sledeptid_Id
        {
            get
            {
                return (long)Sledeptid_IdProperty.GetValue(DataEntity);
            }
            set
            {
                // The key passed here is "FSaledeptid", which is spelled differently from the
                // property name Sledeptid. When tracing this field, search for the key rather than
                // the property name.
                SetValue(Sledeptid_IdProperty, "FSaledeptid", DataEntity, value);
            }
        }
        /// <summary>
        /// 仓管组
        /// </summary>
        public V_BD_OPERATORGROUP StockerGroupId
        {
            get
            {
                return (V_BD_OPERATORGROUP)(DynamicObject)StockerGroupIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 仓管组
        /// </summary>

        public long StockerGroupId_Id
        {
            get
            {
                return (long)StockerGroupId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(StockerGroupId_IdProperty, "FStockerGroupId", DataEntity, value);
            }
        }
        /// <summary>
        /// 仓管员
        /// </summary>
        public V_BD_WAREHOUSEWORKERS StockerId
        {
            get
            {
                // Read-only view of the stock keeper, converted through DynamicObject like the
                // other references. It is written only through StockerId_Id.
                return (V_BD_WAREHOUSEWORKERS)(DynamicObject)StockerIdProperty.GetValue(DataEntity);
            }
        }
        /// <summary>
        /// 仓管员
        /// </summary>

        public long StockerId_Id
        {
            get
            {
                // Like every id getter here, this unboxes straight to long, so a null or a boxed
                // value of another numeric type throws instead of returning zero.
                return (long)StockerId_IdProperty.GetValue(DataEntity);
            }
            set
            {
                SetValue(StockerId_IdProperty, "FStockerId", DataEntity, value);
            }
        }
    }
}
