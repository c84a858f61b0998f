/*
 * Maps two child data packages of the return notice onto typed C# properties: a finance section
 * holding currencies, exchange rate, organizations, price and discount lists and bill totals, and
 * a per-row tax list holding rate, amount, cost share and withholding flags. Each property is
 * backed by a static DynamicProperty registered on an entity type when the class initializes;
 * getters read from the wrapped DataEntity, and most setters hand the property and its column
 * alias to the inherited SetValue. Reference fields come in pairs: a read-only object property
 * marked DbIgnore, and a long _Id property carrying the stored key, so a reference is changed by
 * writing its _Id. Implicit conversion operators let a raw DynamicObject be assigned to either
 * wrapper, and null passes through as null.
 */
using System;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Base;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;


namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 退货通知单-编辑元数据 DynamicObject
    /// </summary>
    public partial class SAL_RETURNNOTICE  : IdView
    {
    /// <summary>
    /// 财务体-数据包映射类
    /// </summary>
    public partial class SAL_RETURNNOTICEFIN : IdView
    {
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillAllAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillAllAmount"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillAllAmount
        {
            // Reads the boxed value from the wrapped DataEntity and unboxes it; the cast has to
            // match the decimal type given at registration, because unboxing a value of another
            // type throws InvalidCastException.
            get { return (decimal)BillAllAmountProperty.GetValue(this.DataEntity); }
            // Writes through the inherited SetValue, passing the DynamicProperty together with its
            // column alias FBillAllAmount, so the base view receives the database name along with
            // the new value.
            set { this.SetValue(BillAllAmountProperty, "FBillAllAmount",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillAllAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillAllAmount_LC"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillAllAmount_LC
        {
            // Uses the same read pattern as BillAllAmount but against the _LC property; each
            // getter must use the DynamicProperty declared just above it, because swapping two of
            // them would quietly return another column's value.
            get { return (decimal)BillAllAmount_LCProperty.GetValue(this.DataEntity); }
            // The alias string passed here repeats the one in the registration attribute; keeping
            // the two identical ties the write to the column the property was registered under.
            set { this.SetValue(BillAllAmount_LCProperty, "FBillAllAmount_LC",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillAmount"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillAmount
        {
            // Reads the decimal stored under the BillAmount property of this finance package.
            get { return (decimal)BillAmountProperty.GetValue(this.DataEntity); }
            // Passes alias FBillAmount, which matches the SimplePropertyAttribute alias used when
            // BillAmountProperty was registered.
            set { this.SetValue(BillAmountProperty, "FBillAmount",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillAmount_LC"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillAmount_LC
        {
            // Reads the _LC counterpart of BillAmount, which is a separate registered property
            // with its own column.
            get { return (decimal)BillAmount_LCProperty.GetValue(this.DataEntity); }
            // The setter writes only this one column; nothing here recalculates it from BillAmount
            // and ExchangeRate.
            set { this.SetValue(BillAmount_LCProperty, "FBillAmount_LC",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillTaxAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillTaxAmount"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillTaxAmount
        {
            // Reads the decimal held under the BillTaxAmount property.
            get { return (decimal)BillTaxAmountProperty.GetValue(this.DataEntity); }
            // Sends the value and alias FBillTaxAmount to the inherited SetValue; the getter and
            // setter share BillTaxAmountProperty, so a value set here is what the getter returns.
            set { this.SetValue(BillTaxAmountProperty, "FBillTaxAmount",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BillTaxAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBillTaxAmount_LC"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal BillTaxAmount_LC
        {
            // Reads the _LC tax total, which is registered independently of BillTaxAmount.
            get { return (decimal)BillTaxAmount_LCProperty.GetValue(this.DataEntity); }
            // Like the other amount setters, this stores the given value as it is, with no
            // rounding or range check in this class.
            set { this.SetValue(BillTaxAmount_LCProperty, "FBillTaxAmount_LC",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ChageConditionProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ChageCondition", ConditionType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public Condition ChageCondition
        {
            // The inner cast produces a plain DynamicObject and the outer cast converts it to the
            // Condition wrapper; there is no setter because the object property is registered with
            // DbIgnoreAttribute, so the link is changed through ChageCondition_Id.
            get { return (Condition)(DynamicObject)ChageConditionProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ChageCondition_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ChageCondition_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FChageCondition"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long ChageCondition_Id
        {
            // Holds the key of the condition under alias FChageCondition; of the pair, this is the
            // property that carries a column alias, while ChageCondition only exposes the
            // referenced object.
            get { return (long)ChageCondition_IdProperty.GetValue(this.DataEntity); }
            // Setting the key does not touch the ChageCondition object property in this class, so
            // the two can differ until something outside this wrapper refreshes the reference.
            set { this.SetValue(ChageCondition_IdProperty, "FChageCondition",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty DiscountListIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("DiscountListId", SAL_DISCOUNTLISTType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public SAL_DISCOUNTLIST DiscountListId
        {
            // Converts the stored DynamicObject to the SAL_DISCOUNTLIST wrapper in the same
            // two-step way as ChageCondition; read-only for the same reason.
            get { return (SAL_DISCOUNTLIST)(DynamicObject)DiscountListIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty DiscountListId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FDiscountListId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long DiscountListId_Id
        {
            // Returns the stored discount list key as a long.
            get { return (long)DiscountListId_IdProperty.GetValue(this.DataEntity); }
            // Changes which discount list is referenced by writing the key under alias
            // FDiscountListId.
            set { this.SetValue(DiscountListId_IdProperty, "FDiscountListId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ExchangeRateProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FExchangeRate"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal ExchangeRate
        {
            // Reads the decimal exchange rate of this finance package.
            get { return (decimal)ExchangeRateProperty.GetValue(this.DataEntity); }
            // Stores the rate exactly as given; this class applies no validation, and zero or
            // negative values pass through unchanged.
            set { this.SetValue(ExchangeRateProperty, "FExchangeRate",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ExchangeTypeIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ExchangeTypeId", BD_RATETYPEType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public BD_RATETYPE ExchangeTypeId
        {
            // Exposes the referenced rate type through the BD_RATETYPE wrapper; the cast relies on
            // a conversion defined by that wrapper, like the implicit operator at the end of this
            // class.
            get { return (BD_RATETYPE)(DynamicObject)ExchangeTypeIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ExchangeTypeId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ExchangeTypeId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FExchangeTypeId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long ExchangeTypeId_Id
        {
            // Returns the stored rate type key.
            get { return (long)ExchangeTypeId_IdProperty.GetValue(this.DataEntity); }
            // Writing this key under alias FExchangeTypeId is the only way this class changes the
            // rate type, because ExchangeTypeId has no setter.
            set { this.SetValue(ExchangeTypeId_IdProperty, "FExchangeTypeId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty IsIncludedTaxProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FIsIncludedTax" , DbType = DbType.StringFixedLength } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public bool IsIncludedTax
        {
            // Registered as bool but stored with DbType.StringFixedLength, so the column is a
            // fixed-length string while callers see true or false.
            get { return (bool)IsIncludedTaxProperty.GetValue(this.DataEntity); }
            // Passes a bool to SetValue; any translation to the fixed-length string column happens
            // below this class.
            set { this.SetValue(IsIncludedTaxProperty, "FIsIncludedTax",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty LocalCurrIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("LocalCurrId", BD_CURRENCYType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public BD_CURRENCY LocalCurrId
        {
            // Wraps the referenced local currency as BD_CURRENCY; SettleCurrId below uses the same
            // wrapper type but is a separate registered property.
            get { return (BD_CURRENCY)(DynamicObject)LocalCurrIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty LocalCurrId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("LocalCurrId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FLocalCurrId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long LocalCurrId_Id
        {
            // Returns the local currency key.
            get { return (long)LocalCurrId_IdProperty.GetValue(this.DataEntity); }
            // Writes the local currency key under alias FLocalCurrId.
            set { this.SetValue(LocalCurrId_IdProperty, "FLocalCurrId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty PriceListIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("PriceListId", SAL_PRICELISTType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public SAL_PRICELIST PriceListId
        {
            // Wraps the referenced price list as SAL_PRICELIST; read-only, as with the other
            // reference objects.
            get { return (SAL_PRICELIST)(DynamicObject)PriceListIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty PriceListId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FPriceListId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long PriceListId_Id
        {
            // Returns the price list key as a long.
            get { return (long)PriceListId_IdProperty.GetValue(this.DataEntity); }
            // Changes the referenced price list by writing its key under alias FPriceListId.
            set { this.SetValue(PriceListId_IdProperty, "FPriceListId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ReceiptOrgIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ReceiptOrgId", OrganizationType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public Organization ReceiptOrgId
        {
            // Wraps the receiving organization as Organization; SettleOrgId uses the same wrapper
            // for a different organization.
            get { return (Organization)(DynamicObject)ReceiptOrgIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty ReceiptOrgId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ReceiptOrgId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FReceiptOrgId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long ReceiptOrgId_Id
        {
            // Returns the receiving organization key.
            get { return (long)ReceiptOrgId_IdProperty.GetValue(this.DataEntity); }
            // Writes the receiving organization key under alias FReceiptOrgId.
            set { this.SetValue(ReceiptOrgId_IdProperty, "FReceiptOrgId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleCurrIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleCurrId", BD_CURRENCYType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public BD_CURRENCY SettleCurrId
        {
            // Wraps the settlement currency as BD_CURRENCY, separate from LocalCurrId.
            get { return (BD_CURRENCY)(DynamicObject)SettleCurrIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleCurrId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleCurrId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSettleCurrId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long SettleCurrId_Id
        {
            // Returns the settlement currency key.
            get { return (long)SettleCurrId_IdProperty.GetValue(this.DataEntity); }
            // Writes the settlement currency key under alias FSettleCurrId.
            set { this.SetValue(SettleCurrId_IdProperty, "FSettleCurrId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleOrgIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleOrgId", OrganizationType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public Organization SettleOrgId
        {
            // Wraps the settlement organization as Organization.
            get { return (Organization)(DynamicObject)SettleOrgIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleOrgId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleOrgId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSettleOrgId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long SettleOrgId_Id
        {
            // Returns the settlement organization key.
            get { return (long)SettleOrgId_IdProperty.GetValue(this.DataEntity); }
            // Writes the settlement organization key under alias FSettleOrgId.
            set { this.SetValue(SettleOrgId_IdProperty, "FSettleOrgId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleTypeIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleTypeId", BD_SETTLETYPEType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public BD_SETTLETYPE SettleTypeId
        {
            // Wraps the referenced settlement type as BD_SETTLETYPE.
            get { return (BD_SETTLETYPE)(DynamicObject)SettleTypeIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SettleTypeId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleTypeId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSettleTypeId"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long SettleTypeId_Id
        {
            // Returns the settlement type key.
            get { return (long)SettleTypeId_IdProperty.GetValue(this.DataEntity); }
            // Writes the settlement type key under alias FSettleTypeId; this is the last field of
            // the finance package.
            set { this.SetValue(SettleTypeId_IdProperty, "FSettleTypeId",this.DataEntity, value); }
        }
            /// <summary>
            /// 属性构造方法
            /// </summary>
            /// <param name="obj">数据包  DynamicObject</param>
            /// <exception cref="System.ArgumentNullException">当 obj 为null时发生异常</exception>
            public SAL_RETURNNOTICEFIN(DynamicObject obj) :base(obj)
            {
            }
            /// <summary>
            /// 属性构造方法
            /// </summary>
            /// <param name="model">动态窗体元数据信息</param>
            /// <param name="dataEntity">数据包 DynamicObject</param>
            public SAL_RETURNNOTICEFIN(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {
            }
            /// <summary>
            /// 将DynamicObject包装成SAL_RETURNNOTICEFIN对象
            /// </summary>
            /// <param name="obj">对象</param>
            /// <returns>返回SAL_RETURNNOTICEFIN对象</returns>
            public static implicit operator SAL_RETURNNOTICEFIN(DynamicObject obj)
            {
                // A null input returns null instead of calling the constructor, so assigning a
                // null DynamicObject to a SAL_RETURNNOTICEFIN variable yields null rather than the
                // ArgumentNullException the constructor documents; a non-null input gets a new
                // wrapper on each conversion.
                if (obj != null) return new SAL_RETURNNOTICEFIN(obj);
                return null;
            }
        }
    /// <summary>
    /// 服务体-编辑-税额列表数据包映射类
    /// </summary>
    public class SAL_RETURNNOTICEENTRYTAX : IdView
    {
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty BuyerWithholdingProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("BuyerWithholding", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FBUYERWITHHOLDING" , DbType = DbType.StringFixedLength } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public bool BuyerWithholding
        {
            // Registered as bool with a fixed-length string DbType, so the stored column is text
            // while the property reads as true or false.
            get { return (bool)BuyerWithholdingProperty.GetValue(this.DataEntity); }
            // The alias passed here is written FBuyerWithholding, while the registration alias is
            // FBUYERWITHHOLDING; both refer to this row's buyer withholding flag.
            set { this.SetValue(BuyerWithholdingProperty, "FBuyerWithholding",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty CostAmountProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FCOSTAMOUNT"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal CostAmount
        {
            // Reads this tax row's cost amount as a decimal.
            get { return (decimal)CostAmountProperty.GetValue(this.DataEntity); }
            // Writes the cost amount as given; it is not derived from CostPercent inside this
            // class.
            set { this.SetValue(CostAmountProperty, "FCostAmount",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty CostPercentProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("CostPercent", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FCOSTPERCENT"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal CostPercent
        {
            // Reads the cost percentage of this tax row.
            get { return (decimal)CostPercentProperty.GetValue(this.DataEntity); }
            // Stores the percentage as it is; this class applies no range check, so values outside
            // 0 to 100 are not rejected here.
            set { this.SetValue(CostPercentProperty, "FCostPercent",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SellerWithholdingProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("SellerWithholding", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FSELLERWITHHOLDING" , DbType = DbType.StringFixedLength } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public bool SellerWithholding
        {
            // Like BuyerWithholding, this is a bool over a fixed-length string column.
            get { return (bool)SellerWithholdingProperty.GetValue(this.DataEntity); }
            // Writes the seller withholding flag through the inherited SetValue.
            set { this.SetValue(SellerWithholdingProperty, "FSellerWithholding",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty SeqProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("Seq", typeof(int), null, false, new SimplePropertyAttribute { Alias = "FSeq"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public int Seq
        {
            // Unboxes the row sequence as int, matching its registration type; a long or decimal
            // stored in this slot would fail the cast.
            get { return (int)SeqProperty.GetValue(this.DataEntity); }
            // Unlike every other setter in this document, this writes straight through
            // SeqProperty.SetValue on the data entity, so it skips the inherited SetValue and the
            // alias argument that path receives.
            set { SeqProperty.SetValue(this.DataEntity,value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty TaxAmountProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXAMOUNT"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal TaxAmount
        {
            // Reads the tax amount for this row.
            get { return (decimal)TaxAmountProperty.GetValue(this.DataEntity); }
            // Stores the tax amount as given; it is not computed from TaxRate here.
            set { this.SetValue(TaxAmountProperty, "FTaxAmount",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty TaxRateProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("TaxRate", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXRATE"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public decimal TaxRate
        {
            // Reads the tax rate value held on this row, separate from the referenced rate record
            // in TaxRateId.
            get { return (decimal)TaxRateProperty.GetValue(this.DataEntity); }
            // Writes the rate value only; the TaxRateId reference is left as it was.
            set { this.SetValue(TaxRateProperty, "FTaxRate",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty TaxRateIdProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterComplexProperty("TaxRateId", BillHeadType,false,new DbIgnoreAttribute());
        /// <summary>
        /// 属性实现
        /// </summary>
        public BillHead TaxRateId
        {
            // Converts the stored object to the BillHead wrapper; read-only because the property
            // is registered with DbIgnoreAttribute.
            get { return (BillHead)(DynamicObject)TaxRateIdProperty.GetValue(this.DataEntity); }
        }

        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty TaxRateId_IdProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("TaxRateId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FTAXRATEID"  } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public long TaxRateId_Id
        {
            // Returns the key of the referenced tax rate record.
            get { return (long)TaxRateId_IdProperty.GetValue(this.DataEntity); }
            // Changing the key does not refresh TaxRate or TaxRateId within this class.
            set { this.SetValue(TaxRateId_IdProperty, "FTaxRateId",this.DataEntity, value); }
        }
        /// <summary>
        /// 实体类型
        /// </summary>
        public static readonly DynamicProperty VATProperty = SAL_RETURNNOTICEENTRYTAXType.RegisterSimpleProperty("VAT", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FVAT" , DbType = DbType.StringFixedLength } );
        /// <summary>
        /// 属性实现
        /// </summary>
        public bool VAT
        {
            // VAT is a bool over a fixed-length string column, like the withholding flags.
            get { return (bool)VATProperty.GetValue(this.DataEntity); }
            // Writes the VAT flag under alias FVAT, which matches its registration alias in the
            // same casing.
            set { this.SetValue(VATProperty, "FVAT",this.DataEntity, value); }
        }
            /// <summary>
            /// 属性构造方法
            /// </summary>
            /// <param name="obj">数据包  DynamicObject</param>
            /// <exception cref="System.ArgumentNullException">当 obj 为null时发生异常</exception>
            public SAL_RETURNNOTICEENTRYTAX(DynamicObject obj) :base(obj)
            {
            }
            /// <summary>
            /// 属性构造方法
            /// </summary>
            /// <param name="model">动态窗体元数据信息</param>
            /// <param name="dataEntity">数据包 DynamicObject</param>
            public SAL_RETURNNOTICEENTRYTAX(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {
            }
            /// <summary>
            /// 将DynamicObject包装成SAL_RETURNNOTICEENTRYTAX对象
            /// </summary>
            /// <param name="obj">对象</param>
            /// <returns>返回SAL_RETURNNOTICEENTRYTAX对象</returns>
            public static implicit operator SAL_RETURNNOTICEENTRYTAX(DynamicObject obj)
            {
                // Null maps to null and a non-null object gets a new SAL_RETURNNOTICEENTRYTAX
                // wrapper on each conversion, so a tax row read from a collection can be assigned
                // directly to this type.
                if (obj != null) return new SAL_RETURNNOTICEENTRYTAX(obj);
                return null;
            }
        }
    }
}
