/*
 * Exposes part of a sales order entry's fields as typed properties over the entry's DataEntity.
 * Each getter reads the value through a matching static property descriptor and casts or unboxes
 * it to the property's type. Most setters hand the descriptor, a field key string, the data entity
 * and the new value to SetValue, while Seq writes straight through its descriptor. Properties that
 * return a related object (unit, organization, user, bill type, tax mix) have no setter and are
 * changed through their paired _Id property. The only state held here beyond DataEntity is a
 * lazily built wrapper around the tax detail sub-entity collection.
 */
using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SaleOrder : IdView
	{
        /// <summary>
		/// SaleOrderEntry
		/// </summary>
		public partial class SaleOrderEntry : IdView
        {
            /// <summary>
			/// PlanDeliveryDate
			/// </summary>
            public System.Nullable<System.DateTime> PlanDeliveryDate
            {
                get
                {
                    // Unboxing to a nullable DateTime lets a stored null come back as null instead
                    // of throwing, which is why the date properties here use Nullable rather than
                    // DateTime.
                    return (System.Nullable<System.DateTime>)PlanDeliveryDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The field key is passed as a separate literal next to the descriptor, so
                    // renaming the field means updating both by hand. Nothing ties the string to
                    // the descriptor at compile time.
                    this.SetValue(PlanDeliveryDateProperty, "FPlanDeliveryDate", this.DataEntity, value);
                }
            }
            /// <summary>
			/// Price
			/// </summary>
            public decimal Price
            {
                get
                {
                    // Unboxing to a non-nullable decimal needs a boxed decimal. A stored null
                    // throws NullReferenceException, and a boxed double such as 12.5 throws
                    // InvalidCastException, even though double converts to decimal by an explicit
                    // numeric cast.
                    return (decimal)PriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PriceProperty, "FPrice", this.DataEntity, value);
                }
            }
            /// <summary>
			/// PriceCoefficient
			/// </summary>
            public decimal PriceCoefficient
            {
                get
                {
                    return (decimal)PriceCoefficientProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Price and PriceCoefficient are written through independent descriptors.
                    // Setting one here does not recompute the other; any such link must come from
                    // SetValue or the model behind it.
                    this.SetValue(PriceCoefficientProperty, "FPriceCoefficient", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 计价单位
			/// </summary>
            public UNIT PriceUnitId
            {
                get
                {
                    // The inner cast gives the raw object the static type DynamicObject, so the
                    // outer cast to UNIT is resolved from DynamicObject rather than from object.
                    // The property is read-only, so the unit can be changed only through
                    // PriceUnitId_Id.
                    return (UNIT)(DynamicObject)PriceUnitIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// 计价单位
			/// </summary>
            public long PriceUnitId_Id
            {
                get
                {
                    // The boxed id must be a long exactly. A boxed int such as 5 throws
                    // InvalidCastException on this unbox, although int converts to long implicitly
                    // when not boxed.
                    return (long)PriceUnitId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Only the id descriptor is written here, while PriceUnitId reads its own
                    // descriptor. Whatever keeps the referenced object in step with the new id
                    // happens inside SetValue or the model, not in this accessor.
                    this.SetValue(PriceUnitId_IdProperty, "FPriceUnitId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// PriceUnitQty
			/// </summary>
            public decimal PriceUnitQty
            {
                get
                {
                    return (decimal)PriceUnitQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // PriceUnitQty and Qty are stored under separate keys. Assigning one leaves
                    // the other as it was unless SetValue propagates the change.
                    this.SetValue(PriceUnitQtyProperty, "FPriceUnitQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 生产日期
			/// </summary>
            public System.Nullable<System.DateTime> ProduceDate
            {
                get
                {
                    // Like PlanDeliveryDate, a missing production date unboxes to null rather than
                    // throwing.
                    return (System.Nullable<System.DateTime>)ProduceDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(ProduceDateProperty, "FProduceDate", this.DataEntity, value);
                }
            }
            /// <summary>
			/// PurJoinQty
			/// </summary>
            public decimal PurJoinQty
            {
                get
                {
                    // The purchase-related quantities follow the same decimal unbox rule: each
                    // needs a boxed decimal in the entity, or the getter throws.
                    return (decimal)PurJoinQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PurJoinQtyProperty, "FPurJoinQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// PurOrderQty
			/// </summary>
            public decimal PurOrderQty
            {
                get
                {
                    return (decimal)PurOrderQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PurOrderQtyProperty, "FPurOrderQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// PurReqQty
			/// </summary>
            public decimal PurReqQty
            {
                get
                {
                    return (decimal)PurReqQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(PurReqQtyProperty, "FPurReqQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 销售数量
			/// </summary>
            public decimal Qty
            {
                get
                {
                    return (decimal)QtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(QtyProperty, "FQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// ReceiptOrgId
			/// </summary>
            public Organization ReceiptOrgId
            {
                get
                {
                    // Read-only like the other object-valued properties. To point the entry at
                    // another receiving organization, assign ReceiptOrgId_Id.
                    return (Organization)(DynamicObject)ReceiptOrgIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// ReceiptOrgId
			/// </summary>
            public long ReceiptOrgId_Id
            {
                get
                {
                    return (long)ReceiptOrgId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The id is the value written. The Organization returned by ReceiptOrgId is
                    // read from a different descriptor.
                    this.SetValue(ReceiptOrgId_IdProperty, "FReceiptOrgId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// ReceiveAmount
			/// </summary>
            public decimal ReceiveAmount
            {
                get
                {
                    return (decimal)ReceiveAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(ReceiveAmountProperty, "FReceiveAmount", this.DataEntity, value);
                }
            }
            /// <summary>
			/// RemainDeliQty
			/// </summary>
            public decimal RemainDeliQty
            {
                get
                {
                    // RemainDeliQty and RemainOutQty are plain stored values here. Nothing in
                    // these accessors derives them from Qty or the other quantities.
                    return (decimal)RemainDeliQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(RemainDeliQtyProperty, "FRemainDeliQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// RemainOutQty
			/// </summary>
            public decimal RemainOutQty
            {
                get
                {
                    return (decimal)RemainOutQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(RemainOutQtyProperty, "FRemainOutQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// ReturnQty
			/// </summary>
            public decimal ReturnQty
            {
                get
                {
                    return (decimal)ReturnQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(ReturnQtyProperty, "FReturnQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// RNoticeQty
			/// </summary>
            public decimal RNoticeQty
            {
                get
                {
                    return (decimal)RNoticeQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(RNoticeQtyProperty, "FRNoticeQty", this.DataEntity, value);
                }
            }
			/// <summary>
			/// Stays null until SAL_ORDERENTRYTAXList is first read, then holds the wrapper for the
			/// rest of this entry view's life.
			/// </summary>
			private DynamicObjectViewCollection<SAL_ORDERENTRYTAX> _SAL_ORDERENTRYTAXList = null;
			/// <summary>
			/// SAL_ORDERENTRYTAXList
			/// </summary>
            public DynamicObjectViewCollection<SAL_ORDERENTRYTAX> SAL_ORDERENTRYTAXList
            {
                get
                {
                    // The null-coalescing assignment builds the wrapper only once. It wraps the
                    // sub-entity collection held at that moment, together with this.Model and the
                    // sub-entity key "FTaxDetailSubEntity".
                    this._SAL_ORDERENTRYTAXList = this._SAL_ORDERENTRYTAXList ?? new DynamicObjectViewCollection4Model<SAL_ORDERENTRYTAX>(this.Model, "FTaxDetailSubEntity", (DynamicObjectCollection)SAL_ORDERENTRYTAXListProperty.GetValue(this.DataEntity));
                    // Later reads return the same wrapper instance. Changes made through it
                    // therefore go to the collection captured on the first read.
                    return this._SAL_ORDERENTRYTAXList;
                }
            }
            /// <summary>
			/// 序列号
			/// </summary>
            public System.Int32 Seq
            {
                get
                {
                    // Seq is unboxed as Int32. A boxed long such as 3L stored under this
                    // descriptor would throw InvalidCastException.
                    return (System.Int32)SeqProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Unlike the other setters, this writes directly through the descriptor with
                    // no field key and without going through this.SetValue. Whatever SetValue does
                    // with the key does not happen for Seq.
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }
            /// <summary>
			/// SettleOrgId
			/// </summary>
            public Organization SettleOrgId
            {
                get
                {
                    return (Organization)(DynamicObject)SettleOrgIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// SettleOrgId
			/// </summary>
            public long SettleOrgId_Id
            {
                get
                {
                    return (long)SettleOrgId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SettleOrgId_IdProperty, "FSettleOrgIds", this.DataEntity, value);
                }
            }
            /// <summary>
			/// SrcBillId
			/// </summary>
            public System.String SrcBillId
            {
                get
                {
                    // A cast to string passes a stored null through as null. Any non-string value
                    // throws InvalidCastException.
                    return (System.String)SrcBillIdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SrcBillIdProperty, "FSrcBillId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// SrcBillNo
			/// </summary>
            public System.String SrcBillNo
            {
                get
                {
                    return (System.String)SrcBillNoProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SrcBillNoProperty, "FSrcBillNo", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 单据类型
			/// </summary>
            public ObjectType SrcBillTypeId
            {
                get
                {
                    // Same cast pattern as the other object properties, giving the source bill
                    // type as an ObjectType view.
                    return (ObjectType)(DynamicObject)SrcBillTypeIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// 单据类型
			/// </summary>
            public string SrcBillTypeId_Id
            {
                get
                {
                    // This id is a string, not a long like the other _Id properties in this entry.
                    // Unboxing a stored long here would throw InvalidCastException.
                    return (string)SrcBillTypeId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SrcBillTypeId_IdProperty, "FSrcBillTypeId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 发货组织
			/// </summary>
            public Organization StockOrgId
            {
                get
                {
                    // The delivering organization, read-only. It is changed through StockOrgId_Id.
                    return (Organization)(DynamicObject)StockOrgIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// 发货组织
			/// </summary>
            public long StockOrgId_Id
            {
                get
                {
                    return (long)StockOrgId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(StockOrgId_IdProperty, "FStockOrgId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// StockOutQty
			/// </summary>
            public decimal StockOutQty
            {
                get
                {
                    return (decimal)StockOutQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // StockOutQty is stored directly. This setter does not adjust RemainOutQty or
                    // any other quantity.
                    this.SetValue(StockOutQtyProperty, "FStockOutQty", this.DataEntity, value);
                }
            }
            /// <summary>
			/// SysPrice
			/// </summary>
            public decimal SysPrice
            {
                get
                {
                    // SysPrice and Price are distinct fields. Writing one here leaves the other
                    // untouched.
                    return (decimal)SysPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(SysPriceProperty, "FSysPrice", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxAmount
			/// </summary>
            public decimal TaxAmount
            {
                get
                {
                    return (decimal)TaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key "FEntryTaxAmount" does not follow the property name, so it must not
                    // be rebuilt from the name. The same holds for TaxRate with "FEntryTaxRate".
                    this.SetValue(TaxAmountProperty, "FEntryTaxAmount", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxAmount_LC
			/// </summary>
            public decimal TaxAmount_LC
            {
                get
                {
                    // TaxAmount_LC has its own descriptor and key. Setting TaxAmount does not
                    // change it in this accessor, and the reverse also holds.
                    return (decimal)TaxAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxAmount_LCProperty, "FTaxAmount_LC", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxCombination
			/// </summary>
            public BD_TAXMIX TaxCombination
            {
                get
                {
                    // Returns the tax combination as a BD_TAXMIX view. It is read-only and changed
                    // through TaxCombination_Id.
                    return (BD_TAXMIX)(DynamicObject)TaxCombinationProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// TaxCombination_Id
			/// </summary>
            public long TaxCombination_Id
            {
                get
                {
                    return (long)TaxCombination_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxCombination_IdProperty, "FTaxCombination", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxNetPrice
			/// </summary>
            public decimal TaxNetPrice
            {
                get
                {
                    return (decimal)TaxNetPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // TaxNetPrice, TaxPrice and TaxRate are each set independently. None of these
                    // setters derives one price from another.
                    this.SetValue(TaxNetPriceProperty, "FTaxNetPrice", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxPrice
			/// </summary>
            public decimal TaxPrice
            {
                get
                {
                    return (decimal)TaxPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxPriceProperty, "FTaxPrice", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TaxRate
			/// </summary>
            public decimal TaxRate
            {
                get
                {
                    return (decimal)TaxRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TaxRateProperty, "FEntryTaxRate", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TerminateDate
			/// </summary>
            public System.Nullable<System.DateTime> TerminateDate
            {
                get
                {
                    // A nullable unbox, so an entry that has not been terminated can report null
                    // here without throwing.
                    return (System.Nullable<System.DateTime>)TerminateDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TerminateDateProperty, "FTerminateDate", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 终止人
			/// </summary>
            public User TerminaterId
            {
                get
                {
                    // The user who terminated the entry, read-only. It is changed only by
                    // assigning TerminaterId_Id.
                    return (User)(DynamicObject)TerminaterIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// 终止人
			/// </summary>
            public long TerminaterId_Id
            {
                get
                {
                    return (long)TerminaterId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TerminaterId_IdProperty, "FTerminaterId", this.DataEntity, value);
                }
            }
            /// <summary>
			/// TransportLeadTime
			/// </summary>
            public long TransportLeadTime
            {
                get
                {
                    // Stored and unboxed as long. A boxed int lead time such as 2 would throw
                    // InvalidCastException here.
                    return (long)TransportLeadTimeProperty.GetValue(this.DataEntity);
                }
                set
                {
                    this.SetValue(TransportLeadTimeProperty, "FTransportLeadTime", this.DataEntity, value);
                }
            }
            /// <summary>
			/// 销售单位
			/// </summary>
            public UNIT UnitId
            {
                get
                {
                    // The sales unit view, read from UnitIdProperty. Its id is written through
                    // UnitId_Id.
                    return (UNIT)(DynamicObject)UnitIdProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
			/// 销售单位
			/// </summary>
            public long UnitId_Id
            {
                get
                {
                    return (long)UnitId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key is "FUnitID" with an upper-case ID, unlike most keys here. It is
                    // passed as written and should be kept exactly as is.
                    this.SetValue(UnitId_IdProperty, "FUnitID", this.DataEntity, value);
                }
            }
        }
	}
}
