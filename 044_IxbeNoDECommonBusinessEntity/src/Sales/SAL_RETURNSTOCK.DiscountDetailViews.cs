/*
 * Wraps rows of the return-stock bill's dynamic data in typed views. Each nested class holds one
 * DynamicObject through its base view and reads or writes fields through static DynamicProperty
 * descriptors registered on the matching SAL_RETURNSTOCK type descriptor. Registration runs in
 * static field initializers, so each descriptor exists as soon as its nested class is initialized
 * and before any accessor uses it. Every nested class here except BillHead converts implicitly
 * from DynamicObject and maps null to null. FDiscount_Detail writes values straight into its
 * properties, while FEntity_Link sends writes through the base view's SetValue with a per-field
 * key.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// 退货单-视图(SAL_RETURNSTOCK)
    /// </summary>
    public partial class SAL_RETURNSTOCK : Kingdee.BOS.Core.Util.IdView
    {
        /// <summary>
        /// 退货单-业务对象();表单视图(SAL_RETURNSTOCK+BillHead)
        /// </summary>
        public partial class BillHead : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary>
            /// 税种
            /// </summary>
            public SAL_RETURNSTOCK.BD_TAXTYPE TaxType => ((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)SAL_RETURNSTOCK.BillHead.TaxTypeProperty.GetValue(base.DataEntity));
            
            /// <summary>
            /// TaxType_Id
            /// </summary>
            public long TaxType_Id => ((long)BillHead.TaxType_IdProperty.GetValue(base.DataEntity));
        }

        /// <summary>
        /// BOS辅助资料(SAL_RETURNSTOCK+BOS_ASSISTANTDATA_SELECT)
        /// </summary>
        public class BOS_ASSISTANTDATA_SELECT : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary>
            /// BOS辅助资料(SAL_RETURNSTOCK+BOS_ASSISTANTDATA_SELECT)
            /// </summary>
            public BOS_ASSISTANTDATA_SELECT(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.BOS_ASSISTANTDATA_SELECTType.RegisterSimpleProperty("Id", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FEntryId"});
            
            /// <summary>
            /// BOS辅助资料(SAL_RETURNSTOCK+BOS_ASSISTANTDATA_SELECT)
            /// </summary>
            public static implicit operator BOS_ASSISTANTDATA_SELECT(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // A null row gives a null view, so callers can convert first and then test the
                // view itself for null.
                if ((obj != null))
                {
                    // The Id this view exposes is a string registered under alias FEntryId, unlike
                    // the long Id fields of Condition, Department and ENG_BOM, so callers must not
                    // cast it to a number.
                    return new BOS_ASSISTANTDATA_SELECT(obj);
                }
                else
                {
                    // After a null result, reading v.Id on the converted value throws
                    // NullReferenceException at the caller, before GetValue is ever reached.
                    return null;
                }
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public string Id => ((string)BOS_ASSISTANTDATA_SELECT.IdProperty.GetValue(base.DataEntity));
        }
        
        /// <summary>
        /// 条款(SAL_RETURNSTOCK+Condition)
        /// </summary>
        public class Condition : Kingdee.BOS.Core.Util.NameNumberView
        {
            /// <summary>
            /// 条款(SAL_RETURNSTOCK+Condition)
            /// </summary>
            public Condition(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.ConditionType.RegisterSimpleProperty("Id", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FID"});
            
            /// <summary>
            /// 条款(SAL_RETURNSTOCK+Condition)
            /// </summary>
            public static implicit operator Condition(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // Same null rule as the other conversions: a null DynamicObject never constructs a
                // Condition.
                if ((obj != null))
                {
                    // Id on this view unboxes a long stored under alias FID, so a stored null or a
                    // non-long value makes that getter throw.
                    return new Condition(obj);
                }
                else
                {
                    // Null maps to null, so an absent row stays visibly absent to the caller
                    // instead of becoming an empty wrapper.
                    return null;
                }
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public long Id => ((long)Condition.IdProperty.GetValue(base.DataEntity));
        }
        
        /// <summary>
        /// 销售部门(SAL_RETURNSTOCK+Department)
        /// </summary>
        public class Department : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary>
            /// 销售部门(SAL_RETURNSTOCK+Department)
            /// </summary>
            public Department(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.DepartmentType.RegisterSimpleProperty("Id", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FDEPTID"});
            
            /// <summary>
            /// 销售部门(SAL_RETURNSTOCK+Department)
            /// </summary>
            public static implicit operator Department(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // Department derives from NameNumberMasterIdView, as ENG_BOM and BillHead do,
                // while Condition and BOS_ASSISTANTDATA_SELECT derive from NameNumberView; the
                // conversion logic is the same for both kinds.
                if ((obj != null))
                {
                    // Its Id comes through a descriptor registered with alias FDEPTID, not the FID
                    // alias that Condition and ENG_BOM use.
                    return new Department(obj);
                }
                else
                {
                    // A null input returns null without touching DepartmentType or any descriptor.
                    return null;
                }
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public long Id => ((long)Department.IdProperty.GetValue(base.DataEntity));
        }
        
        /// <summary>
        /// BOM(SAL_RETURNSTOCK+ENG_BOM)
        /// </summary>
        public class ENG_BOM : Kingdee.BOS.Core.Util.NameNumberMasterIdView
        {
            /// <summary>
            /// BOM(SAL_RETURNSTOCK+ENG_BOM)
            /// </summary>
            public ENG_BOM(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IdProperty = SAL_RETURNSTOCK.ENG_BOMType.RegisterSimpleProperty("Id", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FID"});
            
            /// <summary>
            /// BOM(SAL_RETURNSTOCK+ENG_BOM)
            /// </summary>
            public static implicit operator ENG_BOM(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // ENG_BOM and Condition both use alias FID, but each IdProperty is a separate
                // registration on its own type descriptor, ENG_BOMType here and ConditionType
                // there.
                if ((obj != null))
                {
                    // The wrapped row is later read by Id through ENG_BOM.IdProperty, so each view
                    // reads through its own descriptor.
                    return new ENG_BOM(obj);
                }
                else
                {
                    // A null input yields a null ENG_BOM, matching the other reference views.
                    return null;
                }
            }
            
            /// <summary>
            /// 主键(Id)
            /// </summary>
            public long Id => ((long)ENG_BOM.IdProperty.GetValue(base.DataEntity));
        }
        
        /// <summary>
        /// 整单折扣(SAL_RETURNSTOCK+FDiscount_Detail)
        /// </summary>
        public class FDiscount_Detail : Kingdee.BOS.Core.Util.DynamicObjectView4Model
        {
            /// <summary>
            /// 整单折扣(SAL_RETURNSTOCK+FDiscount_Detail)
            /// </summary>
            public FDiscount_Detail(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// 整单折扣(SAL_RETURNSTOCK+FDiscount_Detail)
            /// </summary>
            public FDiscount_Detail(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            /// <summary>
            /// FCOMPUTEMODEProperty(FCOMPUTEMODE)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ComputeModeProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("ComputeMode", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FCOMPUTEMODE"});
            
            /// <summary>
            /// FDESCRIPTIONProperty(FDESCRIPTION)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DescriptionProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("Description", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FDESCRIPTION"});
            
            /// <summary>
            /// FDISCOUNTProperty(FDISCOUNT)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("Discount", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FDISCOUNT"});
            
            /// <summary>
            /// FDISCOUNTENTRYIDProperty(FDISCOUNTENTRYID)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountEntryIdProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("DiscountEntryId", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FDISCOUNTENTRYID"});
            
            /// <summary>
            /// FDISCOUNTRATEProperty(FDISCOUNTRATE)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountRateProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FDISCOUNTRATE"});
            
            /// <summary>
            /// FDISCOUNTTYPEProperty(FDISCOUNTTYPE)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DiscountTypeProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("DiscountType", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FDISCOUNTTYPE"});
            
            /// <summary>
            /// FENDAMOUNTProperty(FENDAMOUNT)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty EndAmountProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("EndAmount", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FENDAMOUNT"});
            
            /// <summary>
            /// FDetailIDProperty(FDetailID)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FDetailIDProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("FDetailID", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute(true) { Alias = "FDetailID"});
            
            /// <summary>
            /// FENTRYIDProperty(FENTRYID)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FENTRYIDProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("FENTRYID", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FENTRYID"});
            
            /// <summary>
            /// FSEQProperty(FSEQ)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SeqProperty = SAL_RETURNSTOCK.FDiscount_DetailType.RegisterSimpleProperty("Seq", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSEQ"});
            
            /// <summary>
            /// 整单折扣(SAL_RETURNSTOCK+FDiscount_Detail)
            /// </summary>
            public static implicit operator FDiscount_Detail(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // The conversion uses only the one-argument constructor, so a view made this way
                // carries no IDynamicFormModel; use the (model, dataEntity) constructor when a
                // model must be supplied.
                if ((obj != null))
                {
                    // The new view wraps obj; every accessor below then works on base.DataEntity.
                    return new FDiscount_Detail(obj);
                }
                else
                {
                    // With a null row there is no entity to read, so no FDiscount_Detail is
                    // created.
                    return null;
                }
            }
            
            /// <summary>
            /// 计算方式(FCOMPUTEMODE)
            /// </summary>
            public string ComputeMode
            {
                // The reference-type cast passes a stored null through as null, and any stored
                // value that is not a string throws InvalidCastException.
                get
                {
                    return ((string)FDiscount_Detail.ComputeModeProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Writes directly with DynamicProperty.SetValue and passes no field key,
                    // unlike the FEntity_Link setters, which go through base.SetValue.
                    FDiscount_Detail.ComputeModeProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 整单折扣说明(FDESCRIPTION)
            /// </summary>
            public string Description
            {
                get
                {
                    // Returns the stored text as is, or null when nothing is stored.
                    return ((string)FDiscount_Detail.DescriptionProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // This setter does no trimming, empty check or length check before storing.
                    FDiscount_Detail.DescriptionProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 折扣额(FDISCOUNT)
            /// </summary>
            public decimal Discount
            {
                get
                {
                    // Unboxing cast: the stored object must be a boxed decimal. A stored null
                    // throws NullReferenceException, and a boxed double or int throws
                    // InvalidCastException.
                    return ((decimal)FDiscount_Detail.DiscountProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Stores the amount as given; nothing in this view rounds it or derives
                    // another field from it.
                    FDiscount_Detail.DiscountProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 整单折扣行标识(FDISCOUNTENTRYID)
            /// </summary>
            public long DiscountEntryId
            {
                get
                {
                    // The stored value must be a boxed long. An int stored through another path
                    // would make this unboxing throw InvalidCastException.
                    return ((long)FDiscount_Detail.DiscountEntryIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The property is named DiscountEntryId but registered with alias
                    // FDISCOUNTENTRYID, so the alias, not the property name, identifies this field
                    // for storage.
                    FDiscount_Detail.DiscountEntryIdProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 折扣率(%)(FDISCOUNTRATE)
            /// </summary>
            public decimal DiscountRate
            {
                get
                {
                    // Same unboxing rule as Discount: only a boxed decimal reads back without an
                    // exception.
                    return ((decimal)FDiscount_Detail.DiscountRateProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The number is stored unchanged. Passing 5 stores 5, and this view neither
                    // divides by 100 nor checks a 0 to 100 range.
                    FDiscount_Detail.DiscountRateProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 折扣类型(FDISCOUNTTYPE)
            /// </summary>
            public string DiscountType
            {
                get
                {
                    // Null comes back as null; no default type code is substituted here.
                    return ((string)FDiscount_Detail.DiscountTypeProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Any string is accepted, because no list of valid discount type codes is
                    // enforced in this view.
                    FDiscount_Detail.DiscountTypeProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 折后金额(FENDAMOUNT)
            /// </summary>
            public decimal EndAmount
            {
                get
                {
                    // Read on its own; the getter does not recompute the value from Discount or
                    // DiscountRate.
                    return ((decimal)FDiscount_Detail.EndAmountProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // This class has no code that keeps EndAmount in step with Discount or
                    // DiscountRate. A caller that changes one must set the others itself if they
                    // need to agree.
                    FDiscount_Detail.EndAmountProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// FDetailID(FDetailID)
            /// </summary>
            public long FDetailID
            {
                get
                {
                    // FDetailID's descriptor is the only one in FDiscount_Detail registered with
                    // SimplePropertyAttribute(true), the same form used for the Id properties of
                    // the reference views above.
                    return ((long)FDiscount_Detail.FDetailIDProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Written like every other field of this class, with DynamicProperty.SetValue
                    // and no field key.
                    FDiscount_Detail.FDetailIDProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// FENTRYID(FENTRYID)
            /// </summary>
            public long FENTRYID
            {
                get
                {
                    // Property name and alias are both FENTRYID here, whereas DiscountEntryId has
                    // a property name that differs from its alias.
                    return ((long)FDiscount_Detail.FENTRYIDProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Accepts any long, including zero or negative values; this setter does not
                    // check the value against any row.
                    FDiscount_Detail.FENTRYIDProperty.SetValue(base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 卡片中的序列号(FSEQ)
            /// </summary>
            public long Seq
            {
                get
                {
                    // The stored sequence number must be a boxed long for this unboxing to
                    // succeed.
                    return ((long)FDiscount_Detail.SeqProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // No check here keeps sequence numbers unique or contiguous across rows.
                    FDiscount_Detail.SeqProperty.SetValue(base.DataEntity, value);
                }
            }
        }
        
        /// <summary>
        /// 明细(FEntity_Link)
        /// </summary>
        public partial class FEntity_Link : Kingdee.BOS.Core.Util.IdView
        {
            /// <summary>
            /// FEntity_Link(FEntity_Link)
            /// </summary>
            public FEntity_Link(Kingdee.BOS.Orm.DataEntity.DynamicObject obj) : 
                    base(obj)
            {
            }
            
            /// <summary>
            /// FEntity_Link(FEntity_Link)
            /// </summary>
            public FEntity_Link(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : 
                    base(model, dataEntity)
            {
            }
            
            /// <summary>
            /// FLnk1AmountProperty(FLnk1Amount)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk1AmountProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk1Amount", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk1Amount"});
            
            /// <summary>
            /// FLnk1SStateProperty(FLnk1SState)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk1SStateProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk1SState", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk1SState"});
            
            /// <summary>
            /// FLnk1TrackerIdProperty(FLnk1TrackerId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk1TrackerIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk1TrackerId", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk1TrackerId"});
            
            /// <summary>
            /// FLnk2AmountProperty(FLnk2Amount)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk2AmountProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk2Amount", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk2Amount"});
            
            /// <summary>
            /// FLnk2SStateProperty(FLnk2SState)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk2SStateProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk2SState", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk2SState"});
            
            /// <summary>
            /// FLnk2TrackerIdProperty(FLnk2TrackerId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnk2TrackerIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnk2TrackerId", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnk2TrackerId"});
            
            /// <summary>
            /// FLnkAmountProperty(FLnkAmount)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnkAmountProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnkAmount", typeof(decimal), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnkAmount"});
            
            /// <summary>
            /// FLnkSStateProperty(FLnkSState)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnkSStateProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnkSState", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnkSState"});
            
            /// <summary>
            /// FLnkTrackerIdProperty(FLnkTrackerId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FLnkTrackerIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("FLnkTrackerId", typeof(string), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FLnkTrackerId"});
            
            /// <summary>
            /// FSBillIdProperty(FSBillId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SBillIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("SBillId", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSBillId"});
            
            /// <summary>
            /// FSIdProperty(FSId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("SId", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSId"});
            
            /// <summary>
            /// FSTableIdProperty(FSTableId)
            /// </summary>
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty STableIdProperty = SAL_RETURNSTOCK.FEntity_LinkType.RegisterSimpleProperty("STableId", typeof(long), null, false,
                new global::Kingdee.BOS.Orm.DataEntity.SimplePropertyAttribute() { Alias = "FSTableId"});
            
            /// <summary>
            /// FEntity_Link(FEntity_Link)
            /// </summary>
            public static implicit operator FEntity_Link(global::Kingdee.BOS.Orm.DataEntity.DynamicObject obj)
            {
                // FEntity_Link follows the same null-to-null conversion as the other views,
                // although its base class is IdView.
                if ((obj != null))
                {
                    // Only the one-argument constructor is reachable by conversion, so a converted
                    // link view has no IDynamicFormModel.
                    return new FEntity_Link(obj);
                }
                else
                {
                    // Null input returns null, so no base.SetValue call can run on a link view
                    // built from nothing.
                    return null;
                }
            }
            
            /// <summary>
            /// 收货明细关联金额(FLnk1Amount)
            /// </summary>
            public decimal FLnk1Amount
            {
                get
                {
                    // Reads straight from the descriptor; only writes in this class take the keyed
                    // base.SetValue path.
                    return ((decimal)FEntity_Link.FLnk1AmountProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Sends the write through the base view's SetValue with the key
                    // "FEntity_Link_FLnk1Amount", built as entity name plus underscore plus alias.
                    // The key is a plain string literal, so the compiler does not check it against
                    // the property.
                    base.SetValue(FEntity_Link.FLnk1AmountProperty, "FEntity_Link_FLnk1Amount", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 关联状态(FLnk1SState)
            /// </summary>
            public string FLnk1SState
            {
                get
                {
                    // Reference-type cast: null passes through, and any non-string value throws
                    // InvalidCastException.
                    return ((string)FEntity_Link.FLnk1SStateProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The key for this field ends in FLnk1SState. Each of the three link groups
                    // (FLnk, FLnk1, FLnk2) has its own SState, Amount and TrackerId keys, so
                    // values never share a key across groups.
                    base.SetValue(FEntity_Link.FLnk1SStateProperty, "FEntity_Link_FLnk1SState", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 追踪标识(FLnk1TrackerId)
            /// </summary>
            public string FLnk1TrackerId
            {
                get
                {
                    // Returns whatever string is stored, including null; the tracker text is not
                    // parsed here.
                    return ((string)FEntity_Link.FLnk1TrackerIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Passes the descriptor, its key, the row and the value to base.SetValue in
                    // that argument order, the same order used by every setter in this class.
                    base.SetValue(FEntity_Link.FLnk1TrackerIdProperty, "FEntity_Link_FLnk1TrackerId", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 销售出库单关联金额(FLnk2Amount)
            /// </summary>
            public decimal FLnk2Amount
            {
                get
                {
                    // Unboxing cast: the stored object must be a boxed decimal, so a null or a
                    // value of another numeric type throws.
                    return ((decimal)FEntity_Link.FLnk2AmountProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The key "FEntity_Link_FLnk2Amount" differs from FLnk1Amount's key only by
                    // the group digit. When copying a setter, the digit must be changed in both
                    // the descriptor and the key.
                    base.SetValue(FEntity_Link.FLnk2AmountProperty, "FEntity_Link_FLnk2Amount", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 关联状态(FLnk2SState)
            /// </summary>
            public string FLnk2SState
            {
                get
                {
                    // Reads this group's own state field, which is independent of FLnk1SState and
                    // FLnkSState.
                    return ((string)FEntity_Link.FLnk2SStateProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The state string is stored as given; no check of allowed state codes happens
                    // in this view.
                    base.SetValue(FEntity_Link.FLnk2SStateProperty, "FEntity_Link_FLnk2SState", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 追踪标识(FLnk2TrackerId)
            /// </summary>
            public string FLnk2TrackerId
            {
                get
                {
                    // Reads the second group's tracker string, or null when nothing is stored.
                    return ((string)FEntity_Link.FLnk2TrackerIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Same keyed write path as the other setters, using the FLnk2TrackerId alias
                    // in the key.
                    base.SetValue(FEntity_Link.FLnk2TrackerIdProperty, "FEntity_Link_FLnk2TrackerId", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 采购订单关联金额(FLnkAmount)
            /// </summary>
            public decimal FLnkAmount
            {
                get
                {
                    // The group without a digit still follows the same unboxing rule: only a boxed
                    // decimal reads back.
                    return ((decimal)FEntity_Link.FLnkAmountProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // For this group the key is "FEntity_Link_FLnkAmount", with no digit after
                    // FLnk, matching the alias FLnkAmount.
                    base.SetValue(FEntity_Link.FLnkAmountProperty, "FEntity_Link_FLnkAmount", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 关联状态(FLnkSState)
            /// </summary>
            public string FLnkSState
            {
                get
                {
                    // Null passes through the string cast unchanged.
                    return ((string)FEntity_Link.FLnkSStateProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Writes the state for the group without a digit under the key
                    // "FEntity_Link_FLnkSState".
                    base.SetValue(FEntity_Link.FLnkSStateProperty, "FEntity_Link_FLnkSState", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 追踪标识(FLnkTrackerId)
            /// </summary>
            public string FLnkTrackerId
            {
                get
                {
                    // Returns the stored tracker string without interpreting it.
                    return ((string)FEntity_Link.FLnkTrackerIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Keyed write like the others; the key ends in the alias FLnkTrackerId.
                    base.SetValue(FEntity_Link.FLnkTrackerIdProperty, "FEntity_Link_FLnkTrackerId", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 源单单据内码(FSBillId)
            /// </summary>
            public long SBillId
            {
                get
                {
                    // The stored source-bill id must be a boxed long for this unboxing to succeed.
                    return ((long)FEntity_Link.SBillIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The key follows the alias, not the property name. The property is SBillId
                    // and the alias is FSBillId, so the key is "FEntity_Link_FSBillId", not
                    // "FEntity_Link_SBillId".
                    base.SetValue(FEntity_Link.SBillIdProperty, "FEntity_Link_FSBillId", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 源单行内码(FSId)
            /// </summary>
            public long SId
            {
                get
                {
                    // Unboxes the source-row id as a long; a stored null throws
                    // NullReferenceException.
                    return ((long)FEntity_Link.SIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // Same pattern as SBillId: the property is SId, and both the alias and the key
                    // use FSId.
                    base.SetValue(FEntity_Link.SIdProperty, "FEntity_Link_FSId", base.DataEntity, value);
                }
            }
            
            /// <summary>
            /// 源单类型(FSTableId)
            /// </summary>
            public long STableId
            {
                get
                {
                    // The source type is stored as a long under alias FSTableId, and this getter
                    // unboxes it without any lookup.
                    return ((long)FEntity_Link.STableIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The key "FEntity_Link_FSTableId" again takes the alias FSTableId rather than
                    // the property name STableId.
                    base.SetValue(FEntity_Link.STableIdProperty, "FEntity_Link_FSTableId", base.DataEntity, value);
                }
            }
        }
    }
}
