/*
 * Gives typed access to dynamic ORM records used by the sales outbound document. Nested view
 * classes wrap a DynamicObject and expose each field through a static DynamicProperty. The
 * BD_CUSTOMER and BD_Department static constructors register those properties on type objects such
 * as BD_CUSTOMERType and BD_DepartmentType. Most references are registered as a pair: a DbIgnore
 * complex property for the related object and a simple _Id property that carries the column alias.
 * Instance getters and setters read and write through the wrapped DataEntity, and reference
 * getters rewrap the returned DynamicObject as a view. Because registration sits in static
 * constructors, it is done before any accessor in those classes reads its DynamicProperty fields.
 */
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 功能描述：销售出库单</summary>
    /// <remarks>此文件类由工具生成，不可轻易改动。</remarks>
    public partial class SAL_OUTSTOCK: Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// 客户</summary>
        public partial class BD_CUSTOMER: Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            #region 构造

            /// <summary>
            /// 静态构造</summary>
            static BD_CUSTOMER()
            {
                // Collection properties hold child rows of the given item type and are registered
                // with a null and an empty attribute array. The scalar and reference fields below
                // each attach an attribute instead.
                BD_CUSTCONTACTListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTCONTACT", BD_CUSTCONTACTType, null, new object[0]);
                BD_CUSTLOCATIONListProperty = BD_CUSTOMERType.RegisterCollectionProperty("BD_CUSTLOCATION", BD_CUSTLOCATIONType, null, new object[0]);
                // Each reference is registered twice: this complex property, marked
                // DbIgnoreAttribute, holds the related object, and the _Id simple property after
                // it carries the column alias, here FCUSTTYPEID. When adding or renaming a
                // reference, keep both halves of the pair in step.
                CustTypeIdProperty = BD_CUSTOMERType.RegisterComplexProperty("CustTypeId", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                // The id is a string here, as for TaxType_Id, because both point at
                // BOS_ASSISTANTDATA_SELECTType. The other references in this constructor use long
                // ids.
                CustTypeId_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("CustTypeId_Id", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FCUSTTYPEID" });
                DISCOUNTLISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("DISCOUNTLISTID", BD_SAL_DiscountListType, false, new DbIgnoreAttribute());
                DISCOUNTLISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("DISCOUNTLISTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FDISCOUNTLISTID" });
                // This is the only registration in this constructor that passes true to
                // SimplePropertyAttribute, and it maps Id to FCUSTID.
                IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FCUSTID" });
                PRICELISTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("PRICELISTID", BD_SAL_PriceListType, false, new DbIgnoreAttribute());
                PRICELISTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("PRICELISTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FPRICELISTID" });
                RECCONDITIONIDProperty = BD_CUSTOMERType.RegisterComplexProperty("RECCONDITIONID", BD_RecConditionType, false, new DbIgnoreAttribute());
                RECCONDITIONID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("RECCONDITIONID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FRECCONDITIONID" });
                SALDEPTIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALDEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());
                SALDEPTID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALDEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALDEPTID" });
                SALGROUPIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SALGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
                SALGROUPID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SALGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSALGROUPID" });
                SELLERProperty = BD_CUSTOMERType.RegisterComplexProperty("SELLER", BD_SalerType, false, new DbIgnoreAttribute());
                SELLER_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SELLER_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSELLER" });
                SETTLETYPEIDProperty = BD_CUSTOMERType.RegisterComplexProperty("SETTLETYPEID", BD_SETTLETYPEType, false, new DbIgnoreAttribute());
                SETTLETYPEID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("SETTLETYPEID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FSETTLETYPEID" });
                // TaxType targets the same assistant-data type as CustTypeId, so two properties
                // share one target type and are told apart only by their registered names.
                TaxTypeProperty = BD_CUSTOMERType.RegisterComplexProperty("TaxType", BOS_ASSISTANTDATA_SELECTType, false, new DbIgnoreAttribute());
                TaxType_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TaxType_Id", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FTAXTYPE" });
                // TEL is a plain string column with no related object, so it is registered alone,
                // without a complex partner.
                TELProperty = BD_CUSTOMERType.RegisterSimpleProperty("TEL", typeof(string), null, false, new SimplePropertyAttribute() { Alias = "FTEL" });
                TRADINGCURRIDProperty = BD_CUSTOMERType.RegisterComplexProperty("TRADINGCURRID", BD_CurrencyType, false, new DbIgnoreAttribute());
                TRADINGCURRID_IdProperty = BD_CUSTOMERType.RegisterSimpleProperty("TRADINGCURRID_Id", typeof(long), null, false, new SimplePropertyAttribute() { Alias = "FTRADINGCURRID" });
            }
            #endregion
        }

        /// <summary>
        /// 物料属性信息</summary>
        public partial class BD_FLEXSITEMDETAILV: Kingdee.BOS.Core.Util.IdView
        {
            #region 属性

            /// <summary>
            /// 客户</summary>
            public static readonly DynamicProperty F10001Property;

            /// <summary>
            /// 供应商</summary>
            public static readonly DynamicProperty F10002Property;

            /// <summary>
            /// 部门分类</summary>
            public static readonly DynamicProperty F10004Property;

            /// <summary>
            /// 职员分类</summary>
            public static readonly DynamicProperty F10005Property;

            /// <summary>
            /// 分析值6</summary>
            public static readonly DynamicProperty F10006Property;

            /// <summary>
            /// 现金流量项目</summary>
            public static readonly DynamicProperty F10007Property;

            /// <summary>
            /// 核算项目账簿</summary>
            public static readonly DynamicProperty F10009Property;

            /// <summary>
            /// 核算项目组类别</summary>
            public static readonly DynamicProperty F10011Property;

            /// <summary>
            /// 核算项目标识</summary>
            public static readonly DynamicProperty OPCODEProperty;

            /// <summary>
            /// 客户(id)</summary>
            public static readonly DynamicProperty F10001_IdProperty;

            /// <summary>
            /// 供应商(id)</summary>
            public static readonly DynamicProperty F10002_IdProperty;

            /// <summary>
            /// 部门分类(id)</summary>
            public static readonly DynamicProperty F10004_IdProperty;

            /// <summary>
            /// 职员分类(id)</summary>
            public static readonly DynamicProperty F10005_IdProperty;

            /// <summary>
            /// 现金流量项目(id)</summary>
            public static readonly DynamicProperty F10007_IdProperty;

            /// <summary>
            /// 核算项目账簿(id)</summary>
            public static readonly DynamicProperty F10009_IdProperty;

            /// <summary>
            /// 核算项目组类别(id)</summary>
            public static readonly DynamicProperty F10011_IdProperty;
            #endregion

            #region 构造

            /// <summary>
            /// 构造</summary>
            /// <param name="obj">背后的动态对象</param>
            public BD_FLEXSITEMDETAILV(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// 构造</summary>
            /// <param name="model"></param>
            /// <param name="dataEntity"></param>
            public BD_FLEXSITEMDETAILV(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity)
                : base(model, dataEntity)
            {
            }

            /// <summary>
            /// 转换构造</summary>
            /// <param name="obj"></param>
            public static implicit operator BD_FLEXSITEMDETAILV(DynamicObject obj)
            {
                // Null maps to null rather than to a wrapper around nothing, so a view getter that
                // converts an empty field through this operator yields null.
                return obj == null ? null : new BD_FLEXSITEMDETAILV(obj);
            }
            #endregion

            #region 直接引用

            /// <summary>
            /// 客户</summary>
            public BD_CUSTOMER F10001 {
                // The inner cast to DynamicObject makes the compiler apply a user-defined
                // conversion from DynamicObject to BD_CUSTOMER. Without it, the cast from the
                // stored object to the view type would not compile.
                get { return (BD_CUSTOMER)(DynamicObject)F10001Property.GetValue(this.DataEntity); }
                // The setter stores the wrapped DataEntity, not the view object itself, and
                // assigning null writes null into the record.
                set { F10001Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 供应商</summary>
            public Supplier F10002 {
                // This follows the same rewrap pattern as F10001, converting the stored
                // DynamicObject to a Supplier view.
                get { return (Supplier)(DynamicObject)F10002Property.GetValue(this.DataEntity); }
                set { F10002Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 部门分类</summary>
            public ASSISTANTDATAENTRY F10004 {
                // The related object is an ASSISTANTDATAENTRY, which is why its partner F10004_Id
                // is typed string rather than long.
                get { return (ASSISTANTDATAENTRY)(DynamicObject)F10004Property.GetValue(this.DataEntity); }
                set { F10004Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 职员分类</summary>
            public ASSISTANTDATAENTRY F10005 {
                // F10005 reads and writes through its own DynamicProperty, even though it shares
                // the ASSISTANTDATAENTRY type with F10004.
                get { return (ASSISTANTDATAENTRY)(DynamicObject)F10005Property.GetValue(this.DataEntity); }
                set { F10005Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 分析值6</summary>
            public long F10006 {
                // F10006 is a plain long with no object or _Id partner. The unboxing cast needs a
                // boxed long in the record, so a null or any other boxed numeric type throws at
                // this cast.
                get { return (long)F10006Property.GetValue(this.DataEntity); }
                set { F10006Property.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 现金流量项目</summary>
            public ORMBD_ACCOUN F10007 {
                // The getter returns an ORMBD_ACCOUN view over the stored record, or whatever the
                // conversion yields when the record is null.
                get { return (ORMBD_ACCOUN)(DynamicObject)F10007Property.GetValue(this.DataEntity); }
                set { F10007Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 核算项目账簿</summary>
            public AccountBook F10009 {
                // This uses the same unwrap-on-set and rewrap-on-get pattern, with AccountBook as
                // the view type.
                get { return (AccountBook)(DynamicObject)F10009Property.GetValue(this.DataEntity); }
                set { F10009Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 核算项目组类别</summary>
            public BD_AccountGroup F10011 {
                // The getter converts the stored DynamicObject to a BD_AccountGroup view in the
                // same way.
                get { return (BD_AccountGroup)(DynamicObject)F10011Property.GetValue(this.DataEntity); }
                set { F10011Property.SetValue(this.DataEntity, value == null ? null : value.DataEntity); }
            }

            /// <summary>
            /// 核算项目标识</summary>
            public string OPCODE {
                // OPCODE is a string stored directly, so an unset value comes back as null rather
                // than throwing the way the long getters do.
                get { return (string)OPCODEProperty.GetValue(this.DataEntity); }
                set { OPCODEProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 客户(id)</summary>
            public long F10001_Id {
                // The id getters unbox directly, so for F10001_Id an unset or non-long value
                // throws instead of returning 0.
                get { return (long)F10001_IdProperty.GetValue(this.DataEntity); }
                set { F10001_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 供应商(id)</summary>
            public long F10002_Id {
                // This follows the same unboxing rule as F10001_Id, for the supplier id.
                get { return (long)F10002_IdProperty.GetValue(this.DataEntity); }
                set { F10002_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 部门分类(id)</summary>
            public string F10004_Id {
                // The id is read as a string to match the assistant-data reference F10004. The
                // cast fails if a number is stored here.
                get { return (string)F10004_IdProperty.GetValue(this.DataEntity); }
                set { F10004_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 职员分类(id)</summary>
            public string F10005_Id {
                // This is the string id paired with F10005, so its casting rule is the same as for
                // F10004_Id.
                get { return (string)F10005_IdProperty.GetValue(this.DataEntity); }
                set { F10005_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 现金流量项目(id)</summary>
            public long F10007_Id {
                // This long id is paired with the ORMBD_ACCOUN reference F10007.
                get { return (long)F10007_IdProperty.GetValue(this.DataEntity); }
                set { F10007_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 核算项目账簿(id)</summary>
            public long F10009_Id {
                // This long id is paired with the AccountBook reference F10009.
                get { return (long)F10009_IdProperty.GetValue(this.DataEntity); }
                set { F10009_IdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>
            /// 核算项目组类别(id)</summary>
            public long F10011_Id {
                // This long id is paired with the BD_AccountGroup reference F10011, and it unboxes
                // the same way as the other long ids.
                get { return (long)F10011_IdProperty.GetValue(this.DataEntity); }
                set { F10011_IdProperty.SetValue(this.DataEntity, value); }
            }
            #endregion
        }

        /// <summary>
        /// 部门</summary>
        public class BD_Department: Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            #region 属性

            /// <summary>
            /// 标识</summary>
            public static readonly DynamicProperty IdProperty;
            #endregion

            #region 构造

            /// <summary>
            /// 静态构造</summary>
            static BD_Department()
            {
                // The department view registers only Id, aliased to FDEPTID and flagged with true
                // like the customer Id.
                IdProperty = BD_DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FDEPTID" });
            }

            /// <summary>
            /// 构造</summary>
            /// <param name="obj">背后的动态对象</param>
            public BD_Department(DynamicObject obj)
                : base(obj)
            {
            }

            /// <summary>
            /// 转换构造</summary>
            /// <param name="obj"></param>
            public static implicit operator BD_Department(DynamicObject obj)
            {
                // Null is returned for a null record, matching the conversion in
                // BD_FLEXSITEMDETAILV.
                return obj == null ? null : new BD_Department(obj);
            }
            #endregion

            #region 直接引用

            /// <summary>
            /// 标识</summary>
            public long Id {
                // Id has no setter, so through this view the department id can only be read.
                // Writing it requires going through the DynamicObject directly.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
            #endregion
        }
    }
}
