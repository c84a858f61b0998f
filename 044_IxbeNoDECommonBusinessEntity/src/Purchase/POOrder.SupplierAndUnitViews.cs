/*
 * Exposes read-only typed views over the ORM data packets that a purchase order carries for a
 * supplier's business, finance and location settings, and for units of measure with their
 * conversion rows. Each nested class wraps one DynamicObject. Its static DynamicProperty fields
 * are registered once, against a POOrder entity type descriptor, when the class is initialized.
 * Every getter reads its value from the wrapped DataEntity through that descriptor and casts it to
 * the declared type. Reference fields come in pairs: a complex property marked DbIgnore that
 * yields the referenced packet as a view, and a simple long property bound to the table column
 * that stores the referenced Id.
 */
using System.ComponentModel;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    /// <summary>
    /// 采购订单
    ///<remarks>自动生成类，请不要直接修改此类。</remarks>
    /// </summary>
    public partial class POOrder : Kingdee.BOS.Core.Util.IdView
    {
        #region 实体类
        #region Supplier
        /// <summary>
        /// 供应商
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        public partial class Supplier : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
        }
        #endregion
        #region SupplierBusiness
        /// <summary>
        /// 采购业务信息实体
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        [Description("采购业务信息实体")]
        public class SupplierBusiness : Kingdee.BOS.Core.Util.IdView
        {
            #region 构造函数
            /// <summary>
            /// 绑定到数据对象上
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public SupplierBusiness(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// 隐式转换为采购业务信息实体视图
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public static implicit operator SupplierBusiness(DynamicObject obj)
            {
                // A null packet converts to a null view rather than to a view bound to nothing.
                // Code that converts an empty reference value therefore gets null back and must
                // check it before reading any property.
                if (obj == null) return null;
                // Each conversion builds a fresh wrapper, so converting the same packet twice
                // gives two view objects that share one underlying DynamicObject.
                return new SupplierBusiness(obj);
            }
            #endregion

            #region 属性
            /// <summary>
            /// 采购价格表
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PriceListIDProperty = POOrder.SupplierBusinessType.RegisterComplexProperty("PriceListID", POOrder.PUR_PriceCategoryType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Returns the referenced price-list packet as a view. Its property is registered with
            /// DbIgnoreAttribute, so it maps no column of its own. The stored link is the
            /// FPRICELISTID value that PriceListID_Id reads.
            /// </summary>
            public POOrder.PUR_PriceCategory PriceListID
            {
                // Only a getter is declared, so the reference can only be changed through the
                // DynamicObject held in DataEntity.
                get
                {
                    // The stored object is first cast to DynamicObject and then converted to the
                    // view type. If the reference is empty, the outcome is whatever that type's
                    // conversion from DynamicObject returns; the conversions written in this file
                    // return null.
                    return (POOrder.PUR_PriceCategory)(DynamicObject)PriceListIDProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 采购价格表
            /// <remarks>属性不能为空，表字段: FPRICELISTID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty PriceListID_IdProperty = POOrder.SupplierBusinessType.RegisterSimpleProperty("PriceListID_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FPRICELISTID"});
            /// <summary>
            /// Gives the column value behind the PriceListID reference. Use it when only the key is
            /// needed, for example to compare two orders' price lists.
            /// </summary>
            public long PriceListID_Id
            {
                get
                {
                    // The cast unboxes the stored object, so the packet must hold a boxed long
                    // here. A null value throws a NullReferenceException and a boxed int throws an
                    // InvalidCastException, rather than either one yielding zero.
                    return (long)PriceListID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 结算方式
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty SettleTypeIdProperty = POOrder.SupplierBusinessType.RegisterComplexProperty("SettleTypeId", POOrder.BD_SETTLETYPEType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Settlement method of the business settings. It is registered with BD_SETTLETYPEType,
            /// the same descriptor used by LocSettleTypeId on SupplierLocation, so both getters
            /// return the same view type.
            /// </summary>
            public POOrder.BD_SETTLETYPE SettleTypeId
            {
                get
                {
                    // Nothing is cached here. Each read goes back to the packet, so a change made
                    // to the packet is seen on the next read.
                    return (POOrder.BD_SETTLETYPE)(DynamicObject)SettleTypeIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 结算方式
            /// <remarks>属性不能为空，表字段: FSETTLETYPEID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty SettleTypeId_IdProperty = POOrder.SupplierBusinessType.RegisterSimpleProperty("SettleTypeId_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FSETTLETYPEID"});
            /// <summary>
            /// The alias FSETTLETYPEID is a plain string. SupplierLocation names the same column
            /// for LocSettleTypeId_Id, so renaming the column means editing both registrations.
            /// </summary>
            public long SettleTypeId_Id
            {
                get
                {
                    return (long)SettleTypeId_IdProperty.GetValue(this.DataEntity);
                }
            }
            #endregion

            #region 扩展方法
            // 无
            #endregion
        }
        #endregion
        #region SupplierFinance
        /// <summary>
        /// 财务设置实体
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        [Description("财务设置实体")]
        public class SupplierFinance : Kingdee.BOS.Core.Util.IdView
        {
            #region 构造函数
            /// <summary>
            /// 绑定到数据对象上
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public SupplierFinance(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// 隐式转换为财务设置实体视图
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public static implicit operator SupplierFinance(DynamicObject obj)
            {
                // Follows the same null-in, null-out rule as the other views, so a finance packet
                // that is absent yields no view.
                if (obj == null) return null;
                return new SupplierFinance(obj);
            }
            #endregion

            #region 属性
            /// <summary>
            /// 预付百分比
            /// <remarks>属性不能为空，表字段: FPAYADVANCEAMOUNT
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PayAdvanceAmountProperty = POOrder.SupplierFinanceType.RegisterSimpleProperty("PayAdvanceAmount", typeof(decimal), null, false, new SimplePropertyAttribute(){ Alias="FPAYADVANCEAMOUNT"});
            /// <summary>
            /// Returns the decimal stored in FPAYADVANCEAMOUNT exactly as held, with no scaling. A
            /// stored 30 comes back as 30, not 0.30, so any percentage arithmetic is left to the
            /// caller.
            /// </summary>
            public decimal PayAdvanceAmount
            {
                get
                {
                    // Unboxing to decimal needs a boxed decimal exactly. A double or int held in
                    // the packet would throw an InvalidCastException instead of converting.
                    return (decimal)PayAdvanceAmountProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 付款提前期
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PayConditionProperty = POOrder.SupplierFinanceType.RegisterComplexProperty("PayCondition", POOrder.BD_PaymentConditionType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Payment condition of the finance settings. SupplierLocation declares a
            /// PayConditionProperty with the same name and the same FPAYCONDITION alias, but it is
            /// a separate static field registered on a different entity type, so the two
            /// descriptors are not interchangeable.
            /// </summary>
            public POOrder.BD_PaymentCondition PayCondition
            {
                get
                {
                    // Converts the referenced condition packet to its view, so an empty reference
                    // is handled by that view type's conversion.
                    return (POOrder.BD_PaymentCondition)(DynamicObject)PayConditionProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 付款提前期
            /// <remarks>属性不能为空，表字段: FPAYCONDITION
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty PayCondition_IdProperty = POOrder.SupplierFinanceType.RegisterSimpleProperty("PayCondition_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FPAYCONDITION"});
            /// <summary>
            /// Key of the payment condition, read from FPAYCONDITION on the finance row.
            /// </summary>
            public long PayCondition_Id
            {
                get
                {
                    return (long)PayCondition_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 币别
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PayCurrencyIdProperty = POOrder.SupplierFinanceType.RegisterComplexProperty("PayCurrencyId", POOrder.BD_CurrencyType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Payment currency. BD_CurrencyType also backs SettlementCurrId on SupplierLocation,
            /// so both currency references are read through the same view type.
            /// </summary>
            public POOrder.BD_Currency PayCurrencyId
            {
                get
                {
                    return (POOrder.BD_Currency)(DynamicObject)PayCurrencyIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 币别
            /// <remarks>属性不能为空，表字段: FPAYCURRENCYID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty PayCurrencyId_IdProperty = POOrder.SupplierFinanceType.RegisterSimpleProperty("PayCurrencyId_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FPAYCURRENCYID"});
            /// <summary>
            /// Currency key from FPAYCURRENCYID. Like the other Id getters, it needs a boxed long
            /// in the packet.
            /// </summary>
            public long PayCurrencyId_Id
            {
                get
                {
                    return (long)PayCurrencyId_IdProperty.GetValue(this.DataEntity);
                }
            }
            #endregion

            #region 扩展方法
            // 无
            #endregion
        }
        #endregion
        #region SupplierLocation
        /// <summary>
        /// 供应商地点实体
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        [Description("供应商地点实体")]
        public class SupplierLocation : Kingdee.BOS.Core.Util.IdView
        {
            #region 构造函数
            /// <summary>
            /// 绑定到数据对象上
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public SupplierLocation(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// 隐式转换为供应商地点实体视图
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public static implicit operator SupplierLocation(DynamicObject obj)
            {
                // As with the other views, a missing location packet gives null, not an empty
                // view.
                if (obj == null) return null;
                return new SupplierLocation(obj);
            }
            #endregion

            #region 属性
            /// <summary>
            /// 供应商店铺
            /// <remarks>属性不能为空，表字段: FADDRESS
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty AddressProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("Address", typeof(string), null, false, new SimplePropertyAttribute(){ Alias="FADDRESS"});
            /// <summary>
            /// Address text from FADDRESS. String is a reference type, so a missing value comes
            /// back as null without an exception, unlike the long, decimal and bool getters.
            /// </summary>
            public string Address
            {
                get
                {
                    // The cast is a reference conversion. A null value gives a null string, and
                    // callers that format or compare it must allow for that.
                    return (string)AddressProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 联系人
            /// <remarks>属性不能为空，表字段: FCONTACT
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty ContactProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("Contact", typeof(string), null, false, new SimplePropertyAttribute(){ Alias="FCONTACT"});
            /// <summary>
            /// Contact text from FCONTACT. It follows the same null behaviour as Address.
            /// </summary>
            public string Contact
            {
                get
                {
                    return (string)ContactProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 默认折扣表
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty DefaultDiscountListIDProperty = POOrder.SupplierLocationType.RegisterComplexProperty("DefaultDiscountListID", POOrder.BD_PurDiscountType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Default discount list of the location, returned as a BD_PurDiscount view of the
            /// referenced packet. It is paired with DefaultDiscountListID_Id, which holds the key.
            /// </summary>
            public POOrder.BD_PurDiscount DefaultDiscountListID
            {
                get
                {
                    return (POOrder.BD_PurDiscount)(DynamicObject)DefaultDiscountListIDProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 默认折扣表
            /// <remarks>属性不能为空，表字段: FDEFAULTDISCOUNTLISTID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty DefaultDiscountListID_IdProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("DefaultDiscountListID_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FDEFAULTDISCOUNTLISTID"});
            /// <summary>
            /// Key column FDEFAULTDISCOUNTLISTID behind DefaultDiscountListID.
            /// </summary>
            public long DefaultDiscountListID_Id
            {
                get
                {
                    return (long)DefaultDiscountListID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 默认采购价格表
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty DefaultPriceListIDProperty = POOrder.SupplierLocationType.RegisterComplexProperty("DefaultPriceListID", POOrder.PUR_PriceCategoryType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Default price list of the location. It uses PUR_PriceCategoryType, the same
            /// descriptor as PriceListID on SupplierBusiness, so both yield PUR_PriceCategory
            /// views.
            /// </summary>
            public POOrder.PUR_PriceCategory DefaultPriceListID
            {
                get
                {
                    return (POOrder.PUR_PriceCategory)(DynamicObject)DefaultPriceListIDProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 默认采购价格表
            /// <remarks>属性不能为空，表字段: FDEFAULTPRICELISTID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty DefaultPriceListID_IdProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("DefaultPriceListID_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FDEFAULTPRICELISTID"});
            /// <summary>
            /// Key of the default price list, read from FDEFAULTPRICELISTID.
            /// </summary>
            public long DefaultPriceListID_Id
            {
                get
                {
                    return (long)DefaultPriceListID_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 默认收款方
            /// <remarks>属性不能为空，表字段: FISDEFAULTPAYEE
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty IsDefaultPayeeProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("IsDefaultPayee", typeof(bool), null, false, new SimplePropertyAttribute(){ Alias="FISDEFAULTPAYEE", DbType =System.Data.DbType.StringFixedLength});
            /// <summary>
            /// The registration sets DbType to StringFixedLength, so the column is declared as
            /// fixed-length text while the property type is bool. The getter still unboxes a bool,
            /// so the packet must already hold a bool when this is read.
            /// </summary>
            public bool IsDefaultPayee
            {
                get
                {
                    // A null in the packet makes this unboxing throw. An unset flag is not read as
                    // false.
                    return (bool)IsDefaultPayeeProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 是否结算部门
            /// <remarks>属性不能为空，表字段: FISDEFAULTSETTLE
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty IsDefaultSettleProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("IsDefaultSettle", typeof(bool), null, false, new SimplePropertyAttribute(){ Alias="FISDEFAULTSETTLE", DbType =System.Data.DbType.StringFixedLength});
            /// <summary>
            /// Uses the same bool-over-fixed-length-text mapping as IsDefaultPayee, with column
            /// FISDEFAULTSETTLE.
            /// </summary>
            public bool IsDefaultSettle
            {
                get
                {
                    return (bool)IsDefaultSettleProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 默认供货方
            /// <remarks>属性不能为空，表字段: FISDEFAULTSUPPLY
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty IsDefaultSupplyProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("IsDefaultSupply", typeof(bool), null, false, new SimplePropertyAttribute(){ Alias="FISDEFAULTSUPPLY", DbType =System.Data.DbType.StringFixedLength});
            /// <summary>
            /// This is the third flag with that mapping, bound to FISDEFAULTSUPPLY. All three flags
            /// are independent properties, and nothing here checks them against each other.
            /// </summary>
            public bool IsDefaultSupply
            {
                get
                {
                    return (bool)IsDefaultSupplyProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 结算方式
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty LocSettleTypeIdProperty = POOrder.SupplierLocationType.RegisterComplexProperty("LocSettleTypeId", POOrder.BD_SETTLETYPEType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Settlement method of the location. The Loc prefix keeps the property name apart from
            /// SettleTypeId, while the paired key still maps the FSETTLETYPEID column.
            /// </summary>
            public POOrder.BD_SETTLETYPE LocSettleTypeId
            {
                get
                {
                    // Converts the referenced settlement packet through the BD_SETTLETYPE view
                    // type, just as SupplierBusiness.SettleTypeId does.
                    return (POOrder.BD_SETTLETYPE)(DynamicObject)LocSettleTypeIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 结算方式
            /// <remarks>属性不能为空，表字段: FSETTLETYPEID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty LocSettleTypeId_IdProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("LocSettleTypeId_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FSETTLETYPEID"});
            /// <summary>
            /// Key of the location's settlement method, read from FSETTLETYPEID on this location
            /// entity.
            /// </summary>
            public long LocSettleTypeId_Id
            {
                get
                {
                    return (long)LocSettleTypeId_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 名称
            /// <remarks>属性不能为空，表字段: FNAME
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty NameProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute(){ Alias="FNAME"});
            /// <summary>
            /// Name text of the location row from FNAME. It is read as a plain string with no
            /// language or fallback handling here.
            /// </summary>
            public string Name
            {
                get
                {
                    return (string)NameProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 编码
            /// <remarks>属性不能为空，表字段: FNUMBER
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty NumberProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("Number", typeof(string), null, false, new SimplePropertyAttribute(){ Alias="FNUMBER"});
            /// <summary>
            /// Number text from FNUMBER, stored and returned as a string, not as a numeric type.
            /// </summary>
            public string Number
            {
                get
                {
                    return (string)NumberProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 付款方式
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PayConditionProperty = POOrder.SupplierLocationType.RegisterComplexProperty("PayCondition", POOrder.BD_PaymentConditionType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Payment condition of the location. This is a separate descriptor from
            /// SupplierFinance.PayConditionProperty even though it has the same name and alias.
            /// </summary>
            public POOrder.BD_PaymentCondition PayCondition
            {
                get
                {
                    return (POOrder.BD_PaymentCondition)(DynamicObject)PayConditionProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 付款方式
            /// <remarks>属性不能为空，表字段: FPAYCONDITION
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty PayCondition_IdProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("PayCondition_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FPAYCONDITION"});
            /// <summary>
            /// Key of the location's payment condition, from FPAYCONDITION.
            /// </summary>
            public long PayCondition_Id
            {
                get
                {
                    return (long)PayCondition_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 币别
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty SettlementCurrIdProperty = POOrder.SupplierLocationType.RegisterComplexProperty("SettlementCurrId", POOrder.BD_CurrencyType, false,new DbIgnoreAttribute());
            /// <summary>
            /// Settlement currency of the location, read as a BD_Currency view.
            /// </summary>
            public POOrder.BD_Currency SettlementCurrId
            {
                get
                {
                    return (POOrder.BD_Currency)(DynamicObject)SettlementCurrIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// 币别
            /// <remarks>属性不能为空，表字段: FSETTLEMENTCURRID
            /// 基础资料Id</remarks>
            /// </summary>
            public static readonly DynamicProperty SettlementCurrId_IdProperty = POOrder.SupplierLocationType.RegisterSimpleProperty("SettlementCurrId_Id", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FSETTLEMENTCURRID"});
            /// <summary>
            /// Key of the settlement currency, from FSETTLEMENTCURRID.
            /// </summary>
            public long SettlementCurrId_Id
            {
                get
                {
                    return (long)SettlementCurrId_IdProperty.GetValue(this.DataEntity);
                }
            }
            #endregion

            #region 扩展方法
            // 无
            #endregion
        }
        #endregion
        #region UNIT
        /// <summary>
        /// 计量单位实体
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        [Description("计量单位实体")]
        public class UNIT : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            #region 构造函数
            /// <summary>
            /// 绑定到数据对象上
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public UNIT(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// 隐式转换为计量单位实体视图
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public static implicit operator UNIT(DynamicObject obj)
            {
                // A null unit packet converts to a null UNIT, so material or entry code that reads
                // an empty unit reference must check for null.
                if (obj == null) return null;
                return new UNIT(obj);
            }
            #endregion

            #region 属性
            /// <summary>
            /// Id
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// <para>表信息：T_BD_UNIT.FUNITID</para></remarks>
            /// </summary>
            public static readonly DynamicProperty IdProperty = POOrder.UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true){ Alias="FUNITID"});
            /// <summary>
            /// Id
            /// <remarks>属性不能为空
            /// </remarks>
            /// </summary>
            public long Id
            {
                // Reads the FUNITID column. Id is the only property in this file registered with
                // SimplePropertyAttribute(true), and it unboxes a long like the other keys.
                get
                {
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 精度
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty PrecisionProperty = POOrder.UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false, new SimplePropertyAttribute(){ Alias="FPRECISION"});
            /// <summary>
            /// Precision is stored as a long and returned unchanged. This view applies no rounding
            /// with it.
            /// </summary>
            public long Precision
            {
                get
                {
                    return (long)PrecisionProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 单位换算明细
            /// <remarks>属性不能为空：被扩展将可以被重写
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty UNITCONVERTRATEListProperty = POOrder.UNITType.RegisterCollectionProperty("UNITCONVERTRATE", POOrder.UNITCONVERTRATEType, null);
            /// <summary>
            /// 单位换算明细
            /// </summary>
            private DynamicObjectViewCollection<POOrder.UNITCONVERTRATE> _UNITCONVERTRATEList;

            /// <summary>
            /// Rows of unit conversion, registered under the name UNITCONVERTRATE with
            /// UNITCONVERTRATEType as the row type, so each row is seen through the UNITCONVERTRATE
            /// view declared below.
            /// </summary>
            public DynamicObjectViewCollection<POOrder.UNITCONVERTRATE> UNITCONVERTRATEList
            {
                get
                {
                    // The ?? assigns the wrapper only on the first read. From then on, the same
                    // wrapper is returned and the collection is not read from the packet again.
                    _UNITCONVERTRATEList = _UNITCONVERTRATEList ?? new DynamicObjectViewCollection<POOrder.UNITCONVERTRATE>((DynamicObjectCollection)UNITCONVERTRATEListProperty.GetValue(this.DataEntity));
                    // Callers receive the cached wrapper, so two reads give the same object.
                    return _UNITCONVERTRATEList;
                }
            }
            #endregion

            #region 扩展方法
            // 无
            #endregion
        }
        #endregion
        #region UNITCONVERTRATE
        /// <summary>
        /// 单位换算明细实体
        ///<remarks>自动生成类，请不要直接修改此类。</remarks>
        /// </summary>
        [Description("单位换算明细实体")]
        public class UNITCONVERTRATE : Kingdee.BOS.Core.Util.IdView
        {
            #region 构造函数
            /// <summary>
            /// 绑定到数据对象上
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public UNITCONVERTRATE(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// 隐式转换为单位换算明细实体视图
            /// </summary>
            /// <param name="obj">绑定的数据包实体</param>
            public static implicit operator UNITCONVERTRATE(DynamicObject obj)
            {
                // A null row converts to null, keeping the same conversion rule as the parent UNIT
                // view.
                if (obj == null) return null;
                return new UNITCONVERTRATE(obj);
            }
            #endregion

            #region 属性
            /// <summary>
            /// 换算方式
            /// <remarks>属性不能为空，表字段: FCONVERTTYPE
            /// </remarks>
            /// </summary>
            public static readonly DynamicProperty ConvertTypeProperty = POOrder.UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false, new SimplePropertyAttribute(){ Alias="FCONVERTTYPE"});
            /// <summary>
            /// Conversion type text from FCONVERTTYPE, returned as stored. Its values are not
            /// interpreted anywhere in this file.
            /// </summary>
            public string ConvertType
            {
                get
                {
                    return (string)ConvertTypeProperty.GetValue(this.DataEntity);
                }
            }
            #endregion

            #region 扩展方法
            // 无
            #endregion
        }
        #endregion
        #endregion
    }
}
