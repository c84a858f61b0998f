/*
 * Typed, read-mostly views over the reference records that a purchase order points to: buyer with
 * its buyer entries, department, two currency shapes, lot, operator group, payment condition,
 * clause, discount, rate type, settle type, stock status, supplier and a flex item detail. Each
 * nested class wraps one DynamicObject and, when the class is first initialized, registers its
 * static DynamicProperty fields on a matching dynamic type held by POOrder. Every getter reads its
 * value through such a property from the wrapped DataEntity and casts it. Reference values come
 * back as further views through the implicit conversions, so callers can chain from a buyer to its
 * department without wrapping by hand.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    /// <summary>
    /// 采购订单
    /// </summary>
    public partial class POOrder : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// Buyer view. Its static fields run in textual order when the class is first initialized.
        /// They add four properties to POOrder.BD_BUYERType: the BD_BuyerEntry collection, the
        /// department reference, the department's Int64 key, and the Id keyed by the FID alias. The
        /// department is registered twice on purpose. FDEPTID is the complex reference and is
        /// marked DbIgnore. FDEPTID_Id carries the stored column, through its FDEPTID alias.
        /// </summary>
        public class BD_BUYER : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary> 供应商 </summary>
            public static readonly DynamicProperty BD_BuyerEntryListProperty = POOrder.BD_BUYERType.RegisterCollectionProperty("BD_BuyerEntry", BD_BuyerEntryType);

            /// <summary> 部门 </summary>
            public static readonly DynamicProperty FDEPTIDProperty = POOrder.BD_BUYERType.RegisterComplexProperty("FDEPTID", BD_DepartmentType,false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());

            /// <summary>
            /// 部门_Id
            /// </summary>
            public static readonly DynamicProperty FDEPTID_IdProperty = POOrder.BD_BUYERType.RegisterSimpleProperty("FDEPTID_Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FDEPTID"});

            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_BUYERType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FID"});


            /// <summary>
            /// Passes the entity straight to the base view with no null check. The implicit
            /// conversion below is the path that turns a null entity into a null view.
            /// </summary>
            public BD_BUYER(DynamicObject obj) : base(obj) {}

            /// <summary>
            /// Lets any DynamicObject be assigned or cast to BD_BUYER. The FDEPTID getters in this
            /// file rely on the same pattern in the other views.
            /// </summary>
            public static implicit operator BD_BUYER(DynamicObject obj)
            {
                // A null entity gives a null view rather than a wrapper around nothing. So a
                // stored reference that is null surfaces as null to the caller.
                if(obj != null)
                {
                    return new BD_BUYER(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 供应商 </summary>
            public DynamicObjectViewCollection<BD_BuyerEntry> BD_BuyerEntryList
            {
                // Built lazily and cached. The first read wraps whatever collection the entity
                // holds at that moment.
                get
                {
                    // The cast to DynamicObjectCollection is explicit, so a value of another type
                    // throws InvalidCastException. Because of `??`, later reads reuse the first
                    // wrapper. If the entity's collection object is replaced afterwards, this
                    // property keeps showing the old one.
                    _BD_BuyerEntryList = _BD_BuyerEntryList ?? new DynamicObjectViewCollection< BD_BuyerEntry> ((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)BD_BuyerEntryListProperty.GetValue(this.DataEntity));
                    return _BD_BuyerEntryList;
                }
            }

            /// <summary>
            /// Holds the cached wrapper for BD_BuyerEntryList. It stays null until the first read
            /// and is set only once per view instance.
            /// </summary>
            private  DynamicObjectViewCollection< BD_BuyerEntry> _BD_BuyerEntryList;

            /// <summary> 部门 </summary>
            public POOrder.BD_Department FDEPTID
            {
                // Read-only. The department can be changed only through the underlying DataEntity,
                // not through this view.
                get
                {
                    // The value is first cast to DynamicObject and then converted through
                    // BD_Department's implicit operator. A null reference therefore yields null
                    // instead of throwing. A value of another type throws on the first cast.
                    return (POOrder.BD_Department)(DynamicObject)FDEPTIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 部门_Id
            /// </summary>
            public Int64 FDEPTID_Id
            {
                // This key sits beside the FDEPTID reference and is mapped to the column alias
                // FDEPTID. It can be read without loading the department object.
                get
                {
                    // This is an unboxing cast. It needs the stored value to be a boxed Int64, and
                    // it throws if the entity holds null or a value of another numeric type.
                    return (Int64)FDEPTID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> Id </summary>
            public Int64 Id
            {
                // Key of the buyer record, registered with SimplePropertyAttribute(true) and the
                // FID alias. The Id getters in the other views follow the same pattern.
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// One row of a buyer's entry collection, registered on POOrder.BD_BuyerEntryType. Each row
        /// carries a default flag and an operator group. The group has both a DbIgnore reference
        /// and an Int64 key aliased FOPERATORGROUPID, the same split used for the buyer's
        /// department.
        /// </summary>
        public class BD_BuyerEntry : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary> 默认采购员 </summary>
            public static readonly DynamicProperty FISDEFAULTProperty = POOrder.BD_BuyerEntryType.RegisterSimpleProperty("FISDEFAULT", typeof(System.Boolean),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FISDEFAULT", DbType= System.Data.DbType.StringFixedLength});

            /// <summary> 采购组 </summary>
            public static readonly DynamicProperty FOPERATORGROUPIDProperty = POOrder.BD_BuyerEntryType.RegisterComplexProperty("FOPERATORGROUPID", BD_OperatorGroupType,false, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());

            /// <summary>
            /// 采购组_Id
            /// </summary>
            public static readonly DynamicProperty FOPERATORGROUPID_IdProperty = POOrder.BD_BuyerEntryType.RegisterSimpleProperty("FOPERATORGROUPID_Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FOPERATORGROUPID"});


            /// <summary>
            /// Plain wrap of the entity, with no null check. The BD_BuyerEntryList collection view
            /// creates row views of this type.
            /// </summary>
            public BD_BuyerEntry(DynamicObject obj) : base(obj) {}

            /// <summary>
            /// Same rule as the other views: null in, null out. Otherwise it returns a new wrapper
            /// on every conversion.
            /// </summary>
            public static implicit operator BD_BuyerEntry(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_BuyerEntry(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 默认采购员 </summary>
            public Boolean FISDEFAULT
            {
                // Read-only. A flag is stored per entry row, so a buyer's entry list may contain
                // several rows marked true, or none.
                get
                {
                    // Registered as Boolean in memory, but its column DbType is StringFixedLength.
                    // The unboxing cast assumes the entity already holds a boxed bool.
                    return (Boolean)FISDEFAULTProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> 采购组 </summary>
            public POOrder.BD_OperatorGroup FOPERATORGROUPID
            {
                // Navigates from an entry row to its operator group view, the same way the buyer
                // reaches its department.
                get
                {
                    // The two-step cast goes through DynamicObject and then BD_OperatorGroup's
                    // implicit operator, so an empty group reference comes back as null.
                    return (POOrder.BD_OperatorGroup)(DynamicObject)FOPERATORGROUPIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 采购组_Id
            /// </summary>
            public Int64 FOPERATORGROUPID_Id
            {
                // Key of the operator group stored on this row, mapped to the FOPERATORGROUPID
                // column. It does not depend on the FOPERATORGROUPID reference being loaded.
                get
                {
                    // The unboxing cast throws if the stored value is null or not an Int64.
                    return (Int64)FOPERATORGROUPID_IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Currency view registered on POOrder.BD_CurrencyType, exposing only the Id aliased
        /// FCURRENCYID. It differs from BD_CURRENCY below only in letter case and dynamic type, so
        /// a caller must pick the type whose properties were registered for the entity in hand.
        /// </summary>
        public class BD_Currency : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_CurrencyType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FCURRENCYID"});


            /// <summary>
            /// Wraps the entity directly. Converting from a null DynamicObject goes through the
            /// implicit operator instead.
            /// </summary>
            public BD_Currency(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_Currency(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_Currency(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Second currency view, on POOrder.BD_CURRENCYType. It shares the FCURRENCYID key alias
        /// with BD_Currency and adds the amount and unit price precision values as Int64.
        /// </summary>
        public class BD_CURRENCY : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> 金额精度 </summary>
            public static readonly DynamicProperty AmountDigitsProperty = POOrder.BD_CURRENCYType.RegisterSimpleProperty("AmountDigits", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FAMOUNTDIGITS"});

            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_CURRENCYType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FCURRENCYID"});

            /// <summary> 单价精度 </summary>
            public static readonly DynamicProperty PriceDigitsProperty = POOrder.BD_CURRENCYType.RegisterSimpleProperty("PriceDigits", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FPRICEDIGITS"});


            /// <summary>
            /// Wraps the entity without checks. The same DynamicObject can also be wrapped as
            /// BD_Currency, but only the properties registered on this type are read here.
            /// </summary>
            public BD_CURRENCY(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_CURRENCY(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_CURRENCY(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 金额精度 </summary>
            public Int64 AmountDigits
            {
                get
                {
                    // Amount precision, read as Int64 from the FAMOUNTDIGITS alias. Any rounding
                    // that uses it takes place outside this view.
                    return (Int64)AmountDigitsProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> 单价精度 </summary>
            public Int64 PriceDigits
            {
                get
                {
                    // Unit price precision, from the FPRICEDIGITS alias. It is kept apart from
                    // AmountDigits, so the two values can differ for one currency.
                    return (Int64)PriceDigitsProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Department view on POOrder.BD_DepartmentType. Its Id uses the same alias, FDEPTID, as
        /// the buyer's FDEPTID_Id, so the buyer's column and the department's key carry one name.
        /// </summary>
        public class BD_Department : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_DepartmentType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FDEPTID"});


            public BD_Department(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_Department(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_Department(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    // The unboxing cast requires a boxed Int64 key.
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Flex item detail view. It is the only class here with a second constructor taking a form
        /// model, and OPCODE is the only property in the file with a setter.
        /// </summary>
        public class BD_FLEXSITEMDETAILV : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary> 编码 </summary>
            public static readonly DynamicProperty OPCODEProperty = POOrder.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(System.String),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FOPCODE"});


            /// <summary>
            /// Entity-only constructor, used by the implicit conversion below.
            /// </summary>
            public BD_FLEXSITEMDETAILV(DynamicObject obj) : base(obj) {}

            /// <summary>
            /// Hands both the form model and the entity to the base IdView. What the base does with
            /// the model is outside this class.
            /// </summary>
            public BD_FLEXSITEMDETAILV(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }

            public static implicit operator BD_FLEXSITEMDETAILV(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_FLEXSITEMDETAILV(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 编码 </summary>
            public String OPCODE
            {
                // The cast to String passes null through, so an unset code reads as null rather
                // than throwing.
                get
                {
                    return (String)OPCODEProperty.GetValue(this.DataEntity);
                }
                // Writes straight into the wrapped DataEntity through the registered property. No
                // validation or change notification is added at this level.
                set
                {
                    OPCODEProperty.SetValue(this.DataEntity, value);
                    
                }
            }

            #endregion

        }

        /// <summary>
        /// Lot view on POOrder.BD_LOTMASTERType. Its only typed member is the Id aliased FLOTID.
        /// </summary>
        public class BD_LOTMASTER : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_LOTMASTERType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FLOTID"});


            public BD_LOTMASTER(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_LOTMASTER(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_LOTMASTER(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Operator group view. Its Id alias is FEntryId, not FID, unlike the payment condition,
        /// discount, settle type and buyer views.
        /// </summary>
        public class BD_OperatorGroup : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FEntryId"});


            /// <summary>
            /// Wraps the entity. BD_BuyerEntry.FOPERATORGROUPID produces instances of this type
            /// through the implicit conversion.
            /// </summary>
            public BD_OperatorGroup(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_OperatorGroup(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_OperatorGroup(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Payment condition view on POOrder.BD_PaymentConditionType, keyed by the FID alias. It
        /// derives from NameNumberView, as the buyer and operator group views do, and not from
        /// NameNumberMasterIdView.
        /// </summary>
        public class BD_PaymentCondition : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_PaymentConditionType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FID"});


            public BD_PaymentCondition(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_PaymentCondition(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_PaymentCondition(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Clause view. It holds a clause type key stored as String rather than Int64, localized
        /// clause content that is marked DbIgnore, and an Id aliased FCLAUSEID.
        /// </summary>
        public class BD_PURCLAUSE : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> 条款类别_Id </summary>
            public static readonly DynamicProperty ClauseTypeIdProperty = POOrder.BD_PURCLAUSEType.RegisterSimpleProperty("ClauseTypeId", typeof(System.String),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FCLAUSETYPEID"});

            /// <summary> 条款内容 </summary>
            public static readonly DynamicProperty FClauseContentProperty = POOrder.BD_PURCLAUSEType.RegisterSimpleProperty("FClauseContent", typeof(Kingdee.BOS.LocaleValue),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FCLAUSECONTENT"}, new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());

            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_PURCLAUSEType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FCLAUSEID"});


            /// <summary>
            /// Plain wrap of the entity. Use the implicit operator when the source may be null.
            /// </summary>
            public BD_PURCLAUSE(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_PURCLAUSE(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_PURCLAUSE(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 条款类别_Id </summary>
            public String ClauseTypeId
            {
                // Although named as an Id, this is registered as System.String. Comparing it with
                // Int64 keys needs an explicit conversion.
                get
                {
                    return (String)ClauseTypeIdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> 条款内容 </summary>
            public Kingdee.BOS.LocaleValue FClauseContent
            {
                // Returns a LocaleValue. This property carries both the FCLAUSECONTENT alias and
                // DbIgnoreAttribute.
                get
                {
                    // A reference cast, so a missing value comes back as null instead of throwing.
                    return (Kingdee.BOS.LocaleValue)FClauseContentProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Discount view on POOrder.BD_PurDiscountType. Its only typed member is the Id aliased
        /// FID.
        /// </summary>
        public class BD_PurDiscount : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_PurDiscountType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FID"});


            public BD_PurDiscount(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_PurDiscount(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_PurDiscount(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Rate type view. It exposes two separate Int64 precisions, Digits (FDIGITS) and
        /// ReverseDigits (FREVERSEDIGITS), next to the Id aliased FRATETYPEID.
        /// </summary>
        public class BD_RATETYPE : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> 小数位 </summary>
            public static readonly DynamicProperty DigitsProperty = POOrder.BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FDIGITS"});

            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FRATETYPEID"});

            /// <summary> 反算小数位数 </summary>
            public static readonly DynamicProperty ReverseDigitsProperty = POOrder.BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias="FREVERSEDIGITS"});


            public BD_RATETYPE(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_RATETYPE(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_RATETYPE(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> 小数位 </summary>
            public Int64 Digits
            {
                get
                {
                    // Unboxing cast. A stored value that is null or not an Int64 throws here.
                    return (Int64)DigitsProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary> 反算小数位数 </summary>
            public Int64 ReverseDigits
            {
                // Kept separate from Digits and read from its own FREVERSEDIGITS alias, so the two
                // values can differ.
                get
                {
                    return (Int64)ReverseDigitsProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Settle type view on POOrder.BD_SETTLETYPEType, keyed by the FID alias.
        /// </summary>
        public class BD_SETTLETYPE : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_SETTLETYPEType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FID"});


            public BD_SETTLETYPE(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_SETTLETYPE(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_SETTLETYPE(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Stock status view. Its Id alias is the mixed-case FStockStatusId, which is kept exactly
        /// as it stands.
        /// </summary>
        public class BD_StockStatus : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_StockStatusType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FStockStatusId"});


            public BD_StockStatus(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_StockStatus(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_StockStatus(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

        /// <summary>
        /// Supplier view on POOrder.BD_SupplierType. The Id is aliased FSupplierId, and like the
        /// other keys here it is only read, never written.
        /// </summary>
        public class BD_Supplier : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary> Id </summary>
            public static readonly DynamicProperty IdProperty = POOrder.BD_SupplierType.RegisterSimpleProperty("Id", typeof(System.Int64),false, new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias="FSupplierId"});


            public BD_Supplier(DynamicObject obj) : base(obj) {}

            public static implicit operator BD_Supplier(DynamicObject obj)
            {
                if(obj != null)
                {
                    return new BD_Supplier(obj);
                }
                return null;
            }

            #region Properties

            /// <summary> Id </summary>
            public Int64 Id
            {
                get
                {
                    // Unboxing cast. It requires the supplier key to be stored as a boxed Int64.
                    return (Int64)IdProperty.GetValue(this.DataEntity);
                }
            }

            #endregion

        }

    }

}
