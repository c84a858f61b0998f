/*
 * Gives typed, read-only access to base-data DynamicObject rows nested under SAL_DELIVERYNOTICE.
 * Each class registers its DynamicProperty descriptors once, in its static constructor, against a
 * shared dynamic type held on SAL_DELIVERYNOTICE. Each getter then reads its descriptor from the
 * wrapped DataEntity and casts the result. A reference is exposed twice: a complex property marked
 * DbIgnoreAttribute that yields the referenced row, and a simple _Id property that carries the
 * stored key under its column alias. Implicit conversions from DynamicObject turn raw rows,
 * including those returned by complex getters, into wrappers, and a null row becomes a null
 * wrapper.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using System.Data;

    public partial class SAL_DELIVERYNOTICE : IdView
    {
        public partial class BD_FLEXSITEMDETAILV : IdView
        {
            /// <summary>
            /// The runtime runs this once, before the class's first static member access or
            /// instance, so the descriptors are set before any getter reads them.
            /// </summary>
            static BD_FLEXSITEMDETAILV()
            {
                // F10001 points at rows of ASSISTANTDATAENTRYType and is marked DbIgnoreAttribute,
                // so the stored value lives in F10001_Id registered next, not in this property.
                F10001Property = SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10001", SAL_DELIVERYNOTICE.ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
                // The key is registered as string here, while the matching keys in
                // BD_FLEXVALUESDETAIL are registered as long, so values from the two classes are
                // not interchangeable without conversion.
                F10001_IdProperty = SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10001_Id", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FF10001" });
                F10002Property = SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType.RegisterComplexProperty("F10002", SAL_DELIVERYNOTICE.ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
                F10002_IdProperty = SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("F10002_Id", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FF10002" });
                // OPCODE is a plain string column with alias FOPCODE, registered the same way in
                // both flex classes of this file.
                OPCODEProperty = SAL_DELIVERYNOTICE.BD_FLEXSITEMDETAILVType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FOPCODE" });
            }
        }

        /// <summary>
        /// Wraps a row holding three references to FLEXVALUESENTRY rows, each paired with a long
        /// key, plus an OPCODE string.
        /// </summary>
        public class BD_FLEXVALUESDETAIL : IdView
        {
            /// <summary>
            /// Static and readonly, so one set of descriptors is shared by every instance and can
            /// only be assigned in the static constructor below.
            /// </summary>
            public static readonly DynamicProperty F10001Property;
            public static readonly DynamicProperty F10001_IdProperty;
            public static readonly DynamicProperty F10002Property;
            public static readonly DynamicProperty F10002_IdProperty;
            public static readonly DynamicProperty F10003Property;
            public static readonly DynamicProperty F10003_IdProperty;
            public static readonly DynamicProperty OPCODEProperty;

            /// <summary>
            /// Registers all seven descriptors on BD_FLEXVALUESDETAILType; each getter depends on
            /// its descriptor having been assigned here.
            /// </summary>
            static BD_FLEXVALUESDETAIL()
            {
                // The complex property resolves to a FLEXVALUESENTRYType row and is ignored for
                // storage; F10001_Id holds the key.
                F10001Property = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterComplexProperty("F10001", SAL_DELIVERYNOTICE.FLEXVALUESENTRYType, false, new DbIgnoreAttribute());
                // Registered as long, matching the (long) unboxing in the F10001_Id getter;
                // registering another type would make that cast throw InvalidCastException.
                F10001_IdProperty = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("F10001_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FF10001" });
                F10002Property = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterComplexProperty("F10002", SAL_DELIVERYNOTICE.FLEXVALUESENTRYType, false, new DbIgnoreAttribute());
                F10002_IdProperty = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("F10002_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FF10002" });
                F10003Property = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterComplexProperty("F10003", SAL_DELIVERYNOTICE.FLEXVALUESENTRYType, false, new DbIgnoreAttribute());
                // The three key aliases follow one pattern: the property name prefixed with F,
                // giving FF10001, FF10002 and FF10003.
                F10003_IdProperty = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("F10003_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FF10003" });
                OPCODEProperty = SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAILType.RegisterSimpleProperty("OPCODE", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FOPCODE" });
            }

            /// <summary>
            /// Hands the row to IdView, which exposes it as DataEntity for every getter in this
            /// class.
            /// </summary>
            public BD_FLEXVALUESDETAIL(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// Lets a DynamicObject be used wherever this wrapper type is expected, so a null row
            /// yields null rather than a wrapper around null.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAIL(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_FLEXVALUESDETAIL(obj);
                }
                return null;
            }

            /// <summary>
            /// The getter returns a FLEXVALUESENTRY, so the cast to DynamicObject makes C# apply
            /// that type's user-defined conversion from DynamicObject.
            /// </summary>
            public SAL_DELIVERYNOTICE.FLEXVALUESENTRY F10001
            {
                get
                {
                    return (DynamicObject) F10001Property.GetValue(this.DataEntity);
                }
            }

            public long F10001_Id
            {
                get
                {
                    // If GetValue returns null, unboxing to long throws NullReferenceException, so
                    // callers need a row whose key is set.
                    return (long) F10001_IdProperty.GetValue(this.DataEntity);
                }
            }

            public SAL_DELIVERYNOTICE.FLEXVALUESENTRY F10002
            {
                get
                {
                    return (DynamicObject) F10002Property.GetValue(this.DataEntity);
                }
            }

            public long F10002_Id
            {
                get
                {
                    return (long) F10002_IdProperty.GetValue(this.DataEntity);
                }
            }

            public SAL_DELIVERYNOTICE.FLEXVALUESENTRY F10003
            {
                get
                {
                    return (DynamicObject) F10003Property.GetValue(this.DataEntity);
                }
            }

            public long F10003_Id
            {
                get
                {
                    return (long) F10003_IdProperty.GetValue(this.DataEntity);
                }
            }

            public string OPCODE
            {
                get
                {
                    // Casting null to string does not throw, so an unset OPCODE comes back as
                    // null.
                    return (string) OPCODEProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Adds only a long Id to what NameNumberMasterIdView provides.
        /// </summary>
        public class BD_InvPty : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_InvPty()
            {
                // In this file true is passed to SimplePropertyAttribute only for Id
                // registrations; Alias FID names the stored column.
                IdProperty = SAL_DELIVERYNOTICE.BD_InvPtyType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }

            public BD_InvPty(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// The same null-to-null conversion as in the other wrappers, so raw rows from complex
            /// getters map straight to this type.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.BD_InvPty(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_InvPty(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    // Unboxes the boxed long returned by GetValue, so a null value throws rather
                    // than yielding 0.
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Another Id-only wrapper over NameNumberMasterIdView, whose key column is named FLOTID
        /// rather than FID.
        /// </summary>
        public class BD_LOTMASTER : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_LOTMASTER()
            {
                // The Id aliases differ per class (FID, FLOTID, FMATERIALID, FCATEGORYID,
                // FRATETYPEID, FEntryId), so code that maps columns must use the alias registered
                // here.
                IdProperty = SAL_DELIVERYNOTICE.BD_LOTMASTERType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FLOTID" });
            }

            public BD_LOTMASTER(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_LOTMASTER(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_LOTMASTER(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// An Id-only wrapper whose key is registered under alias FMATERIALID.
        /// </summary>
        public class BD_MATERIAL : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_MATERIAL()
            {
                // Registered on BD_MATERIALType, the shared dynamic type that the BD_MATERIAL rows
                // wrapped here must belong to for GetValue to find this property.
                IdProperty = SAL_DELIVERYNOTICE.BD_MATERIALType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FMATERIALID" });
            }

            public BD_MATERIAL(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_MATERIAL(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_MATERIAL(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// An Id-only wrapper whose key is registered under alias FCATEGORYID.
        /// </summary>
        public class BD_MATERIALCATEGORY : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_MATERIALCATEGORY()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_MATERIALCATEGORYType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FCATEGORYID" });
            }

            public BD_MATERIALCATEGORY(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_MATERIALCATEGORY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_MATERIALCATEGORY(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Wraps an IdView row that carries one reference to an ENG_BOM row, split into the
        /// referenced object and its long key.
        /// </summary>
        public class BD_MaterialPlanEntry : IdView
        {
            public static readonly DynamicProperty PlanBOMIdProperty;
            public static readonly DynamicProperty PlanBOMId_IdProperty;

            static BD_MaterialPlanEntry()
            {
                // PlanBOMId resolves to an ENG_BOMType row and is marked DbIgnoreAttribute, so
                // only PlanBOMId_Id, alias FPLANBOMID, maps to a stored column.
                PlanBOMIdProperty = SAL_DELIVERYNOTICE.BD_MaterialPlanEntryType.RegisterComplexProperty("PlanBOMId", SAL_DELIVERYNOTICE.ENG_BOMType, false, new DbIgnoreAttribute());
                PlanBOMId_IdProperty = SAL_DELIVERYNOTICE.BD_MaterialPlanEntryType.RegisterSimpleProperty("PlanBOMId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FPLANBOMID" });
            }

            public BD_MaterialPlanEntry(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_MaterialPlanEntry(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_MaterialPlanEntry(obj);
                }
                return null;
            }

            /// <summary>
            /// Returns an ENG_BOM by casting the raw value to DynamicObject and letting ENG_BOM's
            /// conversion from DynamicObject build the wrapper.
            /// </summary>
            public SAL_DELIVERYNOTICE.ENG_BOM PlanBOMId
            {
                get
                {
                    return (DynamicObject) PlanBOMIdProperty.GetValue(this.DataEntity);
                }
            }

            public long PlanBOMId_Id
            {
                get
                {
                    // Gives the key without resolving the referenced row; it throws if the stored
                    // value is null.
                    return (long) PlanBOMId_IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Derives from NameNumberView rather than NameNumberMasterIdView, and its Id is registered
        /// under alias FEntryId.
        /// </summary>
        public class BD_OperatorGroup : NameNumberView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_OperatorGroup()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_OperatorGroupType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryId" });
            }

            public BD_OperatorGroup(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// Used implicitly by BD_SALESMANENTRY.OPERATORGROUPID. For example, a null referenced
            /// row becomes null here, so that getter returns null instead of throwing.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.BD_OperatorGroup(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_OperatorGroup(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Wraps a NameNumberMasterIdView row with three long columns: Digits, Id and
        /// ReverseDigits.
        /// </summary>
        public class BD_RATETYPE : NameNumberMasterIdView
        {
            public static readonly DynamicProperty DigitsProperty;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty ReverseDigitsProperty;

            static BD_RATETYPE()
            {
                // Digits and ReverseDigits are plain long columns, FDIGITS and FREVERSEDIGITS;
                // only Id gets the true flag.
                DigitsProperty = SAL_DELIVERYNOTICE.BD_RATETYPEType.RegisterSimpleProperty("Digits", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FDIGITS" });
                IdProperty = SAL_DELIVERYNOTICE.BD_RATETYPEType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FRATETYPEID" });
                ReverseDigitsProperty = SAL_DELIVERYNOTICE.BD_RATETYPEType.RegisterSimpleProperty("ReverseDigits", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FREVERSEDIGITS" });
            }

            public BD_RATETYPE(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_RATETYPE(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_RATETYPE(obj);
                }
                return null;
            }

            public long Digits
            {
                get
                {
                    // Unboxes to long, so a stored value of 2 reads back as 2L, while a null value
                    // throws NullReferenceException.
                    return (long) DigitsProperty.GetValue(this.DataEntity);
                }
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }

            public long ReverseDigits
            {
                get
                {
                    return (long) ReverseDigitsProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Id-only wrapper over NameNumberView, like BD_OperatorGroup, but keyed by alias FID.
        /// </summary>
        public class BD_RecCondition : NameNumberView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_RecCondition()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_RecConditionType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }

            public BD_RecCondition(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_RecCondition(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_RecCondition(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Id-only wrapper over NameNumberMasterIdView whose key column is FID.
        /// </summary>
        public class BD_SAL_DiscountList : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_SAL_DiscountList()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_SAL_DiscountListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }

            public BD_SAL_DiscountList(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_SAL_DiscountList(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_SAL_DiscountList(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Same shape as BD_SAL_DiscountList: an Id-only wrapper over NameNumberMasterIdView, keyed
        /// by FID on its own registered type BD_SAL_PriceListType.
        /// </summary>
        public class BD_SAL_PriceList : NameNumberMasterIdView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_SAL_PriceList()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_SAL_PriceListType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }

            public BD_SAL_PriceList(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_SAL_PriceList(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_SAL_PriceList(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        /// <summary>
        /// Id-only wrapper over NameNumberView keyed by FID, registered on BD_SalerType.
        /// </summary>
        public class BD_Saler : NameNumberView
        {
            public static readonly DynamicProperty IdProperty;

            static BD_Saler()
            {
                IdProperty = SAL_DELIVERYNOTICE.BD_SalerType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }

            public BD_Saler(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator SAL_DELIVERYNOTICE.BD_Saler(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_Saler(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(this.DataEntity);
                }
            }
        }

        public partial class BD_SALESMANENTRY : IdView
        {
            /// <summary>
            /// These descriptors are static readonly and have no initializer here, so they can only
            /// be assigned by a static constructor or field initializer of this class.
            /// </summary>
            public static readonly DynamicProperty ISDEFAULTProperty;
            /// <summary>
            /// OPERATORGROUPID is the referenced operator-group row, and OPERATORGROUPID_Id its
            /// stored key; the getters below read both.
            /// </summary>
            public static readonly DynamicProperty OPERATORGROUPIDProperty;
            public static readonly DynamicProperty OPERATORGROUPID_IdProperty;

            public BD_SALESMANENTRY(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// As in the other wrappers, a null row converts to null, so
            /// SAL_DELIVERYNOTICE.BD_SALESMANENTRY values may be null.
            /// </summary>
            public static implicit operator SAL_DELIVERYNOTICE.BD_SALESMANENTRY(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new SAL_DELIVERYNOTICE.BD_SALESMANENTRY(obj);
                }
                return null;
            }

            public bool ISDEFAULT
            {
                get
                {
                    // Unboxes to bool, so an unset value throws NullReferenceException instead of
                    // reading as false.
                    return (bool) ISDEFAULTProperty.GetValue(this.DataEntity);
                }
            }

            public SAL_DELIVERYNOTICE.BD_OperatorGroup OPERATORGROUPID
            {
                get
                {
                    // Converted through BD_OperatorGroup's implicit operator, which returns null
                    // for a null row, so the result may be null.
                    return (DynamicObject) OPERATORGROUPIDProperty.GetValue(this.DataEntity);
                }
            }

            public long OPERATORGROUPID_Id
            {
                get
                {
                    // Reads the operator-group key directly from DataEntity, so it works without
                    // resolving the referenced row but throws when the key is null.
                    return (long) OPERATORGROUPID_IdProperty.GetValue(this.DataEntity);
                }
            }
        }
    }
}
