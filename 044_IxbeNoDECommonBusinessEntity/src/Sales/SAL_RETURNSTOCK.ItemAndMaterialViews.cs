/*
 * Typed views over the dynamic data entities behind SAL_RETURNSTOCK: a link entry, a flex-value
 * entry, an item record, a material record and several of the material's sub-records. Each nested
 * class wraps a DynamicObject and holds one static DynamicProperty per field. Its static
 * constructor registers those properties against a matching entity-type object. Its C# properties
 * then read, and in one case write, the wrapped object through them. Implicit conversions let a
 * raw DynamicObject stand in for a view. The material view exposes its child collections as lazily
 * built, cached view collections.
 */
#pragma warning disable 1591

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using System;
    using Kingdee.BOS;
    using Kingdee.BOS.Util;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.List.PlugIn;
    using Kingdee.BOS.Core.List.PlugIn.Args;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Permission;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Core.Report.PlugIn;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Core.Bill.PlugIn;
    using Kingdee.BOS.Core.Bill.PlugIn.Args;
    using Kingdee.BOS.Core.SqlBuilder;
    
    
    public partial class SAL_RETURNSTOCK : Kingdee.BOS.Core.Util.IdView
    {
        
        public partial class FEntity_Link : Kingdee.BOS.Core.Util.IdView
        {
            
            /// <summary>
            /// C# runs this once, before FEntity_Link is first used, so every property field
            /// assigned here is registered before any code reads it. It registers three parallel
            /// groups for the FLnk1, FLnk2 and FLnk prefixes, each with an amount, a state and a
            /// tracker, then three long identifiers.
            /// </summary>
            static FEntity_Link()
            {
                // In each of the nine FLnk registrations the alias is identical to the property
                // name, for example FLnk1Amount maps to alias FLnk1Amount. Amounts are typed
                // decimal, while state and tracker values are typed string.
                FLnk1AmountProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1Amount", typeof(decimal), null, false, new SimplePropertyAttribute() {Alias="FLnk1Amount"});
                FLnk1SStateProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1SState", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnk1SState"});
                FLnk1TrackerIdProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk1TrackerId", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnk1TrackerId"});
                FLnk2AmountProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk2Amount", typeof(decimal), null, false, new SimplePropertyAttribute() {Alias="FLnk2Amount"});
                FLnk2SStateProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk2SState", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnk2SState"});
                FLnk2TrackerIdProperty = FEntity_LinkType.RegisterSimpleProperty("FLnk2TrackerId", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnk2TrackerId"});
                FLnkAmountProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(decimal), null, false, new SimplePropertyAttribute() {Alias="FLnkAmount"});
                FLnkSStateProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnkSState"});
                FLnkTrackerIdProperty = FEntity_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FLnkTrackerId"});
                // Unlike the FLnk properties, these three identifiers get aliases that add an F
                // prefix to the property name: SBillId becomes FSBillId, SId becomes FSId and
                // STableId becomes FSTableId. All three are typed long.
                SBillIdProperty = FEntity_LinkType.RegisterSimpleProperty("SBillId", typeof(long), null, false, new SimplePropertyAttribute() {Alias="FSBillId"});
                SIdProperty = FEntity_LinkType.RegisterSimpleProperty("SId", typeof(long), null, false, new SimplePropertyAttribute() {Alias="FSId"});
                STableIdProperty = FEntity_LinkType.RegisterSimpleProperty("STableId", typeof(long), null, false, new SimplePropertyAttribute() {Alias="FSTableId"});
            }
        }
        
        /// <summary>
        /// The only field this entry view exposes is its key. Unlike Item and MATERIAL, its Id has
        /// a setter, so code can assign the key through the view.
        /// </summary>
        [InternalAccess(true)]
        public class FLEXVALUESENTRY : Kingdee.BOS.Core.Util.NameNumberView
        {
            
            /// <summary>
            /// 只读属性 - 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            
            /// <summary>
            /// Wraps an existing DynamicObject and passes it straight to the base view.
            /// </summary>
            public FLEXVALUESENTRY(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Second constructor that also takes a form model. Both the model and the data entity
            /// are handed to the base view.
            /// </summary>
            public FLEXVALUESENTRY(IDynamicFormModel model, DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator FLEXVALUESENTRY(DynamicObject obj)
            {
                // A null DynamicObject converts to a null view rather than to a view around null,
                // so callers must null-check the result. Every non-null conversion allocates a new
                // wrapper, so converting the same object twice yields two distinct view instances
                // over one entity.
                if ((obj != null))
                {
                    return new FLEXVALUESENTRY(obj);
                }
                else
                {
                    return null;
                }
            }
            
            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // Unboxes the stored value straight to long. If the stored value is null or of
                    // another type, the cast throws instead of returning a default.
                    return ((long)(IdProperty.GetValue(this.DataEntity)));
                }
                set
                {
                    // Writes through the shared static property into the wrapped DynamicObject.
                    // Any other view over the same object then reads the new key.
                    IdProperty.SetValue(this.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 静态构造函数
            /// </summary>
            static FLEXVALUESENTRY()
            {
                // Registers Id with alias FEntryID. The true argument to SimplePropertyAttribute
                // appears on every Id registration in this file and on no other property.
                IdProperty = FLEXVALUESENTRYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) {Alias="FEntryID"});
            }
        }
        
        /// <summary>
        /// 业务对象基础数据类
        /// </summary>
        [Kingdee.BOS.Core.Util.HotUpdate()]
        [DataEntityType("SAL_RETURNSTOCK")]
        [Serializable()]
        [DynamicService("Item")]
        public class Item : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            
            /// <summary>
            /// 只读属性 - 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            
            /// <summary>
            /// Item is the only nested view here that carries the DataEntityType, Serializable,
            /// HotUpdate and DynamicService attributes. Its Id is read-only and maps to alias
            /// FItemID.
            /// </summary>
            public Item(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator Item(DynamicObject obj)
            {
                // Same null-to-null rule as the other views: only a non-null object gets a new
                // Item wrapper.
                if ((obj != null))
                {
                    return new Item(obj);
                }
                else
                {
                    return null;
                }
            }
            
            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // Read-only key. There is no setter, so the key can only change by writing to
                    // the wrapped DynamicObject directly.
                    return ((long)(IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 静态构造函数
            /// </summary>
            static Item()
            {
                IdProperty = ItemType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) {Alias="FItemID"});
            }
        }
        
        /// <summary>
        /// BD_MATERIAL
        /// </summary>
        [InternalAccess(true)]
        public class MATERIAL : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            
            /// <summary>
            /// Cache for BD_MaterialPlanEntryList; it stays null until that getter first runs. Each
            /// of the seven collection lists in this class follows the same pattern: a private
            /// cache field, a static property and a lazy getter.
            /// </summary>
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_MaterialPlanEntry> _BD_MaterialPlanEntryList;
            
            /// <summary>
            /// 只读属性 - BD_MaterialPlanEntryList
            /// </summary>
            public static readonly DynamicProperty BD_MaterialPlanEntryListProperty;
            
            /// <summary>
            /// 只读属性 - 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialAuxPty> _MaterialAuxPtyList;
            
            /// <summary>
            /// 只读属性 - MaterialAuxPtyList
            /// </summary>
            public static readonly DynamicProperty MaterialAuxPtyListProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialBase> _MaterialBaseList;
            
            /// <summary>
            /// 只读属性 - MaterialBaseList
            /// </summary>
            public static readonly DynamicProperty MaterialBaseListProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialInvPty> _MaterialInvPtyList;
            
            /// <summary>
            /// 只读属性 - MaterialInvPtyList
            /// </summary>
            public static readonly DynamicProperty MaterialInvPtyListProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialPurchase> _MaterialPurchaseList;
            
            /// <summary>
            /// 只读属性 - MaterialPurchaseList
            /// </summary>
            public static readonly DynamicProperty MaterialPurchaseListProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialSale> _MaterialSaleList;
            
            /// <summary>
            /// 只读属性 - MaterialSaleList
            /// </summary>
            public static readonly DynamicProperty MaterialSaleListProperty;
            
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialStock> _MaterialStockList;
            
            /// <summary>
            /// 只读属性 - MaterialStockList
            /// </summary>
            public static readonly DynamicProperty MaterialStockListProperty;
            
            /// <summary>
            /// 只读属性 - Specification
            /// </summary>
            public static readonly DynamicProperty SpecificationProperty;
            
            /// <summary>
            /// This material view has a read-only key, a localized specification and seven child
            /// collections. Each collection is wrapped in a typed view collection on first read.
            /// </summary>
            public MATERIAL(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator MATERIAL(DynamicObject obj)
            {
                // Converts a DynamicObject to a MATERIAL view. Null maps to null, and each
                // non-null object gets a fresh wrapper with empty collection caches.
                if ((obj != null))
                {
                    return new MATERIAL(obj);
                }
                else
                {
                    return null;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_MaterialPlanEntry> BD_MaterialPlanEntryList
            {
                get
                {
                    // On the first read, builds the view collection from whatever collection the
                    // data entity holds at that moment, then keeps it. Later reads return that
                    // same wrapper. If the entity's collection object is later replaced, this view
                    // still refers to the first one. A stored value that is not a
                    // DynamicObjectCollection makes the cast throw.
                    this._BD_MaterialPlanEntryList = this._BD_MaterialPlanEntryList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_MaterialPlanEntry>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(BD_MaterialPlanEntryListProperty.GetValue(this.DataEntity))));
                    return this._BD_MaterialPlanEntryList;
                }
            }
            
            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // Unboxes the key, alias FMATERIALID, to long. The cast throws if the stored
                    // value is null.
                    return ((long)(IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialAuxPty> MaterialAuxPtyList
            {
                get
                {
                    // Same lazy, cached wrapping as BD_MaterialPlanEntryList, over the
                    // MaterialAuxPty collection.
                    this._MaterialAuxPtyList = this._MaterialAuxPtyList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialAuxPty>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialAuxPtyListProperty.GetValue(this.DataEntity))));
                    return this._MaterialAuxPtyList;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialBase> MaterialBaseList
            {
                get
                {
                    // Same lazy, cached wrapping, over the MaterialBase collection. Its elements
                    // expose unit, category and tax references.
                    this._MaterialBaseList = this._MaterialBaseList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialBase>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialBaseListProperty.GetValue(this.DataEntity))));
                    return this._MaterialBaseList;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialInvPty> MaterialInvPtyList
            {
                get
                {
                    // Same lazy, cached wrapping, over the MaterialInvPty collection.
                    this._MaterialInvPtyList = this._MaterialInvPtyList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialInvPty>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialInvPtyListProperty.GetValue(this.DataEntity))));
                    return this._MaterialInvPtyList;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialPurchase> MaterialPurchaseList
            {
                get
                {
                    // Same lazy, cached wrapping, over the MaterialPurchase collection.
                    this._MaterialPurchaseList = this._MaterialPurchaseList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialPurchase>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialPurchaseListProperty.GetValue(this.DataEntity))));
                    return this._MaterialPurchaseList;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialSale> MaterialSaleList
            {
                get
                {
                    // Same lazy, cached wrapping, over the MaterialSale collection.
                    this._MaterialSaleList = this._MaterialSaleList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialSale>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialSaleListProperty.GetValue(this.DataEntity))));
                    return this._MaterialSaleList;
                }
            }
            
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialStock> MaterialStockList
            {
                get
                {
                    // Same lazy, cached wrapping, over the MaterialStock collection. The cache
                    // field is per view instance, so two MATERIAL views over one object each build
                    // their own wrapper.
                    this._MaterialStockList = this._MaterialStockList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.MaterialStock>(((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)(MaterialStockListProperty.GetValue(this.DataEntity))));
                    return this._MaterialStockList;
                }
            }
            
            /// <summary>
            /// 物料型号
            /// </summary>
            public Kingdee.BOS.LocaleValue Specification
            {
                get
                {
                    // Returns a LocaleValue rather than a plain string, so callers pick the text
                    // for a locale from it.
                    return ((Kingdee.BOS.LocaleValue)(SpecificationProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 静态构造函数
            /// </summary>
            static MATERIAL()
            {
                // The collection names registered here have no List suffix, while the C#
                // properties that read them do; for example, MaterialSale is read through
                // MaterialSaleList. Each name is paired with the entity-type object of its element
                // view.
                BD_MaterialPlanEntryListProperty = MATERIALType.RegisterCollectionProperty("BD_MaterialPlanEntry", BD_MaterialPlanEntryType, null);
                // The key maps to alias FMATERIALID and is flagged with
                // SimplePropertyAttribute(true), like the Id of every other view in this file.
                IdProperty = MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) {Alias="FMATERIALID"});
                MaterialAuxPtyListProperty = MATERIALType.RegisterCollectionProperty("MaterialAuxPty", MaterialAuxPtyType, null);
                MaterialBaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialBase", MaterialBaseType, null);
                MaterialInvPtyListProperty = MATERIALType.RegisterCollectionProperty("MaterialInvPty", MaterialInvPtyType, null);
                MaterialPurchaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialPurchase", MaterialPurchaseType, null);
                MaterialSaleListProperty = MATERIALType.RegisterCollectionProperty("MaterialSale", MaterialSaleType, null);
                MaterialStockListProperty = MATERIALType.RegisterCollectionProperty("MaterialStock", MaterialStockType, null);
                // Specification is the only simple property in this class registered with
                // DbIgnoreAttribute as well as an alias, FSPECIFICATION.
                SpecificationProperty = MATERIALType.RegisterSimpleProperty("Specification", typeof(Kingdee.BOS.LocaleValue), null, false, new SimplePropertyAttribute() {Alias="FSPECIFICATION"}, new DbIgnoreAttribute());
            }
        }
        
        /// <summary>
        /// View over a material's auxiliary-property rows. The only field it exposes is the
        /// IsEnable1 flag.
        /// </summary>
        [InternalAccess(true)]
        public class MaterialAuxPty : Kingdee.BOS.Core.Util.IdView
        {
            
            /// <summary>
            /// 只读属性 - IsEnable1
            /// </summary>
            public static readonly DynamicProperty IsEnable1Property;
            
            public MaterialAuxPty(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator MaterialAuxPty(DynamicObject obj)
            {
                // A null object yields a null view; otherwise a new wrapper is created.
                if ((obj != null))
                {
                    return new MaterialAuxPty(obj);
                }
                else
                {
                    return null;
                }
            }
            
            public bool IsEnable1
            {
                get
                {
                    // Unboxes to bool. A null or non-bool stored value makes the cast throw rather
                    // than read as false.
                    return ((bool)(IsEnable1Property.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 静态构造函数
            /// </summary>
            static MaterialAuxPty()
            {
                // IsEnable1 is typed bool in C# but registered with DbType StringFixedLength and
                // alias FISENABLE, so the declared database type and the exposed type differ.
                IsEnable1Property = MaterialAuxPtyType.RegisterSimpleProperty("IsEnable1", typeof(bool), null, false, new SimplePropertyAttribute() {Alias="FISENABLE", DbType=System.Data.DbType.StringFixedLength});
            }
        }
        
        /// <summary>
        /// View over a material's base rows. Three of its fields come in pairs: a referenced object
        /// (BaseUnitId, CategoryID, TaxType) and a matching _Id key.
        /// </summary>
        [InternalAccess(true)]
        public class MaterialBase : Kingdee.BOS.Core.Util.IdView
        {
            
            /// <summary>
            /// 只读属性 - BaseUnitId
            /// </summary>
            public static readonly DynamicProperty BaseUnitIdProperty;
            
            /// <summary>
            /// 只读属性 - BaseUnitId_Id
            /// </summary>
            public static readonly DynamicProperty BaseUnitId_IdProperty;
            
            /// <summary>
            /// 只读属性 - CategoryID
            /// </summary>
            public static readonly DynamicProperty CategoryIDProperty;
            
            /// <summary>
            /// 只读属性 - CategoryID_Id
            /// </summary>
            public static readonly DynamicProperty CategoryID_IdProperty;
            
            /// <summary>
            /// 只读属性 - ErpClsID
            /// </summary>
            public static readonly DynamicProperty ErpClsIDProperty;
            
            /// <summary>
            /// 只读属性 - TaxType
            /// </summary>
            public static readonly DynamicProperty TaxTypeProperty;
            
            /// <summary>
            /// 只读属性 - TaxType_Id
            /// </summary>
            public static readonly DynamicProperty TaxType_IdProperty;
            
            public MaterialBase(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator MaterialBase(DynamicObject obj)
            {
                // A null object yields a null view; otherwise a new wrapper is created.
                if ((obj != null))
                {
                    return new MaterialBase(obj);
                }
                else
                {
                    return null;
                }
            }
            
            /// <summary>
            /// 单位
            /// </summary>
            public SAL_RETURNSTOCK.BD_UNIT BaseUnitId
            {
                get
                {
                    // Reads the referenced unit object as DynamicObject and casts it to the
                    // BD_UNIT view. This value and BaseUnitId_Id are separate registered
                    // properties, and nothing in this class keeps them in step.
                    return ((SAL_RETURNSTOCK.BD_UNIT)((DynamicObject)(BaseUnitIdProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// 单位
            /// </summary>
            public long BaseUnitId_Id
            {
                get
                {
                    // Key of the base unit, stored under alias FBASEUNITID. The referenced-object
                    // property carries DbIgnoreAttribute instead of an alias.
                    return ((long)(BaseUnitId_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 物料分类
            /// </summary>
            public SAL_RETURNSTOCK.BD_MATERIALCATEGORY CategoryID
            {
                get
                {
                    // Referenced material category, read the same way as BaseUnitId and paired
                    // with CategoryID_Id.
                    return ((SAL_RETURNSTOCK.BD_MATERIALCATEGORY)((DynamicObject)(CategoryIDProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// 物料分类
            /// </summary>
            public long CategoryID_Id
            {
                get
                {
                    // Category key under alias FCATEGORYID. The unboxing cast throws if the stored
                    // value is null.
                    return ((long)(CategoryID_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 物料实体
            /// </summary>
            public string ErpClsID
            {
                get
                {
                    // Plain string under alias FERPCLSID; there is no paired referenced object.
                    return ((string)(ErpClsIDProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 税目税率
            /// </summary>
            public SAL_RETURNSTOCK.BOS_ASSISTANTDATA_SELECT TaxType
            {
                get
                {
                    // Referenced tax entry, read as DynamicObject and cast to the
                    // BOS_ASSISTANTDATA_SELECT view.
                    return ((SAL_RETURNSTOCK.BOS_ASSISTANTDATA_SELECT)((DynamicObject)(TaxTypeProperty.GetValue(this.DataEntity))));
                }
            }
            
            /// <summary>
            /// 税目税率
            /// </summary>
            public string TaxType_Id
            {
                get
                {
                    // Unlike BaseUnitId_Id and CategoryID_Id, this key is a string, so code
                    // comparing it with a long key must convert it first.
                    return ((string)(TaxType_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 静态构造函数
            /// </summary>
            static MaterialBase()
            {
                // Each complex property is registered with the entity-type object of the view its
                // getter returns, plus DbIgnoreAttribute. It is followed by the simple _Id
                // property that carries its alias.
                BaseUnitIdProperty = MaterialBaseType.RegisterComplexProperty("BaseUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                BaseUnitId_IdProperty = MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute() {Alias="FBASEUNITID"});
                CategoryIDProperty = MaterialBaseType.RegisterComplexProperty("CategoryID", BD_MATERIALCATEGORYType, false, new DbIgnoreAttribute());
                CategoryID_IdProperty = MaterialBaseType.RegisterSimpleProperty("CategoryID_Id", typeof(long), null, false, new SimplePropertyAttribute() {Alias="FCATEGORYID"});
                ErpClsIDProperty = MaterialBaseType.RegisterSimpleProperty("ErpClsID", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FERPCLSID"});
                TaxTypeProperty = MaterialBaseType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                // TaxType_Id is registered as string with alias FTAXTYPE, matching the string type
                // its getter unboxes to.
                TaxType_IdProperty = MaterialBaseType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, false, new SimplePropertyAttribute() {Alias="FTAXTYPE"});
            }
        }
        
        [InternalAccess(true)]
        public partial class MaterialInvPty : Kingdee.BOS.Core.Util.IdView
        {
            
            /// <summary>
            /// 只读属性 - InvPtyId
            /// </summary>
            public static readonly DynamicProperty InvPtyIdProperty;
            
            /// <summary>
            /// 只读属性 - InvPtyId_Id
            /// </summary>
            public static readonly DynamicProperty InvPtyId_IdProperty;
            
            /// <summary>
            /// 只读属性 - IsEnable
            /// </summary>
            public static readonly DynamicProperty IsEnableProperty;
            
            /// <summary>
            /// View over a material's inventory-property rows, wrapping the given DynamicObject.
            /// </summary>
            public MaterialInvPty(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 隐式转换
            /// </summary>
            public static implicit operator MaterialInvPty(DynamicObject obj)
            {
                // A null object yields a null view; otherwise a new wrapper is created.
                if ((obj != null))
                {
                    return new MaterialInvPty(obj);
                }
                else
                {
                    return null;
                }
            }
            
            public SAL_RETURNSTOCK.BD_InvPty InvPtyId
            {
                get
                {
                    // Returns the referenced inventory-property object, cast from DynamicObject to
                    // the BD_InvPty view.
                    return ((SAL_RETURNSTOCK.BD_InvPty)((DynamicObject)(InvPtyIdProperty.GetValue(this.DataEntity))));
                }
            }
            
            public long InvPtyId_Id
            {
                get
                {
                    // Unboxes the inventory-property key to long. The cast throws if the stored
                    // value is null.
                    return ((long)(InvPtyId_IdProperty.GetValue(this.DataEntity)));
                }
            }
        }
    }
}
#pragma warning restore 1591
