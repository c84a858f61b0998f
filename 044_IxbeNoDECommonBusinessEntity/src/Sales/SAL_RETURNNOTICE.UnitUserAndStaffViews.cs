/*
 * Wraps ORM dynamic objects for a sales return notice in typed views, one nested class per related
 * record: unit, unit conversion, user, operator group, salesman and warehouse worker, plus a
 * financial view. Each class registers its DynamicProperty descriptors on a type object owned by
 * SAL_RETURNNOTICE inside a static constructor. C# runs that constructor before the first instance
 * or static member is used, so a getter never sees an unset descriptor. Getters read values from
 * the wrapped DataEntity by descriptor and cast them. An implicit operator lets a DynamicObject be
 * assigned straight to a view, with null mapped to null.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNNOTICE : Kingdee.BOS.Core.Util.IdView
    {
/// <summary>
/// 源财务IdView类
/// </summary>
public partial class SAL_RETURNNOTICEFIN : Kingdee.BOS.Core.Util.IdView {
/// <summary>
/// Registers the financial fields on SAL_RETURNNOTICEFINType. Amounts and the rate are decimal
/// columns. Each reference is registered in two parts: a complex property marked DbIgnore that
/// holds the linked object, and a matching _Id long property that carries the column alias. Only
/// the _Id half maps to a database column, so changing an alias changes just that half's mapping.
/// </summary>
static SAL_RETURNNOTICEFIN () {
BillAllAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAllAmount", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLALLAMOUNT"});
BillAllAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLALLAMOUNT_LC"});
BillAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAmount", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLAMOUNT"});
BillAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillAmount_LC", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLAMOUNT_LC"});
BillTaxAmountProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillTaxAmount", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLTAXAMOUNT"});
BillTaxAmount_LCProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FBILLTAXAMOUNT_LC"});
ChageConditionProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ChageCondition", SAL_RETURNNOTICE.ConditionType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
ChageCondition_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ChageCondition_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FCHAGECONDITION"});
DiscountListIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("DiscountListId", SAL_RETURNNOTICE.SAL_DISCOUNTLISTType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
DiscountListId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FDISCOUNTLISTID"});
ExchangeRateProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ExchangeRate", typeof(System.Decimal), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FEXCHANGERATE"});
ExchangeTypeIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ExchangeTypeId", SAL_RETURNNOTICE.BD_RATETYPEType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
ExchangeTypeId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ExchangeTypeId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FEXCHANGETYPEID"});
// The boolean is mapped through DbType to a fixed-length string column, so its stored form is text
// rather than a numeric bit.
IsIncludedTaxProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("IsIncludedTax", typeof(System.Boolean), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FISINCLUDEDTAX", DbType = System.Data.DbType.StringFixedLength});
LocalCurrIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("LocalCurrId", SAL_RETURNNOTICE.BD_CURRENCYType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
LocalCurrId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("LocalCurrId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FLOCALCURRID"});
PriceListIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("PriceListId", SAL_RETURNNOTICE.SAL_PRICELISTType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
PriceListId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("PriceListId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FPRICELISTID"});
ReceiptOrgIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("ReceiptOrgId", SAL_RETURNNOTICE.OrganizationType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
ReceiptOrgId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("ReceiptOrgId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FRECEIPTORGID"});
SettleCurrIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleCurrId", SAL_RETURNNOTICE.BD_CURRENCYType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
SettleCurrId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleCurrId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FSETTLECURRID"});
SettleOrgIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleOrgId", SAL_RETURNNOTICE.OrganizationType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
SettleOrgId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleOrgId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FSETTLEORGID"});
SettleTypeIdProperty = SAL_RETURNNOTICEFINType.RegisterComplexProperty("SettleTypeId", SAL_RETURNNOTICE.BD_SETTLETYPEType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
SettleTypeId_IdProperty = SAL_RETURNNOTICEFINType.RegisterSimpleProperty("SettleTypeId_Id", typeof(System.Int64), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute{
Alias ="FSETTLETYPEID"});
}
}

/// <summary>
/// 计量单位IdView类
/// </summary>
public class UNIT : Kingdee.BOS.Core.Util.NameNumberMasterIdView {
/// <summary>
/// Descriptors are assigned once in the static constructor and shared by every UNIT instance; only
/// the wrapped DataEntity differs from one instance to the next.
/// </summary>
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PrecisionProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty UNITCONVERTRATEListProperty;
Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.UNITCONVERTRATE> _UNITCONVERTRATEList;
public UNIT (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
/// <summary>
/// Null maps to null rather than to a view over nothing, so callers can assign a possibly missing
/// reference directly and test the result for null.
/// </summary>
public static implicit operator UNIT (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new UNIT(obj): null;
}
public long Id {
// This is an unboxing cast. A null stored value throws NullReferenceException, and a boxed value
// of another numeric type throws InvalidCastException, because unboxing requires exactly long.
get { return (long)IdProperty.GetValue(this.DataEntity);}
}
public long Precision {
get { return (long)PrecisionProperty.GetValue(this.DataEntity);}
}
public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.UNITCONVERTRATE> UNITCONVERTRATEList {
get {
// Builds the view collection on first access and reuses it afterwards. If the collection object
// inside DataEntity is later replaced, this cached view still wraps the old one. The cast throws
// InvalidCastException if the stored value is not a DynamicObjectCollection.
_UNITCONVERTRATEList = _UNITCONVERTRATEList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<UNITCONVERTRATE>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)UNITCONVERTRATEListProperty.GetValue(this.DataEntity));
return _UNITCONVERTRATEList;}
}
static UNIT () {
// Only the Id registrations in this file pass true to the SimplePropertyAttribute constructor;
// Precision and every other column use the parameterless form.
IdProperty = SAL_RETURNNOTICE.UNITType.RegisterSimpleProperty("Id", typeof(long), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias = "FUNITID"});
PrecisionProperty = SAL_RETURNNOTICE.UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias = "FPRECISION"});
// Registered under the name UNITCONVERTRATE, not the C# property name UNITCONVERTRATEList. Its
// elements use UNITCONVERTRATEType, the same type object on which the UNITCONVERTRATE view
// registers ConvertType.
UNITCONVERTRATEListProperty = SAL_RETURNNOTICE.UNITType.RegisterCollectionProperty("UNITCONVERTRATE", SAL_RETURNNOTICE.UNITCONVERTRATEType, null);
}
}

/// <summary>
/// 计量单位转换IdView类
/// </summary>
public class UNITCONVERTRATE : Kingdee.BOS.Core.Util.IdView {
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ConvertTypeProperty;
public UNITCONVERTRATE (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
public static implicit operator UNITCONVERTRATE (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new UNITCONVERTRATE(obj): null;
}
public string ConvertType {
// Unlike the long getters, the string cast lets null through, so a missing ConvertType comes back
// as null instead of throwing.
get { return (string)ConvertTypeProperty.GetValue(this.DataEntity);}
}
static UNITCONVERTRATE () {
ConvertTypeProperty = SAL_RETURNNOTICE.UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias = "FCONVERTTYPE"});
}
}

/// <summary>
/// 名称IdView类
/// </summary>
public class User : Kingdee.BOS.Core.Util.IdView {
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty NameProperty;
public User (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
public static implicit operator User (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new User(obj): null;
}
public string Name {
get { return (string)NameProperty.GetValue(this.DataEntity);}
}
static User () {
// Name is read from the FNAME column through the UserType descriptor, which every User instance
// shares.
NameProperty = SAL_RETURNNOTICE.UserType.RegisterSimpleProperty("Name", typeof(string), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias = "FNAME"});
}
}

/// <summary>
/// 运营组织表IdView类
/// </summary>
public class V_BD_OPERATORGROUP : Kingdee.BOS.Core.Util.NameNumberView {
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
public V_BD_OPERATORGROUP (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
public static implicit operator V_BD_OPERATORGROUP (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new V_BD_OPERATORGROUP(obj): null;
}
public long Id {
get { return (long)IdProperty.GetValue(this.DataEntity);}
}
static V_BD_OPERATORGROUP () {
// Id here maps to FEntryId, while V_BD_SALESMAN maps its Id to FID, so the key column differs
// between these otherwise similar views.
IdProperty = SAL_RETURNNOTICE.V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias = "FEntryId"});
}
}

/// <summary>
/// 业务员IdView类
/// </summary>
public class V_BD_SALESMAN : Kingdee.BOS.Core.Util.NameNumberView {
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BD_SALESMANENTRYListProperty;
Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_SALESMANENTRY> _BD_SALESMANENTRYList;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DeptIdProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DeptId_IdProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
public V_BD_SALESMAN (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
public static implicit operator V_BD_SALESMAN (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new V_BD_SALESMAN(obj): null;
}
public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_SALESMANENTRY> BD_SALESMANENTRYList {
get {
// Uses the same lazy caching as UNITCONVERTRATEList: the view is created once per instance from
// the BD_SALESMANENTRY collection and reused on later reads.
_BD_SALESMANENTRYList = _BD_SALESMANENTRYList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<BD_SALESMANENTRY>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)BD_SALESMANENTRYListProperty.GetValue(this.DataEntity));
return _BD_SALESMANENTRYList;}
}
public SAL_RETURNNOTICE.BD_Department DeptId {
// DeptId gives the linked department as a BD_Department view, while DeptId_Id gives only its long
// key from FDEPTID. Because the complex property is DbIgnore, the key is the only half tied to a
// column.
get { return (SAL_RETURNNOTICE.BD_Department)((Kingdee.BOS.Orm.DataEntity.DynamicObject)DeptIdProperty.GetValue(this.DataEntity));}
}
public long DeptId_Id {
get { return (long)DeptId_IdProperty.GetValue(this.DataEntity);}
}
public long Id {
get { return (long)IdProperty.GetValue(this.DataEntity);}
}
static V_BD_SALESMAN () {
BD_SALESMANENTRYListProperty = SAL_RETURNNOTICE.V_BD_SALESMANType.RegisterCollectionProperty("BD_SALESMANENTRY", SAL_RETURNNOTICE.BD_SALESMANENTRYType, null);
DeptIdProperty = SAL_RETURNNOTICE.V_BD_SALESMANType.RegisterComplexProperty("DeptId", SAL_RETURNNOTICE.BD_DepartmentType, false,new Kingdee.BOS.Orm.DataEntity.DbIgnoreAttribute());
DeptId_IdProperty = SAL_RETURNNOTICE.V_BD_SALESMANType.RegisterSimpleProperty("DeptId_Id", typeof(long), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() {Alias = "FDEPTID"});
IdProperty = SAL_RETURNNOTICE.V_BD_SALESMANType.RegisterSimpleProperty("Id", typeof(long), null, false,new Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) {Alias = "FID"});
}
}

/// <summary>
/// 仓管员IdView类
/// </summary>
public partial class V_BD_WAREHOUSEWORKERS : Kingdee.BOS.Core.Util.NameNumberView {
/// <summary>
/// Static descriptors for the warehouse worker's entry collection, department reference, department
/// key and Id, following the same shape as V_BD_SALESMAN. _BD_WHYENTRYList is the per-instance
/// cache for the entry view.
/// </summary>
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty BD_WHYENTRYListProperty;
Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.BD_WHYENTRY> _BD_WHYENTRYList;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DEPTIDProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DEPTID_IdProperty;
public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty;
public V_BD_WAREHOUSEWORKERS (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : base (obj) {}
public static implicit operator V_BD_WAREHOUSEWORKERS (Kingdee.BOS.Orm.DataEntity.DynamicObject obj) {
return obj != null ? new V_BD_WAREHOUSEWORKERS(obj): null;
}
}
}
}
