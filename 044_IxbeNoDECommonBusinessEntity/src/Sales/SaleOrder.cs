using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    // 销售订单
    public partial class SaleOrder : IdView
    {
#if LEFT_OUT_DUPLICATE // declared again, with their initializers, in SaleOrder.TypesAndHeadPropertyFields.cs
        /// <summary>
        /// Being static readonly, these type descriptors can only be assigned in a static
        /// initializer or static constructor of this type. Instance code reads them but never
        /// changes them.
        /// </summary>
        protected static readonly DynamicObjectType SaleOrderType;

        protected static readonly DynamicObjectType ASSISTANTDATAENTRYType;

        protected static readonly DynamicObjectType BD_CurrencyType;

        protected static readonly DynamicObjectType BD_CURRENCYType;

        protected static readonly DynamicObjectType BD_CUSTCONTACTType;

        protected static readonly DynamicObjectType BD_CUSTCONTACTIONType;

        protected static readonly DynamicObjectType BD_CUSTOMERType;

        protected static readonly DynamicObjectType BD_DepartmentType;

        protected static readonly DynamicObjectType BD_FLEXSITEMDETAILVType;

        protected static readonly DynamicObjectType BD_LOTMASTERType;

        protected static readonly DynamicObjectType BD_MATERIALType;

        protected static readonly DynamicObjectType BD_MATERIALCATEGORYType;

        protected static readonly DynamicObjectType BD_MaterialPlanEntryType;

        protected static readonly DynamicObjectType BD_OperatorGroupType;

        protected static readonly DynamicObjectType BD_RATETYPEType;

        protected static readonly DynamicObjectType BD_RecConditionType;

        protected static readonly DynamicObjectType BD_SAL_DiscountListType;

        protected static readonly DynamicObjectType BD_SAL_PriceListType;

        protected static readonly DynamicObjectType BD_SALCLAUSEType;

        protected static readonly DynamicObjectType BD_SalerType;

        protected static readonly DynamicObjectType BD_SALESMANENTRYType;

        protected static readonly DynamicObjectType BD_SETTLETYPEType;

        protected static readonly DynamicObjectType BD_StockType;

        protected static readonly DynamicObjectType BD_STOCKType;

        protected static readonly DynamicObjectType BD_TAXMIXType;

        protected static readonly DynamicObjectType BD_TAXMIXENTRYType;

        protected static readonly DynamicObjectType BD_TaxRateType;

        protected static readonly DynamicObjectType BD_TAXTYPEType;

        protected static readonly DynamicObjectType BD_UNITType;

        protected static readonly DynamicObjectType BillHeadType;

        protected static readonly DynamicObjectType BOS_ASSISTANTDATA_SELECTType;

        protected static readonly DynamicObjectType ConditionType;

        protected static readonly DynamicObjectType DepartmentType;

        protected static readonly DynamicObjectType ENG_BOMType;

        protected static readonly DynamicObjectType FDiscount_DetailType;

        protected static readonly DynamicObjectType FSaleOrderEntry_LinkType;

        protected static readonly DynamicObjectType ItemType;

        protected static readonly DynamicObjectType MATERIALType;

        protected static readonly DynamicObjectType MaterialBaseType;

        protected static readonly DynamicObjectType MaterialPurchaseType;

        protected static readonly DynamicObjectType MaterialSaleType;

        protected static readonly DynamicObjectType MaterialStockType;

        protected static readonly DynamicObjectType ObjectTypeType;

        protected static readonly DynamicObjectType OrderEntryPlanType;

        protected static readonly DynamicObjectType OrganizationType;

        protected static readonly DynamicObjectType RecBillEntryType;

        protected static readonly DynamicObjectType SAL_CUSTMATERIALType;

        protected static readonly DynamicObjectType SAL_DISCOUNTLISTType;

        protected static readonly DynamicObjectType SAL_ORDERENTRYTAXType;

        protected static readonly DynamicObjectType SAL_PRICELISTType;

        protected static readonly DynamicObjectType SaleOrderClauseType;

        protected static readonly DynamicObjectType SaleOrderEntryType;

        protected static readonly DynamicObjectType SaleOrderFinanceType;

        protected static readonly DynamicObjectType UNITType;

        protected static readonly DynamicObjectType UNITCONVERTRATEType;

        protected static readonly DynamicObjectType UserType;

        protected static readonly DynamicObjectType V_BD_OPERATORGROUPType;

        protected static readonly DynamicObjectType V_BD_SALESMANType;

        // 审核日期
        public static readonly DynamicProperty ApproveDateProperty;

        // 审核人
        public static readonly DynamicProperty ApproverIdProperty;

        // Id
        public static readonly DynamicProperty ApproverId_IdProperty;

        // 单据编号
        public static readonly DynamicProperty BillNoProperty;

        // 单据类型
        public static readonly DynamicProperty BillTypeIdProperty;

        // 业务类型
        public static readonly DynamicProperty BusinessTypeProperty;

        // 作废日期
        public static readonly DynamicProperty CancelDateProperty;

        // 作废人
        public static readonly DynamicProperty CancellerIdProperty;

        // Id
        public static readonly DynamicProperty CancellerId_IdProperty;

        // 作废状态
        public static readonly DynamicProperty CancelStatusProperty;

        // 变更时间
        public static readonly DynamicProperty ChangeDateProperty;

        // 变更原因
        public static readonly DynamicProperty ChangeReasonProperty;

        // 变更人
        public static readonly DynamicProperty ChangerIdProperty;

        // Id
        public static readonly DynamicProperty ChangerId_IdProperty;

        // 收货联系人
        public static readonly DynamicProperty ChargeIdProperty;

        // Id
        public static readonly DynamicProperty ChargeId_IdProperty;

        // 关闭日期
        public static readonly DynamicProperty CloseDateProperty;

        // 关闭人
        public static readonly DynamicProperty CloserIdProperty;

        // Id
        public static readonly DynamicProperty CloserId_IdProperty;

        // 关闭状态
        public static readonly DynamicProperty CloseStatusProperty;

        // 创建日期
        public static readonly DynamicProperty CreateDateProperty;

        // 创建人
        public static readonly DynamicProperty CreatorIdProperty;

        // Id
        public static readonly DynamicProperty CreatorId_IdProperty;

        // 客户
        public static readonly DynamicProperty CustIdProperty;

        // Id
        public static readonly DynamicProperty CustId_IdProperty;

        // 日期
        public static readonly DynamicProperty DateProperty;

        // 单据状态
        public static readonly DynamicProperty DocumentStatusProperty;

        // 送货方式
        public static readonly DynamicProperty HeadDeliveryWayProperty;

        // Id
        public static readonly DynamicProperty HeadDeliveryWay_IdProperty;

        // 收货地址
        public static readonly DynamicProperty HeadLocAddressProperty;

        // 发货地点
        public static readonly DynamicProperty HeadLocIdProperty;

        // Id
        public static readonly DynamicProperty HeadLocId_IdProperty;

        // 修改人
        public static readonly DynamicProperty ModifierIdProperty;

        // Id
        public static readonly DynamicProperty ModifierId_IdProperty;

        // 修改日期
        public static readonly DynamicProperty MOdifyDateProperty;

        // 备注
        public static readonly DynamicProperty NoteProperty;

        // 收票方
        public static readonly DynamicProperty ReceiveIdProperty;

        // Id
        public static readonly DynamicProperty ReceiveId_IdProperty;

        // 销售部门
        public static readonly DynamicProperty SaleDeptIdProperty;

        // Id
        public static readonly DynamicProperty SaleDeptId_IdProperty;

        // 销售组别
        public static readonly DynamicProperty SaleGroupIdProperty;

        // Id
        public static readonly DynamicProperty SaleGroupId_IdProperty;

        // 条款
        public static readonly DynamicProperty SaleOrderClauseListProperty;
#endif

        /// <summary>
        /// Backing field for the lazily created clause view. It stays null until
        /// SaleOrderClauseList is first read.
        /// </summary>
        private DynamicObjectViewCollection<SaleOrderClause> _SaleOrderClauseList;

#if LEFT_OUT_DUPLICATE // declared again, with their initializers, in SaleOrder.TypesAndHeadPropertyFields.cs
        // 销售订货明细
        public static readonly DynamicProperty SaleOrderEntryListProperty;
#endif

        /// <summary>
        /// Backing field for the lazily created entry view. It stays null until SaleOrderEntryList
        /// is first read.
        /// </summary>
        private DynamicObjectViewCollection<SaleOrderEntry> _SaleOrderEntryList;

#if LEFT_OUT_DUPLICATE // declared again, with their initializers, in SaleOrder.TypesAndHeadPropertyFields.cs
        // 财务信息
        public static readonly DynamicProperty SaleOrderFinanceListProperty;
#endif

        /// <summary>
        /// Backing field for the lazily created finance view. It stays null until
        /// SaleOrderFinanceList is first read.
        /// </summary>
        private DynamicObjectViewCollection<SaleOrderFinance> _SaleOrderFinanceList;

#if LEFT_OUT_DUPLICATE // declared again, with their initializers, in SaleOrder.TypesAndHeadPropertyFields.cs
        // 销售组织
        public static readonly DynamicProperty SaleOrgIdProperty;

        // Id
        public static readonly DynamicProperty SaleOrgId_IdProperty;

        // 销售员
        public static readonly DynamicProperty SalerIdProperty;

        // Id
        public static readonly DynamicProperty SalerId_IdProperty;

        // 结算方
        public static readonly DynamicProperty SettleIdProperty;

        // Id
        public static readonly DynamicProperty SettleId_IdProperty;

        // 版本号
        public static readonly DynamicProperty VersionNoProperty;
#endif

        /// <summary>
        /// Wraps a bare data entity with no form model. The collection views are still built with
        /// this.Model, whatever the base class holds in that case.
        /// </summary>
        public SaleOrder(DynamicObject obj) : base(obj)
        {
        }

        /// <summary>
        /// Use this constructor when the view must cooperate with a form model. The collection
        /// properties pass this.Model to their wrappers, so the model supplied here is what the
        /// line, clause and finance views bind to.
        /// </summary>
        public SaleOrder(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }

        /// <summary>
        /// A null DynamicObject converts to a null SaleOrder rather than to a wrapper around null.
        /// This lets reference getters that cast through this operator return null when the
        /// referenced record is empty.
        /// </summary>
        public static implicit operator SaleOrder(DynamicObject obj)
        {
            // The cast to object forces a reference comparison, so any equality operator overload
            // on DynamicObject is not used here.
            if (((object)obj != null))
            {
                return new SaleOrder(obj);
            }
            return null;
        }

        // 审核日期
        public System.Nullable<System.DateTime> ApproveDate
        {
            get
            {
                // A null stored value yields a null DateTime? here without throwing, unlike the
                // long Id getters.
                return ((System.Nullable<System.DateTime>)(ApproveDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ApproveDateProperty, "FApproveDate", this.DataEntity, value);
            }
        }

        // 审核人
        public User ApproverId
        {
            get
            {
                // This reference has no setter. To change the approver, assign ApproverId_Id and
                // let the data entity resolve the linked object. The cast yields null when no user
                // is linked.
                return ((User)((DynamicObject)(ApproverIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 审核人 Id
        public long ApproverId_Id
        {
            get
            {
                // Unboxing to long throws if the stored value is null, so this getter assumes the
                // Id property always holds a number. A missing reference is expected to be stored
                // as a value such as zero rather than null.
                return ((long)(ApproverId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The string is the field key handed to SetValue. It must match the metadata key
                // exactly, because it differs in form from the property name.
                this.SetValue(ApproverId_IdProperty, "FApproverId", this.DataEntity, value);
            }
        }

        // 单据编号
        public string BillNo
        {
            get
            {
                return ((string)(BillNoProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(BillNoProperty, "FBillNo", this.DataEntity, value);
            }
        }

        // 单据类型
        public string BillTypeId
        {
            get
            {
                return ((string)(BillTypeIdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // Note the key is "FBillTypeID" with an upper-case "ID", unlike the other Id keys.
                // Keep this casing as it is when editing.
                this.SetValue(BillTypeIdProperty, "FBillTypeID", this.DataEntity, value);
            }
        }

        // 业务类型
        public string BusinessType
        {
            get
            {
                return ((string)(BusinessTypeProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(BusinessTypeProperty, "FBusinessType", this.DataEntity, value);
            }
        }

        // 作废日期
        public System.Nullable<System.DateTime> CancelDate
        {
            get
            {
                return ((System.Nullable<System.DateTime>)(CancelDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CancelDateProperty, "FCancelDate", this.DataEntity, value);
            }
        }

        // 作废人
        public User CancellerId
        {
            get
            {
                return ((User)((DynamicObject)(CancellerIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 作废人 Id
        public long CancellerId_Id
        {
            get
            {
                return ((long)(CancellerId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CancellerId_IdProperty, "FCancellerId", this.DataEntity, value);
            }
        }

        // 作废状态
        public string CancelStatus
        {
            get
            {
                return ((string)(CancelStatusProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CancelStatusProperty, "FCancelStatus", this.DataEntity, value);
            }
        }

        // 变更时间
        public System.Nullable<System.DateTime> ChangeDate
        {
            get
            {
                return ((System.Nullable<System.DateTime>)(ChangeDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ChangeDateProperty, "FChangeDate", this.DataEntity, value);
            }
        }

        // 变更原因
        public string ChangeReason
        {
            get
            {
                return ((string)(ChangeReasonProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ChangeReasonProperty, "FChangeReason", this.DataEntity, value);
            }
        }

        // 变更人
        public User ChangerId
        {
            get
            {
                return ((User)((DynamicObject)(ChangerIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 变更人 Id
        public long ChangerId_Id
        {
            get
            {
                return ((long)(ChangerId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ChangerId_IdProperty, "FChangerId", this.DataEntity, value);
            }
        }

        // 收货联系人
        public BD_CUSTCONTACTION ChargeId
        {
            get
            {
                // The contact, delivery location, invoice receiver and settlement party all share
                // the BD_CUSTCONTACTION view type, even though they are separate fields with
                // separate keys.
                return ((BD_CUSTCONTACTION)((DynamicObject)(ChargeIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 收货联系人 Id
        public long ChargeId_Id
        {
            get
            {
                return ((long)(ChargeId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ChargeId_IdProperty, "FChargeId", this.DataEntity, value);
            }
        }

        // 关闭日期
        public System.Nullable<System.DateTime> CloseDate
        {
            get
            {
                return ((System.Nullable<System.DateTime>)(CloseDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CloseDateProperty, "FCloseDate", this.DataEntity, value);
            }
        }

        // 关闭人
        public User CloserId
        {
            get
            {
                return ((User)((DynamicObject)(CloserIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 关闭人 Id
        public long CloserId_Id
        {
            get
            {
                return ((long)(CloserId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CloserId_IdProperty, "FCloserId", this.DataEntity, value);
            }
        }

        // 关闭状态
        public string CloseStatus
        {
            get
            {
                return ((string)(CloseStatusProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CloseStatusProperty, "FCloseStatus", this.DataEntity, value);
            }
        }

        // 创建日期
        public System.Nullable<System.DateTime> CreateDate
        {
            get
            {
                return ((System.Nullable<System.DateTime>)(CreateDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CreateDateProperty, "FCreateDate", this.DataEntity, value);
            }
        }

        // 创建人
        public User CreatorId
        {
            get
            {
                return ((User)((DynamicObject)(CreatorIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 创建人 Id
        public long CreatorId_Id
        {
            get
            {
                return ((long)(CreatorId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CreatorId_IdProperty, "FCreatorId", this.DataEntity, value);
            }
        }

        // 客户
        public BD_CUSTOMER CustId
        {
            get
            {
                return ((BD_CUSTOMER)((DynamicObject)(CustIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 客户 Id
        public long CustId_Id
        {
            get
            {
                // Like the other long Id getters, this throws if the entity holds null for the
                // customer Id.
                return ((long)(CustId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CustId_IdProperty, "FCustId", this.DataEntity, value);
            }
        }

        // 日期
        public System.Nullable<System.DateTime> Date
        {
            get
            {
                return ((System.Nullable<System.DateTime>)(DateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(DateProperty, "FDate", this.DataEntity, value);
            }
        }

        // 单据状态
        public string DocumentStatus
        {
            get
            {
                return ((string)(DocumentStatusProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(DocumentStatusProperty, "FDocumentStatus", this.DataEntity, value);
            }
        }

        // 送货方式
        public ASSISTANTDATAENTRY HeadDeliveryWay
        {
            get
            {
                return ((ASSISTANTDATAENTRY)((DynamicObject)(HeadDeliveryWayProperty.GetValue(this.DataEntity))));
            }
        }

        // 送货方式 Id
        public string HeadDeliveryWay_Id
        {
            get
            {
                // Unlike the other reference Ids, this one is read and written as a string, so
                // unboxing to long would fail here.
                return ((string)(HeadDeliveryWay_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The key "FHeadDeliveryWay" has no "Id" suffix, while the value being set is the
                // string Id of the linked entry.
                this.SetValue(HeadDeliveryWay_IdProperty, "FHeadDeliveryWay", this.DataEntity, value);
            }
        }

        // 收货地址
        public string HeadLocAddress
        {
            get
            {
                return ((string)(HeadLocAddressProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(HeadLocAddressProperty, "FHeadLocAddress", this.DataEntity, value);
            }
        }

        // 发货地点
        public BD_CUSTCONTACTION HeadLocId
        {
            get
            {
                return ((BD_CUSTCONTACTION)((DynamicObject)(HeadLocIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 发货地点 Id
        public long HeadLocId_Id
        {
            get
            {
                return ((long)(HeadLocId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(HeadLocId_IdProperty, "FHeadLocId", this.DataEntity, value);
            }
        }

        // 修改人
        public User ModifierId
        {
            get
            {
                return ((User)((DynamicObject)(ModifierIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 修改人 Id
        public long ModifierId_Id
        {
            get
            {
                return ((long)(ModifierId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ModifierId_IdProperty, "FModifierId", this.DataEntity, value);
            }
        }

        // 修改日期
        public System.Nullable<System.DateTime> MOdifyDate
        {
            get
            {
                // The property name is spelled MOdifyDate, but the field key passed on set is
                // "FModifyDate". Renaming the property does not change the key, and the key must
                // not be altered to match the name.
                return ((System.Nullable<System.DateTime>)(MOdifyDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(MOdifyDateProperty, "FModifyDate", this.DataEntity, value);
            }
        }

        // 备注
        public string Note
        {
            get
            {
                return ((string)(NoteProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(NoteProperty, "FNote", this.DataEntity, value);
            }
        }

        // 收票方
        public BD_CUSTCONTACTION ReceiveId
        {
            get
            {
                return ((BD_CUSTCONTACTION)((DynamicObject)(ReceiveIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 收票方 Id
        public long ReceiveId_Id
        {
            get
            {
                return ((long)(ReceiveId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ReceiveId_IdProperty, "FReceiveId", this.DataEntity, value);
            }
        }

        // 销售部门
        public Department SaleDeptId
        {
            get
            {
                return ((Department)((DynamicObject)(SaleDeptIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 销售部门 Id
        public long SaleDeptId_Id
        {
            get
            {
                return ((long)(SaleDeptId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SaleDeptId_IdProperty, "FSaleDeptId", this.DataEntity, value);
            }
        }

        // 销售组别
        public V_BD_OPERATORGROUP SaleGroupId
        {
            get
            {
                return ((V_BD_OPERATORGROUP)((DynamicObject)(SaleGroupIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 销售组别 Id
        public long SaleGroupId_Id
        {
            get
            {
                return ((long)(SaleGroupId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SaleGroupId_IdProperty, "FSaleGroupId", this.DataEntity, value);
            }
        }

        // 条款
        public DynamicObjectViewCollection<SaleOrderClause> SaleOrderClauseList
        {
            get
            {
                // The view is built once, on the first read, and cached in the backing field.
                // Later reads return the same wrapper even if the entity's FSaleOrderClause
                // collection object is replaced afterwards, so code that swaps the underlying
                // collection must not expect this property to follow it. "FSaleOrderClause" is the
                // entry key passed to the model wrapper and has to match the form metadata key for
                // the clause entry.
                this._SaleOrderClauseList = ((this._SaleOrderClauseList != null) ? this._SaleOrderClauseList : new DynamicObjectViewCollection4Model<SaleOrderClause>(this.Model, "FSaleOrderClause", ((DynamicObjectCollection)(SaleOrderClauseListProperty.GetValue(this.DataEntity)))));
                return this._SaleOrderClauseList;
            }
        }

        // 销售订货明细
        public DynamicObjectViewCollection<SaleOrderEntry> SaleOrderEntryList
        {
            get
            {
                // Same lazy, cache-once pattern as the clause list. The wrapper keeps the
                // DynamicObjectCollection it was created with and the current Model. Access from
                // several threads at once is not synchronized, so two wrappers may be created and
                // the last write wins. "FSaleOrderEntry" must stay equal to the entry key in the
                // form metadata.
                this._SaleOrderEntryList = ((this._SaleOrderEntryList != null) ? this._SaleOrderEntryList : new DynamicObjectViewCollection4Model<SaleOrderEntry>(this.Model, "FSaleOrderEntry", ((DynamicObjectCollection)(SaleOrderEntryListProperty.GetValue(this.DataEntity)))));
                return this._SaleOrderEntryList;
            }
        }

        // 财务信息
        public DynamicObjectViewCollection<SaleOrderFinance> SaleOrderFinanceList
        {
            get
            {
                // Same lazy, cache-once pattern. The finance rows are bound under the key
                // "FSaleOrderFinance". Once created, the wrapper does not change if the entity or
                // model changes later.
                this._SaleOrderFinanceList = ((this._SaleOrderFinanceList != null) ? this._SaleOrderFinanceList : new DynamicObjectViewCollection4Model<SaleOrderFinance>(this.Model, "FSaleOrderFinance", ((DynamicObjectCollection)(SaleOrderFinanceListProperty.GetValue(this.DataEntity)))));
                return this._SaleOrderFinanceList;
            }
        }

        // 销售组织
        public Organization SaleOrgId
        {
            get
            {
                return ((Organization)((DynamicObject)(SaleOrgIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 销售组织 Id
        public long SaleOrgId_Id
        {
            get
            {
                return ((long)(SaleOrgId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SaleOrgId_IdProperty, "FSaleOrgId", this.DataEntity, value);
            }
        }

        // 销售员
        public V_BD_SALESMAN SalerId
        {
            get
            {
                return ((V_BD_SALESMAN)((DynamicObject)(SalerIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 销售员 Id
        public long SalerId_Id
        {
            get
            {
                return ((long)(SalerId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SalerId_IdProperty, "FSalerId", this.DataEntity, value);
            }
        }

        // 结算方
        public BD_CUSTCONTACTION SettleId
        {
            get
            {
                return ((BD_CUSTCONTACTION)((DynamicObject)(SettleIdProperty.GetValue(this.DataEntity))));
            }
        }

        // 结算方 Id
        public long SettleId_Id
        {
            get
            {
                return ((long)(SettleId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SettleId_IdProperty, "FSettleId", this.DataEntity, value);
            }
        }

        // 版本号
        public string VersionNo
        {
            get
            {
                // The version number is kept as a string, so values are compared as text and not
                // numerically.
                return ((string)(VersionNoProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(VersionNoProperty, "FVersionNo", this.DataEntity, value);
            }
        }
    }
}
