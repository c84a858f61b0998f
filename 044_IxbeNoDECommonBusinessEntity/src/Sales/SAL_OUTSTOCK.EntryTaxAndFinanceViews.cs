/*
 * Wraps two kinds of data row, a per-entry tax row and a finance row, as typed views nested in
 * SAL_OUTSTOCK over a DynamicObject. Each class registers its DynamicProperty descriptors once in
 * static readonly fields, giving each value a name, a CLR type and a database column alias.
 * Reference objects are marked with DbIgnoreAttribute, so only their paired _Id values carry a
 * column. Instance properties read through those descriptors against DataEntity and cast the boxed
 * result, while most setters go through IdView.SetValue with a field key. A DynamicObject converts
 * implicitly to either view, and null maps to null.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    
    
    public partial class SAL_OUTSTOCK : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// <para>SAL_OUTSTOCKENTRYTAX</para> <para></para>
        /// </summary>
        public class SAL_OUTSTOCKENTRYTAX : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// BuyerWithholding
            /// </summary>
            public static readonly DynamicProperty BuyerWithholdingProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("BuyerWithholding", typeof(bool), null, false, new SimplePropertyAttribute {
                        Alias = "FBUYERWITHHOLDING",
                        DbType = System.Data.DbType.StringFixedLength
                    });
            
            /// <summary>
            /// CostAmount
            /// </summary>
            public static readonly DynamicProperty CostAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FCOSTAMOUNT"
                    });
            
            /// <summary>
            /// CostPercent
            /// </summary>
            public static readonly DynamicProperty CostPercentProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("CostPercent", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FCOSTPERCENT"
                    });
            
            /// <summary>
            /// SellerWithholding
            /// </summary>
            public static readonly DynamicProperty SellerWithholdingProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("SellerWithholding", typeof(bool), null, false, new SimplePropertyAttribute {
                        Alias = "FSELLERWITHHOLDING",
                        DbType = System.Data.DbType.StringFixedLength
                    });
            
            /// <summary>
            /// Seq
            /// </summary>
            public static readonly DynamicProperty SeqProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("Seq", typeof(int), null, false, new SimplePropertyAttribute {
                        Alias = "FSeq"
                    });
            
            /// <summary>
            /// TaxAmount
            /// </summary>
            public static readonly DynamicProperty TaxAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FTAXAMOUNT"
                    });
            
            /// <summary>
            /// TaxRate
            /// </summary>
            public static readonly DynamicProperty TaxRateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("TaxRate", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FTAXRATE"
                    });
            
            /// <summary>
            /// TaxRateId
            /// </summary>
            public static readonly DynamicProperty TaxRateIdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterComplexProperty("TaxRateId", SAL_OUTSTOCK.BillHeadType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// TaxRateId_Id
            /// </summary>
            public static readonly DynamicProperty TaxRateId_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("TaxRateId_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FTAXRATEID"
                    });
            
            /// <summary>
            /// VAT
            /// </summary>
            public static readonly DynamicProperty VATProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType.RegisterSimpleProperty("VAT", typeof(bool), null, false, new SimplePropertyAttribute {
                        Alias = "FVAT",
                        DbType = System.Data.DbType.StringFixedLength
                    });
            
            /// <summary>
            /// 用DynamicObject的IDataEntityType生成类
            /// </summary>
            /// <param name="obj"></param>
            public SAL_OUTSTOCKENTRYTAX(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 用设置页面信息的IDynamicFormModel和表单数据包DynamicObject生成类
            /// </summary>
            /// <param name="model"></param>
            /// <param name="dataEntity"></param>
            public SAL_OUTSTOCKENTRYTAX(IDynamicFormModel model, DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            /// <summary>
            /// 转换类
            /// </summary>
            public static implicit operator SAL_OUTSTOCKENTRYTAX(DynamicObject obj)
            {
                // The cast to object makes this a plain reference test, so any == operator that
                // DynamicObject might overload plays no part in the null check.
                if (((object)obj != null))
                {
                    // The view is built over the given object through the base IdView constructor.
                    // Property reads and writes therefore act on that object through DataEntity,
                    // since this class keeps no instance fields of its own.
                    return new SAL_OUTSTOCKENTRYTAX(obj);
                }
                // A null DynamicObject gives a null view instead of a wrapper around nothing. A
                // line such as SAL_OUTSTOCKENTRYTAX row = entity; can leave row null, so callers
                // must check it before reading any property.
                return null;
            }
            
            /// <summary>
            /// <para>买方承担</para> <para></para>
            /// </summary>
            public bool BuyerWithholding
            {
                // The boxed value is unboxed straight to bool, so the entity must hold a real bool
                // here. A null would raise NullReferenceException and a value of another type
                // InvalidCastException, even though the column is declared as a fixed-length
                // string.
                get
                {
                    return ((bool)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.BuyerWithholdingProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    // Writes go through IdView.SetValue with the key "FBuyerWithholding", which
                    // differs in letter case from the column alias "FBUYERWITHHOLDING" given at
                    // registration. The two are separate strings, so changing one leaves the other
                    // as it is.
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.BuyerWithholdingProperty, "FBuyerWithholding", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>费用金额</para> <para></para>
            /// </summary>
            public decimal CostAmount
            {
                // The amount is read back as a decimal by direct unboxing. Like every getter in
                // both classes, it does no rounding or default substitution, so whatever decimal
                // the entity holds is returned unchanged.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.CostAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.CostAmountProperty, "FCostAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>费用比例(%)</para> <para></para>
            /// </summary>
            public decimal CostPercent
            {
                // Its summary marks this as a percentage, and the value is stored and returned
                // unscaled: setting 6 keeps 6, not 0.06. Nothing here converts it to a fraction
                // before it is used with an amount.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.CostPercentProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.CostPercentProperty, "FCostPercent", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>卖方承担</para> <para></para>
            /// </summary>
            public bool SellerWithholding
            {
                // Nothing in these accessors ties SellerWithholding to BuyerWithholding. Both can
                // be true, or both false, at the same time, so any rule that only one side applies
                // must be kept by the caller.
                get
                {
                    return ((bool)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.SellerWithholdingProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.SellerWithholdingProperty, "FSellerWithholding", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// Seq has no summary and maps to the column alias "FSeq". It is an int, so the getter
            /// throws if the entity holds null or a boxed long instead.
            /// </summary>
            public int Seq
            {
                get
                {
                    return ((int)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.SeqProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    // Unlike every other setter in both classes, this one writes directly through
                    // the DynamicProperty, without IdView.SetValue and without a field key.
                    // Whatever that helper does beyond storing the value is skipped for this
                    // field.
                    SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.SeqProperty.SetValue(this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>税额</para> <para></para>
            /// </summary>
            public decimal TaxAmount
            {
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    // The setter stores only TaxAmount. These accessors do not derive it from
                    // TaxRate or CostAmount, so after the rate changes the amount keeps its old
                    // value unless other code recomputes it.
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxAmountProperty, "FTaxAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>税率(%)</para> <para></para>
            /// </summary>
            public decimal TaxRate
            {
                // TaxRate is a percentage held as given, so a rate of 13 is stored as 13. With an
                // amount of 200, the matching tax of 26 is not produced here; it must be written
                // to TaxAmount separately.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxRateProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxRateProperty, "FTaxRate", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>税率</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.BillHead TaxRateId
            {
                // This property is read-only. It comes from a descriptor marked DbIgnoreAttribute
                // and registered against SAL_OUTSTOCK.BillHeadType, and the value is cast to
                // DynamicObject and then converted to SAL_OUTSTOCK.BillHead. To point the row at a
                // different rate, set TaxRateId_Id instead.
                get
                {
                    return ((SAL_OUTSTOCK.BillHead)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxRateIdProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// This id is what maps to the FTAXRATEID column. Its setter writes only the long and
            /// does not itself touch the object TaxRateId returns. An unset id must still be a
            /// boxed long, or the getter's unboxing fails.
            /// </summary>
            public long TaxRateId_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxRateId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.TaxRateId_IdProperty, "FTaxRateId", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>独立核算</para> <para></para>
            /// </summary>
            public bool VAT
            {
                // Storage matches the two withholding flags: a fixed-length string column, with
                // the getter unboxing straight to bool. A null in the entity throws rather than
                // reading as false.
                get
                {
                    return ((bool)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.VATProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX.VATProperty, "FVAT", this.DataEntity, value);
                }
            }
        }
        
        /// <summary>
        /// <para>SAL_OUTSTOCKFIN</para> <para></para>
        /// </summary>
        public partial class SAL_OUTSTOCKFIN : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// BilCostlAmount
            /// </summary>
            public static readonly DynamicProperty BilCostlAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BilCostlAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillCostAmount"
                    });
            
            /// <summary>
            /// BillAllAmount
            /// </summary>
            public static readonly DynamicProperty BillAllAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillAllAmount"
                    });
            
            /// <summary>
            /// BillAllAmount_LC
            /// </summary>
            public static readonly DynamicProperty BillAllAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillAllAmount_LC"
                    });
            
            /// <summary>
            /// BillAmount
            /// </summary>
            public static readonly DynamicProperty BillAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillAmount"
                    });
            
            /// <summary>
            /// BillAmount_LC
            /// </summary>
            public static readonly DynamicProperty BillAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillAmount_LC"
                    });
            
            /// <summary>
            /// BillCostAmount_LC
            /// </summary>
            public static readonly DynamicProperty BillCostAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillCostAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillCostAmount_LC"
                    });
            
            /// <summary>
            /// BillTaxAmount
            /// </summary>
            public static readonly DynamicProperty BillTaxAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillTaxAmount"
                    });
            
            /// <summary>
            /// BillTaxAmount_LC
            /// </summary>
            public static readonly DynamicProperty BillTaxAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FBillTaxAmount_LC"
                    });
            
            /// <summary>
            /// DiscountListId
            /// </summary>
            public static readonly DynamicProperty DiscountListIdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("DiscountListId", SAL_OUTSTOCK.SAL_DISCOUNTLISTType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// DiscountListId_Id
            /// </summary>
            public static readonly DynamicProperty DiscountListId_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FDiscountListId"
                    });
            
            /// <summary>
            /// ExchangeRate
            /// </summary>
            public static readonly DynamicProperty ExchangeRateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new SimplePropertyAttribute {
                        Alias = "FExchangeRate"
                    });
            
            /// <summary>
            /// ExchangeTypeID
            /// </summary>
            public static readonly DynamicProperty ExchangeTypeIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("ExchangeTypeID", SAL_OUTSTOCK.BD_RATETYPEType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// ExchangeTypeID_Id
            /// </summary>
            public static readonly DynamicProperty ExchangeTypeID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("ExchangeTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FExchangeTypeID"
                    });
            
            /// <summary>
            /// IsIncludedTax
            /// </summary>
            public static readonly DynamicProperty IsIncludedTaxProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute {
                        Alias = "FIsIncludedTax",
                        DbType = System.Data.DbType.StringFixedLength
                    });
            
            /// <summary>
            /// LocalCurrID
            /// </summary>
            public static readonly DynamicProperty LocalCurrIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("LocalCurrID", SAL_OUTSTOCK.BD_CURRENCYType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// LocalCurrID_Id
            /// </summary>
            public static readonly DynamicProperty LocalCurrID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("LocalCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FLocalCurrID"
                    });
            
            /// <summary>
            /// PriceListId
            /// </summary>
            public static readonly DynamicProperty PriceListIdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("PriceListId", SAL_OUTSTOCK.SAL_PRICELISTType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// PriceListId_Id
            /// </summary>
            public static readonly DynamicProperty PriceListId_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FPriceListId"
                    });
            
            /// <summary>
            /// ReceiptConditionID
            /// </summary>
            public static readonly DynamicProperty ReceiptConditionIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("ReceiptConditionID", SAL_OUTSTOCK.ConditionType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// ReceiptConditionID_Id
            /// </summary>
            public static readonly DynamicProperty ReceiptConditionID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("ReceiptConditionID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FReceiptConditionID"
                    });
            
            /// <summary>
            /// ReceiptOrgID
            /// </summary>
            public static readonly DynamicProperty ReceiptOrgIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("ReceiptOrgID", SAL_OUTSTOCK.OrganizationType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// ReceiptOrgID_Id
            /// </summary>
            public static readonly DynamicProperty ReceiptOrgID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("ReceiptOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FReceiptOrgID"
                    });
            
            /// <summary>
            /// SettleCurrID
            /// </summary>
            public static readonly DynamicProperty SettleCurrIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleCurrID", SAL_OUTSTOCK.BD_CURRENCYType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// SettleCurrID_Id
            /// </summary>
            public static readonly DynamicProperty SettleCurrID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FSettleCurrID"
                    });
            
            /// <summary>
            /// SettleOrgID
            /// </summary>
            public static readonly DynamicProperty SettleOrgIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleOrgID", SAL_OUTSTOCK.OrganizationType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// SettleOrgID_Id
            /// </summary>
            public static readonly DynamicProperty SettleOrgID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FSettleOrgID"
                    });
            
            /// <summary>
            /// SettleTypeID
            /// </summary>
            public static readonly DynamicProperty SettleTypeIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleTypeID", SAL_OUTSTOCK.BD_SETTLETYPEType, false, new DbIgnoreAttribute());
            
            /// <summary>
            /// SettleTypeID_Id
            /// </summary>
            public static readonly DynamicProperty SettleTypeID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute {
                        Alias = "FSettleTypeID"
                    });
            
            /// <summary>
            /// 用DynamicObject的IDataEntityType生成类
            /// </summary>
            /// <param name="obj"></param>
            public SAL_OUTSTOCKFIN(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 用设置页面信息的IDynamicFormModel和表单数据包DynamicObject生成类
            /// </summary>
            /// <param name="model"></param>
            /// <param name="dataEntity"></param>
            public SAL_OUTSTOCKFIN(IDynamicFormModel model, DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            /// <summary>
            /// 转换类
            /// </summary>
            public static implicit operator SAL_OUTSTOCKFIN(DynamicObject obj)
            {
                // This is the same reference-only null test as the tax-row conversion, so
                // DynamicObject equality overloads play no part.
                if (((object)obj != null))
                {
                    // The given object is wrapped through the base IdView constructor, and this
                    // class makes no copy of it.
                    return new SAL_OUTSTOCKFIN(obj);
                }
                // Null maps to null, so an implicit conversion from a missing finance row yields a
                // null SAL_OUTSTOCKFIN. Check it before reading any property.
                return null;
            }
            
            /// <summary>
            /// The property name is spelled BilCostlAmount, while both the registered alias and the
            /// SetValue key are "FBillCostAmount". Code that reaches this value by property name
            /// must use BilCostlAmount; code that goes by column or key must use FBillCostAmount.
            /// </summary>
            public decimal BilCostlAmount
            {
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BilCostlAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BilCostlAmountProperty, "FBillCostAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>价税合计</para> <para></para>
            /// </summary>
            public decimal BillAllAmount
            {
                // Its summary marks this as the total including tax, and it is stored on its own.
                // These accessors never check that it equals BillAmount plus BillTaxAmount, so
                // writing 100 and 13 to those two leaves this field unchanged rather than setting
                // it to 113.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAllAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAllAmountProperty, "FBillAllAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>价税合计(本位币)</para> <para></para>
            /// </summary>
            public decimal BillAllAmount_LC
            {
                // The _LC amounts are separate columns. Setting BillAllAmount to 100 with
                // ExchangeRate 7 does not set BillAllAmount_LC to 700 here, so the local-currency
                // figure must be written explicitly or by other code.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAllAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAllAmount_LCProperty, "FBillAllAmount_LC", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>金额</para> <para></para>
            /// </summary>
            public decimal BillAmount
            {
                // The setter changes only this value and has no effect on BillAllAmount,
                // BillTaxAmount or any _LC counterpart.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAmountProperty, "FBillAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>金额(本位币)</para> <para></para>
            /// </summary>
            public decimal BillAmount_LC
            {
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillAmount_LCProperty, "FBillAmount_LC", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// This is the local-currency partner of BilCostlAmount, with alias and key
            /// "FBillCostAmount_LC". The two property names differ by more than the _LC suffix, so
            /// pairing them by name string cannot rely on that suffix alone.
            /// </summary>
            public decimal BillCostAmount_LC
            {
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillCostAmount_LCProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillCostAmount_LCProperty, "FBillCostAmount_LC", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>税额</para> <para></para>
            /// </summary>
            public decimal BillTaxAmount
            {
                // This tax figure sits on the finance row apart from the per-entry TaxAmount
                // values. Nothing here sums the entry rows into it.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillTaxAmountProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillTaxAmountProperty, "FBillTaxAmount", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>税额(本位币)</para> <para></para>
            /// </summary>
            public decimal BillTaxAmount_LC
            {
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillTaxAmount_LCProperty.GetValue(this.DataEntity)));
                }
                // The local-currency tax is written as given, with no link to ExchangeRate or
                // BillTaxAmount inside this class.
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.BillTaxAmount_LCProperty, "FBillTaxAmount_LC", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>折让表</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.SAL_DISCOUNTLIST DiscountListId
            {
                // This is the read-only discount-list object behind DiscountListId_Id. It is
                // registered with DbIgnoreAttribute, so it has no column of its own, and the link
                // is changed through DiscountListId_Id.
                get
                {
                    return ((SAL_OUTSTOCK.SAL_DISCOUNTLIST)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.DiscountListIdProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// The value is stored in FDiscountListId. The getter unboxes to long, so the entity
            /// must hold a long even when no discount list is linked.
            /// </summary>
            public long DiscountListId_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.DiscountListId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.DiscountListId_IdProperty, "FDiscountListId", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>汇率</para> <para></para>
            /// </summary>
            public decimal ExchangeRate
            {
                // The rate is held exactly as entered. No code here uses it to derive the _LC
                // amounts, and this setter accepts a zero rate like any other value.
                get
                {
                    return ((decimal)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ExchangeRateProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ExchangeRateProperty, "FExchangeRate", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>汇率类型</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.BD_RATETYPE ExchangeTypeID
            {
                // The rate-type object is read-only and excluded from persistence by
                // DbIgnoreAttribute; ExchangeTypeID_Id is the stored link to it.
                get
                {
                    return ((SAL_OUTSTOCK.BD_RATETYPE)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ExchangeTypeIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            public long ExchangeTypeID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ExchangeTypeID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ExchangeTypeID_IdProperty, "FExchangeTypeID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>含税</para> <para></para>
            /// </summary>
            public bool IsIncludedTax
            {
                // The flag is stored in a fixed-length string column but exposed as bool. Because
                // the getter unboxes directly, a null in the entity throws rather than reading as
                // false.
                get
                {
                    return ((bool)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.IsIncludedTaxProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.IsIncludedTaxProperty, "FIsIncludedTax", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>本位币</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.BD_CURRENCY LocalCurrID
            {
                // LocalCurrID and SettleCurrID are both registered against
                // SAL_OUTSTOCK.BD_CURRENCYType. The same currency type serves both roles, and only
                // the _Id columns FLocalCurrID and FSettleCurrID tell them apart.
                get
                {
                    return ((SAL_OUTSTOCK.BD_CURRENCY)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.LocalCurrIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// Setting the local-currency id does not touch ExchangeRate or any _LC amount in this
            /// class.
            /// </summary>
            public long LocalCurrID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.LocalCurrID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.LocalCurrID_IdProperty, "FLocalCurrID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>价目表</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.SAL_PRICELIST PriceListId
            {
                // The price-list object is resolved from PriceListId_Id. It is read-only here and
                // skipped by persistence through DbIgnoreAttribute.
                get
                {
                    return ((SAL_OUTSTOCK.SAL_PRICELIST)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.PriceListIdProperty.GetValue(this.DataEntity))));
                }
            }
            
            public long PriceListId_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.PriceListId_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.PriceListId_IdProperty, "FPriceListId", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>收款条件</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.Condition ReceiptConditionID
            {
                // The receipt-condition object is typed as SAL_OUTSTOCK.Condition. Like the other
                // reference objects it has no setter, so the condition is changed through
                // ReceiptConditionID_Id.
                get
                {
                    return ((SAL_OUTSTOCK.Condition)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptConditionIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            public long ReceiptConditionID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptConditionID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptConditionID_IdProperty, "FReceiptConditionID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>收款组织</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.Organization ReceiptOrgID
            {
                // ReceiptOrgID and SettleOrgID share SAL_OUTSTOCK.OrganizationType. Nothing here
                // requires them to be the same organisation or different ones.
                get
                {
                    return ((SAL_OUTSTOCK.Organization)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptOrgIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            public long ReceiptOrgID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptOrgID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.ReceiptOrgID_IdProperty, "FReceiptOrgID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>结算币别</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.BD_CURRENCY SettleCurrID
            {
                get
                {
                    return ((SAL_OUTSTOCK.BD_CURRENCY)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleCurrIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// The settlement-currency id is stored in FSettleCurrID. Whether or not it equals
            /// LocalCurrID_Id, this class leaves ExchangeRate as it is.
            /// </summary>
            public long SettleCurrID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleCurrID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleCurrID_IdProperty, "FSettleCurrID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>结算组织</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.Organization SettleOrgID
            {
                get
                {
                    return ((SAL_OUTSTOCK.Organization)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleOrgIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// The settlement organisation id is written through IdView.SetValue with the key
            /// "FSettleOrgID", the same string as its alias.
            /// </summary>
            public long SettleOrgID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleOrgID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleOrgID_IdProperty, "FSettleOrgID", this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// <para>结算方式</para> <para></para>
            /// </summary>
            public SAL_OUTSTOCK.BD_SETTLETYPE SettleTypeID
            {
                // The settlement-type object is cast from DynamicObject to
                // SAL_OUTSTOCK.BD_SETTLETYPE. It is read-only, and SettleTypeID_Id holds its
                // stored id.
                get
                {
                    return ((SAL_OUTSTOCK.BD_SETTLETYPE)((DynamicObject)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleTypeIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// This id is stored in FSettleTypeID. Like every _Id getter in both classes, it
            /// unboxes to long and throws if the entity holds null.
            /// </summary>
            public long SettleTypeID_Id
            {
                get
                {
                    return ((long)(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleTypeID_IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    this.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKFIN.SettleTypeID_IdProperty, "FSettleTypeID", this.DataEntity, value);
                }
            }
        }
    }
}
