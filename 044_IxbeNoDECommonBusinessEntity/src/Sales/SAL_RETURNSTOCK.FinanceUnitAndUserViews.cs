/*
 * Wraps the dynamic ORM records behind a sales return bill as typed views: its finance data,
 * supplier, unit of measure with its conversion rates, user, operator group entry and salesman.
 * Each view registers DynamicProperty descriptors on its dynamic type, naming the property, its
 * CLR type and its column alias. Its accessors then read from, or write to, the wrapped DataEntity
 * through those descriptors. Implicit operators turn a DynamicObject into the matching view, and
 * child collections are wrapped once and then cached on the view.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Data;

using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 销售退货单
    /// </summary>
    public partial class SAL_RETURNSTOCK
    {
        /// <summary>
        /// 销售退货单财务信息
        /// </summary>
        public partial class SAL_RETURNSTOCKFIN : IdView
        {
            /// <summary>
            /// Runs once, before the class is first used, so every descriptor it assigns is set
            /// before any accessor of SAL_RETURNSTOCKFIN can read through it.
            /// </summary>
            static SAL_RETURNSTOCKFIN()
            {
                // Each amount is registered as a decimal and has a sibling with the _LC suffix,
                // mapped to the column of the same name plus _LC; for example, BillAllAmount maps
                // to FBILLALLAMOUNT and BillAllAmount_LC to FBILLALLAMOUNT_LC.
                BillAllAmountProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillAllAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLALLAMOUNT" } });
                BillAllAmount_LCProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillAllAmount_LC", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLALLAMOUNT_LC" } });
                BillAmountProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLAMOUNT" } });
                BillAmount_LCProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillAmount_LC", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLAMOUNT_LC" } });
                BillCostAmountProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillCostAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLCOSTAMOUNT" } });
                BillCostAmount_LCProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillCostAmount_LC", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLCOSTAMOUNT_LC" } });
                BillTaxAmountProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillTaxAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLTAXAMOUNT" } });
                BillTaxAmount_LCProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("BillTaxAmount_LC", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FBILLTAXAMOUNT_LC" } });
                // Reference fields come in pairs: the complex property holds the referenced record
                // and carries DbIgnoreAttribute, so it has no column of its own, while the long
                // DiscountListId_Id on the next line stores the key in FDISCOUNTLISTID.
                DiscountListIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("DiscountListId", SAL_DISCOUNTLISTType, false, new object[] { new DbIgnoreAttribute() });
                DiscountListId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("DiscountListId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNTLISTID" } });
                // ExchangeRate is a plain decimal column, unlike ExchangeTypeId just below, which
                // is a reference pair typed by BD_RATETYPEType.
                ExchangeRateProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("ExchangeRate", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FEXCHANGERATE" } });
                ExchangeTypeIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("ExchangeTypeId", BD_RATETYPEType, false, new object[] { new DbIgnoreAttribute() });
                ExchangeTypeId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("ExchangeTypeId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FEXCHANGETYPEID" } });
                // The bool is declared with DbType.StringFixedLength, which tells the mapping that
                // FISINCLUDEDTAX is a fixed-length string column rather than a numeric or bit
                // column.
                IsIncludedTaxProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("IsIncludedTax", typeof(bool), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FISINCLUDEDTAX", DbType = DbType.StringFixedLength } });
                // LocalCurrId and SettleCurrId both use BD_CURRENCYType, so one bill can reference
                // two different currency records through FLOCALCURRID and FSETTLECURRID.
                LocalCurrIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("LocalCurrId", BD_CURRENCYType, false, new object[] { new DbIgnoreAttribute() });
                LocalCurrId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("LocalCurrId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FLOCALCURRID" } });
                // Registered as a long and mapped to FPRECISION, the same alias the UNIT view uses
                // for its own precision.
                PrecisionProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("Precision", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FPRECISION" } });
                PriceListIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("PriceListId", SAL_PRICELISTType, false, new object[] { new DbIgnoreAttribute() });
                PriceListId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("PriceListId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FPRICELISTID" } });
                // The property name keeps the upper-case spelling RECEIPTCONDITIONID, and the
                // descriptor is looked up by that exact name, so any rename must match it.
                RECEIPTCONDITIONIDProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("RECEIPTCONDITIONID", ConditionType, false, new object[] { new DbIgnoreAttribute() });
                RECEIPTCONDITIONID_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("RECEIPTCONDITIONID_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIPTCONDITIONID" } });
                // ReceiptOrgId and SettleOrgId share OrganizationType and differ only in their key
                // columns, FRECEIPTORGID and FSETTLEORGID.
                ReceiptOrgIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("ReceiptOrgId", OrganizationType, false, new object[] { new DbIgnoreAttribute() });
                ReceiptOrgId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("ReceiptOrgId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FRECEIPTORGID" } });
                SettleCurrIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("SettleCurrId", BD_CURRENCYType, false, new object[] { new DbIgnoreAttribute() });
                SettleCurrId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("SettleCurrId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSETTLECURRID" } });
                SettleOrgIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("SettleOrgId", OrganizationType, false, new object[] { new DbIgnoreAttribute() });
                SettleOrgId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("SettleOrgId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSETTLEORGID" } });
                // SettleTypeId is the last reference pair; its key is stored in FSETTLETYPEID.
                SettleTypeIdProperty = SAL_RETURNSTOCKFINType.RegisterComplexProperty("SettleTypeId", BD_SETTLETYPEType, false, new object[] { new DbIgnoreAttribute() });
                SettleTypeId_IdProperty = SAL_RETURNSTOCKFINType.RegisterSimpleProperty("SettleTypeId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSETTLETYPEID" } });
            }
        }
        /// <summary>
        /// 供应商
        /// </summary>
        public class Supplier : NameNumberMasterIdView
        {
            /// <summary>
            /// 内码
            /// </summary>
            public static readonly DynamicProperty IdProperty = SupplierType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FSupplierId" } });

            /// <summary>
            /// Wraps an existing record without copying it, so every accessor reads and writes that
            /// same object.
            /// </summary>
            public Supplier(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// Supplier is the only view here with an overload that also takes a form model; the
            /// model is handed to the base class unchanged.
            /// </summary>
            public Supplier(IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }
            /// <summary>
            /// A null record converts to a null view. Any other record gets a new wrapper on each
            /// conversion, so two conversions of one record give two view objects over the same
            /// data.
            /// </summary>
            public static implicit operator SAL_RETURNSTOCK.Supplier(DynamicObject obj)
            {
                return (obj == null) ? null : new SAL_RETURNSTOCK.Supplier(obj);
            }

            /// <summary>
            /// 内码
            /// </summary>
            public long Id
            {
                get
                {
                    // The stored value is unboxed with a (long) cast, so a null or a value boxed
                    // as a different numeric type makes this throw InvalidCastException instead of
                    // returning 0.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes into the wrapped record itself, so the new Id is also seen by any
                    // other view over the same record.
                    IdProperty.SetValue(this.DataEntity, value);
                }
            }
        }
        /// <summary>
        /// 计量单位
        /// </summary>
        public class UNIT : NameNumberMasterIdView
        {
            /// <summary>
            /// 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty = UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FUNITID" } });


            /// <summary>
            /// 计量单位精度
            /// </summary>
            public static readonly DynamicProperty PrecisionProperty = UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FPRECISION" } });


            /// <summary>
            /// 单位换算率
            /// </summary>
            public static readonly DynamicProperty UNITCONVERTRATEListProperty = UNITType.RegisterCollectionProperty("UNITCONVERTRATE", UNITCONVERTRATEType, (Type)null, new object[0]);

            /// <summary>
            /// Holds the collection view after its first read and stays null until
            /// UNITCONVERTRATEList is accessed.
            /// </summary>
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.UNITCONVERTRATE> _UNITCONVERTRATEList;
            /// <summary>
            /// UNIT takes only a record, and it exposes no setters, so its data can be read through
            /// this view but not changed.
            /// </summary>
            public UNIT(DynamicObject obj)
                : base(obj)
            {
            }
            /// <summary>
            /// A null record converts to null; otherwise a new UNIT wraps the given record.
            /// </summary>
            public static implicit operator SAL_RETURNSTOCK.UNIT(DynamicObject obj)
            {
                return (obj == null) ? null : new SAL_RETURNSTOCK.UNIT(obj);
            }

            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // The key is read from the FUNITID column, and the getter throws if no long is
                    // stored.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 计量单位精度
            /// </summary>
            public long Precision
            {
                get
                {
                    // The precision is read as a long from FPRECISION; a missing value fails the
                    // unboxing cast rather than giving 0.
                    return (long)PrecisionProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 单位换算率
            /// </summary>
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.UNITCONVERTRATE> UNITCONVERTRATEList
            {
                get
                {
                    // The ?? wraps the record's collection only on the first read, and later reads
                    // return the same view. If the record's collection object is later replaced,
                    // this cached view still points at the old one.
                    _UNITCONVERTRATEList = _UNITCONVERTRATEList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.UNITCONVERTRATE>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)UNITCONVERTRATEListProperty.GetValue(this.DataEntity));
                    return _UNITCONVERTRATEList;
                }
            }
        }
        /// <summary>
        /// 单位换算率
        /// </summary>
        public class UNITCONVERTRATE : IdView
        {
            /// <summary>
            /// 换算方式
            /// </summary>
            public static readonly DynamicProperty ConvertTypeProperty = UNITCONVERTRATEType.RegisterSimpleProperty("ConvertType", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FCONVERTTYPE" } });

            /// <summary>
            /// A conversion rate row is wrapped as an IdView with a single readable field.
            /// </summary>
            public UNITCONVERTRATE(DynamicObject obj)
                : base(obj)
            {
            }
            public static implicit operator SAL_RETURNSTOCK.UNITCONVERTRATE(DynamicObject obj)
            {
                // A null record converts to null; otherwise a new UNITCONVERTRATE is built over
                // the record.
                return (obj == null) ? null : new SAL_RETURNSTOCK.UNITCONVERTRATE(obj);
            }

            /// <summary>
            /// 换算方式
            /// </summary>
            public string ConvertType
            {
                get
                {
                    // A reference-type cast, so a null stored in FCONVERTTYPE comes back as null
                    // rather than throwing.
                    return (string)ConvertTypeProperty.GetValue(this.DataEntity);
                }
            }
        }
        /// <summary>
        /// 用户实体
        /// </summary>
        public class User : IdView
        {
            /// <summary>
            /// 用户名
            /// </summary>
            public static readonly DynamicProperty NameProperty = UserType.RegisterSimpleProperty("Name", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FNAME" } });

            public User(DynamicObject obj)
                : base(obj)
            {
            }
            /// <summary>
            /// A null record converts to null; otherwise a new User wraps it.
            /// </summary>
            public static implicit operator SAL_RETURNSTOCK.User(DynamicObject obj)
            {
                return (obj == null) ? null : new SAL_RETURNSTOCK.User(obj);
            }

            /// <summary>
            /// 用户名
            /// </summary>
            public string Name
            {
                get
                {
                    // Reads FNAME as a string; a null value passes through the cast unchanged.
                    return (string)NameProperty.GetValue(this.DataEntity);
                }
            }
        }
        /// <summary>
        /// 代定功能操作组织分录表
        /// </summary>
        public class V_BD_OPERATORGROUP : NameNumberView
        {
            /// <summary>
            /// 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty = V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FEntryId" } });

            /// <summary>
            /// The operator group entry derives from NameNumberView, so its name and number come
            /// from the base class, and only the key is added here.
            /// </summary>
            public V_BD_OPERATORGROUP(DynamicObject obj)
                : base(obj)
            {
            }
            public static implicit operator SAL_RETURNSTOCK.V_BD_OPERATORGROUP(DynamicObject obj)
            {
                // A null record converts to null; otherwise a new V_BD_OPERATORGROUP is built.
                return (obj == null) ? null : new SAL_RETURNSTOCK.V_BD_OPERATORGROUP(obj);
            }

            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // The key is mapped to FEntryId, not to a column named after the type, and the
                    // (long) cast throws if it is empty.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }
        }
        /// <summary>
        /// 销售员
        /// </summary>
        public partial class V_BD_SALESMAN : NameNumberView
        {
            /// <summary>
            /// 关联信息
            /// </summary>
            public static readonly DynamicProperty BD_SALESMANENTRYListProperty;

            /// <summary>
            /// Starts as null and is filled on the first read of BD_SALESMANENTRYList.
            /// </summary>
            private Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_SALESMANENTRY> _BD_SALESMANENTRYList;

            /// <summary>
            /// 部门
            /// </summary>
            public static readonly DynamicProperty DeptIdProperty;


            /// <summary>
            /// 部门
            /// </summary>
            public static readonly DynamicProperty DeptId_IdProperty;


            /// <summary>
            /// 主键
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            /// <summary>
            /// The descriptors above have no initializer, and a static readonly field can only be
            /// set by a static constructor, so every getter below depends on that assignment having
            /// run.
            /// </summary>
            public V_BD_SALESMAN(DynamicObject obj)
                : base(obj)
            {
            }
            public static implicit operator SAL_RETURNSTOCK.V_BD_SALESMAN(DynamicObject obj)
            {
                // A null record converts to null; otherwise a new V_BD_SALESMAN wraps the record.
                return (obj == null) ? null : new SAL_RETURNSTOCK.V_BD_SALESMAN(obj);
            }

            /// <summary>
            /// 关联信息
            /// </summary>
            public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_SALESMANENTRY> BD_SALESMANENTRYList
            {
                get
                {
                    // The collection is wrapped once and cached in _BD_SALESMANENTRYList, so later
                    // reads return the same view object.
                    _BD_SALESMANENTRYList = _BD_SALESMANENTRYList ?? new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNSTOCK.BD_SALESMANENTRY>((Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)BD_SALESMANENTRYListProperty.GetValue(this.DataEntity));
                    return _BD_SALESMANENTRYList;
                }
            }

            /// <summary>
            /// 部门
            /// </summary>
            public SAL_RETURNSTOCK.BD_Department DeptId
            {
                get
                {
                    // The stored value is first cast to DynamicObject and then converted to
                    // BD_Department. Unlike the entry list, the result is not cached, so the
                    // conversion runs on every read.
                    return (SAL_RETURNSTOCK.BD_Department)((DynamicObject)DeptIdProperty.GetValue(this.DataEntity));
                }
            }

            /// <summary>
            /// 部门
            /// </summary>
            public long DeptId_Id
            {
                get
                {
                    // Gives the department key straight from its own property, without going
                    // through the department record that DeptId returns.
                    return (long)DeptId_IdProperty.GetValue(this.DataEntity);
                }
            }

            /// <summary>
            /// 主键
            /// </summary>
            public long Id
            {
                get
                {
                    // The salesman key is unboxed as a long and throws if no long value is stored.
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }
        }
    }
}
