/*
 * Gives typed access to nested parts of a delivery notice held as Kingdee BOS DynamicObject data:
 * discount detail rows, link rows, custom accounting entries, item and material references, and
 * material base data. Each nested class keeps static DynamicProperty descriptors, and instance
 * properties read and write the wrapped DataEntity through them. Where a static constructor is
 * shown, it fills the descriptors once by registering names, aliases and CLR types against a type
 * object named after the class. Implicit conversions let code treat a raw DynamicObject as one of
 * these views. MATERIAL also caches a wrapper over each of its child collections on first read.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE: IdView
    {
        #region FDiscount_Detail
        /// <summary>
        /// 交易折扣分录
        /// </summary>
        public class FDiscount_Detail: DynamicObjectView4Model
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty ComputeModeProperty;
            /// <summary>
            /// These descriptors stay null until the static constructor below runs. Because the
            /// class declares an explicit static constructor, the runtime runs it before any
            /// instance is created or any static member is used, so the accessors always see them
            /// assigned.
            /// </summary>
            public static readonly DynamicProperty DescriptionProperty;
            public static readonly DynamicProperty DiscountProperty;
            public static readonly DynamicProperty DiscountEntryIdProperty;
            public static readonly DynamicProperty DiscountRateProperty;
            public static readonly DynamicProperty DiscountTypeProperty;
            public static readonly DynamicProperty EndAmountProperty;
            public static readonly DynamicProperty FDetailIDProperty;
            public static readonly DynamicProperty FEntryIDProperty;
            public static readonly DynamicProperty SeqProperty;
            /// <summary>
            /// The getters unbox whatever the descriptor returns. For the string properties a null
            /// value comes back as null. For the decimal and long properties a null or differently
            /// boxed value would throw during the cast.
            /// </summary>
            public string ComputeMode{
              // The value is read from the wrapped DataEntity, so every wrapper over the same
              // DynamicObject sees the same data.
              get { return(string)ComputeModeProperty.GetValue(this.DataEntity); }
              // The setters in this class write straight through the descriptor, unlike the
              // FEntity_Link setters below, which go through the base class.
              set { ComputeModeProperty.SetValue(this.DataEntity, value); }
            }
            public string Description{
              get { return(string)DescriptionProperty.GetValue(this.DataEntity); }
              set { DescriptionProperty.SetValue(this.DataEntity, value); }
            }
            public decimal Discount{
              get { return(decimal)DiscountProperty.GetValue(this.DataEntity); }
              set { DiscountProperty.SetValue(this.DataEntity, value); }
            }
            public long DiscountEntryId{
              get { return(long)DiscountEntryIdProperty.GetValue(this.DataEntity); }
              set { DiscountEntryIdProperty.SetValue(this.DataEntity, value); }
            }
            public decimal DiscountRate{
              get { return(decimal)DiscountRateProperty.GetValue(this.DataEntity); }
              set { DiscountRateProperty.SetValue(this.DataEntity, value); }
            }
            public string DiscountType{
              get { return(string)DiscountTypeProperty.GetValue(this.DataEntity); }
              set { DiscountTypeProperty.SetValue(this.DataEntity, value); }
            }
            public decimal EndAmount{
              get { return(decimal)EndAmountProperty.GetValue(this.DataEntity); }
              set { EndAmountProperty.SetValue(this.DataEntity, value); }
            }
            public long FDetailID{
              get { return(long)FDetailIDProperty.GetValue(this.DataEntity); }
              set { FDetailIDProperty.SetValue(this.DataEntity, value); }
            }
            public long FEntryID{
              get { return(long)FEntryIDProperty.GetValue(this.DataEntity); }
              set { FEntryIDProperty.SetValue(this.DataEntity, value); }
            }
            public long Seq{
              get { return(long)SeqProperty.GetValue(this.DataEntity); }
              set { SeqProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// This constructor wraps a bare DynamicObject; the view holds no data of its own.
            /// </summary>
            public FDiscount_Detail(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            /// This overload also hands the form model to the base view along with the data entity.
            /// </summary>
            public FDiscount_Detail(IDynamicFormModel model,DynamicObject dataEntity)
              : base(model, dataEntity) {}

            /// <summary>
            /// A null object converts to null. Otherwise each conversion builds a new wrapper, so
            /// two conversions of one object give distinct views over the same data.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.FDiscount_Detail(DynamicObject obj)
            {
                return obj == null ? null : new SAL_DELIVERYNOTICE.FDiscount_Detail(obj);
            }

            /// <summary>
            /// Each call pairs a property name with its CLR type and an alias, for example Discount
            /// as decimal under FDISCOUNT. The accessor casts above must match these registered
            /// types.
            /// </summary>
            static FDiscount_Detail(){
                ComputeModeProperty=FDiscount_DetailType.RegisterSimpleProperty("ComputeMode", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FCOMPUTEMODE"});
                DescriptionProperty=FDiscount_DetailType.RegisterSimpleProperty("Description", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FDESCRIPTION"});
                DiscountProperty=FDiscount_DetailType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNT"});
                DiscountEntryIdProperty=FDiscount_DetailType.RegisterSimpleProperty("DiscountEntryId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTENTRYID"});
                DiscountRateProperty=FDiscount_DetailType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTRATE"});
                DiscountTypeProperty=FDiscount_DetailType.RegisterSimpleProperty("DiscountType", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FDISCOUNTTYPE"});
                EndAmountProperty=FDiscount_DetailType.RegisterSimpleProperty("EndAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FENDAMOUNT"});
                // FDetailID is the only property in this class registered with
                // SimplePropertyAttribute(true); the others use the parameterless form.
                FDetailIDProperty=FDiscount_DetailType.RegisterSimpleProperty("FDetailID", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FDetailID"});
                FEntryIDProperty=FDiscount_DetailType.RegisterSimpleProperty("FEntryID", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FEntryID"});
                // Seq is exposed under a shorter name than its alias FSEQ; the name passed to
                // registration is what the property is keyed by.
                SeqProperty=FDiscount_DetailType.RegisterSimpleProperty("Seq", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSEQ"});
            }
        }
        #endregion
        #region FEntity_Link
        /// <summary>
        /// 挂靠列表
        /// </summary>
        public class FEntity_Link: IdView
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty FLnkAmountProperty;
            /// <summary>
            /// Like FDiscount_Detail, these descriptors are assigned once in the static constructor
            /// at the end of this class.
            /// </summary>
            public static readonly DynamicProperty FLnkSStateProperty;
            public static readonly DynamicProperty FLnkTrackerIdProperty;
            public static readonly DynamicProperty SBillIdProperty;
            public static readonly DynamicProperty SIdProperty;
            public static readonly DynamicProperty STableIdProperty;
            /// <summary>
            /// Each setter calls the base SetValue with the descriptor, a key string, the entity
            /// and the value. The key is the prefix FEntity_Link_ followed by the alias, so
            /// FLnkAmount uses FEntity_Link_FLnkAmount and SBillId (alias FSBillId) uses
            /// FEntity_Link_FSBillId.
            /// </summary>
            public decimal FLnkAmount{
              get {return (decimal)FLnkAmountProperty.GetValue(this.DataEntity);}
              // A new setter should keep this key pattern so it matches the alias given in the
              // static constructor.
              set { base.SetValue(FLnkAmountProperty, "FEntity_Link_FLnkAmount", this.DataEntity, value);}
            }
            public string FLnkSState{
              get {return (string)FLnkSStateProperty.GetValue(this.DataEntity);}
              set { base.SetValue(FLnkSStateProperty, "FEntity_Link_FLnkSState", this.DataEntity, value);}
            }
            public string FLnkTrackerId{
              get {return (string)FLnkTrackerIdProperty.GetValue(this.DataEntity);}
              set { base.SetValue(FLnkTrackerIdProperty, "FEntity_Link_FLnkTrackerId", this.DataEntity, value);}
            }
            /// <summary>
            /// The three id properties are long. The getter throws if the stored value is not a
            /// boxed long.
            /// </summary>
            public long SBillId{
              get {return (long)SBillIdProperty.GetValue(this.DataEntity);}
              set { base.SetValue(SBillIdProperty, "FEntity_Link_FSBillId", this.DataEntity, value);}
            }
            public long SId{
              get {return (long)SIdProperty.GetValue(this.DataEntity);}
              set { base.SetValue(SIdProperty, "FEntity_Link_FSId", this.DataEntity, value);}
            }
            public long STableId{
              get {return (long)STableIdProperty.GetValue(this.DataEntity);}
              set { base.SetValue(STableIdProperty, "FEntity_Link_FSTableId", this.DataEntity, value);}
            }

            /// <summary>
            /// This constructor wraps an existing link row without copying its values.
            /// </summary>
            public FEntity_Link(DynamicObject obj):base(obj)
            {
            }

            public FEntity_Link(IDynamicFormModel model,DynamicObject dataEntity)
              : base(model, dataEntity) {}

            /// <summary>
            /// A null object converts to null; any other object gets a fresh wrapper.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.FEntity_Link(DynamicObject obj)
            {
                return obj == null ? null : new SAL_DELIVERYNOTICE.FEntity_Link(obj);
            }

            /// <summary>
            /// The property names here match the aliases except for the three S properties, whose
            /// aliases carry an extra F prefix (SId becomes FSId).
            /// </summary>
            static FEntity_Link(){
                FLnkAmountProperty=FEntity_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(decimal), null, false, new SimplePropertyAttribute() { Alias="FLnkAmount"});
                FLnkSStateProperty=FEntity_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkSState"});
                FLnkTrackerIdProperty=FEntity_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false, new SimplePropertyAttribute() { Alias="FLnkTrackerId"});
                SBillIdProperty=FEntity_LinkType.RegisterSimpleProperty("SBillId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSBillId"});
                SIdProperty=FEntity_LinkType.RegisterSimpleProperty("SId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSId"});
                STableIdProperty=FEntity_LinkType.RegisterSimpleProperty("STableId", typeof(long), null, false, new SimplePropertyAttribute() { Alias="FSTableId"});
            }
        }
        #endregion
        #region FLEXVALUESENTRY
        /// <summary>
        /// 自定义核算项目
        /// </summary>
        public class FLEXVALUESENTRY: NameNumberView
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            /// <summary>
            /// Id has only a getter. The entry key can be read through this view but is not set
            /// here.
            /// </summary>
            public long Id{
              get { return(long)IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// This constructor wraps a custom accounting entry object.
            /// </summary>
            public FLEXVALUESENTRY(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            /// A null object converts to null; any other object gets a fresh wrapper.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.FLEXVALUESENTRY(DynamicObject obj)
            {
                return obj == null ? null : new SAL_DELIVERYNOTICE.FLEXVALUESENTRY(obj);
            }

            static FLEXVALUESENTRY(){
                // Id is mapped to the FEntryID column and registered with
                // SimplePropertyAttribute(true).
                IdProperty=FLEXVALUESENTRYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FEntryID"});
            }
        }
        #endregion
        #region Item
        /// <summary>
        /// 物料
        /// </summary>
        public class Item: NameNumberMasterIdView
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            /// <summary>
            /// The item key is exposed read-only and unboxed as long.
            /// </summary>
            public long Id{
              get { return(long)IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// This constructor wraps an item reference object.
            /// </summary>
            public Item(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            /// A null object converts to null; any other object gets a fresh wrapper.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.Item(DynamicObject obj)
            {
                return obj == null ? null : new SAL_DELIVERYNOTICE.Item(obj);
            }

            static Item(){
                // The Id property of an item reads the FItemID column.
                IdProperty=ItemType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FItemID"});
            }
        }
        #endregion
        #region MATERIAL
        /// <summary>
        /// BD_MATERIAL
        /// </summary>
        public class MATERIAL: NameNumberMasterIdView
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty BD_MaterialPlanEntryListProperty;
            /// <summary>
            /// Each private field caches the view collection for one child collection. It stays
            /// null until its property is first read.
            /// </summary>
            private DynamicObjectViewCollection<BD_MaterialPlanEntry> _BD_MaterialPlanEntryList;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty MaterialBaseListProperty;
            private DynamicObjectViewCollection<SAL_DELIVERYNOTICE.MaterialBase> _MaterialBaseList;
            public static readonly DynamicProperty MaterialInvPtyListProperty;
            private DynamicObjectViewCollection<MaterialInvPty> _MaterialInvPtyList;
            public static readonly DynamicProperty MaterialSaleListProperty;
            private DynamicObjectViewCollection<MaterialSale> _MaterialSaleList;
            public static readonly DynamicProperty MaterialStockListProperty;
            private DynamicObjectViewCollection<MaterialStock> _MaterialStockList;
            public static readonly DynamicProperty SpecificationProperty;
            public DynamicObjectViewCollection<BD_MaterialPlanEntry> BD_MaterialPlanEntryList{
              get {
                // On the first read the collection is fetched from DataEntity and wrapped, and
                // later reads return the same wrapper. That wrapper stays bound to the collection
                // object fetched the first time, even if DataEntity is later given a different
                // one.
                _BD_MaterialPlanEntryList= _BD_MaterialPlanEntryList==null?(new DynamicObjectViewCollection<BD_MaterialPlanEntry>((DynamicObjectCollection)BD_MaterialPlanEntryListProperty.GetValue(this.DataEntity))):_BD_MaterialPlanEntryList;
                return _BD_MaterialPlanEntryList;
              }
            }
            /// <summary>
            /// The material key comes from FMATERIALID, as registered below.
            /// </summary>
            public long Id{
              get { return(long)IdProperty.GetValue(this.DataEntity); }
            }
            public DynamicObjectViewCollection<SAL_DELIVERYNOTICE.MaterialBase> MaterialBaseList{
              get {
                // The type argument is qualified as SAL_DELIVERYNOTICE.MaterialBase so it names
                // the nested view declared later in this class.
                _MaterialBaseList= _MaterialBaseList==null?(new DynamicObjectViewCollection<SAL_DELIVERYNOTICE.MaterialBase>((DynamicObjectCollection)MaterialBaseListProperty.GetValue(this.DataEntity))):_MaterialBaseList;
                return _MaterialBaseList;
              }
            }
            public DynamicObjectViewCollection<MaterialInvPty> MaterialInvPtyList{
              get {
                // This uses the same first-read caching as the other collection properties; a new
                // MATERIAL wrapper starts with an empty cache.
                _MaterialInvPtyList= _MaterialInvPtyList==null?(new DynamicObjectViewCollection<MaterialInvPty>((DynamicObjectCollection)MaterialInvPtyListProperty.GetValue(this.DataEntity))):_MaterialInvPtyList;
                return _MaterialInvPtyList;
              }
            }
            public DynamicObjectViewCollection<MaterialSale> MaterialSaleList{
              get {
                // The cast to DynamicObjectCollection relies on MaterialSale being registered as a
                // collection property in the static constructor.
                _MaterialSaleList= _MaterialSaleList==null?(new DynamicObjectViewCollection<MaterialSale>((DynamicObjectCollection)MaterialSaleListProperty.GetValue(this.DataEntity))):_MaterialSaleList;
                return _MaterialSaleList;
              }
            }
            public DynamicObjectViewCollection<MaterialStock> MaterialStockList{
              get {
                // The same caching applies here: one wrapper per MATERIAL instance, created on
                // first access.
                _MaterialStockList= _MaterialStockList==null?(new DynamicObjectViewCollection<MaterialStock>((DynamicObjectCollection)MaterialStockListProperty.GetValue(this.DataEntity))):_MaterialStockList;
                return _MaterialStockList;
              }
            }

            /// <returns>Kingdee.BOS.LocaleValue</returns>
            public LocaleValue Specification{
              // The value is unboxed as a LocaleValue, which holds per-locale text rather than a
              // single string.
              get { return(LocaleValue)SpecificationProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// This constructor wraps a material object; the cached collection fields start null.
            /// </summary>
            public MATERIAL(DynamicObject obj):base(obj)
            {
            }

            /// <summary>
            /// A null object converts to null. Each conversion builds a new wrapper with its own
            /// empty collection caches.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.MATERIAL(DynamicObject obj)
            {
                return obj == null ? null : new SAL_DELIVERYNOTICE.MATERIAL(obj);
            }

            static MATERIAL(){
                // Collection properties are registered with a name and an item type object instead
                // of an alias. The names match the list property names without the List suffix.
                BD_MaterialPlanEntryListProperty = MATERIALType.RegisterCollectionProperty("BD_MaterialPlanEntry", BD_MaterialPlanEntryType);
                IdProperty=MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias="FMATERIALID"});
                MaterialBaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialBase", MaterialBaseType);
                MaterialInvPtyListProperty = MATERIALType.RegisterCollectionProperty("MaterialInvPty", MaterialInvPtyType);
                MaterialSaleListProperty = MATERIALType.RegisterCollectionProperty("MaterialSale", MaterialSaleType);
                MaterialStockListProperty = MATERIALType.RegisterCollectionProperty("MaterialStock", MaterialStockType);
                // Specification is the only property here that also carries a DbIgnoreAttribute,
                // along with its FSPECIFICATION alias.
                SpecificationProperty=MATERIALType.RegisterSimpleProperty("Specification", typeof(LocaleValue), null, false, new SimplePropertyAttribute() { Alias="FSPECIFICATION"} , new DbIgnoreAttribute() );
            }
        }
        #endregion
        #region MaterialBase
        public partial class MaterialBase: IdView
        {

            /// <summary>
            /// 取值属性标识，用来标识取值范围PropertyProvider.Value
            /// </summary>
            public static readonly DynamicProperty BaseUnitIdProperty;
            /// <summary>
            /// Each reference comes in a pair: one property returns the referenced object wrapped
            /// in a view, and its _Id partner returns only the key.
            /// </summary>
            public static readonly DynamicProperty BaseUnitId_IdProperty;
            public static readonly DynamicProperty CategoryIDProperty;
            public static readonly DynamicProperty CategoryID_IdProperty;
            public static readonly DynamicProperty ErpClsIDProperty;
            public static readonly DynamicProperty TaxTypeProperty;
            public static readonly DynamicProperty TaxType_IdProperty;

            /// <returns>Kingdee.BOS.Orm.DataEntity.DynamicObject</returns>
            public BD_UNIT BaseUnitId{
              // The inner cast gives the value the static type DynamicObject, so the outer cast
              // can apply BD_UNIT's conversion from DynamicObject.
              get {return (BD_UNIT)(DynamicObject)BaseUnitIdProperty.GetValue(this.DataEntity);}
            }
            public long BaseUnitId_Id{
              // Reading the key this way avoids wrapping the referenced unit object.
              get { return(long)BaseUnitId_IdProperty.GetValue(this.DataEntity); }
            }

            /// <returns>Kingdee.BOS.Orm.DataEntity.DynamicObject</returns>
            public BD_MATERIALCATEGORY CategoryID{
              // The material category reference is wrapped with the same double cast as
              // BaseUnitId.
              get {return (BD_MATERIALCATEGORY)(DynamicObject)CategoryIDProperty.GetValue(this.DataEntity);}
            }
            public long CategoryID_Id{
              get { return(long)CategoryID_IdProperty.GetValue(this.DataEntity); }
            }
            /// <summary>
            /// ErpClsID is read as a string value with no paired id property.
            /// </summary>
            public string ErpClsID{
              get { return(string)ErpClsIDProperty.GetValue(this.DataEntity); }
            }

            /// <returns>Kingdee.BOS.Orm.DataEntity.DynamicObject</returns>
            public BOS_ASSISTANTDATA_SELECT TaxType{
              // The tax type reference points to assistant data and is wrapped the same way as the
              // other references.
              get {return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity);}
            }
            public string TaxType_Id{
              // Unlike the long keys of the unit and category references, the tax type key is
              // unboxed as a string.
              get { return(string)TaxType_IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>
            /// This constructor wraps one row of the MaterialBase collection exposed by
            /// MATERIAL.MaterialBaseList.
            /// </summary>
            public MaterialBase(DynamicObject obj):base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.MaterialBase(DynamicObject obj)
            {
                // A null object converts to null; any other object gets a fresh MaterialBase
                // wrapper.
                return obj == null ? null : new SAL_DELIVERYNOTICE.MaterialBase(obj);
            }
        }
        #endregion
    }
}
