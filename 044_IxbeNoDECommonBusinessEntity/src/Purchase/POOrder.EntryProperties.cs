/*
 * Exposes one purchase order entry row as typed properties over its underlying DynamicObject,
 * DataEntity. Each scalar getter reads its value through a matching property descriptor and
 * unboxes it to the declared type. Most setters go through the SetValue helper with a field key
 * string, and two write straight to the descriptor. Each referenced record appears as a read-only
 * typed view plus a writable _Id property holding its numeric id, so a reference is changed by
 * setting the _Id. Child rows for links, tax details and delivery plans are exposed as collection
 * views that are built on first access and then cached.
 */
using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    public partial class POOrder : IdView
    {
        public partial class POOrderEntry : IdView
        {
            /// <summary>
            /// 交货控制
            /// </summary>
            public Boolean DeliveryControl
            {
                // Unboxing to Boolean needs the stored value to be a boxed bool. A null stored
                // here makes this cast throw, whereas the Nullable<DateTime> getters below pass
                // null through as an empty date.
                get { return (Boolean)(DeliveryControlProperty.GetValue(this.DataEntity)); }
                // The field key "FDeliveryControl" is passed to SetValue together with the
                // descriptor, so the key string has to stay as written even if the property is
                // renamed.
                set { this.SetValue(DeliveryControlProperty, "FDeliveryControl", this.DataEntity, value); }
            }

            /// <summary>
            /// 交货日期
            /// </summary>
            public Nullable<DateTime> DeliveryDate
            {
                // Casting to Nullable<DateTime> lets a null stored value come back as a date with
                // no value instead of throwing, so callers must check HasValue before reading the
                // date.
                get { return (Nullable<DateTime>)(DeliveryDateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryDateProperty, "FDeliveryDate", this.DataEntity, value); }
            }

            /// <summary>
            /// 交货延迟天数
            /// </summary>
            public Int64 DeliveryDelayDays
            {
                // Unboxing succeeds only when the stored object is exactly a boxed Int64. A boxed
                // Int32 holding 5, for example, raises InvalidCastException here rather than
                // widening to 5L.
                get { return (Int64)(DeliveryDelayDaysProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryDelayDaysProperty, "FDeliveryDelayDays", this.DataEntity, value); }
            }

            /// <summary>
            /// 交货提前日期
            /// </summary>
            public Nullable<DateTime> DeliveryEarlyDate
            {
                // The early date is read on its own; nothing in this class compares it with
                // DeliveryDate or DeliveryLastDate.
                get { return (Nullable<DateTime>)(DeliveryEarlyDateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryEarlyDateProperty, "FDeliveryEarlyDate", this.DataEntity, value); }
            }

            /// <summary>
            /// 交货最晚日期
            /// </summary>
            public Nullable<DateTime> DeliveryLastDate
            {
                // Together with DeliveryEarlyDate this gives a delivery window, but neither getter
                // nor setter checks that the early date falls before the last one; either may also
                // be empty.
                get { return (Nullable<DateTime>)(DeliveryLastDateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryLastDateProperty, "FDeliveryLastDate", this.DataEntity, value); }
            }

            /// <summary>
            /// 最大交货量
            /// </summary>
            public Decimal DeliveryMaxQty
            {
                // Like every Decimal getter here, this unboxes directly, so the stored value must
                // already be a decimal. No rounding or scaling happens on the way out.
                get { return (Decimal)(DeliveryMaxQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryMaxQtyProperty, "FDeliveryMaxQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 最大交货允差
            /// </summary>
            public Decimal DeliveryMaxRate
            {
                // The tolerance is returned exactly as stored. This class does not combine it with
                // Qty or DeliveryMaxQty to work out any limit.
                get { return (Decimal)(DeliveryMaxRateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryMaxRateProperty, "FDeliveryMaxRate", this.DataEntity, value); }
            }

            /// <summary>
            /// 最小交货量
            /// </summary>
            public Decimal DeliveryMinQty
            {
                // The minimum quantity is stored independently of DeliveryMaxQty; nothing here
                // enforces that the minimum is not above the maximum.
                get { return (Decimal)(DeliveryMinQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryMinQtyProperty, "FDeliveryMinQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 最小交货允差
            /// </summary>
            public Decimal DeliveryMinRate
            {
                get { return (Decimal)(DeliveryMinRateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryMinRateProperty, "FDeliveryMinRate", this.DataEntity, value); }
            }

            /// <summary>
            /// Read-only view of the referenced stock status record. The stored value is cast to
            /// DynamicObject first and then to BD_StockStatus. There is no setter, so set
            /// DeliveryStockStatus_Id to change the reference.
            /// </summary>
            public BD_StockStatus DeliveryStockStatus
            {
                get { return (BD_StockStatus)(DynamicObject)(DeliveryStockStatusProperty.GetValue(this.DataEntity)); }
            }
            /// <summary>
            /// Numeric id of the same reference. Its setter passes the key "FDeliveryStockStatus",
            /// which carries no _Id suffix, so the key is not simply the property name with an F
            /// prefix.
            /// </summary>
            public Int64 DeliveryStockStatus_Id
            {
                get { return (Int64)(DeliveryStockStatus_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DeliveryStockStatus_IdProperty, "FDeliveryStockStatus", this.DataEntity, value); }
            }

            /// <summary>
            /// 折扣额
            /// </summary>
            public Decimal Discount
            {
                get { return (Decimal)(DiscountProperty.GetValue(this.DataEntity)); }
                // The key is "FEntryDiscount", not "FDiscount". DiscountRate, Note, PayOrgId_Id,
                // SettleOrgId_Id, TaxAmount and TaxRate use the same FEntry prefix, so keys cannot
                // be derived from property names.
                set { this.SetValue(DiscountProperty, "FEntryDiscount", this.DataEntity, value); }
            }

            /// <summary>
            /// 折扣率(%)
            /// </summary>
            public Decimal DiscountRate
            {
                get { return (Decimal)(DiscountRateProperty.GetValue(this.DataEntity)); }
                // The rate is kept as its own field. This class does not compute Discount from it
                // or the other way round.
                set { this.SetValue(DiscountRateProperty, "FEntryDiscountRate", this.DataEntity, value); }
            }

            /// <summary>
            /// 跌价承诺
            /// </summary>
            public Decimal DownPrice
            {
                get { return (Decimal)(DownPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(DownPriceProperty, "FDownPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// This property name already starts with F, so the view is FLocationId and the id is
            /// FLocationId_Id. The id's key is plain "FLocationId".
            /// </summary>
            public SupplierLocation FLocationId
            {
                get { return (SupplierLocation)(DynamicObject)(FLocationIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 FLocationId_Id
            {
                get { return (Int64)(FLocationId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(FLocationId_IdProperty, "FLocationId", this.DataEntity, value); }
            }

            /// <summary>
            /// Read-only lot view. Its id is set through FLot_Id, and the lot's text form is held
            /// separately in FLot_Text.
            /// </summary>
            public BD_LOTMASTER FLot
            {
                get { return (BD_LOTMASTER)(DynamicObject)(FLotProperty.GetValue(this.DataEntity)); }
            }
            public Int64 FLot_Id
            {
                get { return (Int64)(FLot_IdProperty.GetValue(this.DataEntity)); }
                // Changing the lot id here does not touch FLot_Text, which is a separate stored
                // field.
                set { this.SetValue(FLot_IdProperty, "FLot", this.DataEntity, value); }
            }

            /// <summary>
            /// 批号
            /// </summary>
            public String FLot_Text
            {
                // The lot text is stored apart from the lot reference, so it can be read even when
                // FLot_Id holds no matching record.
                get { return (String)(FLot_TextProperty.GetValue(this.DataEntity)); }
                // Unlike most setters, this writes straight through the descriptor with no field
                // key and does not go through the SetValue helper. Seq is the only other property
                // written this way.
                set { FLot_TextProperty.SetValue(this.DataEntity, value); }
            }

            public DynamicObjectViewCollection<FPOOrderEntry_Link> FPOOrderEntry_LinkList
            {
                get
                {
                    // Built lazily: the first read wraps the link DynamicObjectCollection together
                    // with this.Model and the key "FPOOrderEntry_Link" and stores the wrapper in
                    // the backing field. Every later read returns that same wrapper, still bound
                    // to the collection it was built from.
                    _FPOOrderEntry_LinkList = _FPOOrderEntry_LinkList ?? new DynamicObjectViewCollection4Model<FPOOrderEntry_Link>(this.Model, "FPOOrderEntry_Link", (DynamicObjectCollection)FPOOrderEntry_LinkListProperty.GetValue(this.DataEntity));
                    return _FPOOrderEntry_LinkList;
                }
            }

            /// <summary>
            /// 冻结日期
            /// </summary>
            public Nullable<DateTime> FreezeDate
            {
                // Null means no freeze date is recorded; the nullable cast returns it without
                // throwing.
                get { return (Nullable<DateTime>)(FreezeDateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(FreezeDateProperty, "FFreezeDate", this.DataEntity, value); }
            }

            public User FreezerId
            {
                // Read-only view of the user recorded as freezer; set FreezerId_Id to change it.
                get { return (User)(DynamicObject)(FreezerIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 FreezerId_Id
            {
                get { return (Int64)(FreezerId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(FreezerId_IdProperty, "FFreezerId", this.DataEntity, value); }
            }

            public BD_TAXMIX FTaxCombination
            {
                // Read-only view of the tax combination record. The id behind it is written
                // through FTaxCombination_Id with the key "FTaxCombination".
                get { return (BD_TAXMIX)(DynamicObject)(FTaxCombinationProperty.GetValue(this.DataEntity)); }
            }
            public Int64 FTaxCombination_Id
            {
                get { return (Int64)(FTaxCombination_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(FTaxCombination_IdProperty, "FTaxCombination", this.DataEntity, value); }
            }

            public UNIT FUnitId
            {
                // FUnitId and PriceUnitId both return UNIT views but read different descriptors,
                // so an entry can hold one unit for quantity and another for pricing.
                get { return (UNIT)(DynamicObject)(FUnitIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 FUnitId_Id
            {
                get { return (Int64)(FUnitId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(FUnitId_IdProperty, "FUnitId", this.DataEntity, value); }
            }

            /// <summary>
            /// 已开票金额
            /// </summary>
            public Decimal InvoiceAmount
            {
                // The invoiced amount is stored, not summed from other data in this class.
                get { return (Decimal)(InvoiceAmountProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(InvoiceAmountProperty, "FInvoiceAmount", this.DataEntity, value); }
            }

            /// <summary>
            /// 已完成开票基本数量
            /// </summary>
            public Decimal InvoiceQty
            {
                // The invoiced base quantity is kept apart from Qty and is not checked against it
                // here.
                get { return (Decimal)(InvoiceQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(InvoiceQtyProperty, "FInvoiceQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 合单数量
            /// </summary>
            public Decimal JOINQTY
            {
                // The property and its key keep the upper-case spelling "FJOINQTY"; the key must
                // match exactly when it is passed to SetValue.
                get { return (Decimal)(JOINQTYProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(JOINQTYProperty, "FJOINQTY", this.DataEntity, value); }
            }

            /// <summary>
            /// 收料仓库地址
            /// </summary>
            public String LocationAddress
            {
                // A plain string field, unlike FLocationId, which is a reference to a record with
                // an id.
                get { return (String)(LocationAddressProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(LocationAddressProperty, "FLocationAddress", this.DataEntity, value); }
            }

            public MATERIAL MaterialId
            {
                // Read-only material view. Because there is no setter, the material is changed by
                // writing MaterialId_Id.
                get { return (MATERIAL)(DynamicObject)(MaterialIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 MaterialId_Id
            {
                get { return (Int64)(MaterialId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MaterialId_IdProperty, "FMaterialId", this.DataEntity, value); }
            }

            /// <summary>
            /// 最高价格
            /// </summary>
            public Decimal MaxPrice
            {
                // Nothing here checks that MaxPrice is not below MinPrice or that Price lies
                // between them.
                get { return (Decimal)(MaxPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MaxPriceProperty, "FMaxPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 最低价格
            /// </summary>
            public Decimal MinPrice
            {
                get { return (Decimal)(MinPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MinPriceProperty, "FMinPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 累计退货量
            /// </summary>
            public Decimal MrbQty
            {
                // The returned quantity is stored on its own and is not subtracted from ReceiveQty
                // or StockInQty in this class.
                get { return (Decimal)(MrbQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MrbQtyProperty, "FMrbQty", this.DataEntity, value); }
            }

            /// <summary>
            /// MRP关闭状态
            /// </summary>
            public String MRPCloseStatus
            {
                // The status is a plain string, returned as stored with no check on which codes
                // are allowed.
                get { return (String)(MRPCloseStatusProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MRPCloseStatusProperty, "FMRPCloseStatus", this.DataEntity, value); }
            }

            /// <summary>
            /// 冻结MRP状态
            /// </summary>
            public String MRPFreezeStatus
            {
                // Read and written like the other MRP status strings, with no validation here.
                get { return (String)(MRPFreezeStatusProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(MRPFreezeStatusProperty, "FMRPFreezeStatus", this.DataEntity, value); }
            }

            /// <summary>
            /// MRP终止状态
            /// </summary>
            public String MRPTerminateStatus
            {
                get { return (String)(MRPTerminateStatusProperty.GetValue(this.DataEntity)); }
                // Each of the three MRP status strings has its own key and can be set
                // independently of the others.
                set { this.SetValue(MRPTerminateStatusProperty, "FMRPTerminateStatus", this.DataEntity, value); }
            }

            /// <summary>
            /// 备注
            /// </summary>
            public String Note
            {
                get { return (String)(NoteProperty.GetValue(this.DataEntity)); }
                // Written with the key "FEntryNote", following the FEntry prefix pattern rather
                // than the property name.
                set { this.SetValue(NoteProperty, "FEntryNote", this.DataEntity, value); }
            }

            /// <summary>
            /// 已付款金额(本位币)
            /// </summary>
            public Decimal PayAmount
            {
                // The paid amount is held as its own stored value, separate from InvoiceAmount.
                get { return (Decimal)(PayAmountProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(PayAmountProperty, "FPayAmount", this.DataEntity, value); }
            }

            public Organization PayOrgId
            {
                get { return (Organization)(DynamicObject)(PayOrgIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 PayOrgId_Id
            {
                get { return (Int64)(PayOrgId_IdProperty.GetValue(this.DataEntity)); }
                // The key for the paying organization id is "FEntryPayOrgId", again using the
                // FEntry prefix.
                set { this.SetValue(PayOrgId_IdProperty, "FEntryPayOrgId", this.DataEntity, value); }
            }

            /// <summary>
            /// 计划确认
            /// </summary>
            public Boolean PlanConfirm
            {
                // Boolean unboxing, so a null stored value makes this getter throw.
                get { return (Boolean)(PlanConfirmProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(PlanConfirmProperty, "FPlanConfirm", this.DataEntity, value); }
            }

            /// <summary>
            /// 税金明细
            /// </summary>
            public DynamicObjectViewCollection<POORDERENTRY_TAX> POORDERENTRY_TAXList
            {
                get
                {
                    // Same lazy caching as the link list, but the key passed to the model is
                    // "FTaxDetailSubEntity", which differs from the property name.
                    _POORDERENTRY_TAXList = _POORDERENTRY_TAXList ?? new DynamicObjectViewCollection4Model<POORDERENTRY_TAX>(this.Model, "FTaxDetailSubEntity", (DynamicObjectCollection)POORDERENTRY_TAXListProperty.GetValue(this.DataEntity));
                    return _POORDERENTRY_TAXList;
                }
            }

            /// <summary>
            /// 交货计划
            /// </summary>
            public DynamicObjectViewCollection<POOrderEntryDeliPlan> POOrderEntryDeliPlanList
            {
                get
                {
                    // Lazily built and cached like the other child lists; its model key is
                    // "FEntryDeliveryPlan".
                    _POOrderEntryDeliPlanList = _POOrderEntryDeliPlanList ?? new DynamicObjectViewCollection4Model<POOrderEntryDeliPlan>(this.Model, "FEntryDeliveryPlan", (DynamicObjectCollection)POOrderEntryDeliPlanListProperty.GetValue(this.DataEntity));
                    return _POOrderEntryDeliPlanList;
                }
            }

            /// <summary>
            /// 单价
            /// </summary>
            public Decimal Price
            {
                get { return (Decimal)(PriceProperty.GetValue(this.DataEntity)); }
                // Setting Price writes only this one field. This class computes nothing from it,
                // neither TaxPrice, TaxNetPrice nor any amount.
                set { this.SetValue(PriceProperty, "FPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 价格系数
            /// </summary>
            public Decimal PriceCoefficient
            {
                get { return (Decimal)(PriceCoefficientProperty.GetValue(this.DataEntity)); }
                // The coefficient is returned and stored as given; no price here is multiplied by
                // it inside this class.
                set { this.SetValue(PriceCoefficientProperty, "FPriceCoefficient", this.DataEntity, value); }
            }

            public UNIT PriceUnitId
            {
                get { return (UNIT)(DynamicObject)(PriceUnitIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 PriceUnitId_Id
            {
                get { return (Int64)(PriceUnitId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(PriceUnitId_IdProperty, "FPriceUnitId", this.DataEntity, value); }
            }

            /// <summary>
            /// 计价单位数量
            /// </summary>
            public Decimal PriceUnitQty
            {
                get { return (Decimal)(PriceUnitQtyProperty.GetValue(this.DataEntity)); }
                // This quantity is kept separately from Qty; the conversion between FUnitId and
                // PriceUnitId is not done here.
                set { this.SetValue(PriceUnitQtyProperty, "FPriceUnitQty", this.DataEntity, value); }
            }

            public Supplier Processer
            {
                // Read-only view of the processing supplier; set Processer_Id, whose key is
                // "FProcesser", to change it.
                get { return (Supplier)(DynamicObject)(ProcesserProperty.GetValue(this.DataEntity)); }
            }
            public Int64 Processer_Id
            {
                get { return (Int64)(Processer_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(Processer_IdProperty, "FProcesser", this.DataEntity, value); }
            }

            /// <summary>
            /// 数量
            /// </summary>
            public Decimal Qty
            {
                // Qty is stored on its own; RemainReceiveQty and RemainStockInQty are not updated
                // when it is set here.
                get { return (Decimal)(QtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(QtyProperty, "FQty", this.DataEntity, value); }
            }

            public Organization ReceiveOrgId
            {
                // Receiving, requiring, paying and settling organizations are four separate
                // references, each with its own _Id and key.
                get { return (Organization)(DynamicObject)(ReceiveOrgIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 ReceiveOrgId_Id
            {
                get { return (Int64)(ReceiveOrgId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(ReceiveOrgId_IdProperty, "FReceiveOrgId", this.DataEntity, value); }
            }

            /// <summary>
            /// 累计收料数量
            /// </summary>
            public Decimal ReceiveQty
            {
                // The cumulative received quantity is stored, not counted from receipt rows in
                // this class.
                get { return (Decimal)(ReceiveQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(ReceiveQtyProperty, "FReceiveQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 收货方式
            /// </summary>
            public String ReceiveWay
            {
                get { return (String)(ReceiveWayProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(ReceiveWayProperty, "FReceiveWay", this.DataEntity, value); }
            }

            /// <summary>
            /// 剩余收货量
            /// </summary>
            public Decimal RemainReceiveQty
            {
                // Not derived from Qty minus ReceiveQty here; it is read and written as its own
                // field, so it can disagree with them if only one is updated.
                get { return (Decimal)(RemainReceiveQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(RemainReceiveQtyProperty, "FRemainReceiveQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 剩余入库量
            /// </summary>
            public Decimal RemainStockInQty
            {
                get { return (Decimal)(RemainStockInQtyProperty.GetValue(this.DataEntity)); }
                // The key is spelled "FRemainStockINQty" with upper-case IN, unlike the property
                // name; the exact casing must be kept.
                set { this.SetValue(RemainStockInQtyProperty, "FRemainStockINQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 需求跟踪号
            /// </summary>
            public String ReqTraceNo
            {
                // The trace number is a plain string passed through unchanged.
                get { return (String)(ReqTraceNoProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(ReqTraceNoProperty, "FReqTraceNo", this.DataEntity, value); }
            }

            public Department RequireDeptId
            {
                // Read-only department view; the requiring department is changed through
                // RequireDeptId_Id.
                get { return (Department)(DynamicObject)(RequireDeptIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 RequireDeptId_Id
            {
                get { return (Int64)(RequireDeptId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(RequireDeptId_IdProperty, "FRequireDeptId", this.DataEntity, value); }
            }

            public Organization RequireOrgId
            {
                get { return (Organization)(DynamicObject)(RequireOrgIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 RequireOrgId_Id
            {
                get { return (Int64)(RequireOrgId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(RequireOrgId_IdProperty, "FRequireOrgId", this.DataEntity, value); }
            }

            public Staff RequireStaffId
            {
                // Read-only view of the requiring staff member, backed by RequireStaffId_Id.
                get { return (Staff)(DynamicObject)(RequireStaffIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 RequireStaffId_Id
            {
                get { return (Int64)(RequireStaffId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(RequireStaffId_IdProperty, "FRequireStaffId", this.DataEntity, value); }
            }

            /// <summary>
            /// 行成本金额
            /// </summary>
            public Decimal RowCost
            {
                // The row cost is stored as given and is not computed from Price and Qty here.
                get { return (Decimal)(RowCostProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(RowCostProperty, "FRowCost", this.DataEntity, value); }
            }

            /// <summary>
            /// 分录序号
            /// </summary>
            public Int32 Seq
            {
                // Seq is the only Int32 here, so the stored value must be a boxed int; the _Id
                // properties unbox Int64 instead.
                get { return (Int32)(SeqProperty.GetValue(this.DataEntity)); }
                // Written directly through the descriptor with no field key, the same way as
                // FLot_Text.
                set { SeqProperty.SetValue(this.DataEntity, value); }
            }

            public Organization SettleOrgId
            {
                get { return (Organization)(DynamicObject)(SettleOrgIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 SettleOrgId_Id
            {
                get { return (Int64)(SettleOrgId_IdProperty.GetValue(this.DataEntity)); }
                // The settling organization id uses the key "FEntrySettleOrgId", with the FEntry
                // prefix.
                set { this.SetValue(SettleOrgId_IdProperty, "FEntrySettleOrgId", this.DataEntity, value); }
            }

            public BD_SETTLETYPE SettleTypeId
            {
                // Read-only settlement type view; change it through SettleTypeId_Id.
                get { return (BD_SETTLETYPE)(DynamicObject)(SettleTypeIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 SettleTypeId_Id
            {
                get { return (Int64)(SettleTypeId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(SettleTypeId_IdProperty, "FSettleTypeId", this.DataEntity, value); }
            }

            /// <summary>
            /// 来源单号
            /// </summary>
            public String SrcBillNo
            {
                // The source bill number is a string and is not tied to FPOOrderEntry_LinkList by
                // anything in this class.
                get { return (String)(SrcBillNoProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(SrcBillNoProperty, "FSrcBillNo", this.DataEntity, value); }
            }

            /// <summary>
            /// 源单类型
            /// </summary>
            public String SrcBillTypeId
            {
                get { return (String)(SrcBillTypeIdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(SrcBillTypeIdProperty, "FSrcBillTypeId", this.DataEntity, value); }
            }

            /// <summary>
            /// 已入库量
            /// </summary>
            public Decimal StockInQty
            {
                // The stocked-in quantity is stored separately from RemainStockInQty; neither is
                // recalculated from the other here.
                get { return (Decimal)(StockInQtyProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(StockInQtyProperty, "FStockInQty", this.DataEntity, value); }
            }

            /// <summary>
            /// 供应商批号
            /// </summary>
            public String SupplierLot
            {
                get { return (String)(SupplierLotProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(SupplierLotProperty, "FSupplierLot", this.DataEntity, value); }
            }

            /// <summary>
            /// 系统含税单价
            /// </summary>
            public Decimal SysPrice
            {
                // The system tax-inclusive price is kept apart from TaxPrice, so the two can hold
                // different values.
                get { return (Decimal)(SysPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(SysPriceProperty, "FSysPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 税额
            /// </summary>
            public Decimal TaxAmount
            {
                get { return (Decimal)(TaxAmountProperty.GetValue(this.DataEntity)); }
                // Written with the key "FEntryTaxAmount", while the local-currency tax amount
                // below uses "FTaxAmount_LC" without the prefix.
                set { this.SetValue(TaxAmountProperty, "FEntryTaxAmount", this.DataEntity, value); }
            }

            /// <summary>
            /// 本位币税额
            /// </summary>
            public Decimal TaxAmount_LC
            {
                get { return (Decimal)(TaxAmount_LCProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TaxAmount_LCProperty, "FTaxAmount_LC", this.DataEntity, value); }
            }

            /// <summary>
            /// 含税净价
            /// </summary>
            public Decimal TaxNetPrice
            {
                // The net tax-inclusive price is stored and is not computed here from TaxPrice and
                // DiscountRate.
                get { return (Decimal)(TaxNetPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TaxNetPriceProperty, "FTaxNetPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 含税单价
            /// </summary>
            public Decimal TaxPrice
            {
                get { return (Decimal)(TaxPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TaxPriceProperty, "FTaxPrice", this.DataEntity, value); }
            }

            /// <summary>
            /// 税率(%)
            /// </summary>
            public Decimal TaxRate
            {
                get { return (Decimal)(TaxRateProperty.GetValue(this.DataEntity)); }
                // The key is "FEntryTaxRate". The rate is not applied to any price within this
                // class.
                set { this.SetValue(TaxRateProperty, "FEntryTaxRate", this.DataEntity, value); }
            }

            /// <summary>
            /// 终止日期
            /// </summary>
            public Nullable<DateTime> TerminateDate
            {
                // Null means no termination date; the nullable cast returns it without throwing.
                get { return (Nullable<DateTime>)(TerminateDateProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TerminateDateProperty, "FTerminateDate", this.DataEntity, value); }
            }

            public User TerminaterId
            {
                // Read-only view of the terminating user; set TerminaterId_Id to change it.
                get { return (User)(DynamicObject)(TerminaterIdProperty.GetValue(this.DataEntity)); }
            }
            public Int64 TerminaterId_Id
            {
                get { return (Int64)(TerminaterId_IdProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TerminaterId_IdProperty, "FTerminaterId", this.DataEntity, value); }
            }

            /// <summary>
            /// 时间控制
            /// </summary>
            public Boolean TimeControl
            {
                // Boolean unboxing like DeliveryControl, so the stored value must not be null.
                get { return (Boolean)(TimeControlProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(TimeControlProperty, "FTimeControl", this.DataEntity, value); }
            }

            /// <summary>
            /// 涨价承诺
            /// </summary>
            public Decimal UpPrice
            {
                // Stored independently of DownPrice, with no check between the two here.
                get { return (Decimal)(UpPriceProperty.GetValue(this.DataEntity)); }
                set { this.SetValue(UpPriceProperty, "FUpPrice", this.DataEntity, value); }
            }
        }
    }
}
