/*
 * Exposes the delivery notice's detail-entry rows as typed C# properties, each backed by the row's
 * underlying DynamicObject (DataEntity) through a static property descriptor on the nested entry
 * class. Getters call the descriptor's GetValue and cast the result. Setters pass the same
 * descriptor, a field key string and the new value to SetValue. Reference fields come in pairs: a
 * read-only property that returns the referenced record as a typed wrapper, and an _Id property
 * holding its long key, which is the only one of the pair that can be assigned.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	/// <summary>
	///销售送货通知单
	/// </summary>
	public partial class SAL_DELIVERYNOTICE : IdView
	{
		#region 内嵌表单:FSaleOrderEntry
		/// <summary>
		///  销售送货通知单明细
		/// </summary>
		public partial class SAL_DELIVERYNOTICEENTRY : IdView
		{
			#region ClrWrapper
			/// <summary>
			///Property:库存状态
			///</summary>
			public BD_StockStatus StockStatusId
			{
				get
				{
					// The stored reference is first cast to DynamicObject and then converted to
					// the BD_StockStatus wrapper. With no setter here, the stock status can only
					// be changed through StockStatusId_Id.
					return (BD_StockStatus)(DynamicObject)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.StockStatusIdProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			///Property:库存状态.FID
			///</summary>
			public long StockStatusId_Id
			{
				get
				{
					// Unboxing with (long) requires the stored value to be a boxed long. A null,
					// or a boxed value of another numeric type such as int, throws instead of
					// being converted.
					return (long)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.StockStatusId_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Assigning the id is how the stock status reference on this row is changed.
					// The key "FStockStatusId" travels to SetValue together with the matching
					// descriptor.
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.StockStatusId_IdProperty, "FStockStatusId", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:超出数量
			///</summary>
			public decimal SumOutQty
			{
				get
				{
					// The same unboxing rule applies to decimals. The stored object must be a
					// boxed decimal, or the cast throws.
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.SumOutQtyProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.SumOutQtyProperty, "FSumOutQty", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:系统参考价
			///</summary>
			public decimal SysPrice
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.SysPriceProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.SysPriceProperty, "FSysPrice", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:明细-税额
			///</summary>
			public decimal TaxAmount
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxAmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The key passed here is "FEntryTaxAmount", not a name built from the property
					// name TaxAmount. Keys therefore have to be read from each setter rather than
					// inferred.
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxAmountProperty, "FEntryTaxAmount", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:本位币税额
			///</summary>
			public decimal TaxAmount_LC
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxAmount_LCProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxAmount_LCProperty, "FTaxAmount_LC", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:税组合
			///</summary>
			public BD_TAXMIX TaxCombination
			{
				get
				{
					// As with StockStatusId, this returns the referenced tax-combination record as
					// a wrapper and cannot be assigned. Writes go through TaxCombination_Id.
					return (BD_TAXMIX)(DynamicObject)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxCombinationProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			///Property:税组合.FID
			///</summary>
			public long TaxCombination_Id
			{
				get
				{
					return (long)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxCombination_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The key "FTaxCombination" has no Id suffix even though this property sets
					// the long id. The _Id properties use the reference field's own key.
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxCombination_IdProperty, "FTaxCombination", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:无税单价
			///</summary>
			public decimal TaxNetPrice
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxNetPriceProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxNetPriceProperty, "FTaxNetPrice", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:含税单价
			///</summary>
			public decimal TaxPrice
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxPriceProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxPriceProperty, "FTaxPrice", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:明细-税率
			///</summary>
			public decimal TaxRate
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxRateProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Like TaxAmount, TaxRate writes under the entry-prefixed key "FEntryTaxRate"
					// rather than a key matching its name.
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TaxRateProperty, "FEntryTaxRate", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:累计转行数
			///</summary>
			public decimal TRANSFERQTY
			{
				get
				{
					return (decimal)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TRANSFERQTYProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.TRANSFERQTYProperty, "FTRANSFERQTY", this.DataEntity, value);
				}
			}
			/// <summary>
			///Property:发货单位
			///</summary>
			public UNIT UnitID
			{
				get
				{
					// The referenced unit record comes back through the same
					// DynamicObject-to-wrapper conversion as the other reference properties.
					return (UNIT)(DynamicObject)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.UnitIDProperty.GetValue(this.DataEntity);
				}
			}
			/// <summary>
			///Property:发货单位.FID
			///</summary>
			public long UnitID_Id
			{
				get
				{
					return (long)SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.UnitID_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Assigning UnitID_Id is the only way this class changes the row's unit, since
					// UnitID is read-only.
					this.SetValue(SAL_DELIVERYNOTICE.SAL_DELIVERYNOTICEENTRY.UnitID_IdProperty, "FUnitID", this.DataEntity, value);
				}
			}
			#endregion
		}
		#endregion
	}
}
