/*
 * Typed views over a purchase order's BOS DynamicObject data, in three parts: the tax rows of an
 * order line, the delivery plan rows of an order line, and the finance tab. Each view hands its
 * row to the IdView base and works on this.DataEntity. Every property reads through a static
 * DynamicProperty descriptor. Most setters go through the base SetValue helper, which also
 * receives a key string; the two Seq setters write straight to the descriptor instead. References
 * come in pairs: a DB-ignored object view and a long id that holds the stored column, and writes
 * go only through the id.
 */
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    ///<Summary>
    ///采购订单
    ///</Summary>
    public partial class POOrder : IdView
    {
        ///<Summary>
        ///采购订单税类型
        ///</Summary>
        public class POORDERENTRY_TAX : IdView
        {
            /// <summary>
            /// Static constructors run once, before the first instance is built or a static member
            /// is used, so every descriptor below is set before any accessor dereferences it. Each
            /// registration's Alias gives the database column its value maps to.
            /// </summary>
            static POORDERENTRY_TAX() 
            {
                // BuyerWithholding, SellerWithholding and VAT are bools registered with
                // DbType.StringFixedLength, so each flag maps to a fixed-length character column
                // rather than a numeric one.
                BuyerWithholdingProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("BuyerWithholding", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FBUYERWITHHOLDING", DbType = DbType.StringFixedLength
                });
                CostAmountProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FCOSTAMOUNT"
                });
                CostPercentProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("CostPercent", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FCOSTPERCENT"
                });
                SellerWithholdingProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("SellerWithholding", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSELLERWITHHOLDING", DbType = DbType.StringFixedLength
                });
                // This alias is spelled FSeq, mixed case, while the delivery plan class registers
                // its Seq as FSEQ.
                SeqProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("Seq", typeof(int), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSeq"
                });
                TaxAmountProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FTAXAMOUNT"
                });
                TaxRateProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("TaxRate", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FTAXRATE"
                });
                // TaxRateId is a complex property typed by BillHeadType and marked DbIgnore, so it
                // has no column of its own. The stored reference is the long registered next as
                // TaxRateId_Id, under column FTAXRATEID.
                TaxRateIdProperty = POORDERENTRY_TAXType.RegisterComplexProperty("TaxRateId", BillHeadType, false, new DbIgnoreAttribute());
                TaxRateId_IdProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("TaxRateId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FTAXRATEID"
                });
                VATProperty = POORDERENTRY_TAXType.RegisterSimpleProperty("VAT", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FVAT", DbType = DbType.StringFixedLength
                });
            }
            
            /// <summary>
            /// Wraps an existing tax row by passing it to the IdView base. Every accessor below
            /// reads and writes this.DataEntity.
            /// </summary>
            public POORDERENTRY_TAX(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Lets a DynamicObject be used wherever a tax view is expected. A null object gives a
            /// null view rather than a wrapper around null, so callers can still test the result
            /// for null.
            /// </summary>
            public static implicit operator POORDERENTRY_TAX(DynamicObject obj)
            {
                return obj == null ? (POORDERENTRY_TAX) null : new POORDERENTRY_TAX(obj);
            }
            
            /// <summary>
            /// Variant that passes the dynamic form model to the base together with the row.
            /// </summary>
            public POORDERENTRY_TAX(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }
            /// <summary>
            /// Readonly descriptors assigned only by the static constructor above; they cannot be
            /// replaced after type initialisation.
            /// </summary>
            public static readonly DynamicProperty BuyerWithholdingProperty;
            public static readonly DynamicProperty CostAmountProperty;
            public static readonly DynamicProperty CostPercentProperty;
            public static readonly DynamicProperty SellerWithholdingProperty;
            public static readonly DynamicProperty SeqProperty;
            public static readonly DynamicProperty TaxAmountProperty;
            public static readonly DynamicProperty TaxRateProperty;
            public static readonly DynamicProperty TaxRateIdProperty;
            public static readonly DynamicProperty TaxRateId_IdProperty;
            public static readonly DynamicProperty VATProperty;
            public bool BuyerWithholding
            {
                get
                {
                    // This is an unboxing cast, so the stored value must be a boxed bool; a null
                    // or a value of another type makes the cast throw.
                    return (bool) BuyerWithholdingProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key FBuyerWithholding differs in case from the alias FBUYERWITHHOLDING.
                    // Keys and aliases are written separately throughout, so changing one does not
                    // change the other.
                    this.SetValue(BuyerWithholdingProperty, "FBuyerWithholding", this.DataEntity, value);
                }
            }
            public decimal CostAmount
            {
                get
                {
                    // The stored value must be a boxed decimal; null makes this unboxing cast
                    // throw, and the same holds for every decimal getter here.
                    return (decimal) CostAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(CostAmountProperty, "FCostAmount", this.DataEntity, value);
                }
            }
            public decimal CostPercent
            {
                get
                {
                    return (decimal) CostPercentProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(CostPercentProperty, "FCostPercent", this.DataEntity, value);
                }
            }
            public bool SellerWithholding
            {
                get
                {
                    return (bool) SellerWithholdingProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SellerWithholdingProperty, "FSellerWithholding", this.DataEntity, value);
                }
            }
            /// <summary>
            /// Unlike the other properties, the Seq setter skips the SetValue helper and passes no
            /// key. Whatever the helper does on assignment does not happen for the sequence number.
            /// </summary>
            public int Seq
            {
                get
                {
                    return (int) SeqProperty.GetValue(this.DataEntity);
                }
                set
                {
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }
            public decimal TaxAmount
            {
                get
                {
                    return (decimal) TaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxAmountProperty, "FTaxAmount", this.DataEntity, value);
                }
            }
            public decimal TaxRate
            {
                get
                {
                    return (decimal) TaxRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxRateProperty, "FTaxRate", this.DataEntity, value);
                }
            }
            public BillHead TaxRateId
            {
                get
                {
                    // The raw value is cast to DynamicObject first and then to the BillHead view.
                    // There is no setter, so the reference can only be changed by writing
                    // TaxRateId_Id.
                    return (BillHead) (DynamicObject) TaxRateIdProperty.GetValue(this.DataEntity);
                }
            }
            public long TaxRateId_Id
            {
                get
                {
                    // The id must be present as a boxed long; null makes this unboxing cast throw.
                    return (long) TaxRateId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key FTaxRateId goes with the id property, not with the DB-ignored
                    // TaxRateId object.
                    this.SetValue(TaxRateId_IdProperty, "FTaxRateId", this.DataEntity, value);
                }
            }
            public bool VAT
            {
                get
                {
                    // VAT reads back like the other flags, so it also needs a boxed bool in the
                    // row.
                    return (bool) VATProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(VATProperty, "FVAT", this.DataEntity, value);
                }
            }
        }
        ///<Summary>
        ///采购订单计划
        ///</Summary>
        public class POOrderEntryDeliPlan : IdView
        {
            /// <summary>
            /// Registers the delivery plan descriptors once, before first use, in the same way as
            /// the tax row class.
            /// </summary>
            static POOrderEntryDeliPlan() 
            {
                //单据体计划        
                DeliCommitQtyProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("DeliCommitQty", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FDELICOMMITQTY"
                });
                DeliRemainQtyProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("DeliRemainQty", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FDELIREMAINQTY"
                });
                // DeliveryDate and DeliveryTime are registered as DateTime?. Their getters cast to
                // DateTime?, so an absent date reads back as null instead of throwing like the
                // decimal and bool getters would.
                DeliveryDateProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("DeliveryDate", typeof(DateTime?), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FDELIVERYDATE"
                });
                DeliveryTimeProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("DeliveryTime", typeof(DateTime?), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FDELIVERYTIME"
                });
                // The property is named ELocationAddress, but its column alias is
                // FLOCATIONADDRESS, without the E.
                ELocationAddressProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("ELocationAddress", typeof(string), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FLOCATIONADDRESS"
                });
                // ELocationId is a complex property typed by SupplierLocationType and marked
                // DbIgnore. The stored reference is ELocationId_Id, under column FLOCATIONID.
                ELocationIdProperty = POOrderEntryDeliPlanType.RegisterComplexProperty("ELocationId", SupplierLocationType, false, new DbIgnoreAttribute());
                ELocationId_IdProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("ELocationId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FLOCATIONID"
                });
                PlanQtyProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("PlanQty", typeof(decimal), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FPLANQTY"
                });
                SeqProperty = POOrderEntryDeliPlanType.RegisterSimpleProperty("Seq", typeof(int), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSEQ"
                });
            }
            
            /// <summary>
            /// Wraps an existing delivery plan row by passing it to the IdView base.
            /// </summary>
            public POOrderEntryDeliPlan(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// A null row converts to a null view, not to a wrapper around null.
            /// </summary>
            public static implicit operator POOrderEntryDeliPlan(DynamicObject obj)
            {
                return obj == null ? (POOrderEntryDeliPlan) null : new POOrderEntryDeliPlan(obj);
            }
            
            /// <summary>
            /// Variant that passes the dynamic form model to the base together with the row.
            /// </summary>
            public POOrderEntryDeliPlan(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }
            /// <summary>
            /// Readonly descriptors filled once by the static constructor above.
            /// </summary>
            public static readonly DynamicProperty DeliCommitQtyProperty;
            public static readonly DynamicProperty DeliRemainQtyProperty;
            public static readonly DynamicProperty DeliveryDateProperty;
            public static readonly DynamicProperty DeliveryTimeProperty;
            public static readonly DynamicProperty ELocationAddressProperty;
            public static readonly DynamicProperty ELocationIdProperty;
            public static readonly DynamicProperty ELocationId_IdProperty;
            public static readonly DynamicProperty PlanQtyProperty;
            public static readonly DynamicProperty SeqProperty;
            public decimal DeliCommitQty
            {
                get
                {
                    return (decimal) DeliCommitQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Each quantity setter sends its own key. Writing DeliCommitQty does not
                    // change DeliRemainQty or PlanQty through these accessors.
                    this.SetValue(DeliCommitQtyProperty, "FDeliCommitQty", this.DataEntity, value);
                }
            }
            public decimal DeliRemainQty
            {
                get
                {
                    return (decimal) DeliRemainQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(DeliRemainQtyProperty, "FDeliRemainQty", this.DataEntity, value);
                }
            }
            public DateTime? DeliveryDate
            {
                get
                {
                    return (DateTime?) DeliveryDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key here is FDeliveryDate_Plan, while the column alias is FDELIVERYDATE.
                    // Anyone renaming either string must treat them as two separate names.
                    this.SetValue(DeliveryDateProperty, "FDeliveryDate_Plan", this.DataEntity, value);
                }
            }
            public DateTime? DeliveryTime
            {
                get
                {
                    return (DateTime?) DeliveryTimeProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // DeliveryTime is nullable, so assigning null passes a null value to the
                    // helper.
                    this.SetValue(DeliveryTimeProperty, "FDeliveryTime", this.DataEntity, value);
                }
            }
            public string ELocationAddress
            {
                get
                {
                    // A string cast passes null through, so an absent address reads as null.
                    return (string) ELocationAddressProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key FELocationAddress keeps the E prefix, while the column alias
                    // FLOCATIONADDRESS does not.
                    this.SetValue(ELocationAddressProperty, "FELocationAddress", this.DataEntity, value);
                }
            }
            public SupplierLocation ELocationId
            {
                get
                {
                    // The getter casts to DynamicObject and then to the SupplierLocation view. It
                    // has no setter; the stored id is changed through ELocationId_Id.
                    return (SupplierLocation) (DynamicObject) ELocationIdProperty.GetValue(this.DataEntity);
                }
            }
            public long ELocationId_Id
            {
                get
                {
                    return (long) ELocationId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key FELocationId differs from the column alias FLOCATIONID.
                    this.SetValue(ELocationId_IdProperty, "FELocationId", this.DataEntity, value);
                }
            }
            public decimal PlanQty
            {
                get
                {
                    return (decimal) PlanQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PlanQtyProperty, "FPlanQty", this.DataEntity, value);
                }
            }
            public int Seq
            {
                get
                {
                    return (int) SeqProperty.GetValue(this.DataEntity);
                }
                // Like the tax row's Seq, this setter writes straight to the descriptor and
                // bypasses SetValue.
                set
                {
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }
        }
        ///<Summary>
        ///采购-财务选项卡
        ///</Summary>
        public partial class POOrderFinance : IdView
        {
            /// <summary>
            /// Every accessor of the finance view dereferences a static descriptor, so those
            /// descriptors need values before a finance view is read or written.
            /// </summary>
            public POOrderFinance(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// A null object converts to a null finance view.
            /// </summary>
            public static implicit operator POOrderFinance(DynamicObject obj)
            {
                return obj == null ? (POOrderFinance) null : new POOrderFinance(obj);
            }
            
            /// <summary>
            /// Variant that passes the dynamic form model to the base together with the row.
            /// </summary>
            public POOrderFinance(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity) { }
            /// <summary>
            /// Amounts come in pairs, a plain one and an _LC one, each with its own descriptor and
            /// key, such as FBillAmount and FBillAmount_LC. Neither accessor writes the other
            /// member of its pair.
            /// </summary>
            public static readonly DynamicProperty BillAllAmountProperty;
            public static readonly DynamicProperty BillAllAmount_LCProperty;
            public static readonly DynamicProperty BillAmountProperty;
            public static readonly DynamicProperty BillAmount_LCProperty;
            public static readonly DynamicProperty BillCostProperty;
            public static readonly DynamicProperty BillTaxAmountProperty;
            public static readonly DynamicProperty BillTaxAmount_LCProperty;
            public static readonly DynamicProperty DiscountListIdProperty;
            public static readonly DynamicProperty DiscountListId_IdProperty;
            public static readonly DynamicProperty ExchangeRateProperty;
            public static readonly DynamicProperty ExchangeTypeIdProperty;
            public static readonly DynamicProperty ExchangeTypeId_IdProperty;
            public static readonly DynamicProperty IsIncludedTaxProperty;
            public static readonly DynamicProperty LocalCurrIdProperty;
            public static readonly DynamicProperty LocalCurrId_IdProperty;
            public static readonly DynamicProperty PayAdvanceAmountProperty;
            public static readonly DynamicProperty PayAdvanceBillIdProperty;
            public static readonly DynamicProperty PayAdvanceBillId_IdProperty;
            public static readonly DynamicProperty PayAdvanceRateProperty;
            public static readonly DynamicProperty PayConditionIdProperty;
            public static readonly DynamicProperty PayConditionId_IdProperty;
            public static readonly DynamicProperty PrepaidAmountProperty;
            public static readonly DynamicProperty PriceListtIdProperty;
            public static readonly DynamicProperty PriceListtId_IdProperty;
            public static readonly DynamicProperty PriceTimePointProperty;
            public static readonly DynamicProperty SettleCurrIdProperty;
            public static readonly DynamicProperty SettleCurrId_IdProperty;
            public decimal BillAllAmount
            {
                get
                {
                    // The stored value must be a boxed decimal, or the unboxing cast throws.
                    return (decimal) BillAllAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillAllAmountProperty, "FBillAllAmount", this.DataEntity, value);
                }
            }
            public decimal BillAllAmount_LC
            {
                get
                {
                    return (decimal) BillAllAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The _LC setter sends the _LC key, keeping it apart from the plain amount's
                    // key.
                    this.SetValue(BillAllAmount_LCProperty, "FBillAllAmount_LC", this.DataEntity, value);
                }
            }
            public decimal BillAmount
            {
                get
                {
                    return (decimal) BillAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillAmountProperty, "FBillAmount", this.DataEntity, value);
                }
            }
            public decimal BillAmount_LC
            {
                get
                {
                    return (decimal) BillAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillAmount_LCProperty, "FBillAmount_LC", this.DataEntity, value);
                }
            }
            public decimal BillCost
            {
                get
                {
                    return (decimal) BillCostProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillCostProperty, "FBillCost", this.DataEntity, value);
                }
            }
            public decimal BillTaxAmount
            {
                get
                {
                    return (decimal) BillTaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillTaxAmountProperty, "FBillTaxAmount", this.DataEntity, value);
                }
            }
            public decimal BillTaxAmount_LC
            {
                get
                {
                    return (decimal) BillTaxAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(BillTaxAmount_LCProperty, "FBillTaxAmount_LC", this.DataEntity, value);
                }
            }
            public PUR_DisCountList DiscountListId
            {
                get
                {
                    // DiscountListId is a read-only object view. Set the reference through
                    // DiscountListId_Id, whose key is FDiscountListId.
                    return (PUR_DisCountList) (DynamicObject) DiscountListIdProperty.GetValue(this.DataEntity);
                }
            }
            public long DiscountListId_Id
            {
                get
                {
                    return (long) DiscountListId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(DiscountListId_IdProperty, "FDiscountListId", this.DataEntity, value);
                }
            }
            public decimal ExchangeRate
            {
                get
                {
                    // ExchangeRate is stored as its own decimal. Nothing in these accessors
                    // recomputes the _LC amounts from it.
                    return (decimal) ExchangeRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(ExchangeRateProperty, "FExchangeRate", this.DataEntity, value);
                }
            }
            public BD_RATETYPE ExchangeTypeId
            {
                get
                {
                    // Read-only view; the stored reference is ExchangeTypeId_Id.
                    return (BD_RATETYPE) (DynamicObject) ExchangeTypeIdProperty.GetValue(this.DataEntity);
                }
            }
            public long ExchangeTypeId_Id
            {
                get
                {
                    return (long) ExchangeTypeId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(ExchangeTypeId_IdProperty, "FExchangeTypeId", this.DataEntity, value);
                }
            }
            public bool IsIncludedTax
            {
                get
                {
                    // The stored value must be a boxed bool, or the cast throws.
                    return (bool) IsIncludedTaxProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(IsIncludedTaxProperty, "FIsIncludedTax", this.DataEntity, value);
                }
            }
            public BD_CURRENCY LocalCurrId
            {
                get
                {
                    // Read-only currency view; writes go through LocalCurrId_Id with the key
                    // FLocalCurrId.
                    return (BD_CURRENCY) (DynamicObject) LocalCurrIdProperty.GetValue(this.DataEntity);
                }
            }
            public long LocalCurrId_Id
            {
                get
                {
                    return (long) LocalCurrId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(LocalCurrId_IdProperty, "FLocalCurrId", this.DataEntity, value);
                }
            }
            public decimal PayAdvanceAmount
            {
                get
                {
                    return (decimal) PayAdvanceAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // PayAdvanceAmount and PayAdvanceRate are set independently. Neither setter
                    // derives one from the other here.
                    this.SetValue(PayAdvanceAmountProperty, "FPayAdvanceAmount", this.DataEntity, value);
                }
            }
            public PAYBILL PayAdvanceBillId
            {
                get
                {
                    // Read-only view of the referenced bill; change it through
                    // PayAdvanceBillId_Id.
                    return (PAYBILL) (DynamicObject) PayAdvanceBillIdProperty.GetValue(this.DataEntity);
                }
            }
            public long PayAdvanceBillId_Id
            {
                get
                {
                    return (long) PayAdvanceBillId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PayAdvanceBillId_IdProperty, "FPayAdvanceBillId", this.DataEntity, value);
                }
            }
            public decimal PayAdvanceRate
            {
                get
                {
                    return (decimal) PayAdvanceRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PayAdvanceRateProperty, "FPayAdvanceRate", this.DataEntity, value);
                }
            }
            public Condition PayConditionId
            {
                get
                {
                    // Read-only view; the reference is stored through PayConditionId_Id with the
                    // key FPayConditionId.
                    return (Condition) (DynamicObject) PayConditionIdProperty.GetValue(this.DataEntity);
                }
            }
            public long PayConditionId_Id
            {
                get
                {
                    return (long) PayConditionId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PayConditionId_IdProperty, "FPayConditionId", this.DataEntity, value);
                }
            }
            public decimal PrepaidAmount
            {
                get
                {
                    return (decimal) PrepaidAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // PrepaidAmount has its own descriptor and key, separate from
                    // PayAdvanceAmount.
                    this.SetValue(PrepaidAmountProperty, "FPrepaidAmount", this.DataEntity, value);
                }
            }
            public PriceList PriceListtId
            {
                get
                {
                    // The property and descriptor are spelled PriceListtId. Code that looks them
                    // up must use that spelling.
                    return (PriceList) (DynamicObject) PriceListtIdProperty.GetValue(this.DataEntity);
                }
            }
            public long PriceListtId_Id
            {
                get
                {
                    return (long) PriceListtId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key sent here, FPriceListId, has one t, unlike the property name
                    // PriceListtId_Id.
                    this.SetValue(PriceListtId_IdProperty, "FPriceListId", this.DataEntity, value);
                }
            }
        }
    }
}
