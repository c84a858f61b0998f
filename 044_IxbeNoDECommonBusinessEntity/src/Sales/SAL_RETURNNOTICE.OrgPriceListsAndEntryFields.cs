/*
 * Declares typed views over the dynamic data objects behind a sales return notice: extra stock
 * fields on the nested MaterialStock view, lookup records for organizations, customer materials,
 * discount lists and price lists, and the amount, quantity, unit and date fields of each notice
 * entry. Each view wraps one DynamicObject, and every property reads or writes it through a static
 * DynamicProperty registered on a shared type descriptor, so one descriptor serves all instances.
 * Static constructors register the properties once, each with its storage alias, before any
 * instance reads them. Reference fields come in pairs: a complex property marked DbIgnore that
 * holds the related object, and a long *_Id property mapped to the stored column. Entry setters
 * send writes through SetValue with a field key, while getters unbox the raw value directly.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNNOTICE : IdView
    {
		public partial class MaterialStock : IdView
		{
			/// <summary>
			/// Runs once, before MaterialStock is first used, and adds these properties to the
			/// MaterialStockType descriptor so that every MaterialStock instance reads through the
			/// same DynamicProperty objects.
			/// </summary>
			static MaterialStock()
			{
				// DbIgnoreAttribute keeps the unit object itself out of the database; its key is
				// stored separately through AuxUnitID_Id under the FAUXUNITID alias, so the two
				// registrations together make up one reference.
				AuxUnitIDProperty = MaterialStockType.RegisterComplexProperty("AuxUnitID", BD_UNITType, false, new DbIgnoreAttribute());
				AuxUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FAUXUNITID"
				});
				ExpPeriodProperty = MaterialStockType.RegisterSimpleProperty("ExpPeriod", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FEXPPERIOD"
				});
				ExpUnitProperty = MaterialStockType.RegisterSimpleProperty("ExpUnit", typeof(string), null, false, new SimplePropertyAttribute
				{
					Alias = "FEXPUNIT"
				});
				// The bool flag is registered with DbType.StringFixedLength, so its column is a
				// fixed-length string even though the property type is bool; IsExpParToFlot,
				// IsKFPeriod and the price list's IsIncludedTax use the same mapping.
				IsBatchManageProperty = MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(bool), null, false, new SimplePropertyAttribute
				{
					Alias = "FISBATCHMANAGE",
					DbType = System.Data.DbType.StringFixedLength
				});
				IsExpParToFlotProperty = MaterialStockType.RegisterSimpleProperty("IsExpParToFlot", typeof(bool), null, false, new SimplePropertyAttribute
				{
					Alias = "FISEXPPARTOFLOT",
					DbType = System.Data.DbType.StringFixedLength
				});
				IsKFPeriodProperty = MaterialStockType.RegisterSimpleProperty("IsKFPeriod", typeof(bool), null, false, new SimplePropertyAttribute
				{
					Alias = "FISKFPERIOD",
					DbType = System.Data.DbType.StringFixedLength
				});
				// Same pairing as AuxUnitID: the StoreUnitID object is ignored by the database and
				// its key is kept in FSTOREUNITID.
				StoreUnitIDProperty = MaterialStockType.RegisterComplexProperty("StoreUnitID", BD_UNITType, false, new DbIgnoreAttribute());
				StoreUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("StoreUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FSTOREUNITID"
				});
			}
		}

		/// <summary>
		/// Read-only view over an organization record that adds only the long Id key to what
		/// NameNumberView provides.
		/// </summary>
		public class Organization : NameNumberView
		{
			public static readonly DynamicProperty IdProperty;
			public Organization(DynamicObject obj) : base(obj)
			{
			}

			/// <summary>
			/// Lets a DynamicObject be used wherever an Organization is expected. A null object
			/// yields a null view rather than a wrapper around null, so callers can test the result
			/// for null.
			/// </summary>
			public static implicit operator Organization(DynamicObject obj)
			{
				if (obj != null)
				{
					return new Organization(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					// Unboxes the raw value, so the stored value must be a boxed long: an unboxing
					// cast does not convert other numeric types and throws on null.
					return (long)IdProperty.GetValue(this.DataEntity);
				}
			}

			static Organization()
			{
				// Registers Id against the FOrgID column. Every Id registration in this file
				// passes true to the SimplePropertyAttribute constructor.
				IdProperty = OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
				{
					Alias = "FOrgID"
				});
			}
		}

		/// <summary>
		/// Read-only view of a customer material record that exposes its key and the referenced
		/// material, both as a BD_MATERIAL view and as a raw long key.
		/// </summary>
		public class SAL_CUSTMATERIAL : NameNumberView
		{
			public static readonly DynamicProperty IdProperty;
			public static readonly DynamicProperty MaterialIdProperty;
			public static readonly DynamicProperty MaterialId_IdProperty;
			public SAL_CUSTMATERIAL(DynamicObject obj) : base(obj)
			{
			}

			public static implicit operator SAL_CUSTMATERIAL(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SAL_CUSTMATERIAL(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(this.DataEntity);
				}
			}

			public BD_MATERIAL MaterialId
			{
				get
				{
					// The inner cast types the stored value as DynamicObject so that BD_MATERIAL's
					// conversion from DynamicObject can wrap it; a stored value of any other type
					// fails at that cast.
					return (BD_MATERIAL)(DynamicObject)MaterialIdProperty.GetValue(this.DataEntity);
				}
			}

			public long MaterialId_Id
			{
				get
				{
					return (long)MaterialId_IdProperty.GetValue(this.DataEntity);
				}
			}

			static SAL_CUSTMATERIAL()
			{
				IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
				{
					Alias = "FID"
				});
				// The material object is not persisted; its key goes through MaterialId_Id to the
				// FMATERIALID column, so the two properties describe the same reference.
				MaterialIdProperty = SAL_CUSTMATERIALType.RegisterComplexProperty("MaterialId", BD_MATERIALType, false, new DbIgnoreAttribute());
				MaterialId_IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false, new SimplePropertyAttribute
				{
					Alias = "FMATERIALID"
				});
			}
		}

		/// <summary>
		/// Read-only view of a discount list that exposes its key and the DiscountObject string
		/// stored in FDISCOUNTOBJECT, on top of the NameNumberMasterIdView base.
		/// </summary>
		public class SAL_DISCOUNTLIST : NameNumberMasterIdView
		{
			public static readonly DynamicProperty DiscountObjectProperty;
			public static readonly DynamicProperty IdProperty;
			public SAL_DISCOUNTLIST(DynamicObject obj) : base(obj)
			{
			}

			public static implicit operator SAL_DISCOUNTLIST(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SAL_DISCOUNTLIST(obj);
				}
				return null;
			}

			public string DiscountObject
			{
				get
				{
					return (string)DiscountObjectProperty.GetValue(this.DataEntity);
				}
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(this.DataEntity);
				}
			}

			static SAL_DISCOUNTLIST()
			{
				DiscountObjectProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("DiscountObject", typeof(string), null, false, new SimplePropertyAttribute
				{
					Alias = "FDISCOUNTOBJECT"
				});
				IdProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
				{
					Alias = "FID"
				});
			}
		}

		/// <summary>
		/// Read-only view of a price list that exposes its key, the IsIncludedTax flag and the
		/// PriceObject string.
		/// </summary>
		public class SAL_PRICELIST : NameNumberMasterIdView
		{
			public static readonly DynamicProperty IdProperty;
			public static readonly DynamicProperty IsIncludedTaxProperty;
			public static readonly DynamicProperty PriceObjectProperty;
			public SAL_PRICELIST(DynamicObject obj) : base(obj)
			{
			}

			public static implicit operator SAL_PRICELIST(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SAL_PRICELIST(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)IdProperty.GetValue(this.DataEntity);
				}
			}

			public bool IsIncludedTax
			{
				get
				{
					// The getter expects the property to hold a boxed bool, even though the column
					// is registered as a fixed-length string.
					return (bool)IsIncludedTaxProperty.GetValue(this.DataEntity);
				}
			}

			public string PriceObject
			{
				get
				{
					return (string)PriceObjectProperty.GetValue(this.DataEntity);
				}
			}

			static SAL_PRICELIST()
			{
				IdProperty = SAL_PRICELISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
				{
					Alias = "FID"
				});
				IsIncludedTaxProperty = SAL_PRICELISTType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute
				{
					Alias = "FISINCLUDEDTAX",
					DbType = System.Data.DbType.StringFixedLength
				});
				PriceObjectProperty = SAL_PRICELISTType.RegisterSimpleProperty("PriceObject", typeof(string), null, false, new SimplePropertyAttribute
				{
					Alias = "FPRICEOBJECT"
				});
			}
		}

		public partial class SAL_RETURNNOTICEENTRY : IdView
		{
			/// <summary>
			/// These static descriptors hold one entry per field of a notice entry. Each property
			/// below reads its value from DataEntity through the matching descriptor.
			/// </summary>
			public static readonly DynamicProperty AllAmountProperty;
			public static readonly DynamicProperty AllAmount_LCProperty;
			public static readonly DynamicProperty AmountProperty;
			public static readonly DynamicProperty Amount_LCProperty;
			public static readonly DynamicProperty AseUnitIdProperty;
			public static readonly DynamicProperty AseUnitId_IdProperty;
			public static readonly DynamicProperty AuxpropIdProperty;
			public static readonly DynamicProperty AuxpropId_IdProperty;
			public static readonly DynamicProperty BaseJoinretQtyProperty;
			public static readonly DynamicProperty BaseReturnQtyProperty;
			public static readonly DynamicProperty BaseUnitQtyProperty;
			public static readonly DynamicProperty BefDisAllAmtProperty;
			public static readonly DynamicProperty BefDisAmtProperty;
			public static readonly DynamicProperty BOMIdProperty;
			public static readonly DynamicProperty BOMId_IdProperty;
			public static readonly DynamicProperty DeliverydateProperty;
			public static readonly DynamicProperty DescriptionProperty;
			public static readonly DynamicProperty DiscountProperty;
			public static readonly DynamicProperty Discount_DetailListProperty;
			/// <summary>
			/// Cache for the wrapper that Discount_DetailList returns; it stays null until that
			/// property is first read.
			/// </summary>
			private DynamicObjectViewCollection<FDiscount_Detail> _Discount_DetailList;
			public static readonly DynamicProperty DiscountRateProperty;
			public static readonly DynamicProperty EntryTaxRateProperty;
			public static readonly DynamicProperty ExpiryDateProperty;
			public static readonly DynamicProperty FEntity_LinkListProperty;
			/// <summary>
			/// Cache for the FEntity_LinkList wrapper, filled in the same lazy way as the discount
			/// detail cache.
			/// </summary>
			private DynamicObjectViewCollection<FEntity_Link> _FEntity_LinkList;
			public static readonly DynamicProperty FUnitIDProperty;
			public static readonly DynamicProperty FUnitID_IdProperty;
			public static readonly DynamicProperty IsFreeProperty;
			public static readonly DynamicProperty JoinRetQtyProperty;
			public static readonly DynamicProperty LimitDownPriceProperty;
			public static readonly DynamicProperty LotProperty;
			public static readonly DynamicProperty Lot_IdProperty;
			public static readonly DynamicProperty Lot_TextProperty;
			public static readonly DynamicProperty MapIdProperty;
			public static readonly DynamicProperty MapId_IdProperty;
			public static readonly DynamicProperty MaterialIdProperty;
			public static readonly DynamicProperty MaterialId_IdProperty;
			public static readonly DynamicProperty OrderNoProperty;
			public static readonly DynamicProperty PriceProperty;
			public static readonly DynamicProperty PriceCoefficientProperty;
			public static readonly DynamicProperty PriceUnitIdProperty;
			public static readonly DynamicProperty PriceUnitId_IdProperty;
			public static readonly DynamicProperty PriceUnitQtyProperty;
			public static readonly DynamicProperty ProduceDateProperty;
			public static readonly DynamicProperty QtyProperty;
			public static readonly DynamicProperty ReturnQtyProperty;
			public static readonly DynamicProperty RmTypeProperty;
			public static readonly DynamicProperty RmType_IdProperty;
			public static readonly DynamicProperty SAL_RETURNNOTICEENTRYTAXListProperty;
			/// <summary>
			/// Cache for the SAL_RETURNNOTICEENTRYTAXList wrapper, also filled in lazily.
			/// </summary>
			private DynamicObjectViewCollection<SAL_RETURNNOTICEENTRYTAX> _SAL_RETURNNOTICEENTRYTAXList;
			public static readonly DynamicProperty SeqProperty;
			public static readonly DynamicProperty SrcBillNoProperty;
			public static readonly DynamicProperty SrcTypeProperty;
			public static readonly DynamicProperty SysPriceProperty;
			public static readonly DynamicProperty TaxAmountProperty;
			public static readonly DynamicProperty TaxAmount_LCProperty;
			public static readonly DynamicProperty TaxCombinationProperty;
			public static readonly DynamicProperty TaxCombination_IdProperty;
			public static readonly DynamicProperty TaxNetPriceProperty;
			public static readonly DynamicProperty TaxPriceProperty;
			public SAL_RETURNNOTICEENTRY(DynamicObject obj) : base(obj)
			{
			}

			/// <summary>
			/// Binds the view to a form model as well as the data object and passes both to the
			/// IdView base. The one-argument constructor passes only the data object.
			/// </summary>
			public SAL_RETURNNOTICEENTRY(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
			{
			}

			/// <summary>
			/// Same null rule as the other conversions. It always uses the one-argument
			/// constructor, so a view made this way carries no form model.
			/// </summary>
			public static implicit operator SAL_RETURNNOTICEENTRY(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SAL_RETURNNOTICEENTRY(obj);
				}
				return null;
			}

			public decimal AllAmount
			{
				get
				{
					return (decimal)AllAmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The setter does not write the descriptor alone: it calls the base SetValue
					// with the descriptor, the key FAllAmount, the data object and the value.
					// Every entry setter except AuxpropId follows this shape.
					this.SetValue(AllAmountProperty, "FAllAmount", this.DataEntity, value);
				}
			}

			public decimal AllAmount_LC
			{
				get
				{
					return (decimal)AllAmount_LCProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(AllAmount_LCProperty, "FAllAmount_LC", this.DataEntity, value);
				}
			}

			public decimal Amount
			{
				get
				{
					return (decimal)AmountProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(AmountProperty, "FAmount", this.DataEntity, value);
				}
			}

			public decimal Amount_LC
			{
				get
				{
					return (decimal)Amount_LCProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(Amount_LCProperty, "FAmount_LC", this.DataEntity, value);
				}
			}

			/// <summary>
			/// Read-only reference; to change the unit, set AseUnitId_Id, whose setter passes the
			/// key FAseUnitId.
			/// </summary>
			public UNIT AseUnitId
			{
				get
				{
					return (UNIT)(DynamicObject)AseUnitIdProperty.GetValue(this.DataEntity);
				}
			}

			public long AseUnitId_Id
			{
				get
				{
					return (long)AseUnitId_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(AseUnitId_IdProperty, "FAseUnitId", this.DataEntity, value);
				}
			}

			public BD_FLEXSITEMDETAILV AuxpropId
			{
				get
				{
					return (BD_FLEXSITEMDETAILV)(DynamicObject)AuxpropIdProperty.GetValue(this.DataEntity);
				}
				set
				{
					// Unlike the other setters, this one writes straight to the descriptor with no
					// field key. A null view clears the reference; otherwise it stores the view's
					// wrapped DataEntity, not the view itself.
					AuxpropIdProperty.SetValue(this.DataEntity, value == null ? ((DynamicObject)null) : ((DynamicObjectView)value).DataEntity);
				}
			}

			public long AuxpropId_Id
			{
				get
				{
					return (long)AuxpropId_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(AuxpropId_IdProperty, "FAuxpropId", this.DataEntity, value);
				}
			}

			public decimal BaseJoinretQty
			{
				get
				{
					return (decimal)BaseJoinretQtyProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(BaseJoinretQtyProperty, "FBaseJoinretQty", this.DataEntity, value);
				}
			}

			public decimal BaseReturnQty
			{
				get
				{
					return (decimal)BaseReturnQtyProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The key FBaseSumRetNoticeQty does not match the property name; it is the key
					// passed to SetValue whenever BaseReturnQty is assigned.
					this.SetValue(BaseReturnQtyProperty, "FBaseSumRetNoticeQty", this.DataEntity, value);
				}
			}

			public decimal BaseUnitQty
			{
				get
				{
					return (decimal)BaseUnitQtyProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(BaseUnitQtyProperty, "FBaseUnitQty", this.DataEntity, value);
				}
			}

			public decimal BefDisAllAmt
			{
				get
				{
					return (decimal)BefDisAllAmtProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(BefDisAllAmtProperty, "FBefDisAllAmt", this.DataEntity, value);
				}
			}

			public decimal BefDisAmt
			{
				get
				{
					return (decimal)BefDisAmtProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(BefDisAmtProperty, "FBefDisAmt", this.DataEntity, value);
				}
			}

			/// <summary>
			/// Read-only reference; BOMId_Id is the settable key for the same BOM link.
			/// </summary>
			public ENG_BOM BOMId
			{
				get
				{
					return (ENG_BOM)(DynamicObject)BOMIdProperty.GetValue(this.DataEntity);
				}
			}

			public long BOMId_Id
			{
				get
				{
					return (long)BOMId_IdProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(BOMId_IdProperty, "FBOMId", this.DataEntity, value);
				}
			}

			public DateTime? Deliverydate
			{
				get
				{
					// Casting to DateTime? lets an empty value come back as null, whereas the
					// decimal and long getters throw when the value is null.
					return (DateTime?)DeliverydateProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(DeliverydateProperty, "FDeliverydate", this.DataEntity, value);
				}
			}

			public string Description
			{
				get
				{
					return (string)DescriptionProperty.GetValue(this.DataEntity);
				}
				set
				{
					// The key FEntryDescription differs from the property name Description, so a
					// search for the key will not find this property by name.
					this.SetValue(DescriptionProperty, "FEntryDescription", this.DataEntity, value);
				}
			}

			public decimal Discount
			{
				get
				{
					return (decimal)DiscountProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(DiscountProperty, "FDiscount", this.DataEntity, value);
				}
			}

			public DynamicObjectViewCollection<FDiscount_Detail> Discount_DetailList
			{
				get
				{
					// On the first read this wraps the DynamicObjectCollection held in DataEntity
					// and keeps the wrapper. For example, the first call creates the wrapper and a
					// second call returns that same object without reading the descriptor again,
					// so every caller shares one wrapper per entry view.
					_Discount_DetailList = (_Discount_DetailList == null) ? new DynamicObjectViewCollection<FDiscount_Detail>((DynamicObjectCollection)Discount_DetailListProperty.GetValue(this.DataEntity)) : _Discount_DetailList;
					return _Discount_DetailList;
				}
			}

			public decimal DiscountRate
			{
				get
				{
					return (decimal)DiscountRateProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(DiscountRateProperty, "FDiscountRate", this.DataEntity, value);
				}
			}

			public decimal EntryTaxRate
			{
				get
				{
					return (decimal)EntryTaxRateProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(EntryTaxRateProperty, "FEntryTaxRate", this.DataEntity, value);
				}
			}

			public DateTime? ExpiryDate
			{
				get
				{
					// Like Deliverydate, an empty expiry date reads as null rather than throwing.
					return (DateTime?)ExpiryDateProperty.GetValue(this.DataEntity);
				}
				set
				{
					this.SetValue(ExpiryDateProperty, "FExpiryDate", this.DataEntity, value);
				}
			}
		}
    }
}
