/*
 * Builds the ORM property metadata for the SAL_OUTSTOCKENTRY row type nested in SAL_OUTSTOCK. A
 * static constructor registers each entry property on SAL_OUTSTOCKENTRYType and stores the
 * descriptor each call returns in a static field named after the property plus "Property". Scalar
 * values are registered as simple properties with a column alias, and many also get a table group.
 * References to other records are registered twice: once as a complex object marked
 * DbIgnoreAttribute, and once as a long "_Id" key that carries the column alias. Three child row
 * sets are registered as collections.
 */
using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    #pragma warning disable 1591

    public partial class SAL_OUTSTOCK : IdView
    {
        public partial class SAL_OUTSTOCKENTRY : IdView
        {
            #region Constructor
            /// <summary>
            /// The runtime runs this static constructor once, before the first instance of
            /// SAL_OUTSTOCKENTRY is created or any of its static members is used, so every
            /// descriptor field is assigned before instance code can read it. If any Register call
            /// here throws, the type is left unusable and each later access raises
            /// TypeInitializationException.
            /// </summary>
            static SAL_OUTSTOCKENTRY()
            {
                // Amounts and prices carry TableGroup F. For example, AllAmount is a decimal
                // stored under alias FALLAMOUNT in group F, and its _LC twin on the next line uses
                // the same group, with the suffix added to both the name and the alias.
                AllAmountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AllAmount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FALLAMOUNT",TableGroup = @"F"});
                AllAmount_LCProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FALLAMOUNT_LC",TableGroup = @"F"});
                // Each registration only declares storage: a name, a CLR type and a column alias.
                // Nothing in this constructor computes Amount, AllAmount or any other value from
                // another field.
                AmountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Amount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FAMOUNT",TableGroup = @"F"});
                Amount_LCProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Amount_LC", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FAMOUNT_LC",TableGroup = @"F"});
                // Reference pattern: the complex ArrivalConfirmor property holds an object of
                // UserType and has no alias, while ArrivalConfirmor_Id on the next line is the
                // long key mapped to FARRIVALCONFIRMOR. Changing the stored column of a reference
                // means editing the _Id line, not the complex one.
                ArrivalConfirmorProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("ArrivalConfirmor", UserType, false, new DbIgnoreAttribute());
                ArrivalConfirmor_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalConfirmor_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FARRIVALCONFIRMOR"});
                // Dates are registered as DateTime?, so an unset value can be null rather than a
                // default date. ExpiryDate, ProduceDate and ValidateDate follow the same rule.
                ArrivalDateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalDate", typeof(DateTime?), null, false, new SimplePropertyAttribute(){Alias = @"FARRIVALDATE"});
                ArrivalStatusProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ArrivalStatus", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FARRIVALSTATUS"});
                AuxPropIdProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("AuxPropId", BD_FLEXSITEMDETAILVType, false, new DbIgnoreAttribute());
                AuxPropId_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxPropId_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FAUXPROPID"});
                // AuxUnitID, BaseUnitID, UnitID and PriceUnitId all reference UNITType. Only
                // PriceUnitId_Id is placed in table group F; the other three unit keys have no
                // TableGroup.
                AuxUnitIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("AuxUnitID", UNITType, false, new DbIgnoreAttribute());
                AuxUnitID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FAUXUNITID"});
                AuxUnitQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("AuxUnitQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FAUXUNITQTY"});
                // Table group R is used for BaseInvoicedQty and for the other invoiced, return,
                // return-notice, join and source-bill values registered below. Each of them
                // carries TableGroup R.
                BaseInvoicedQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASEINVOICEDQTY",TableGroup = @"R"});
                // BaseMustQty, BaseUnitQty, MustQty, RealQty and AuxUnitQty are decimals with no
                // TableGroup, unlike the quantities registered in group R.
                BaseMustQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseMustQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASEMUSTQTY"});
                BaseReturnQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseReturnQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASERETURNQTY",TableGroup = @"R"});
                BaseSumInvoicedQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASESUMINVOICEDQTY",TableGroup = @"R"});
                BaseSumRetNoticeQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumRetNoticeQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASESUMRETNOTICEQTY",TableGroup = @"R"});
                BaseSumRetstockQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseSumRetstockQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASESUMRETSTOCKQTY",TableGroup = @"R"});
                BaseUnitIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("BaseUnitID", UNITType, false, new DbIgnoreAttribute());
                BaseUnitID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseUnitID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FBASEUNITID"});
                BaseUnitQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BaseUnitQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBASEUNITQTY"});
                BefDisAllAmtProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BefDisAllAmt", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBEFDISALLAMT",TableGroup = @"F"});
                BefDisAmtProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BefDisAmt", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FBEFDISAMT",TableGroup = @"F"});
                BomIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("BomID", ENG_BOMType, false, new DbIgnoreAttribute());
                BomID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("BomID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FBOMID"});
                CostAmountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostAmount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FCOSTAMOUNT",TableGroup = @"F"});
                CostAmount_LCProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FCOSTAMOUNT_LC",TableGroup = @"F"});
                CostPriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CostPrice", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FCOSTPRICE",TableGroup = @"F"});
                // CustMatID and MaterialID are separate references to SAL_CUSTMATERIALType and
                // MATERIALType. Each has its own long key column, FCUSTMATID and FMATERIALID.
                CustMatIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("CustMatID", SAL_CUSTMATERIALType, false, new DbIgnoreAttribute());
                CustMatID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("CustMatID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FCUSTMATID"});
                DiscountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FDISCOUNT",TableGroup = @"F"});
                // A collection registration takes only a name, an item type and null. The
                // registered name is Discount_Detail while the field is
                // Discount_DetailListProperty, so any lookup by name uses the string without
                // "List".
                Discount_DetailListProperty = SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("Discount_Detail", FDiscount_DetailType, null);
                DiscountRateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FDISCOUNTRATE",TableGroup = @"F"});
                EntryTaxRateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("EntryTaxRate", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FENTRYTAXRATE",TableGroup = @"F"});
                ExpiryDateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ExpiryDate", typeof(DateTime?), null, false, new SimplePropertyAttribute(){Alias = @"FEXPIRYDATE"});
                // FEntity_Link keeps its F prefix in the registered name, unlike the other two
                // collections, Discount_Detail and SAL_OUTSTOCKENTRYTAX.
                FEntity_LinkListProperty = SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("FEntity_Link", FEntity_LinkType, null);
                // FIsFree, FullyJoined and StockFlag are the only Boolean properties in this
                // constructor, and each one sets DbType to StringFixedLength in its
                // SimplePropertyAttribute.
                FIsFreeProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FIsFree", typeof(Boolean), null, false, new SimplePropertyAttribute(){Alias = @"FISFREE",DbType=System.Data.DbType.StringFixedLength,TableGroup = @"F"});
                // FTAXAMOUNT is the one property whose registered name equals its alias exactly, F
                // prefix and upper case included. The local-currency variant TaxAmount_LC,
                // registered further down, drops the F in its name.
                FTAXAMOUNTProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FTAXAMOUNT", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FTAXAMOUNT",TableGroup = @"F"});
                FullyJoinedProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("FullyJoined", typeof(Boolean), null, false, new SimplePropertyAttribute(){Alias = @"FFULLYJOINED",DbType=System.Data.DbType.StringFixedLength,TableGroup = @"R"});
                InvoicedQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("InvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FINVOICEDQTY",TableGroup = @"R"});
                JoinedAmountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinedAmount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FJOINEDAMOUNT",TableGroup = @"R"});
                JoinedQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinedQty", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FJOINEDQTY",TableGroup = @"R"});
                JoinStatusProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("JoinStatus", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FJOINSTATUS",TableGroup = @"R"});
                // KeeperID and OwnerID both reference ItemType. Each is paired with a separate
                // string property, KeeperTypeID and OwnerTypeID, registered as an independent
                // simple column next to its key.
                KeeperIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("KeeperID", ItemType, false, new DbIgnoreAttribute());
                KeeperID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("KeeperID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FKEEPERID"});
                KeeperTypeIDProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("KeeperTypeID", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FKEEPERTYPEID"});
                LimitDownPriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("LimitDownPrice", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FLIMITDOWNPRICE",TableGroup = @"F"});
                // Lot is the only reference with three registrations: the complex Lot, the long
                // key Lot_Id under FLOT, and Lot_Text, a String under alias FLOT_Text.
                LotProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("Lot", BD_LOTMASTERType, false, new DbIgnoreAttribute());
                Lot_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Lot_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FLOT"});
                Lot_TextProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Lot_Text", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FLOT_Text"});
                MaterialIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("MaterialID", MATERIALType, false, new DbIgnoreAttribute());
                MaterialID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("MaterialID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FMATERIALID"});
                MustQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("MustQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FMUSTQTY"});
                NoteProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Note", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FNOTE"});
                OwnerIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("OwnerID", ItemType, false, new DbIgnoreAttribute());
                OwnerID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("OwnerID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FOWNERID"});
                OwnerTypeIDProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("OwnerTypeID", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FOWNERTYPEID"});
                PriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Price", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FPRICE",TableGroup = @"F"});
                PriceCoefficientProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FPRICECOEFFICIENT",TableGroup = @"F"});
                PriceUnitIdProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("PriceUnitId", UNITType, false, new DbIgnoreAttribute());
                PriceUnitId_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceUnitId_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FPRICEUNITID",TableGroup = @"F"});
                PriceUnitQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FPRICEUNITQTY",TableGroup = @"F"});
                ProduceDateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ProduceDate", typeof(DateTime?), null, false, new SimplePropertyAttribute(){Alias = @"FPRODUCEDATE"});
                RealQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("RealQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FREALQTY"});
                ReturnQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ReturnQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FRETURNQTY",TableGroup = @"R"});
                // The third collection is registered under SAL_OUTSTOCKENTRYTAX with item type
                // SAL_OUTSTOCKENTRYTAXType. Like the other two, it passes null as its last
                // argument and has no SimplePropertyAttribute.
                SAL_OUTSTOCKENTRYTAXListProperty = SAL_OUTSTOCKENTRYType.RegisterCollectionProperty("SAL_OUTSTOCKENTRYTAX", SAL_OUTSTOCKENTRYTAXType, null);
                // Seq is the only Int32 property. Its alias is written FSeq in mixed case, as is
                // FLOT_Text; every other alias in this constructor is upper case.
                SeqProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("Seq", typeof(Int32), null, false, new SimplePropertyAttribute(){Alias = @"FSeq"});
                // SoorDerno maps to FSOORDERNO and sits in group R beside SrcBillNo and SrcType,
                // which are also String properties.
                SoorDernoProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SoorDerno", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FSOORDERNO",TableGroup = @"R"});
                SrcBillNoProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SrcBillNo", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FSRCBILLNO",TableGroup = @"R"});
                SrcTypeProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SrcType", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FSRCTYPE",TableGroup = @"R"});
                StockFlagProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockFlag", typeof(Boolean), null, false, new SimplePropertyAttribute(){Alias = @"FSTOCKFLAG",DbType=System.Data.DbType.StringFixedLength});
                // StockID, StockLocID and StockStatusID form three reference pairs. StockLocID
                // uses BD_FLEXVALUESDETAILType while AuxPropId uses BD_FLEXSITEMDETAILVType, two
                // distinct type objects with similar names.
                StockIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockID", BD_StockType, false, new DbIgnoreAttribute());
                StockID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FSTOCKID"});
                StockLocIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockLocID", BD_FLEXVALUESDETAILType, false, new DbIgnoreAttribute());
                StockLocID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockLocID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FSTOCKLOCID"});
                StockStatusIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("StockStatusID", BD_StockStatusType, false, new DbIgnoreAttribute());
                StockStatusID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("StockStatusID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FSTOCKSTATUSID"});
                SumInvoicedAMTProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedAMT", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSUMINVOICEDAMT",TableGroup = @"R"});
                SumInvoicedQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSUMINVOICEDQTY",TableGroup = @"R"});
                SumReceivedAMTProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumReceivedAMT", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSUMRECIEVEDAMT",TableGroup = @"R"});
                SumRetNoticeQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumRetNoticeQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSUMRETNOTICEQTY",TableGroup = @"R"});
                SumRetStockQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SumRetStockQty", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSUMRETSTOCKQTY",TableGroup = @"R"});
                SysPriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("SysPrice", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FSYSPRICE",TableGroup = @"F"});
                TaxAmount_LCProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FTAXAMOUNT_LC",TableGroup = @"F"});
                // TaxCombination_Id and PriceUnitId_Id are the only two _Id keys given a
                // TableGroup, both F. Every other _Id key in this constructor has none.
                TaxCombinationProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("TaxCombination", BD_TAXMIXType, false, new DbIgnoreAttribute());
                TaxCombination_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxCombination_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FTAXCOMBINATION",TableGroup = @"F"});
                TaxNetPriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FTAXNETPRICE",TableGroup = @"F"});
                TaxPriceProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("TaxPrice", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FTAXPRICE",TableGroup = @"F"});
                UnitIDProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("UnitID", UNITType, false, new DbIgnoreAttribute());
                UnitID_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnitID_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FUNITID"});
                UnJoinAmountProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnJoinAmount", typeof(decimal), null, false, new SimplePropertyAttribute(){Alias = @"FUNJOINAMOUNT",TableGroup = @"R"});
                UnJoinQtyProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("UnJoinQty", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FUNJOINQTY",TableGroup = @"R"});
                // ValidateConfirmor, ValidateDate and ValidateStatus use the same types as the
                // ArrivalConfirmor, ArrivalDate and ArrivalStatus trio: a UserType reference with
                // its long key, a DateTime? and a String.
                ValidateConfirmorProperty = SAL_OUTSTOCKENTRYType.RegisterComplexProperty("ValidateConfirmor", UserType, false, new DbIgnoreAttribute());
                ValidateConfirmor_IdProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateConfirmor_Id", typeof(long), null, false, new SimplePropertyAttribute(){Alias = @"FVALIDATECONFIRMOR"});
                ValidateDateProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateDate", typeof(DateTime?), null, false, new SimplePropertyAttribute(){Alias = @"FVALIDATEDATE"});
                // This is the last registration. A property added to this constructor also needs a
                // matching static descriptor field to assign, and a new reference needs both the
                // complex line and its _Id line in the pattern used above.
                ValidateStatusProperty = SAL_OUTSTOCKENTRYType.RegisterSimpleProperty("ValidateStatus", typeof(String), null, false, new SimplePropertyAttribute(){Alias = @"FVALIDATESTATUS"});
            }
            #endregion
        }
    }
}
