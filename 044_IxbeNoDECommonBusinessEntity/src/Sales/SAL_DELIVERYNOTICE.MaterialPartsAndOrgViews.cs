/*
 * Nested views wrap a DynamicObject record and read its fields through static DynamicProperty
 * handles, which each view's static constructor registers on a matching type object such as
 * MaterialSaleType. A reference to a unit, stock, warehouse place or material is registered twice:
 * as a complex property typed by another view's type object and marked DbIgnoreAttribute, and as a
 * companion "_Id" value whose SimplePropertyAttribute alias names the column holding the key. The
 * getters only read from the wrapped record and never write to it. Callers get a view by passing a
 * DynamicObject to its constructor or by implicit conversion, and the conversion turns a null
 * record into a null view.
 */
using System.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE : IdView
    {
        #region MaterialBase表单属性定义
        public partial class MaterialBase : IdView
        {
            /// <summary>
            /// Runs once, before MaterialBase is first used, and registers three reference and key
            /// pairs plus the ErpClsID string on MaterialBaseType.
            /// </summary>
            static MaterialBase()
            {
                BaseUnitIdProperty = MaterialBaseType.RegisterComplexProperty("BaseUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                BaseUnitId_IdProperty = MaterialBaseType.RegisterSimpleProperty("BaseUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FBASEUNITID" });
                CategoryIDProperty = MaterialBaseType.RegisterComplexProperty("CategoryID", BD_MATERIALCATEGORYType, false, new DbIgnoreAttribute());
                CategoryID_IdProperty = MaterialBaseType.RegisterSimpleProperty("CategoryID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FCATEGORYID" });
                ErpClsIDProperty = MaterialBaseType.RegisterSimpleProperty("ErpClsID", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FERPCLSID" });
                TaxTypeProperty = MaterialBaseType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                // Unlike every other companion key in this file, TaxType_Id is registered as a
                // string, so code reading it must not expect a long.
                TaxType_IdProperty = MaterialBaseType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FTAXTYPE" });
            }
        }
        #endregion
        
        #region MaterialInvPty表单属性定义
        /// <summary>
        /// Read-only view of one inventory-property entry of a material: the referenced BD_InvPty,
        /// its key and an enabled flag.
        /// </summary>
        public class MaterialInvPty : IdView
        {
            public static readonly DynamicProperty InvPtyIdProperty;
            public BD_InvPty InvPtyId
            {
                // The inner cast to DynamicObject makes the outer cast use a conversion defined
                // from DynamicObject rather than a plain reference cast of the stored value. The
                // same two-step cast is used by every reference getter in this file.
                get { return (BD_InvPty)(DynamicObject)InvPtyIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty InvPtyId_IdProperty;
            public long InvPtyId_Id
            {
                // This is an unboxing cast, so if GetValue yields null it throws
                // NullReferenceException rather than returning 0. The same holds for every long,
                // bool and decimal getter here.
                get { return (long)InvPtyId_IdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty IsEnableProperty;
            public bool IsEnable
            {
                // Exposed as bool even though the property is registered with a fixed-length
                // string database type in the static constructor.
                get { return (bool)IsEnableProperty.GetValue(this.DataEntity); } 
            }
            /// <summary>
            /// Allows assignments such as MaterialInvPty v = record; a null record gives a null
            /// view instead of a wrapper around null.
            /// </summary>
            public static implicit operator MaterialInvPty(DynamicObject obj)
            {
                if(obj == null) return null;
                return new MaterialInvPty(obj);
            }
            /// <summary>
            /// The record goes to IdView, and every getter reads it back through DataEntity.
            /// </summary>
            public MaterialInvPty(DynamicObject obj) : base(obj){}
            /// <summary>
            /// The runtime runs this before the first access to any static or instance member of
            /// the type, so the readonly property fields are assigned before any getter can use
            /// them.
            /// </summary>
            static MaterialInvPty()
            {
                InvPtyIdProperty = MaterialInvPtyType.RegisterComplexProperty("InvPtyId", BD_InvPtyType, false, new DbIgnoreAttribute());
                InvPtyId_IdProperty = MaterialInvPtyType.RegisterSimpleProperty("InvPtyId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FINVPTYID" });
                // Only the boolean flags carry DbType.StringFixedLength, which pairs a bool
                // property with a fixed-length string database type.
                IsEnableProperty = MaterialInvPtyType.RegisterSimpleProperty("IsEnable", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISENABLE", DbType = DbType.StringFixedLength });
            }
        }
        #endregion
        
        #region MaterialSale表单属性定义
        /// <summary>
        /// Read-only view of a material's sales settings: two decimal values and two unit
        /// references, each paired with its key.
        /// </summary>
        public class MaterialSale : IdView
        {
            public static readonly DynamicProperty OutStockLmtHProperty;
            public decimal OutStockLmtH
            {
                // Returned exactly as the record stores it. No range or order between OutStockLmtH
                // and OutStockLmtL is checked here.
                get { return (decimal)OutStockLmtHProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty OutStockLmtLProperty;
            public decimal OutStockLmtL
            {
                get { return (decimal)OutStockLmtLProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty SalePriceUnitIdProperty;
            public BD_UNIT SalePriceUnitId
            {
                // SalePriceUnitId and SaleUnitId are separate references, so a material's pricing
                // unit can differ from its selling unit.
                get { return (BD_UNIT)(DynamicObject)SalePriceUnitIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty SalePriceUnitId_IdProperty;
            public long SalePriceUnitId_Id
            {
                get { return (long)SalePriceUnitId_IdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty SaleUnitIdProperty;
            public BD_UNIT SaleUnitId
            {
                get { return (BD_UNIT)(DynamicObject)SaleUnitIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty SaleUnitId_IdProperty;
            public long SaleUnitId_Id
            {
                get { return (long)SaleUnitId_IdProperty.GetValue(this.DataEntity); } 
            }
            /// <summary>
            /// Same null-passing conversion as MaterialInvPty.
            /// </summary>
            public static implicit operator MaterialSale(DynamicObject obj)
            {
                if(obj == null) return null;
                return new MaterialSale(obj);
            }
            public MaterialSale(DynamicObject obj) : base(obj){}
            /// <summary>
            /// Registers each unit twice: the DbIgnore complex property typed by BD_UNITType, and
            /// its long key aliased to a column.
            /// </summary>
            static MaterialSale()
            {
                OutStockLmtHProperty = MaterialSaleType.RegisterSimpleProperty("OutStockLmtH", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FOUTSTOCKLMTH" });
                OutStockLmtLProperty = MaterialSaleType.RegisterSimpleProperty("OutStockLmtL", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FOUTSTOCKLMTL" });
                SalePriceUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SalePriceUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                SalePriceUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SalePriceUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSALEPRICEUNITID" });
                SaleUnitIdProperty = MaterialSaleType.RegisterComplexProperty("SaleUnitId", BD_UNITType, false, new DbIgnoreAttribute());
                SaleUnitId_IdProperty = MaterialSaleType.RegisterSimpleProperty("SaleUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSALEUNITID" });
            }
        }
        #endregion
        
        #region MaterialStock表单属性定义
        /// <summary>
        /// Read-only view of a material's stock settings: unit, warehouse and place references, an
        /// expiry value and unit, and three flags.
        /// </summary>
        public class MaterialStock : IdView
        {
            public static readonly DynamicProperty AuxUnitIDProperty;
            public BD_UNIT AuxUnitID
            {
                get { return (BD_UNIT)(DynamicObject)AuxUnitIDProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty AuxUnitID_IdProperty;
            public long AuxUnitID_Id
            {
                get { return (long)AuxUnitID_IdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty ExpPeriodProperty;
            /// <summary>
            /// ExpPeriod is a long and ExpUnit a string. This view does not combine them into a
            /// duration, so callers must read both.
            /// </summary>
            public long ExpPeriod
            {
                get { return (long)ExpPeriodProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty ExpUnitProperty;
            public string ExpUnit
            {
                // This is a reference cast, so a null value comes back as null instead of
                // throwing.
                get { return (string)ExpUnitProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty IsBatchManageProperty;
            public bool IsBatchManage
            {
                // IsBatchManage, IsExpParToFlot and IsKFPeriod are each stored through a
                // fixed-length string database type, as registered below.
                get { return (bool)IsBatchManageProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty IsExpParToFlotProperty;
            public bool IsExpParToFlot
            {
                get { return (bool)IsExpParToFlotProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty IsKFPeriodProperty;
            public bool IsKFPeriod
            {
                get { return (bool)IsKFPeriodProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty StockIdProperty;
            public BD_STOCK StockId
            {
                // StockId and StockPlaceId are independent references. Nothing here checks that
                // the place belongs to the stock.
                get { return (BD_STOCK)(DynamicObject)StockIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty StockId_IdProperty;
            public long StockId_Id
            {
                get { return (long)StockId_IdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty StockPlaceIdProperty;
            public BD_FLEXVALUESDETAIL StockPlaceId
            {
                // The place is typed as BD_FLEXVALUESDETAIL, not as a stock-specific type,
                // matching BD_FLEXVALUESDETAILType in its registration.
                get { return (BD_FLEXVALUESDETAIL)(DynamicObject)StockPlaceIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty StockPlaceId_IdProperty;
            public long StockPlaceId_Id
            {
                get { return (long)StockPlaceId_IdProperty.GetValue(this.DataEntity); } 
            }
            /// <summary>
            /// Same null-passing conversion as the other views.
            /// </summary>
            public static implicit operator MaterialStock(DynamicObject obj)
            {
                if(obj == null) return null;
                return new MaterialStock(obj);
            }
            public MaterialStock(DynamicObject obj) : base(obj){}
            /// <summary>
            /// Eleven properties are registered in one static constructor, so every getter of
            /// MaterialStock can rely on its field being assigned.
            /// </summary>
            static MaterialStock()
            {
                AuxUnitIDProperty = MaterialStockType.RegisterComplexProperty("AuxUnitID", BD_UNITType, false, new DbIgnoreAttribute());
                AuxUnitID_IdProperty = MaterialStockType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FAUXUNITID" });
                ExpPeriodProperty = MaterialStockType.RegisterSimpleProperty("ExpPeriod", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FEXPPERIOD" });
                ExpUnitProperty = MaterialStockType.RegisterSimpleProperty("ExpUnit", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FEXPUNIT" });
                // The three flags registered here and below share the fixed-length string database
                // type used for booleans throughout this file.
                IsBatchManageProperty = MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISBATCHMANAGE", DbType = DbType.StringFixedLength });
                IsExpParToFlotProperty = MaterialStockType.RegisterSimpleProperty("IsExpParToFlot", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISEXPPARTOFLOT", DbType = DbType.StringFixedLength });
                IsKFPeriodProperty = MaterialStockType.RegisterSimpleProperty("IsKFPeriod", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISKFPERIOD", DbType = DbType.StringFixedLength });
                StockIdProperty = MaterialStockType.RegisterComplexProperty("StockId", BD_STOCKType, false, new DbIgnoreAttribute());
                StockId_IdProperty = MaterialStockType.RegisterSimpleProperty("StockId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSTOCKID" });
                // The DbIgnore complex property and the FSTOCKPLACEID key below describe the same
                // place reference, so the two must stay paired when either is changed.
                StockPlaceIdProperty = MaterialStockType.RegisterComplexProperty("StockPlaceId", BD_FLEXVALUESDETAILType, false, new DbIgnoreAttribute());
                StockPlaceId_IdProperty = MaterialStockType.RegisterSimpleProperty("StockPlaceId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FSTOCKPLACEID" });
            }
        }
        #endregion
        
        #region Organization表单属性定义
        /// <summary>
        /// Unlike the material views, this one derives from NameNumberView and registers its own Id
        /// instead of inheriting one from IdView.
        /// </summary>
        public class Organization : NameNumberView
        {
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                // Throws NullReferenceException if the record carries no Id value, because the
                // result is unboxed to long.
                get { return (long)IdProperty.GetValue(this.DataEntity); } 
            }
            /// <summary>
            /// A null record gives a null Organization.
            /// </summary>
            public static implicit operator Organization(DynamicObject obj)
            {
                if(obj == null) return null;
                return new Organization(obj);
            }
            public Organization(DynamicObject obj) : base(obj){}
            static Organization()
            {
                // The Id properties are the only ones built with SimplePropertyAttribute(true);
                // the other simple properties use the parameterless form.
                IdProperty = OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FOrgID" });
            }
        }
        #endregion
        
        #region SAL_CUSTMATERIAL表单属性定义
        /// <summary>
        /// Read-only view of a customer-material record: its own Id plus a reference to a
        /// BD_MATERIAL and that material's key.
        /// </summary>
        public class SAL_CUSTMATERIAL : NameNumberView
        {
            public static readonly DynamicProperty IdProperty;
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty MaterialIdProperty;
            public BD_MATERIAL MaterialId
            {
                // Returns the referenced material through the DynamicObject conversion; the
                // record's own Id is read separately through IdProperty.
                get { return (BD_MATERIAL)(DynamicObject)MaterialIdProperty.GetValue(this.DataEntity); } 
            }
            public static readonly DynamicProperty MaterialId_IdProperty;
            public long MaterialId_Id
            {
                // The material key read here is separate from the record's own Id above, so the
                // two must not be confused when matching rows.
                get { return (long)MaterialId_IdProperty.GetValue(this.DataEntity); } 
            }
            /// <summary>
            /// A null record gives a null view.
            /// </summary>
            public static implicit operator SAL_CUSTMATERIAL(DynamicObject obj)
            {
                if(obj == null) return null;
                return new SAL_CUSTMATERIAL(obj);
            }
            public SAL_CUSTMATERIAL(DynamicObject obj) : base(obj){}
            /// <summary>
            /// Registers the record's own key with the (true) attribute form, then the material
            /// reference pair.
            /// </summary>
            static SAL_CUSTMATERIAL()
            {
                IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
                MaterialIdProperty = SAL_CUSTMATERIALType.RegisterComplexProperty("MaterialId", BD_MATERIALType, false, new DbIgnoreAttribute());
                // The key that pairs with MaterialId; like the other companion keys it is a long
                // mapped through its alias.
                MaterialId_IdProperty = SAL_CUSTMATERIALType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FMATERIALID" });
            }
        }
        #endregion
    }
}
