/*
 * Gives typed access to the platform's DynamicObject records for SAL_OUTSTOCK and its entry rows.
 * Each nested class registers its fields once, as static DynamicProperty objects on a shared
 * SAL_OUTSTOCK.*Type descriptor, and its accessors read and write the wrapped record through those
 * objects. Most links come in pairs: a complex property marked DbIgnoreAttribute that returns the
 * linked record as a typed view, and a long _Id property that carries the alias and a setter. Each
 * class shown here has an implicit conversion from DynamicObject that turns null into null. The
 * complex getters and the collection converters use that conversion to hand back typed views. The
 * entry's setters go through base.SetValue with a key string, while the lookup views either expose
 * only getters or write straight through the property.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Linq;
    using global::System.Text;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.List.PlugIn.Args;
    using Kingdee.BOS;

    public partial class SAL_OUTSTOCK : IdView
    {
        public partial class Organization : NameNumberView
        {
            /// <summary>
            /// Runs once, before the first Organization is created or any of its static members is
            /// used. It assigns IdProperty by registering a long "Id" property with alias FOrgID on
            /// OrganizationType. OrganizationType is also the descriptor named by the entry's
            /// KeeperIDProperty and OwnerIDProperty registrations.
            /// </summary>
            static Organization()
            {
                // In this document, the SimplePropertyAttribute(true) form appears only on the
                // "Id" registrations of Organization, ORMBD_ACCOUN, SAL_CUSTMATERIAL and
                // SAL_DISCOUNTLIST. Every entry field uses the parameterless form with just an
                // Alias, so copy the matching form when you add a property.
                IdProperty = SAL_OUTSTOCK.OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new Object[]
                {
                    new SimplePropertyAttribute(true){ Alias = @"FOrgID"}
                });
            }
        }
        /// <summary>
        /// Typed view over records described by ORMBD_ACCOUNType, the descriptor that the entry's
        /// LotProperty is registered with. Among the lookup views here, it is the one with both a
        /// model-aware constructor and a writable Id.
        /// </summary>
        public class ORMBD_ACCOUN : NameNumberMasterIdView
        {
            /// <summary>
            /// The static initializer registers "Id" on ORMBD_ACCOUNType when this class is
            /// initialized, before the field is first read. The field holds the only handle the Id
            /// accessor uses, so the name, the long type and the alias must stay in step with the
            /// getter's cast.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.ORMBD_ACCOUNType.RegisterSimpleProperty("Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute(true){ Alias = @"FID"}
            });

            /// <summary>
            /// Hands the record to the base view. The accessors below reach it only through
            /// this.DataEntity and never store their own copy.
            /// </summary>
            public ORMBD_ACCOUN(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// Same wrapping as the record constructor, but it also passes an IDynamicFormModel to
            /// the base view. SAL_CUSTMATERIAL and SAL_DISCOUNTLIST lack this overload, so only
            /// this view and the entry can be built with a model from here.
            /// </summary>
            public ORMBD_ACCOUN(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            /// <summary>
            /// Each conversion of a non-null record allocates a new wrapper. Converting the same
            /// DynamicObject twice therefore gives two different view objects over one record, so
            /// compare views by DataEntity rather than by reference. A null record gives null, not
            /// a view around null.
            /// </summary>
            public static implicit operator SAL_OUTSTOCK.ORMBD_ACCOUN(DynamicObject obj)
            {
                if (null != obj)
                {
                    return new SAL_OUTSTOCK.ORMBD_ACCOUN(obj);
                }
                return null;
            }
            /// <summary>
            /// Reads and writes the record's "Id" slot directly through IdProperty.
            /// </summary>
            public long Id
            {
                get
                {
                    // The (long) cast unboxes the object that GetValue returns. It only succeeds
                    // when a boxed long is stored: a boxed 42L yields 42, a null stored value
                    // would throw a NullReferenceException, and a boxed int would throw an
                    // InvalidCastException.
                    return (long) ORMBD_ACCOUN.IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes through IdProperty.SetValue directly instead of through base.SetValue
                    // as the entry setters do. Any form model handed to the second constructor
                    // plays no part in this write.
                    ORMBD_ACCOUN.IdProperty.SetValue(this.DataEntity, value);
                }
            }
        }
        /// <summary>
        /// Read-only view over records described by SAL_CUSTMATERIALType. The entry's CustMatID
        /// getter returns its linked record through this class's implicit conversion.
        /// </summary>
        public class SAL_CUSTMATERIAL : NameNumberView
        {
            /// <summary>
            /// Registered on SAL_CUSTMATERIALType when this class is initialized. The view has no
            /// setter for Id, so the field is only ever read here.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.SAL_CUSTMATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute(true){ Alias = @"FID"}
            });

            /// <summary>
            /// Complex link to a BD_MATERIALType record, marked DbIgnoreAttribute. The numeric key
            /// of the same link sits in MaterialId_IdProperty, which carries alias FMATERIALID. The
            /// entry's MaterialID_IdProperty uses that same alias string, but it is registered on a
            /// different descriptor.
            /// </summary>
            public static readonly DynamicProperty MaterialIdProperty = SAL_OUTSTOCK.SAL_CUSTMATERIALType.RegisterComplexProperty("MaterialId", SAL_OUTSTOCK.BD_MATERIALType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            /// <summary>
            /// A plain SimplePropertyAttribute with only an Alias, unlike the Id registration
            /// above. This field holds the link's key as a long, while MaterialIdProperty holds the
            /// linked record itself.
            /// </summary>
            public static readonly DynamicProperty MaterialId_IdProperty = SAL_OUTSTOCK.SAL_CUSTMATERIALType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FMATERIALID"
                }
            });

            /// <summary>
            /// The only constructor, so this view can wrap a bare record but cannot be tied to a
            /// form model.
            /// </summary>
            public SAL_CUSTMATERIAL(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// A null record gives null. Otherwise each call builds a fresh wrapper, which is how
            /// the entry's CustMatID getter turns its stored record into a SAL_CUSTMATERIAL.
            /// </summary>
            public static implicit operator SAL_OUTSTOCK.SAL_CUSTMATERIAL(DynamicObject obj)
            {
                if (null != obj)
                {
                    return new SAL_OUTSTOCK.SAL_CUSTMATERIAL(obj);
                }
                return null;
            }
            /// <summary>
            /// Getter only. The (long) unbox requires a boxed long in the record and throws if the
            /// slot holds null.
            /// </summary>
            public long Id
            {
                get
                {
                    return (long) SAL_CUSTMATERIAL.IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// The value goes through two casts. The first is a reference cast from object to
            /// DynamicObject, which lets null through and throws InvalidCastException on any other
            /// type. The second is BD_MATERIAL's user-defined conversion from DynamicObject, which
            /// produces the typed view.
            /// </summary>
            public SAL_OUTSTOCK.BD_MATERIAL MaterialId
            {
                get
                {
                    return (SAL_OUTSTOCK.BD_MATERIAL) ((DynamicObject) SAL_CUSTMATERIAL.MaterialIdProperty.GetValue(this.DataEntity));
                }
            }

            /// <summary>
            /// Returns the stored key of the material link. Reading it does not touch
            /// MaterialIdProperty, so the two can be read independently.
            /// </summary>
            public long MaterialId_Id
            {
                get
                {
                    return (long) SAL_CUSTMATERIAL.MaterialId_IdProperty.GetValue(this.DataEntity);
                }
            }
        }
        /// <summary>
        /// Read-only view over records described by SAL_DISCOUNTLISTType, exposing a string
        /// DiscountObject and a long Id.
        /// </summary>
        public class SAL_DISCOUNTLIST : NameNumberMasterIdView
        {
            /// <summary>
            /// Declared before IdProperty, so on class initialization it is registered on
            /// SAL_DISCOUNTLISTType first. Static initializers within one part run in textual
            /// order, so moving the declarations changes the order in which the descriptor receives
            /// them.
            /// </summary>
            public static readonly DynamicProperty DiscountObjectProperty = SAL_OUTSTOCK.SAL_DISCOUNTLISTType.RegisterSimpleProperty("DiscountObject", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FDISCOUNTOBJECT"
                }
            });

            /// <summary>
            /// Registered second on SAL_DISCOUNTLISTType, with the same
            /// SimplePropertyAttribute(true) form as the other Id registrations in this document.
            /// </summary>
            public static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.SAL_DISCOUNTLISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute(true){ Alias = @"FID"}
            });

            /// <summary>
            /// Only the record constructor is provided, and no setter is defined, so instances can
            /// be read but not written through this class.
            /// </summary>
            public SAL_DISCOUNTLIST(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// The same null-in, null-out conversion as the other views, with a new wrapper for
            /// every non-null record.
            /// </summary>
            public static implicit operator SAL_OUTSTOCK.SAL_DISCOUNTLIST(DynamicObject obj)
            {
                if (null != obj)
                {
                    return new SAL_OUTSTOCK.SAL_DISCOUNTLIST(obj);
                }
                return null;
            }
            /// <summary>
            /// Unlike the long getters, this (string) cast is a reference cast. A null slot comes
            /// back as null instead of throwing.
            /// </summary>
            public string DiscountObject
            {
                get
                {
                    return (string) SAL_DISCOUNTLIST.DiscountObjectProperty.GetValue(this.DataEntity);
                }
            }
            /// <summary>
            /// Unboxes a long. It fails with an exception when the slot is null or holds a boxed
            /// value of another numeric type.
            /// </summary>
            public long Id
            {
                get
                {
                    return (long) SAL_DISCOUNTLIST.IdProperty.GetValue(this.DataEntity);
                }
            }
        }
        public partial class SAL_OUTSTOCKENTRY : IdView
        {
            /// <summary>
            /// First of the entry's registrations on SAL_OUTSTOCKENTRYType. These static
            /// initializers run in textual order within this part when the class is initialized, so
            /// every field here is registered before any of them can be read. Each decimal amount
            /// is a separate slot with its own alias, and nothing in this class computes one amount
            /// from another.
            /// </summary>
            public static readonly DynamicProperty AllAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AllAmount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAllAmount"
                }
            });

            /// <summary>
            /// The _LC amounts are registered separately from their plain counterparts, for example
            /// FAllAmount_LC beside FAllAmount. Setting AllAmount does not change AllAmount_LC
            /// here, so callers must write both when both must change.
            /// </summary>
            public static readonly DynamicProperty AllAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAllAmount_LC"
                }
            });

            public static readonly DynamicProperty AmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Amount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAmount"
                }
            });

            public static readonly DynamicProperty Amount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Amount_LC", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAmount_LC"
                }
            });

            /// <summary>
            /// Complex link typed by UserType and marked DbIgnoreAttribute. The entry exposes only
            /// a getter for it, so the link is written through ArrivalConfirmor_Id. This code does
            /// not refresh the complex value when that id is set.
            /// </summary>
            public static readonly DynamicProperty ArrivalConfirmorProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("ArrivalConfirmor", SAL_OUTSTOCK.UserType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            /// <summary>
            /// Holds the user key with alias FArrivalConfirmor. The setter passes that same alias
            /// string to base.SetValue.
            /// </summary>
            public static readonly DynamicProperty ArrivalConfirmor_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalConfirmor_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FArrivalConfirmor"
                }
            });

            /// <summary>
            /// Registered as Nullable&lt;DateTime&gt;. Its getter casts to DateTime?, so an empty
            /// slot reads as null rather than throwing as the long and decimal getters would.
            /// </summary>
            public static readonly DynamicProperty ArrivalDateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalDate", typeof(Nullable<DateTime>), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FArrivalDate"
                }
            });

            /// <summary>
            /// Kept as a free-form string with alias FArrivalStatus. The code neither checks nor
            /// limits its values.
            /// </summary>
            public static readonly DynamicProperty ArrivalStatusProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalStatus", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FArrivalStatus"
                }
            });

            /// <summary>
            /// Complex link typed by BD_FLEXSITEMDETAILVType. It is the only complex property on
            /// the entry that this class gives a setter, and that setter writes the record, not
            /// AuxPropId_Id.
            /// </summary>
            public static readonly DynamicProperty AuxPropIdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("AuxPropId", SAL_OUTSTOCK.BD_FLEXSITEMDETAILVType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty AuxPropId_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxPropId_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAuxPropId"
                }
            });

            /// <summary>
            /// Unit links recur on the entry: AuxUnitID, BaseUnitID, PriceUnitId and UnitID all use
            /// UNITType. Each has its own _Id slot and alias, so they can point to different units.
            /// </summary>
            public static readonly DynamicProperty AuxUnitIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("AuxUnitID", SAL_OUTSTOCK.UNITType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty AuxUnitID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAuxUnitID"
                }
            });

            public static readonly DynamicProperty AuxUnitQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxUnitQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FAuxUnitQty"
                }
            });

            /// <summary>
            /// Starts the Base* quantities: BaseInvoicedQty, BaseMustQty, BaseReturnQty,
            /// BaseSumInvoicedQty, BaseSumRetNoticeQty, BaseSumRetstockQty and BaseUnitQty. Each
            /// sits beside a similarly named non-base decimal and has its own alias. No conversion
            /// between the two is done here.
            /// </summary>
            public static readonly DynamicProperty BaseInvoicedQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseInvoicedQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseInvoicedQty"
                }
            });

            public static readonly DynamicProperty BaseMustQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseMustQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseMustQty"
                }
            });

            public static readonly DynamicProperty BaseReturnQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseReturnQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseReturnQty"
                }
            });

            public static readonly DynamicProperty BaseSumInvoicedQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumInvoicedQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseSumInvoicedQty"
                }
            });

            public static readonly DynamicProperty BaseSumRetNoticeQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumRetNoticeQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseSumRetNoticeQty"
                }
            });

            /// <summary>
            /// The name and alias use a lower-case s in "Retstock", while SumRetStockQtyProperty
            /// uses "RetStock". Lookups by property name must match each spelling exactly as
            /// registered.
            /// </summary>
            public static readonly DynamicProperty BaseSumRetstockQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumRetstockQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseSumRetstockQty"
                }
            });

            public static readonly DynamicProperty BaseUnitIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("BaseUnitID", SAL_OUTSTOCK.UNITType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty BaseUnitID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseUnitID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseUnitID"
                }
            });

            public static readonly DynamicProperty BaseUnitQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseUnitQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBaseUnitQty"
                }
            });

            public static readonly DynamicProperty BefDisAllAmtProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BefDisAllAmt", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBefDisAllAmt"
                }
            });

            public static readonly DynamicProperty BefDisAmtProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BefDisAmt", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBefDisAmt"
                }
            });

            /// <summary>
            /// Complex link typed by ENG_BOMType with a separate BomID_Id key aliased FBomID. As
            /// with most entry links, only the _Id side has a setter.
            /// </summary>
            public static readonly DynamicProperty BomIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("BomID", SAL_OUTSTOCK.ENG_BOMType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty BomID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BomID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FBomID"
                }
            });

            /// <summary>
            /// The property name is CostAmount but the alias is FEntryCostAmount. The CostAmount
            /// setter passes "FEntryCostAmount" as its key, not a string built from the property
            /// name.
            /// </summary>
            public static readonly DynamicProperty CostAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FEntryCostAmount"
                }
            });

            public static readonly DynamicProperty CostAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostAmount_LC", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FCostAmount_LC"
                }
            });

            public static readonly DynamicProperty CostPriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostPrice", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FCostPrice"
                }
            });

            /// <summary>
            /// Typed by SAL_CUSTMATERIALType, so the CustMatID getter can wrap its record as the
            /// SAL_CUSTMATERIAL view above.
            /// </summary>
            public static readonly DynamicProperty CustMatIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("CustMatID", SAL_OUTSTOCK.SAL_CUSTMATERIALType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty CustMatID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CustMatID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FCustMatID"
                }
            });

            /// <summary>
            /// Discount and DiscountRate are independent decimal slots. Neither accessor derives
            /// one from the other or from Amount.
            /// </summary>
            public static readonly DynamicProperty DiscountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FDiscount"
                }
            });

            /// <summary>
            /// Registers a child collection. The first delegate unwraps a view to its DataEntity,
            /// and the second wraps a DynamicObject as FDiscount_Detail through that type's
            /// implicit conversion. Element records are described by FDiscount_DetailType.
            /// </summary>
            public static readonly DynamicProperty Discount_DetailListProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("Discount_DetailList", new Func<DynamicObjectView, DynamicObject>(view => view.DataEntity), new Func<DynamicObject, DynamicObjectView>(dynamicObject => (SAL_OUTSTOCK.FDiscount_Detail) dynamicObject), SAL_OUTSTOCK.FDiscount_DetailType);

            /// <summary>
            /// Cache for the Discount_DetailList wrapper. It stays null until the getter first
            /// runs, and it belongs to one entry view instance.
            /// </summary>
            private DynamicObjectViewCollection<SAL_OUTSTOCK.FDiscount_Detail> _Discount_DetailList;

            public static readonly DynamicProperty DiscountRateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FDiscountRate"
                }
            });

            public static readonly DynamicProperty EntryTaxRateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("EntryTaxRate", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FENTRYTAXRATE"
                }
            });

            public static readonly DynamicProperty ExpiryDateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ExpiryDate", typeof(Nullable<DateTime>), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FEXPIRYDATE"
                }
            });

            /// <summary>
            /// Same collection pattern as Discount_DetailList: one delegate unwraps views, and the
            /// other converts records to FEntity_Link, with FEntity_LinkType describing the
            /// elements.
            /// </summary>
            public static readonly DynamicProperty FEntity_LinkListProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("FEntity_LinkList", new Func<DynamicObjectView, DynamicObject>(view => view.DataEntity), new Func<DynamicObject, DynamicObjectView>(dynamicObject => (SAL_OUTSTOCK.FEntity_Link) dynamicObject), SAL_OUTSTOCK.FEntity_LinkType);

            /// <summary>
            /// Per-instance cache slot for a FEntity_Link view collection, null until something
            /// assigns it.
            /// </summary>
            private DynamicObjectViewCollection<SAL_OUTSTOCK.FEntity_Link> _FEntity_LinkList;

            /// <summary>
            /// Registered as string with alias FISFREE, unlike StockFlag, which is registered as
            /// bool. A caller must compare FIsFree as text, not as a boolean.
            /// </summary>
            public static readonly DynamicProperty FIsFreeProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FIsFree", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FISFREE"
                }
            });

            /// <summary>
            /// The property name already carries the F prefix, so name and alias are the same
            /// string, FTAXAMOUNT. TaxAmount_LC follows the usual pattern with alias FTAXAMOUNT_LC.
            /// </summary>
            public static readonly DynamicProperty FTAXAMOUNTProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FTAXAMOUNT", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FTAXAMOUNT"
                }
            });

            /// <summary>
            /// FullyJoined and JoinStatus are strings, while JoinedAmount, JoinedQty, UnJoinAmount
            /// and UnJoinQty are decimals. This class keeps no relation between the joined and
            /// unjoined figures.
            /// </summary>
            public static readonly DynamicProperty FullyJoinedProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FullyJoined", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FFULLYJOINED"
                }
            });

            public static readonly DynamicProperty InvoicedQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("InvoicedQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FInvoicedQty"
                }
            });

            public static readonly DynamicProperty JoinedAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinedAmount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FJOINEDAMOUNT"
                }
            });

            public static readonly DynamicProperty JoinedQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinedQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FJOINEDQTY"
                }
            });

            public static readonly DynamicProperty JoinStatusProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinStatus", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FJOINSTATUS"
                }
            });

            /// <summary>
            /// KeeperID and OwnerID both link to OrganizationType. Each is paired with an _Id key
            /// and with a separate string type field, KeeperTypeID or OwnerTypeID, that this code
            /// does not check against the link.
            /// </summary>
            public static readonly DynamicProperty KeeperIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("KeeperID", SAL_OUTSTOCK.OrganizationType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty KeeperID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("KeeperID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FKEEPERID"
                }
            });

            public static readonly DynamicProperty KeeperTypeIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("KeeperTypeID", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FKEEPERTYPEID"
                }
            });

            public static readonly DynamicProperty LimitDownPriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("LimitDownPrice", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FLIMITDOWNPRICE"
                }
            });

            /// <summary>
            /// Lot is split into three slots: this complex link typed by ORMBD_ACCOUNType, Lot_Id
            /// with alias FLot, and Lot_Text with alias FLOTTEXT. Writing one does not update the
            /// others here.
            /// </summary>
            public static readonly DynamicProperty LotProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("Lot", SAL_OUTSTOCK.ORMBD_ACCOUNType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty Lot_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Lot_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FLot"
                }
            });

            public static readonly DynamicProperty Lot_TextProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Lot_Text", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FLOTTEXT"
                }
            });

            /// <summary>
            /// Linked through BD_MATERIALType, the same descriptor that SAL_CUSTMATERIAL's
            /// MaterialIdProperty uses. The key slot MaterialID_Id carries alias FMATERIALID.
            /// </summary>
            public static readonly DynamicProperty MaterialIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("MaterialID", SAL_OUTSTOCK.BD_MATERIALType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty MaterialID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("MaterialID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FMATERIALID"
                }
            });

            public static readonly DynamicProperty MustQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("MustQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FMustQty"
                }
            });

            public static readonly DynamicProperty NoteProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Note", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FNOTE"
                }
            });

            public static readonly DynamicProperty OwnerIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("OwnerID", SAL_OUTSTOCK.OrganizationType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty OwnerID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("OwnerID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FOWNERID"
                }
            });

            public static readonly DynamicProperty OwnerTypeIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("OwnerTypeID", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FOWNERTYPEID"
                }
            });

            /// <summary>
            /// Price, PriceCoefficient, SysPrice, TaxPrice, TaxNetPrice, CostPrice and
            /// LimitDownPrice are each stored as their own decimal. No price is computed from
            /// another in this class.
            /// </summary>
            public static readonly DynamicProperty PriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Price", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FPrice"
                }
            });

            public static readonly DynamicProperty PriceCoefficientProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FPRICECOEFFICIENT"
                }
            });

            public static readonly DynamicProperty PriceUnitIdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("PriceUnitId", SAL_OUTSTOCK.UNITType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty PriceUnitId_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceUnitId_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FPRICEUNITID"
                }
            });

            public static readonly DynamicProperty PriceUnitQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FPRICEUNITQTY"
                }
            });

            public static readonly DynamicProperty ProduceDateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ProduceDate", typeof(Nullable<DateTime>), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FPRODUCEDATE"
                }
            });

            public static readonly DynamicProperty RealQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("RealQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FREALQTY"
                }
            });

            public static readonly DynamicProperty ReturnQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ReturnQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FReturnQty"
                }
            });

            /// <summary>
            /// Third child collection, with elements converted to SAL_OUTSTOCKENTRYTAX and
            /// described by SAL_OUTSTOCKENTRYTAXType. It uses the same unwrap and wrap delegate
            /// pair as the other two.
            /// </summary>
            public static readonly DynamicProperty SAL_OUTSTOCKENTRYTAXListProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("SAL_OUTSTOCKENTRYTAXList", new Func<DynamicObjectView, DynamicObject>(view => view.DataEntity), new Func<DynamicObject, DynamicObjectView>(dynamicObject => (SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX) dynamicObject), SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAXType);

            /// <summary>
            /// Per-instance cache slot for the tax child collection wrapper.
            /// </summary>
            private DynamicObjectViewCollection<SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX> _SAL_OUTSTOCKENTRYTAXList;

            /// <summary>
            /// Registered as int, unlike the long ids, so any cast on read must unbox to int
            /// exactly.
            /// </summary>
            public static readonly DynamicProperty SeqProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Seq", typeof(int), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSEQ"
                }
            });

            public static readonly DynamicProperty SoorDernoProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SoorDerno", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSOORDERNO"
                }
            });

            public static readonly DynamicProperty SrcBillNoProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SrcBillNo", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSRCBillNo"
                }
            });

            public static readonly DynamicProperty SrcTypeProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SrcType", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSRCTYPE"
                }
            });

            /// <summary>
            /// Registered as bool with alias FSTOCKFLAG. A read needs a boxed bool to be stored.
            /// </summary>
            public static readonly DynamicProperty StockFlagProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockFlag", typeof(bool), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSTOCKFLAG"
                }
            });

            /// <summary>
            /// Stock links use distinct descriptors: BD_StockType for StockID,
            /// BD_FLEXVALUESDETAILType for StockLocID and BD_StockStatusType for StockStatusID.
            /// Each pairs with its own long _Id slot.
            /// </summary>
            public static readonly DynamicProperty StockIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockID", SAL_OUTSTOCK.BD_StockType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty StockID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FStockID"
                }
            });

            public static readonly DynamicProperty StockLocIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockLocID", SAL_OUTSTOCK.BD_FLEXVALUESDETAILType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty StockLocID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockLocID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FStockLocID"
                }
            });

            public static readonly DynamicProperty StockStatusIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockStatusID", SAL_OUTSTOCK.BD_StockStatusType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty StockStatusID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockStatusID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FStockStatusID"
                }
            });

            public static readonly DynamicProperty SumInvoicedAMTProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedAMT", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSUMINVOICEDAMT"
                }
            });

            public static readonly DynamicProperty SumInvoicedQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSumInvoicedQty"
                }
            });

            public static readonly DynamicProperty SumReceivedAMTProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumReceivedAMT", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSUMRECEIVEDAMT"
                }
            });

            public static readonly DynamicProperty SumRetNoticeQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumRetNoticeQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSumRetNoticeQty"
                }
            });

            public static readonly DynamicProperty SumRetStockQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumRetStockQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSumRetStockQty"
                }
            });

            public static readonly DynamicProperty SysPriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SysPrice", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FSysPrice"
                }
            });

            public static readonly DynamicProperty TaxAmount_LCProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FTAXAMOUNT_LC"
                }
            });

            /// <summary>
            /// Complex link typed by BD_TAXMIXType, with the key in TaxCombination_Id aliased
            /// FTaxCombination.
            /// </summary>
            public static readonly DynamicProperty TaxCombinationProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("TaxCombination", SAL_OUTSTOCK.BD_TAXMIXType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty TaxCombination_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxCombination_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FTaxCombination"
                }
            });

            public static readonly DynamicProperty TaxNetPriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FTAXNETPRICE"
                }
            });

            public static readonly DynamicProperty TaxPriceProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxPrice", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FTaxPrice"
                }
            });

            public static readonly DynamicProperty UnitIDProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("UnitID", SAL_OUTSTOCK.UNITType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty UnitID_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnitID_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FUnitID"
                }
            });

            public static readonly DynamicProperty UnJoinAmountProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnJoinAmount", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FUNJOINAMOUNT"
                }
            });

            public static readonly DynamicProperty UnJoinQtyProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnJoinQty", typeof(decimal), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FUNJOINQTY"
                }
            });

            /// <summary>
            /// Uses UserType like ArrivalConfirmor. The validate fields ValidateConfirmor,
            /// ValidateDate and ValidateStatus mirror the arrival fields in type, with their own
            /// aliases.
            /// </summary>
            public static readonly DynamicProperty ValidateConfirmorProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterComplexProperty("ValidateConfirmor", SAL_OUTSTOCK.UserType, false, new Object[]
            {
                new DbIgnoreAttribute()
            });

            public static readonly DynamicProperty ValidateConfirmor_IdProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateConfirmor_Id", typeof(long), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FVALIDATECONFIRMOR"
                }
            });

            public static readonly DynamicProperty ValidateDateProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateDate", typeof(Nullable<DateTime>), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FVALIDATEDATE"
                }
            });

            public static readonly DynamicProperty ValidateStatusProperty = SAL_OUTSTOCK.SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateStatus", typeof(string), null, false, new Object[]
            {
                new SimplePropertyAttribute
                {
                    Alias = @"FVALIDATESTATUS"
                }
            });

            /// <summary>
            /// Wraps a bare record. The setters still call base.SetValue, so whatever that method
            /// does without a model decides how writes land.
            /// </summary>
            public SAL_OUTSTOCKENTRY(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// Wraps a record together with a form model, passed to the base view along with the
            /// record.
            /// </summary>
            public SAL_OUTSTOCKENTRY(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            /// <summary>
            /// A null record gives null. Otherwise a new entry view is created on each conversion,
            /// each with empty collection caches.
            /// </summary>
            public static implicit operator SAL_OUTSTOCK.SAL_OUTSTOCKENTRY(DynamicObject obj)
            {
                if (null != obj)
                {
                    return new SAL_OUTSTOCK.SAL_OUTSTOCKENTRY(obj);
                }
                return null;
            }
            /// <summary>
            /// Getters read straight from DataEntity through the registered property. Setters pass
            /// the property, a key string, the record and the value to base.SetValue. In every
            /// entry setter shown, the key string equals that property's alias.
            /// </summary>
            public decimal AllAmount
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AllAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The "FAllAmount" key matches AllAmountProperty's alias. Keep key and alias
                    // identical when adding setters, as every setter in this class does.
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AllAmountProperty, "FAllAmount", this.DataEntity, value);
                }
            }

            public decimal AllAmount_LC
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AllAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AllAmount_LCProperty, "FAllAmount_LC", this.DataEntity, value);
                }
            }

            public decimal Amount
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AmountProperty, "FAmount", this.DataEntity, value);
                }
            }

            public decimal Amount_LC
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.Amount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.Amount_LCProperty, "FAmount_LC", this.DataEntity, value);
                }
            }

            /// <summary>
            /// No setter. The (DynamicObject) cast passes null through, and the User conversion
            /// then produces the typed view.
            /// </summary>
            public SAL_OUTSTOCK.User ArrivalConfirmor
            {
                get
                {
                    return (SAL_OUTSTOCK.User) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalConfirmorProperty.GetValue(this.DataEntity));
                }
            }

            public long ArrivalConfirmor_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalConfirmor_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalConfirmor_IdProperty, "FArrivalConfirmor", this.DataEntity, value);
                }
            }

            public Nullable<DateTime> ArrivalDate
            {
                get
                {
                    return (Nullable<DateTime>) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalDateProperty, "FArrivalDate", this.DataEntity, value);
                }
            }

            public string ArrivalStatus
            {
                get
                {
                    return (string) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalStatusProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.ArrivalStatusProperty, "FArrivalStatus", this.DataEntity, value);
                }
            }

            /// <summary>
            /// The only complex property on the entry with both a getter and a setter here.
            /// </summary>
            public SAL_OUTSTOCK.BD_FLEXSITEMDETAILV AuxPropId
            {
                get
                {
                    return (SAL_OUTSTOCK.BD_FLEXSITEMDETAILV) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxPropIdProperty.GetValue(this.DataEntity));
                }
                set
                {
                    // Unwraps the view by casting it to DynamicObjectView and taking its
                    // DataEntity. A null view stores null. The write goes straight to
                    // AuxPropIdProperty, bypassing base.SetValue, and leaves AuxPropId_Id
                    // unchanged.
                    SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxPropIdProperty.SetValue(this.DataEntity, value != null ? ((DynamicObjectView)(value)).DataEntity : null);
                }
            }

            public long AuxPropId_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxPropId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxPropId_IdProperty, "FAuxPropId", this.DataEntity, value);
                }
            }

            public SAL_OUTSTOCK.UNIT AuxUnitID
            {
                get
                {
                    // Read-only. To point the entry at another auxiliary unit, set AuxUnitID_Id.
                    return (SAL_OUTSTOCK.UNIT) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxUnitIDProperty.GetValue(this.DataEntity));
                }
            }

            public long AuxUnitID_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxUnitID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxUnitID_IdProperty, "FAuxUnitID", this.DataEntity, value);
                }
            }

            public decimal AuxUnitQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxUnitQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.AuxUnitQtyProperty, "FAuxUnitQty", this.DataEntity, value);
                }
            }

            public decimal BaseInvoicedQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseInvoicedQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseInvoicedQtyProperty, "FBaseInvoicedQty", this.DataEntity, value);
                }
            }

            public decimal BaseMustQty
            {
                get
                {
                    // The (decimal) cast unboxes. A boxed decimal 5.5m yields 5.5, while a null or
                    // a boxed double in the slot would throw.
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseMustQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseMustQtyProperty, "FBaseMustQty", this.DataEntity, value);
                }
            }

            public decimal BaseReturnQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseReturnQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseReturnQtyProperty, "FBaseReturnQty", this.DataEntity, value);
                }
            }

            public decimal BaseSumInvoicedQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumInvoicedQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumInvoicedQtyProperty, "FBaseSumInvoicedQty", this.DataEntity, value);
                }
            }

            public decimal BaseSumRetNoticeQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumRetNoticeQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumRetNoticeQtyProperty, "FBaseSumRetNoticeQty", this.DataEntity, value);
                }
            }

            public decimal BaseSumRetstockQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumRetstockQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseSumRetstockQtyProperty, "FBaseSumRetstockQty", this.DataEntity, value);
                }
            }

            public SAL_OUTSTOCK.UNIT BaseUnitID
            {
                get
                {
                    return (SAL_OUTSTOCK.UNIT) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseUnitIDProperty.GetValue(this.DataEntity));
                }
            }

            public long BaseUnitID_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseUnitID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseUnitID_IdProperty, "FBaseUnitID", this.DataEntity, value);
                }
            }

            public decimal BaseUnitQty
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseUnitQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BaseUnitQtyProperty, "FBaseUnitQty", this.DataEntity, value);
                }
            }

            public decimal BefDisAllAmt
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BefDisAllAmtProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BefDisAllAmtProperty, "FBefDisAllAmt", this.DataEntity, value);
                }
            }

            public decimal BefDisAmt
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BefDisAmtProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BefDisAmtProperty, "FBefDisAmt", this.DataEntity, value);
                }
            }

            public SAL_OUTSTOCK.ENG_BOM BomID
            {
                get
                {
                    return (SAL_OUTSTOCK.ENG_BOM) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BomIDProperty.GetValue(this.DataEntity));
                }
            }

            public long BomID_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BomID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.BomID_IdProperty, "FBomID", this.DataEntity, value);
                }
            }

            public decimal CostAmount
            {
                get
                {
                    // Reads the slot registered under alias FEntryCostAmount, which differs from
                    // the property name.
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The key passed is "FEntryCostAmount", matching the alias rather than
                    // "FCostAmount". CostAmount_LC uses "FCostAmount_LC", so the two keys differ
                    // by more than the suffix.
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostAmountProperty, "FEntryCostAmount", this.DataEntity, value);
                }
            }

            public decimal CostAmount_LC
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostAmount_LCProperty, "FCostAmount_LC", this.DataEntity, value);
                }
            }

            public decimal CostPrice
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CostPriceProperty, "FCostPrice", this.DataEntity, value);
                }
            }

            public SAL_OUTSTOCK.SAL_CUSTMATERIAL CustMatID
            {
                get
                {
                    // Traced through SAL_CUSTMATERIAL's conversion: a null slot gives
                    // (DynamicObject)null and then null, and a stored record gives a new
                    // SAL_CUSTMATERIAL on every read. Reading twice therefore returns two distinct
                    // wrappers over the same record.
                    return (SAL_OUTSTOCK.SAL_CUSTMATERIAL) ((DynamicObject) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CustMatIDProperty.GetValue(this.DataEntity));
                }
            }

            public long CustMatID_Id
            {
                get
                {
                    return (long) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CustMatID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes only the key. The CustMatID getter reads CustMatIDProperty, which
                    // this setter does not write.
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.CustMatID_IdProperty, "FCustMatID", this.DataEntity, value);
                }
            }

            public decimal Discount
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.DiscountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.DiscountProperty, "FDiscount", this.DataEntity, value);
                }
            }

            /// <summary>
            /// No setter. Callers change the list by working on the returned collection, not by
            /// replacing it.
            /// </summary>
            public DynamicObjectViewCollection<SAL_OUTSTOCK.FDiscount_Detail> Discount_DetailList
            {
                get
                {
                    // The ?? builds the wrapper only when the cache is null. The first read gets
                    // the DynamicObjectCollection from the record and wraps it, and later reads on
                    // the same view return that same wrapper. A new entry view, such as one from
                    // the implicit conversion, starts with an empty cache and builds its own.
                    this._Discount_DetailList = this._Discount_DetailList ?? new DynamicObjectViewCollection<SAL_OUTSTOCK.FDiscount_Detail>((DynamicObjectCollection)(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.Discount_DetailListProperty.GetValue(this.DataEntity)));
                    return this._Discount_DetailList;
                }
            }

            public decimal DiscountRate
            {
                get
                {
                    return (decimal) SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.DiscountRateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Passes "FDiscountRate", matching the alias. Discount keeps its own value,
                    // and this setter does not change it.
                    base.SetValue(SAL_OUTSTOCK.SAL_OUTSTOCKENTRY.DiscountRateProperty, "FDiscountRate", this.DataEntity, value);
                }
            }
        }
    }
}
