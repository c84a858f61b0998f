/*
 * Wraps loosely typed DynamicObject rows from a sale order in typed views: stock settings for
 * MaterialStock, an object type, delivery plan entries, an organization, a receipt bill entry, a
 * customer material and a discount list. Each view registers static DynamicProperty descriptors
 * once, against an entity type shared on SaleOrder. Its accessors then read and write
 * base.DataEntity through those descriptors. A reference to another record is split into two
 * parts: a complex property marked DbIgnoreAttribute, and a long "_Id" property whose alias names
 * the stored key. Implicit conversions from DynamicObject turn null into null, so nested
 * references can be cast without checks.
 */
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SaleOrder : IdView
	{
		public partial class MaterialStock : IdView
		{
			/// <summary>
			/// The static constructor runs once, before MaterialStock is first used, so every
			/// descriptor is registered on MaterialStockType before any accessor reads it. The
			/// registration order here only decides the order in which the properties are added.
			/// </summary>
			static MaterialStock()
			{
				// The referenced unit object is DbIgnore, so it is not stored as its own column.
				// Only its key is kept, through AuxUnitID_Id under the alias FAUXUNITID; changing
				// the unit means changing that key.
				SaleOrder.MaterialStock.AuxUnitIDProperty = SaleOrder.MaterialStockType.RegisterComplexProperty("AuxUnitID", SaleOrder.BD_UNITType, false, new MetadataAttributeBase[]
				{
					new DbIgnoreAttribute()
				});

				SaleOrder.MaterialStock.AuxUnitID_IdProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FAUXUNITID"
					}
				});

				SaleOrder.MaterialStock.ExpPeriodProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("ExpPeriod", typeof(long), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FEXPPERIOD"
					}
				});

				SaleOrder.MaterialStock.ExpUnitProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("ExpUnit", typeof(string), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FEXPUNIT"
					}
				});

				// The value is a bool, but DbType StringFixedLength declares its column as a
				// fixed-length string. The same pairing is used for IsExpParToFlot and IsKFPeriod
				// below.
				SaleOrder.MaterialStock.IsBatchManageProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(bool), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FISBATCHMANAGE",
						DbType = System.Data.DbType.StringFixedLength
					}
				});

				SaleOrder.MaterialStock.IsExpParToFlotProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("IsExpParToFlot", typeof(bool), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FISEXPPARTOFLOT",
						DbType = System.Data.DbType.StringFixedLength
					}
				});

				SaleOrder.MaterialStock.IsKFPeriodProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("IsKFPeriod", typeof(bool), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FISKFPERIOD",
						DbType = System.Data.DbType.StringFixedLength
					}
				});

				SaleOrder.MaterialStock.OnlineLifeProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("OnlineLife", typeof(long), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FONLINELIFE"
					}
				});

				// The stock reference uses BD_STOCKType, while OrderEntryPlan.StockId below
				// registers against BD_StockType. The two are separate members of SaleOrder.
				SaleOrder.MaterialStock.StockIdProperty = SaleOrder.MaterialStockType.RegisterComplexProperty("StockId", SaleOrder.BD_STOCKType, false, new MetadataAttributeBase[]
				{
					new DbIgnoreAttribute()
				});

				SaleOrder.MaterialStock.StockId_IdProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("StockId_Id", typeof(long), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FSTOCKID"
					}
				});

				SaleOrder.MaterialStock.StoreUnitIDProperty = SaleOrder.MaterialStockType.RegisterComplexProperty("StoreUnitID", SaleOrder.BD_UNITType, false, new MetadataAttributeBase[]
				{
					new DbIgnoreAttribute()
				});

				SaleOrder.MaterialStock.StoreUnitID_IdProperty = SaleOrder.MaterialStockType.RegisterSimpleProperty("StoreUnitID_Id", typeof(long), null, false, new MetadataAttributeBase[]
				{
					new SimplePropertyAttribute
					{
						Alias = "FSTOREUNITID"
					}
				});
			}
		}

		public class ObjectType : NameView
		{
			/// <summary>
			/// Id is a string here, unlike the long Id of Organization and SAL_CUSTMATERIAL. It is
			/// also the only property this view registers itself.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SaleOrder.ObjectTypeType.RegisterSimpleProperty("Id", typeof(string), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute(true)
				{
					Alias = "FID"
				}
			});

			public ObjectType(DynamicObject obj) : base(obj)
			{
			}
			/// <summary>
			/// A null DynamicObject gives null instead of a view over nothing, so a missing
			/// reference stays null after the conversion.
			/// </summary>
			public static implicit operator SaleOrder.ObjectType(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.ObjectType(obj);
				}
				return null;
			}

			/// <summary>
			/// Read-only: this view exposes no way to change the Id.
			/// </summary>
			public string Id
			{
				get
				{
					return (string)SaleOrder.ObjectType.IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		/// <summary>
		/// One row of the sale order's delivery plan. Its quantities, dates, address, stock and
		/// unit are stored against OrderEntryPlanType.
		/// </summary>
		public class OrderEntryPlan : IdView
		{
			public static readonly DynamicProperty DeliCommitQtyProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("DeliCommitQty", typeof(decimal), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDELICOMMITQTY"
				}
			});

			public static readonly DynamicProperty DeliRemainQtyProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("DeliRemainQty", typeof(decimal), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDELIREMAINQTY"
				}
			});

			/// <summary>
			/// DeliveryTime and PlanDate are registered as DateTime?, so an unset value reads back
			/// as null instead of throwing on unboxing.
			/// </summary>
			public static readonly DynamicProperty DeliveryTimeProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("DeliveryTime", typeof(DateTime?), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDELIVERYTIME"
				}
			});

			public static readonly DynamicProperty DetailLocAddressProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("DetailLocAddress", typeof(string), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDETAILLOCADDRESS"
				}
			});

			/// <summary>
			/// The contact-location record is DbIgnore and read-only. It is changed by setting
			/// DetailLocId_Id, which holds the stored key FDETAILLOCID.
			/// </summary>
			public static readonly DynamicProperty DetailLocIdProperty = SaleOrder.OrderEntryPlanType.RegisterComplexProperty("DetailLocId", SaleOrder.BD_CUSTCONTACTIONType, false, new MetadataAttributeBase[]
			{
				new DbIgnoreAttribute()
			});

			public static readonly DynamicProperty DetailLocId_IdProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("DetailLocId_Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDETAILLOCID"
				}
			});

			/// <summary>
			/// The alias FDELIVERYDATE differs from the property name PlanDate. The setter passes
			/// the key "FPlanDate" to SetValue, so the alias and the field key do not match here.
			/// </summary>
			public static readonly DynamicProperty PlanDateProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("PlanDate", typeof(DateTime?), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FDELIVERYDATE"
				}
			});

			public static readonly DynamicProperty PlanQtyProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("PlanQty", typeof(decimal), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FPLANQTY"
				}
			});

			/// <summary>
			/// The plan unit references UNITType, not the BD_UNITType used by MaterialStock's
			/// units.
			/// </summary>
			public static readonly DynamicProperty PlanUnitIdProperty = SaleOrder.OrderEntryPlanType.RegisterComplexProperty("PlanUnitId", SaleOrder.UNITType, false, new MetadataAttributeBase[]
			{
				new DbIgnoreAttribute()
			});

			public static readonly DynamicProperty PlanUnitId_IdProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("PlanUnitId_Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FPLANUNITID"
				}
			});

			/// <summary>
			/// Seq is an int under the alias FSeq. Its setter bypasses base.SetValue.
			/// </summary>
			public static readonly DynamicProperty SeqProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("Seq", typeof(int), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FSeq"
				}
			});

			public static readonly DynamicProperty StockIdProperty = SaleOrder.OrderEntryPlanType.RegisterComplexProperty("StockId", SaleOrder.BD_StockType, false, new MetadataAttributeBase[]
			{
				new DbIgnoreAttribute()
			});

			public static readonly DynamicProperty StockId_IdProperty = SaleOrder.OrderEntryPlanType.RegisterSimpleProperty("StockId_Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FSTOCKID"
				}
			});

			public OrderEntryPlan(DynamicObject obj) : base(obj)
			{
			}
			/// <summary>
			/// Takes a form model as well as the row, and passes both to the base view. The
			/// single-argument constructor passes only the row.
			/// </summary>
			public OrderEntryPlan(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
			{
			}
			public static implicit operator SaleOrder.OrderEntryPlan(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.OrderEntryPlan(obj);
				}
				return null;
			}

			public decimal DeliCommitQty
			{
				get
				{
					// The cast unboxes the stored value, so the property must hold a decimal. A
					// null value would throw at this line rather than reading as zero.
					return (decimal)SaleOrder.OrderEntryPlan.DeliCommitQtyProperty.GetValue(base.DataEntity);
				}
				set
				{
					// Writes through base.SetValue and names the field key "FDeliCommitQty", not
					// only the descriptor. Every setter in this class except Seq follows this
					// pattern.
					base.SetValue(SaleOrder.OrderEntryPlan.DeliCommitQtyProperty, "FDeliCommitQty", base.DataEntity, value);
				}
			}

			public decimal DeliRemainQty
			{
				get
				{
					return (decimal)SaleOrder.OrderEntryPlan.DeliRemainQtyProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.DeliRemainQtyProperty, "FDeliRemainQty", base.DataEntity, value);
				}
			}

			public DateTime? DeliveryTime
			{
				get
				{
					return (DateTime?)SaleOrder.OrderEntryPlan.DeliveryTimeProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.DeliveryTimeProperty, "FDeliveryTime", base.DataEntity, value);
				}
			}

			public string DetailLocAddress
			{
				get
				{
					return (string)SaleOrder.OrderEntryPlan.DetailLocAddressProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.DetailLocAddressProperty, "FDetailLocAddress", base.DataEntity, value);
				}
			}

			public SaleOrder.BD_CUSTCONTACTION DetailLocId
			{
				get
				{
					// The value is cast to DynamicObject first, so that a conversion from
					// DynamicObject to BD_CUSTCONTACTION can apply. There is no setter; the link
					// is changed through DetailLocId_Id.
					return (SaleOrder.BD_CUSTCONTACTION)(DynamicObject)SaleOrder.OrderEntryPlan.DetailLocIdProperty.GetValue(base.DataEntity);
				}
			}

			public long DetailLocId_Id
			{
				get
				{
					// Holds the key of the referenced contact location. Setting it updates the
					// stored FDETAILLOCID value; it does not touch the DetailLocId object itself.
					return (long)SaleOrder.OrderEntryPlan.DetailLocId_IdProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.DetailLocId_IdProperty, "FDetailLocId", base.DataEntity, value);
				}
			}

			public DateTime? PlanDate
			{
				get
				{
					return (DateTime?)SaleOrder.OrderEntryPlan.PlanDateProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.PlanDateProperty, "FPlanDate", base.DataEntity, value);
				}
			}

			public decimal PlanQty
			{
				get
				{
					return (decimal)SaleOrder.OrderEntryPlan.PlanQtyProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.PlanQtyProperty, "FPlanQty", base.DataEntity, value);
				}
			}

			public SaleOrder.UNIT PlanUnitId
			{
				get
				{
					// Same two-step cast as DetailLocId: the stored object becomes a
					// SaleOrder.UNIT view, or null if no unit object is held.
					return (SaleOrder.UNIT)(DynamicObject)SaleOrder.OrderEntryPlan.PlanUnitIdProperty.GetValue(base.DataEntity);
				}
			}

			public long PlanUnitId_Id
			{
				get
				{
					return (long)SaleOrder.OrderEntryPlan.PlanUnitId_IdProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.PlanUnitId_IdProperty, "FPlanUnitId", base.DataEntity, value);
				}
			}

			public int Seq
			{
				get
				{
					return (int)SaleOrder.OrderEntryPlan.SeqProperty.GetValue(base.DataEntity);
				}
				set
				{
					// Writes straight through the descriptor on the data entity. It passes no
					// field key, unlike the other setters, which go through base.SetValue.
					SaleOrder.OrderEntryPlan.SeqProperty.SetValue(base.DataEntity, value);
				}
			}

			public SaleOrder.BD_Stock StockId
			{
				get
				{
					// Returns the referenced stock as a BD_Stock view. Its key is set separately
					// through StockId_Id.
					return (SaleOrder.BD_Stock)(DynamicObject)SaleOrder.OrderEntryPlan.StockIdProperty.GetValue(base.DataEntity);
				}
			}

			public long StockId_Id
			{
				get
				{
					return (long)SaleOrder.OrderEntryPlan.StockId_IdProperty.GetValue(base.DataEntity);
				}
				set
				{
					base.SetValue(SaleOrder.OrderEntryPlan.StockId_IdProperty, "FStockId", base.DataEntity, value);
				}
			}
		}

		public class Organization : NameNumberView
		{
			/// <summary>
			/// The Id registered here is a long under the alias FOrgID. The name and number come
			/// from the NameNumberView base.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SaleOrder.OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute(true)
				{
					Alias = "FOrgID"
				}
			});

			public Organization(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator SaleOrder.Organization(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.Organization(obj);
				}
				return null;
			}

			/// <summary>
			/// Read-only: the organization's id can be read but not set through this view.
			/// </summary>
			public long Id
			{
				get
				{
					return (long)SaleOrder.Organization.IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		/// <summary>
		/// RecBillEntry derives from IdView, not NameNumberView, so it registers its own Name and
		/// Number properties under FNAME and FNUMBER.
		/// </summary>
		public class RecBillEntry : IdView
		{
			public static readonly DynamicProperty NameProperty = SaleOrder.RecBillEntryType.RegisterSimpleProperty("Name", typeof(string), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FNAME"
				}
			});

			public static readonly DynamicProperty NumberProperty = SaleOrder.RecBillEntryType.RegisterSimpleProperty("Number", typeof(string), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FNUMBER"
				}
			});

			public RecBillEntry(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator SaleOrder.RecBillEntry(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.RecBillEntry(obj);
				}
				return null;
			}

			/// <summary>
			/// Name and Number are read-only string views of the row. A null stored value passes
			/// through the cast as null.
			/// </summary>
			public string Name
			{
				get
				{
					return (string)SaleOrder.RecBillEntry.NameProperty.GetValue(base.DataEntity);
				}
			}

			public string Number
			{
				get
				{
					return (string)SaleOrder.RecBillEntry.NumberProperty.GetValue(base.DataEntity);
				}
			}
		}

		public class SAL_CUSTMATERIAL : NameNumberView
		{
			/// <summary>
			/// Customer-material record: its own long Id plus a reference to the material it maps
			/// to.
			/// </summary>
			public static readonly DynamicProperty IdProperty = SaleOrder.SAL_CUSTMATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute(true)
				{
					Alias = "FID"
				}
			});

			/// <summary>
			/// The material object is DbIgnore. Only MaterialId_Id, under the alias FMATERIALID,
			/// holds the stored key; both are read-only here.
			/// </summary>
			public static readonly DynamicProperty MaterialIdProperty = SaleOrder.SAL_CUSTMATERIALType.RegisterComplexProperty("MaterialId", SaleOrder.BD_MATERIALType, false, new MetadataAttributeBase[]
			{
				new DbIgnoreAttribute()
			});

			public static readonly DynamicProperty MaterialId_IdProperty = SaleOrder.SAL_CUSTMATERIALType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false, new MetadataAttributeBase[]
			{
				new SimplePropertyAttribute
				{
					Alias = "FMATERIALID"
				}
			});

			public SAL_CUSTMATERIAL(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator SaleOrder.SAL_CUSTMATERIAL(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.SAL_CUSTMATERIAL(obj);
				}
				return null;
			}

			public long Id
			{
				get
				{
					return (long)SaleOrder.SAL_CUSTMATERIAL.IdProperty.GetValue(base.DataEntity);
				}
			}

			public SaleOrder.BD_MATERIAL MaterialId
			{
				get
				{
					// Unwraps the referenced material into a BD_MATERIAL view through
					// DynamicObject. A null reference converts to null.
					return (SaleOrder.BD_MATERIAL)(DynamicObject)SaleOrder.SAL_CUSTMATERIAL.MaterialIdProperty.GetValue(base.DataEntity);
				}
			}

			public long MaterialId_Id
			{
				get
				{
					return (long)SaleOrder.SAL_CUSTMATERIAL.MaterialId_IdProperty.GetValue(base.DataEntity);
				}
			}
		}

		public partial class SAL_DISCOUNTLIST : NameNumberView
		{
			/// <summary>
			/// These descriptors are static readonly with no initializer. Only a static constructor
			/// of SAL_DISCOUNTLIST can assign them, and the accessors below read through them.
			/// </summary>
			public static readonly DynamicProperty DiscountObjectProperty;

			public static readonly DynamicProperty IdProperty;

			public SAL_DISCOUNTLIST(DynamicObject obj) : base(obj)
			{
			}
			public static implicit operator SaleOrder.SAL_DISCOUNTLIST(DynamicObject obj)
			{
				if (obj != null)
				{
					return new SaleOrder.SAL_DISCOUNTLIST(obj);
				}
				return null;
			}

			public string DiscountObject
			{
				get
				{
					// Returns the discount object as a string; null stays null through the
					// reference cast.
					return (string)SaleOrder.SAL_DISCOUNTLIST.DiscountObjectProperty.GetValue(base.DataEntity);
				}
			}

			public long Id
			{
				get
				{
					// Unboxes the stored id as a long, so the entity must hold a long value for
					// this property.
					return (long)SaleOrder.SAL_DISCOUNTLIST.IdProperty.GetValue(base.DataEntity);
				}
			}
		}
	}
}
