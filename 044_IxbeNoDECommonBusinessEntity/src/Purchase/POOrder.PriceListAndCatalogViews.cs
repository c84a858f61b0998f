/*
 * Typed views over Kingdee BOS dynamic-object data for purchase orders. Each class wraps a
 * DynamicObject and reads or writes its fields through static DynamicProperty handles. Each static
 * constructor registers those handles once against a shared DynamicObjectType, giving each a name,
 * a CLR type and, for stored fields, a column alias. Reference fields are registered in pairs: a
 * complex property marked DbIgnore that yields the referenced object, and a simple long property
 * ending in _Id that maps to the column. The implicit conversions turn a raw DynamicObject into
 * the matching view, with null staying null. Supplier also exposes its child rows as collection
 * views built on first read.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    public partial class POOrder : IdView
    {
        public partial class POOrderFinance : IdView
        {
            /// <summary>
            /// Reads the value registered below under the alias FPRICETIMEPOINT. A null passes
            /// through the string cast, but a non-string value in that slot throws
            /// InvalidCastException.
            /// </summary>
            public string PriceTimePoint
            {
                get { return (string)PriceTimePointProperty.GetValue(base.DataEntity); }
                // The write goes through the view's SetValue helper, which is given the property
                // handle, a field key and the wrapped entity, rather than writing through the
                // handle directly.
                set { this.SetValue(PriceTimePointProperty, "FPriceTimePoint", this.DataEntity, value); }
            }

            /// <summary>
            /// There is no setter here; this view lets callers change only SettleCurrId_Id below.
            /// </summary>
            public BD_CURRENCY SettleCurrId
            {
                // The stored value is typed object, so it is first cast to DynamicObject; a C#
                // user-defined conversion cannot be applied from object, and a direct cast to
                // BD_CURRENCY would fail at run time because the slot holds a DynamicObject.
                get { return (BD_CURRENCY)(DynamicObject)SettleCurrIdProperty.GetValue(base.DataEntity); }
            }

            /// <summary>
            /// Unboxing with (long) requires the slot to hold a boxed long, so a null or a boxed
            /// int here throws instead of converting.
            /// </summary>
            public long SettleCurrId_Id
            {
                // Reads FSETTLECURRID, the key half of the pair whose object half is SettleCurrId
                // above.
                get { return (long)SettleCurrId_IdProperty.GetValue(base.DataEntity); }
                set { this.SetValue(SettleCurrId_IdProperty, "FSettleCurrId", this.DataEntity, value); }
            }

            /// <summary>
            /// Runs once, before the first POOrderFinance is created or any static member is read.
            /// Every handle the getters and setters use must be assigned here; a handle left
            /// unassigned would be null, and its getter would throw NullReferenceException.
            /// </summary>
            static POOrderFinance()
            {
                // Amounts are registered as decimal. Each _LC twin is a separate property with its
                // own column, for example BillAmount on FBILLAMOUNT and BillAmount_LC on
                // FBILLAMOUNT_LC.
                BillAllAmountProperty = POOrderFinanceType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLALLAMOUNT"
                    }
                });
                BillAllAmount_LCProperty = POOrderFinanceType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLALLAMOUNT_LC"
                    }
                });
                BillAmountProperty = POOrderFinanceType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLAMOUNT"
                    }
                });
                BillAmount_LCProperty = POOrderFinanceType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLAMOUNT_LC"
                    }
                });
                BillCostProperty = POOrderFinanceType.RegisterSimpleProperty("BillCost", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLCOST"
                    }
                });
                BillTaxAmountProperty = POOrderFinanceType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLTAXAMOUNT"
                    }
                });
                BillTaxAmount_LCProperty = POOrderFinanceType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLTAXAMOUNT_LC"
                    }
                });
                // This complex property has no column alias and is marked DbIgnore. The value that
                // maps to a column is DiscountListId_Id, registered next on FDISCOUNTLISTID. The
                // object is typed by PUR_DisCountListType, whose view class appears further down.
                DiscountListIdProperty = POOrderFinanceType.RegisterComplexProperty("DiscountListId", PUR_DisCountListType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                DiscountListId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FDISCOUNTLISTID"
                    }
                });
                ExchangeRateProperty = POOrderFinanceType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FEXCHANGERATE"
                    }
                });
                // Same object-and-key pairing as above: ExchangeTypeId yields a BD_RATETYPEType
                // object, and ExchangeTypeId_Id maps to FEXCHANGETYPEID.
                ExchangeTypeIdProperty = POOrderFinanceType.RegisterComplexProperty("ExchangeTypeId", BD_RATETYPEType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                ExchangeTypeId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("ExchangeTypeId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FEXCHANGETYPEID"
                    }
                });
                // The CLR type is bool, but the column is declared StringFixedLength, so the
                // stored form is a fixed-length string that the ORM must map to and from true or
                // false. PriceList.IsIncludedTax below uses the same pairing.
                IsIncludedTaxProperty = POOrderFinanceType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FISINCLUDEDTAX",
                        DbType = System.Data.DbType.StringFixedLength
                    }
                });
                // LocalCurrId and SettleCurrId both use BD_CURRENCYType, so the two yield the same
                // kind of object. They are read from different key columns, FLOCALCURRID and
                // FSETTLECURRID.
                LocalCurrIdProperty = POOrderFinanceType.RegisterComplexProperty("LocalCurrId", BD_CURRENCYType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                LocalCurrId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("LocalCurrId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FLOCALCURRID"
                    }
                });
                PayAdvanceAmountProperty = POOrderFinanceType.RegisterSimpleProperty("PayAdvanceAmount", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPAYADVANCEAMOUNT"
                    }
                });
                // The advance-payment reference is typed by PAYBILLType, and its key is stored in
                // FPAYADVANCEBILLID.
                PayAdvanceBillIdProperty = POOrderFinanceType.RegisterComplexProperty("PayAdvanceBillId", PAYBILLType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                PayAdvanceBillId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("PayAdvanceBillId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPAYADVANCEBILLID"
                    }
                });
                PayAdvanceRateProperty = POOrderFinanceType.RegisterSimpleProperty("PayAdvanceRate", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPAYADVANCERATE"
                    }
                });
                // The payment condition is typed by ConditionType, and its key is stored in
                // FPAYCONDITIONID.
                PayConditionIdProperty = POOrderFinanceType.RegisterComplexProperty("PayConditionId", ConditionType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                PayConditionId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("PayConditionId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPAYCONDITIONID"
                    }
                });
                PrepaidAmountProperty = POOrderFinanceType.RegisterSimpleProperty("PrepaidAmount", typeof(decimal), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPREPAIDAMOUNT"
                    }
                });
                // The registered property name is PriceListtId, while its key column is
                // FPRICELISTID. Any lookup by property name must use the registered spelling, not
                // the column name.
                PriceListtIdProperty = POOrderFinanceType.RegisterComplexProperty("PriceListtId", PriceListType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                PriceListtId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("PriceListtId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPRICELISTID"
                    }
                });
                // This is the only string property registered in this constructor. The
                // PriceTimePoint accessors above read and write through this handle.
                PriceTimePointProperty = POOrderFinanceType.RegisterSimpleProperty("PriceTimePoint", typeof(string), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FPRICETIMEPOINT"
                    }
                });
                // The object half of the settlement currency pair. The SettleCurrId getter above
                // reads this handle and converts the result to BD_CURRENCY.
                SettleCurrIdProperty = POOrderFinanceType.RegisterComplexProperty("SettleCurrId", BD_CURRENCYType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                // The key half of the pair. SettleCurrId_Id reads and writes this handle as a
                // long.
                SettleCurrId_IdProperty = POOrderFinanceType.RegisterSimpleProperty("SettleCurrId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FSETTLECURRID"
                    }
                });
            }
        }

        /// <summary>
        /// A read-only view of a price-list object. POOrderFinance.PriceListtId is typed by
        /// PriceListType, whose Id and IsIncludedTax properties this class registers.
        /// </summary>
        public class PriceList : NameNumberMasterIdView
        {
            public PriceList(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// A null object gives a null view. Otherwise every conversion creates a new wrapper,
            /// so two conversions of the same object give distinct views over one shared entity.
            /// </summary>
            public static implicit operator PriceList(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new PriceList(obj);
                }
                return null;
            }
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                // Unboxes the value stored under FID. The slot must hold a boxed long, or the read
                // throws.
                get { return (long)IdProperty.GetValue(base.DataEntity); }
            }

            public static readonly DynamicProperty IsIncludedTaxProperty;
            public bool IsIncludedTax
            {
                // Reads the flag whose column is declared StringFixedLength below. The cast to
                // bool needs the ORM to have already turned the stored string into a boxed bool.
                get { return (bool)IsIncludedTaxProperty.GetValue(base.DataEntity); }
            }
            /// <summary>
            /// The registrations are added to PriceListType when this class is first used. The Id
            /// registration passes true to SimplePropertyAttribute; in this file, only the Id
            /// registrations do so.
            /// </summary>
            static PriceList()
            {
                IdProperty = PriceListType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute(true)
                    {
                        Alias = "FID"
                    }
                });
                IsIncludedTaxProperty = PriceListType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FISINCLUDEDTAX",
                        DbType = System.Data.DbType.StringFixedLength
                    }
                });
            }
        }

        /// <summary>
        /// Extends IdView rather than NameNumberMasterIdView, which sets it apart from the other
        /// lookup views in this file.
        /// </summary>
        public class PUR_CATALOG : IdView
        {
            public PUR_CATALOG(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// Same null-preserving conversion as the other views; each non-null input gets a fresh
            /// wrapper.
            /// </summary>
            public static implicit operator PUR_CATALOG(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new PUR_CATALOG(obj);
                }
                return null;
            }
            public static readonly DynamicProperty BILLNOProperty;
            public string BILLNO
            {
                // The cast to string returns null for a null slot and throws for a non-string
                // value.
                get { return (string)BILLNOProperty.GetValue(base.DataEntity); }
            }

            public static readonly DynamicProperty SupplierIdProperty;
            public BD_Supplier SupplierId
            {
                // Same two-step cast as SettleCurrId, going through DynamicObject so the
                // conversion to BD_Supplier applies. The object comes from the DbIgnore complex
                // property registered below.
                get { return (BD_Supplier)(DynamicObject)SupplierIdProperty.GetValue(base.DataEntity); }
            }

            public static readonly DynamicProperty SupplierId_IdProperty;
            public long SupplierId_Id
            {
                // The key behind SupplierId, stored in FSUPPLIERID. It must hold a boxed long to
                // unbox.
                get { return (long)SupplierId_IdProperty.GetValue(base.DataEntity); }
            }
            /// <summary>
            /// Registers one string and one supplier object-and-key pair on PUR_CATALOGType.
            /// </summary>
            static PUR_CATALOG()
            {
                BILLNOProperty = PUR_CATALOGType.RegisterSimpleProperty("BILLNO", typeof(string), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FBILLNO"
                    }
                });
                SupplierIdProperty = PUR_CATALOGType.RegisterComplexProperty("SupplierId", BD_SupplierType, false, new object[]
                {
                    new DbIgnoreAttribute()
                });
                SupplierId_IdProperty = PUR_CATALOGType.RegisterSimpleProperty("SupplierId_Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute
                    {
                        Alias = "FSUPPLIERID"
                    }
                });
            }
        }

        /// <summary>
        /// POOrderFinance.DiscountListId is typed by PUR_DisCountListType. This view registers only
        /// an Id on that type, under FID.
        /// </summary>
        public class PUR_DisCountList : NameNumberMasterIdView
        {
            public PUR_DisCountList(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator PUR_DisCountList(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new PUR_DisCountList(obj);
                }
                return null;
            }
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                get { return (long)IdProperty.GetValue(base.DataEntity); }
            }
            /// <summary>
            /// Adds the Id handle to PUR_DisCountListType on first use of this class, with the true
            /// argument and the FID alias used by the other Id registrations.
            /// </summary>
            static PUR_DisCountList()
            {
                IdProperty = PUR_DisCountListType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute(true)
                    {
                        Alias = "FID"
                    }
                });
            }
        }

        /// <summary>
        /// Registers only an Id on PUR_PriceCategoryType, under FID. The view adds nothing beyond
        /// what NameNumberMasterIdView provides.
        /// </summary>
        public class PUR_PriceCategory : NameNumberMasterIdView
        {
            public PUR_PriceCategory(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator PUR_PriceCategory(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new PUR_PriceCategory(obj);
                }
                return null;
            }
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                get { return (long)IdProperty.GetValue(base.DataEntity); }
            }
            /// <summary>
            /// Runs on first use of PUR_PriceCategory. Id must be assigned here before the getter
            /// above can read it.
            /// </summary>
            static PUR_PriceCategory()
            {
                IdProperty = PUR_PriceCategoryType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute(true)
                    {
                        Alias = "FID"
                    }
                });
            }
        }

        /// <summary>
        /// Follows the same single-Id pattern, but the key column is FSTAFFID rather than FID.
        /// </summary>
        public class Staff : NameNumberMasterIdView
        {
            public Staff(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator Staff(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new Staff(obj);
                }
                return null;
            }
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                get { return (long)IdProperty.GetValue(base.DataEntity); }
            }
            static Staff()
            {
                // The alias FSTAFFID is the one difference from the other single-Id registrations.
                // Changing it would change the column this Id maps to.
                IdProperty = StaffType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[]
                {
                    new SimplePropertyAttribute(true)
                    {
                        Alias = "FSTAFFID"
                    }
                });
            }
        }

        public partial class Supplier : NameNumberMasterIdView
        {
            /// <summary>
            /// A supplier view that adds three child-row collections to the usual Id.
            /// </summary>
            public Supplier(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// Null-preserving conversion; each non-null object gets a new Supplier wrapper and
            /// therefore new, empty collection caches.
            /// </summary>
            public static implicit operator Supplier(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new Supplier(obj);
                }
                return null;
            }

            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                get { return (long)IdProperty.GetValue(base.DataEntity); }
            }

            /// <summary>
            /// The handle for the supplier's business rows. The getter reads it as a
            /// DynamicObjectCollection.
            /// </summary>
            public static readonly DynamicProperty SupplierBusinessListProperty;
            /// <summary>
            /// Caches the wrapper built on first read, so later reads return the same instance.
            /// </summary>
            private DynamicObjectViewCollection<SupplierBusiness> _SupplierBusinessList;
            public DynamicObjectViewCollection<SupplierBusiness> SupplierBusinessList
            {
                get
                {
                    // The first read casts the stored value to DynamicObjectCollection and wraps
                    // it; later reads return the cached wrapper. If the entity's collection object
                    // is later replaced, this view keeps wrapping the one it saw first. A null
                    // slot passes the cast, so the wrapper is then built over null.
                    _SupplierBusinessList = _SupplierBusinessList ?? new DynamicObjectViewCollection<SupplierBusiness>((DynamicObjectCollection)SupplierBusinessListProperty.GetValue(base.DataEntity));
                    return _SupplierBusinessList;
                }
            }

            public static readonly DynamicProperty SupplierFinanceListProperty;
            private DynamicObjectViewCollection<SupplierFinance> _SupplierFinanceList;
            public DynamicObjectViewCollection<SupplierFinance> SupplierFinanceList
            {
                get
                {
                    // Finance rows use the same build-once pattern as SupplierBusinessList,
                    // caching the wrapper in _SupplierFinanceList.
                    _SupplierFinanceList = _SupplierFinanceList ?? new DynamicObjectViewCollection<SupplierFinance>((DynamicObjectCollection)SupplierFinanceListProperty.GetValue(base.DataEntity));
                    return _SupplierFinanceList;
                }
            }

            public static readonly DynamicProperty SupplierLocationListProperty;
            private DynamicObjectViewCollection<SupplierLocation> _SupplierLocationList;
            public DynamicObjectViewCollection<SupplierLocation> SupplierLocationList
            {
                get
                {
                    // Location rows use the same build-once pattern, caching the wrapper in
                    // _SupplierLocationList.
                    _SupplierLocationList = _SupplierLocationList ?? new DynamicObjectViewCollection<SupplierLocation>((DynamicObjectCollection)SupplierLocationListProperty.GetValue(base.DataEntity));
                    return _SupplierLocationList;
                }
            }
        }
    }
}
