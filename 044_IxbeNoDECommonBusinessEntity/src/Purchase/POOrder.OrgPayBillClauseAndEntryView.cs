/*
 * Typed views over purchase-order dynamic data: each nested class wraps a DynamicObject and
 * exposes its fields as C# properties through static DynamicProperty descriptors. Static
 * constructors create the descriptors by registering each field by name, CLR type and column alias
 * on a dynamic type held by POOrder, such as MaterialStockType, OrganizationType, PAYBILLType or
 * POOrderClauseType. Getters read the wrapped DataEntity through a descriptor and cast the boxed
 * result, and most setters pass the descriptor, a field key and the entity to the base SetValue. A
 * referenced record appears as a pair: a complex view property and a long _Id property. Implicit
 * operators let a raw DynamicObject stand where a view is expected, and they map null to null.
 */
namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    using System.Data;
    using Kingdee.BOS;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;

    public partial class POOrder : IdView
    {
        public partial class MaterialStock : IdView
        {
            /// <summary>
            /// The runtime runs this static constructor once, before the first instance of
            /// MaterialStock or first use of its static members, so the three descriptors are set
            /// before any accessor reads them.
            /// </summary>
            static MaterialStock()
            {
                // IsBatchManage is a bool on the object side but is registered with
                // DbType.StringFixedLength, so its column FISBATCHMANAGE is declared as a
                // fixed-length string rather than left to the default mapping for bool.
                IsBatchManageProperty = POOrder.MaterialStockType.RegisterSimpleProperty("IsBatchManage", typeof(bool), null, false, new object[] { new SimplePropertyAttribute { Alias = "FISBATCHMANAGE", DbType = DbType.StringFixedLength } });
                // StoreUnitID holds the whole referenced unit as a complex property of UNITType
                // and is marked DbIgnoreAttribute; the column alias FSTOREUNITID is given only to
                // StoreUnitID_Id on the next line, so the stored value is the long id.
                StoreUnitIDProperty = POOrder.MaterialStockType.RegisterComplexProperty("StoreUnitID", POOrder.UNITType, false, new object[] { new DbIgnoreAttribute() });
                StoreUnitID_IdProperty = POOrder.MaterialStockType.RegisterSimpleProperty("StoreUnitID_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute { Alias = "FSTOREUNITID" } });
            }
        }

        /// <summary>
        /// Wraps an organization record and adds a long Id to what NameNumberView already supplies;
        /// it has no setters, so the id can only be read through this view.
        /// </summary>
        public class Organization : NameNumberView
        {
            /// <summary>
            /// A single descriptor shared by every Organization instance; each Id read goes through
            /// it against that instance's own DataEntity.
            /// </summary>
            public static readonly DynamicProperty IdProperty;

            public Organization(DynamicObject obj) : base(obj)
            {
            }

            static Organization()
            {
                // Id is registered with SimplePropertyAttribute(true), unlike ordinary fields such
                // as FBillNo in PAYBILL, and its alias FOrgID names the column the id comes from.
                IdProperty = POOrder.OrganizationType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FOrgID" } });
            }

            /// <summary>
            /// Lets a DynamicObject be assigned straight to an Organization variable. A null object
            /// yields a null view rather than a wrapper around null, so callers can test the view
            /// itself for null before reading Id.
            /// </summary>
            public static implicit operator POOrder.Organization(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new POOrder.Organization(obj);
                }
                return null;
            }

            public long Id
            {
                get
                {
                    // The stored value comes back boxed and this cast unboxes it. If GetValue
                    // returned null or a boxed type other than long, the cast would throw instead
                    // of yielding 0.
                    return (long) IdProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// Read-only view of a payment bill. Every property has only a getter, so amounts, bill
        /// number and id come from the loaded entity and cannot be changed through this class.
        /// </summary>
        public class PAYBILL : NameView
        {
            public static readonly DynamicProperty ASSTOTALAMOUNTFORProperty;
            public static readonly DynamicProperty FBillNoProperty;
            public static readonly DynamicProperty IdProperty;
            public static readonly DynamicProperty PAYTOTALAMOUNTFORProperty;

            public PAYBILL(DynamicObject obj) : base(obj)
            {
            }

            /// <summary>
            /// Registers the four bill fields on PAYBILLType once per type. Id is aliased
            /// FMASTERID, so the Id value is read from that column and not from one named after the
            /// property.
            /// </summary>
            static PAYBILL()
            {
                // Both totals are registered as decimal, which is why their getters unbox with a
                // decimal cast. A stored double or int would not unbox to decimal and would throw.
                ASSTOTALAMOUNTFORProperty = POOrder.PAYBILLType.RegisterSimpleProperty("ASSTOTALAMOUNTFOR", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FASSTOTALAMOUNTFOR" } });
                FBillNoProperty = POOrder.PAYBILLType.RegisterSimpleProperty("FBillNo", typeof(string), null, false, new object[] { new SimplePropertyAttribute { Alias = "FBILLNO" } });
                IdProperty = POOrder.PAYBILLType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute(true) { Alias = "FMASTERID" } });
                PAYTOTALAMOUNTFORProperty = POOrder.PAYBILLType.RegisterSimpleProperty("PAYTOTALAMOUNTFOR", typeof(decimal), null, false, new object[] { new SimplePropertyAttribute { Alias = "FPAYTOTALAMOUNTFOR" } });
            }

            /// <summary>
            /// Same null-preserving conversion as Organization: a null DynamicObject gives a null
            /// PAYBILL, and any other object is wrapped without copying its data.
            /// </summary>
            public static implicit operator POOrder.PAYBILL(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new POOrder.PAYBILL(obj);
                }
                return null;
            }

            public decimal ASSTOTALAMOUNTFOR
            {
                get
                {
                    return (decimal) ASSTOTALAMOUNTFORProperty.GetValue(base.DataEntity);
                }
            }

            public string FBillNo
            {
                get
                {
                    // A string cast on a reference type passes null through, so a missing bill
                    // number reads as null rather than throwing.
                    return (string) FBillNoProperty.GetValue(base.DataEntity);
                }
            }

            public long Id
            {
                get
                {
                    return (long) IdProperty.GetValue(base.DataEntity);
                }
            }

            public decimal PAYTOTALAMOUNTFOR
            {
                get
                {
                    return (decimal) PAYTOTALAMOUNTFORProperty.GetValue(base.DataEntity);
                }
            }
        }

        /// <summary>
        /// Wraps one clause row of the order. The second constructor also hands the form model to
        /// IdView, while the first wraps only the data object.
        /// </summary>
        public class POOrderClause : IdView
        {
            public static readonly DynamicProperty ClauseDescProperty;
            public static readonly DynamicProperty ClauseIdProperty;
            public static readonly DynamicProperty ClauseId_IdProperty;
            public static readonly DynamicProperty SeqProperty;

            public POOrderClause(DynamicObject obj) : base(obj)
            {
            }

            public POOrderClause(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {
            }

            /// <summary>
            /// Registers the clause fields on POOrderClauseType. Seq is aliased FSeq, while the
            /// other aliases are fully upper case.
            /// </summary>
            static POOrderClause()
            {
                ClauseDescProperty = POOrder.POOrderClauseType.RegisterSimpleProperty("ClauseDesc", typeof(string), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCLAUSEDESC" } });
                // ClauseId carries the referenced purchase clause as a complex BD_PURCLAUSEType
                // object marked DbIgnoreAttribute. Its column value is the long in ClauseId_Id,
                // aliased FCLAUSEID on the next line.
                ClauseIdProperty = POOrder.POOrderClauseType.RegisterComplexProperty("ClauseId", POOrder.BD_PURCLAUSEType, false, new object[] { new DbIgnoreAttribute() });
                ClauseId_IdProperty = POOrder.POOrderClauseType.RegisterSimpleProperty("ClauseId_Id", typeof(long), null, false, new object[] { new SimplePropertyAttribute { Alias = "FCLAUSEID" } });
                SeqProperty = POOrder.POOrderClauseType.RegisterSimpleProperty("Seq", typeof(int), null, false, new object[] { new SimplePropertyAttribute { Alias = "FSeq" } });
            }

            /// <summary>
            /// Converts a clause DynamicObject to its view; null stays null, so entries of a row
            /// collection can be cast without a separate null check.
            /// </summary>
            public static implicit operator POOrder.POOrderClause(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new POOrder.POOrderClause(obj);
                }
                return null;
            }

            public string ClauseDesc
            {
                get
                {
                    return (string) ClauseDescProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // Passes the field key "FClauseDesc" along with the descriptor. The key
                    // differs in case from the column alias FCLAUSEDESC, so the two strings must
                    // not be swapped.
                    base.SetValue(ClauseDescProperty, "FClauseDesc", base.DataEntity, value);
                }
            }

            /// <summary>
            /// The clause reference has no setter here. Code that changes which clause a row points
            /// to writes ClauseId_Id instead.
            /// </summary>
            public POOrder.BD_PURCLAUSE ClauseId
            {
                get
                {
                    // Two casts: the boxed value is first taken as a DynamicObject, then converted
                    // to the BD_PURCLAUSE view by that type's own conversion.
                    return (POOrder.BD_PURCLAUSE) ((DynamicObject) ClauseIdProperty.GetValue(base.DataEntity));
                }
            }

            public long ClauseId_Id
            {
                get
                {
                    return (long) ClauseId_IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The new id goes through base.SetValue under the key "FClauseId", the same
                    // path ClauseDesc uses.
                    base.SetValue(ClauseId_IdProperty, "FClauseId", base.DataEntity, value);
                }
            }

            public int Seq
            {
                get
                {
                    return (int) SeqProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // Seq is written straight to the descriptor, with no field key and no call to
                    // base.SetValue, unlike the other setters of this class.
                    SeqProperty.SetValue(base.DataEntity, value);
                }
            }
        }

        public partial class POOrderEntry : IdView
        {
            /// <summary>
            /// One static descriptor per field of a purchase-order line. Every getter below unboxes
            /// through one of these against its own DataEntity, so a descriptor registered with a
            /// different CLR type than its getter casts to would throw on read.
            /// </summary>
            public static readonly DynamicProperty AllAmountProperty;
            public static readonly DynamicProperty AllAmount_LCProperty;
            public static readonly DynamicProperty AmountProperty;
            public static readonly DynamicProperty Amount_LCProperty;
            public static readonly DynamicProperty AuxPropIdProperty;
            public static readonly DynamicProperty AuxPropId_IdProperty;
            public static readonly DynamicProperty BaseJoinQtyProperty;
            public static readonly DynamicProperty BASEMRBQTYProperty;
            public static readonly DynamicProperty BASERECEIVEQTYProperty;
            public static readonly DynamicProperty BASESTOCKINQTYProperty;
            public static readonly DynamicProperty BaseUnitIdProperty;
            public static readonly DynamicProperty BaseUnitId_IdProperty;
            public static readonly DynamicProperty BaseUnitQtyProperty;
            public static readonly DynamicProperty BillDisApportionProperty;
            public static readonly DynamicProperty BomIdProperty;
            public static readonly DynamicProperty BomId_IdProperty;
            public static readonly DynamicProperty ChangeFlagProperty;
            public static readonly DynamicProperty ContractNoProperty;
            public static readonly DynamicProperty DeliveryBeforeDaysProperty;
            public static readonly DynamicProperty DeliveryControlProperty;
            public static readonly DynamicProperty DeliveryDateProperty;
            public static readonly DynamicProperty DeliveryDelayDaysProperty;
            public static readonly DynamicProperty DeliveryEarlyDateProperty;
            public static readonly DynamicProperty DeliveryLastDateProperty;
            public static readonly DynamicProperty DeliveryMaxQtyProperty;
            public static readonly DynamicProperty DeliveryMaxRateProperty;
            public static readonly DynamicProperty DeliveryMinQtyProperty;
            public static readonly DynamicProperty DeliveryMinRateProperty;
            public static readonly DynamicProperty DeliveryStockStatusProperty;
            public static readonly DynamicProperty DeliveryStockStatus_IdProperty;
            public static readonly DynamicProperty DiscountProperty;
            public static readonly DynamicProperty DiscountRateProperty;
            public static readonly DynamicProperty DownPriceProperty;
            public static readonly DynamicProperty FLocationIdProperty;
            public static readonly DynamicProperty FLocationId_IdProperty;
            public static readonly DynamicProperty FLotProperty;
            public static readonly DynamicProperty FLot_IdProperty;
            public static readonly DynamicProperty FLot_TextProperty;
            /// <summary>
            /// FPOOrderEntry_LinkList, POORDERENTRY_TAXList and POOrderEntryDeliPlanList each pair
            /// a descriptor with a private DynamicObjectViewCollection field that starts as null.
            /// </summary>
            public static readonly DynamicProperty FPOOrderEntry_LinkListProperty;
            private DynamicObjectViewCollection<POOrder.FPOOrderEntry_Link> _FPOOrderEntry_LinkList = null;
            public static readonly DynamicProperty FreezeDateProperty;
            public static readonly DynamicProperty FreezerIdProperty;
            public static readonly DynamicProperty FreezerId_IdProperty;
            public static readonly DynamicProperty FTaxCombinationProperty;
            public static readonly DynamicProperty FTaxCombination_IdProperty;
            public static readonly DynamicProperty FUnitIdProperty;
            public static readonly DynamicProperty FUnitId_IdProperty;
            public static readonly DynamicProperty InvoiceAmountProperty;
            public static readonly DynamicProperty InvoiceQtyProperty;
            public static readonly DynamicProperty JOINQTYProperty;
            public static readonly DynamicProperty LocationAddressProperty;
            public static readonly DynamicProperty MaterialIdProperty;
            public static readonly DynamicProperty MaterialId_IdProperty;
            public static readonly DynamicProperty MaxPriceProperty;
            public static readonly DynamicProperty MinPriceProperty;
            public static readonly DynamicProperty MrbQtyProperty;
            public static readonly DynamicProperty MRPCloseStatusProperty;
            public static readonly DynamicProperty MRPFreezeStatusProperty;
            public static readonly DynamicProperty MRPTerminateStatusProperty;
            public static readonly DynamicProperty NoteProperty;
            public static readonly DynamicProperty PayAmountProperty;
            public static readonly DynamicProperty PayOrgIdProperty;
            public static readonly DynamicProperty PayOrgId_IdProperty;
            public static readonly DynamicProperty PlanConfirmProperty;
            public static readonly DynamicProperty POORDERENTRY_TAXListProperty;
            private DynamicObjectViewCollection<POOrder.POORDERENTRY_TAX> _POORDERENTRY_TAXList = null;
            public static readonly DynamicProperty POOrderEntryDeliPlanListProperty;
            private DynamicObjectViewCollection<POOrder.POOrderEntryDeliPlan> _POOrderEntryDeliPlanList = null;
            public static readonly DynamicProperty PriceProperty;
            public static readonly DynamicProperty PriceCoefficientProperty;
            public static readonly DynamicProperty PriceUnitIdProperty;
            public static readonly DynamicProperty PriceUnitId_IdProperty;
            public static readonly DynamicProperty PriceUnitQtyProperty;
            public static readonly DynamicProperty ProcesserProperty;
            public static readonly DynamicProperty Processer_IdProperty;
            public static readonly DynamicProperty QtyProperty;
            public static readonly DynamicProperty ReceiveOrgIdProperty;
            public static readonly DynamicProperty ReceiveOrgId_IdProperty;
            public static readonly DynamicProperty ReceiveQtyProperty;
            public static readonly DynamicProperty ReceiveWayProperty;
            public static readonly DynamicProperty RemainReceiveQtyProperty;
            public static readonly DynamicProperty RemainStockInQtyProperty;
            public static readonly DynamicProperty ReqTraceNoProperty;
            public static readonly DynamicProperty RequireDeptIdProperty;
            public static readonly DynamicProperty RequireDeptId_IdProperty;
            public static readonly DynamicProperty RequireOrgIdProperty;
            public static readonly DynamicProperty RequireOrgId_IdProperty;
            public static readonly DynamicProperty RequireStaffIdProperty;
            public static readonly DynamicProperty RequireStaffId_IdProperty;
            public static readonly DynamicProperty RowCostProperty;
            public static readonly DynamicProperty SeqProperty;
            public static readonly DynamicProperty SettleOrgIdProperty;
            public static readonly DynamicProperty SettleOrgId_IdProperty;
            public static readonly DynamicProperty SettleTypeIdProperty;
            public static readonly DynamicProperty SettleTypeId_IdProperty;
            public static readonly DynamicProperty SrcBillNoProperty;
            public static readonly DynamicProperty SrcBillTypeIdProperty;
            public static readonly DynamicProperty StockInQtyProperty;
            public static readonly DynamicProperty SupplierLotProperty;
            public static readonly DynamicProperty SysPriceProperty;
            public static readonly DynamicProperty TaxAmountProperty;
            public static readonly DynamicProperty TaxAmount_LCProperty;
            public static readonly DynamicProperty TaxNetPriceProperty;
            public static readonly DynamicProperty TaxPriceProperty;
            public static readonly DynamicProperty TaxRateProperty;
            public static readonly DynamicProperty TerminateDateProperty;
            public static readonly DynamicProperty TerminaterIdProperty;
            public static readonly DynamicProperty TerminaterId_IdProperty;
            public static readonly DynamicProperty TimeControlProperty;
            public static readonly DynamicProperty UpPriceProperty;

            /// <summary>
            /// Wraps an order line without a form model; the second constructor below also passes
            /// the model to IdView.
            /// </summary>
            public POOrderEntry(DynamicObject obj) : base(obj)
            {
            }

            public POOrderEntry(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
            {
            }

            /// <summary>
            /// Turns a line DynamicObject into a POOrderEntry view; a null object gives a null
            /// view, never a wrapper with no data.
            /// </summary>
            public static implicit operator POOrder.POOrderEntry(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new POOrder.POOrderEntry(obj);
                }
                return null;
            }

            public decimal AllAmount
            {
                get
                {
                    return (decimal) AllAmountProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The field key "FAllAmount" matches the property name with an F prefix, as do
                    // most keys in this class.
                    base.SetValue(AllAmountProperty, "FAllAmount", base.DataEntity, value);
                }
            }

            public decimal AllAmount_LC
            {
                get
                {
                    return (decimal) AllAmount_LCProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(AllAmount_LCProperty, "FAllAmount_LC", base.DataEntity, value);
                }
            }

            public decimal Amount
            {
                get
                {
                    return (decimal) AmountProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // Amount is set under the key "FEntryAmount", not "FAmount". Code that matches
                    // this property by field key must use FEntryAmount, while Amount_LC below uses
                    // "FAmount_LC".
                    base.SetValue(AmountProperty, "FEntryAmount", base.DataEntity, value);
                }
            }

            public decimal Amount_LC
            {
                get
                {
                    return (decimal) Amount_LCProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(Amount_LCProperty, "FAmount_LC", base.DataEntity, value);
                }
            }

            public POOrder.BD_FLEXSITEMDETAILV AuxPropId
            {
                get
                {
                    // The boxed value is cast to DynamicObject and then converted to the
                    // BD_FLEXSITEMDETAILV view.
                    return (POOrder.BD_FLEXSITEMDETAILV) ((DynamicObject) AuxPropIdProperty.GetValue(base.DataEntity));
                }
                set
                {
                    // The setter unwraps the view to its DataEntity and stores null when given
                    // null. It writes straight to the descriptor rather than through
                    // base.SetValue, and unlike BaseUnitId or BomId this reference can be replaced
                    // as a whole.
                    AuxPropIdProperty.SetValue(base.DataEntity, (value == null) ? null : value.DataEntity);
                }
            }

            public long AuxPropId_Id
            {
                get
                {
                    return (long) AuxPropId_IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The id half of the auxiliary-property pair goes through base.SetValue under
                    // the key "FAuxPropId", separately from the object half above.
                    base.SetValue(AuxPropId_IdProperty, "FAuxPropId", base.DataEntity, value);
                }
            }

            public decimal BaseJoinQty
            {
                get
                {
                    return (decimal) BaseJoinQtyProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // BaseJoinQty keeps mixed case in its key "FBaseJoinQty", while the next three
                    // quantities keep their upper-case names in both property and key.
                    base.SetValue(BaseJoinQtyProperty, "FBaseJoinQty", base.DataEntity, value);
                }
            }

            public decimal BASEMRBQTY
            {
                get
                {
                    return (decimal) BASEMRBQTYProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The key "FBASEMRBQTY" repeats the property name exactly in upper case, so
                    // lookups by key must use that spelling.
                    base.SetValue(BASEMRBQTYProperty, "FBASEMRBQTY", base.DataEntity, value);
                }
            }

            public decimal BASERECEIVEQTY
            {
                get
                {
                    return (decimal) BASERECEIVEQTYProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(BASERECEIVEQTYProperty, "FBASERECEIVEQTY", base.DataEntity, value);
                }
            }

            public decimal BASESTOCKINQTY
            {
                get
                {
                    return (decimal) BASESTOCKINQTYProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(BASESTOCKINQTYProperty, "FBASESTOCKINQTY", base.DataEntity, value);
                }
            }

            /// <summary>
            /// Read-only reference to the base unit; a new unit is set by id through BaseUnitId_Id
            /// below.
            /// </summary>
            public POOrder.UNIT BaseUnitId
            {
                get
                {
                    return (POOrder.UNIT) ((DynamicObject) BaseUnitIdProperty.GetValue(base.DataEntity));
                }
            }

            public long BaseUnitId_Id
            {
                get
                {
                    return (long) BaseUnitId_IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // Writes the base unit id under the key "FBaseUnitId". The BaseUnitId object
                    // above is a separate property that this setter does not touch.
                    base.SetValue(BaseUnitId_IdProperty, "FBaseUnitId", base.DataEntity, value);
                }
            }

            public decimal BaseUnitQty
            {
                get
                {
                    return (decimal) BaseUnitQtyProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // BaseUnitQty is a decimal, like every other quantity in this class, so
                    // fractional amounts in base units are kept.
                    base.SetValue(BaseUnitQtyProperty, "FBaseUnitQty", base.DataEntity, value);
                }
            }

            public decimal BillDisApportion
            {
                get
                {
                    return (decimal) BillDisApportionProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // BillDisApportion is a decimal set under its own key, following the same
                    // SetValue path as the amounts.
                    base.SetValue(BillDisApportionProperty, "FBillDisApportion", base.DataEntity, value);
                }
            }

            public POOrder.ENG_BOM BomId
            {
                get
                {
                    // Read-only BOM reference, converted from the boxed DynamicObject to the
                    // ENG_BOM view. It is changed only through BomId_Id.
                    return (POOrder.ENG_BOM) ((DynamicObject) BomIdProperty.GetValue(base.DataEntity));
                }
            }

            public long BomId_Id
            {
                get
                {
                    return (long) BomId_IdProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(BomId_IdProperty, "FBomId", base.DataEntity, value);
                }
            }

            /// <summary>
            /// ChangeFlag is typed string, so its getter passes a stored null through instead of
            /// throwing.
            /// </summary>
            public string ChangeFlag
            {
                get
                {
                    return (string) ChangeFlagProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // The key "FChangeFlag" matches the property name with an F prefix.
                    base.SetValue(ChangeFlagProperty, "FChangeFlag", base.DataEntity, value);
                }
            }

            public string ContractNo
            {
                get
                {
                    return (string) ContractNoProperty.GetValue(base.DataEntity);
                }
                set
                {
                    base.SetValue(ContractNoProperty, "FContractNo", base.DataEntity, value);
                }
            }

            /// <summary>
            /// Typed long rather than int or decimal, so the descriptor must hold a boxed long for
            /// the getter's cast to succeed.
            /// </summary>
            public long DeliveryBeforeDays
            {
                get
                {
                    return (long) DeliveryBeforeDaysProperty.GetValue(base.DataEntity);
                }
                set
                {
                    // Set under "FDeliveryBeforeDays" through base.SetValue, like the other
                    // editable fields of the line.
                    base.SetValue(DeliveryBeforeDaysProperty, "FDeliveryBeforeDays", base.DataEntity, value);
                }
            }
        }
    }
}
