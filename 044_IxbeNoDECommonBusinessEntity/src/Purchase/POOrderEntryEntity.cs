/*
 * Declares the row-level properties of a purchase order entry on the dynamic type that POOrder
 * exposes as POOrderEntryType, using the Kingdee BOS ORM. The static constructor runs once, before
 * POOrderEntry is first used, and stores each returned property descriptor in a static field.
 * Simple properties get a SimplePropertyAttribute built by CreateColumn, which carries the column
 * alias and, when given, a table group and a fixed-length string type. Reference properties are
 * marked with DbIgnoreAttribute and are paired with a separate long "_Id" simple property that
 * carries the column. The three collection properties get no attributes, and the helpers keep no
 * state of their own.
 */
using global::System;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
	public partial class POOrder: Kingdee.BOS.Core.Util.IdView
	{
	    public partial class POOrderEntry: Kingdee.BOS.Core.Util.IdView
		{
			/// <summary>
			/// Registration order follows the property names and not the columns, so moving a line
			/// here changes nothing about which column a property maps to. Each field is assigned
			/// exactly once, so code that reads these descriptors must run after this constructor
			/// has finished.
			/// </summary>
			static POOrderEntry()
			{
				// Reading this static member makes sure POOrder's static initialization has run
				// first. The entry type and every referenced type used below (UNITType,
				// OrganizationType and the others) must already exist when this line runs, or
				// registration would receive null types.
				DynamicObjectType entryType = POOrder.POOrderEntryType;
				// Passed as the default-value argument of every simple property, so none of them
				// is registered with an explicit default.
				object noDefault = null;
				// Passed as the item-type argument of the three collection registrations, which
				// rely only on the dynamic type given beside it.
				Type noItemType = null;

				// Worked example: ColumnAttributes("FALLAMOUNT", "F") returns a one-element array
				// holding a SimplePropertyAttribute with Alias "FALLAMOUNT", TableGroup "F" and
				// DbType untouched. The same pattern, with a different alias and group letter,
				// repeats for every simple property below.
				AllAmountProperty = entryType.RegisterSimpleProperty("AllAmount", typeof(decimal), noDefault, false, ColumnAttributes("FALLAMOUNT", "F"));
				AllAmount_LCProperty = entryType.RegisterSimpleProperty("AllAmount_LC", typeof(decimal), noDefault, false, ColumnAttributes("FALLAMOUNT_LC", "F"));
				AmountProperty = entryType.RegisterSimpleProperty("Amount", typeof(decimal), noDefault, false, ColumnAttributes("FAMOUNT", "F"));
				Amount_LCProperty = entryType.RegisterSimpleProperty("Amount_LC", typeof(decimal), noDefault, false, ColumnAttributes("FAMOUNT_LC", "F"));
				// A reference property followed by its "_Id" partner is the pattern used for every
				// lookup on this row. The reference itself gets DbIgnoreAttribute, and the long on
				// the next line carries the stored column FAUXPROPID.
				AuxPropIdProperty = entryType.RegisterComplexProperty("AuxPropId", POOrder.BD_FLEXSITEMDETAILVType, false, IgnoredAttributes());
				// No table group argument is given here, so CreateColumn leaves TableGroup at the
				// attribute's own value instead of assigning one.
				AuxPropId_IdProperty = entryType.RegisterSimpleProperty("AuxPropId_Id", typeof(long), noDefault, false, ColumnAttributes("FAUXPROPID"));
				BaseJoinQtyProperty = entryType.RegisterSimpleProperty("BaseJoinQty", typeof(decimal), noDefault, false, ColumnAttributes("FBASEJOINQTY", "R"));
				BASEMRBQTYProperty = entryType.RegisterSimpleProperty("BASEMRBQTY", typeof(decimal), noDefault, false, ColumnAttributes("FBASEMRBQTY", "R"));
				BASERECEIVEQTYProperty = entryType.RegisterSimpleProperty("BASERECEIVEQTY", typeof(decimal), noDefault, false, ColumnAttributes("FBASERECEIVEQTY", "R"));
				BASESTOCKINQTYProperty = entryType.RegisterSimpleProperty("BASESTOCKINQTY", typeof(decimal), noDefault, false, ColumnAttributes("FBASESTOCKINQTY", "R"));
				// BaseUnitId, FUnitId and PriceUnitId all point at the same POOrder.UNITType. Each
				// one still has its own "_Id" column, so the three units can differ on a single
				// row.
				BaseUnitIdProperty = entryType.RegisterComplexProperty("BaseUnitId", POOrder.UNITType, false, IgnoredAttributes());
				BaseUnitId_IdProperty = entryType.RegisterSimpleProperty("BaseUnitId_Id", typeof(long), noDefault, false, ColumnAttributes("FBASEUNITID"));
				BaseUnitQtyProperty = entryType.RegisterSimpleProperty("BaseUnitQty", typeof(decimal), noDefault, false, ColumnAttributes("FBASEUNITQTY"));
				BillDisApportionProperty = entryType.RegisterSimpleProperty("BillDisApportion", typeof(decimal), noDefault, false, ColumnAttributes("FBILLDISAPPORTION", "F"));
				BomIdProperty = entryType.RegisterComplexProperty("BomId", POOrder.ENG_BOMType, false, IgnoredAttributes());
				BomId_IdProperty = entryType.RegisterSimpleProperty("BomId_Id", typeof(long), noDefault, false, ColumnAttributes("FBOMID"));
				ChangeFlagProperty = entryType.RegisterSimpleProperty("ChangeFlag", typeof(string), noDefault, false, ColumnAttributes("FCHANGEFLAG"));
				ContractNoProperty = entryType.RegisterSimpleProperty("ContractNo", typeof(string), noDefault, false, ColumnAttributes("FCONTRACTNO", "R"));
				DeliveryBeforeDaysProperty = entryType.RegisterSimpleProperty("DeliveryBeforeDays", typeof(long), noDefault, false, ColumnAttributes("FDELIVERYBEFOREDAYS", "D"));
				// The three bool properties, DeliveryControl, PlanConfirm and TimeControl, are the
				// only ones that go through FixedLengthColumnAttributes. That gives their column
				// DbType.StringFixedLength, while every other simple property keeps the
				// attribute's default DbType.
				DeliveryControlProperty = entryType.RegisterSimpleProperty("DeliveryControl", typeof(bool), noDefault, false, FixedLengthColumnAttributes("FDELIVERYCONTROL", "D"));
				// Declared as DateTime? so that a row without a delivery date can hold null. The
				// other dates on this row (DeliveryEarlyDate, DeliveryLastDate, FreezeDate and
				// TerminateDate) use the same nullable type.
				DeliveryDateProperty = entryType.RegisterSimpleProperty("DeliveryDate", typeof(DateTime?), noDefault, false, ColumnAttributes("FDELIVERYDATE", "D"));
				DeliveryDelayDaysProperty = entryType.RegisterSimpleProperty("DeliveryDelayDays", typeof(long), noDefault, false, ColumnAttributes("FDELIVERYDELAYDAYS", "D"));
				DeliveryEarlyDateProperty = entryType.RegisterSimpleProperty("DeliveryEarlyDate", typeof(DateTime?), noDefault, false, ColumnAttributes("FDELIVERYEARLYDATE", "D"));
				DeliveryLastDateProperty = entryType.RegisterSimpleProperty("DeliveryLastDate", typeof(DateTime?), noDefault, false, ColumnAttributes("FDELIVERYLASTDATE", "D"));
				DeliveryMaxQtyProperty = entryType.RegisterSimpleProperty("DeliveryMaxQty", typeof(decimal), noDefault, false, ColumnAttributes("FDELIVERYMAXQTY", "D"));
				DeliveryMaxRateProperty = entryType.RegisterSimpleProperty("DeliveryMaxRate", typeof(decimal), noDefault, false, ColumnAttributes("FDELIVERYMAXRATE", "D"));
				DeliveryMinQtyProperty = entryType.RegisterSimpleProperty("DeliveryMinQty", typeof(decimal), noDefault, false, ColumnAttributes("FDELIVERYMINQTY", "D"));
				DeliveryMinRateProperty = entryType.RegisterSimpleProperty("DeliveryMinRate", typeof(decimal), noDefault, false, ColumnAttributes("FDELIVERYMINRATE", "D"));
				DeliveryStockStatusProperty = entryType.RegisterComplexProperty("DeliveryStockStatus", POOrder.BD_StockStatusType, false, IgnoredAttributes());
				DeliveryStockStatus_IdProperty = entryType.RegisterSimpleProperty("DeliveryStockStatus_Id", typeof(long), noDefault, false, ColumnAttributes("FDELIVERYSTOCKSTATUS", "D"));
				DiscountProperty = entryType.RegisterSimpleProperty("Discount", typeof(decimal), noDefault, false, ColumnAttributes("FDISCOUNT", "F"));
				DiscountRateProperty = entryType.RegisterSimpleProperty("DiscountRate", typeof(decimal), noDefault, false, ColumnAttributes("FDISCOUNTRATE", "F"));
				DownPriceProperty = entryType.RegisterSimpleProperty("DownPrice", typeof(decimal), noDefault, false, ColumnAttributes("FDOWNPRICE", "F"));
				// The property name already begins with F, and its column alias is FLOCATIONID. A
				// later lookup must use the name exactly as it is registered here.
				FLocationIdProperty = entryType.RegisterComplexProperty("FLocationId", POOrder.SupplierLocationType, false, IgnoredAttributes());
				FLocationId_IdProperty = entryType.RegisterSimpleProperty("FLocationId_Id", typeof(long), noDefault, false, ColumnAttributes("FLOCATIONID", "D"));
				FLotProperty = entryType.RegisterComplexProperty("FLot", POOrder.BD_LOTMASTERType, false, IgnoredAttributes());
				FLot_IdProperty = entryType.RegisterSimpleProperty("FLot_Id", typeof(long), noDefault, false, ColumnAttributes("FLOT"));
				// The lot has both a long id column and a separate string column, FLOT_Text.
				// Either one can therefore be filled without the other.
				FLot_TextProperty = entryType.RegisterSimpleProperty("FLot_Text", typeof(string), noDefault, false, ColumnAttributes("FLOT_Text"));
				// Collection properties take an empty attribute array rather than a column
				// attribute, so no column or table group is attached to them here. The link rows,
				// tax rows and delivery plan rows each hang under the entry through their own
				// dynamic type from POOrder.
				FPOOrderEntry_LinkListProperty = entryType.RegisterCollectionProperty("FPOOrderEntry_Link", POOrder.FPOOrderEntry_LinkType, noItemType, new object[0]);
				FreezeDateProperty = entryType.RegisterSimpleProperty("FreezeDate", typeof(DateTime?), noDefault, false, ColumnAttributes("FFREEZEDATE"));
				FreezerIdProperty = entryType.RegisterComplexProperty("FreezerId", POOrder.UserType, false, IgnoredAttributes());
				FreezerId_IdProperty = entryType.RegisterSimpleProperty("FreezerId_Id", typeof(long), noDefault, false, ColumnAttributes("FFREEZERID"));
				FTaxCombinationProperty = entryType.RegisterComplexProperty("FTaxCombination", POOrder.BD_TAXMIXType, false, IgnoredAttributes());
				FTaxCombination_IdProperty = entryType.RegisterSimpleProperty("FTaxCombination_Id", typeof(long), noDefault, false, ColumnAttributes("FTAXCOMBINATION", "F"));
				FUnitIdProperty = entryType.RegisterComplexProperty("FUnitId", POOrder.UNITType, false, IgnoredAttributes());
				FUnitId_IdProperty = entryType.RegisterSimpleProperty("FUnitId_Id", typeof(long), noDefault, false, ColumnAttributes("FUNITID"));
				InvoiceAmountProperty = entryType.RegisterSimpleProperty("InvoiceAmount", typeof(decimal), noDefault, false, ColumnAttributes("FINVOICEAMOUNT", "R"));
				InvoiceQtyProperty = entryType.RegisterSimpleProperty("InvoiceQty", typeof(decimal), noDefault, false, ColumnAttributes("FINVOICEQTY", "R"));
				JOINQTYProperty = entryType.RegisterSimpleProperty("JOINQTY", typeof(decimal), noDefault, false, ColumnAttributes("FJOINQTY", "R"));
				LocationAddressProperty = entryType.RegisterSimpleProperty("LocationAddress", typeof(string), noDefault, false, ColumnAttributes("FLOCATIONADDRESS", "D"));
				MaterialIdProperty = entryType.RegisterComplexProperty("MaterialId", POOrder.MATERIALType, false, IgnoredAttributes());
				MaterialId_IdProperty = entryType.RegisterSimpleProperty("MaterialId_Id", typeof(long), noDefault, false, ColumnAttributes("FMATERIALID"));
				MaxPriceProperty = entryType.RegisterSimpleProperty("MaxPrice", typeof(decimal), noDefault, false, ColumnAttributes("FMAXPRICE", "F"));
				MinPriceProperty = entryType.RegisterSimpleProperty("MinPrice", typeof(decimal), noDefault, false, ColumnAttributes("FMINPRICE", "F"));
				MrbQtyProperty = entryType.RegisterSimpleProperty("MrbQty", typeof(decimal), noDefault, false, ColumnAttributes("FMRBQTY", "R"));
				MRPCloseStatusProperty = entryType.RegisterSimpleProperty("MRPCloseStatus", typeof(string), noDefault, false, ColumnAttributes("FMRPCLOSESTATUS"));
				MRPFreezeStatusProperty = entryType.RegisterSimpleProperty("MRPFreezeStatus", typeof(string), noDefault, false, ColumnAttributes("FMRPFREEZESTATUS"));
				MRPTerminateStatusProperty = entryType.RegisterSimpleProperty("MRPTerminateStatus", typeof(string), noDefault, false, ColumnAttributes("FMRPTERMINATESTATUS"));
				NoteProperty = entryType.RegisterSimpleProperty("Note", typeof(string), noDefault, false, ColumnAttributes("FNOTE"));
				PayAmountProperty = entryType.RegisterSimpleProperty("PayAmount", typeof(decimal), noDefault, false, ColumnAttributes("FPAYAMOUNT", "R"));
				// PayOrgId, ReceiveOrgId, RequireOrgId and SettleOrgId share
				// POOrder.OrganizationType. Their id columns are placed in table groups "F", "D",
				// "D" and "F" respectively.
				PayOrgIdProperty = entryType.RegisterComplexProperty("PayOrgId", POOrder.OrganizationType, false, IgnoredAttributes());
				PayOrgId_IdProperty = entryType.RegisterSimpleProperty("PayOrgId_Id", typeof(long), noDefault, false, ColumnAttributes("FPAYORGID", "F"));
				PlanConfirmProperty = entryType.RegisterSimpleProperty("PlanConfirm", typeof(bool), noDefault, false, FixedLengthColumnAttributes("FPLANCONFIRM"));
				POORDERENTRY_TAXListProperty = entryType.RegisterCollectionProperty("POORDERENTRY_TAX", POOrder.POORDERENTRY_TAXType, noItemType, new object[0]);
				POOrderEntryDeliPlanListProperty = entryType.RegisterCollectionProperty("POOrderEntryDeliPlan", POOrder.POOrderEntryDeliPlanType, noItemType, new object[0]);
				PriceProperty = entryType.RegisterSimpleProperty("Price", typeof(decimal), noDefault, false, ColumnAttributes("FPRICE", "F"));
				PriceCoefficientProperty = entryType.RegisterSimpleProperty("PriceCoefficient", typeof(decimal), noDefault, false, ColumnAttributes("FPRICECOEFFICIENT", "F"));
				PriceUnitIdProperty = entryType.RegisterComplexProperty("PriceUnitId", POOrder.UNITType, false, IgnoredAttributes());
				PriceUnitId_IdProperty = entryType.RegisterSimpleProperty("PriceUnitId_Id", typeof(long), noDefault, false, ColumnAttributes("FPRICEUNITID", "F"));
				PriceUnitQtyProperty = entryType.RegisterSimpleProperty("PriceUnitQty", typeof(decimal), noDefault, false, ColumnAttributes("FPRICEUNITQTY", "F"));
				ProcesserProperty = entryType.RegisterComplexProperty("Processer", POOrder.SupplierType, false, IgnoredAttributes());
				Processer_IdProperty = entryType.RegisterSimpleProperty("Processer_Id", typeof(long), noDefault, false, ColumnAttributes("FPROCESSER", "D"));
				QtyProperty = entryType.RegisterSimpleProperty("Qty", typeof(decimal), noDefault, false, ColumnAttributes("FQTY"));
				ReceiveOrgIdProperty = entryType.RegisterComplexProperty("ReceiveOrgId", POOrder.OrganizationType, false, IgnoredAttributes());
				ReceiveOrgId_IdProperty = entryType.RegisterSimpleProperty("ReceiveOrgId_Id", typeof(long), noDefault, false, ColumnAttributes("FRECEIVEORGID", "D"));
				ReceiveQtyProperty = entryType.RegisterSimpleProperty("ReceiveQty", typeof(decimal), noDefault, false, ColumnAttributes("FRECEIVEQTY", "R"));
				ReceiveWayProperty = entryType.RegisterSimpleProperty("ReceiveWay", typeof(string), noDefault, false, ColumnAttributes("FRECEIVEWAY", "D"));
				RemainReceiveQtyProperty = entryType.RegisterSimpleProperty("RemainReceiveQty", typeof(decimal), noDefault, false, ColumnAttributes("FREMAINRECEIVEQTY", "R"));
				RemainStockInQtyProperty = entryType.RegisterSimpleProperty("RemainStockInQty", typeof(decimal), noDefault, false, ColumnAttributes("FREMAINSTOCKINQTY", "R"));
				ReqTraceNoProperty = entryType.RegisterSimpleProperty("ReqTraceNo", typeof(string), noDefault, false, ColumnAttributes("FREQTRACENO", "R"));
				RequireDeptIdProperty = entryType.RegisterComplexProperty("RequireDeptId", POOrder.DepartmentType, false, IgnoredAttributes());
				RequireDeptId_IdProperty = entryType.RegisterSimpleProperty("RequireDeptId_Id", typeof(long), noDefault, false, ColumnAttributes("FREQUIREDEPTID", "D"));
				RequireOrgIdProperty = entryType.RegisterComplexProperty("RequireOrgId", POOrder.OrganizationType, false, IgnoredAttributes());
				RequireOrgId_IdProperty = entryType.RegisterSimpleProperty("RequireOrgId_Id", typeof(long), noDefault, false, ColumnAttributes("FREQUIREORGID", "D"));
				RequireStaffIdProperty = entryType.RegisterComplexProperty("RequireStaffId", POOrder.StaffType, false, IgnoredAttributes());
				RequireStaffId_IdProperty = entryType.RegisterSimpleProperty("RequireStaffId_Id", typeof(long), noDefault, false, ColumnAttributes("FREQUIRESTAFFID", "D"));
				RowCostProperty = entryType.RegisterSimpleProperty("RowCost", typeof(decimal), noDefault, false, ColumnAttributes("FROWCOST", "F"));
				// Seq is registered as int, unlike the long used for the "_Id" columns, so code
				// reading it must cast to int.
				SeqProperty = entryType.RegisterSimpleProperty("Seq", typeof(int), noDefault, false, ColumnAttributes("FSeq"));
				SettleOrgIdProperty = entryType.RegisterComplexProperty("SettleOrgId", POOrder.OrganizationType, false, IgnoredAttributes());
				SettleOrgId_IdProperty = entryType.RegisterSimpleProperty("SettleOrgId_Id", typeof(long), noDefault, false, ColumnAttributes("FSETTLEORGID", "F"));
				SettleTypeIdProperty = entryType.RegisterComplexProperty("SettleTypeId", POOrder.BD_SETTLETYPEType, false, IgnoredAttributes());
				SettleTypeId_IdProperty = entryType.RegisterSimpleProperty("SettleTypeId_Id", typeof(long), noDefault, false, ColumnAttributes("FSETTLETYPEID", "F"));
				SrcBillNoProperty = entryType.RegisterSimpleProperty("SrcBillNo", typeof(string), noDefault, false, ColumnAttributes("FSRCBILLNO", "R"));
				SrcBillTypeIdProperty = entryType.RegisterSimpleProperty("SrcBillTypeId", typeof(string), noDefault, false, ColumnAttributes("FSRCBILLTYPEID", "R"));
				StockInQtyProperty = entryType.RegisterSimpleProperty("StockInQty", typeof(decimal), noDefault, false, ColumnAttributes("FSTOCKINQTY", "R"));
				SupplierLotProperty = entryType.RegisterSimpleProperty("SupplierLot", typeof(string), noDefault, false, ColumnAttributes("FSUPPLIERLOT"));
				SysPriceProperty = entryType.RegisterSimpleProperty("SysPrice", typeof(decimal), noDefault, false, ColumnAttributes("FSYSPRICE", "F"));
				TaxAmountProperty = entryType.RegisterSimpleProperty("TaxAmount", typeof(decimal), noDefault, false, ColumnAttributes("FTAXAMOUNT", "F"));
				TaxAmount_LCProperty = entryType.RegisterSimpleProperty("TaxAmount_LC", typeof(decimal), noDefault, false, ColumnAttributes("FTAXAMOUNT_LC", "F"));
				TaxNetPriceProperty = entryType.RegisterSimpleProperty("TaxNetPrice", typeof(decimal), noDefault, false, ColumnAttributes("FTAXNETPRICE", "F"));
				TaxPriceProperty = entryType.RegisterSimpleProperty("TaxPrice", typeof(decimal), noDefault, false, ColumnAttributes("FTAXPRICE", "F"));
				TaxRateProperty = entryType.RegisterSimpleProperty("TaxRate", typeof(decimal), noDefault, false, ColumnAttributes("FTAXRATE", "F"));
				TerminateDateProperty = entryType.RegisterSimpleProperty("TerminateDate", typeof(DateTime?), noDefault, false, ColumnAttributes("FTERMINATEDATE"));
				TerminaterIdProperty = entryType.RegisterComplexProperty("TerminaterId", POOrder.UserType, false, IgnoredAttributes());
				TerminaterId_IdProperty = entryType.RegisterSimpleProperty("TerminaterId_Id", typeof(long), noDefault, false, ColumnAttributes("FTERMINATERID"));
				TimeControlProperty = entryType.RegisterSimpleProperty("TimeControl", typeof(bool), noDefault, false, FixedLengthColumnAttributes("FTIMECONTROL", "D"));
				// This is the last registration. Any property added later must be assigned inside
				// this constructor so that it exists before the type is first used.
				UpPriceProperty = entryType.RegisterSimpleProperty("UpPrice", typeof(decimal), noDefault, false, ColumnAttributes("FUPPRICE", "F"));
			}

			/// <summary>
			/// Wraps a single non-fixed-length column attribute in the attribute array that
			/// RegisterSimpleProperty expects. Leaving out tableGroup passes null, which
			/// CreateColumn treats as "do not set".
			/// </summary>
			private static object[] ColumnAttributes(string alias, string tableGroup = null)
			{
				return new object[] { CreateColumn(alias, tableGroup, false) };
			}

			/// <summary>
			/// Same as ColumnAttributes except that fixedLength is true. In this constructor it is
			/// called only for the three bool properties.
			/// </summary>
			private static object[] FixedLengthColumnAttributes(string alias, string tableGroup = null)
			{
				return new object[] { CreateColumn(alias, tableGroup, true) };
			}

			/// <summary>
			/// Builds a new array with a new DbIgnoreAttribute on every call, so no attribute
			/// instance is shared between the reference properties.
			/// </summary>
			private static object[] IgnoredAttributes()
			{
				return new object[] { new DbIgnoreAttribute() };
			}

			/// <summary>
			/// Each call returns a separate SimplePropertyAttribute. Worked example:
			/// ("FDELIVERYCONTROL", "D", true) sets Alias "FDELIVERYCONTROL", DbType
			/// StringFixedLength and TableGroup "D". By contrast, ("FQTY", null, false) sets only
			/// the Alias.
			/// </summary>
			private static SimplePropertyAttribute CreateColumn(string alias, string tableGroup, bool fixedLength)
			{
				SimplePropertyAttribute column = new SimplePropertyAttribute();
				// Alias is assigned through the MetadataAttributeBase view of the same object, so
				// the value lands on the attribute that is returned.
				MetadataAttributeBase metadata = column;
				metadata.Alias = alias;
				// When fixedLength is false, DbType is not touched, and the attribute keeps
				// whatever default SimplePropertyAttribute gives it.
				if (fixedLength)
				{
					column.DbType = DbType.StringFixedLength;
				}
				// Only null is skipped here. An empty string would still be assigned as the table
				// group.
				if (tableGroup != null)
				{
					column.TableGroup = tableGroup;
				}
				return column;
			}
		}
	}
}
