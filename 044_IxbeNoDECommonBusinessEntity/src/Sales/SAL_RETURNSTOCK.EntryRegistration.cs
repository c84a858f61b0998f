/*
 * Builds the runtime schema for one return-stock entry row: a static constructor registers each
 * entry field on the SAL_RETURNSTOCKENTRYType descriptor and stores each returned property handle
 * in a static member. Scalar fields become simple properties mapped to database columns through an
 * Alias. References to other records become complex properties that carry DbIgnoreAttribute, each
 * paired with a simple _Id property that holds the stored key. Child tables are registered as
 * collection properties. Because a static constructor runs before the class's statics are first
 * used, every handle is set before code in this class reads it.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;
using System.Data;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
	public partial class SAL_RETURNSTOCK : IdView
	{
		public partial class SAL_RETURNSTOCKENTRY : IdView
		{
			/// <summary>
			/// C# runs this once, before the first static member access or instance creation of
			/// SAL_RETURNSTOCKENTRY, so each handle is assigned exactly once. It reads
			/// SAL_RETURNSTOCKENTRYType and the referenced descriptors such as UNITType and
			/// MATERIALType, so those must already be set when it runs. A null descriptor throws
			/// here, and an exception from a type initializer leaves the class unusable for the
			/// rest of the process.
			/// </summary>
			static SAL_RETURNSTOCKENTRY()
			{
				// The Alias is the column the property maps to, so AllAmount reads and writes
				// FALLAMOUNT. Most price, amount, tax and discount fields here carry TableGroup
				// "F". Quantities such as AuxUnitQty carry no TableGroup.
				AllAmountProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("AllAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FALLAMOUNT", TableGroup = "F" });
				AllAmount_LCProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FALLAMOUNT_LC", TableGroup = "F" });
				AmountProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Amount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FAMOUNT", TableGroup = "F" });
				Amount_LCProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Amount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FAMOUNT_LC", TableGroup = "F" });
				// Each reference uses two registrations. The complex property holds the loaded
				// related object and carries DbIgnoreAttribute, so it has no column of its own.
				// The _Id property on the next line holds the key in FAUXPROPID. Only the _Id half
				// has a column mapping here, so a changed reference key is stored through that
				// property.
				AuxpropIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("AuxpropId", BD_FLEXSITEMDETAILVType, false, new DbIgnoreAttribute());
				AuxpropId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("AuxpropId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FAUXPROPID" });
				AuxUnitIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("AuxUnitId", UNITType, false, new DbIgnoreAttribute());
				AuxUnitId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("AuxUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FAUXUNITID" });
				AuxUnitQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("AuxUnitQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FAUXUNITQTY" });
				// Invoiced and summed figures carry TableGroup "R" instead. These are InvoicedQty,
				// BaseInvoicedQty, the SumInvoiced and SumRecieved values, and SrcBillNo. The "R"
				// group sets them apart from the "F" group of price and amount fields.
				BaseInvoicedQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BaseInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBASEINVOICEDQTY", TableGroup = "R" });
				BaseSumInvoicedQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BaseSumInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBASESUMINVOICEDQTY", TableGroup = "R" });
				BaseunitIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("BaseunitId", UNITType, false, new DbIgnoreAttribute());
				BaseunitId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BaseunitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FBASEUNITID" });
				BaseunitQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BaseunitQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBASEUNITQTY" });
				BefDisAllAmtProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BefDisAllAmt", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBEFDISALLAMT", TableGroup = "F" });
				BefDisAmtProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BefDisAmt", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FBEFDISAMT", TableGroup = "F" });
				BOMIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("BOMId", ENG_BOMType, false, new DbIgnoreAttribute());
				BOMId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("BOMId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FBOMID" });
				CostAmount_LCProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("CostAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FCOSTAMOUNT_LC", TableGroup = "F" });
				CostPriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("CostPrice", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FCOSTPRICE", TableGroup = "F" });
				// The date fields are registered as Nullable<DateTime>, so an entry can hold no
				// date at all. Code that reads DeliveryDate, ExpiryDate or ProduceDate must handle
				// null rather than assume a default date.
				DeliveryDateProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("DeliveryDate", typeof(Nullable<DateTime>), null, false, new SimplePropertyAttribute { Alias = "FDELIVERYDATE" });
				DiscountProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Discount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNT", TableGroup = "F" });
				// Collection properties register lists of child rows under the entry; this one
				// holds the Discount_Detail rows described by FDiscount_DetailType. The handle
				// name ends in ListProperty, but the registered name is "Discount_Detail", and
				// lookups by name must use that string.
				Discount_DetailListProperty = SAL_RETURNSTOCKENTRYType.RegisterCollectionProperty("Discount_Detail", FDiscount_DetailType);
				DiscountRateProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("DiscountRate", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FDISCOUNTRATE", TableGroup = "F" });
				EntryTaxRateProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("EntryTaxRate", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FENTRYTAXRATE", TableGroup = "F" });
				ExpiryDateProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("ExpiryDate", typeof(Nullable<DateTime>), null, false, new SimplePropertyAttribute { Alias = "FEXPIRYDATE" });
				FCostAmountProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("FCostAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FCOSTAMOUNT", TableGroup = "F" });
				// FEntity_Link rows of FEntity_LinkType form a second child collection on the same
				// entry. Like the other collections, it is registered with only a name and a type
				// descriptor and no column attributes.
				FEntity_LinkListProperty = SAL_RETURNSTOCKENTRYType.RegisterCollectionProperty("FEntity_Link", FEntity_LinkType);
				InvoicedQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("InvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FINVOICEDQTY", TableGroup = "R" });
				// IsFree is a bool in memory but is stored with DbType.StringFixedLength, so its
				// column is a fixed-length string and the mapping converts between the two forms.
				IsFreeProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("IsFree", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISFREE", DbType = DbType.StringFixedLength, TableGroup = "F" });
				KeeperIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("KeeperId", ItemType, false, new DbIgnoreAttribute());
				KeeperId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("KeeperId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FKEEPERID" });
				// KeeperTypeId and OwnerTypeId are plain strings in their own columns. Each sits
				// beside a reference (KeeperId or OwnerId), and both of those references point to
				// ItemType.
				KeeperTypeIdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("KeeperTypeId", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FKEEPERTYPEID" });
				LimitDownPriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("LimitDownPrice", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FLIMITDOWNPRICE", TableGroup = "F" });
				LotProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("Lot", BD_LOTMASTERType, false, new DbIgnoreAttribute());
				// The lot is held twice: as a numeric key in FLOT and, on the next line, as text
				// in FLOT_Text. These are separate properties, and nothing in this constructor
				// keeps them in step.
				Lot_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Lot_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FLOT" });
				Lot_TextProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Lot_Text", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FLOT_Text" });
				MapIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("MapId", SAL_CUSTMATERIALType, false, new DbIgnoreAttribute());
				MapId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("MapId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FMAPID" });
				MaterialIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("MaterialId", MATERIALType, false, new DbIgnoreAttribute());
				MaterialId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("MaterialId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FMATERIALID" });
				// Mustqty, RealQty, BaseunitQty and AuxUnitQty are quantities registered with no
				// TableGroup. PriceUnitQty, by contrast, is placed in group "F" with the price
				// fields.
				MustqtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Mustqty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FMUSTQTY" });
				NoteProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Note", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FNOTE" });
				OrderNoProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("OrderNo", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FORDERNO" });
				OwnerIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("OwnerId", ItemType, false, new DbIgnoreAttribute());
				OwnerId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("OwnerId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FOWNERID" });
				OwnerTypeIdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("OwnerTypeId", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FOWNERTYPEID" });
				PriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Price", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FPRICE", TableGroup = "F" });
				PriceCoefficientProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FPRICECOEFFICIENT", TableGroup = "F" });
				PriceUnitIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("PriceUnitId", UNITType, false, new DbIgnoreAttribute());
				// Most reference keys have no TableGroup, but PriceUnitId_Id and TaxCombination_Id
				// carry group "F". This places them with the price and tax amounts rather than
				// with the other keys.
				PriceUnitId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("PriceUnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FPRICEUNITID", TableGroup = "F" });
				PriceUnitQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FPRICEUNITQTY", TableGroup = "F" });
				ProduceDateProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("ProduceDate", typeof(Nullable<DateTime>), null, false, new SimplePropertyAttribute { Alias = "FPRODUCEDATE" });
				RealQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("RealQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FREALQTY" });
				ReturnTypeProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("ReturnType", ASSISTANTDATAENTRYType, false, new DbIgnoreAttribute());
				// ReturnType_Id is registered as string, while every other _Id key in this
				// constructor is Int64. Code that reads or compares this key must treat it as
				// text.
				ReturnType_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("ReturnType_Id", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FRETURNTYPE" });
				// The tax child rows form the third collection, registered under the name
				// SAL_RETURNSTOCKENTRYTAX with the SAL_RETURNSTOCKENTRYTAXType descriptor.
				SAL_RETURNSTOCKENTRYTAXListProperty = SAL_RETURNSTOCKENTRYType.RegisterCollectionProperty("SAL_RETURNSTOCKENTRYTAX", SAL_RETURNSTOCKENTRYTAXType);
				// Seq is the only Int32 field in the entry and maps to FSEQ.
				SeqProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("Seq", typeof(Int32), null, false, new SimplePropertyAttribute { Alias = "FSEQ" });
				SrcBillNoProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SrcBillNo", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FSRCBILLNO", TableGroup = "R" });
				// SrcBillTypeID maps to FSRCBILLTYPE, so its property name and column name differ
				// by more than case. It has no TableGroup, unlike SrcBillNo on the line above,
				// which is in group "R".
				SrcBillTypeIDProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SrcBillTypeID", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FSRCBILLTYPE" });
				// STOCKFLAG is another bool stored as a fixed-length string, the same way as
				// IsFree. Its all-caps registered name is the exact string that lookups by name
				// must use.
				STOCKFLAGProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("STOCKFLAG", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FSTOCKFLAG", DbType = DbType.StringFixedLength });
				StockIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("StockId", BD_StockType, false, new DbIgnoreAttribute());
				StockId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("StockId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FSTOCKID" });
				StocklocIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("StocklocId", BD_FLEXVALUESDETAILType, false, new DbIgnoreAttribute());
				StocklocId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("StocklocId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FSTOCKLOCID" });
				StockstatusIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("StockstatusId", BD_StockStatusType, false, new DbIgnoreAttribute());
				StockstatusId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("StockstatusId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FSTOCKSTATUSID" });
				SumInvoicedAmtProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedAmt", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FSUMINVOICEDAMT", TableGroup = "R" });
				SumInvoicedQtyProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SumInvoicedQty", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FSUMINVOICEDQTY", TableGroup = "R" });
				// The spelling "Recieved" appears both in the property name and in its alias
				// FSUMRECIEVEDAMT. Lookups by name or by column must match it exactly.
				SumRecievedAmtProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SumRecievedAmt", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FSUMRECIEVEDAMT", TableGroup = "R" });
				SysPriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("SysPrice", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FSYSPRICE", TableGroup = "F" });
				TaxAmountProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("TaxAmount", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXAMOUNT", TableGroup = "F" });
				TaxAmount_LCProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXAMOUNT_LC", TableGroup = "F" });
				// TaxCombination follows the same pair pattern as the other references: an object
				// property of BD_TAXMIXType with no column, plus a key column on the next line.
				TaxCombinationProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("TaxCombination", BD_TAXMIXType, false, new DbIgnoreAttribute());
				TaxCombination_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("TaxCombination_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FTAXCOMBINATION", TableGroup = "F" });
				TaxNetPriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXNETPRICE", TableGroup = "F" });
				TaxPriceProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("TaxPrice", typeof(decimal), null, false, new SimplePropertyAttribute { Alias = "FTAXPRICE", TableGroup = "F" });
				// UnitId is the last of four references to UNITType, after AuxUnitId, BaseunitId
				// and PriceUnitId. Each of the four has its own key column, so the units on one
				// entry can differ from each other.
				UnitIdProperty = SAL_RETURNSTOCKENTRYType.RegisterComplexProperty("UnitId", UNITType, false, new DbIgnoreAttribute());
				UnitId_IdProperty = SAL_RETURNSTOCKENTRYType.RegisterSimpleProperty("UnitId_Id", typeof(Int64), null, false, new SimplePropertyAttribute { Alias = "FUNITID" });
			}
		}
	}
}
