/*
 * Exposes typed, read-only views over Kingdee BOS dynamic objects for the records a return notice
 * refers to, such as material plan entries, operator groups, rate, tax, settlement, unit, price
 * and discount data. Each nested class registers its fields once as static DynamicProperty
 * descriptors on its dynamic type, mapping a property name to a database column alias. Each getter
 * reads the value from the wrapped DataEntity through its descriptor and casts it. Reference
 * fields come in pairs: a complex property marked DbIgnore yields the related object, and a simple
 * _Id property holds the stored key column. Implicit conversions let a raw DynamicObject be used
 * wherever a view is expected, with null staying null.
 */
#pragma warning disable 1591

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using System;
    using System.Data;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;

    public partial class SAL_RETURNNOTICE : IdView
    {
        public partial class BD_MaterialPlanEntry : IdView
        {
            /// <summary>
            /// Returns the related plan BOM as a typed view. The value is cast to DynamicObject
            /// first so that a conversion from DynamicObject to ENG_BOM can apply to it.
            /// </summary>
            public ENG_BOM PlanBOMId
            { 
            	get { return (ENG_BOM)(DynamicObject)PlanBOMIdProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// This is the stored key behind PlanBOMId, read from column FPLANBOMID. Unboxing to
            /// Int64 throws if the slot holds null or a boxed value of another numeric type, such
            /// as an Int32.
            /// </summary>
            public Int64 PlanBOMId_Id
            { 
            	get { return (Int64)PlanBOMId_IdProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// Registers both plan BOM descriptors the first time the class is used, so they exist
            /// before any instance getter reads through them. Only the key is mapped to a column,
            /// while the complex BOM property carries DbIgnoreAttribute.
            /// </summary>
            static BD_MaterialPlanEntry()
            {
            	PlanBOMIdProperty = BD_MaterialPlanEntryType.RegisterComplexProperty("PlanBOMId", ENG_BOMType, false, new DbIgnoreAttribute());
            	PlanBOMId_IdProperty = BD_MaterialPlanEntryType.RegisterSimpleProperty("PlanBOMId_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FPLANBOMID" });
            }
        }

        public partial class BD_OperatorGroup : NameNumberView
        {
            /// <summary>
            /// Lets a DynamicObject be assigned or cast straight to this view. A null object gives
            /// null rather than a view with no entity, and each conversion builds a new wrapper, so
            /// two conversions of the same object are not the same instance.
            /// </summary>
            public static implicit operator BD_OperatorGroup(DynamicObject obj)
            {
            	return obj != null ? new BD_OperatorGroup(obj) : null;
            }

            public BD_OperatorGroup(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// Of the registrations in this file, only the Id ones pass true to the
            /// SimplePropertyAttribute constructor. Here the Id maps to column FEntryId.
            /// </summary>
            public static readonly DynamicProperty IdProperty = BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryId" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_RATETYPE : NameNumberMasterIdView
        {
            public static implicit operator BD_RATETYPE(DynamicObject obj)
            {
            	return obj != null ? new BD_RATETYPE(obj) : null;
            }

            public BD_RATETYPE(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// Read from column FDIGITS. The same unboxing rule as the other Int64 getters applies:
            /// a null slot throws instead of returning zero.
            /// </summary>
            public static readonly DynamicProperty DigitsProperty = BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FDIGITS" });
            public Int64 Digits
            { 
            	get { return (Int64)DigitsProperty.GetValue(DataEntity); } 
            }

            public static readonly DynamicProperty IdProperty = BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FRATETYPEID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// Mapped to column FREVERSEDIGITS and registered on the same dynamic type as Digits.
            /// </summary>
            public static readonly DynamicProperty ReverseDigitsProperty = BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FREVERSEDIGITS" });
            public Int64 ReverseDigits
            { 
            	get { return (Int64)ReverseDigitsProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_RecCondition : NameNumberView
        {
            public static implicit operator BD_RecCondition(DynamicObject obj)
            {
            	return obj != null ? new BD_RecCondition(obj) : null;
            }

            public BD_RecCondition(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_RecConditionType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_SAL_DiscountList : NameNumberMasterIdView
        {
            public static implicit operator BD_SAL_DiscountList(DynamicObject obj)
            {
            	return obj != null ? new BD_SAL_DiscountList(obj) : null;
            }

            public BD_SAL_DiscountList(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_SAL_DiscountListType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_SAL_PriceList : NameNumberMasterIdView
        {
            public static implicit operator BD_SAL_PriceList(DynamicObject obj)
            {
            	return obj != null ? new BD_SAL_PriceList(obj) : null;
            }

            public BD_SAL_PriceList(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_SAL_PriceListType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_Saler : NameNumberView
        {
            public static implicit operator BD_Saler(DynamicObject obj)
            {
            	return obj != null ? new BD_Saler(obj) : null;
            }

            public BD_Saler(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_SalerType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_SALESMANENTRY : IdView
        {
            public static implicit operator BD_SALESMANENTRY(DynamicObject obj)
            {
            	return obj != null ? new BD_SALESMANENTRY(obj) : null;
            }

            public BD_SALESMANENTRY(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// The property is typed Boolean in the entity, but its column is declared with
            /// DbType.StringFixedLength. Converting between the stored string and the Boolean is
            /// left to the ORM, and the getter only unboxes the result.
            /// </summary>
            public static readonly DynamicProperty ISDEFAULTProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("ISDEFAULT", typeof(Boolean), null, false, new SimplePropertyAttribute() { Alias = "FISDEFAULT", DbType = DbType.StringFixedLength });
            public Boolean ISDEFAULT
            { 
            	get { return (Boolean)ISDEFAULTProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// A DbIgnore reference to an operator group. The getter goes through the
            /// BD_OperatorGroup implicit conversion, so an empty reference returns null and a set
            /// one returns a fresh view on each read.
            /// </summary>
            public static readonly DynamicProperty OPERATORGROUPIDProperty = BD_SALESMANENTRYType.RegisterComplexProperty("OPERATORGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
            public BD_OperatorGroup OPERATORGROUPID
            { 
            	get { return (BD_OperatorGroup)(DynamicObject)OPERATORGROUPIDProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// The stored operator group key in column FOPERATORGROUPID. It is the persisted half
            /// of the pair with OPERATORGROUPID.
            /// </summary>
            public static readonly DynamicProperty OPERATORGROUPID_IdProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("OPERATORGROUPID_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FOPERATORGROUPID" });
            public Int64 OPERATORGROUPID_Id
            { 
            	get { return (Int64)OPERATORGROUPID_IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_SETTLETYPE : NameNumberMasterIdView
        {
            public static implicit operator BD_SETTLETYPE(DynamicObject obj)
            {
            	return obj != null ? new BD_SETTLETYPE(obj) : null;
            }

            public BD_SETTLETYPE(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_SETTLETYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_TAXMIX : NameNumberMasterIdView
        {
            /// <summary>
            /// Registers the child entry rows as a collection property whose items have the
            /// BD_TAXMIXENTRY dynamic type.
            /// </summary>
            public static readonly DynamicProperty BD_TAXMIXENTRYListProperty = BD_TAXMIXType.RegisterCollectionProperty("BD_TAXMIXENTRY", BD_TAXMIXENTRYType, null, new object[0]);
            /// <summary>
            /// Holds the wrapper built on first access. It stays null until BD_TAXMIXENTRYList is
            /// read.
            /// </summary>
            private DynamicObjectViewCollection<BD_TAXMIXENTRY> _BD_TAXMIXENTRYList;
            public DynamicObjectViewCollection<BD_TAXMIXENTRY> BD_TAXMIXENTRYList
            { 
            	get 
            	{ 
            		// Builds the view collection lazily on first read and then reuses it. Later
            		// reads return the same wrapper bound to the collection object fetched the
            		// first time, rather than fetching it again from DataEntity.
            		_BD_TAXMIXENTRYList = _BD_TAXMIXENTRYList ?? new DynamicObjectViewCollection<BD_TAXMIXENTRY>((DynamicObjectCollection)BD_TAXMIXENTRYListProperty.GetValue(DataEntity));
            		return _BD_TAXMIXENTRYList;
            	} 
            }
            public static implicit operator BD_TAXMIX(DynamicObject obj)
            {
            	return obj != null ? new BD_TAXMIX(obj) : null;
            }

            public BD_TAXMIX(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_TAXMIXType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FTAXMIXID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_TAXMIXENTRY : IdView
        {
            /// <summary>
            /// References an assistant data item through the BOS_ASSISTANTDATA_SELECT type. Like
            /// the other complex properties, it is not persisted itself.
            /// </summary>
            public static readonly DynamicProperty TaxBenchMarkProperty = BD_TAXMIXENTRYType.RegisterComplexProperty("TaxBenchMark", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
            public BOS_ASSISTANTDATA_SELECT TaxBenchMark
            { 
            	get { return (BOS_ASSISTANTDATA_SELECT)(DynamicObject)TaxBenchMarkProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// Unlike the Int64 keys elsewhere in this file, this reference key is a String stored
            /// in FTAXBENCHMARK. A missing value comes back as null rather than throwing.
            /// </summary>
            public static readonly DynamicProperty TaxBenchMark_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMark_Id", typeof(String), null, false, new SimplePropertyAttribute() { Alias = "FTAXBENCHMARK" });
            public String TaxBenchMark_Id
            { 
            	get { return (String)TaxBenchMark_IdProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// Read as Decimal from FTAXBENCHMARKCORRVALUE. Unboxing needs an actual boxed decimal,
            /// so a null or a double in the slot would throw.
            /// </summary>
            public static readonly DynamicProperty TaxBenchMarkCorrValueProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxBenchMarkCorrValue", typeof(Decimal), null, false, new SimplePropertyAttribute() { Alias = "FTAXBENCHMARKCORRVALUE" });
            public Decimal TaxBenchMarkCorrValue
            { 
            	get { return (Decimal)TaxBenchMarkCorrValueProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// Reference to the tax rate for this entry. Reads pass through the BD_TaxRate implicit
            /// conversion.
            /// </summary>
            public static readonly DynamicProperty TaxRateIDProperty = BD_TAXMIXENTRYType.RegisterComplexProperty("TaxRateID", BD_TaxRateType, false, new DbIgnoreAttribute());
            public BD_TaxRate TaxRateID
            { 
            	get { return (BD_TaxRate)(DynamicObject)TaxRateIDProperty.GetValue(DataEntity); } 
            }

            /// <summary>
            /// The stored tax rate key in column FTAXRATEID, paired with TaxRateID.
            /// </summary>
            public static readonly DynamicProperty TaxRateID_IdProperty = BD_TAXMIXENTRYType.RegisterSimpleProperty("TaxRateID_Id", typeof(Int64), null, false, new SimplePropertyAttribute() { Alias = "FTAXRATEID" });
            public Int64 TaxRateID_Id
            { 
            	get { return (Int64)TaxRateID_IdProperty.GetValue(DataEntity); } 
            }
            /// <summary>
            /// Wraps a non-null DynamicObject as an entry view. The typed collection items are
            /// views of this class, and null passes through unchanged.
            /// </summary>
            public static implicit operator BD_TAXMIXENTRY(DynamicObject obj)
            {
            	return obj != null ? new BD_TAXMIXENTRY(obj) : null;
            }

            public BD_TAXMIXENTRY(DynamicObject obj): base(obj) 
            {
            }
        }

        public partial class BD_TaxRate : NameNumberMasterIdView
        {
            public static implicit operator BD_TaxRate(DynamicObject obj)
            {
            	return obj != null ? new BD_TaxRate(obj) : null;
            }

            public BD_TaxRate(DynamicObject obj): base(obj) 
            {
            }

            public static readonly DynamicProperty IdProperty = BD_TaxRateType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_TAXTYPE : NameNumberMasterIdView
        {
            public static implicit operator BD_TAXTYPE(DynamicObject obj)
            {
            	return obj != null ? new BD_TAXTYPE(obj) : null;
            }

            public BD_TAXTYPE(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// The tax type key maps to column FTAXTYPEID, unlike the many views in this file whose
            /// Id maps to FID.
            /// </summary>
            public static readonly DynamicProperty IdProperty = BD_TAXTYPEType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FTAXTYPEID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_UNIT : NameNumberMasterIdView
        {
            public static implicit operator BD_UNIT(DynamicObject obj)
            {
            	return obj != null ? new BD_UNIT(obj) : null;
            }

            public BD_UNIT(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// Maps the unit key to FUNITID. Like the other Id getters, it reads the value straight
            /// from the wrapped entity on each call.
            /// </summary>
            public static readonly DynamicProperty IdProperty = BD_UNITType.RegisterSimpleProperty("Id", typeof(Int64), null, false, new SimplePropertyAttribute(true) { Alias = "FUNITID" });
            public Int64 Id
            { 
            	get { return (Int64)IdProperty.GetValue(DataEntity); } 
            }
        }

        public partial class BD_WHYENTRY : IdView
        {
            public static implicit operator BD_WHYENTRY(DynamicObject obj)
            {
            	return obj != null ? new BD_WHYENTRY(obj) : null;
            }

            public BD_WHYENTRY(DynamicObject obj): base(obj) 
            {
            }

            /// <summary>
            /// The descriptor is given no value at its declaration. The getter therefore works only
            /// after FISDEFAULTProperty has been assigned a registered property, and before that
            /// GetValue would be called on a null field.
            /// </summary>
            public static readonly DynamicProperty FISDEFAULTProperty;
            public Boolean FISDEFAULT
            { 
            	get { return (Boolean)FISDEFAULTProperty.GetValue(DataEntity); } 
            }

            public static readonly DynamicProperty OPERATORGROUPIDProperty;

            public static readonly DynamicProperty OPERATORGROUPID_IdProperty;
        }
    }
}
