/*
 * Registers the stored shape of a sales return notice entry row. A static constructor adds each
 * field to the entry type object held on the outer SAL_RETURNNOTICE class. It keeps each returned
 * handle in a static field named after the property with Property appended. Simple properties
 * carry a SimplePropertyAttribute whose Alias names the database column. Each reference is
 * registered twice: once as a complex object marked DbIgnore, and once as an id property that
 * holds the column. Three collection properties attach child row types, and all of this runs at
 * most once per application domain.
 */
using System;
using System.Data;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    /// <summary>
    /// SAL_RETURNNOTICE
    /// </summary>
    public partial class SAL_RETURNNOTICE : IdView
    {
        public partial class SAL_RETURNNOTICEENTRY : IdView
        {
            /// <summary>
            /// Runs before the first instance of the entry class is created or any of its static
            /// members is read, so every handle below is set before a row touches it. Each call
            /// reads a type object from the outer class. Reading those static members first runs
            /// the outer class's own static initialization, so they come from there.
            /// </summary>
            static SAL_RETURNNOTICEENTRY()
            {
                // The arguments are the property name, its CLR type, null, false and an attribute
                // array. Alias maps the property to its column, here FALLAMOUNT. TableGroup F is
                // set on the amount, price, discount, tax and IsFree fields, and on
                // PriceUnitId_Id, PriceUnitQty and TaxCombination_Id. It is not set on plain
                // quantities, dates, texts or the other ids.
                AllAmountProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("AllAmount", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FALLAMOUNT", TableGroup = "F" } });
                // Each _LC property sits beside its plain amount under its own column; for example
                // FALLAMOUNT_LC pairs with FALLAMOUNT, and both are decimal and tagged F.
                AllAmount_LCProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FALLAMOUNT_LC", TableGroup = "F" } });
                AmountProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Amount", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FAMOUNT", TableGroup = "F" } });
                Amount_LCProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Amount_LC", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FAMOUNT_LC", TableGroup = "F" } });
                // The name AseUnitId is kept as registered. The complex property, typed by
                // UNITType, is marked DbIgnore, so it gets no column; AseUnitId_Id below carries
                // FBASEUNITID. Every complex property in this constructor follows the same
                // pattern: a DbIgnore object plus an _Id scalar holding the key.
                AseUnitIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("AseUnitId", SAL_RETURNNOTICE.UNITType, false,
                    new object[] { new DbIgnoreAttribute() });
                AseUnitId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("AseUnitId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBASEUNITID" } });
                AuxpropIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("AuxpropId", SAL_RETURNNOTICE.BD_FLEXSITEMDETAILVType, false,
                    new object[] { new DbIgnoreAttribute() });
                AuxpropId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("AuxpropId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FAUXPROPID" } });
                BaseJoinretQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BaseJoinretQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBASEJOINRETQTY" } });
                // BaseReturnQty maps to FBASESUMRETNOTICEQTY, and ReturnQty maps to FSUMRETQTY, so
                // property names and column names differ here. Go by Alias when tracing a column
                // back to its property.
                BaseReturnQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BaseReturnQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBASESUMRETNOTICEQTY" } });
                BaseUnitQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BaseUnitQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBASEUNITQTY" } });
                // BefDisAllAmt and BefDisAmt are separate decimal columns beside the discount
                // fields. This constructor only declares them; nothing here derives one value from
                // another.
                BefDisAllAmtProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BefDisAllAmt", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBEFDISALLAMT", TableGroup = "F" } });
                BefDisAmtProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BefDisAmt", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBEFDISAMT", TableGroup = "F" } });
                BOMIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("BOMId", SAL_RETURNNOTICE.ENG_BOMType, false,
                    new object[] { new DbIgnoreAttribute() });
                BOMId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("BOMId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FBOMID" } });
                // Deliverydate, ExpiryDate and ProduceDate are typed DateTime?, so a row can hold
                // no date at all; none of the three carry TableGroup F.
                DeliverydateProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Deliverydate", typeof(DateTime?), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FDELIVERYDATE" } });
                DescriptionProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Description", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FDESCRIPTION" } });
                DiscountProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Discount", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNT", TableGroup = "F" } });
                // Registers a child collection typed by FDiscount_DetailType under the name
                // Discount_Detail, while the handle goes into Discount_DetailListProperty. A
                // lookup by name must use the registered name without the List suffix. Collections
                // receive an empty attribute array, so they carry no Alias.
                Discount_DetailListProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterCollectionProperty("Discount_Detail", SAL_RETURNNOTICE.FDiscount_DetailType, (Type)null, new object[0]);
                DiscountRateProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FDISCOUNTRATE", TableGroup = "F" } });
                EntryTaxRateProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("EntryTaxRate", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FENTRYTAXRATE", TableGroup = "F" } });
                ExpiryDateProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("ExpiryDate", typeof(DateTime?), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FEXPIRYDATE" } });
                // FEntity_Link is the second child collection, typed by FEntity_LinkType, named
                // and stored the same way as Discount_Detail.
                FEntity_LinkListProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterCollectionProperty("FEntity_Link", SAL_RETURNNOTICE.FEntity_LinkType, (Type)null, new object[0]);
                FUnitIDProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("FUnitID", SAL_RETURNNOTICE.UNITType, false,
                    new object[] { new DbIgnoreAttribute() });
                FUnitID_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("FUnitID_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FUNITID" } });
                // IsFree is a bool, yet its column is declared DbType.StringFixedLength, so the
                // flag is stored in a fixed-length string column rather than a numeric one.
                IsFreeProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("IsFree", typeof(bool), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FISFREE", DbType = DbType.StringFixedLength, TableGroup = "F" } });
                JoinRetQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("JoinRetQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FJOINRETQTY" } });
                LimitDownPriceProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("LimitDownPrice", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FLIMITDOWNPRICE", TableGroup = "F" } });
                LotProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("Lot", SAL_RETURNNOTICE.BD_LOTMASTERType, false,
                    new object[] { new DbIgnoreAttribute() });
                Lot_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Lot_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FLOT" } });
                // Lot is the only reference here with a third, string property: Lot_Text, mapped
                // to FLOT_Text beside the FLOT id.
                Lot_TextProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Lot_Text", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FLOT_Text" } });
                MapIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("MapId", SAL_RETURNNOTICE.SAL_CUSTMATERIALType, false,
                    new object[] { new DbIgnoreAttribute() });
                MapId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("MapId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FMAPID" } });
                MaterialIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("MaterialId", SAL_RETURNNOTICE.MATERIALType, false,
                    new object[] { new DbIgnoreAttribute() });
                MaterialId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("MaterialId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FMATERIALID" } });
                OrderNoProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("OrderNo", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FORDERNO" } });
                // Price, TaxPrice, TaxNetPrice, SysPrice and LimitDownPrice are independent
                // decimal properties. This constructor relates none of them, so any arithmetic
                // between prices happens elsewhere.
                PriceProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Price", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FPRICE", TableGroup = "F" } });
                PriceCoefficientProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FPRICECOEFFICIENT", TableGroup = "F" } });
                PriceUnitIdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("PriceUnitId", SAL_RETURNNOTICE.UNITType, false,
                    new object[] { new DbIgnoreAttribute() });
                // PriceUnitId_Id is the only unit id tagged F; AseUnitId_Id and FUnitID_Id are
                // registered without a TableGroup.
                PriceUnitId_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("PriceUnitId_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FPRICEUNITID", TableGroup = "F" } });
                PriceUnitQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FPRICEUNITQTY", TableGroup = "F" } });
                ProduceDateProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("ProduceDate", typeof(DateTime?), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FPRODUCEDATE" } });
                QtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Qty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FQTY" } });
                ReturnQtyProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("ReturnQty", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FSUMRETQTY" } });
                RmTypeProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("RmType", SAL_RETURNNOTICE.ASSISTANTDATAENTRYType, false,
                    new object[] { new DbIgnoreAttribute() });
                // RmType_Id is registered as string, while every other _Id property here is long.
                // Code reading this key must not treat it as a number. Its complex counterpart is
                // typed by ASSISTANTDATAENTRYType.
                RmType_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("RmType_Id", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FRMTYPE" } });
                // The third child collection is typed by SAL_RETURNNOTICEENTRYTAXType. As with the
                // other two, the field name is the registered name plus ListProperty.
                SAL_RETURNNOTICEENTRYTAXListProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterCollectionProperty("SAL_RETURNNOTICEENTRYTAX", SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYTAXType, (Type)null, new object[0]);
                // Seq is the only int property in the entry, stored in FSEQ.
                SeqProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("Seq", typeof(int), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FSEQ" } });
                SrcBillNoProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("SrcBillNo", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FSRCBILLNO" } });
                SrcTypeProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("SrcType", typeof(string), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FSRCTYPE" } });
                SysPriceProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("SysPrice", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FSYSPRICE", TableGroup = "F" } });
                TaxAmountProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FTAXAMOUNT", TableGroup = "F" } });
                TaxAmount_LCProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FTAXAMOUNT_LC", TableGroup = "F" } });
                TaxCombinationProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterComplexProperty("TaxCombination", SAL_RETURNNOTICE.BD_TAXMIXType, false,
                    new object[] { new DbIgnoreAttribute() });
                // TaxCombination_Id is tagged F like the tax amounts, whereas its complex
                // counterpart typed by BD_TAXMIXType is DbIgnore.
                TaxCombination_IdProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("TaxCombination_Id", typeof(long), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FTAXCOMBINATION", TableGroup = "F" } });
                TaxNetPriceProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FTAXNETPRICE", TableGroup = "F" } });
                // This is the last registration. A new entry field follows the same pattern:
                // register it in this constructor and keep the handle in a static field named
                // after the property plus Property.
                TaxPriceProperty = SAL_RETURNNOTICE.SAL_RETURNNOTICEENTRYType.RegisterSimpleProperty("TaxPrice", typeof(decimal), null, false,
                    new object[] { new SimplePropertyAttribute() { Alias = "FTAXPRICE", TableGroup = "F" } });
            }
        }
    }
}
