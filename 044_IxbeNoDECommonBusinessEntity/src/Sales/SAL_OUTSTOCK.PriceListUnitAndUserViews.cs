/*
 * Wraps Kingdee ORM DynamicObject records for the sales out-stock bill in typed, read-only views:
 * the finance sub-entity, price list, supplier, unit with its conversion-rate rows, user, operator
 * group and salesman. Each nested class's static constructor registers its fields on a dynamic
 * entity type. Each registration binds a property name and CLR type to a database column alias and
 * keeps the returned DynamicProperty in a static field. Instance getters then read through those
 * fields from the wrapped DataEntity. C# runs a class's static constructor before its first use,
 * so the fields are set before any getter needs them. Implicit conversions let callers assign a
 * DynamicObject straight to a view, and null stays null.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;


namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_OUTSTOCK : IdView
    {
        public partial class SAL_OUTSTOCKFIN : IdView
        {
            /// <summary>
            /// Registers the finance fields on SAL_OUTSTOCKFINType once per application domain.
            /// Amounts come in pairs: the bill value and an _LC counterpart, each with its own
            /// column. Each reference field is registered twice: once as a complex property of the
            /// referenced type, marked DbIgnore so it gets no column of its own, and once as a long
            /// _Id property bound to the foreign-key column, such as FPRICELISTID.
            /// </summary>
            static SAL_OUTSTOCKFIN()
            {
                // The property is registered under the name BilCostlAmount exactly as written, so
                // lookups by name must use that spelling, while the column alias is
                // FBILLCOSTAMOUNT.
                BilCostlAmountProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BilCostlAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLCOSTAMOUNT" });
                BillAllAmountProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLALLAMOUNT" });
                BillAllAmount_LCProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLALLAMOUNT_LC" });
                BillAmountProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLAMOUNT" });
                BillAmount_LCProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLAMOUNT_LC" });
                BillCostAmount_LCProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillCostAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLCOSTAMOUNT_LC" });
                BillTaxAmountProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLTAXAMOUNT" });
                BillTaxAmount_LCProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FBILLTAXAMOUNT_LC" });
                // Links to the outer class's SAL_DISCOUNTLISTType; the key itself is stored
                // through DiscountListId_Id on the next line.
                DiscountListIdProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("DiscountListId", SAL_OUTSTOCK.SAL_DISCOUNTLISTType, false, new DbIgnoreAttribute());
                DiscountListId_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FDISCOUNTLISTID" });
                ExchangeRateProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias = @"FEXCHANGERATE" });
                ExchangeTypeIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("ExchangeTypeID", SAL_OUTSTOCK.BD_RATETYPEType, false, new DbIgnoreAttribute());
                ExchangeTypeID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("ExchangeTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FEXCHANGETYPEID" });
                // Exposed as bool, but the DbType tells the ORM that the FISINCLUDEDTAX column is
                // a fixed-length string.
                IsIncludedTaxProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute() { Alias = @"FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength });
                // LocalCurrID and SettleCurrID below both reference BD_CURRENCYType but keep
                // separate key columns, so the two currencies can differ.
                LocalCurrIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("LocalCurrID", SAL_OUTSTOCK.BD_CURRENCYType, false, new DbIgnoreAttribute());
                LocalCurrID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("LocalCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FLOCALCURRID" });
                PriceListIdProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("PriceListId", SAL_OUTSTOCK.SAL_PRICELISTType, false, new DbIgnoreAttribute());
                PriceListId_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FPRICELISTID" });
                ReceiptConditionIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("ReceiptConditionID", SAL_OUTSTOCK.ConditionType, false, new DbIgnoreAttribute());
                ReceiptConditionID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("ReceiptConditionID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FRECEIPTCONDITIONID" });
                // ReceiptOrgID and SettleOrgID share OrganizationType but are stored in
                // FRECEIPTORGID and FSETTLEORGID respectively.
                ReceiptOrgIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("ReceiptOrgID", SAL_OUTSTOCK.OrganizationType, false, new DbIgnoreAttribute());
                ReceiptOrgID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("ReceiptOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FRECEIPTORGID" });
                SettleCurrIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleCurrID", SAL_OUTSTOCK.BD_CURRENCYType, false, new DbIgnoreAttribute());
                SettleCurrID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleCurrID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FSETTLECURRID" });
                SettleOrgIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleOrgID", SAL_OUTSTOCK.OrganizationType, false, new DbIgnoreAttribute());
                SettleOrgID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleOrgID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FSETTLEORGID" });
                SettleTypeIDProperty = SAL_OUTSTOCKFINType.RegisterComplexProperty("SettleTypeID", SAL_OUTSTOCK.BD_SETTLETYPEType, false, new DbIgnoreAttribute());
                SettleTypeID_IdProperty = SAL_OUTSTOCKFINType.RegisterSimpleProperty("SettleTypeID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FSETTLETYPEID" });
            }
        }
        /// <summary>
        /// Read-only view of a price-list record, exposing its key, whether its prices include tax,
        /// and its price-object code.
        /// </summary>
        public class SAL_PRICELIST : NameNumberMasterIdView
        {
            public SAL_PRICELIST(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Lets a DynamicObject, such as the value behind PriceListIdProperty, be assigned
            /// directly to this view; a null object yields null rather than a wrapper around
            /// nothing.
            /// </summary>
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.SAL_PRICELIST(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.SAL_PRICELIST(obj) : null;
            }
            /// <summary>
            /// Reads through the static IdProperty, which the static constructor below assigns
            /// before this getter can first run.
            /// </summary>
            public long Id { get { return (long)IdProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty IdProperty;
            static SAL_PRICELIST()
            {
                // The true argument to SimplePropertyAttribute appears only on Id registrations in
                // this file; FID is this record's key column.
                IdProperty = SAL_PRICELISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = @"FID" });
                // Uses the same alias and string column type as the finance field, but it is
                // registered on SAL_PRICELISTType, so it is a separate DynamicProperty.
                IsIncludedTaxProperty = SAL_PRICELISTType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute() { Alias = @"FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength });
                PriceObjectProperty = SAL_PRICELISTType.RegisterSimpleProperty("PriceObject", typeof(string), null, false, new SimplePropertyAttribute() { Alias = @"FPRICEOBJECT" });
            }
            /// <summary>
            /// Unboxes the stored value as bool, matching the type given at registration.
            /// </summary>
            public bool IsIncludedTax { get { return (bool)IsIncludedTaxProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty IsIncludedTaxProperty;
            public string PriceObject { get { return (string)PriceObjectProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty PriceObjectProperty;
        }
        /// <summary>
        /// Supplier view that adds only the key; any other members come from the
        /// NameNumberMasterIdView base.
        /// </summary>
        public class Supplier : NameNumberMasterIdView
        {
            public Supplier(DynamicObject obj) : base(obj) { }
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.Supplier(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.Supplier(obj) : null;
            }
            public long Id { get { return (long)IdProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty IdProperty;
            static Supplier()
            {
                // The key maps to the column alias FSupplierId, written in mixed case, unlike the
                // upper-case aliases elsewhere in this file.
                IdProperty = SupplierType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = @"FSupplierId" });
            }
        }
        /// <summary>
        /// Unit view exposing its key, its precision and its child conversion-rate rows.
        /// </summary>
        public class UNIT : NameNumberMasterIdView
        {
            public UNIT(DynamicObject obj) : base(obj) { }
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNIT(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNIT(obj) : null;
            }
            public long Id { get { return (long)IdProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty IdProperty;
            /// <summary>
            /// Precision is registered as long from FPRECISION, so the getter unboxes a long.
            /// </summary>
            public long Precision { get { return (long)PrecisionProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty PrecisionProperty;
            /// <summary>
            /// Builds the typed wrapper collection on first access and caches it in
            /// _UNITCONVERTRATEList. Later reads on the same view return that wrapper instead of
            /// re-wrapping the underlying DynamicObjectCollection.
            /// </summary>
            public DynamicObjectViewCollection<IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATE> UNITCONVERTRATEList { get { return _UNITCONVERTRATEList = _UNITCONVERTRATEList ?? new DynamicObjectViewCollection<IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATE>((DynamicObjectCollection)UNITCONVERTRATEListProperty.GetValue(this.DataEntity)); } }
            private DynamicObjectViewCollection<IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATE> _UNITCONVERTRATEList;
            public static readonly DynamicProperty UNITCONVERTRATEListProperty;
            static UNIT()
            {
                IdProperty = UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = @"FUNITID" });
                PrecisionProperty = UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false, new SimplePropertyAttribute() { Alias = @"FPRECISION" });
                // Registers the child rows under the name UNITCONVERTRATE, not
                // UNITCONVERTRATEList; the getter above casts this property's value to
                // DynamicObjectCollection.
                UNITCONVERTRATEListProperty = UNITType.RegisterCollectionProperty("UNITCONVERTRATE", IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATEType, null);
            }
        }
        /// <summary>
        /// One conversion-rate row of a unit; it exposes only the convert-type string from
        /// FCONVERTTYPE.
        /// </summary>
        public class UNITCONVERTRATE : IdView
        {
            public UNITCONVERTRATE(DynamicObject obj) : base(obj) { }
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATE(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.UNITCONVERTRATE(obj) : null;
            }
            public string ConvertType { get { return (string)ConvertTypeProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty ConvertTypeProperty;
            static UNITCONVERTRATE()
            {
                ConvertTypeProperty = UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false, new SimplePropertyAttribute() { Alias = @"FCONVERTTYPE" });
            }
        }
        /// <summary>
        /// User view exposing only the name; it derives from IdView rather than a name-and-number
        /// base.
        /// </summary>
        public class User : IdView
        {
            public User(DynamicObject obj) : base(obj) { }
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.User(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.User(obj) : null;
            }
            /// <summary>
            /// A null stored value comes back as null, because a cast to string accepts null.
            /// </summary>
            public string Name { get { return (string)NameProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty NameProperty;
            static User()
            {
                NameProperty = UserType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute() { Alias = @"FNAME" });
            }
        }
        /// <summary>
        /// Operator-group view whose Id is read from the FEntryId column.
        /// </summary>
        public class V_BD_OPERATORGROUP : NameNumberView
        {
            public V_BD_OPERATORGROUP(DynamicObject obj) : base(obj) { }
            public static implicit operator IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.V_BD_OPERATORGROUP(DynamicObject obj)
            {
                return obj != null ? new IxbeNo.DE.Common.BusinessEntity.Sales.SAL_OUTSTOCK.V_BD_OPERATORGROUP(obj) : null;
            }
            public long Id { get { return (long)IdProperty.GetValue(this.DataEntity); } }
            public static readonly DynamicProperty IdProperty;
            static V_BD_OPERATORGROUP()
            {
                IdProperty = V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = @"FEntryId" });
            }
        }
        public partial class V_BD_SALESMAN : NameNumberView
        {
            /// <summary>
            /// Passes the record to the NameNumberView base, like the other views in this file.
            /// </summary>
            public V_BD_SALESMAN(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// Holds the salesman key's DynamicProperty; because it is static readonly, only a
            /// static constructor or field initializer of this class can assign it.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
        }
    }
}
