/*
 * Fills unit prices and amounts on the rows of a converted outbound or store-return bill from a
 * pricing service. SetCurrentOutStockPrice reads the stock org and date from the bill head. For
 * each row that has a material it builds one PriceDetailArg, carrying the lot, auxiliary property,
 * base quantity and tax rate, plus either a price list id or an inventory filter. It then calls
 * PriceServiceHelper.GetDispatchPriceArray once for all rows. The results either go to the
 * caller's changeHandler, or are written back to the rows they belong to (matched by Seq = Row +
 * 1), with amounts then worked out by SetOutStockEntityAmt or SetStoreEntityAmt according to
 * billType. Rounding follows the settlement currency found on the first finance entry row.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS.Business.Bill.Service.Tax;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 销售出库单在转单后获取单价信息（购销和委托）
    /// </summary>
    public static class StockConvertPriceExt
    {
        // 库存查询条件过滤
        private const string WHERECLAUSEFORMAT2 = " FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4}";
        /// <summary>
        /// 出库单转单获取价格信息
        /// </summary>
        /// <param name="billHeadData">出库单数据包</param>
        /// <param name="cxt">上下文</param>
        /// <param name="detailEntryORM">出库单明细ORM标识 [Service专用参数]</param>
        /// <param name="FINEntryORM">出库单财务ORM标识 [Service专用参数]</param>
        /// <param name="materialORM">明细物料ORM标识 [Service专用参数]</param>
        /// <param name="headStockOrgORM">出库单库存组织ORM标识 [Service专用参数]</param>
        /// <param name="ownerORM">明细货主ORM标识 [Service专用参数]</param>
        /// <param name="stockORM">明细仓库ORM标识 [Service专用参数]</param>
        /// <param name="lotORM">明细批次ORM标识 [Service专用参数]</param>
        /// <param name="auxPropIdORM">明细辅助属性ORM标识 [Service专用参数]</param>
        /// <param name="detailQtyORM">明细数量ORM标识 [Service专用参数]</param>
        /// <param name="detailBaseUnitQtyORM">明细基本数量ORM标识 [Service专用参数]</param>
        /// <param name="detailReferencePrice">明细参考成本价</param>
        /// <param name="dateORM">出库单日期[Service专用参数]</param>
        /// <param name="priceListORM">价目表ORM标识 [Service专用参数]</param>
        /// <param name="detailFPRICEUNITIDORM">明细成本价单位成本价单位ORM标识 [Service专用参数]</param>
        /// <param name="FPRICEUNITIDQTYORM">明细价格单位换算系数标识 [Service专用参数]</param>
        /// <param name="isIncludedTaxORM">计价方式ORM标识 [Service专用参数]</param>
        /// <param name="taxRateORM">明细税率标识 [Service专用参数]</param>
        public static void SetCurrentOutStockPrice(this AbstractConvertPlugIn plugIn,
            ExtendedDataEntity billHeadData,
            BusinessInfo businessInfo,
            Context cxt,
            string detailEntryORM = "Entity",
            string FINEntryORM = "SAL_OUTSTOCKFIN",
            string headStockOrgORM = "STOCKORGID",
            string materialORM = "MATERIALID",
            string dateORM = "DATE",
            string ownerORM = "OWNERID",
            string stockORM = "STOCKID",
            string lotORM = "Lot",
            string auxPropIdORM = "auxPropId",
            string detailQtyORM = "Qty",
            string detailBaseUnitQtyORM = "BaseUnitQty",
            string detailReferencePrice = "ReferencePrice",
            string priceListORM = "CDPriceListId",
            string detailFPRICEUNITIDORM = "UNITID",
            string FPRICEUNITIDQTYORM = "PriceUnitQty",
            string isIncludedTaxORM = "IsIncludedTax",
            string taxRateORM = "TaxRate",
            string billType = "OutStock",
            Action<List<PriceResult>> changeHandler = null)
        {

            // Field names that TryParse reads in this order, so FValueList[0], [1] and [2] hold
            // the material master id, the owner id and the stock master id used in the inventory
            // filter.
            var keyItems = new List<string>() { materialORM, ownerORM, stockORM };
            PriceDetailArg detailArg = new PriceDetailArg();

            //库存组织
            Int64 stockOrgID = Convert.ToInt64(billHeadData[headStockOrgORM + "_id"]);
            // Head-level price arguments. PriceListId is set below, and one PriceDetailArg per
            // qualifying row is appended to args.PriceDetailArg.
            PriceArgs args = new PriceArgs
            {
                StockOrgID = stockOrgID,
                BillDate = Convert.ToDateTime(billHeadData[dateORM])
            };
            // Builds a row argument from the stock org, the material Id and the material master id
            // (the string from TryParse converted to int). It also takes the zero-based row index,
            // the lot number and the base-unit quantity. Row is later used to find the row again
            // among the results.
            Func<Int64, Int64, string, int, string, decimal, PriceDetailArg> funcPriceDetailArg = (Int64 orgID, Int64 mId, string mMstId, int rIdx, string lNo, decimal dQty) => {
                return new PriceDetailArg()
                {
                    //库存组织ID
                    StockOrgID = orgID,
                    //必填，物料内码
                    MaterialId = mId,
                    MaterialMasterId = Convert.ToInt32(mMstId),
                    //必填，行号
                    Row = rIdx,
                    LotNo = lNo,
                    Qty = dQty
                };
            };

            // With no detail rows nothing is priced and the bill is left unchanged.
            DynamicObjectCollection objEntryDy = billHeadData[detailEntryORM] as DynamicObjectCollection;
            if (objEntryDy == null || objEntryDy.Count == 0)
            {
                return;
            }


            // The first finance entry row supplies the OutStock price list, the settlement
            // currency, the tax-inclusive flag and the exchange rate used further down.
            DynamicObject financeDy = (billHeadData[FINEntryORM] as DynamicObjectCollection)[0];

            bool usePriceList = false;
            // For OutStock the price list comes from the finance row, and for any other billType
            // from the bill head. An empty priceListORM turns price-list pricing off, so rows are
            // priced through the inventory filter instead.
            if (billType == "OutStock" && priceListORM != "")
            {
                usePriceList = true;
                args.PriceListId = Convert.ToInt64(financeDy[priceListORM + "_Id"]);
            }
            else if (priceListORM != "")
            {
                usePriceList = true;
                args.PriceListId = Convert.ToInt64(billHeadData[priceListORM + "_Id"]);
            }
            // Price-list pricing with no list selected (id 0) ends the method before any row is
            // read or any service is called.
            if (usePriceList && args.PriceListId == 0)
            {
                return;
            }

            // lotNo and lotID are declared outside the loop. A text lot that matches no lot master
            // is treated as having no lot.
            object objLot;
            String lotNo = "0";
            String lotID = "0";
            object objAssistDo;
            Int64 assistID = 0;
            foreach (var entryRow in objEntryDy)
            {
                if (entryRow[materialORM] != null)
                {
                    // Seq is one-based and Row is zero-based: a row with Seq 3 is sent as Row 2
                    // and is matched again by Row + 1 == Seq.
                    var rowIndex = Convert.ToInt16(entryRow["Seq"]) - 1;
                    decimal BaseUnitQty = Convert.ToDecimal(entryRow[detailBaseUnitQtyORM]);

                    objLot = entryRow[lotORM];
                    // A lot can arrive as text or as a lot object. Text is looked up with GetLotID
                    // using the material's master id and the stock org; on a match the text
                    // becomes lotNo and the first match's FMASTERID becomes lotID.
                    if (objLot is String && !(string.IsNullOrWhiteSpace(objLot.ToString())))
                    {
                        DynamicObjectCollection dycLot = CommonServiceHelper.GetLotID(cxt, objLot.ToString(), (entryRow[materialORM] as DynamicObject)["msterID"].ToString(), stockOrgID.ToString());
                        if (dycLot.Count > 0)
                        {
                            lotNo = objLot.ToString();
                            lotID = dycLot[0]["FMASTERID"].ToString();
                        }
                        else
                        {
                            // Lot text with no matching lot is sent as "0", the same as a row
                            // without a lot.
                            lotNo = "0";
                            lotID = "0";
                        }
                    }
                    else if (objLot is DynamicObject && objLot != null)
                    {
                        // A lot object gives its Number and msterID directly, without a lookup.
                        DynamicObject objLotDo = objLot as DynamicObject;
                        lotNo = objLotDo["Number"].ToString();
                        lotID = objLotDo["msterID"].ToString();
                    }
                    else
                    {
                        // A null or blank lot gives "0" for both values, so the inventory filter
                        // ends with FLOT=0.
                        lotNo = "0";
                        lotID = "0";
                    }
                    // A missing auxiliary property sends AuxPropId 0 and a null AuxProp.
                    objAssistDo = entryRow[auxPropIdORM];
                    DynamicObject objAuxProp = null;
                    if (objAssistDo == null)
                    {
                        assistID = 0;
                    }
                    else
                    {
                        objAuxProp = objAssistDo as DynamicObject;
                        assistID = Convert.ToInt64(objAuxProp["Id"]);
                    }

                    // TryParse returns false when material, owner or stock is empty. Such a row is
                    // still priced when a price list is used, because then only FValueList[0] is
                    // read, and the material check above guarantees it.
                    var result = TryParse(businessInfo, entryRow, keyItems, out List<string> FValueList, rowIndex, "msterID");
                    if (result || usePriceList)
                    {
                        // MaterialId is the material's ID, while MaterialMasterId comes from its
                        // msterID through TryParse.
                        long mId = long.Parse((entryRow[materialORM] as DynamicObject)["ID"].ToString());
                        detailArg = funcPriceDetailArg(stockOrgID, mId, FValueList[0], rowIndex, lotNo, BaseUnitQty);
                        // No inventory filter is sent with a price list. Otherwise
                        // WHERECLAUSEFORMAT2 is filled with material master id, stock org, owner,
                        // stock and lot master id, e.g. FMATERIALID=100 and FSTOCKORGID=1 and
                        // FOWNERID=1 and FSTOCKID=20 and FLOT=0 for a row without a lot.
                        detailArg.StockInventoryWhere = usePriceList ? string.Empty :
                            string.Format(WHERECLAUSEFORMAT2, FValueList[0], stockOrgID, FValueList[1], FValueList[2], lotID);
                        // The row's current tax rate is sent, and the rate returned by the service
                        // overwrites it later.
                        detailArg.TaxRate = Convert.ToDecimal(entryRow[taxRateORM]);
                        detailArg.AuxProp = objAuxProp;
                        detailArg.AuxPropId = assistID;
                        args.PriceDetailArg.Add(detailArg);
                    }
                }
            }
            // Defaults used when the finance row has no settlement currency: 6 price digits, 2
            // amount digits, and rounding away from zero.
            int priceDigits = 6;
            int amountDigits = 2;
            MidpointRounding midpointRound = MidpointRounding.AwayFromZero;
            int mRoundType = 1;
            if (financeDy["SettleCurrID"] != null)
            {
                priceDigits = int.Parse((financeDy["SettleCurrID"] as DynamicObject)["PriceDigits"].ToString());
                amountDigits = int.Parse((financeDy["SettleCurrID"] as DynamicObject)["AmountDigits"].ToString());
                mRoundType = int.Parse((financeDy["SettleCurrID"] as DynamicObject)["RoundType"].ToString());
                // Round type 1 keeps AwayFromZero, and any other value switches to banker's
                // rounding. At 2 digits, 2.345 becomes 2.34 instead of 2.35.
                if (mRoundType != 1)
                {
                    midpointRound = MidpointRounding.ToEven;
                }
            }

            // The tax-inclusive flag decides whether amounts are built from the tax price or from
            // the reference price. ExchangeRate converts document amounts into local amounts.
            bool IsIncludedTax = Convert.ToBoolean(financeDy[isIncludedTaxORM]);
            decimal ExchangeRate = Convert.ToDecimal(financeDy["ExchangeRate"]);

            // All collected rows are priced in one call. An empty result leaves every row
            // unchanged.
            List<PriceResult> priceResults = PriceServiceHelper.GetDispatchPriceArray(cxt, args, usePriceList);
            if (priceResults.Count == 0)
            {
                return;
            }
            // With a changeHandler no row field is written here; the caller receives the raw
            // results and applies them itself.
            if (changeHandler == null)
            {
                foreach (PriceResult price in priceResults)
                {
                    int row = price.Row;
                    DynamicObject entityDyobj = objEntryDy.FirstOrDefault(p => Convert.ToInt16(p["Seq"]) == row + 1);
                    //过滤掉0数量分录
                    decimal BaseUnitQty = Convert.ToDecimal(entityDyobj[detailBaseUnitQtyORM]);
                    decimal detailQty = Convert.ToDecimal(entityDyobj[detailQtyORM]);
                    // Rows with zero quantity keep their existing prices and amounts, and even
                    // their tax rate.
                    if (detailQty == 0)
                    {
                        continue;
                    }

                    Int64 mMaterialId = 0;
                    DynamicObject objMaterialDo = entityDyobj[materialORM] as DynamicObject;
                    if (objMaterialDo == null)
                    {
                        continue;
                    }
                    mMaterialId = Convert.ToInt64(objMaterialDo["Id"]);
                    // With a price list, a result without a price unit is skipped before the tax
                    // rate is touched.
                    if (price.PriceUnit == 0 && usePriceList)
                    {
                        continue;
                    }

                    // The returned tax rate is written at once, even if the row is skipped further
                    // down for a missing unit or a zero price-unit quantity.
                    decimal taxrate = price.TaxRate;
                    entityDyobj[taxRateORM] = taxrate;

                    decimal referencePrice = 0;
                    decimal taxprice = 0;


                    // Factor from the service's price unit to the row's unit. It stays 1 when the
                    // two units are the same.
                    decimal priceUnitQty = 1;
                    DynamicObject PriceUnitId = entityDyobj[detailFPRICEUNITIDORM] as DynamicObject;
                    long lgPriceUnitId = 0;
                    if (PriceUnitId != null)
                    {
                        lgPriceUnitId = Convert.ToInt64(PriceUnitId["Id"]);
                    }
                    // Both units must be known. If either is missing, the row keeps only the new
                    // tax rate.
                    if (lgPriceUnitId != 0 && price.PriceUnit != 0)
                    {
                        if (lgPriceUnitId == price.PriceUnit)
                        {
                            referencePrice = price.Price;
                            taxprice = price.TaxPrice;
                        }
                        else
                        {
                            // Returned prices are per the service's price unit, so they are
                            // multiplied by the factor from GetConvertTimes. If it returns 12, a
                            // Price of 2.00 becomes 24.00.
                            priceUnitQty = SPPickMtrlServiceHelper.GetConvertTimes(cxt, price.PriceUnit, lgPriceUnitId, mMaterialId);
                            referencePrice = price.Price * priceUnitQty;
                            taxprice = price.TaxPrice * priceUnitQty;
                        }
                        // A zero price does not overwrite the row's existing value. A nonzero
                        // price is rounded to the currency's price digits, e.g. 24.1234567 at 6
                        // digits becomes 24.123457.
                        if (referencePrice != 0)
                        {
                            referencePrice = Math.Round(referencePrice, priceDigits, midpointRound);
                            entityDyobj[detailReferencePrice] = referencePrice;
                        }
                        if (taxprice != 0)
                        {
                            taxprice = Math.Round(taxprice, priceDigits, midpointRound);
                            entityDyobj["TAXPRICE"] = taxprice;
                        }

                        // The row's price-unit quantity turns unit prices into amounts. When it is
                        // zero, the prices above stay written but no amounts are computed.
                        decimal priceUnitQtyOUT = Convert.ToDecimal(entityDyobj[FPRICEUNITIDQTYORM]);
                        if (priceUnitQtyOUT == 0)
                        {
                            continue;
                        }
                        // billType selects the amount logic. Any billType other than OutStock or
                        // StoreReturn gets prices but no amounts.
                        if (billType == "OutStock")
                        {
                            //计算分录金额
                            SetOutStockEntityAmt(entityDyobj, priceDigits, amountDigits, midpointRound, IsIncludedTax, ExchangeRate, taxrate, referencePrice, taxprice, priceUnitQtyOUT);
                        }
                        else if (billType == "StoreReturn")
                        {
                            SetStoreEntityAmt(entityDyobj, priceDigits, amountDigits, midpointRound, IsIncludedTax, ExchangeRate, taxrate, referencePrice, taxprice, priceUnitQtyOUT);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            else
            {
                changeHandler(priceResults);
            }

        }

        /// <summary>
        /// Works out outbound row amounts. AddtionPrice (per price unit) and AddtionRate (percent)
        /// add an extra amount, which is also written back as a negative Discount and DiscountRate.
        /// Local amounts are the document amounts times ExchangeRate, each rounded on its own.
        /// </summary>
        private static void SetOutStockEntityAmt(
            DynamicObject entityDyobj,
             int priceDigits,
            int amountDigits,
            MidpointRounding midpointRound,
            bool IsIncludedTax,
            decimal ExchangeRate,
            decimal taxrate,
            decimal referencePrice,
            decimal taxprice,
            decimal priceUnitQty)
        {
            decimal AddtionRate = Convert.ToDecimal(entityDyobj["AddtionRate"]);
            decimal AddtionPrice = Convert.ToDecimal(entityDyobj["AddtionPrice"]);

            // Pre-discount amounts leave out the addition. They are written even when the method
            // then returns early on a zero price.
            entityDyobj["BefDisAmt"] = Math.Round(referencePrice * priceUnitQty, amountDigits, midpointRound);
            entityDyobj["BefDisAllAmt"] = Math.Round(taxprice * priceUnitQty, amountDigits, midpointRound);
            decimal Amount = 0;
            decimal TaxAmount = 0;
            decimal AllAmount = 0;
            if (IsIncludedTax)
            {
                if (taxprice == 0)
                {
                    return;
                }
                // In tax-inclusive mode the addition is based on the tax price. With AddtionPrice
                // 1, AddtionRate 10, taxprice 113 and quantity 2, the addition is 2 + 10*113*2/100
                // = 24.6.
                decimal addtionAmount = AddtionPrice * priceUnitQty + AddtionRate * taxprice * priceUnitQty / 100;
                entityDyobj["AddtionAmount"] = Math.Round(addtionAmount, amountDigits, midpointRound);

                entityDyobj["Discount"] = -Math.Round(addtionAmount, amountDigits, midpointRound);
                entityDyobj["DiscountRate"] = -AddtionRate;

                // The net price spreads the addition over the quantity: 113 + 24.6/2 = 125.3.
                entityDyobj["TaxNetPrice"] = Math.Round(taxprice + addtionAmount / priceUnitQty, priceDigits, midpointRound);
                decimal taxIncludedAmount = taxprice * priceUnitQty + addtionAmount;
                // The tax-inclusive total 113*2 + 24.6 = 250.6 is split at a 13% rate: Amount is
                // 250.6/1.13 = 221.7699… → 221.77, and TaxAmount is 28.8301… → 28.83.
                Amount = Math.Round(taxIncludedAmount / (1 + (taxrate / 100)), amountDigits, midpointRound);
                TaxAmount = Math.Round(taxIncludedAmount - taxIncludedAmount / (1 + (taxrate / 100)), amountDigits, midpointRound);

                // AllAmount is rebuilt from the two rounded parts, so Amount + TaxAmount always
                // equals AllAmount, even where that is a cent away from the unrounded total.
                taxIncludedAmount = Amount + TaxAmount;
                AllAmount = Math.Round(taxIncludedAmount, amountDigits, midpointRound);
            }
            else
            {
                if (referencePrice == 0)
                {
                    return;
                }
                // In tax-exclusive mode the addition is based on the reference price. With price
                // 100, quantity 2, AddtionRate 10 and AddtionPrice 0, the addition is 20 and
                // Amount is 220.
                decimal addtionAmount = AddtionPrice * priceUnitQty + AddtionRate * referencePrice * priceUnitQty / 100;
                entityDyobj["AddtionAmount"] = Math.Round(addtionAmount, amountDigits, midpointRound);
                entityDyobj["Discount"] = -Math.Round(addtionAmount, amountDigits, midpointRound);
                entityDyobj["DiscountRate"] = -AddtionRate;

                entityDyobj["TaxNetPrice"] = Math.Round(referencePrice + addtionAmount / priceUnitQty, priceDigits, midpointRound);
                Amount = referencePrice * priceUnitQty + addtionAmount;
                // Tax is taken from the unrounded amount before Amount itself is rounded. In the
                // example, 220 at 13% gives 28.60, so AllAmount is 248.60.
                TaxAmount = Math.Round(Amount * taxrate / 100, amountDigits, midpointRound);
                Amount = Math.Round(Amount, amountDigits, midpointRound);
                AllAmount = Amount + TaxAmount;
            }

            entityDyobj["Amount"] = Amount;
            entityDyobj["TaxAmount"] = TaxAmount;
            entityDyobj["AllAmount"] = AllAmount;

            // AllAmount_LC is the sum of the two rounded local amounts, not AllAmount times the
            // rate, so the local total always matches its parts.
            decimal Funamount1 = Math.Round(Amount * ExchangeRate, amountDigits, midpointRound);
            decimal Funamount2 = Math.Round(TaxAmount * ExchangeRate, amountDigits, midpointRound);
            entityDyobj["Amount_LC"] = Funamount1;
            entityDyobj["TaxAmount_LC"] = Funamount2;
            entityDyobj["AllAmount_LC"] = Funamount1 + Funamount2;
        }

        /// <summary>
        /// Works out store-return amounts with the same tax split as the outbound case but without
        /// addition or discount. It writes the unit price to ReturnPrice (the tax price when
        /// tax-inclusive, else the reference price) and the net amount to FRtAmount. A zero price
        /// for the active mode leaves the row untouched.
        /// </summary>
        private static void SetStoreEntityAmt(
           DynamicObject entityDyobj,
             int priceDigits,
            int amountDigits,
            MidpointRounding midpointRound,
            bool IsIncludedTax,
            decimal ExchangeRate,
            decimal taxrate,
            decimal referencePrice,
            decimal taxprice,
            decimal priceUnitQty)
        {

            decimal Amount = 0;
            decimal TaxAmount = 0;
            decimal AllAmount = 0;
            if (IsIncludedTax)
            {
                if (taxprice == 0)
                {
                    return;
                }
                entityDyobj["ReturnPrice"] = taxprice;
                decimal taxIncludedAmount = taxprice * priceUnitQty;
                // A ReturnPrice of 11.3 with quantity 10 at 13% gives a total of 113, split into
                // Amount 100.00 and TaxAmount 13.00.
                Amount = Math.Round(taxIncludedAmount / (1 + (taxrate / 100)), amountDigits, midpointRound);
                TaxAmount = Math.Round(taxIncludedAmount - taxIncludedAmount / (1 + (taxrate / 100)), amountDigits, midpointRound);

                taxIncludedAmount = Amount + TaxAmount;
                AllAmount = Math.Round(taxIncludedAmount, amountDigits, midpointRound);
            }
            else
            {
                if (referencePrice == 0)
                {
                    return;
                }
                entityDyobj["ReturnPrice"] = referencePrice;
                Amount = referencePrice * priceUnitQty;
                TaxAmount = Math.Round(Amount * taxrate / 100, amountDigits, midpointRound);
                Amount = Math.Round(Amount, amountDigits, midpointRound);
                AllAmount = Amount + TaxAmount;
            }

            // In the tax-inclusive case AllAmount equals FRtAmount + TaxAmount, which is the total
            // rebuilt from the two rounded parts above.
            entityDyobj["FRtAmount"] = Amount;
            entityDyobj["TaxAmount"] = TaxAmount;
            entityDyobj["AllAmount"] = AllAmount;

            decimal Funamount1 = Math.Round(Amount * ExchangeRate, amountDigits, midpointRound);
            decimal Funamount2 = Math.Round(TaxAmount * ExchangeRate, amountDigits, midpointRound);
            entityDyobj["Amount_LC"] = Funamount1;
            entityDyobj["TaxAmount_LC"] = Funamount2;
            entityDyobj["AllAmount_LC"] = Funamount1 + Funamount2;
        }

        /// <summary>
        /// Builds tax-rule conditions from the stock org as business org, the given tax type, the
        /// form id of businessInfo and the head's FBillTypeID when present. When a material is
        /// given, it also adds the material's Id and the TaxType_Id of its first MaterialBase row.
        /// </summary>
        private static TaxRuleConditionParam PrepareTaxRuleParam(TaxType taxType, DynamicObject dyMaterial, long stockOrgID, ExtendedDataEntity billHeadData, BusinessInfo businessInfo)
        {
            var taxRuleParam = new TaxRuleConditionParam();
            taxRuleParam.MainBusinessOrg = Convert.ToInt32(stockOrgID); //业务组织
            taxRuleParam.TaxType = taxType;   //税规则类型
            taxRuleParam.Bill = businessInfo.GetForm().Id; //业务单据表单
            taxRuleParam.BillType = billHeadData["FBillTypeID"] == null ? null : billHeadData["FBillTypeID"].ToString();//单据类型

            if (dyMaterial != null)
            {
                taxRuleParam.Material = dyMaterial["Id"].ToString();//物料
                taxRuleParam.TaxCategoryForMaterial = (dyMaterial["MaterialBase"] as DynamicObjectCollection)[0]["TaxType_Id"].ToString();//物料税种
            }
            return taxRuleParam;
        }


        /// <summary>
        /// Collects one id string per field name in objFieldList, in list order. An Organization
        /// value gives its Id, and any other value gives its propertyName entry.
        /// </summary>
        private static bool TryParse(BusinessInfo businessInfo, DynamicObject entryRow, List<string> objFieldList, out List<string> result, int rowIndex, string propertyName = "msterID")
        {
            bool allFound = true;
            result = new List<string>();
            foreach (var i in objFieldList)
            {
                businessInfo.GetField("F" + i);
                var value = entryRow[i];
                if (value == null)
                {
                    // The first empty field stops the scan and makes the result false. Ids
                    // gathered before it stay in result, so the caller must not index past them.
                    allFound = false;
                    break;
                }
                else
                {
                    var objectType = (value as DynamicObject).DynamicObjectType;
                    if (objectType.Name.Equals("Organization"))
                    {
                        result.Add((value as DynamicObject)["Id"].ToString());
                    }
                    else
                    {
                        result.Add((value as DynamicObject)[propertyName].ToString());
                    }
                }
            }
            return allFound;
        }

        /// <summary>
        /// Reads the first field from the entry row and the second from Finobj, both through
        /// propertyName. It returns false early, with a partial result, when the entry value is
        /// empty, when the second field name is an empty string, or when the Finobj value is null.
        /// </summary>
        private static bool TryParse2(BusinessInfo businessInfo, DynamicObject entryRow, DynamicObject Finobj, List<string> objFieldList, out List<string> result, int rowIndex, string propertyName = "msterID")
        {
            bool allFound = true;
            result = new List<string>();
            businessInfo.GetField("F" + objFieldList[0]);
            var value = entryRow[objFieldList[0]];
            if (value == null)
            {
                allFound = false;
                return allFound;
            }
            result.Add((value as DynamicObject)[propertyName].ToString());


            // An empty second field name returns false with only the first id in result, and
            // Finobj is never read.
            if (objFieldList[1] == "")
            {
                allFound = false;
                return allFound;
            }

            businessInfo.GetField("F" + objFieldList[1]);
            value = Finobj[objFieldList[1]];
            if (value == null)
            {
                allFound = false;
                return allFound;
            }
            result.Add((value as DynamicObject)[propertyName].ToString());

            // Only this path returns true, and result then holds exactly two ids: the entry value
            // first and the Finobj value second.
            return allFound;


        }
    }
}
