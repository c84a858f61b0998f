/*
 * Provides typed, read-only views over the purchase order's dynamic data for entry link rows,
 * materials, material categories and the material's base, purchase, sale and stock records. Each
 * view wraps a DynamicObject given to its constructor and reads fields through static
 * DynamicProperty descriptors. Static constructors register these descriptors on the matching
 * POOrder dynamic type, and C# runs them before a class is first constructed or its statics are
 * read, so registration finishes before any getter calls GetValue. References to other records
 * come in pairs: a complex property marked DbIgnore plus a long "_Id" property mapped to a column
 * alias.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    public partial class POOrder : IdView
    {
		public partial class FPOOrderEntry_Link : IdView
		{

        #region METADATA

        /// <summary>
        /// Registers the link row's fields on FPOOrderEntry_LinkType when this class is first used.
        /// There are twelve registrations, all typed string with no default and no extra flags.
        /// </summary>
        static FPOOrderEntry_Link()
        {
            // The first nine names (FLink*, FLnk1*, FLnk*) are registered with an alias identical
            // to the property name.
            FLinkAmountProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLinkAmount", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLinkAmount" } });

            FLinkSStateProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLinkSState", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLinkSState" } });

            FLinkTrackerIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLinkTrackerId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLinkTrackerId" } });

            FLnk1AmountProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnk1Amount", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnk1Amount" } });

            FLnk1SStateProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnk1SState", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnk1SState" } });

            FLnk1TrackerIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnk1TrackerId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnk1TrackerId" } });

            FLnkAmountProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnkAmount" } });

            FLnkSStateProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnkSState" } });

            FLnkTrackerIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FLnkTrackerId" } });

            // The last three differ from the rest: the property names have no leading F, but their
            // aliases do, so "SBillId" maps to FSBillId, "SId" to FSId and "STableId" to
            // FSTableId. Code reading these by name must use the unprefixed form.
            SBillIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("SBillId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FSBillId" } });

            SIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("SId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FSId" } });

            STableIdProperty = POOrder.FPOOrderEntry_LinkType.RegisterSimpleProperty("STableId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias ="FSTableId" } });
        }

		#endregion

		}

		/// <summary>
		/// Material view that exposes the material id, a localized specification and four child
		/// collections registered on MATERIALType.
		/// </summary>
		public class MATERIAL : NameNumberMasterIdView
		{
			public MATERIAL(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        /// <summary>
	        /// Maps a null DynamicObject to null instead of a view around null, so a missing
	        /// reference reads as null through this conversion.
	        /// </summary>
	        public static implicit operator MATERIAL(DynamicObject obj)
	        {
	            return obj == null ? null : new MATERIAL(obj);
	        }
	        #endregion

        #region METADATA

        /// <summary>
        /// Registered with SimplePropertyAttribute(true), unlike the plain field registrations in
        /// this file; MATERIALCATEGORY's Id is registered the same way.
        /// </summary>
        public static readonly DynamicProperty IdProperty;

        public static readonly DynamicProperty MaterialBaseListProperty;

        /// <summary>
        /// Cache for the wrapper returned by MaterialBaseList; it stays null until that property is
        /// first read. The three fields below do the same for their lists.
        /// </summary>
        private DynamicObjectViewCollection<POOrder.MaterialBase> _MaterialBaseList;

        public static readonly DynamicProperty MaterialPurchaseListProperty;

        private DynamicObjectViewCollection<POOrder.MaterialPurchase> _MaterialPurchaseList;

        public static readonly DynamicProperty MaterialSaleListProperty;

        private DynamicObjectViewCollection<POOrder.MaterialSale> _MaterialSaleList;

        public static readonly DynamicProperty MaterialStockListProperty;

        private DynamicObjectViewCollection<POOrder.MaterialStock> _MaterialStockList;

        public static readonly DynamicProperty SpecificationProperty;

        /// <summary>
        /// Runs once per AppDomain before MATERIAL is first used. It registers one simple id, four
        /// collections and the specification on MATERIALType.
        /// </summary>
        static MATERIAL()
        {
            IdProperty = POOrder.MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FMATERIALID" } });

            // Each collection is tied to the dynamic type of its item view, so MaterialBase rows
            // are shaped by MaterialBaseType and read through the MaterialBase view. The empty
            // attribute array means no alias or DbIgnore is set here.
            MaterialBaseListProperty = POOrder.MATERIALType.RegisterCollectionProperty("MaterialBase", POOrder.MaterialBaseType, (Type)null, new object[0]);

            MaterialPurchaseListProperty = POOrder.MATERIALType.RegisterCollectionProperty("MaterialPurchase", POOrder.MaterialPurchaseType, (Type)null, new object[0]);

            MaterialSaleListProperty = POOrder.MATERIALType.RegisterCollectionProperty("MaterialSale", POOrder.MaterialSaleType, (Type)null, new object[0]);

            MaterialStockListProperty = POOrder.MATERIALType.RegisterCollectionProperty("MaterialStock", POOrder.MaterialStockType, (Type)null, new object[0]);

            // Specification is typed LocaleValue and carries both an alias and a
            // DbIgnoreAttribute, the only simple property in this file registered with both.
            SpecificationProperty = POOrder.MATERIALType.RegisterSimpleProperty("Specification", typeof(LocaleValue), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSPECIFICATION" }, new DbIgnoreAttribute() });
        }

		#endregion

        #region Properties

        /// <summary>
        /// Unboxes the stored value directly. A null value throws NullReferenceException and a
        /// boxed value of another type, such as an int, throws InvalidCastException, because
        /// unboxing needs an exact long.
        /// </summary>
        public long Id { get {return (Int64)IdProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Builds the wrapper on the first read and stores it with ??=-style assignment, so later
        /// reads return the same wrapper. It keeps pointing at the DynamicObjectCollection obtained
        /// on that first read. The three list properties below follow the same pattern.
        /// </summary>
        public DynamicObjectViewCollection<POOrder.MaterialBase> MaterialBaseList {get { return _MaterialBaseList = _MaterialBaseList ?? new DynamicObjectViewCollection<POOrder.MaterialBase>((DynamicObjectCollection) MaterialBaseListProperty.GetValue(this.DataEntity));}}

        public DynamicObjectViewCollection<POOrder.MaterialPurchase> MaterialPurchaseList {get { return _MaterialPurchaseList = _MaterialPurchaseList ?? new DynamicObjectViewCollection<POOrder.MaterialPurchase>((DynamicObjectCollection) MaterialPurchaseListProperty.GetValue(this.DataEntity));}}

        public DynamicObjectViewCollection<POOrder.MaterialSale> MaterialSaleList {get { return _MaterialSaleList = _MaterialSaleList ?? new DynamicObjectViewCollection<POOrder.MaterialSale>((DynamicObjectCollection) MaterialSaleListProperty.GetValue(this.DataEntity));}}

        public DynamicObjectViewCollection<POOrder.MaterialStock> MaterialStockList {get { return _MaterialStockList = _MaterialStockList ?? new DynamicObjectViewCollection<POOrder.MaterialStock>((DynamicObjectCollection) MaterialStockListProperty.GetValue(this.DataEntity));}}

        /// <summary>
        /// Returns the LocaleValue as stored, or null if the entity holds none; the reference cast
        /// does not throw on null.
        /// </summary>
        public LocaleValue Specification { get {return (LocaleValue)SpecificationProperty.GetValue(this.DataEntity);}}

		#endregion

		}

		/// <summary>
		/// View of a material's base record, holding its base unit and category as reference and id
		/// pairs.
		/// </summary>
		public class MaterialBase : IdView
		{
			public MaterialBase(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        public static implicit operator MaterialBase(DynamicObject obj)
	        {
	            return obj == null ? null : new MaterialBase(obj);
	        }
	        #endregion

        #region METADATA

        public static readonly DynamicProperty BaseUnitIdProperty;

        public static readonly DynamicProperty BaseUnitId_IdProperty;

        public static readonly DynamicProperty CategoryIDProperty;

        public static readonly DynamicProperty CategoryID_IdProperty;

        /// <summary>
        /// Registers two reference pairs on MaterialBaseType. Each complex property is DbIgnore and
        /// typed by the referenced dynamic type, while its partner long carries the column alias.
        /// </summary>
        static MaterialBase()
        {
            // The base unit reference is shaped by UNITType; only its id, BaseUnitId_Id below, is
            // mapped to a column.
            BaseUnitIdProperty = POOrder.MaterialBaseType.RegisterComplexProperty("BaseUnitId", POOrder.UNITType, false, new object[] {  new DbIgnoreAttribute()});

            BaseUnitId_IdProperty = POOrder.MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBASEUNITID" } });

            // Same pairing for the category. CategoryID is shaped by MATERIALCATEGORYType and
            // backed by CategoryID_Id with alias FCATEGORYID, the same alias MATERIALCATEGORY uses
            // for its own Id.
            CategoryIDProperty = POOrder.MaterialBaseType.RegisterComplexProperty("CategoryID", POOrder.MATERIALCATEGORYType, false, new object[] {  new DbIgnoreAttribute()});

            CategoryID_IdProperty = POOrder.MaterialBaseType.RegisterSimpleProperty("CategoryID_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FCATEGORYID" } });
        }

		#endregion

        #region Properties

        /// <summary>
        /// Reads the stored object, casts it to DynamicObject, then casts it to the UNIT view.
        /// </summary>
        public POOrder.UNIT BaseUnitId { get {return (POOrder.UNIT)(DynamicObject)BaseUnitIdProperty.GetValue(this.DataEntity);}}

        public long BaseUnitId_Id { get {return (Int64)BaseUnitId_IdProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Cast to DynamicObject first so MATERIALCATEGORY's implicit operator applies. A null
        /// reference gives null, while a stored category gives a new view on each read.
        /// </summary>
        public POOrder.MATERIALCATEGORY CategoryID { get {return (POOrder.MATERIALCATEGORY)(DynamicObject)CategoryIDProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Unboxes the id; null or a non-long value throws, as with MATERIAL.Id.
        /// </summary>
        public long CategoryID_Id { get {return (Int64)CategoryID_IdProperty.GetValue(this.DataEntity);}}

		#endregion

		}

		/// <summary>
		/// Minimal category view whose only field of its own is the id.
		/// </summary>
		public class MATERIALCATEGORY : NameNumberMasterIdView
		{
			public MATERIALCATEGORY(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        public static implicit operator MATERIALCATEGORY(DynamicObject obj)
	        {
	            return obj == null ? null : new MATERIALCATEGORY(obj);
	        }
	        #endregion

        #region METADATA

        public static readonly DynamicProperty IdProperty;

        static MATERIALCATEGORY()
        {
            // The Id alias FCATEGORYID matches MaterialBase.CategoryID_Id, so the stored category
            // id and the reference column share one name.
            IdProperty = POOrder.MATERIALCATEGORYType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FCATEGORYID" } });
        }

		#endregion

        #region Properties

        public long Id { get {return (Int64)IdProperty.GetValue(this.DataEntity);}}
		#endregion

		}

		/// <summary>
		/// View of a material's purchase settings: two unit references, receive advance and delay
		/// day counts, and receive scale bounds.
		/// </summary>
		public class MaterialPurchase : IdView
		{
			public MaterialPurchase(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        public static implicit operator MaterialPurchase(DynamicObject obj)
	        {
	            return obj == null ? null : new MaterialPurchase(obj);
	        }
	        #endregion

        #region METADATA

        public static readonly DynamicProperty PurchasePriceUnitIdProperty;

        public static readonly DynamicProperty PurchasePriceUnitId_IdProperty;

        public static readonly DynamicProperty PurchaseUnitIDProperty;

        public static readonly DynamicProperty PurchaseUnitID_IdProperty;

        public static readonly DynamicProperty ReceiveAdvanceDaysProperty;

        public static readonly DynamicProperty ReceiveDelayDaysProperty;

        public static readonly DynamicProperty ReceiveMaxScaleProperty;

        public static readonly DynamicProperty ReceiveMinScaleProperty;

        /// <summary>
        /// Registers two unit reference pairs, two long day counts and two decimal scales on
        /// MaterialPurchaseType.
        /// </summary>
        static MaterialPurchase()
        {
            // Price unit and purchase unit are separate references, each with its own DbIgnore
            // complex property and its own aliased id.
            PurchasePriceUnitIdProperty = POOrder.MaterialPurchaseType.RegisterComplexProperty("PurchasePriceUnitId", POOrder.UNITType, false, new object[] {  new DbIgnoreAttribute()});

            PurchasePriceUnitId_IdProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("PurchasePriceUnitId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FPURCHASEPRICEUNITID" } });

            PurchaseUnitIDProperty = POOrder.MaterialPurchaseType.RegisterComplexProperty("PurchaseUnitID", POOrder.UNITType, false, new object[] {  new DbIgnoreAttribute()});

            PurchaseUnitID_IdProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("PurchaseUnitID_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FPURCHASEUNITID" } });

            // Day counts are registered as long; ReceiveAdvanceDays and ReceiveDelayDays unbox to
            // long below.
            ReceiveAdvanceDaysProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("ReceiveAdvanceDays", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIVEADVANCEDAYS" } });

            ReceiveDelayDaysProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("ReceiveDelayDays", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIVEDELAYDAYS" } });

            // Scale bounds are decimal. The getters unbox to Decimal, so a stored double or null
            // throws instead of converting.
            ReceiveMaxScaleProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("ReceiveMaxScale", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIVEMAXSCALE" } });

            ReceiveMinScaleProperty = POOrder.MaterialPurchaseType.RegisterSimpleProperty("ReceiveMinScale", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIVEMINSCALE" } });
        }

		#endregion

        #region Properties

        /// <summary>
        /// Same cast chain as MaterialBase.BaseUnitId; the UNIT view is built from the stored
        /// object.
        /// </summary>
        public POOrder.UNIT PurchasePriceUnitId { get {return (POOrder.UNIT)(DynamicObject)PurchasePriceUnitIdProperty.GetValue(this.DataEntity);}}

        public long PurchasePriceUnitId_Id { get {return (Int64)PurchasePriceUnitId_IdProperty.GetValue(this.DataEntity);}}

        public POOrder.UNIT PurchaseUnitID { get {return (POOrder.UNIT)(DynamicObject)PurchaseUnitIDProperty.GetValue(this.DataEntity);}}

        public long PurchaseUnitID_Id { get {return (Int64)PurchaseUnitID_IdProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Unboxes to long, so the stored value must be a boxed Int64, for example 3L, and not an
        /// int 3.
        /// </summary>
        public long ReceiveAdvanceDays { get {return (Int64)ReceiveAdvanceDaysProperty.GetValue(this.DataEntity);}}

        public long ReceiveDelayDays { get {return (Int64)ReceiveDelayDaysProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Returns the stored decimal as is; no check is made here that it is not below
        /// ReceiveMinScale.
        /// </summary>
        public decimal ReceiveMaxScale { get {return (Decimal)ReceiveMaxScaleProperty.GetValue(this.DataEntity);}}

        public decimal ReceiveMinScale { get {return (Decimal)ReceiveMinScaleProperty.GetValue(this.DataEntity);}}

		#endregion

		}

		/// <summary>
		/// View of a material's sale settings, holding only the sale price unit as a reference and
		/// id pair.
		/// </summary>
		public class MaterialSale : IdView
		{
			public MaterialSale(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        public static implicit operator MaterialSale(DynamicObject obj)
	        {
	            return obj == null ? null : new MaterialSale(obj);
	        }
	        #endregion

        #region METADATA

        public static readonly DynamicProperty SalePriceUnitIdProperty;

        public static readonly DynamicProperty SalePriceUnitId_IdProperty;

        /// <summary>
        /// Registers the pair on MaterialSaleType. The complex property is DbIgnore and the id is
        /// mapped to FSALEPRICEUNITID.
        /// </summary>
        static MaterialSale()
        {
            SalePriceUnitIdProperty = POOrder.MaterialSaleType.RegisterComplexProperty("SalePriceUnitId", POOrder.UNITType, false, new object[] {  new DbIgnoreAttribute()});

            SalePriceUnitId_IdProperty = POOrder.MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSALEPRICEUNITID" } });
        }

		#endregion

        #region Properties

        /// <summary>
        /// Reads the UNIT-typed complex value through the same DynamicObject cast used by the other
        /// unit getters.
        /// </summary>
        public POOrder.UNIT SalePriceUnitId { get {return (POOrder.UNIT)(DynamicObject)SalePriceUnitIdProperty.GetValue(this.DataEntity);}}

        public long SalePriceUnitId_Id { get {return (Int64)SalePriceUnitId_IdProperty.GetValue(this.DataEntity);}}

		#endregion

		}

		public partial class MaterialStock : IdView
		{
			public MaterialStock(DynamicObject obj)
				: base(obj)
			{
			}

            #region Implicit Conversions

	        /// <summary>
	        /// Maps null to null, the same as the other conversions in this file.
	        /// </summary>
	        public static implicit operator MaterialStock(DynamicObject obj)
	        {
	            return obj == null ? null : new MaterialStock(obj);
	        }
	        #endregion

        #region METADATA

        /// <summary>
        /// The descriptors below are static readonly fields read by the getters. Each getter calls
        /// GetValue on its descriptor, so a null descriptor throws at that call.
        /// </summary>
        public static readonly DynamicProperty IsBatchManageProperty;

        public static readonly DynamicProperty StoreUnitIDProperty;

        public static readonly DynamicProperty StoreUnitID_IdProperty;

		#endregion

        #region Properties

        /// <summary>
        /// Unboxes to bool; a null value throws NullReferenceException.
        /// </summary>
        public bool IsBatchManage { get {return (Boolean)IsBatchManageProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Returns the store unit through the DynamicObject cast chain, like the other unit
        /// getters.
        /// </summary>
        public POOrder.UNIT StoreUnitID { get {return (POOrder.UNIT)(DynamicObject)StoreUnitIDProperty.GetValue(this.DataEntity);}}

        /// <summary>
        /// Unboxes the store unit id to long. Null or a non-long value throws.
        /// </summary>
        public long StoreUnitID_Id { get {return (Int64)StoreUnitID_IdProperty.GetValue(this.DataEntity);}}
		#endregion

		}
    }
}
