/*
 * Gives typed, read-only views over Kingdee BOS DynamicObject data for material records nested
 * under SAL_OUTSTOCK, so callers read fields through named properties instead of string keys. Most
 * nested types register their DynamicProperty handles on a dynamic entity type once, during type
 * initialization, either in field initializers or in a static constructor. Every instance getter
 * then reads through one of those shared static handles against the wrapped DataEntity and casts
 * the result. Reference fields come in pairs: an object-valued complex property marked with
 * DbIgnoreAttribute, and a scalar _Id property that carries the column alias. Implicit conversions
 * from DynamicObject let raw objects be used directly as these views, with a null object becoming
 * a null view.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales{
    using System;
    using Kingdee.BOS.Util;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Bill.PlugIn;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    
    
    /// <summary>
    /// SAL_OUTSTOCK
    /// </summary>
    public partial class SAL_OUTSTOCK : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// MATERIAL
        /// </summary>
        public partial class MATERIAL : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary>
            /// Runs once, before MATERIAL is first used, and assigns each static property handle
            /// the result of registering that property on MATERIALType. Six of the eight
            /// registrations are collection properties and two are simple ones. The getters of this
            /// view can only read values through these handles, so the handles must be registered
            /// before any instance access.
            /// </summary>
            static MATERIAL()
            {
                // Collection registrations pass an empty attribute array, so unlike the simple
                // properties in this constructor they carry no column alias.
                BD_MaterialPlanEntryListProperty = MATERIALType.RegisterCollectionProperty("BD_MaterialPlanEntry", BD_MaterialPlanEntryType, null, new object[0]);
                // Id maps to column FMATERIALID. It is the only registration in this file whose
                // SimplePropertyAttribute is built with the argument true; every other simple
                // property uses the parameterless constructor.
                IdProperty = MATERIALType.RegisterSimpleProperty("Id", typeof(System.Int64), null, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FMATERIALID" }});
                // The five Material* collections registered here use as item types the same entity
                // types that the nested MaterialAuxPty, MaterialBase, MaterialInvPty, MaterialSale
                // and MaterialStock classes register their own fields on. This means items taken
                // from these collections can be wrapped by those views through their implicit
                // conversions.
                MaterialAuxPtyListProperty = MATERIALType.RegisterCollectionProperty("MaterialAuxPty", MaterialAuxPtyType, null, new object[0]);
                MaterialBaseListProperty = MATERIALType.RegisterCollectionProperty("MaterialBase", MaterialBaseType, null, new object[0]);
                MaterialInvPtyListProperty = MATERIALType.RegisterCollectionProperty("MaterialInvPty", MaterialInvPtyType, null, new object[0]);
                MaterialSaleListProperty = MATERIALType.RegisterCollectionProperty("MaterialSale", MaterialSaleType, null, new object[0]);
                MaterialStockListProperty = MATERIALType.RegisterCollectionProperty("MaterialStock", MaterialStockType, null, new object[0]);
                // Specification is typed as LocaleValue rather than string. It is the one simple
                // property in this file that combines a column alias, FSPECIFICATION, with
                // DbIgnoreAttribute.
                SpecificationProperty = MATERIALType.RegisterSimpleProperty("Specification", typeof(Kingdee.BOS.LocaleValue), null, false, new object[] {
                            new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSPECIFICATION" }, new DbIgnoreAttribute()});
            }
        }
        
        /// <summary>
        /// MaterialAuxPty
        /// </summary>
        public class MaterialAuxPty : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// IsEnable1
            /// </summary>
            public static readonly DynamicProperty IsEnable1Property = MaterialAuxPtyType.RegisterSimpleProperty("IsEnable1", typeof(System.Boolean), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISENABLE", DbType = System.Data.DbType.StringFixedLength }});
            
            /// <summary>
            /// .ctor
            /// </summary>
            public MaterialAuxPty(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Lets a DynamicObject, such as an item of MATERIAL's MaterialAuxPty collection, be
            /// assigned directly to a MaterialAuxPty variable without an explicit constructor call.
            /// </summary>
            public static implicit operator MaterialAuxPty(DynamicObject obj)
            {
                // A null object yields a null view instead of a wrapper around null, so callers
                // test the view itself for null.
                if ((obj == null))
                {
                    return null;
                }
                // The view wraps the same object it is given, and reads go straight to that object
                // through the static property handles.
                return new MaterialAuxPty(obj);
            }
            
            /// <summary>
            /// IsEnable1
            /// </summary>
            public System.Boolean IsEnable1
            {
                // IsEnable1 is registered under a name that differs from its column alias
                // FISENABLE. The column is declared as a fixed-length string while the property
                // type is Boolean.
                get
                {
                    // The cast is an unboxing, so the stored value must be a boxed Boolean;
                    // unboxing null or a value of another type throws.
                    return ((System.Boolean)(IsEnable1Property.GetValue(this.DataEntity)));
                }
            }
        }
        
        /// <summary>
        /// MaterialBase
        /// </summary>
        public class MaterialBase : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// baseunitid
            /// </summary>
            public static readonly DynamicProperty BaseUnitIdProperty = MaterialBaseType.RegisterComplexProperty("BaseUnitId", BD_UNITType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// baseunitid
            /// </summary>
            public static readonly DynamicProperty BaseUnitId_IdProperty = MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FBASEUNITID" }});
            
            /// <summary>
            /// categoryid
            /// </summary>
            public static readonly DynamicProperty CategoryIDProperty = MaterialBaseType.RegisterComplexProperty("CategoryID", BD_MATERIALCATEGORYType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// categoryid
            /// </summary>
            public static readonly DynamicProperty CategoryID_IdProperty = MaterialBaseType.RegisterSimpleProperty("CategoryID_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FCATEGORYID" }});
            
            /// <summary>
            /// erpclsid
            /// </summary>
            public static readonly DynamicProperty ErpClsIDProperty = MaterialBaseType.RegisterSimpleProperty("ErpClsID", typeof(System.String), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FERPCLSID" }});
            
            /// <summary>
            /// taxtype
            /// </summary>
            public static readonly DynamicProperty TaxTypeProperty = MaterialBaseType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// taxtype
            /// </summary>
            public static readonly DynamicProperty TaxType_IdProperty = MaterialBaseType.RegisterSimpleProperty("TaxType_Id", typeof(System.String), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FTAXTYPE" }});
            
            /// <summary>
            /// .ctor
            /// </summary>
            public MaterialBase(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Same null-to-null conversion pattern as the other views in this file, applied to
            /// items of MATERIAL's MaterialBase collection.
            /// </summary>
            public static implicit operator MaterialBase(DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                // Each conversion creates a new wrapper, so two conversions of the same object
                // give two distinct view instances over one DataEntity.
                return new MaterialBase(obj);
            }
            
            /// <summary>
            /// BaseUnitId
            /// </summary>
            public SAL_OUTSTOCK.BD_UNIT BaseUnitId
            {
                // BaseUnitId is the object side of a pair. Its registration carries
                // DbIgnoreAttribute, while the companion BaseUnitId_Id holds the FBASEUNITID
                // column.
                get
                {
                    // The value is cast to DynamicObject and then returned as
                    // SAL_OUTSTOCK.BD_UNIT, which relies on an implicit conversion from
                    // DynamicObject to that type. A null reference passes through the cast
                    // unchanged.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(BaseUnitIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// BaseUnitId_Id
            /// </summary>
            public System.Int64 BaseUnitId_Id
            {
                // BaseUnitId_Id reads only the scalar id, so it can be used without touching the
                // referenced unit object.
                get
                {
                    // Unboxing to Int64 requires the stored value to be a boxed long. Null or any
                    // other numeric type makes the cast throw.
                    return ((System.Int64)(BaseUnitId_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// CategoryID
            /// </summary>
            public SAL_OUTSTOCK.BD_MATERIALCATEGORY CategoryID
            {
                // CategoryID follows the same object/id pairing as BaseUnitId, with FCATEGORYID on
                // the id side.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_MATERIALCATEGORY through an implicit conversion
                    // from DynamicObject.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(CategoryIDProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// CategoryID_Id
            /// </summary>
            public System.Int64 CategoryID_Id
            {
                // Scalar companion of CategoryID, read without the referenced category object.
                get
                {
                    return ((System.Int64)(CategoryID_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// ErpClsID
            /// </summary>
            public string ErpClsID
            {
                // ErpClsID is held as a plain string column, FERPCLSID, with no object-valued
                // companion.
                get
                {
                    // A string cast is a reference cast, so a null stored value comes back as null
                    // instead of throwing, unlike the Int64 and Boolean getters.
                    return ((string)(ErpClsIDProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// TaxType
            /// </summary>
            public SAL_OUTSTOCK.BOS_ASSISTANTDATA_SELECT TaxType
            {
                // TaxType points to a BOS_ASSISTANTDATA_SELECT entity, and its object property is
                // marked DbIgnoreAttribute like the other complex properties here.
                get
                {
                    // Returned through the implicit conversion from DynamicObject to
                    // SAL_OUTSTOCK.BOS_ASSISTANTDATA_SELECT.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(TaxTypeProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// TaxType_Id
            /// </summary>
            public string TaxType_Id
            {
                // Unlike every other _Id property in this file, TaxType_Id is a string, which
                // matches its registration with typeof(String) and alias FTAXTYPE.
                get
                {
                    // Because this is a reference cast, an empty or unset id may come back as null
                    // rather than raising an error.
                    return ((string)(TaxType_IdProperty.GetValue(this.DataEntity)));
                }
            }
        }
        
        /// <summary>
        /// MaterialInvPty
        /// </summary>
        public class MaterialInvPty : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// InvPtyId
            /// </summary>
            public static readonly DynamicProperty InvPtyIdProperty = MaterialInvPtyType.RegisterComplexProperty("InvPtyId", BD_InvPtyType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// InvPtyId
            /// </summary>
            public static readonly DynamicProperty InvPtyId_IdProperty = MaterialInvPtyType.RegisterSimpleProperty("InvPtyId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FINVPTYID" }});
            
            /// <summary>
            /// IsEnable
            /// </summary>
            public static readonly DynamicProperty IsEnableProperty = MaterialInvPtyType.RegisterSimpleProperty("IsEnable", typeof(System.Boolean), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISENABLE", DbType = System.Data.DbType.StringFixedLength }});
            
            /// <summary>
            /// .ctor
            /// </summary>
            public MaterialInvPty(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Wraps items of MATERIAL's MaterialInvPty collection, returning null for a null
            /// object.
            /// </summary>
            public static implicit operator MaterialInvPty(DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                return new MaterialInvPty(obj);
            }
            
            /// <summary>
            /// InvPtyId
            /// </summary>
            public SAL_OUTSTOCK.BD_InvPty InvPtyId
            {
                // InvPtyId is the object side of a pair whose id side is stored in FINVPTYID.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_InvPty through an implicit conversion from
                    // DynamicObject.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(InvPtyIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// InvPtyId_Id
            /// </summary>
            public System.Int64 InvPtyId_Id
            {
                // Reads the scalar FINVPTYID value, which must be a boxed long for the unboxing
                // cast to succeed.
                get
                {
                    return ((System.Int64)(InvPtyId_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// IsEnable
            /// </summary>
            public System.Boolean IsEnable
            {
                // IsEnable maps to FISENABLE with a fixed-length string column type, the same
                // alias as MaterialAuxPty.IsEnable1, but it is registered on a different entity
                // type, so the two do not share a handle.
                get
                {
                    // Unboxing to Boolean throws if the stored value is null or not a bool.
                    return ((System.Boolean)(IsEnableProperty.GetValue(this.DataEntity)));
                }
            }
        }
        
        /// <summary>
        /// MaterialSale
        /// </summary>
        public class MaterialSale : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// salepriceunitid
            /// </summary>
            public static readonly DynamicProperty SalePriceUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SalePriceUnitId", BD_UNITType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// salepriceunitid
            /// </summary>
            public static readonly DynamicProperty SalePriceUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSALEPRICEUNITID" }});
            
            /// <summary>
            /// saleunitid
            /// </summary>
            public static readonly DynamicProperty SaleUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SaleUnitId", BD_UNITType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// saleunitid
            /// </summary>
            public static readonly DynamicProperty SaleUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SaleUnitId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSALEUNITID" }});
            
            /// <summary>
            /// .ctor
            /// </summary>
            public MaterialSale(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Wraps items of MATERIAL's MaterialSale collection, giving null for a null object.
            /// </summary>
            public static implicit operator MaterialSale(DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                return new MaterialSale(obj);
            }
            
            /// <summary>
            /// SalePriceUnitId
            /// </summary>
            public SAL_OUTSTOCK.BD_UNIT SalePriceUnitId
            {
                // SalePriceUnitId and SaleUnitId are two separate references to the same unit
                // entity type, BD_UNIT, each with its own id column.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_UNIT in the same way as
                    // MaterialBase.BaseUnitId.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(SalePriceUnitIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// SalePriceUnitId_Id
            /// </summary>
            public System.Int64 SalePriceUnitId_Id
            {
                // Scalar id from FSALEPRICEUNITID.
                get
                {
                    // Must be a boxed long; unboxing any other value throws.
                    return ((System.Int64)(SalePriceUnitId_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// SaleUnitId
            /// </summary>
            public SAL_OUTSTOCK.BD_UNIT SaleUnitId
            {
                // Object side of the sale unit pair, whose id is in FSALEUNITID.
                get
                {
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(SaleUnitIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// SaleUnitId_Id
            /// </summary>
            public System.Int64 SaleUnitId_Id
            {
                // Reading this id is independent of SalePriceUnitId_Id, so the two units can hold
                // different values.
                get
                {
                    return ((System.Int64)(SaleUnitId_IdProperty.GetValue(this.DataEntity)));
                }
            }
        }
        
        /// <summary>
        /// MaterialStock
        /// </summary>
        public class MaterialStock : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// auxunitid
            /// </summary>
            public static readonly DynamicProperty AuxUnitIDProperty = MaterialStockType.RegisterComplexProperty("AuxUnitID", BD_UNITType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// auxunitid
            /// </summary>
            public static readonly DynamicProperty AuxUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FAUXUNITID" }});
            
            /// <summary>
            /// ExpPeriod
            /// </summary>
            public static readonly DynamicProperty ExpPeriodProperty = MaterialStockType.RegisterSimpleProperty("ExpPeriod", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FEXPPERIOD" }});
            
            /// <summary>
            /// ExpUnit
            /// </summary>
            public static readonly DynamicProperty ExpUnitProperty = MaterialStockType.RegisterSimpleProperty("ExpUnit", typeof(System.String), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FEXPUNIT" }});
            
            /// <summary>
            /// IsBatchManage
            /// </summary>
            public static readonly DynamicProperty IsBatchManageProperty = MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(System.Boolean), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISBATCHMANAGE", DbType = System.Data.DbType.StringFixedLength }});
            
            /// <summary>
            /// IsExpParToFlot
            /// </summary>
            public static readonly DynamicProperty IsExpParToFlotProperty = MaterialStockType.RegisterSimpleProperty("IsExpParToFlot", typeof(System.Boolean), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISEXPPARTOFLOT", DbType = System.Data.DbType.StringFixedLength }});
            
            /// <summary>
            /// IsKFPeriod
            /// </summary>
            public static readonly DynamicProperty IsKFPeriodProperty = MaterialStockType.RegisterSimpleProperty("IsKFPeriod", typeof(System.Boolean), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FISKFPERIOD", DbType = System.Data.DbType.StringFixedLength }});
            
            /// <summary>
            /// 默认仓库
            /// </summary>
            public static readonly DynamicProperty StockIdProperty = MaterialStockType.RegisterComplexProperty("StockId", BD_STOCKType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// 默认仓库
            /// </summary>
            public static readonly DynamicProperty StockId_IdProperty = MaterialStockType.RegisterSimpleProperty("StockId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSTOCKID" }});
            
            /// <summary>
            /// 默认仓位
            /// </summary>
            public static readonly DynamicProperty StockPlaceIdProperty = MaterialStockType.RegisterComplexProperty("StockPlaceId", BD_FLEXVALUESDETAILType, false, new object[] {
                        new DbIgnoreAttribute()});
            
            /// <summary>
            /// 默认仓位
            /// </summary>
            public static readonly DynamicProperty StockPlaceId_IdProperty = MaterialStockType.RegisterSimpleProperty("StockPlaceId_Id", typeof(System.Int64), null, false, new object[] {
                        new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSTOCKPLACEID" }});
            
            /// <summary>
            /// .ctor
            /// </summary>
            public MaterialStock(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Wraps items of MATERIAL's MaterialStock collection, the largest view here, with five
            /// object/id or scalar groups.
            /// </summary>
            public static implicit operator MaterialStock(DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                return new MaterialStock(obj);
            }
            
            /// <summary>
            /// AuxUnitID
            /// </summary>
            public SAL_OUTSTOCK.BD_UNIT AuxUnitID
            {
                // AuxUnitID is a third BD_UNIT reference in this file, alongside BaseUnitId and
                // the two sale units.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_UNIT through the implicit conversion from
                    // DynamicObject.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(AuxUnitIDProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// AuxUnitID_Id
            /// </summary>
            public System.Int64 AuxUnitID_Id
            {
                // Scalar id from FAUXUNITID, unboxed as Int64.
                get
                {
                    return ((System.Int64)(AuxUnitID_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// ExpPeriod
            /// </summary>
            public System.Int64 ExpPeriod
            {
                // ExpPeriod is a plain Int64 column, FEXPPERIOD, with no referenced object.
                get
                {
                    // The unboxing cast requires a boxed long; a stored int or null would throw.
                    return ((System.Int64)(ExpPeriodProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// ExpUnit
            /// </summary>
            public string ExpUnit
            {
                // ExpUnit is stored as a string in FEXPUNIT, separately from ExpPeriod, so the two
                // values are read independently.
                get
                {
                    // A null stored value is returned as null rather than throwing.
                    return ((string)(ExpUnitProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// IsBatchManage
            /// </summary>
            public System.Boolean IsBatchManage
            {
                // IsBatchManage, IsExpParToFlot and IsKFPeriod all use fixed-length string columns
                // while being exposed as Boolean.
                get
                {
                    // Unboxing to Boolean throws if the stored value is not a bool.
                    return ((System.Boolean)(IsBatchManageProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// IsExpParToFlot
            /// </summary>
            public System.Boolean IsExpParToFlot
            {
                get
                {
                    // Reads FISEXPPARTOFLOT through its static handle on MaterialStockType.
                    return ((System.Boolean)(IsExpParToFlotProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// IsKFPeriod
            /// </summary>
            public System.Boolean IsKFPeriod
            {
                get
                {
                    // Reads FISKFPERIOD through its static handle on MaterialStockType.
                    return ((System.Boolean)(IsKFPeriodProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 默认仓库
            /// </summary>
            public SAL_OUTSTOCK.BD_STOCK StockId
            {
                // StockId points to a BD_STOCK entity. Its object property is marked
                // DbIgnoreAttribute, and the id is held in FSTOCKID.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_STOCK through an implicit conversion from
                    // DynamicObject.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(StockIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 默认仓库
            /// </summary>
            public System.Int64 StockId_Id
            {
                // Scalar stock id, unboxed as Int64.
                get
                {
                    return ((System.Int64)(StockId_IdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 默认仓位
            /// </summary>
            public SAL_OUTSTOCK.BD_FLEXVALUESDETAIL StockPlaceId
            {
                // StockPlaceId references BD_FLEXVALUESDETAIL rather than a stock type, with its
                // id stored in FSTOCKPLACEID.
                get
                {
                    // Converted to SAL_OUTSTOCK.BD_FLEXVALUESDETAIL through an implicit conversion
                    // from DynamicObject.
                    return ((Kingdee.BOS.Orm.DataEntity.DynamicObject)(StockPlaceIdProperty.GetValue(this.DataEntity)));
                }
            }
            
            /// <summary>
            /// 默认仓位
            /// </summary>
            public System.Int64 StockPlaceId_Id
            {
                get
                {
                    // Must be a boxed long for the unboxing cast to succeed.
                    return ((System.Int64)(StockPlaceId_IdProperty.GetValue(this.DataEntity)));
                }
            }
        }
        
        /// <summary>
        /// Organization
        /// </summary>
        public partial class Organization : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary>
            /// Id
            /// </summary>
            public static readonly DynamicProperty IdProperty;
            
            /// <summary>
            /// .ctor
            /// </summary>
            public Organization(DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// Organization derives from NameNumberView rather than IdView, and its IdProperty
            /// field is declared here without an initializer.
            /// </summary>
            public static implicit operator Organization(DynamicObject obj)
            {
                if ((obj == null))
                {
                    return null;
                }
                // Wraps the given object without copying it, so reads reflect the current state of
                // that DynamicObject.
                return new Organization(obj);
            }
            
            /// <summary>
            /// Id
            /// </summary>
            public System.Int64 Id
            {
                get
                {
                    // Reads Id through the static IdProperty handle, so that handle must hold a
                    // registered property before this getter is called. The value is then unboxed
                    // as Int64.
                    return ((System.Int64)(IdProperty.GetValue(this.DataEntity)));
                }
            }
        }
    }
}
