/*
 * Provides typed, read-only views over the material data nested under a sale order. Each class
 * wraps one DynamicObject, exposed through the base view as DataEntity, and reads its values
 * through DynamicProperty descriptors registered on a shared dynamic type when the class is first
 * initialised. MATERIAL is the root view: its list getters wrap the row collections of base,
 * purchase, sale, stock and plan-entry data in typed views. Reference fields come in pairs: an
 * object-valued complex property and a scalar _Id property carrying the column alias. No setters
 * exist, so changes must go through the underlying DynamicObject.
 */
using System;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SaleOrder : IdView
    {
        public partial class Item : NameNumberMasterIdView
        {
            /// <summary>
            /// Registers Id on ItemType once, before any Item is created or any of its static
            /// members is read, and aliases it to FItemID. The attribute is built with true, as for
            /// MATERIAL's Id.
            /// </summary>
            static Item()
            {
                IdProperty = ItemType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FItemID" });
            }
        }
        /// <summary>
        /// Root material view; its statics register every property on MATERIALType in textual order
        /// when the class is initialised, and each instance only reads through them.
        /// </summary>
        public class MATERIAL : NameNumberMasterIdView
        {
            /// <summary>
            /// Static initializers run once per type, so the collection property is registered a
            /// single time however many views are created.
            /// </summary>
            public static readonly DynamicProperty BD_MaterialPlanEntryListProperty = MATERIALType.RegisterCollectionProperty("BD_MaterialPlanEntry", BD_MaterialPlanEntryType);
            public static readonly DynamicProperty IdProperty = MATERIALType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FMATERIALID" });
            public static readonly DynamicProperty MaterialBaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialBase", MaterialBaseType);
            public static readonly DynamicProperty MaterialPurchaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialPurchase", MaterialPurchaseType);
            public static readonly DynamicProperty MaterialSaleListProperty = MATERIALType.RegisterCollectionProperty("MaterialSale", MaterialSaleType);
            public static readonly DynamicProperty MaterialStockListProperty = MATERIALType.RegisterCollectionProperty("MaterialStock", MaterialStockType);
            public static readonly DynamicProperty SpecificationProperty = MATERIALType.RegisterSimpleProperty("Specification", typeof(LocaleValue), null, false, new SimplePropertyAttribute() { Alias = "FSPECIFICATION" }, new DbIgnoreAttribute());
            /// <summary>
            /// Keeps the wrapped object; every getter below reads from it on each call, so values
            /// are never copied into the view.
            /// </summary>
            public MATERIAL(DynamicObject obj) : base(obj) { }
            /// <summary>
            /// A null object converts to null, not to a wrapper around null. Every conversion
            /// builds a new view, so two conversions of one object give distinct wrappers with
            /// separate list caches.
            /// </summary>
            public static implicit operator MATERIAL(DynamicObject obj) { return obj == null ? null : new MATERIAL(obj); }
            /// <summary>
            /// Wraps the collection on first access and returns that same wrapper afterwards. The
            /// cache is tied to the collection instance present at first access, so replacing the
            /// property's value later is not seen. A value that is not a DynamicObjectCollection
            /// throws InvalidCastException.
            /// </summary>
            public DynamicObjectViewCollection<BD_MaterialPlanEntry> BD_MaterialPlanEntryList { get { _BD_MaterialPlanEntryList = _BD_MaterialPlanEntryList ?? new DynamicObjectViewCollection<BD_MaterialPlanEntry>((DynamicObjectCollection)BD_MaterialPlanEntryListProperty.GetValue(DataEntity)); return _BD_MaterialPlanEntryList; } }
            private DynamicObjectViewCollection<BD_MaterialPlanEntry> _BD_MaterialPlanEntryList;
            /// <summary>
            /// Unboxing to Int64 throws NullReferenceException if the stored value is null, and
            /// InvalidCastException if it is boxed as another numeric type.
            /// </summary>
            public Int64 Id { get { return (Int64)IdProperty.GetValue(DataEntity); } }
            public DynamicObjectViewCollection<MaterialBase> MaterialBaseList { get { _MaterialBaseList = _MaterialBaseList ?? new DynamicObjectViewCollection<MaterialBase>((DynamicObjectCollection)MaterialBaseListProperty.GetValue(DataEntity)); return _MaterialBaseList; } }
            private DynamicObjectViewCollection<MaterialBase> _MaterialBaseList;
            public DynamicObjectViewCollection<MaterialPurchase> MaterialPurchaseList { get { _MaterialPurchaseList = _MaterialPurchaseList ?? new DynamicObjectViewCollection<MaterialPurchase>((DynamicObjectCollection)MaterialPurchaseListProperty.GetValue(DataEntity)); return _MaterialPurchaseList; } }
            private DynamicObjectViewCollection<MaterialPurchase> _MaterialPurchaseList;
            public DynamicObjectViewCollection<MaterialSale> MaterialSaleList { get { _MaterialSaleList = _MaterialSaleList ?? new DynamicObjectViewCollection<MaterialSale>((DynamicObjectCollection)MaterialSaleListProperty.GetValue(DataEntity)); return _MaterialSaleList; } }
            private DynamicObjectViewCollection<MaterialSale> _MaterialSaleList;
            public DynamicObjectViewCollection<MaterialStock> MaterialStockList { get { _MaterialStockList = _MaterialStockList ?? new DynamicObjectViewCollection<MaterialStock>((DynamicObjectCollection)MaterialStockListProperty.GetValue(DataEntity)); return _MaterialStockList; } }
            private DynamicObjectViewCollection<MaterialStock> _MaterialStockList;
            /// <summary>
            /// Marked with DbIgnoreAttribute, unlike Id. A null value passes through the reference
            /// cast as null.
            /// </summary>
            public LocaleValue Specification { get { return (LocaleValue)SpecificationProperty.GetValue(DataEntity); } }
        }
        /// <summary>
        /// One row of the material's base data: base unit, category and a production flag.
        /// </summary>
        public class MaterialBase : IdView
        {
            /// <summary>
            /// The complex property holds the unit object and is marked DbIgnore. Its scalar
            /// partner below holds the key aliased to FBASEUNITID.
            /// </summary>
            public static readonly DynamicProperty BaseUnitIdProperty = MaterialBaseType.RegisterComplexProperty("BaseUnitId", BD_UNITType, new DbIgnoreAttribute());
            public static readonly DynamicProperty BaseUnitId_IdProperty = MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FBASEUNITID" });
            /// <summary>
            /// Same pairing as the base unit, with the category object and its FCATEGORYID key.
            /// </summary>
            public static readonly DynamicProperty CategoryIDProperty = MaterialBaseType.RegisterComplexProperty("CategoryID", BD_MATERIALCATEGORYType, new DbIgnoreAttribute());
            public static readonly DynamicProperty CategoryID_IdProperty = MaterialBaseType.RegisterSimpleProperty("CategoryID_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FCATEGORYID" });
            /// <summary>
            /// Declares a Boolean property with a fixed-length string DbType.
            /// </summary>
            public static readonly DynamicProperty IsProduceProperty = MaterialBaseType.RegisterSimpleProperty("IsProduce", typeof(Boolean), null, false, new SimplePropertyAttribute() { Alias = "FISPRODUCE", DbType = System.Data.DbType.StringFixedLength });
            public MaterialBase(DynamicObject obj): base(obj) { }
            public static implicit operator MaterialBase(DynamicObject obj) { return obj == null ? null : new MaterialBase(obj); }
            /// <summary>
            /// The inner cast to DynamicObject is needed because C# does not apply user-defined
            /// conversions from object. The outer cast then converts that DynamicObject to the
            /// BD_UNIT view.
            /// </summary>
            public BD_UNIT BaseUnitId { get { return (BD_UNIT)(DynamicObject)BaseUnitIdProperty.GetValue(DataEntity); } }
            public Int64 BaseUnitId_Id { get { return (Int64)BaseUnitId_IdProperty.GetValue(DataEntity); } }
            public BD_MATERIALCATEGORY CategoryID { get { return (BD_MATERIALCATEGORY)(DynamicObject)CategoryIDProperty.GetValue(DataEntity); } }
            public Int64 CategoryID_Id { get { return (Int64)CategoryID_IdProperty.GetValue(DataEntity); } }
            /// <summary>
            /// Unboxing throws NullReferenceException if no value is stored.
            /// </summary>
            public Boolean IsProduce { get { return (Boolean)IsProduceProperty.GetValue(DataEntity); } }
        }
        /// <summary>
        /// One row of purchase data, holding the purchase price unit as an object and as its
        /// FPURCHASEPRICEUNITID key.
        /// </summary>
        public class MaterialPurchase : IdView
        {
            public static readonly DynamicProperty PurchasePriceUnitIdProperty = MaterialPurchaseType.RegisterComplexProperty("PurchasePriceUnitId", BD_UNITType, new DbIgnoreAttribute());
            public static readonly DynamicProperty PurchasePriceUnitId_IdProperty = MaterialPurchaseType.RegisterSimpleProperty("PurchasePriceUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FPURCHASEPRICEUNITID" });
            public MaterialPurchase(DynamicObject obj): base(obj) { }
            public static implicit operator MaterialPurchase(DynamicObject obj) { return obj == null ? null : new MaterialPurchase(obj); }
            public BD_UNIT PurchasePriceUnitId { get { return (BD_UNIT)(DynamicObject)PurchasePriceUnitIdProperty.GetValue(DataEntity); } }
            public Int64 PurchasePriceUnitId_Id { get { return (Int64)PurchasePriceUnitId_IdProperty.GetValue(DataEntity); } }
        }
        /// <summary>
        /// One row of sale data: upper and lower out-stock limits, plus the sale unit and sale
        /// price unit, each as an object and a key.
        /// </summary>
        public class MaterialSale : IdView
        {
            /// <summary>
            /// The H and L limits are read independently. Nothing here checks that one is above the
            /// other.
            /// </summary>
            public static readonly DynamicProperty OutStockLmtHProperty = MaterialSaleType.RegisterSimpleProperty("OutStockLmtH", typeof(Decimal), null, false, new SimplePropertyAttribute() { Alias = "FOUTSTOCKLMTH" });
            public static readonly DynamicProperty OutStockLmtLProperty = MaterialSaleType.RegisterSimpleProperty("OutStockLmtL", typeof(Decimal), null, false, new SimplePropertyAttribute() { Alias = "FOUTSTOCKLMTL" });
            public static readonly DynamicProperty SalePriceUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SalePriceUnitId", BD_UNITType, new DbIgnoreAttribute());
            public static readonly DynamicProperty SalePriceUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FSALEPRICEUNITID" });
            /// <summary>
            /// Sale unit and sale price unit are separate properties, so the two may refer to
            /// different units.
            /// </summary>
            public static readonly DynamicProperty SaleUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SaleUnitId", BD_UNITType, new DbIgnoreAttribute());
            public static readonly DynamicProperty SaleUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SaleUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FSALEUNITID" });
            public MaterialSale(DynamicObject obj): base(obj) { }
            public static implicit operator MaterialSale(DynamicObject obj) { return obj == null ? null : new MaterialSale(obj); }
            /// <summary>
            /// Unboxed as Decimal, so a stored value of another numeric type throws
            /// InvalidCastException rather than converting.
            /// </summary>
            public Decimal OutStockLmtH { get { return (Decimal)OutStockLmtHProperty.GetValue(DataEntity); } }
            public Decimal OutStockLmtL { get { return (Decimal)OutStockLmtLProperty.GetValue(DataEntity); } }
            public BD_UNIT SalePriceUnitId { get { return (BD_UNIT)(DynamicObject)SalePriceUnitIdProperty.GetValue(DataEntity); } }
            public Int64 SalePriceUnitId_Id { get { return (Int64)SalePriceUnitId_IdProperty.GetValue(DataEntity); } }
            public BD_UNIT SaleUnitId { get { return (BD_UNIT)(DynamicObject)SaleUnitIdProperty.GetValue(DataEntity); } }
            public Int64 SaleUnitId_Id { get { return (Int64)SaleUnitId_IdProperty.GetValue(DataEntity); } }
        }
        public partial class MaterialStock : IdView
        {
            /// <summary>
            /// These readonly statics have no initializers here. They can be set only during
            /// MaterialStock's type initialization, and a getter whose descriptor is still null
            /// throws NullReferenceException.
            /// </summary>
            public static readonly DynamicProperty AuxUnitIDProperty;
            public static readonly DynamicProperty AuxUnitID_IdProperty;
            public static readonly DynamicProperty ExpPeriodProperty;
            public static readonly DynamicProperty ExpUnitProperty;
            public static readonly DynamicProperty IsBatchManageProperty;
            public static readonly DynamicProperty IsExpParToFlotProperty;
            public static readonly DynamicProperty IsKFPeriodProperty;
            public static readonly DynamicProperty OnlineLifeProperty;
            public static readonly DynamicProperty StockIdProperty;
            public static readonly DynamicProperty StockId_IdProperty;
            public static readonly DynamicProperty StoreUnitIDProperty;
            public static readonly DynamicProperty StoreUnitID_IdProperty;
            /// <summary>
            /// Like the other row views, it holds the wrapped object and reads every value from it
            /// on each call.
            /// </summary>
            public MaterialStock(DynamicObject obj): base(obj) { }
            public static implicit operator MaterialStock(DynamicObject obj) { return obj == null ? null : new MaterialStock(obj); }
            /// <summary>
            /// Auxiliary and storage units follow the object-plus-key pattern used elsewhere in
            /// this file.
            /// </summary>
            public BD_UNIT AuxUnitID { get { return (BD_UNIT)(DynamicObject)AuxUnitIDProperty.GetValue(DataEntity); } }
            public Int64 AuxUnitID_Id { get { return (Int64)AuxUnitID_IdProperty.GetValue(DataEntity); } }
            /// <summary>
            /// ExpPeriod is a bare count. Its unit is the separate ExpUnit string, which this view
            /// does not interpret or combine with it.
            /// </summary>
            public Int64 ExpPeriod { get { return (Int64)ExpPeriodProperty.GetValue(DataEntity); } }
            public String ExpUnit { get { return (String)ExpUnitProperty.GetValue(DataEntity); } }
            /// <summary>
            /// The three flags are unboxed separately, and none of them is checked against
            /// ExpPeriod or OnlineLife.
            /// </summary>
            public Boolean IsBatchManage { get { return (Boolean)IsBatchManageProperty.GetValue(DataEntity); } }
            public Boolean IsExpParToFlot { get { return (Boolean)IsExpParToFlotProperty.GetValue(DataEntity); } }
            public Boolean IsKFPeriod { get { return (Boolean)IsKFPeriodProperty.GetValue(DataEntity); } }
            public Int64 OnlineLife { get { return (Int64)OnlineLifeProperty.GetValue(DataEntity); } }
            /// <summary>
            /// Casts through DynamicObject to BD_STOCK, the stock counterpart of the unit getters,
            /// paired with the StockId_Id key below.
            /// </summary>
            public BD_STOCK StockId { get { return (BD_STOCK)(DynamicObject)StockIdProperty.GetValue(DataEntity); } }
            public Int64 StockId_Id { get { return (Int64)StockId_IdProperty.GetValue(DataEntity); } }
            public BD_UNIT StoreUnitID { get { return (BD_UNIT)(DynamicObject)StoreUnitIDProperty.GetValue(DataEntity); } }
            public Int64 StoreUnitID_Id { get { return (Int64)StoreUnitID_IdProperty.GetValue(DataEntity); } }
        }
    }
}
