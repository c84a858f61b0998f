/*
 * Gives typed access to two parts of a delivery notice's dynamic data: its tax entry rows and its
 * finance information block. Each nested class first registers its fields as static
 * DynamicProperty objects on an entity type held by SAL_DELIVERYNOTICE, pairing a property name
 * and CLR type with a table column alias. These registrations run once, in declaration order, as
 * part of the class's static initialization. An instance then wraps one DynamicObject, and each
 * typed property reads through the matching DynamicProperty and casts the boxed result. Most
 * writes go through the base view's SetValue with a field key; Seq is the exception and writes to
 * its DynamicProperty directly. Every reference field comes as a pair: a read-only object view and
 * a writable long id column.
 */
using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 发货通知单
    /// </summary>
    public partial class SAL_DELIVERYNOTICE : Kingdee.BOS.Core.Util.IdView
    {
        #region SAL_DELIVERYNOTICEENTRYTAX
        /// <summary>
        /// 发货通知单税分录
        /// </summary>
        public class SAL_DELIVERYNOTICEENTRYTAX : Kingdee.BOS.Core.Util.IdView
        {
            #region Metadata

            /// <summary>
            /// 买家代扣代缴
            /// </summary>
            public static readonly DynamicProperty BuyerWithholdingProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "BuyerWithholding",	//属性名
                typeof(System.Boolean), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBUYERWITHHOLDING",//表字段名
                    DbType = System.Data.DbType.StringFixedLength,//数据库类型
                }
            );

            /// <summary>
            /// 扣除金额
            /// </summary>
            public static readonly DynamicProperty CostAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "CostAmount",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FCOSTAMOUNT",//表字段名
                }
            );

            /// <summary>
            /// 扣除比例
            /// </summary>
            public static readonly DynamicProperty CostPercentProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "CostPercent",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FCOSTPERCENT",//表字段名
                }
            );

            /// <summary>
            /// 卖家代扣代缴
            /// </summary>
            public static readonly DynamicProperty SellerWithholdingProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "SellerWithholding",	//属性名
                typeof(System.Boolean), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FSELLERWITHHOLDING",//表字段名
                    DbType = System.Data.DbType.StringFixedLength,//数据库类型
                }
            );

            /// <summary>
            /// 分录序号
            /// </summary>
            public static readonly DynamicProperty SeqProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "Seq",	//属性名
                typeof(System.Int32), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FSeq",//表字段名
                }
            );

            /// <summary>
            /// 税额
            /// </summary>
            public static readonly DynamicProperty TaxAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "TaxAmount",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FTAXAMOUNT",//表字段名
                }
            );

            /// <summary>
            /// 税率(%)
            /// </summary>
            public static readonly DynamicProperty TaxRateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "TaxRate",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FTAXRATE",//表字段名
                }
            );

            /// <summary>
            /// 税率
            /// </summary>
            public static readonly DynamicProperty TaxRateIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterComplexProperty
            (
                "TaxRateId",	//属性名
                SAL_DELIVERYNOTICE.BillHeadType, 	//属性类型
                false,
                new DbIgnoreAttribute()
            );

            /// <summary>
            /// 税率
            /// </summary>
            public static readonly DynamicProperty TaxRateId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "TaxRateId_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FTAXRATEID",//表字段名
                }
            );

            /// <summary>
            /// 是否价外税
            /// </summary>
            public static readonly DynamicProperty VATProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRYTAXType.RegisterSimpleProperty
            (
                "VAT",	//属性名
                typeof(System.Boolean), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FVAT",//表字段名
                    DbType = System.Data.DbType.StringFixedLength,//数据库类型
                }
            );
            #endregion

            /// <summary>
            /// Hands the tax-entry row to the base view. The properties below reach that row again
            /// through DataEntity and use the DynamicProperty objects registered above, so the row
            /// needs those properties present for the reads and writes to find them.
            /// </summary>
            public SAL_DELIVERYNOTICEENTRYTAX(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Same wrapping, but also passes an IDynamicFormModel to the base view. The setters
            /// below call the base view's SetValue, so whatever that method does with the model is
            /// decided there, not in this class.
            /// </summary>
            public SAL_DELIVERYNOTICEENTRYTAX(IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : base(model, dataEntity) { }

            #region mapping DynamicObject --> IdView
            /// <summary>
            /// Lets a raw DynamicObject be assigned or passed wherever this view type is expected,
            /// with no explicit constructor call at the call site.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICEENTRYTAX(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // A non-null row gets a new view on every conversion, so converting the same row
                // twice gives two distinct view objects over one DynamicObject. Compare them by
                // their data, not by reference.
                if (null != obj)
                    return new SAL_DELIVERYNOTICEENTRYTAX(obj);

                // A null row converts to a null view rather than to a view around nothing, so a
                // null check on the result behaves like a null check on the row.
                return null;
            }
            #endregion

            #region Property
            /// <summary>
            /// 买家代扣代缴
            /// </summary>
            public bool BuyerWithholding
            {
                // Unboxes the stored value straight to bool. If the row holds null for this
                // property, the cast throws NullReferenceException. If it holds a boxed value of
                // another type, the cast throws InvalidCastException. The same holds for every
                // value-type getter in this file.
                get
                {
                    return (bool) BuyerWithholdingProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The column is registered with DbType StringFixedLength, so this bool is
                    // stored as a fixed-length string column rather than a bit. The key passed to
                    // SetValue, FBuyerWithholding, is spelled in a different case from the
                    // registered Alias FBUYERWITHHOLDING.
                    this.SetValue(BuyerWithholdingProperty, "FBuyerWithholding", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 扣除金额
            /// </summary>
            public decimal CostAmount
            {
                // Returns the decimal exactly as held in the row; no rounding, scale or sign check
                // is applied on read.
                get
                {
                    return (decimal) CostAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FCostAmount through the base view. Nothing here ties this
                    // amount to CostPercent or TaxAmount.
                    this.SetValue(CostAmountProperty, "FCostAmount", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 扣除比例
            /// </summary>
            public decimal CostPercent
            {
                // Read independently of CostAmount. No member of this class derives one from the
                // other, so if both must agree, the caller sets both.
                get
                {
                    return (decimal) CostPercentProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Any value is accepted here, including negatives or values above one hundred.
                    // Range checks, if any, are not part of this setter.
                    this.SetValue(CostPercentProperty, "FCostPercent", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 卖家代扣代缴
            /// </summary>
            public bool SellerWithholding
            {
                // Same unboxing as BuyerWithholding. A null stored value makes this getter throw
                // instead of returning false.
                get
                {
                    return (bool) SellerWithholdingProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Also stored in a fixed-length string column. This class does not stop
                    // SellerWithholding and BuyerWithholding from both being true, because each
                    // setter touches only its own property.
                    this.SetValue(SellerWithholdingProperty, "FSellerWithholding", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 分录序号
            /// </summary>
            public int Seq
            {
                // Entry sequence number, held as Int32 and mapped to FSeq. The cast throws if the
                // row holds null or a boxed long.
                get
                {
                    return (int) SeqProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Unlike every other setter in this file, this one writes straight to the
                    // DynamicProperty instead of calling the base view's SetValue. No field key is
                    // passed, so whatever SetValue does for the other fields is not done when Seq
                    // changes.
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }

            /// <summary>
            /// 税额
            /// </summary>
            public decimal TaxAmount
            {
                // Returns the stored tax amount. This class does not recompute it from TaxRate or
                // from any base amount.
                get
                {
                    return (decimal) TaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FTaxAmount only. Callers that change TaxRate must update
                    // this value themselves if the two should stay consistent, because neither
                    // setter touches the other.
                    this.SetValue(TaxAmountProperty, "FTaxAmount", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 税率(%)
            /// </summary>
            public decimal TaxRate
            {
                // A decimal rate stored in FTAXRATE, separate from the TaxRateId reference.
                // Setting TaxRateId_Id does not change this figure in this class, and setting this
                // figure does not change the id.
                get
                {
                    return (decimal) TaxRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FTaxRate. The value is not validated or rounded here.
                    this.SetValue(TaxRateProperty, "FTaxRate", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 税率
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.BillHead TaxRateId
            {
                // Read-only view of the linked rate record. Its property is marked
                // DbIgnoreAttribute, so the ORM does not map it to a column; the stored link is
                // TaxRateId_Id in FTAXRATEID. To change the reference, set that id.
                get
                {
                    // GetValue returns object. The inner cast to DynamicObject makes the outer
                    // cast go through the conversion from DynamicObject to the
                    // SAL_DELIVERYNOTICE.BillHead view, so each read builds its view from the
                    // currently loaded object.
                    return (SAL_DELIVERYNOTICE.BillHead) (DynamicObject) TaxRateIdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 税率
            /// </summary>
            public long TaxRateId_Id
            {
                // The long key of the linked rate, stored in FTAXRATEID. Reading it does not load
                // or check the referenced record.
                get
                {
                    return (long) TaxRateId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes only the id under key FTaxRateId. Whether the TaxRateId object is
                    // refreshed to match is up to the base view's SetValue, not this class.
                    this.SetValue(TaxRateId_IdProperty, "FTaxRateId", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 是否价外税
            /// </summary>
            public bool VAT
            {
                // A flag kept separate from the finance block's IsIncludedTax. The two are not
                // linked anywhere in this file, so each must be set on its own.
                get
                {
                    return (bool) VATProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Like the withholding flags, this bool is registered with DbType
                    // StringFixedLength, so it is stored as a fixed-length string column.
                    this.SetValue(VATProperty, "FVAT", this.DataEntity , value);
                }
            }
            #endregion
        }
        #endregion
        #region SAL_DELIVERYNOTICEFIN
        /// <summary>
        /// 发货通知单财务信息
        /// </summary>
        public partial class SAL_DELIVERYNOTICEFIN : Kingdee.BOS.Core.Util.IdView
        {
            #region Metadata

            /// <summary>
            /// 结算总金额
            /// </summary>
            public static readonly DynamicProperty BillAllAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillAllAmount",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillAllAmount",//表字段名
                }
            );

            /// <summary>
            /// 结算本位币总金额
            /// </summary>
            public static readonly DynamicProperty BillAllAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillAllAmount_LC",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillAllAmount_LC",//表字段名
                }
            );

            /// <summary>
            /// 结算金额
            /// </summary>
            public static readonly DynamicProperty BillAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillAmount",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillAmount",//表字段名
                }
            );

            /// <summary>
            /// 结算本位币金额
            /// </summary>
            public static readonly DynamicProperty BillAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillAmount_LC",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillAmount_LC",//表字段名
                }
            );

            /// <summary>
            /// 结算税额
            /// </summary>
            public static readonly DynamicProperty BillTaxAmountProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillTaxAmount",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillTaxAmount",//表字段名
                }
            );

            /// <summary>
            /// 本位币结算税额
            /// </summary>
            public static readonly DynamicProperty BillTaxAmount_LCProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "BillTaxAmount_LC",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FBillTaxAmount_LC",//表字段名
                }
            );

            /// <summary>
            /// 现金折扣组合
            /// </summary>
            public static readonly DynamicProperty DiscountListIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "DiscountListId",	//属性名
                SAL_DELIVERYNOTICE.SAL_DISCOUNTLISTType, 	//属性类型
                false
            );

            /// <summary>
            /// 现金折扣组合
            /// </summary>
            public static readonly DynamicProperty DiscountListId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "DiscountListId_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FDiscountListId",//表字段名
                }
            );

            /// <summary>
            /// 汇率
            /// </summary>
            public static readonly DynamicProperty ExchangeRateProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "ExchangeRate",	//属性名
                typeof(System.Decimal), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FExchangeRate",//表字段名
                }
            );

            /// <summary>
            /// 汇率类型
            /// </summary>
            public static readonly DynamicProperty ExchangeTypeIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "ExchangeTypeID",	//属性名
                SAL_DELIVERYNOTICE.BD_RATETYPEType, 	//属性类型
                false
            );

            /// <summary>
            /// 汇率类型
            /// </summary>
            public static readonly DynamicProperty ExchangeTypeID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "ExchangeTypeID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FExchangeTypeID",//表字段名
                }
            );

            /// <summary>
            /// 含税
            /// </summary>
            public static readonly DynamicProperty IsIncludedTaxProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "IsIncludedTax",	//属性名
                typeof(System.Boolean), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FIsIncludedTax",//表字段名
                }
            );

            /// <summary>
            /// 本位币
            /// </summary>
            public static readonly DynamicProperty LocalCurrIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "LocalCurrID",	//属性名
                SAL_DELIVERYNOTICE.BD_CURRENCYType, 	//属性类型
                false
            );

            /// <summary>
            /// 本位币
            /// </summary>
            public static readonly DynamicProperty LocalCurrID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "LocalCurrID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FLocalCurrID",//表字段名
                }
            );

            /// <summary>
            /// 价目表
            /// </summary>
            public static readonly DynamicProperty PriceListIdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "PriceListId",	//属性名
                SAL_DELIVERYNOTICE.SAL_PRICELISTType, 	//属性类型
                false
            );

            /// <summary>
            /// 价目表
            /// </summary>
            public static readonly DynamicProperty PriceListId_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "PriceListId_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FPriceListId",//表字段名
                }
            );

            /// <summary>
            /// 收款组织
            /// </summary>
            public static readonly DynamicProperty ReceiptOrgIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "ReceiptOrgID",	//属性名
                SAL_DELIVERYNOTICE.OrganizationType, 	//属性类型
                false
            );

            /// <summary>
            /// 收款组织
            /// </summary>
            public static readonly DynamicProperty ReceiptOrgID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "ReceiptOrgID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FReceiptOrgID",//表字段名
                }
            );

            /// <summary>
            /// 结算币别
            /// </summary>
            public static readonly DynamicProperty SettleCurrIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "SettleCurrID",	//属性名
                SAL_DELIVERYNOTICE.BD_CURRENCYType, 	//属性类型
                false
            );

            /// <summary>
            /// 结算币别
            /// </summary>
            public static readonly DynamicProperty SettleCurrID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "SettleCurrID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FSettleCurrID",//表字段名
                }
            );

            /// <summary>
            /// 结算组织
            /// </summary>
            public static readonly DynamicProperty SettleOrgIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "SettleOrgID",	//属性名
                SAL_DELIVERYNOTICE.OrganizationType, 	//属性类型
                false
            );

            /// <summary>
            /// 结算组织
            /// </summary>
            public static readonly DynamicProperty SettleOrgID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "SettleOrgID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FSettleOrgID",//表字段名
                }
            );

            /// <summary>
            /// 结算方式
            /// </summary>
            public static readonly DynamicProperty SettleTypeIDProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterComplexProperty
            (
                "SettleTypeID",	//属性名
                SAL_DELIVERYNOTICE.BD_SETTLETYPEType, 	//属性类型
                false
            );

            /// <summary>
            /// 结算方式
            /// </summary>
            public static readonly DynamicProperty SettleTypeID_IdProperty = SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEFINType.RegisterSimpleProperty
            (
                "SettleTypeID_Id",	//属性名
                typeof(System.Int64), 	//属性类型
                null,		//动态类型
                false,	//是否允许为空
                new SimplePropertyAttribute()
                {//简单类型特性
                    Alias = "FSettleTypeID",//表字段名
                }
            );
            #endregion

            /// <summary>
            /// Wraps the finance-information row. As with the tax entry, every property below acts
            /// on DataEntity through the DynamicProperty objects registered on
            /// SAL_DELIVERYNOTICEFINType.
            /// </summary>
            public SAL_DELIVERYNOTICEFIN(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Model-aware variant of the wrapper; the model goes to the base view, whose SetValue
            /// the setters below call.
            /// </summary>
            public SAL_DELIVERYNOTICEFIN(IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : base(model, dataEntity) { }

            #region mapping DynamicObject --> IdView
            /// <summary>
            /// Same null-preserving conversion as the tax entry view, applied to finance rows: null
            /// stays null, and anything else gets a new wrapper on each conversion.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICEFIN(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                if (null != obj)
                    return new SAL_DELIVERYNOTICEFIN(obj);

                return null;
            }
            #endregion

            #region Property
            /// <summary>
            /// 结算总金额
            /// </summary>
            public decimal BillAllAmount
            {
                // Settlement total as stored. No member here sums entry lines or checks this total
                // against BillAmount plus BillTaxAmount.
                get
                {
                    return (decimal) BillAllAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FBillAllAmount. The _LC counterpart is not touched, so both
                    // must be written when either changes.
                    this.SetValue(BillAllAmountProperty, "FBillAllAmount", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算本位币总金额
            /// </summary>
            public decimal BillAllAmount_LC
            {
                // Local-currency counterpart with its own column, FBillAllAmount_LC. This class
                // never derives it from BillAllAmount and ExchangeRate.
                get
                {
                    return (decimal) BillAllAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Stored as given. A mismatch with BillAllAmount multiplied by ExchangeRate is
                    // neither detected nor corrected here.
                    this.SetValue(BillAllAmount_LCProperty, "FBillAllAmount_LC", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算金额
            /// </summary>
            public decimal BillAmount
            {
                // Settlement amount read as stored, independent of BillTaxAmount and BillAllAmount
                // in this class.
                get
                {
                    return (decimal) BillAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FBillAmount. The totals and the local-currency fields are
                    // left unchanged.
                    this.SetValue(BillAmountProperty, "FBillAmount", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算本位币金额
            /// </summary>
            public decimal BillAmount_LC
            {
                // Local-currency amount in its own column, FBillAmount_LC, with no conversion
                // performed on read.
                get
                {
                    return (decimal) BillAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Written separately from BillAmount. Keeping the two in step, for example
                    // through ExchangeRate, is left to whoever sets them.
                    this.SetValue(BillAmount_LCProperty, "FBillAmount_LC", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算税额
            /// </summary>
            public decimal BillTaxAmount
            {
                // Settlement tax amount, stored independently of the tax entry rows' TaxAmount
                // values. Nothing in this file adds those rows up into it.
                get
                {
                    return (decimal) BillTaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FBillTaxAmount and changes no other amount.
                    this.SetValue(BillTaxAmountProperty, "FBillTaxAmount", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 本位币结算税额
            /// </summary>
            public decimal BillTaxAmount_LC
            {
                // Local-currency tax amount with its own column, FBillTaxAmount_LC; not derived
                // from BillTaxAmount here.
                get
                {
                    return (decimal) BillTaxAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Written on its own, like every other _LC setter in this class.
                    this.SetValue(BillTaxAmount_LCProperty, "FBillTaxAmount_LC", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 现金折扣组合
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.SAL_DISCOUNTLIST DiscountListId
            {
                // Read-only object view of the cash discount list. To change the link, set
                // DiscountListId_Id.
                get
                {
                    // The inner cast to DynamicObject routes the outer cast through the conversion
                    // to the SAL_DELIVERYNOTICE.SAL_DISCOUNTLIST view, built from whatever object
                    // GetValue returns.
                    return (SAL_DELIVERYNOTICE.SAL_DISCOUNTLIST) (DynamicObject) DiscountListIdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 现金折扣组合
            /// </summary>
            public long DiscountListId_Id
            {
                // Id of the linked discount list, stored in FDiscountListId as a long. The
                // unboxing cast throws if the row holds null.
                get
                {
                    return (long) DiscountListId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes only the id under key FDiscountListId. Any reload of DiscountListId
                    // depends on the base view's SetValue.
                    this.SetValue(DiscountListId_IdProperty, "FDiscountListId", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 汇率
            /// </summary>
            public decimal ExchangeRate
            {
                // Returned as stored. This class never divides by the rate or uses it in a
                // conversion, so a zero or negative value is not rejected on read.
                get
                {
                    return (decimal) ExchangeRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FExchangeRate. The _LC amounts are not recomputed when the
                    // rate changes.
                    this.SetValue(ExchangeRateProperty, "FExchangeRate", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 汇率类型
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.BD_RATETYPE ExchangeTypeID
            {
                // Read-only view of the rate type record, typed as SAL_DELIVERYNOTICE.BD_RATETYPE.
                // To change it, set ExchangeTypeID_Id.
                get
                {
                    // The double cast builds the BD_RATETYPE view from the DynamicObject that the
                    // complex property returns.
                    return (SAL_DELIVERYNOTICE.BD_RATETYPE) (DynamicObject) ExchangeTypeIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 汇率类型
            /// </summary>
            public long ExchangeTypeID_Id
            {
                get
                {
                    // Unboxes the stored Int64 id of the rate type, mapped to FExchangeTypeID.
                    return (long) ExchangeTypeID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes the id under key FExchangeTypeID. ExchangeRate is left as it was.
                    this.SetValue(ExchangeTypeID_IdProperty, "FExchangeTypeID", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 含税
            /// </summary>
            public bool IsIncludedTax
            {
                // Unlike the boolean columns of the tax entry, this one is registered without a
                // DbType, so the ORM's default mapping for Boolean applies to FIsIncludedTax.
                get
                {
                    return (bool) IsIncludedTaxProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FIsIncludedTax. The amounts above are not recalculated when
                    // this flag changes.
                    this.SetValue(IsIncludedTaxProperty, "FIsIncludedTax", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 本位币
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.BD_CURRENCY LocalCurrID
            {
                // Read-only currency view. It shares SAL_DELIVERYNOTICE.BD_CURRENCY with
                // SettleCurrID, and nothing here requires the two currencies to match or to
                // differ.
                get
                {
                    // Converts the linked currency DynamicObject into the BD_CURRENCY view through
                    // the cast.
                    return (SAL_DELIVERYNOTICE.BD_CURRENCY) (DynamicObject) LocalCurrIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 本位币
            /// </summary>
            public long LocalCurrID_Id
            {
                get
                {
                    // Stored id of the local currency, mapped to FLocalCurrID.
                    return (long) LocalCurrID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes only the id under key FLocalCurrID. ExchangeRate and the _LC amounts
                    // are unchanged.
                    this.SetValue(LocalCurrID_IdProperty, "FLocalCurrID", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 价目表
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.SAL_PRICELIST PriceListId
            {
                // Read-only view of the linked price list, typed as
                // SAL_DELIVERYNOTICE.SAL_PRICELIST. Change it through PriceListId_Id.
                get
                {
                    // Same double cast as the other reference getters, from the stored
                    // DynamicObject to the price list view.
                    return (SAL_DELIVERYNOTICE.SAL_PRICELIST) (DynamicObject) PriceListIdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 价目表
            /// </summary>
            public long PriceListId_Id
            {
                get
                {
                    // Unboxes the price list id stored in FPriceListId.
                    return (long) PriceListId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes the id under key FPriceListId. No price in this class is re-read or
                    // updated from the list.
                    this.SetValue(PriceListId_IdProperty, "FPriceListId", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 收款组织
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.Organization ReceiptOrgID
            {
                // Read-only organization view. ReceiptOrgID and SettleOrgID share
                // SAL_DELIVERYNOTICE.Organization but are independent properties with separate
                // columns.
                get
                {
                    // Builds the Organization view from the stored object through the double cast.
                    return (SAL_DELIVERYNOTICE.Organization) (DynamicObject) ReceiptOrgIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 收款组织
            /// </summary>
            public long ReceiptOrgID_Id
            {
                get
                {
                    // Stored id of the receipt organization, mapped to FReceiptOrgID.
                    return (long) ReceiptOrgID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FReceiptOrgID and does not touch SettleOrgID_Id.
                    this.SetValue(ReceiptOrgID_IdProperty, "FReceiptOrgID", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算币别
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.BD_CURRENCY SettleCurrID
            {
                // Read-only view of the settlement currency. BillAmount, BillTaxAmount and
                // BillAllAmount are plain decimals and carry no link to this currency in this
                // class.
                get
                {
                    // Builds the BD_CURRENCY view from the stored object through the cast, the
                    // same way as LocalCurrID.
                    return (SAL_DELIVERYNOTICE.BD_CURRENCY) (DynamicObject) SettleCurrIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 结算币别
            /// </summary>
            public long SettleCurrID_Id
            {
                get
                {
                    // Stored id of the settlement currency, mapped to FSettleCurrID.
                    return (long) SettleCurrID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes the id under key FSettleCurrID. ExchangeRate is not recalculated when
                    // the settlement currency changes.
                    this.SetValue(SettleCurrID_IdProperty, "FSettleCurrID", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算组织
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.Organization SettleOrgID
            {
                // Read-only view of the settlement organization. Change it through SettleOrgID_Id.
                get
                {
                    // Builds the Organization view through the double cast, as ReceiptOrgID does.
                    return (SAL_DELIVERYNOTICE.Organization) (DynamicObject) SettleOrgIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 结算组织
            /// </summary>
            public long SettleOrgID_Id
            {
                get
                {
                    // Stored id of the settlement organization, mapped to FSettleOrgID.
                    return (long) SettleOrgID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes under key FSettleOrgID only, leaving ReceiptOrgID_Id as it was.
                    this.SetValue(SettleOrgID_IdProperty, "FSettleOrgID", this.DataEntity , value);
                }
            }

            /// <summary>
            /// 结算方式
            /// </summary>
			/// <exception cref="Exception">当属性值类型为值类型，且允许为空时，返回值可能为NULL，此时会抛出异常</exception>
            public SAL_DELIVERYNOTICE.BD_SETTLETYPE SettleTypeID
            {
                // Read-only view of the settlement method, typed as
                // SAL_DELIVERYNOTICE.BD_SETTLETYPE. Change it through SettleTypeID_Id.
                get
                {
                    // Converts the stored DynamicObject into the BD_SETTLETYPE view through the
                    // cast.
                    return (SAL_DELIVERYNOTICE.BD_SETTLETYPE) (DynamicObject) SettleTypeIDProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 结算方式
            /// </summary>
            public long SettleTypeID_Id
            {
                get
                {
                    // Unboxes the settlement method id stored in FSettleTypeID. The cast throws if
                    // the row holds null.
                    return (long) SettleTypeID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes the id under key FSettleTypeID. Any refresh of SettleTypeID is up to
                    // the base view's SetValue.
                    this.SetValue(SettleTypeID_IdProperty, "FSettleTypeID", this.DataEntity , value);
                }
            }
            #endregion
        }
        #endregion
    }
}
