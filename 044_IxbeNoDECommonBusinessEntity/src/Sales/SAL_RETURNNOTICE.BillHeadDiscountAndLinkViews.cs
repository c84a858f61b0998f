/*
 * Provides typed views over the dynamic data of a sales return notice: its header, several
 * referenced base records, discount detail rows and upstream link rows. Each nested class
 * registers one DynamicProperty per field on a type descriptor held by SAL_RETURNNOTICE, with an
 * alias naming the stored column. Each accessor looks up its value through that descriptor on
 * this.DataEntity and casts the result. The implicit operators let callers assign a raw
 * DynamicObject straight to a wrapper variable, with null passing through as null. Only
 * FDiscount_Detail and FEntity_Link expose setters, and the two write through different paths.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using System.Runtime.CompilerServices;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;

    public partial class SAL_RETURNNOTICE : IdView
    {
        public partial class BD_WHYENTRY : IdView
        {
            /// <summary>
            /// Runs once, the first time BD_WHYENTRY is used, so the descriptors are assigned
            /// before any getter reads them; it reads SAL_RETURNNOTICE.BD_WHYENTRYType, which must
            /// already be set by then.
            /// </summary>
            static BD_WHYENTRY()
            {
                // The value is exposed as bool while its column type is declared as a fixed-length
                // string, so the in-memory type and the stored column type differ.
                FISDEFAULTProperty = SAL_RETURNNOTICE.BD_WHYENTRYType.RegisterSimpleProperty("FISDEFAULT", typeof(bool), null, false, new object[] { new SimplePropertyAttribute { Alias = "FISDEFAULT", DbType = System.Data.DbType.StringFixedLength } });
                // The referenced record and its id are registered as two separate properties: this
                // complex one carries DbIgnoreAttribute and has no column, while the id property
                // below is mapped to FOPERATORGROUPID.
                OPERATORGROUPIDProperty = SAL_RETURNNOTICE.BD_WHYENTRYType.RegisterComplexProperty("OPERATORGROUPID", SAL_RETURNNOTICE.BD_OperatorGroupType, false, new object[] { new DbIgnoreAttribute() });
                OPERATORGROUPID_IdProperty = SAL_RETURNNOTICE.BD_WHYENTRYType.RegisterSimpleProperty("OPERATORGROUPID_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FOPERATORGROUPID" } });
            }

            /// <summary>业务员组</summary>
            public BD_OperatorGroup OPERATORGROUPID
            {
                // The double cast is needed because C# applies no user-defined conversion from
                // object: the first cast only retypes the stored reference to DynamicObject, and
                // the second invokes BD_OperatorGroup's conversion from DynamicObject.
                get { return (BD_OperatorGroup)(DynamicObject)OPERATORGROUPIDProperty.GetValue(this.DataEntity); }
            }

            /// <summary>业务员组Id</summary>
            public long OPERATORGROUPID_Id
            {
                // Unboxing requires the stored value to be a boxed long; a null or differently
                // typed value throws instead of yielding zero.
                get { return (long)OPERATORGROUPID_IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// Read-only header view that exposes its own id on column FID, and the tax type both as a
        /// referenced record and as a separate id on column FTAXTYPEID.
        /// </summary>
        public class BillHead : NameNumberMasterIdView
        {
            /// <summary>表头_Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.BillHeadType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FID" } });
            /// <summary>纳税类型</summary>
            public static readonly DynamicProperty TaxTypeProperty = SAL_RETURNNOTICE.BillHeadType.RegisterComplexProperty("TaxType", SAL_RETURNNOTICE.BD_TAXTYPEType, false, new object[] { new DbIgnoreAttribute() });
            /// <summary>纳税类型Id</summary>
            public static readonly DynamicProperty TaxType_IdProperty = SAL_RETURNNOTICE.BillHeadType.RegisterSimpleProperty("TaxType_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FTAXTYPEID" } });

            /// <summary>
            /// Passes the entity on to the base view, and every accessor below then reads from
            /// DataEntity.
            /// </summary>
            public BillHead(DynamicObject obj) : base(obj)
            {}

            public static implicit operator BillHead(DynamicObject obj)
            {
                // Casting to object forces a plain reference check and skips any == operator
                // DynamicObject may define; a null entity becomes a null wrapper, not a wrapper
                // around nothing.
                if ((object)obj != null)
                    return new BillHead(obj);
                return null;
            }

            /// <summary>表头_Id</summary>
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }

            /// <summary>纳税类型</summary>
            public BD_TAXTYPE TaxType
            {
                // This getter uses the same two-step cast as OPERATORGROUPID: object to
                // DynamicObject first, then the user-defined conversion to BD_TAXTYPE.
                get { return (BD_TAXTYPE)(DynamicObject)TaxTypeProperty.GetValue(this.DataEntity); }
            }

            /// <summary>纳税类型Id</summary>
            public long TaxType_Id
            {
                // This getter reads the stored id directly, so the id is available without
                // dereferencing TaxType; the two are separate registered fields, and nothing here
                // checks that they agree.
                get { return (long)TaxType_IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// This is the only view here whose Id is a string, mapped to column FEntryId, so callers
        /// must not treat it as a numeric key.
        /// </summary>
        public class BOS_ASSISTANTDATA_SELECT : NameNumberView
        {
            /// <summary>Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty("Id", typeof(string), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FEntryId" } });

            public BOS_ASSISTANTDATA_SELECT(DynamicObject obj) : base(obj)
            {}

            public static implicit operator BOS_ASSISTANTDATA_SELECT(DynamicObject obj)
            {
                if ((object)obj != null)
                    return new BOS_ASSISTANTDATA_SELECT(obj);
                return null;
            }

            /// <summary>Id</summary>
            public string Id
            {
                // A reference cast accepts null, so an unset id comes back as null instead of
                // throwing as the long getters do.
                get { return (string)IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// This minimal view adds only a numeric Id on column FID; everything else it offers is
        /// inherited from NameNumberView.
        /// </summary>
        public class Condition : NameNumberView
        {
            /// <summary>Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.ConditionType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FID" } });

            public Condition(DynamicObject obj) : base(obj)
            {}

            public static implicit operator Condition(DynamicObject obj)
            {
                if ((object)obj != null)
                    return new Condition(obj);
                return null;
            }

            /// <summary>Id</summary>
            public long Id
            {
                // The stored value must be a boxed long; anything else makes the unboxing throw.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// This reference view is keyed by column FDEPTID, unlike the FID used by BillHead,
        /// Condition and ENG_BOM.
        /// </summary>
        public class Department : NameNumberMasterIdView
        {
            /// <summary>Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FDEPTID" } });

            public Department(DynamicObject obj) : base(obj)
            {}

            public static implicit operator Department(DynamicObject obj)
            {
                if ((object)obj != null)
                    return new Department(obj);
                return null;
            }

            /// <summary>Id</summary>
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// This view is built the same way as Condition, with a numeric Id on column FID, but it
        /// derives from NameNumberMasterIdView instead.
        /// </summary>
        public class ENG_BOM : NameNumberMasterIdView
        {
            /// <summary>Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.ENG_BOMType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FID" } });

            public ENG_BOM(DynamicObject obj) : base(obj)
            {}

            public static implicit operator ENG_BOM(DynamicObject obj)
            {
                if ((object)obj != null)
                    return new ENG_BOM(obj);
                return null;
            }

            /// <summary>Id</summary>
            public long Id
            {
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
        }

        /// <summary>
        /// This is a read-write view of one discount detail row with ten fields, of which FDetailID
        /// is the only one registered with SimplePropertyAttribute(true). Nothing here derives one
        /// value from another. Discount, DiscountRate and EndAmount are stored independently, so
        /// setting DiscountRate to 10 leaves Discount and EndAmount as they were, and the caller
        /// must keep them in step.
        /// </summary>
        public class FDiscount_Detail :DynamicObjectView4Model
        {
            /// <summary>折扣计算方式</summary>
            public static readonly DynamicProperty ComputeModeProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("ComputeMode", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FCOMPUTEMODE" } });
            /// <summary>备注</summary>
            public static readonly DynamicProperty DescriptionProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("Description", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDESCRIPTION" } });
            /// <summary>折扣额</summary>
            public static readonly DynamicProperty DiscountProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNT" } });
            /// <summary>折扣单分录Id</summary>
            public static readonly DynamicProperty DiscountEntryIdProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("DiscountEntryId", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNTENTRYID" } });
            /// <summary>折扣率</summary>
            public static readonly DynamicProperty DiscountRateProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNTRATE" } });
            /// <summary>折扣类型</summary>
            public static readonly DynamicProperty DiscountTypeProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("DiscountType", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNTTYPE" } });
            /// <summary>折后金额</summary>
            public static readonly DynamicProperty EndAmountProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("EndAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FENDAMOUNT" } });
            /// <summary>FDetailID</summary>
            public static readonly DynamicProperty FDetailIDProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("FDetailID", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FDetailID" } });
            /// <summary>基础单据分录ID</summary>
            public static readonly DynamicProperty FENTRYIDProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("FENTRYID", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FENTRYID" } });
            /// <summary>分录序号</summary>
            public static readonly DynamicProperty SeqProperty = SAL_RETURNNOTICE.FDiscount_DetailType.RegisterSimpleProperty("Seq", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSEQ" } });

            public FDiscount_Detail(DynamicObject obj) : base(obj)
            {}

            /// <summary>
            /// Unlike the one-argument form, this constructor also hands an IDynamicFormModel to
            /// the base view along with the entity.
            /// </summary>
            public FDiscount_Detail(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {}

            public static implicit operator FDiscount_Detail(DynamicObject obj)
            {
                // A null entity gives a null view, so callers converting a missing row must check
                // for null before using its members.
                if ((object)obj != null)
                    return new FDiscount_Detail(obj);
                return null;
            }

            /// <summary>折扣计算方式</summary>
            public string ComputeMode
            {
                get { return (string)ComputeModeProperty.GetValue(this.DataEntity); }
                // Setters write straight to the entity through DynamicProperty.SetValue, unlike
                // FEntity_Link, which routes writes through the inherited SetValue with a field
                // key.
                set { ComputeModeProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>备注</summary>
            public string Description
            {
                get { return (string)DescriptionProperty.GetValue(this.DataEntity); }
                set { DescriptionProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>折扣额</summary>
            public decimal Discount
            {
                // Unboxing to decimal throws if the entity holds null or another numeric type such
                // as a boxed double, so the stored value must be exactly a decimal.
                get { return (decimal)DiscountProperty.GetValue(this.DataEntity); }
                set { DiscountProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>折扣单分录Id</summary>
            public long DiscountEntryId
            {
                get { return (long)DiscountEntryIdProperty.GetValue(this.DataEntity); }
                set { DiscountEntryIdProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>折扣率</summary>
            public decimal DiscountRate
            {
                get { return (decimal)DiscountRateProperty.GetValue(this.DataEntity); }
                // The rate and the amount stay separate here: no scaling between a percentage and
                // a fraction is applied on read or write.
                set { DiscountRateProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>折扣类型</summary>
            public string DiscountType
            {
                get { return (string)DiscountTypeProperty.GetValue(this.DataEntity); }
                set { DiscountTypeProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>折后金额</summary>
            public decimal EndAmount
            {
                get { return (decimal)EndAmountProperty.GetValue(this.DataEntity); }
                set { EndAmountProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>FDetailID</summary>
            public long FDetailID
            {
                // FDetailID is this row's own registered key, while FENTRYID and DiscountEntryId
                // are plain columns that refer to other entries; the three should not be confused
                // when rows are matched.
                get { return (long)FDetailIDProperty.GetValue(this.DataEntity); }
                set { FDetailIDProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>基础单据分录ID</summary>
            public long FENTRYID
            {
                get { return (long)FENTRYIDProperty.GetValue(this.DataEntity); }
                set { FENTRYIDProperty.SetValue(this.DataEntity, value); }
            }

            /// <summary>分录序号</summary>
            public long Seq
            {
                // Seq is stored like any other long; nothing here renumbers rows when one is added
                // or removed.
                get { return (long)SeqProperty.GetValue(this.DataEntity); }
                set { SeqProperty.SetValue(this.DataEntity, value); }
            }
        }

        /// <summary>
        /// This link row ties an entry to its upstream bill: STableId, SId and SBillId identify the
        /// source, while FLnkAmount, FLnkSState and FLnkTrackerId carry downstream tracking.
        /// Property names and aliases match, except for the three source fields, whose columns add
        /// an F prefix.
        /// </summary>
        public class FEntity_Link : IdView
        {
            /// <summary>累计下游数量</summary>
            public static readonly DynamicProperty FLnkAmountProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FLnkAmount" } });
            /// <summary>下游业务类型</summary>
            public static readonly DynamicProperty FLnkSStateProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FLnkSState" } });
            /// <summary>下游跟踪号</summary>
            public static readonly DynamicProperty FLnkTrackerIdProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FLnkTrackerId" } });
            /// <summary>源单Id</summary>
            public static readonly DynamicProperty SBillIdProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("SBillId", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSBillId" } });
            /// <summary>上游单据ID</summary>
            public static readonly DynamicProperty SIdProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("SId", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSId" } });
            /// <summary>上游单据类型</summary>
            public static readonly DynamicProperty STableIdProperty = SAL_RETURNNOTICE.FEntity_LinkType.RegisterSimpleProperty("STableId", typeof(long), null, false, new object[] { new SimplePropertyAttribute() { Alias = "FSTableId" } });

            public FEntity_Link(DynamicObject obj) : base(obj)
            {}

            /// <summary>
            /// This constructor takes the form model along with the entity, as FDiscount_Detail's
            /// second constructor does.
            /// </summary>
            public FEntity_Link(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {}

            public static implicit operator FEntity_Link(DynamicObject obj)
            {
                if ((object)obj != null)
                    return new FEntity_Link(obj);
                return null;
            }

            /// <summary>累计下游数量</summary>
            public decimal FLnkAmount
            {
                get { return (decimal)FLnkAmountProperty.GetValue(this.DataEntity); }
                // Writes go through the inherited SetValue with a key made of the entity name, an
                // underscore and the column alias, so FLnkAmount is written under
                // FEntity_Link_FLnkAmount.
                set { this.SetValue(FLnkAmountProperty, "FEntity_Link_FLnkAmount", this.DataEntity, value); }
            }

            /// <summary>下游业务类型</summary>
            public string FLnkSState
            {
                get { return (string)FLnkSStateProperty.GetValue(this.DataEntity); }
                set { this.SetValue(FLnkSStateProperty, "FEntity_Link_FLnkSState", this.DataEntity, value); }
            }

            /// <summary>下游跟踪号</summary>
            public string FLnkTrackerId
            {
                get { return (string)FLnkTrackerIdProperty.GetValue(this.DataEntity); }
                // The tracker id is a string, so null can be stored and read back without the
                // unboxing failure the numeric fields would hit.
                set { this.SetValue(FLnkTrackerIdProperty, "FEntity_Link_FLnkTrackerId", this.DataEntity, value); }
            }

            /// <summary>源单Id</summary>
            public long SBillId
            {
                get { return (long)SBillIdProperty.GetValue(this.DataEntity); }
                // The key follows the column alias, not the property name: SBillId is written
                // under FEntity_Link_FSBillId, so a changed alias needs its key string changed
                // with it.
                set { this.SetValue(SBillIdProperty, "FEntity_Link_FSBillId", this.DataEntity, value); }
            }

            /// <summary>上游单据ID</summary>
            public long SId
            {
                get { return (long)SIdProperty.GetValue(this.DataEntity); }
                // In the same way, SId maps to alias FSId and key FEntity_Link_FSId; the key must
                // stay in step with the alias registered above.
                set { this.SetValue(SIdProperty, "FEntity_Link_FSId", this.DataEntity, value); }
            }

            /// <summary>上游单据类型</summary>
            public long STableId
            {
                get { return (long)STableIdProperty.GetValue(this.DataEntity); }
                // STableId is keyed as FEntity_Link_FSTableId, again from its alias, and the
                // getter needs a boxed long in the entity.
                set { this.SetValue(STableIdProperty, "FEntity_Link_FSTableId", this.DataEntity, value); }
            }
        }

        /// <summary>
        /// This reference view is keyed by column FItemID and otherwise matches Department and
        /// ENG_BOM in shape.
        /// </summary>
        public class Item : NameNumberMasterIdView
        {
            /// <summary>Id</summary>
            public static readonly DynamicProperty IdProperty = SAL_RETURNNOTICE.ItemType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FItemID" } });

            public Item(DynamicObject obj) : base(obj)
            {}

            public static implicit operator Item(DynamicObject obj)
            {
                // As in the other views, null maps to null, so a missing item reference yields no
                // wrapper.
                if ((object)obj != null)
                    return new Item(obj);
                return null;
            }

            /// <summary>Id</summary>
            public long Id
            {
                // The stored value must be a boxed long; a null or other type throws when it is
                // unboxed.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }
        }
    }
}
