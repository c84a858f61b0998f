namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using Kingdee.BOS;
    using Kingdee.BOS.BusinessEntity;
    using Kingdee.BOS.Util;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Bill.PlugIn;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.List.PlugIn;
    using Kingdee.BOS.Core.List.PlugIn.Args;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.FormElement;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    
    
    public partial class SaleOrder : Kingdee.BOS.Core.Util.IdView
    {
        
        #region SaleOrderFinance
        [Serializable()]
        public class SaleOrderFinance : Kingdee.BOS.Core.Util.IdView
        {
            
            public SaleOrderFinance(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            public SaleOrderFinance(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            public static implicit operator SaleOrderFinance(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                else
                {
                    return new SaleOrderFinance(obj);
                }
            }
            
            #region Properties
            
            #region BillAllAmount
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillAllAmountProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLALLAMOUNT"}});
            
            [Description("价税合计")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillAllAmount
            {
                get
                {
                    return ((decimal)(BillAllAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillAllAmountProperty, "FBillAllAmount", this.DataEntity, value);
                }
            }
            #endregion
            
            #region BillAllAmount_LC
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillAllAmount_LCProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLALLAMOUNT_LC"}});
            
            [Description("价税合计(本位币)")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillAllAmount_LC
            {
                get
                {
                    return ((decimal)(BillAllAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillAllAmount_LCProperty, "FBillAllAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            
            #region BillAmount
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillAmountProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLAMOUNT"}});
            
            [Description("未税金额")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillAmount
            {
                get
                {
                    return ((decimal)(BillAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillAmountProperty, "FBillAmount", this.DataEntity, value);
                }
            }
            #endregion
            
            #region BillAmount_LC
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillAmount_LCProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLAMOUNT_LC"}});
            
            [Description("未税金额(本位币)")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillAmount_LC
            {
                get
                {
                    return ((decimal)(BillAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillAmount_LCProperty, "FBillAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            
            #region BillTaxAmount
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillTaxAmountProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLTAXAMOUNT"}});
            
            [Description("税额")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillTaxAmount
            {
                get
                {
                    return ((decimal)(BillTaxAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillTaxAmountProperty, "FBillTaxAmount", this.DataEntity, value);
                }
            }
            #endregion
            
            #region BillTaxAmount_LC
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BillTaxAmount_LCProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FBILLTAXAMOUNT_LC"}});
            
            [Description("税额(本位币)")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal BillTaxAmount_LC
            {
                get
                {
                    return ((decimal)(BillTaxAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(BillTaxAmount_LCProperty, "FBillTaxAmount_LC", this.DataEntity, value);
                }
            }
            #endregion
            
            #region DiscountListId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountListIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("DiscountListId", SAL_DISCOUNTLISTType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("折扣表")]
            [KDObjectRef(typeof(SAL_DISCOUNTLIST))]
            [KDPropertyAttribute()]
            public SAL_DISCOUNTLIST DiscountListId
            {
                get
                {
                    return ((SAL_DISCOUNTLIST)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(DiscountListIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region DiscountListId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountListId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FDISCOUNTLISTID"}});
            
            [Description("折扣表_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long DiscountListId_Id
            {
                get
                {
                    return ((long)(DiscountListId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(DiscountListId_IdProperty, "FDiscountListId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region ExchangeRate
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ExchangeRateProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FEXCHANGERATE"}});
            
            [Description("汇率")]
            [TypeConverter(typeof(FallbackTypeConverter<BigFloatTypeConverter,DecimalCultureTypeConverter>))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal ExchangeRate
            {
                get
                {
                    return ((decimal)(ExchangeRateProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(ExchangeRateProperty, "FExchangeRate", this.DataEntity, value);
                }
            }
            #endregion
            
            #region ExchangeTypeId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ExchangeTypeIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("ExchangeTypeId", BD_RATETYPEType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("汇率类型")]
            [KDObjectRef(typeof(BD_RATETYPE))]
            [KDPropertyAttribute()]
            public BD_RATETYPE ExchangeTypeId
            {
                get
                {
                    return ((BD_RATETYPE)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(ExchangeTypeIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region ExchangeTypeId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ExchangeTypeId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("ExchangeTypeId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FEXCHANGETYPEID"}});
            
            [Description("汇率类型_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long ExchangeTypeId_Id
            {
                get
                {
                    return ((long)(ExchangeTypeId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(ExchangeTypeId_IdProperty, "FExchangeTypeId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region IsIncludedTax
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsIncludedTaxProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength}});
            
            [Description("是否含税")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public bool IsIncludedTax
            {
                get
                {
                    return ((bool)(IsIncludedTaxProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(IsIncludedTaxProperty, "FIsIncludedTax", this.DataEntity, value);
                }
            }
            #endregion
            
            #region LocalCurrId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LocalCurrIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("LocalCurrId", BD_CURRENCYType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("本位币")]
            [KDObjectRef(typeof(BD_CURRENCY))]
            [KDPropertyAttribute()]
            public BD_CURRENCY LocalCurrId
            {
                get
                {
                    return ((BD_CURRENCY)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(LocalCurrIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region LocalCurrId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LocalCurrId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("LocalCurrId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FLOCALCURRID"}});
            
            [Description("本位币_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long LocalCurrId_Id
            {
                get
                {
                    return ((long)(LocalCurrId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(LocalCurrId_IdProperty, "FLocalCurrId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region NeedPayAdvance
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty NeedPayAdvanceProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("NeedPayAdvance", typeof(bool), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FNEEDPAYADVANCE", DbType = System.Data.DbType.StringFixedLength}});
            
            [Description("需要预收款")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public bool NeedPayAdvance
            {
                get
                {
                    return ((bool)(NeedPayAdvanceProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(NeedPayAdvanceProperty, "FNeedPayAdvance", this.DataEntity, value);
                }
            }
            #endregion
            
            #region PayAdvanceAmount
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PayAdvanceAmountProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("PayAdvanceAmount", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FPAYADVANCEAMOUNT"}});
            
            [Description("预收款金额")]
            [TypeConverter(typeof(BigFloatCultureTypeConverter))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal PayAdvanceAmount
            {
                get
                {
                    return ((decimal)(PayAdvanceAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(PayAdvanceAmountProperty, "FPayAdvanceAmount", this.DataEntity, value);
                }
            }
            #endregion
            
            #region PayAdvanceRate
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PayAdvanceRateProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("PayAdvanceRate", typeof(decimal), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FPAYADVANCERATE"}});
            
            [Description("预收款比例")]
            [TypeConverter(typeof(FallbackTypeConverter<BigFloatTypeConverter,DecimalCultureTypeConverter>))]
            [KDPrecisionAttribute("Precision_Rate")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public decimal PayAdvanceRate
            {
                get
                {
                    return ((decimal)(PayAdvanceRateProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(PayAdvanceRateProperty, "FPayAdvanceRate", this.DataEntity, value);
                }
            }
            #endregion
            
            #region PriceListId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceListIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("PriceListId", SAL_PRICELISTType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("价目表")]
            [KDObjectRef(typeof(SAL_PRICELIST))]
            [KDPropertyAttribute()]
            public SAL_PRICELIST PriceListId
            {
                get
                {
                    return ((SAL_PRICELIST)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(PriceListIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region PriceListId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceListId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FPRICELISTID"}});
            
            [Description("价目表_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long PriceListId_Id
            {
                get
                {
                    return ((long)(PriceListId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(PriceListId_IdProperty, "FPriceListId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region RecBillId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RecBillIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("RecBillId", RecBillEntryType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("收款单类型")]
            [KDObjectRef(typeof(RecBillEntry))]
            [KDPropertyAttribute()]
            public RecBillEntry RecBillId
            {
                get
                {
                    return ((RecBillEntry)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(RecBillIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region RecBillId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RecBillId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("RecBillId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FRECBILLID"}});
            
            [Description("收款单类型_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long RecBillId_Id
            {
                get
                {
                    return ((long)(RecBillId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(RecBillId_IdProperty, "FRecBillId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region RecConditionId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RecConditionIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("RecConditionId", ConditionType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("收款条件")]
            [KDObjectRef(typeof(Condition))]
            [KDPropertyAttribute()]
            public Condition RecConditionId
            {
                get
                {
                    return ((Condition)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(RecConditionIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region RecConditionId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RecConditionId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("RecConditionId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FRECCONDITIONID"}});
            
            [Description("收款条件_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long RecConditionId_Id
            {
                get
                {
                    return ((long)(RecConditionId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(RecConditionId_IdProperty, "FRecConditionId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region SettleCurrId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SettleCurrIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("SettleCurrId", BD_CURRENCYType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("结算币别")]
            [KDObjectRef(typeof(BD_CURRENCY))]
            [KDPropertyAttribute()]
            public BD_CURRENCY SettleCurrId
            {
                get
                {
                    return ((BD_CURRENCY)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(SettleCurrIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region SettleCurrId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SettleCurrId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("SettleCurrId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FSETTLECURRID"}});
            
            [Description("结算币别_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long SettleCurrId_Id
            {
                get
                {
                    return ((long)(SettleCurrId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SettleCurrId_IdProperty, "FSettleCurrId", this.DataEntity, value);
                }
            }
            #endregion
            
            #region SettleModeId
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SettleModeIdProperty = 
                SaleOrderFinanceType.RegisterComplexProperty("SettleModeId", BD_SETTLETYPEType, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute()});
            
            [Description("结算方式")]
            [KDObjectRef(typeof(BD_SETTLETYPE))]
            [KDPropertyAttribute()]
            public BD_SETTLETYPE SettleModeId
            {
                get
                {
                    return ((BD_SETTLETYPE)(((Kingdee.BOS.Orm.DataEntity.DynamicObject)(SettleModeIdProperty.GetValue(this.DataEntity)))));
                }
            }
            #endregion
            
            #region SettleModeId_Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SettleModeId_IdProperty = 
                SaleOrderFinanceType.RegisterSimpleProperty("SettleModeId_Id", typeof(long), null, false, new object[] {
                            new SimplePropertyAttribute {
                                    Alias = "FSETTLEMODEID"}});
            
            [Description("结算方式_Id")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long SettleModeId_Id
            {
                get
                {
                    return ((long)(SettleModeId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SettleModeId_IdProperty, "FSettleModeId", this.DataEntity, value);
                }
            }
            #endregion
            #endregion
        }
        #endregion
        
        #region UNIT
        [Serializable()]
        public partial class UNIT : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<UNITCONVERTRATE> _UNITCONVERTRATEList;
            
            public UNIT(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            public static implicit operator UNIT(Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                else
                {
                    return new UNIT(obj);
                }
            }
            
            #region Properties
            
            #region Id
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
            
            [Description("单位ID")]
            [KDObjectRef(typeof(UNIT))]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long Id
            {
                get
                {
                    return ((long)(IdProperty.GetValue(this.DataEntity)));
                }
            }
            #endregion
            
            #region Precision
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PrecisionProperty;
            
            [Description("数量精度")]
            [KDNoColumn()]
            [KDPropertyAttribute()]
            public long Precision
            {
                get
                {
                    return ((long)(PrecisionProperty.GetValue(this.DataEntity)));
                }
            }
            #endregion
            
            #region UNITCONVERTRATEList
            public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty UNITCONVERTRATEListProperty;
            
            [Description("单位转换明细")]
            [KDEntityType(typeof(UNITCONVERTRATE))]
            [KDPropertyAttribute()]
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<UNITCONVERTRATE> UNITCONVERTRATEList
            {
                get
                {
                    this._UNITCONVERTRATEList = this._UNITCONVERTRATEList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<UNITCONVERTRATE>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(UNITCONVERTRATEListProperty.GetValue(this.DataEntity))));
                    return this._UNITCONVERTRATEList;
                }
            }
            #endregion
            #endregion
        }
        #endregion
    }
}
