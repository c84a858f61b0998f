/*
 * Provides typed, read-only views over Kingdee BOS DynamicObject rows for records a sales return
 * works with: the customer-material mapping, a material's inventory property, purchase, sale and
 * stock settings, the organization, the account book, the discount list and the price list. Each
 * nested class registers its fields once, in a static constructor, against its own ...Type
 * descriptor, and stores the resulting DynamicProperty handles in static fields. The property
 * getters then read those handles from the wrapped DataEntity and cast the result. A reference to
 * another record is registered as a pair: a DbIgnore complex property that holds the referenced
 * object, and a simple long property mapped by Alias to the key column. The implicit conversions
 * from DynamicObject turn null into null, so a lookup result can be assigned straight to a wrapper
 * variable.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using System.Runtime.CompilerServices;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 销售退货单
    /// </summary>
    public partial class SAL_RETURNSTOCK : IdView
    {
        /// <summary>
        /// ORM@客户物料对应表
        /// </summary>
        public class SAL_CUSTMATERIAL : NameNumberView
        {
            /// <summary>
            /// These descriptors are static, so every SAL_CUSTMATERIAL instance shares them; they
            /// carry no row data and serve only as keys for GetValue on each wrapped entity.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty MaterialIdProperty;
            public static readonly DynamicProperty MaterialId_IdProperty;
            /// <summary>
            /// Runs once, before the first use of this class, so the descriptors are set before any
            /// getter below can read them.
            /// </summary>
            static SAL_CUSTMATERIAL()
            {
                // Only the Id registrations in this class set the attribute's constructor flag to
                // true; Alias names the database column that feeds the property.
                IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                {
                    Alias = "FID"
                });
                // DbIgnoreAttribute keeps the complex MaterialId out of the column mapping; the
                // material's key itself comes from MaterialId_Id, registered next against
                // FMATERIALID.
                MaterialIdProperty = SAL_CUSTMATERIALType.RegisterComplexProperty("MaterialId", BD_MATERIALType, false, new DbIgnoreAttribute());
                MaterialId_IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FMATERIALID"
                });
            }

            /// <summary>
            /// Wraps an existing entity; every getter in this class reads from the DataEntity that
            /// the base view exposes.
            /// </summary>
            public SAL_CUSTMATERIAL(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// A null entity gives a null wrapper instead of a wrapper around null. Any other
            /// entity gives a new wrapper on each conversion, so two conversions of one row are two
            /// distinct objects.
            /// </summary>
            public static implicit operator SAL_CUSTMATERIAL(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new SAL_CUSTMATERIAL(obj);
            }

            public long Id
            {
                get
                {
                    // A direct unbox to long: if the stored value is null, this throws
                    // NullReferenceException, and if it is not a boxed long, it throws
                    // InvalidCastException, instead of returning 0.
                    return (long)IdProperty.GetValue(DataEntity);
                }
            }

            public BD_MATERIAL MaterialId
            {
                get
                {
                    // The value is cast to DynamicObject first because a cast straight from object
                    // would be a reference downcast; the intermediate type lets the user-defined
                    // conversion to BD_UNIT, or here BD_MATERIAL, apply.
                    return (BD_MATERIAL)(DynamicObject)MaterialIdProperty.GetValue(DataEntity);
                }
            }

            public long MaterialId_Id
            {
                get
                {
                    // Gives the material key without needing the referenced material object, for
                    // example when only the id is compared or passed on.
                    return (long)MaterialId_IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// 物料库存
        /// </summary>
        public partial class MaterialInvPty : IdView
        {
            /// <summary>
            /// Registers the inventory-property reference as the usual pair, a DbIgnore object plus
            /// the FINVPTYID key column, and then the enable flag.
            /// </summary>
            static MaterialInvPty()
            {
                InvPtyIdProperty = MaterialInvPtyType.RegisterComplexProperty("InvPtyId", BD_InvPtyType, false, new DbIgnoreAttribute());
                InvPtyId_IdProperty = MaterialInvPtyType.RegisterSimpleProperty("InvPtyId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FINVPTYID"
                });
                // The property is typed bool, but the ORM is told that its column FISENABLE is
                // fixed-length text, so turning the stored text into a bool is left to the ORM.
                IsEnableProperty = MaterialInvPtyType.RegisterSimpleProperty("IsEnable", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FISENABLE", 
                    DbType = DbType.StringFixedLength
                });
            }

            public bool IsEnable
            {
                get
                {
                    // Unboxes without a null check, so a row with no value for this flag throws
                    // instead of reading as false.
                    return (bool)IsEnableProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// 物料采购
        /// </summary>
        public class MaterialPurchase : IdView
        {
            /// <summary>
            /// A purchase setting carries only the price unit, as an object and as its
            /// FPURCHASEPRICEUNITID key.
            /// </summary>
            public static readonly DynamicProperty PurchasePriceUnitIdProperty;
            public static readonly DynamicProperty PurchasePriceUnitId_IdProperty;
            static MaterialPurchase()
            {
                // The object side is excluded from column mapping; the key side below is what is
                // loaded from the database.
                PurchasePriceUnitIdProperty = MaterialPurchaseType.RegisterComplexProperty("PurchasePriceUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                PurchasePriceUnitId_IdProperty = MaterialPurchaseType.RegisterSimpleProperty("PurchasePriceUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute
                {
                    Alias = "FPURCHASEPRICEUNITID"
                });
            }

            public MaterialPurchase(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator MaterialPurchase(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new MaterialPurchase(obj);
            }

            public BD_UNIT PurchasePriceUnitId
            {
                get
                {
                    // As elsewhere, the cast goes through DynamicObject so that BD_UNIT's own
                    // conversion is used.
                    return (BD_UNIT)(DynamicObject)PurchasePriceUnitIdProperty.GetValue(DataEntity);
                }
            }

            public long PurchasePriceUnitId_Id
            {
                get
                {
                    return (long)PurchasePriceUnitId_IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// 物料销售
        /// </summary>
        public class MaterialSale : IdView
        {
            /// <summary>
            /// The sale price unit and the sale unit are two separate references with their own
            /// columns, FSALEPRICEUNITID and FSALEUNITID, so they are read independently and need
            /// not match.
            /// </summary>
            public static readonly DynamicProperty SalePriceUnitIdProperty;
            public static readonly DynamicProperty SalePriceUnitId_IdProperty;
            public static readonly DynamicProperty SaleUnitIdProperty;
            public static readonly DynamicProperty SaleUnitId_IdProperty;
            static MaterialSale()
            {
                // Each unit is registered as a pair: the DbIgnore object first, then its long key.
                SalePriceUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SalePriceUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                SalePriceUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSALEPRICEUNITID"
                });
                SaleUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SaleUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                SaleUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SaleUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSALEUNITID"
                });
            }

            public MaterialSale(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator MaterialSale(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new MaterialSale(obj);
            }

            public BD_UNIT SalePriceUnitId
            {
                get
                {
                    return (BD_UNIT)(DynamicObject)SalePriceUnitIdProperty.GetValue(DataEntity);
                }
            }

            public long SalePriceUnitId_Id
            {
                get
                {
                    return (long)SalePriceUnitId_IdProperty.GetValue(DataEntity);
                }
            }

            public BD_UNIT SaleUnitId
            {
                get
                {
                    return (BD_UNIT)(DynamicObject)SaleUnitIdProperty.GetValue(DataEntity);
                }
            }

            public long SaleUnitId_Id
            {
                get
                {
                    // Reads the sale unit's key straight from the column value; an empty value
                    // throws on the unbox, as with the other long getters.
                    return (long)SaleUnitId_IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// 物料库存
        /// </summary>
        public class MaterialStock : IdView
        {
            /// <summary>
            /// Stock settings hold two unit references, auxiliary and storage, each as an object
            /// and key pair, plus an expiry period, its unit, and three flags.
            /// </summary>
            public static readonly DynamicProperty AuxUnitIDProperty;
            public static readonly DynamicProperty AuxUnitID_IdProperty;
            public static readonly DynamicProperty ExpPeriodProperty;
            public static readonly DynamicProperty ExpUnitProperty;
            public static readonly DynamicProperty IsBatchManageProperty;
            public static readonly DynamicProperty IsExpParToFlotProperty;
            public static readonly DynamicProperty IsKFPeriodProperty;
            public static readonly DynamicProperty StoreUnitIDProperty;
            public static readonly DynamicProperty StoreUnitID_IdProperty;
            static MaterialStock()
            {
                AuxUnitIDProperty = MaterialStockType.RegisterComplexProperty("AuxUnitID", BD_UNITType, false, new DbIgnoreAttribute());
                AuxUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FAUXUNITID"
                });
                // ExpPeriod is a number and ExpUnit a string in its own column; nothing in this
                // class combines the two into a duration.
                ExpPeriodProperty = MaterialStockType.RegisterSimpleProperty("ExpPeriod", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FEXPPERIOD"
                });
                ExpUnitProperty = MaterialStockType.RegisterSimpleProperty("ExpUnit", typeof(string), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FEXPUNIT"
                });
                // Like IsEnable, these three bool flags are declared over fixed-length string
                // columns, with the conversion left to the ORM.
                IsBatchManageProperty = MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FISBATCHMANAGE", 
                    DbType = DbType.StringFixedLength
                });
                IsExpParToFlotProperty = MaterialStockType.RegisterSimpleProperty("IsExpParToFlot", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FISEXPPARTOFLOT", 
                    DbType = DbType.StringFixedLength
                });
                IsKFPeriodProperty = MaterialStockType.RegisterSimpleProperty("IsKFPeriod", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FISKFPERIOD", 
                    DbType = DbType.StringFixedLength
                });
                // The storage unit is registered the same way as the auxiliary unit, with its key
                // in FSTOREUNITID.
                StoreUnitIDProperty = MaterialStockType.RegisterComplexProperty("StoreUnitID", BD_UNITType, false, new DbIgnoreAttribute());
                StoreUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("StoreUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FSTOREUNITID"
                });
            }

            public MaterialStock(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator MaterialStock(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new MaterialStock(obj);
            }

            public BD_UNIT AuxUnitID
            {
                get
                {
                    return (BD_UNIT)(DynamicObject)AuxUnitIDProperty.GetValue(DataEntity);
                }
            }

            public long AuxUnitID_Id
            {
                get
                {
                    return (long)AuxUnitID_IdProperty.GetValue(DataEntity);
                }
            }

            public long ExpPeriod
            {
                get
                {
                    // Unboxes to long, so a missing period throws instead of reading as zero.
                    return (long)ExpPeriodProperty.GetValue(DataEntity);
                }
            }

            public string ExpUnit
            {
                get
                {
                    // A reference cast, unlike the long and bool getters: a null column value
                    // comes back as a null string without an exception.
                    return (string)ExpUnitProperty.GetValue(DataEntity);
                }
            }

            public bool IsBatchManage
            {
                get
                {
                    // Like the other flag getters, this expects a boxed bool from the ORM.
                    return (bool)IsBatchManageProperty.GetValue(DataEntity);
                }
            }

            public bool IsExpParToFlot
            {
                get
                {
                    return (bool)IsExpParToFlotProperty.GetValue(DataEntity);
                }
            }

            public bool IsKFPeriod
            {
                get
                {
                    return (bool)IsKFPeriodProperty.GetValue(DataEntity);
                }
            }

            public BD_UNIT StoreUnitID
            {
                get
                {
                    return (BD_UNIT)(DynamicObject)StoreUnitIDProperty.GetValue(DataEntity);
                }
            }

            public long StoreUnitID_Id
            {
                get
                {
                    return (long)StoreUnitID_IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// 组织表
        /// </summary>
        public class Organization : NameNumberView
        {
            /// <summary>
            /// Only the identity is registered here; the name and number views come from the
            /// NameNumberView base.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            static Organization()
            {
                // The key column is aliased FOrgID, not FID as in the other Id registrations in
                // this file.
                IdProperty = OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                {
                    Alias = "FOrgID"
                });
            }

            public Organization(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator Organization(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new Organization(obj);
            }

            public long Id
            {
                get
                {
                    // Unboxing null throws, so this assumes every loaded organization row has an
                    // id.
                    return (long)IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// ORM账套信息表
        /// </summary>
        public class ORMBD_ACCOUN : NameNumberMasterIdView
        {
            /// <summary>
            /// The Id descriptor is registered on ORMBD_ACCOUNType with the attribute flag set to
            /// true, mapped to FID.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            static ORMBD_ACCOUN()
            {
                IdProperty = ORMBD_ACCOUNType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                {
                    Alias = "FID"
                });
            }

            public ORMBD_ACCOUN(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator ORMBD_ACCOUN(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new ORMBD_ACCOUN(obj);
            }

            /// <summary>
            /// Declared with new, so it hides the base class's Id: code typed as ORMBD_ACCOUN uses
            /// this property and its FID descriptor, while code typed as the base view still
            /// reaches the inherited member.
            /// </summary>
            public new long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(DataEntity);
                }
                // This is the only setter in this set of views; it writes the value into the
                // wrapped entity through the same descriptor the getter reads.
                set
                {
                    IdProperty.SetValue(DataEntity, value);
                }
            }

            /// <summary>
            /// Also the only constructor here that takes a form model as well as the entity; both
            /// are passed unchanged to the NameNumberMasterIdView base.
            /// </summary>
            public ORMBD_ACCOUN(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {
            }
        }

        /// <summary>
        /// ORM@明细优惠折扣表
        /// </summary>
        public class SAL_DISCOUNTLIST : NameNumberMasterIdView
        {
            /// <summary>
            /// DiscountObject is text stored in FDISCOUNTOBJECT, and Id is the key, as FID.
            /// </summary>
            public static readonly DynamicProperty DiscountObjectProperty;
            public static readonly DynamicProperty IdProperty;
            static SAL_DISCOUNTLIST()
            {
                DiscountObjectProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("DiscountObject", typeof(string), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FDISCOUNTOBJECT"
                });
                // The key column FID is registered with the attribute flag set to true, as with
                // every Id registration in this file.
                IdProperty = SAL_DISCOUNTLISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                {
                    Alias = "FID"
                });
            }

            public SAL_DISCOUNTLIST(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DISCOUNTLIST(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new SAL_DISCOUNTLIST(obj);
            }

            public string DiscountObject
            {
                get
                {
                    // A string cast, so an empty column value yields null rather than an
                    // exception.
                    return (string)DiscountObjectProperty.GetValue(DataEntity);
                }
            }

            public long Id
            {
                get
                {
                    // Returns the discount list's key, unboxed from the stored value.
                    return (long)IdProperty.GetValue(DataEntity);
                }
            }
        }

        /// <summary>
        /// ORM@专用价目表
        /// </summary>
        public class SAL_PRICELIST : NameNumberMasterIdView
        {
            /// <summary>
            /// A price list exposes its key, whether its prices include tax, and the object it
            /// prices.
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty IsIncludedTaxProperty;
            public static readonly DynamicProperty PriceObjectProperty;
            static SAL_PRICELIST()
            {
                IdProperty = SAL_PRICELISTType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true)
                {
                    Alias = "FID"
                });
                // Tax inclusion is a bool over a fixed-length string column, FISINCLUDEDTAX,
                // handled the same way as the other flags.
                IsIncludedTaxProperty = SAL_PRICELISTType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FISINCLUDEDTAX", 
                    DbType = DbType.StringFixedLength
                });
                // PriceObject is held as raw text from FPRICEOBJECT; this class does not interpret
                // its value.
                PriceObjectProperty = SAL_PRICELISTType.RegisterSimpleProperty("PriceObject", typeof(string), null, false, new SimplePropertyAttribute()
                {
                    Alias = "FPRICEOBJECT"
                });
            }

            public SAL_PRICELIST(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_PRICELIST(DynamicObject obj)
            {
                if (obj == null)
                {
                    return null;
                }

                return new SAL_PRICELIST(obj);
            }

            public long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(DataEntity);
                }
            }

            public bool IsIncludedTax
            {
                get
                {
                    // Unboxes the flag directly, so a price list row without a value for it throws
                    // here.
                    return (bool)IsIncludedTaxProperty.GetValue(DataEntity);
                }
            }

            public string PriceObject
            {
                get
                {
                    // Returns the stored text as is, or null when the column value is null.
                    return (string)PriceObjectProperty.GetValue(DataEntity);
                }
            }
        }
    }
}
