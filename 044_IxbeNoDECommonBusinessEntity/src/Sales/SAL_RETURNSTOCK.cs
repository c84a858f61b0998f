/*
 * Wraps a sales return bill, held as a generic DynamicObject, in typed properties so callers can
 * read and write its header fields by name instead of through raw property lookups. Each accessor
 * goes through a static DynamicProperty descriptor kept on the class, so those descriptors must be
 * assigned before any instance is read or written. Scalar and id setters pass the descriptor, a
 * field key string, the underlying entity and the new value to the inherited SetValue. Referenced
 * records are exposed read-only and are changed through their paired _Id properties. The two child
 * collections are wrapped on first access and cached per wrapper instance. All compiler warnings
 * are turned off for the file.
 */
#pragma warning disable
using Kingdee.BOS.Core.DynamicForm;
using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;


using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.Sales;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNSTOCK : Kingdee.BOS.Core.Util.IdView
    {

        #region static
        /// <summary>
        /// Type descriptors are static, so one assignment serves every SAL_RETURNSTOCK instance;
        /// they are protected, so derived classes can read them.
        /// </summary>
        protected static DynamicObjectType SAL_RETURNSTOCKType;
        protected static DynamicObjectType AccountBookType;
        protected static DynamicObjectType ASSISTANTDATAENTRYType;
        protected static DynamicObjectType BD_AccountGroupType;
        protected static DynamicObjectType BD_CurrencyType;
        /// <summary>
        /// BD_CURRENCYType and BD_CurrencyType are two separate fields because C# names are
        /// case-sensitive; pick the one you need by its exact casing.
        /// </summary>
        protected static DynamicObjectType BD_CURRENCYType;
        protected static DynamicObjectType BD_CUSTCONTACTType;
        protected static DynamicObjectType BD_CUSTCONTACTIONType;
        protected static DynamicObjectType BD_CUSTOMERType;
        protected static DynamicObjectType BD_DepartmentType;
        protected static DynamicObjectType BD_FLEXSITEMDETAILVType;
        protected static DynamicObjectType BD_FLEXVALUESDETAILType;
        protected static DynamicObjectType BD_InvPtyType;
        protected static DynamicObjectType BD_LOTMASTERType;
        protected static DynamicObjectType BD_MATERIALType;
        protected static DynamicObjectType BD_MATERIALCATEGORYType;
        protected static DynamicObjectType BD_MaterialPlanEntryType;
        protected static DynamicObjectType BD_OperatorGroupType;
        protected static DynamicObjectType BD_RATETYPEType;
        protected static DynamicObjectType BD_RecConditionType;
        protected static DynamicObjectType BD_SAL_DiscountListType;
        protected static DynamicObjectType BD_SAL_PriceListType;
        protected static DynamicObjectType BD_SalerType;
        protected static DynamicObjectType BD_SALESMANENTRYType;
        protected static DynamicObjectType BD_SETTLETYPEType;
        protected static DynamicObjectType BD_StockType;
        protected static DynamicObjectType BD_StockStatusType;
        protected static DynamicObjectType BD_TAXMIXType;
        protected static DynamicObjectType BD_TAXMIXENTRYType;
        protected static DynamicObjectType BD_TaxRateType;
        protected static DynamicObjectType BD_TAXTYPEType;
        protected static DynamicObjectType BD_UNITType;
        protected static DynamicObjectType BD_WHYENTRYType;
        protected static DynamicObjectType BillHeadType;
        protected static DynamicObjectType BOS_ASSISTANTDATA_SELECTType;
        protected static DynamicObjectType ConditionType;
        protected static DynamicObjectType DepartmentType;
        protected static DynamicObjectType ENG_BOMType;
        protected static DynamicObjectType FDiscount_DetailType;
        protected static DynamicObjectType FEntity_LinkType;
        protected static DynamicObjectType FLEXVALUESENTRYType;
        protected static DynamicObjectType ItemType;
        protected static DynamicObjectType MATERIALType;
        protected static DynamicObjectType MaterialAuxPtyType;
        protected static DynamicObjectType MaterialBaseType;
        protected static DynamicObjectType MaterialInvPtyType;
        protected static DynamicObjectType MaterialPurchaseType;
        protected static DynamicObjectType MaterialSaleType;
        protected static DynamicObjectType MaterialStockType;
        protected static DynamicObjectType OrganizationType;
        protected static DynamicObjectType ORMBD_ACCOUNType;
        protected static DynamicObjectType SAL_CUSTMATERIALType;
        protected static DynamicObjectType SAL_DISCOUNTLISTType;
        protected static DynamicObjectType SAL_PRICELISTType;
        protected static DynamicObjectType SAL_RETURNSTOCKENTRYType;
        protected static DynamicObjectType SAL_RETURNSTOCKENTRYTAXType;
        protected static DynamicObjectType SAL_RETURNSTOCKFINType;
        protected static DynamicObjectType SupplierType;
        protected static DynamicObjectType UNITType;
        protected static DynamicObjectType UNITCONVERTRATEType;
        protected static DynamicObjectType UserType;
        protected static DynamicObjectType V_BD_OPERATORGROUPType;
        protected static DynamicObjectType V_BD_SALESMANType;
        protected static DynamicObjectType V_BD_WAREHOUSEWORKERSType;
        
        /// <summary>
        /// Property descriptors are static and public; each getter and setter below goes through
        /// one of them, so a descriptor that is still null makes the matching property throw
        /// NullReferenceException on first use.
        /// </summary>
        public static DynamicProperty ApproveDateProperty;
        public static DynamicProperty ApproverIdProperty;
        /// <summary>
        /// Reference fields come in pairs: the plain descriptor yields the referenced record as an
        /// object, and the _Id descriptor yields that record's id as a boxed long.
        /// </summary>
        public static DynamicProperty ApproverId_IdProperty;
        public static DynamicProperty BillNoProperty;
        public static DynamicProperty CancelDateProperty;
        public static DynamicProperty CancellerIdProperty;
        public static DynamicProperty CancellerId_IdProperty;
        public static DynamicProperty CancelStatusProperty;
        public static DynamicProperty CreateDateProperty;
        public static DynamicProperty CreatorIdProperty;
        public static DynamicProperty CreatorId_IdProperty;
        public static DynamicProperty DateProperty;
        public static DynamicProperty DocumentStatusProperty;
        public static DynamicProperty FBillTypeIDProperty;
        public static DynamicProperty FNoteProperty;
        public static DynamicProperty ModifierIdProperty;
        public static DynamicProperty ModifierId_IdProperty;
        public static DynamicProperty ModifyDateProperty;
        public static DynamicProperty OwnerIdHeadProperty;
        public static DynamicProperty OwnerIdHead_IdProperty;
        public static DynamicProperty OwnerTypeIdHeadProperty;
        public static DynamicProperty PayCustIdProperty;
        public static DynamicProperty PayCustId_IdProperty;
        public static DynamicProperty ReceiveCustIdProperty;
        public static DynamicProperty ReceiveCustId_IdProperty;
        public static DynamicProperty RetcustIdProperty;
        public static DynamicProperty RetcustId_IdProperty;
        public static DynamicProperty ReturnReasonProperty;
        /// <summary>
        /// Descriptor for the entry collection; the private field after it caches the typed wrapper
        /// built over that collection.
        /// </summary>
        public static DynamicProperty SAL_RETURNSTOCKENTRYListProperty;
        /// <summary>
        /// Null until SAL_RETURNSTOCKENTRYList is first read, then kept for the life of this
        /// wrapper instance.
        /// </summary>
        private DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRY> _SAL_RETURNSTOCKENTRYList;
        public static DynamicProperty SAL_RETURNSTOCKFINListProperty;
        /// <summary>
        /// Same lazy cache as the entry list, but for the collection reached through
        /// SAL_RETURNSTOCKFINListProperty.
        /// </summary>
        private DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKFIN> _SAL_RETURNSTOCKFINList;
        public static DynamicProperty SaleGroupIdProperty;
        public static DynamicProperty SaleGroupId_IdProperty;
        public static DynamicProperty SaleOrgIdProperty;
        public static DynamicProperty SaleOrgId_IdProperty;
        public static DynamicProperty SalesManIdProperty;
        public static DynamicProperty SalesManId_IdProperty;
        public static DynamicProperty SettleCustIdProperty;
        public static DynamicProperty SettleCustId_IdProperty;
        public static DynamicProperty SledeptidProperty;
        public static DynamicProperty Sledeptid_IdProperty;
        public static DynamicProperty StockDeptIdProperty;
        public static DynamicProperty StockDeptId_IdProperty;
        public static DynamicProperty StockerGroupIdProperty;
        public static DynamicProperty StockerGroupId_IdProperty;
        public static DynamicProperty StockerIdProperty;
        public static DynamicProperty StockerId_IdProperty;
        public static DynamicProperty StockOrgIdProperty;
        public static DynamicProperty StockOrgId_IdProperty;
        #endregion
        
        #region ctor        

        /// <summary>
        /// Wraps an existing entity without a form model, handing it to the base constructor.
        /// </summary>
        public SAL_RETURNSTOCK(DynamicObject obj) : base(obj)
        {
        }
        
        /// <summary>
        /// Wraps an entity together with a form model; both list getters pass this.Model to the
        /// collection wrappers they build.
        /// </summary>
        public SAL_RETURNSTOCK(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }
        #endregion
        
        #region static
        /// <summary>
        /// Lets a DynamicObject be assigned wherever a SAL_RETURNSTOCK is expected, with no
        /// explicit cast.
        /// </summary>
        public static implicit operator SAL_RETURNSTOCK(DynamicObject obj)
        {
            // Null maps to null instead of a wrapper over nothing. Each non-null conversion builds
            // a new wrapper, so two conversions of the same object do not share their cached
            // lists.
            return (obj != null)?new SAL_RETURNSTOCK(obj):null;
        }
        #endregion        

        #region Properties
        
        /// <summary>
        /// Nullable, so a stored null comes back as null instead of throwing during the unbox.
        /// </summary>
        public System.Nullable<DateTime> ApproveDate
        {
            get
            {
                return ((System.Nullable<DateTime>)(ApproveDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // Sends the descriptor, the key "FApproveDate", the entity and the value to the
                // inherited SetValue. Renaming the property leaves the key string unchanged.
                this.SetValue(ApproveDateProperty, "FApproveDate", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only. To point the bill at another approver, set ApproverId_Id.
        /// </summary>
        public SAL_RETURNSTOCK.User ApproverId
        {
            get
            {
                // Two casts: the stored object is cast to DynamicObject, then to the nested User
                // view type.
                return ((SAL_RETURNSTOCK.User)((DynamicObject)ApproverIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        public long ApproverId_Id
        {
            get
            {
                // Unboxing with (long) needs a boxed long. A stored null throws
                // NullReferenceException, and a boxed int throws InvalidCastException.
                return ((long)(ApproverId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The key "FApproverId" names the id field; the ApproverId getter reads the record
                // through its own descriptor, not through this one.
                this.SetValue(ApproverId_IdProperty, "FApproverId", this.DataEntity, value);
            }
        }
        public string BillNo
        {
            get
            {
                // A direct string cast: a stored null stays null, and any non-string value throws
                // InvalidCastException.
                return ((string)(BillNoProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(BillNoProperty, "FBillNo", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Same nullable date pattern as ApproveDate, keyed "FCancelDate" on write.
        /// </summary>
        public System.Nullable<DateTime> CancelDate
        {
            get
            {
                return ((System.Nullable<DateTime>)(CancelDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CancelDateProperty, "FCancelDate", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only. The canceller is changed only through CancellerId_Id.
        /// </summary>
        public SAL_RETURNSTOCK.User CancellerId
        {
            get
            {
                return ((SAL_RETURNSTOCK.User)((DynamicObject)CancellerIdProperty.GetValue(this.DataEntity)));
            }
        }
        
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
        /// <summary>
        /// Kept as a raw string; this wrapper does no validation or mapping of status values.
        /// </summary>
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
        /// <summary>
        /// Writable like the other dates; no check here ties it to ModifyDate or Date.
        /// </summary>
        public System.Nullable<DateTime> CreateDate
        {
            get
            {
                return ((System.Nullable<DateTime>)(CreateDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(CreateDateProperty, "FCreateDate", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only view of the creating user; CreatorId_Id is the writable side.
        /// </summary>
        public SAL_RETURNSTOCK.User CreatorId
        {
            get
            {
                return ((SAL_RETURNSTOCK.User)((DynamicObject)CreatorIdProperty.GetValue(this.DataEntity)));
            }
        }
        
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
        /// <summary>
        /// The bill's own date, written under the key "FDate".
        /// </summary>
        public System.Nullable<DateTime> Date
        {
            get
            {
                return ((System.Nullable<DateTime>)(DateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(DateProperty, "FDate", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Raw string status; the setter passes it to SetValue unchanged.
        /// </summary>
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
        /// <summary>
        /// One of the few fields whose setter key matches the property name exactly.
        /// </summary>
        public string FBillTypeID
        {
            get
            {
                return ((string)(FBillTypeIDProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(FBillTypeIDProperty, "FBillTypeID", this.DataEntity, value);
            }
        }
        public string FNote
        {
            get
            {
                return ((string)(FNoteProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The write key is "FHeadNote", not the property name FNote, so search by that key
                // when tracing where this value goes.
                this.SetValue(FNoteProperty, "FHeadNote", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only view of the last modifying user; set ModifierId_Id to change it.
        /// </summary>
        public SAL_RETURNSTOCK.User ModifierId
        {
            get
            {
                return ((SAL_RETURNSTOCK.User)((DynamicObject)ModifierIdProperty.GetValue(this.DataEntity)));
            }
        }
        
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
        public System.Nullable<DateTime> ModifyDate
        {
            get
            {
                return ((System.Nullable<DateTime>)(ModifyDateProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ModifyDateProperty, "FModifyDate", this.DataEntity, value);
            }
        }
        /// <summary>
        /// The owner reference is typed as the nested Item view rather than as an organization or
        /// customer view.
        /// </summary>
        public SAL_RETURNSTOCK.Item OwnerIdHead
        {
            get
            {
                return ((SAL_RETURNSTOCK.Item)((DynamicObject)OwnerIdHeadProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable owner id stored under "FOwnerIdHead"; OwnerIdHead reads the same relation as a
        /// record.
        /// </summary>
        public long OwnerIdHead_Id
        {
            get
            {
                return ((long)(OwnerIdHead_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(OwnerIdHead_IdProperty, "FOwnerIdHead", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Plain string read and written as is under "FOwnerTypeIdHead"; nothing here checks it
        /// against OwnerIdHead.
        /// </summary>
        public string OwnerTypeIdHead
        {
            get
            {
                return ((string)(OwnerTypeIdHeadProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(OwnerTypeIdHeadProperty, "FOwnerTypeIdHead", this.DataEntity, value);
            }
        }
        /// <summary>
        /// PayCustId, ReceiveCustId and SettleCustId all use the nested BD_CUSTCONTACTION view,
        /// while RetcustId uses BD_CUSTOMER.
        /// </summary>
        public SAL_RETURNSTOCK.BD_CUSTCONTACTION PayCustId
        {
            get
            {
                return ((SAL_RETURNSTOCK.BD_CUSTCONTACTION)((DynamicObject)PayCustIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable id for the paying party, keyed "FPayCustId".
        /// </summary>
        public long PayCustId_Id
        {
            get
            {
                return ((long)(PayCustId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(PayCustId_IdProperty, "FPayCustId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only receiving-party view; ReceiveCustId_Id is its writable id.
        /// </summary>
        public SAL_RETURNSTOCK.BD_CUSTCONTACTION ReceiveCustId
        {
            get
            {
                return ((SAL_RETURNSTOCK.BD_CUSTCONTACTION)((DynamicObject)ReceiveCustIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        public long ReceiveCustId_Id
        {
            get
            {
                return ((long)(ReceiveCustId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ReceiveCustId_IdProperty, "FReceiveCustId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// The returning customer is the only header party typed as BD_CUSTOMER.
        /// </summary>
        public SAL_RETURNSTOCK.BD_CUSTOMER RetcustId
        {
            get
            {
                return ((SAL_RETURNSTOCK.BD_CUSTOMER)((DynamicObject)RetcustIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writing here goes through SetValue with key "FRetcustId"; RetcustId is read afterwards
        /// through its own descriptor.
        /// </summary>
        public long RetcustId_Id
        {
            get
            {
                return ((long)(RetcustId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(RetcustId_IdProperty, "FRetcustId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Stored and returned as a plain string with no lookup into a reason list.
        /// </summary>
        public string ReturnReason
        {
            get
            {
                return ((string)(ReturnReasonProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(ReturnReasonProperty, "FReturnReason", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Typed view over the entry rows. The wrapper is built on first read and reused
        /// afterwards.
        /// </summary>
        public DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRY> SAL_RETURNSTOCKENTRYList
        {
            get
            {
                // The ?? builds the wrapper only once, from this.Model, the entity key "FEntity"
                // and the collection read from the entity at that moment. If the entity later gets
                // a different collection object under this property, the cached wrapper still
                // refers to the first one.
                _SAL_RETURNSTOCKENTRYList = _SAL_RETURNSTOCKENTRYList??new DynamicObjectViewCollection4Model<SAL_RETURNSTOCK.SAL_RETURNSTOCKENTRY>(this.Model, "FEntity", ((DynamicObjectCollection)SAL_RETURNSTOCKENTRYListProperty.GetValue(this.DataEntity)));
                return _SAL_RETURNSTOCKENTRYList;
            }
        }
        /// <summary>
        /// Typed view over the collection stored under SAL_RETURNSTOCKFINListProperty, cached in
        /// the same way as the entry list.
        /// </summary>
        public DynamicObjectViewCollection<SAL_RETURNSTOCK.SAL_RETURNSTOCKFIN> SAL_RETURNSTOCKFINList
        {
            get
            {
                // Built once per instance with the entity key "SubHeadEntity"; reads after the
                // first one return the cached wrapper without touching the entity.
                _SAL_RETURNSTOCKFINList = _SAL_RETURNSTOCKFINList??new DynamicObjectViewCollection4Model<SAL_RETURNSTOCK.SAL_RETURNSTOCKFIN>(this.Model, "SubHeadEntity", ((DynamicObjectCollection)SAL_RETURNSTOCKFINListProperty.GetValue(this.DataEntity)));
                return _SAL_RETURNSTOCKFINList;
            }
        }
        /// <summary>
        /// SaleGroupId and StockerGroupId share the nested V_BD_OPERATORGROUP view type but read
        /// through separate descriptors.
        /// </summary>
        public SAL_RETURNSTOCK.V_BD_OPERATORGROUP SaleGroupId
        {
            get
            {
                return ((SAL_RETURNSTOCK.V_BD_OPERATORGROUP)((DynamicObject)SaleGroupIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable sales group id, keyed "FSaleGroupId".
        /// </summary>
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
        /// <summary>
        /// SaleOrgId and StockOrgId are both typed as the nested Organization view, through
        /// different descriptors.
        /// </summary>
        public SAL_RETURNSTOCK.Organization SaleOrgId
        {
            get
            {
                return ((SAL_RETURNSTOCK.Organization)((DynamicObject)SaleOrgIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable sales organization id, keyed "FSaleOrgId"; the wrapper does not compare it with
        /// StockOrgId_Id.
        /// </summary>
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
        /// <summary>
        /// Read-only salesman view; SalesManId_Id is the writable side.
        /// </summary>
        public SAL_RETURNSTOCK.V_BD_SALESMAN SalesManId
        {
            get
            {
                return ((SAL_RETURNSTOCK.V_BD_SALESMAN)((DynamicObject)SalesManIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Written under "FSalesManId"; no check here ties it to SaleGroupId_Id.
        /// </summary>
        public long SalesManId_Id
        {
            get
            {
                return ((long)(SalesManId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SalesManId_IdProperty, "FSalesManId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Settlement party view; it shares the BD_CUSTCONTACTION type with the paying and
        /// receiving parties.
        /// </summary>
        public SAL_RETURNSTOCK.BD_CUSTCONTACTION SettleCustId
        {
            get
            {
                return ((SAL_RETURNSTOCK.BD_CUSTCONTACTION)((DynamicObject)SettleCustIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable settlement party id, keyed "FSettleCustId".
        /// </summary>
        public long SettleCustId_Id
        {
            get
            {
                return ((long)(SettleCustId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(SettleCustId_IdProperty, "FSettleCustId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only sales department view, typed as the nested Department view, like StockDeptId.
        /// </summary>
        public SAL_RETURNSTOCK.Department Sledeptid
        {
            get
            {
                return ((SAL_RETURNSTOCK.Department)((DynamicObject)SledeptidProperty.GetValue(this.DataEntity)));
            }
        }
        
        public long Sledeptid_Id
        {
            get
            {
                return ((long)(Sledeptid_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The write key is "FSaledeptid", spelled differently from the property name
                // Sledeptid, so keep both spellings as they are.
                this.SetValue(Sledeptid_IdProperty, "FSaledeptid", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Stock department view; changes go through StockDeptId_Id.
        /// </summary>
        public SAL_RETURNSTOCK.Department StockDeptId
        {
            get
            {
                return ((SAL_RETURNSTOCK.Department)((DynamicObject)StockDeptIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable stock department id, keyed "FStockDeptId".
        /// </summary>
        public long StockDeptId_Id
        {
            get
            {
                return ((long)(StockDeptId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(StockDeptId_IdProperty, "FStockDeptId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only stocker group view; set StockerGroupId_Id to change it.
        /// </summary>
        public SAL_RETURNSTOCK.V_BD_OPERATORGROUP StockerGroupId
        {
            get
            {
                return ((SAL_RETURNSTOCK.V_BD_OPERATORGROUP)((DynamicObject)StockerGroupIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        public long StockerGroupId_Id
        {
            get
            {
                return ((long)(StockerGroupId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(StockerGroupId_IdProperty, "FStockerGroupId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// The stocker is typed as the nested V_BD_WAREHOUSEWORKERS view, not as User.
        /// </summary>
        public SAL_RETURNSTOCK.V_BD_WAREHOUSEWORKERS StockerId
        {
            get
            {
                return ((SAL_RETURNSTOCK.V_BD_WAREHOUSEWORKERS)((DynamicObject)StockerIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Writable stocker id, keyed "FStockerId"; like every _Id getter, it unboxes straight to
        /// long.
        /// </summary>
        public long StockerId_Id
        {
            get
            {
                return ((long)(StockerId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                this.SetValue(StockerId_IdProperty, "FStockerId", this.DataEntity, value);
            }
        }
        /// <summary>
        /// Read-only stock organization view; StockOrgId_Id is the writable side.
        /// </summary>
        public SAL_RETURNSTOCK.Organization StockOrgId
        {
            get
            {
                return ((SAL_RETURNSTOCK.Organization)((DynamicObject)StockOrgIdProperty.GetValue(this.DataEntity)));
            }
        }
        
        /// <summary>
        /// Like the other _Id getters, this one throws if the stored value is null or not a boxed
        /// long.
        /// </summary>
        public long StockOrgId_Id
        {
            get
            {
                return ((long)(StockOrgId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // Last header setter; it sends the key "FStockOrgId" and the value to SetValue, as
                // the other setters do.
                this.SetValue(StockOrgId_IdProperty, "FStockOrgId", this.DataEntity, value);
            }
        }
        #endregion
    }
}
