/*
 * Gives an outbound stock entry row typed read and write access to its fields, all of which live
 * in one dynamic data object, DataEntity. Each getter reads the field through its property
 * descriptor and casts the boxed result to the member's type. Most setters pass the descriptor, a
 * field key, DataEntity and the new value to this.SetValue, while Lot_Text, Seq and StockLocID
 * write through the descriptor directly. Reference fields come in pairs: a read-only view of the
 * linked object and a writable numeric id, with StockLocID the one view that can also be assigned.
 * The two child collections are wrapped on first access, and that wrapper is cached and returned
 * by later calls.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using System;
namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_OUTSTOCK : IdView {
        public partial class SAL_OUTSTOCKENTRY : IdView{
            
            /// <summary>
            /// FENTRYTAXRATE
            /// </summary>
            public decimal EntryTaxRate
            {
                // This is an unboxing cast, so the stored value must be a boxed decimal. A stored
                // null throws NullReferenceException, and a boxed double or int throws
                // InvalidCastException. Every non-nullable getter in this class follows the same
                // rule for its own type.
                get => (decimal)EntryTaxRateProperty.GetValue(DataEntity);
                // Writes through this.SetValue with the field key "FEntryTaxRate" rather than
                // straight into DataEntity, so the change takes the same path as the other keyed
                // setters.
                set => this.SetValue(EntryTaxRateProperty, "FEntryTaxRate", DataEntity, value);
            }
            
            /// <summary>
            /// FEXPIRYDATE
            /// </summary>
            public DateTime? ExpiryDate
            {
                // The cast is to a nullable type, so an unset date comes back as null instead of
                // throwing the way the decimal and bool getters would.
                get => (DateTime?)ExpiryDateProperty.GetValue(DataEntity);
                set => this.SetValue(ExpiryDateProperty, "FExpiryDate", DataEntity, value);
            }
            
            /// <summary>
            /// FENTITY_LINK
            /// </summary>
            public DynamicObjectViewCollection<SAL_OUTSTOCK.FEntity_Link> FEntity_LinkList
            {
                get
                {
                    // The wrapper is built only while the cached field is null. It is built over
                    // the collection read from DataEntity at that moment, together with this.Model
                    // and the key "FEntity_Link". Later calls return the same wrapper without
                    // reading DataEntity again. If the descriptor yields anything that is not a
                    // DynamicObjectCollection, the cast throws on that first call.
                    _FEntity_LinkList = _FEntity_LinkList ?? new DynamicObjectViewCollection4Model<SAL_OUTSTOCK.FEntity_Link>(this.Model, "FEntity_Link", (DynamicObjectCollection)FEntity_LinkListProperty.GetValue(DataEntity));
                    return _FEntity_LinkList;
                }
            }
            
            /// <summary>
            /// FISFREE
            /// </summary>
            public bool FIsFree
            {
                // Unboxes to bool, so a stored null throws rather than reading as false.
                get => (bool)FIsFreeProperty.GetValue(DataEntity);
                set => this.SetValue(FIsFreeProperty, "FIsFree", DataEntity, value);
            }
            
            /// <summary>
            /// FTAXAMOUNT
            /// </summary>
            public decimal FTAXAMOUNT
            {
                get => (decimal)FTAXAMOUNTProperty.GetValue(DataEntity);
                set => this.SetValue(FTAXAMOUNTProperty, "FEntryTaxAmount", DataEntity, value);
            }
            
            /// <summary>
            /// FFULLYJOINED
            /// </summary>
            public bool FullyJoined
            {
                // The value is stored and returned as given. Nothing in this class ties it to
                // JoinedQty, JoinedAmount or JoinStatus.
                get => (bool)FullyJoinedProperty.GetValue(DataEntity);
                set => this.SetValue(FullyJoinedProperty, "FFullyJoined", DataEntity, value);
            }
            
            /// <summary>
            /// FINVOICEDQTY
            /// </summary>
            public decimal InvoicedQty
            {
                get => (decimal)InvoicedQtyProperty.GetValue(DataEntity);
                set => this.SetValue(InvoicedQtyProperty, "FInvoicedQty", DataEntity, value);
            }
            
            /// <summary>
            /// FJOINEDAMOUNT
            /// </summary>
            public decimal JoinedAmount
            {
                get => (decimal)JoinedAmountProperty.GetValue(DataEntity);
                set => this.SetValue(JoinedAmountProperty, "FJoinedAmount", DataEntity, value);
            }
            
            /// <summary>
            /// FJOINEDQTY
            /// </summary>
            public long JoinedQty
            {
                // Unboxes to long, so the stored value must be a boxed long exactly. A boxed
                // decimal or int holding a small whole number, such as 5, still fails with
                // InvalidCastException.
                get => (long)JoinedQtyProperty.GetValue(DataEntity);
                set => this.SetValue(JoinedQtyProperty, "FJoinedQty", DataEntity, value);
            }
            
            /// <summary>
            /// FJOINSTATUS
            /// </summary>
            public string JoinStatus
            {
                // A string cast lets null pass through, so an unset status reads as null rather
                // than throwing.
                get => (string)JoinStatusProperty.GetValue(DataEntity);
                set => this.SetValue(JoinStatusProperty, "FJoinStatus", DataEntity, value);
            }
            
            /// <summary>
            /// FKEEPERID
            /// </summary>
            public SAL_OUTSTOCK.Item KeeperID
            {
                // GetValue returns object. Casting first to DynamicObject lets a conversion
                // declared from DynamicObject to the view type apply; a single cast from object
                // could only be a reference cast. There is no setter, so the only way this class
                // offers to change the keeper is through KeeperID_Id.
                get => (SAL_OUTSTOCK.Item)(DynamicObject)KeeperIDProperty.GetValue(DataEntity);
            }
            public long KeeperID_Id
            {
                get => (long)KeeperID_IdProperty.GetValue(DataEntity);
                // Only the id is written here, under the key "FKeeperID". KeeperID reads through
                // its own descriptor, so whether that view reflects a new id depends on what
                // SetValue does with the key.
                set => this.SetValue(KeeperID_IdProperty, "FKeeperID", DataEntity, value);
            }
            
            /// <summary>
            /// FKEEPERTYPEID
            /// </summary>
            public string KeeperTypeID
            {
                // Stored beside KeeperID_Id with nothing here checking that the two agree. The
                // same goes for OwnerTypeID with OwnerID_Id.
                get => (string)KeeperTypeIDProperty.GetValue(DataEntity);
                set => this.SetValue(KeeperTypeIDProperty, "FKeeperTypeID", DataEntity, value);
            }
            
            /// <summary>
            /// FLIMITDOWNPRICE
            /// </summary>
            public decimal LimitDownPrice
            {
                get => (decimal)LimitDownPriceProperty.GetValue(DataEntity);
                set => this.SetValue(LimitDownPriceProperty, "FLimitDownPrice", DataEntity, value);
            }
            
            /// <summary>
            /// FLOT
            /// </summary>
            public SAL_OUTSTOCK.BD_LOTMASTER Lot
            {
                // Same two-step cast as KeeperID. The lot view is read-only; it changes through
                // Lot_Id.
                get => (SAL_OUTSTOCK.BD_LOTMASTER)(DynamicObject)LotProperty.GetValue(DataEntity);
            }
            public long Lot_Id
            {
                get => (long)Lot_IdProperty.GetValue(DataEntity);
                set => this.SetValue(Lot_IdProperty, "FLot", DataEntity, value);
            }
            public string Lot_Text
            {
                get => (string)Lot_TextProperty.GetValue(DataEntity);
                // Writes straight through the descriptor with no field key, so it bypasses
                // this.SetValue and whatever that does with keyed fields.
                set => Lot_TextProperty.SetValue(DataEntity, value);
            }
            
            /// <summary>
            /// FMATERIALID
            /// </summary>
            public SAL_OUTSTOCK.MATERIAL MaterialID
            {
                // Same two-step cast as the other reference views. The material is changed only
                // through MaterialID_Id.
                get => (SAL_OUTSTOCK.MATERIAL)(DynamicObject)MaterialIDProperty.GetValue(DataEntity);
            }
            public long MaterialID_Id
            {
                get => (long)MaterialID_IdProperty.GetValue(DataEntity);
                // Keyed write of the material id under "FMaterialID". The MaterialID view is read
                // separately.
                set => this.SetValue(MaterialID_IdProperty, "FMaterialID", DataEntity, value);
            }
            
            /// <summary>
            /// FMUSTQTY
            /// </summary>
            public decimal MustQty
            {
                get => (decimal)MustQtyProperty.GetValue(DataEntity);
                // Stored as given. This class does not compare it with RealQty.
                set => this.SetValue(MustQtyProperty, "FMustQty", DataEntity, value);
            }
            
            /// <summary>
            /// FENTRYNOTE
            /// </summary>
            public string Note
            {
                get => (string)NoteProperty.GetValue(DataEntity);
                // The key passed is "FEntrynote", with that exact casing.
                set => this.SetValue(NoteProperty, "FEntrynote", DataEntity, value);
            }
            
            /// <summary>
            /// FOWNERID
            /// </summary>
            public SAL_OUTSTOCK.Item OwnerID
            {
                // The owner view is read-only. Assigning OwnerID_Id is the way to change it here.
                get => (SAL_OUTSTOCK.Item)(DynamicObject)OwnerIDProperty.GetValue(DataEntity);
            }
            public long OwnerID_Id
            {
                get => (long)OwnerID_IdProperty.GetValue(DataEntity);
                set => this.SetValue(OwnerID_IdProperty, "FOwnerID", DataEntity, value);
            }
            
            /// <summary>
            /// FOWNERTYPEID
            /// </summary>
            public string OwnerTypeID
            {
                get => (string)OwnerTypeIDProperty.GetValue(DataEntity);
                set => this.SetValue(OwnerTypeIDProperty, "FOwnerTypeID", DataEntity, value);
            }
            
            /// <summary>
            /// FPRICE
            /// </summary>
            public decimal Price
            {
                get => (decimal)PriceProperty.GetValue(DataEntity);
                // Price, SysPrice, TaxPrice and TaxNetPrice each have their own descriptor and
                // key. Setting one recalculates none of the others in this class.
                set => this.SetValue(PriceProperty, "FPrice", DataEntity, value);
            }
            
            /// <summary>
            /// FPRICECOEFFICIENT
            /// </summary>
            public decimal PriceCoefficient
            {
                get => (decimal)PriceCoefficientProperty.GetValue(DataEntity);
                // Stored as given. Nothing here applies it to Price or to any quantity.
                set => this.SetValue(PriceCoefficientProperty, "FPriceCoefficient", DataEntity, value);
            }
            
            /// <summary>
            /// FPRICEUNITID
            /// </summary>
            public SAL_OUTSTOCK.UNIT PriceUnitId
            {
                get => (SAL_OUTSTOCK.UNIT)(DynamicObject)PriceUnitIdProperty.GetValue(DataEntity);
            }
            public long PriceUnitId_Id
            {
                get => (long)PriceUnitId_IdProperty.GetValue(DataEntity);
                // Writes only the pricing-unit id. The PriceUnitId view is read separately, and
                // UnitID_Id is a separate field.
                set => this.SetValue(PriceUnitId_IdProperty, "FPriceUnitId", DataEntity, value);
            }
            
            /// <summary>
            /// FPRICEUNITQTY
            /// </summary>
            public decimal PriceUnitQty
            {
                get => (decimal)PriceUnitQtyProperty.GetValue(DataEntity);
                // Stored as given. Nothing in this class derives it from RealQty, UnitID or
                // PriceUnitId, so keeping them consistent is up to the caller.
                set => this.SetValue(PriceUnitQtyProperty, "FPriceUnitQty", DataEntity, value);
            }
            
            /// <summary>
            /// FPRODUCEDATE
            /// </summary>
            public DateTime? ProduceDate
            {
                get => (DateTime?)ProduceDateProperty.GetValue(DataEntity);
                // Nullable like ExpiryDate, so an unset production date reads as null.
                set => this.SetValue(ProduceDateProperty, "FProduceDate", DataEntity, value);
            }
            
            /// <summary>
            /// FREALQTY
            /// </summary>
            public decimal RealQty
            {
                get => (decimal)RealQtyProperty.GetValue(DataEntity);
                // Unboxes to decimal, so fractional quantities are kept as given.
                set => this.SetValue(RealQtyProperty, "FRealQty", DataEntity, value);
            }
            
            /// <summary>
            /// FRETURNQTY
            /// </summary>
            public decimal ReturnQty
            {
                get => (decimal)ReturnQtyProperty.GetValue(DataEntity);
                // Independent of RealQty in this class. Setting it does not change any other
                // quantity.
                set => this.SetValue(ReturnQtyProperty, "FReturnQty", DataEntity, value);
            }
            
            /// <summary>
            /// FTaxDetailSubEntity
            /// </summary>
            public DynamicObjectViewCollection<SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX> SAL_OUTSTOCKENTRYTAXList
            {
                get
                {
                    // Same lazy, cached wrapper as FEntity_LinkList, here with the key
                    // "FTaxDetailSubEntity". The wrapper holds the collection read on the first
                    // call.
                    _SAL_OUTSTOCKENTRYTAXList = _SAL_OUTSTOCKENTRYTAXList ?? new DynamicObjectViewCollection4Model<SAL_OUTSTOCK.SAL_OUTSTOCKENTRYTAX>(this.Model, "FTaxDetailSubEntity", (DynamicObjectCollection)SAL_OUTSTOCKENTRYTAXListProperty.GetValue(DataEntity));
                    return _SAL_OUTSTOCKENTRYTAXList;
                }
            }
            
            /// <summary>
            /// FSeq
            /// </summary>
            public int Seq
            {
                get => (int)SeqProperty.GetValue(DataEntity);
                // Unboxes to int and writes straight through the descriptor with no field key.
                // Like Lot_Text, it bypasses this.SetValue.
                set => SeqProperty.SetValue(DataEntity, value);
            }
            
            /// <summary>
            /// FSOORDERNO
            /// </summary>
            public string SoorDerno
            {
                get => (string)SoorDernoProperty.GetValue(DataEntity);
                // Keyed write under "FSoorDerno", with that exact casing.
                set => this.SetValue(SoorDernoProperty, "FSoorDerno", DataEntity, value);
            }
            
            /// <summary>
            /// FSRCBILLNO
            /// </summary>
            public string SrcBillNo
            {
                get => (string)SrcBillNoProperty.GetValue(DataEntity);
                // Stored as given. Nothing here checks it against SrcType.
                set => this.SetValue(SrcBillNoProperty, "FSrcBillNo", DataEntity, value);
            }
            
            /// <summary>
            /// FSrcType
            /// </summary>
            public string SrcType
            {
                get => (string)SrcTypeProperty.GetValue(DataEntity);
                set => this.SetValue(SrcTypeProperty, "FSrcType", DataEntity, value);
            }
            
            /// <summary>
            /// FSTOCKFLAG
            /// </summary>
            public bool StockFlag
            {
                get => (bool)StockFlagProperty.GetValue(DataEntity);
                // Unboxes to bool, so a stored null throws here as well.
                set => this.SetValue(StockFlagProperty, "FStockFlag", DataEntity, value);
            }
            
            /// <summary>
            /// FStockID
            /// </summary>
            public SAL_OUTSTOCK.BD_Stock StockID
            {
                // Same two-step cast. The stock view is read-only and changes through StockID_Id.
                get => (SAL_OUTSTOCK.BD_Stock)(DynamicObject)StockIDProperty.GetValue(DataEntity);
            }
            public long StockID_Id
            {
                get => (long)StockID_IdProperty.GetValue(DataEntity);
                set => this.SetValue(StockID_IdProperty, "FStockID", DataEntity, value);
            }
            
            /// <summary>
            /// FSTOCKLOCID
            /// </summary>
            public SAL_OUTSTOCK.BD_FLEXVALUESDETAIL StockLocID { 
                get
            {
                // The stored DynamicObject is converted to the view type exactly as in the
                // read-only reference properties.
                return (SAL_OUTSTOCK.BD_FLEXVALUESDETAIL)(DynamicObject)StockLocIDProperty.GetValue(DataEntity);
                }
            
            set
            {
                // Casting value to object makes the null test a plain reference comparison, so an
                // == operator on the view type cannot change the result. A null value clears the
                // reference by storing null; otherwise the view's wrapped DataEntity is stored,
                // not the view itself. This writes straight through the descriptor and does not
                // set StockLocID_Id.
                StockLocIDProperty.SetValue(DataEntity, (((object)value) == null?null:value.DataEntity));
            }
            }
            public long StockLocID_Id
            {
                get => (long)StockLocID_IdProperty.GetValue(DataEntity);
                // Keyed write of the location id under "FStockLocID". It is separate from the
                // object assignment in StockLocID.
                set => this.SetValue(StockLocID_IdProperty, "FStockLocID", DataEntity, value);
            }
            
            /// <summary>
            /// FStockStatusID
            /// </summary>
            public SAL_OUTSTOCK.BD_StockStatus StockStatusID
            {
                // Same two-step cast. The status view is read-only and changes through
                // StockStatusID_Id.
                get => (SAL_OUTSTOCK.BD_StockStatus)(DynamicObject)StockStatusIDProperty.GetValue(DataEntity);
            }
            public long StockStatusID_Id
            {
                get => (long)StockStatusID_IdProperty.GetValue(DataEntity);
                set => this.SetValue(StockStatusID_IdProperty, "FStockStatusID", DataEntity, value);
            }
            
            /// <summary>
            /// FSUMINVOICEDAMT
            /// </summary>
            public decimal SumInvoicedAMT
            {
                get => (decimal)SumInvoicedAMTProperty.GetValue(DataEntity);
                // Stored and returned as is. This class does no summing, so setting it replaces
                // the value.
                set => this.SetValue(SumInvoicedAMTProperty, "FSumInvoicedAMT", DataEntity, value);
            }
            
            /// <summary>
            /// FSUMINVOICEDQTY
            /// </summary>
            public decimal SumInvoicedQty
            {
                get => (decimal)SumInvoicedQtyProperty.GetValue(DataEntity);
                // Replaces the stored value; this class adds nothing to it. The same goes for the
                // other Sum fields below.
                set => this.SetValue(SumInvoicedQtyProperty, "FSumInvoicedQty", DataEntity, value);
            }
            
            /// <summary>
            /// FSUMRECEIVEDAMT
            /// </summary>
            public decimal SumReceivedAMT
            {
                get => (decimal)SumReceivedAMTProperty.GetValue(DataEntity);
                set => this.SetValue(SumReceivedAMTProperty, "FSumReceivedAMT", DataEntity, value);
            }
            
            /// <summary>
            /// FSUMRETNOTICEQTY
            /// </summary>
            public decimal SumRetNoticeQty
            {
                get => (decimal)SumRetNoticeQtyProperty.GetValue(DataEntity);
                // A plain decimal field. This class does not relate it to ReturnQty or
                // SumRetStockQty.
                set => this.SetValue(SumRetNoticeQtyProperty, "FSumRetNoticeQty", DataEntity, value);
            }
            
            /// <summary>
            /// FSUMRETSTOCKQTY
            /// </summary>
            public decimal SumRetStockQty
            {
                get => (decimal)SumRetStockQtyProperty.GetValue(DataEntity);
                set => this.SetValue(SumRetStockQtyProperty, "FSumRetStockQty", DataEntity, value);
            }
            
            /// <summary>
            /// FSYSPRICE
            /// </summary>
            public decimal SysPrice
            {
                get => (decimal)SysPriceProperty.GetValue(DataEntity);
                // Stored as given. Setting Price does not change it.
                set => this.SetValue(SysPriceProperty, "FSysPrice", DataEntity, value);
            }
            
            /// <summary>
            /// FTAXAMOUNT_LC
            /// </summary>
            public decimal TaxAmount_LC
            {
                get => (decimal)TaxAmount_LCProperty.GetValue(DataEntity);
                // Stored separately from the entry tax amount. Nothing in this class converts one
                // into the other.
                set => this.SetValue(TaxAmount_LCProperty, "FTaxAmount_LC", DataEntity, value);
            }
            
            /// <summary>
            /// FTAXCOMBINATION
            /// </summary>
            public SAL_OUTSTOCK.BD_TAXMIX TaxCombination
            {
                // Same two-step cast. The tax combination is changed only through
                // TaxCombination_Id.
                get => (SAL_OUTSTOCK.BD_TAXMIX)(DynamicObject)TaxCombinationProperty.GetValue(DataEntity);
            }
            public long TaxCombination_Id
            {
                get => (long)TaxCombination_IdProperty.GetValue(DataEntity);
                set => this.SetValue(TaxCombination_IdProperty, "FTaxCombination", DataEntity, value);
            }
            
            /// <summary>
            /// FTAXNETPRICE
            /// </summary>
            public decimal TaxNetPrice
            {
                get => (decimal)TaxNetPriceProperty.GetValue(DataEntity);
                // Stored as given. It is not recomputed from TaxPrice, Price or EntryTaxRate.
                set => this.SetValue(TaxNetPriceProperty, "FTaxNetPrice", DataEntity, value);
            }
            
            /// <summary>
            /// FTAXPRICE
            /// </summary>
            public decimal TaxPrice
            {
                get => (decimal)TaxPriceProperty.GetValue(DataEntity);
                set => this.SetValue(TaxPriceProperty, "FTaxPrice", DataEntity, value);
            }
            
            /// <summary>
            /// FUNITID
            /// </summary>
            public SAL_OUTSTOCK.UNIT UnitID
            {
                // Same two-step cast as PriceUnitId, but over its own descriptor.
                get => (SAL_OUTSTOCK.UNIT)(DynamicObject)UnitIDProperty.GetValue(DataEntity);
            }
            public long UnitID_Id
            {
                get => (long)UnitID_IdProperty.GetValue(DataEntity);
                // Keyed write of the stock unit id, independent of PriceUnitId_Id.
                set => this.SetValue(UnitID_IdProperty, "FUnitID", DataEntity, value);
            }
            
            /// <summary>
            /// FUNJOINAMOUNT
            /// </summary>
            public decimal UnJoinAmount
            {
                get => (decimal)UnJoinAmountProperty.GetValue(DataEntity);
                // Stored as given. Nothing here keeps it in step with JoinedAmount.
                set => this.SetValue(UnJoinAmountProperty, "FUnJoinAmount", DataEntity, value);
            }
            
            /// <summary>
            /// FUNJOINQTY
            /// </summary>
            public long UnJoinQty
            {
                // Unboxes to long like JoinedQty, so a boxed decimal or int throws
                // InvalidCastException.
                get => (long)UnJoinQtyProperty.GetValue(DataEntity);
                // Keyed write under "FUNJOINQTY", with that exact casing.
                set => this.SetValue(UnJoinQtyProperty, "FUNJOINQTY", DataEntity, value);
            }
            
            /// <summary>
            /// FVALIDATECONFIRMOR
            /// </summary>
            public SAL_OUTSTOCK.User ValidateConfirmor
            {
                // Same two-step cast. The confirming user changes through ValidateConfirmor_Id.
                get => (SAL_OUTSTOCK.User)(DynamicObject)ValidateConfirmorProperty.GetValue(DataEntity);
            }
            public long ValidateConfirmor_Id
            {
                get => (long)ValidateConfirmor_IdProperty.GetValue(DataEntity);
                set => this.SetValue(ValidateConfirmor_IdProperty, "FValidateConfirmor", DataEntity, value);
            }
            
            /// <summary>
            /// FVALIDATEDATE
            /// </summary>
            public DateTime? ValidateDate
            {
                // Nullable, so an unset date reads as null.
                get => (DateTime?)ValidateDateProperty.GetValue(DataEntity);
                set => this.SetValue(ValidateDateProperty, "FValidateDate", DataEntity, value);
            }
            
            /// <summary>
            /// FVALIDATESTATUS
            /// </summary>
            public string ValidateStatus
            {
                get => (string)ValidateStatusProperty.GetValue(DataEntity);
                // Stored as given. Nothing here sets ValidateDate or ValidateConfirmor_Id when it
                // changes.
                set => this.SetValue(ValidateStatusProperty, "FValidateStatus", DataEntity, value);
            }
        }
    }
}
