using System;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// SAL_RETURNNOTICE
    /// 销售退货通知单
    /// </summary>
    public partial class SAL_RETURNNOTICE : global::Kingdee.BOS.Core.Util.IdView
    { 
        #region Properties
    
        #region SAL_RETURNNOTICEENTRY
        /// <summary>
        /// SAL_RETURNNOTICEENTRY
        /// 单据分录
        /// </summary>
        public partial class SAL_RETURNNOTICEENTRY : global::Kingdee.BOS.Core.Util.IdView
        { 
            #region FEntity_LinkList

            /// <summary>
            /// The registered name "FEntity_Link" differs from the C# name FEntity_LinkList. Code
            /// that looks up the property by name must use "FEntity_Link".
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FEntity_LinkListProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("FEntity_Link", Fill_FEntity_LinkListProperty);
#endif

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            private global::Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.FEntity_Link> _FEntity_LinkList;
#endif
            public global::Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.FEntity_Link> FEntity_LinkList
            { 
                get
                {
                    // Built once, on first access, and then reused for the life of this view. If
                    // the underlying FEntity_Link collection object on DataEntity is later
                    // replaced, this property still returns the wrapper around the old collection.
                    // The wrapper is bound to Model under the key "FEntity_Link", so that key must
                    // match the name given to FEntity_LinkListProperty.
                    _FEntity_LinkList = _FEntity_LinkList ?? new global::Kingdee.BOS.Core.Util.DynamicObjectViewCollection4Model<SAL_RETURNNOTICE.FEntity_Link>(Model, "FEntity_Link", (global::Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)FEntity_LinkListProperty.GetValue(this.DataEntity));
                    return _FEntity_LinkList;
                }
            }

            #endregion

            #region FUnitID

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FUnitIDProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("FUnitID", Fill_FUnitIDProperty);
#endif

            /// <summary>
            /// Read-only view of the referenced unit record. To point the line at another unit, set
            /// FUnitID_Id. The getter casts the stored value to DynamicObject first, so a value of
            /// any other type throws InvalidCastException.
            /// </summary>
            public SAL_RETURNNOTICE.UNIT FUnitID
            { 
                get
                {
                    // Unwraps the stored DynamicObject into the nested UNIT view through the
                    // conversion from DynamicObject.
                    return (SAL_RETURNNOTICE.UNIT)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)FUnitIDProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FUnitID_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("FUnitID_Id", Fill_FUnitID_IdProperty);
#endif

            public long FUnitID_Id
            { 
                get
                {
                    // Unboxing to long throws NullReferenceException if the record holds null
                    // here, and InvalidCastException if it holds a boxed int or another numeric
                    // type.
                    return (long)FUnitID_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // The second argument is the form field key, not the property name. Renaming
                    // the C# property does not change which field is written.
                    base.SetValue(FUnitID_IdProperty, "FUnitID", this.DataEntity, value);
                }
            }

            #endregion

            #region IsFree

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty IsFreeProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("IsFree", Fill_IsFreeProperty);
#endif

            /// <summary>
            /// 是否赠品
            /// </summary>
            public Boolean IsFree
            { 
                get
                {
                    // Unboxing to Boolean throws if the stored value is null.
                    return (Boolean)IsFreeProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(IsFreeProperty, "FIsFree", this.DataEntity, value);
                }
            }

            #endregion

            #region JoinRetQty

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty JoinRetQtyProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("JoinRetQty", Fill_JoinRetQtyProperty);
#endif

            public Decimal JoinRetQty
            { 
                get
                {
                    // Decimal unboxing throws on null, so the record must always hold a value for
                    // this field.
                    return (Decimal)JoinRetQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(JoinRetQtyProperty, "FJoinRetQty", this.DataEntity, value);
                }
            }

            #endregion

            #region LimitDownPrice

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LimitDownPriceProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("LimitDownPrice", Fill_LimitDownPriceProperty);
#endif

            /// <summary>
            /// 限价下限单价
            /// </summary>
            public Decimal LimitDownPrice
            { 
                get
                {
                    return (Decimal)LimitDownPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(LimitDownPriceProperty, "FLimitDownPrice", this.DataEntity, value);
                }
            }

            #endregion

            #region Lot

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty LotProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Lot", Fill_LotProperty);
#endif

            /// <summary>
            /// Read-only. The lot reference changes only through Lot_Id.
            /// </summary>
            public SAL_RETURNNOTICE.BD_LOTMASTER Lot
            { 
                get
                {
                    return (SAL_RETURNNOTICE.BD_LOTMASTER)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)LotProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Lot_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Lot_Id", Fill_Lot_IdProperty);
#endif

            public long Lot_Id
            { 
                get
                {
                    return (long)Lot_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Uses the field key "FLot", which is not the property name "Lot_Id".
                    base.SetValue(Lot_IdProperty, "FLot", this.DataEntity, value);
                }
            }

            #endregion

            #region Lot_Text

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty Lot_TextProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Lot_Text", Fill_Lot_TextProperty);
#endif

            /// <summary>
            /// 批号
            /// </summary>
            public String Lot_Text
            { 
                // Holds the lot number as text, separate from the Lot_Id reference. Writing one
                // does not update the other in this class.
                get
                {
                    return (String)Lot_TextProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Writes straight to the record without passing a field key through
                    // base.SetValue. Whatever base.SetValue does per field key is therefore
                    // skipped for this value.
                    Lot_TextProperty.SetValue(this.DataEntity, value);
                }
            }

            #endregion

            #region MapId

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MapIdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("MapId", Fill_MapIdProperty);
#endif

            /// <summary>
            /// Read-only customer material view. Change it through MapId_Id.
            /// </summary>
            public SAL_RETURNNOTICE.SAL_CUSTMATERIAL MapId
            { 
                get
                {
                    return (SAL_RETURNNOTICE.SAL_CUSTMATERIAL)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)MapIdProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MapId_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("MapId_Id", Fill_MapId_IdProperty);
#endif

            public long MapId_Id
            { 
                get
                {
                    return (long)MapId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(MapId_IdProperty, "FMapId", this.DataEntity, value);
                }
            }

            #endregion

            #region MaterialId

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MaterialIdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("MaterialId", Fill_MaterialIdProperty);
#endif

            /// <summary>
            /// Read-only material view. Reassigning the material is done through MaterialId_Id,
            /// which writes the field key "FMaterialId".
            /// </summary>
            public SAL_RETURNNOTICE.MATERIAL MaterialId
            { 
                get
                {
                    return (SAL_RETURNNOTICE.MATERIAL)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)MaterialIdProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty MaterialId_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("MaterialId_Id", Fill_MaterialId_IdProperty);
#endif

            public long MaterialId_Id
            { 
                get
                {
                    return (long)MaterialId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(MaterialId_IdProperty, "FMaterialId", this.DataEntity, value);
                }
            }

            #endregion

            #region OrderNo

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty OrderNoProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("OrderNo", Fill_OrderNoProperty);
#endif

            /// <summary>
            /// 订单编号
            /// </summary>
            public String OrderNo
            { 
                get
                {
                    return (String)OrderNoProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(OrderNoProperty, "FOrderNo", this.DataEntity, value);
                }
            }

            #endregion

            #region Price

            /// <summary>
            /// Price and TaxPrice are stored as independent fields. Setting one here does not
            /// recompute the other.
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Price", Fill_PriceProperty);
#endif

            /// <summary>
            /// 未税单价
            /// </summary>
            public Decimal Price
            { 
                get
                {
                    return (Decimal)PriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(PriceProperty, "FPrice", this.DataEntity, value);
                }
            }

            #endregion

            #region PriceCoefficient

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceCoefficientProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("PriceCoefficient", Fill_PriceCoefficientProperty);
#endif

            /// <summary>
            /// 价格系数
            /// </summary>
            public Decimal PriceCoefficient
            { 
                get
                {
                    // Decimal unboxing; a null in the record throws NullReferenceException.
                    return (Decimal)PriceCoefficientProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(PriceCoefficientProperty, "FPriceCoefficient", this.DataEntity, value);
                }
            }

            #endregion

            #region PriceUnitId

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitIdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("PriceUnitId", Fill_PriceUnitIdProperty);
#endif

            /// <summary>
            /// Price unit is a separate reference from FUnitID. The two may point to different
            /// units, so quantities must be read in the unit that matches each one.
            /// </summary>
            public SAL_RETURNNOTICE.UNIT PriceUnitId
            { 
                get
                {
                    return (SAL_RETURNNOTICE.UNIT)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)PriceUnitIdProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitId_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("PriceUnitId_Id", Fill_PriceUnitId_IdProperty);
#endif

            public long PriceUnitId_Id
            { 
                get
                {
                    return (long)PriceUnitId_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(PriceUnitId_IdProperty, "FPriceUnitId", this.DataEntity, value);
                }
            }

            #endregion

            #region PriceUnitQty

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty PriceUnitQtyProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("PriceUnitQty", Fill_PriceUnitQtyProperty);
#endif

            /// <summary>
            /// 价格单位数量
            /// </summary>
            public Decimal PriceUnitQty
            { 
                // PriceUnitQty is stored, not derived from Qty here. Keeping the two consistent is
                // up to the caller.
                get
                {
                    return (Decimal)PriceUnitQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(PriceUnitQtyProperty, "FPriceUnitQty", this.DataEntity, value);
                }
            }

            #endregion

            #region ProduceDate

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ProduceDateProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("ProduceDate", Fill_ProduceDateProperty);
#endif

            /// <summary>
            /// 生产日期
            /// </summary>
            public DateTime? ProduceDate
            { 
                // Nullable cast, so a null in the record reads back as null instead of throwing,
                // unlike the Decimal and long getters.
                get
                {
                    return (DateTime?)ProduceDateProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Field key in upper case, "FPRODUCEDATE". Keep it exactly as written; it is
                    // passed as a string, not checked against the property.
                    base.SetValue(ProduceDateProperty, "FPRODUCEDATE", this.DataEntity, value);
                }
            }

            #endregion

            #region Qty

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty QtyProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Qty", Fill_QtyProperty);
#endif

            public Decimal Qty
            { 
                get
                {
                    // Qty is the line quantity. ReturnQty and JoinRetQty are separate stored
                    // fields and are not computed from it here.
                    return (Decimal)QtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(QtyProperty, "FQty", this.DataEntity, value);
                }
            }

            #endregion

            #region ReturnQty

            /// <summary>
            /// The property is named ReturnQty, but its setter writes the field key "FSumertQty".
            /// Searches by field key must use that name.
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty ReturnQtyProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("ReturnQty", Fill_ReturnQtyProperty);
#endif

            /// <summary>
            /// 已退货数量
            /// </summary>
            public Decimal ReturnQty
            { 
                get
                {
                    return (Decimal)ReturnQtyProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Field key "FSumertQty" is used as it stands. The property and key names do
                    // not match.
                    base.SetValue(ReturnQtyProperty, "FSumertQty", this.DataEntity, value);
                }
            }

            #endregion

            #region RmType

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RmTypeProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("RmType", Fill_RmTypeProperty);
#endif

            /// <summary>
            /// Read-only assistant-data view. Change it through RmType_Id.
            /// </summary>
            public SAL_RETURNNOTICE.ASSISTANTDATAENTRY RmType
            { 
                get
                {
                    return (SAL_RETURNNOTICE.ASSISTANTDATAENTRY)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)RmTypeProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RmType_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("RmType_Id", Fill_RmType_IdProperty);
#endif

            /// <summary>
            /// Unlike the other reference ids in this class, this id is a String, not a long.
            /// Assigning or comparing it as a number will not compile.
            /// </summary>
            public String RmType_Id
            { 
                get
                {
                    // A plain reference cast, so null reads back as null without throwing.
                    return (String)RmType_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(RmType_IdProperty, "FRmType", this.DataEntity, value);
                }
            }

            #endregion

            #region SAL_RETURNNOTICEENTRYTAXList

            /// <summary>
            /// Registered as "FTaxDetailSubEntity", not under the C# property name. The getter
            /// below passes the same string to the model wrapper, so both must change together.
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SAL_RETURNNOTICEENTRYTAXListProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("FTaxDetailSubEntity", Fill_SAL_RETURNNOTICEENTRYTAXListProperty);
#endif

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            private global::Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYTAX> _SAL_RETURNNOTICEENTRYTAXList;
#endif
            public global::Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYTAX> SAL_RETURNNOTICEENTRYTAXList
            { 
                get
                {
                    // Lazily created and cached in the same way as FEntity_LinkList. The wrapper
                    // uses the key "FTaxDetailSubEntity", not the property name. The cast requires
                    // the stored value to be a DynamicObjectCollection; any other type throws
                    // InvalidCastException.
                    _SAL_RETURNNOTICEENTRYTAXList = _SAL_RETURNNOTICEENTRYTAXList ?? new global::Kingdee.BOS.Core.Util.DynamicObjectViewCollection4Model<SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYTAX>(Model, "FTaxDetailSubEntity", (global::Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)SAL_RETURNNOTICEENTRYTAXListProperty.GetValue(this.DataEntity));
                    return _SAL_RETURNNOTICEENTRYTAXList;
                }
            }

            #endregion

            #region Seq

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SeqProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("Seq", Fill_SeqProperty);
#endif

            /// <summary>
            /// 行号
            /// </summary>
            public Int32 Seq
            { 
                get
                {
                    // Unboxing to Int32 throws if the stored value is null, or is a boxed long or
                    // another numeric type.
                    return (Int32)SeqProperty.GetValue(this.DataEntity);
                }
                set
                {
                    // Written directly on the record, bypassing base.SetValue and any handling it
                    // does for a field key.
                    SeqProperty.SetValue(this.DataEntity, value);
                }
            }

            #endregion

            #region SrcBillNo

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SrcBillNoProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("SrcBillNo", Fill_SrcBillNoProperty);
#endif

            /// <summary>
            /// 源单编号
            /// </summary>
            public String SrcBillNo
            { 
                get
                {
                    return (String)SrcBillNoProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SrcBillNoProperty, "FSrcBillNo", this.DataEntity, value);
                }
            }

            #endregion

            #region SrcType

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SrcTypeProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("SrcType", Fill_SrcTypeProperty);
#endif

            /// <summary>
            /// 源单类型
            /// </summary>
            public String SrcType
            { 
                get
                {
                    return (String)SrcTypeProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SrcTypeProperty, "FSrcType", this.DataEntity, value);
                }
            }

            #endregion

            #region SysPrice

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty SysPriceProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("SysPrice", Fill_SysPriceProperty);
#endif

            /// <summary>
            /// 系统匹配基本单价
            /// </summary>
            public Decimal SysPrice
            { 
                get
                {
                    return (Decimal)SysPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(SysPriceProperty, "FSysPrice", this.DataEntity, value);
                }
            }

            #endregion

            #region TaxAmount

            /// <summary>
            /// The property name is TaxAmount, but the field key written in the setter is
            /// "FEntryTaxAmount".
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxAmountProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxAmount", Fill_TaxAmountProperty);
#endif

            public Decimal TaxAmount
            { 
                get
                {
                    return (Decimal)TaxAmountProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(TaxAmountProperty, "FEntryTaxAmount", this.DataEntity, value);
                }
            }

            #endregion

            #region TaxAmount_LC

            /// <summary>
            /// Holds the tax amount in the _LC variant, stored apart from TaxAmount. Neither setter
            /// updates the other.
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxAmount_LCProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxAmount_LC", Fill_TaxAmount_LCProperty);
#endif

            public Decimal TaxAmount_LC
            { 
                get
                {
                    return (Decimal)TaxAmount_LCProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(TaxAmount_LCProperty, "FTaxAmount_LC", this.DataEntity, value);
                }
            }

            #endregion

            #region TaxCombination

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxCombinationProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxCombination", Fill_TaxCombinationProperty);
#endif

            /// <summary>
            /// Read-only tax mix view. Change it through TaxCombination_Id.
            /// </summary>
            public SAL_RETURNNOTICE.BD_TAXMIX TaxCombination
            { 
                get
                {
                    return (SAL_RETURNNOTICE.BD_TAXMIX)((global::Kingdee.BOS.Orm.DataEntity.DynamicObject)TaxCombinationProperty.GetValue(this.DataEntity));
                }
            }

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxCombination_IdProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxCombination_Id", Fill_TaxCombination_IdProperty);
#endif

            public long TaxCombination_Id
            { 
                get
                {
                    return (long)TaxCombination_IdProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(TaxCombination_IdProperty, "FTaxCombination", this.DataEntity, value);
                }
            }

            #endregion

            #region TaxNetPrice

            /// <summary>
            /// TaxNetPrice and TaxPrice are distinct stored fields. Neither setter changes the
            /// other, so callers that adjust one must set the other themselves.
            /// </summary>
#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxNetPriceProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxNetPrice", Fill_TaxNetPriceProperty);
#endif

            /// <summary>
            /// 净含税单价
            /// </summary>
            public Decimal TaxNetPrice
            { 
                get
                {
                    return (Decimal)TaxNetPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(TaxNetPriceProperty, "FTaxNetPrice", this.DataEntity, value);
                }
            }

            #endregion

            #region TaxPrice

#if LEFT_OUT_DUPLICATE // declared in SAL_RETURNNOTICE.OrgPriceListsAndEntryFields.cs, registered in SAL_RETURNNOTICE.EntryRegistrations.cs
            public static readonly global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty TaxPriceProperty = ViewService.CreateDynamicProperty<global::Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty>("TaxPrice", Fill_TaxPriceProperty);
#endif

            /// <summary>
            /// 含税单价
            /// </summary>
            public Decimal TaxPrice
            { 
                get
                {
                    return (Decimal)TaxPriceProperty.GetValue(this.DataEntity);
                }
                set
                {
                    base.SetValue(TaxPriceProperty, "FTaxPrice", this.DataEntity, value);
                }
            }

            #endregion
        }
        #endregion
        #endregion

    }
}
