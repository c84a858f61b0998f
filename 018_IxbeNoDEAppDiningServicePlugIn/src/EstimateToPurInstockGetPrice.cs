/*
 * Fills prices, discounts and amounts on the bills produced by a conversion (entry key
 * FInStockEntry, form id STK_InStock) by overriding the hooks of
 * AbstractConvertToPurchaseBillGetPricePlugin and editing the data entities in e.Result in place.
 * OnInitVariable fills PropertyConfig, which maps logical fields to property names; every other
 * method reads those names through it. GetPrice reads the purchase org's FPriceBills parameter,
 * cached per org, to choose how to price a head. Either it asks the price service directly, or it
 * first copies the supplier's price list onto the first finance row. It then sends one argument
 * per non-give-away row, built by BuildPurPriceArgsPackage, and writes the returned prices back by
 * row position. GetDiscount writes total and detail discounts per row, and UpdateFieldValue
 * recomputes net price, discount rate, amounts, tax and local-currency amounts from those values
 * and sums them into the finance row totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.App.Pur.ServicePlugIn.GetPrice;
using IxbeNo.SCM.App.Utils;
using IxbeNo.SCM.Contracts;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    /// <summary>
    /// The Description attribute only carries display text; all the work is done in the overridden
    /// hooks, each of which changes the converted bills in e.Result directly.
    /// </summary>
    [Description("下推采购入库单时取价调用")]
    public class EstimateToPurInstockGetPrice : AbstractConvertToPurchaseBillGetPricePlugin
    {
        /// <summary>
        /// Entity key of the entry rows; GetPrice uses it to find a head's entries in e.Result, and
        /// BuildPurPriceArgsPackage passes it to the custom price field helpers.
        /// </summary>
        public const string FInStockEntry = "FInStockEntry";
        public const string FInStockFin = "FInStockFin";
        /// <summary>
        /// System time fetched once per GetPrice call; BuildPurPriceArgsPackage uses it as the
        /// price date for bills whose price time point is "1", so it must be set before that method
        /// runs.
        /// </summary>
        public DateTime CurrentDateTime;
        /// <summary>
        /// Set in OnInitVariable; every other method reads property names through it, so calling
        /// them before OnInitVariable leaves it null and fails at the first lookup.
        /// </summary>
        public FieldsPropertyConfig PropertyConfig { get; set; }

        /// <summary>
        /// Property names such as "InStockEntry" or "InStockFin" index DynamicObject data, while
        /// the Key settings (FDiscount, FGiveAway, FPriceUnitId) are field keys looked up in the
        /// target BusinessInfo.
        /// </summary>
        public override void OnInitVariable(InitVariableEventArgs e)
        {
            PropertyConfig = new FieldsPropertyConfig();
            PropertyConfig.EntryPropName = "InStockEntry";
            PropertyConfig.FinancePropName = "InStockFin";
            PropertyConfig.PriceListPropName = "PriceListtId";
            PropertyConfig.DiscountPropName = "Discount";
            PropertyConfig.DiscountKey = "FDiscount";
            PropertyConfig.DiscountListPropName = "DiscountListId";
            PropertyConfig.PriceTimePointPropName = "PriceTimePoint";
            PropertyConfig.DatePropName = "Date";
            PropertyConfig.MaterialPropName = "MaterialId";
            PropertyConfig.GiveAwayPropName = "GiveAway";
            PropertyConfig.GiveAwayKey = "FGiveAway";
            PropertyConfig.AuxPropIdPropName = "AuxPropId";
            PropertyConfig.TaxRatePropName = "TaxRate";
            // Quantity and unit point at the price-unit fields, so discounts, gross amounts and
            // net prices are all computed from PriceUnitQty.
            PropertyConfig.QtyPropName = "PriceUnitQty";
            PropertyConfig.UnitIdPropName = "PriceUnitId";
            PropertyConfig.PriceCoefficientPropName = "PriceCoefficient";
            PropertyConfig.TaxPricePropName = "TaxPrice";
            PropertyConfig.PricePropName = "Price";
            PropertyConfig.TaxNetPricePropName = "FTaxNetPrice";
            PropertyConfig.DiscountRatePropName = "DiscountRate";
            PropertyConfig.FPriceUnitIdKey = "FPriceUnitId";
            PropertyConfig.SysPricePropName = "SysPrice";
            PropertyConfig.UpperPricePropName = "UpPrice";
            PropertyConfig.LowerPricePropName = "DownPrice";
            PropertyConfig.IsIncludedTaxPropName = "IsIncludedTax";
            PropertyConfig.IsPriceExcludeTaxPropName = "ISPRICEEXCLUDETAX";
            PropertyConfig.ExchangeRatePropName = "ExchangeRate";
            PropertyConfig.AmountPropName = "Amount";
            PropertyConfig.TaxCombinationPropName = "TaxCombination";
            PropertyConfig.TaxAmountPropName = "TaxAmount";
            PropertyConfig.AllAmountLCPropName = "AllAmount_LC";
            PropertyConfig.TaxAmountLCPropName = "TaxAmount_LC";
            PropertyConfig.AmountLCPropName = "Amount_LC";
            PropertyConfig.AllAmountPropName = "AllAmount";
            PropertyConfig.BillTaxAmountLCPropName = "BillTaxAmount_LC";
            PropertyConfig.BillTaxAmountPropName = "BillTaxAmount";
            PropertyConfig.BillTaxAmountPropName = "BillTaxAmount";
            PropertyConfig.BillAmountLCPropName = "BillAmount_LC";
            PropertyConfig.BillAmountPropName = "BillAmount";
            PropertyConfig.BillAllAmountLCPropName = "BillAllAmount_LC";
            PropertyConfig.BillAllAmountPropName = "BillAllAmount";
        }
        /// <summary>
        /// 取价主逻辑
        /// </summary>
        public override void GetPrice(AfterConvertEventArgs e)
        {
            // Each entry is one bill head of the conversion result; with none there is nothing to
            // price.
            ExtendedDataEntity[] headFinArr = e.Result.FindByEntityKey("FBillHead");
            if (headFinArr == null || headFinArr.Length == 0)
            {
                return;
            }
            // Time is fetched once and shared by all heads through CurrentDateTime.
            ITimeService timeService = Kingdee.BOS.Contracts.ServiceFactory.GetTimeService(this.Context);
            CurrentDateTime = timeService.GetSystemDateTime(this.Context);
            // FPriceListEntry is the entry-level price list field and FPriceListId the header one;
            // both are used with FieldUtils.SetBaseDataFieldValue to write a price list id onto a
            // row.
            var priceListField = e.TargetBusinessInfo.GetField("FPriceListEntry") as BaseDataField;
            IPriceService priceService = IxbeNo.SCM.Contracts.ServiceFactory.GetPriceService(this.Context);
            var headPriceListField = e.TargetBusinessInfo.GetField("FPriceListId") as BaseDataField;
            // Caches the FPriceBills parameter per purchase org so it is read once per org per
            // call; for example, three heads of org 100 cause a single parameter read.
            Dictionary<long, string> priceSetup = new Dictionary<long, string>();
            // Stores the custom price field configuration in the inherited
            // CurrentPurCustomPriceCfg; BuildPurPriceArgsPackage fills the custom price arguments
            // only when this is non-null.
            CurrentPurCustomPriceCfg = CurrentPurCustomPriceCom.GetPurCustomPriceCfg(e.TargetBusinessInfo, "FQty");
            foreach (ExtendedDataEntity headEntity in headFinArr)
            {
                DynamicObject head = headEntity.DataEntity;
                var orgId = Convert.ToInt64(head["PurchaseOrgId_id"]);
                string priceStr = string.Empty;
                if (priceSetup.ContainsKey(orgId))
                {
                    priceStr = priceSetup[orgId];
                }
                else
                {
                    priceStr = CommonServiceHelper.GetSystemParamValue<string>(this.Context, orgId,
                       "PUR_SystemParameter", "FPriceBills", "PriceBills", string.Empty);
                    priceSetup.Add(orgId, priceStr);
                }
                // When the org's parameter contains STK_InStock, prices come straight from the
                // price service using the price list already on the finance row; otherwise the
                // supplier's price list is copied in first.
                var isExecuteSCMPriceSolution = priceStr.Contains("STK_InStock");
                var priceListIdInHeadPriceList = 0L;
                if (!isExecuteSCMPriceSolution)
                {
                    // Only the first SupplierBusiness row of the supplier provides the price list;
                    // a missing supplier or one without such rows leaves
                    // priceListIdInHeadPriceList at 0.
                    var supper = head["SupplierId"] as DynamicObject;
                    if (supper != null)
                    {
                        var supplierBusiness = supper["SupplierBusiness"] as DynamicObjectCollection;
                        var inStockFin = head[PropertyConfig.FinancePropName] as DynamicObjectCollection;

                        if (supplierBusiness != null && supplierBusiness.Count > 0)
                        {
                            var supplierFin = supplierBusiness[0];
                            priceListIdInHeadPriceList = Convert.ToInt64(supplierFin["PriceListId_id"]);
                            // Writes the raw id and then the FPriceListId field value on the first
                            // finance row; BuildPurPriceArgsPackage later reads it back as
                            // HeadPriceListId.
                            inStockFin[0]["PriceListId_id"] = priceListIdInHeadPriceList;
                            FieldUtils.SetBaseDataFieldValue(this.Context, headPriceListField, inStockFin[0], priceListIdInHeadPriceList);

                        }
                    }
                }
                /// 默认采购价目表只从供应商取价目表
                if (isExecuteSCMPriceSolution || priceListIdInHeadPriceList > 0)
                {
                    // FindByEntityKey returns the entries of all heads; filtering by
                    // DataEntityIndex keeps only the rows of the current head, in result order.
                    ExtendedDataEntity[] entityArr = e.Result.FindByEntityKey(FInStockEntry);
                    var items = entityArr.Where(p => p.DataEntityIndex == headEntity.DataEntityIndex);
                    ExtendedDataEntity[] currentEntrys = items.ToArray();
                    if (currentEntrys != null && currentEntrys.Length >= 1)
                    {
                        // Row numbers in the package are positions in currentEntrys, counting
                        // give-away rows too, so result.Row can index currentEntrys directly.
                        PurPriceArgsPackage pricePkg = BuildPurPriceArgsPackage(head, currentEntrys);

                        List<PurPriceResult> priceResultList = priceService.GetNewPurchasePriceFromPriceList(this.Context, pricePkg);
                        if (priceResultList != null && priceResultList.Count != 0)
                        {
                            for (var i = 0; i < priceResultList.Count; i++)
                            {
                                PurPriceResult result = priceResultList[i];
                                int row = result.Row;
                                // Results whose Row lies beyond the entry array are ignored. With
                                // entries [A, give-away B, C], the service can only answer rows 0
                                // and 2, so B keeps its values.
                                if (currentEntrys.Length > row)
                                {
                                    DynamicObject entryData = currentEntrys[row].DataEntity;
                                    entryData["Price"] = result.Price;
                                    entryData["TaxPrice"] = result.TaxPrice;
                                    // TaxNetPrice and SysPrice start at the tax-inclusive price;
                                    // UpdateFieldValue later replaces TaxNetPrice with the price
                                    // less the per-unit discount.
                                    entryData[PropertyConfig.TaxNetPricePropName] = result.TaxPrice;
                                    entryData["SysPrice"] = result.TaxPrice;
                                    entryData["TaxRate"] = result.TaxRate;
                                    entryData["UpPrice"] = result.UpperPrice;
                                    entryData["DownPrice"] = result.LowerPrice;
                                    entryData["PriceListEntry_ID"] = result.PriceListId;
                                    entryData["PriLstEntryId"] = result.PriLstEntryId;
                                    // The entry's price list id is written both as the raw id and
                                    // through the FPriceListEntry field.
                                    FieldUtils.SetBaseDataFieldValue(this.Context, priceListField, entryData, result.PriceListId);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void GetDiscount(AfterConvertEventArgs e)
        {
            ExtendedDataEntity[] headFinArr = e.Result.FindByEntityKey("FBillHead");
            if (headFinArr != null && headFinArr.Length > 0)
            {
                IPriceService priceService = IxbeNo.SCM.Contracts.ServiceFactory.GetPriceService(this.Context);
                foreach (ExtendedDataEntity headEntity in headFinArr)
                {
                    DynamicObject head = headEntity.DataEntity;
                    // Args are null when the head has no discount list, and then the head's rows
                    // are left untouched.
                    DiscountArgs disArgs = GetDiscountArgs(e.TargetBusinessInfo, head);
                    if (disArgs != null)
                    {
                        var discountResultList = priceService.GetPurDiscountArray(e.Context, disArgs);
                        SetDiscountResult(e, head, discountResultList);
                    }
                }
            }
        }

        /// <summary>
        /// 设置单据折扣总额及折扣明细
        /// </summary>
        /// <param name="e"></param>
        /// <param name="head"></param>
        /// <param name="discountResultList"></param>
        private void SetDiscountResult(AfterConvertEventArgs e, DynamicObject head, List<DiscountResult> discountResultList)
        {
            // Rows are matched to discount results by their index in this collection, which is the
            // same index GetDiscountArgs stored in Row.
            DynamicObjectCollection items = head[PropertyConfig.EntryPropName] as DynamicObjectCollection;
            var finRow = (head[PropertyConfig.FinancePropName] as DynamicObjectCollection).FirstOrDefault();
            var priceListId = finRow[PropertyConfig.PriceListPropName];
            Field discountKeyField = e.TargetBusinessInfo.GetField(PropertyConfig.DiscountKey);
            // Detail rows live in a sub-collection named after the FDiscount field's property name
            // plus "_Detail"; if that property were Discount, the collection would be
            // Discount_Detail.
            string discountEntityKey = discountKeyField.PropertyName + "_Detail";

            if (discountResultList != null && discountResultList.Count > 0)
            {
                // Rows without a matching result, such as give-away rows or rows with no material,
                // keep their existing Discount and details.
                for (var row = 0; row < items.Count; row++)
                {
                    var disResult = discountResultList.Where(p => p.Row == row).FirstOrDefault();
                    if (disResult != null)
                    {
                        /// 单行折扣额赋值
                        var item = items[row];
                        // Discount holds the row's total discount amount; UpdateFieldValue
                        // subtracts it from the gross amount.
                        item[PropertyConfig.DiscountPropName] = disResult.TotalDiscount;
                        bool hasDiscountEntityKey = item.DynamicObjectType.Properties.ContainsKey(discountEntityKey);
                        if (!string.IsNullOrWhiteSpace(discountEntityKey) && hasDiscountEntityKey)
                        {
                            var disItems = item[discountEntityKey] as DynamicObjectCollection;
                            // Existing detail rows are cleared so the details always mirror the
                            // latest result, numbered from Seq 1; two discount details give Seq 1
                            // and 2.
                            disItems.Clear();
                            var seq = 0;
                            foreach (var disDetail in disResult.DiscountDetail)
                            {
                                seq++;
                                var disListType = disItems.DynamicCollectionItemPropertyType;
                                var disRow = new DynamicObject(disListType);
                                disRow["Seq"] = seq;
                                disRow["DiscountRate"] = disDetail.DiscountRate;
                                disRow["Discount"] = disDetail.Discount;
                                disRow["EndAmount"] = disDetail.EndAmount;
                                disRow["DiscountType"] = disDetail.DiscountType;
                                disRow["ComputeMode"] = disDetail.ComputeMode;
                                disRow["Description"] = disDetail.Description;
                                disRow["DiscountEntryId"] = disDetail.DiscountEntryId;
                                disRow["DiscountDirection"] = disDetail.DiscountDirection;
                                disRow["DiscountItem"] = disDetail.DiscountItem;
                                disRow["DiscountAccording"] = disDetail.DiscountAccording;
                                disItems.Add(disRow);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 构造采购单取折扣参数
        /// </summary>
        /// <param name="head"></param>
        /// <returns></returns>
        private DiscountArgs GetDiscountArgs(BusinessInfo businessInfo, DynamicObject head)
        {
            // Returns null when the first finance row has no discount list object, which
            // GetDiscount treats as no discount for this head.
            DiscountArgs arg = new DiscountArgs();
            var fin = (head[PropertyConfig.FinancePropName] as DynamicObjectCollection).FirstOrDefault();
            DynamicObject disObj = fin[PropertyConfig.DiscountListPropName] as DynamicObject;
            if (disObj == null)
            {
                return null;
            }
            arg.DiscountListId = disObj == null ? 0 : Convert.ToInt64(disObj["Id"]);
            // A price time point of "1" dates the discount lookup at the current system time; any
            // other value uses the bill date.
            string priceTimePoint = Convert.ToString(fin[PropertyConfig.PriceTimePointPropName]);
            DateTime billDate = Convert.ToDateTime(head[PropertyConfig.DatePropName]);
            DateTime useDate = DateTime.MinValue;
            if (priceTimePoint == "1")
            {
                var timeService = Kingdee.BOS.Contracts.ServiceFactory.GetTimeService(this.Context);
                useDate = (DateTime)timeService.GetSystemDateTime(this.Context);
            }
            else
            {
                useDate = billDate;
            }
            arg.BillDate = useDate;

            // Adds one DiscountDetailArg per row that has a material id above 0 and is not a
            // give-away. Row keeps the row's index so results map back even when rows are skipped,
            // giving rows 0 and 2 when row 1 is a give-away.
            DynamicObjectCollection items = head[PropertyConfig.EntryPropName] as DynamicObjectCollection;
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                bool isGiveAway = false;
                DiscountDetailArg itemArg = new DiscountDetailArg();
                var material = item[PropertyConfig.MaterialPropName] as DynamicObject;
                isGiveAway = IsGiveAway(businessInfo, item);
                itemArg.MaterialId = material == null ? 0 : Convert.ToInt64(material["Id"]);
                if (itemArg.MaterialId > 0 && !isGiveAway)
                {
                    itemArg.MaterialMasterId = material == null ? 0 : Convert.ToInt64(material[FormConst.MASTER_ID]);
                    var assist = item[PropertyConfig.AuxPropIdPropName] as DynamicObject;
                    itemArg.AuxProp = assist;
                    itemArg.AuxPropId = assist == null ? 0 : Convert.ToInt64(assist["Id"]);
                    itemArg.Qty = Convert.ToDecimal(item[PropertyConfig.QtyPropName]);
                    // AllAmount is the gross row amount before discount, computed by GetAllAmount.
                    itemArg.AllAmount = GetAllAmount(head, item);
                    var unit = item[PropertyConfig.UnitIdPropName] as DynamicObject;
                    itemArg.UnitId = unit == null ? 0 : Convert.ToInt64(unit["Id"]);
                    // The material's first MaterialPurchase row supplies PurchasePriceUnitId,
                    // which is sent as the material's price unit alongside the row's own UnitId.
                    var saleOrderCollection = material["MaterialPurchase"] as DynamicObjectCollection;
                    var saleOrder = saleOrderCollection[0];
                    var sellUnitId = Convert.ToInt64(((DynamicObject)saleOrder["PurchasePriceUnitId"])["Id"]);
                    itemArg.MaterialPriceUnitId = sellUnitId;
                    itemArg.Row = i;
                    arg.DiscountDetailArg.Add(itemArg);
                }
            }
            return arg;
        }

        /// <summary>
        /// Gross amount for the discount lookup: quantity times the tax-inclusive price when the
        /// first finance row's IsIncludedTax is true, otherwise quantity times the price. For
        /// example, 10 units give 1130 at TaxPrice 113 and 1000 at Price 100.
        /// </summary>
        private decimal GetAllAmount(DynamicObject head, DynamicObject item)
        {
            Decimal QtyPurchase = 0;
            Decimal Price = 0;
            Decimal TaxPrice = 0;
            Decimal Amount = 0;
            bool isIncludeTax = true;
            var item_PriceCoefficient = Convert.ToDecimal(item[PropertyConfig.PriceCoefficientPropName]);
            QtyPurchase = Convert.ToDecimal(item[PropertyConfig.QtyPropName]);
            TaxPrice = Convert.ToDecimal(item[PropertyConfig.TaxPricePropName]);
            Price = Convert.ToDecimal(item[PropertyConfig.PricePropName]);
            var fin = (head[PropertyConfig.FinancePropName] as DynamicObjectCollection).FirstOrDefault();
            isIncludeTax = Convert.ToBoolean(fin[PropertyConfig.IsIncludedTaxPropName]);
            if (isIncludeTax)
            {
                Amount = QtyPurchase * TaxPrice;
            }
            else
            {
                Amount = QtyPurchase * Price;
            }
            return Amount;
        }

        /// <summary>
        /// 取完单价和折扣给相应字段赋值
        /// </summary>
        public override void UpdateFieldValue(AfterConvertEventArgs e)
        {

            // Recomputes every entry row of each head from its current price, quantity, Discount
            // and TaxRate, using whatever values GetPrice and GetDiscount wrote before it ran.
            ExtendedDataEntity[] headFinArr = e.Result.FindByEntityKey("FBillHead");
            if (headFinArr == null || headFinArr.Length == 0)
            {
                return;
            }
            foreach (ExtendedDataEntity headEntity in headFinArr)
            {
                DynamicObject head = headEntity.DataEntity;
                DynamicObjectCollection items = head[PropertyConfig.EntryPropName] as DynamicObjectCollection;
                DynamicObject orderFin = (head[PropertyConfig.FinancePropName] as DynamicObjectCollection).FirstOrDefault();
                // IsPriceExcludeTax picks the outer branch; inside it, IsIncludedTax picks whether
                // TaxPrice or Price is the base.
                bool isIncludedTax = Convert.ToBoolean(orderFin[PropertyConfig.IsIncludedTaxPropName]);
                bool isPriceExcludeTax = Convert.ToBoolean(orderFin[PropertyConfig.IsPriceExcludeTaxPropName]);
                decimal exchangeRate = Convert.ToDecimal(orderFin[PropertyConfig.ExchangeRatePropName]);
                // Digits of 0, or a missing currency, skip rounding entirely, so amounts keep full
                // decimal precision.
                int settleAmountDigits = 0;
                var currency = orderFin["SettleCurrId"] as DynamicObject;
                if (currency != null)
                {
                    settleAmountDigits = Convert.ToInt32(currency["amountdigits"]);
                }
                int localAmountDigits = 0;
                var currencyLocal = orderFin["LocalCurrId"] as DynamicObject;
                if (currencyLocal != null)
                {
                    localAmountDigits = Convert.ToInt32(currencyLocal["amountdigits"]);
                }
                for (var i = 0; i < items.Count; i++)
                {
                    DynamicObject item = items[i];
                    Decimal QtyPurchase = Convert.ToDecimal(item[PropertyConfig.QtyPropName]);
                    Decimal Price = Convert.ToDecimal(item[PropertyConfig.PricePropName]);
                    Decimal TaxPrice = Convert.ToDecimal(item[PropertyConfig.TaxPricePropName]);
                    Decimal DiscountAmount = Convert.ToDecimal(item[PropertyConfig.DiscountPropName]);
                    Decimal TaxRate = Convert.ToDecimal(item[PropertyConfig.TaxRatePropName]);
                    // Example with IsIncludedTax, TaxPrice 113, qty 10, Discount 30 and TaxRate
                    // 13: net price 110, discount rate about 2.65, Amount 1100 / 1.13 = 973.45 and
                    // TaxAmount 126.55 after rounding to 2 digits, AllAmount 1100.00.
                    if (isPriceExcludeTax)
                    {
                        if (isIncludedTax)
                        {
                            // The zero checks only guard the divisions; with qty 0 the net price
                            // and discount rate keep their previous values while the amounts are
                            // still computed.
                            if (QtyPurchase != 0)
                            {
                                item[PropertyConfig.TaxNetPricePropName] = TaxPrice - DiscountAmount / QtyPurchase;
                            }
                            if (QtyPurchase != 0 && TaxPrice != 0)
                            {
                                item[PropertyConfig.DiscountRatePropName] = (DiscountAmount * 100) / QtyPurchase / TaxPrice;
                            }
                            // Amount takes the tax out of the discounted tax-inclusive total by
                            // dividing it by 1 + rate/100.
                            item[PropertyConfig.AmountPropName] = ((TaxPrice * QtyPurchase) - DiscountAmount) / (1 + (TaxRate / 100));
                            item[PropertyConfig.TaxAmountPropName] = (((TaxPrice * QtyPurchase) - DiscountAmount) / (1 + (TaxRate / 100))) * (TaxRate / 100);
                        }
                        else
                        {
                            // Price-based case: Price 100, qty 10, Discount 20 and TaxRate 13 give
                            // TaxNetPrice 98, discount rate 2, Amount 980, TaxAmount 127.4 and
                            // AllAmount 1107.4.
                            if (QtyPurchase != 0)
                            {
                                item[PropertyConfig.TaxNetPricePropName] = Price - DiscountAmount / QtyPurchase;
                            }
                            if (QtyPurchase != 0 && Price != 0)
                            {
                                item[PropertyConfig.DiscountRatePropName] = (DiscountAmount * 100) / QtyPurchase / Price;
                            }
                            item[PropertyConfig.AmountPropName] = (Price * QtyPurchase) - DiscountAmount;
                            // TaxAmount is computed here only when the row has no TaxCombination;
                            // otherwise the row keeps its existing TaxAmount, which still enters
                            // AllAmount.
                            if (item[PropertyConfig.TaxCombinationPropName] == null)
                            {
                                item[PropertyConfig.TaxAmountPropName] = ((Price * QtyPurchase) - DiscountAmount) * (TaxRate / 100);
                            }
                        }
                        /// 更新行金额
                        /// 处理金额精度
                        if (settleAmountDigits > 0)
                        {
                            // Amount and TaxAmount are rounded before AllAmount is built, so
                            // AllAmount is the sum of the rounded parts.
                            item[PropertyConfig.AmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AmountPropName]), settleAmountDigits);
                            item[PropertyConfig.TaxAmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]), settleAmountDigits);
                        }
                        item[PropertyConfig.AllAmountPropName] = Convert.ToDecimal(item[PropertyConfig.AmountPropName]) + Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]);
                        if (settleAmountDigits > 0)
                        {
                            item[PropertyConfig.AllAmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AllAmountPropName]), settleAmountDigits);
                        }
                        // Local amounts are settlement amounts times the head exchange rate,
                        // rounded to the local digits; AllAmount 1100.00 at rate 7 gives 7700.00.
                        item[PropertyConfig.AllAmountLCPropName] = (Convert.ToDecimal(item[PropertyConfig.AmountPropName]) + Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName])) * exchangeRate;
                        item[PropertyConfig.TaxAmountLCPropName] = Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]) * exchangeRate;
                        item[PropertyConfig.AmountLCPropName] = Convert.ToDecimal(item[PropertyConfig.AmountPropName]) * exchangeRate;
                        /// 处理本币金额精度
                        if (localAmountDigits > 0)
                        {
                            item[PropertyConfig.AllAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AllAmountLCPropName]), localAmountDigits);
                            item[PropertyConfig.TaxAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.TaxAmountLCPropName]), localAmountDigits);
                            item[PropertyConfig.AmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AmountLCPropName]), localAmountDigits);
                        }
                    }
                    else
                    {
                        /// 更新行金额
                        if (QtyPurchase != 0)
                        {
                            item[PropertyConfig.TaxNetPricePropName] = TaxPrice - DiscountAmount / QtyPurchase;
                        }
                        if (QtyPurchase != 0 && TaxPrice != 0)
                        {
                            item[PropertyConfig.DiscountRatePropName] = (DiscountAmount * 100) / QtyPurchase / TaxPrice;
                        }
                        // Tax-inclusive base without price-exclude: AllAmount is the discounted
                        // gross, TaxAmount is that gross times the rate, and Amount is the
                        // difference. TaxPrice 113, qty 10, Discount 30 and TaxRate 13 give
                        // AllAmount 1100, TaxAmount 143 and Amount 957.
                        item[PropertyConfig.AllAmountPropName] = (TaxPrice * QtyPurchase) - DiscountAmount;
                        item[PropertyConfig.TaxAmountPropName] = ((TaxPrice * QtyPurchase) - DiscountAmount) * (TaxRate / 100);
                        item[PropertyConfig.AmountPropName] = Convert.ToDecimal(item[PropertyConfig.AllAmountPropName]) - Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]);
                        /// 处理金额精度
                        if (settleAmountDigits > 0)
                        {
                            item[PropertyConfig.AmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AmountPropName]), settleAmountDigits);
                            item[PropertyConfig.TaxAmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]), settleAmountDigits);
                            item[PropertyConfig.AllAmountPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AllAmountPropName]), settleAmountDigits);
                        }
                        // Local AllAmount and TaxAmount are converted from settlement values,
                        // while local Amount is their difference, taken before local rounding.
                        item[PropertyConfig.AllAmountLCPropName] = Convert.ToDecimal(item[PropertyConfig.AllAmountPropName]) * exchangeRate;
                        item[PropertyConfig.TaxAmountLCPropName] = Convert.ToDecimal(item[PropertyConfig.TaxAmountPropName]) * exchangeRate;
                        item[PropertyConfig.AmountLCPropName] = Convert.ToDecimal(item[PropertyConfig.AllAmountLCPropName]) - Convert.ToDecimal(item[PropertyConfig.TaxAmountLCPropName]);
                        /// 处理本币金额精度
                        if (localAmountDigits > 0)
                        {
                            item[PropertyConfig.AllAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AllAmountLCPropName]), localAmountDigits);
                            item[PropertyConfig.TaxAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.TaxAmountLCPropName]), localAmountDigits);
                            item[PropertyConfig.AmountLCPropName] = MathUtil.Round(Convert.ToDecimal(item[PropertyConfig.AmountLCPropName]), localAmountDigits);
                        }
                    }
                }
                // Bill totals on the first finance row are sums over all rows, rounded afterwards;
                // a head with no entry rows gets 0 for every total.
                orderFin[PropertyConfig.BillTaxAmountLCPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.TaxAmountLCPropName])).Sum();
                orderFin[PropertyConfig.BillTaxAmountPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.TaxAmountPropName])).Sum();
                orderFin[PropertyConfig.BillAmountLCPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.AmountLCPropName])).Sum();
                orderFin[PropertyConfig.BillAmountPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.AmountPropName])).Sum();
                orderFin[PropertyConfig.BillAllAmountLCPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.AllAmountLCPropName])).Sum();
                orderFin[PropertyConfig.BillAllAmountPropName] = items.Select(p => Convert.ToDecimal(p[PropertyConfig.AllAmountPropName])).Sum();

                /// 头部及财务页签含税价税合计金额本位币、头部及财务页签金额本位币、头部及财务页签含税价税合计金额、头部及财务页签金额
                if (settleAmountDigits > 0)
                {
                    // Settlement totals are rounded to the settlement digits and local totals to
                    // the local currency's digits, each only when its digits are above 0.
                    orderFin[PropertyConfig.BillTaxAmountPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillTaxAmountPropName]), settleAmountDigits);
                    orderFin[PropertyConfig.BillAmountPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillAmountPropName]), settleAmountDigits);
                    orderFin[PropertyConfig.BillAllAmountPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillAllAmountPropName]), settleAmountDigits);
                }
                if (localAmountDigits > 0)
                {
                    orderFin[PropertyConfig.BillTaxAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillTaxAmountLCPropName]), localAmountDigits);
                    orderFin[PropertyConfig.BillAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillAmountLCPropName]), localAmountDigits);
                    orderFin[PropertyConfig.BillAllAmountLCPropName] = MathUtil.Round(Convert.ToDecimal(orderFin[PropertyConfig.BillAllAmountLCPropName]), localAmountDigits);
                }
            }
        }
        /// <summary>
        /// 是否赠品行
        /// </summary>
        /// <param name="bInfo"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsGiveAway(BusinessInfo bInfo, DynamicObject data)
        {
            // A row counts as a give-away only when the business info has the FGiveAway field and
            // its value converts to true; otherwise it is false.
            if (bInfo.ContainsKey(PropertyConfig.GiveAwayKey))
            {
                var field = bInfo.GetField(PropertyConfig.GiveAwayKey);
                var value = field.GetFieldValue(data);
                return Convert.ToBoolean(value);
            }
            return false;
        }
        /// <summary>
        /// 参数封装
        /// </summary>
        /// <param name="billData">采购单</param>
        /// <param name="currentEntrys">采购单明细-当前行取价</param>
        /// <returns>采购取价参数包</returns>
        public override PurPriceArgsPackage BuildPurPriceArgsPackage(DynamicObject billData, ExtendedDataEntity[] currentEntrys)
        {
            // Builds the price arguments for one head: the finance row, org, supplier and dates
            // are read once, then one PurPriceArgs is added per non-give-away entry.
            PurPriceArgsPackage pricePkg = new PurPriceArgsPackage();
            pricePkg.BusinessType = Convert.ToString(billData["businesstype"]);

            DynamicObjectCollection financeList =
                billData[PropertyConfig.FinancePropName] as DynamicObjectCollection;
            DynamicObject financeData = financeList[0];
            // HeadPriceListId is whatever the first finance row holds, including a price list that
            // GetPrice has just copied from the supplier.
            pricePkg.HeadPriceListId = Convert.ToInt64(financeData["PriceListId_id"]);

            long purchaseOrgId = Convert.ToInt64(billData["PurchaseOrgId_id"]);
            DynamicObject supplierData =
                billData["SupplierId"] as DynamicObject;
            long supplierMasterId = 0;
            if (supplierData != null)
            {
                // Without a supplier the supplier master id stays 0.
                supplierMasterId = Convert.ToInt64(supplierData["msterId"]);
            }
            DateTime billDate =
                Convert.ToDateTime(billData[PropertyConfig.DatePropName]);
            long currencyID = Convert.ToInt64(financeData["SettleCurrId_Id"]);
            bool isPriceExcludeTax = Convert.ToBoolean(financeData[PropertyConfig.IsPriceExcludeTaxPropName]);
            string priceTimePoint = Convert.ToString(financeData[PropertyConfig.PriceTimePointPropName]);
            long requireOrgId = Convert.ToInt64(billData["DemandOrgId_id"]);
            // A price time point of "1" uses the CurrentDateTime set in GetPrice; any other value
            // uses the bill date.
            DateTime priceDate = (priceTimePoint == "1") ? this.CurrentDateTime : billDate;
            int i = 0;
            foreach (ExtendedDataEntity currentEntity in currentEntrys)
            {
                PurPriceArgs arg = new PurPriceArgs();
                // i increments for every entry, give-aways included, so Row always equals the
                // entry's position in currentEntrys.
                arg.Row = i++;
                // Give-away rows get no argument and therefore no price result.
                if (!Convert.ToBoolean(currentEntity[PropertyConfig.GiveAwayPropName]))
                {
                    // This form id is sent as the current bill; it is the same id GetPrice looks
                    // for in the FPriceBills parameter.
                    arg.CurrentBill = "STK_InStock"; // 当前操作的单据FormId.
                    arg.PurchaseOrgId = purchaseOrgId;
                    arg.CurrencyId = currencyID;
                    arg.MaterialId = Convert.ToInt64(currentEntity["MaterialId_id"]);
                    DynamicObject material = currentEntity["MaterialId"] as DynamicObject;
                    arg.MaterialMasterId = material == null ? 0 : Convert.ToInt64(material[FormConst.MASTER_ID]);
                    arg.Date = priceDate;
                    arg.UnitId = Convert.ToInt64(currentEntity["PriceUnitId_id"]);
                    arg.Qty = Convert.ToDecimal(currentEntity["PriceUnitQty"]);
                    arg.RequireOrgId = requireOrgId;
                    arg.SupplierMasterId = supplierMasterId;
                    arg.AuxProp = currentEntity[PropertyConfig.AuxPropIdPropName] as DynamicObject;
                    arg.AuxPropId = Convert.ToInt64(currentEntity["AuxPropId_id"]);
                    arg.IsPriceExcludeTax = isPriceExcludeTax;
                    // Custom price values are read from the head, the finance row and the entry
                    // through the inherited helper, using FInStockEntry as the entry key; without
                    // a configuration they are 0 or empty strings.
                    if (CurrentPurCustomPriceCfg != null)
                    {
                        arg.DefBaseDataOId = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_BaseData(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefBaseDataOId_Field, null, FInStockEntry);
                        arg.DefBaseDataTId = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_BaseData(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefBaseDataTId_Field, null, FInStockEntry);
                        arg.DefAssistantOId = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_Assistant(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefAssistantOId_Field, null, FInStockEntry);
                        arg.DefAssistantTId = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_Assistant(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefAssistantTId_Field, null, FInStockEntry);
                        arg.DefTextO = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_Text(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefTextO_Field, null, FInStockEntry);
                        arg.DefTextT = CurrentPurCustomPriceCom.GetCustomGetPriceFieldValues_Text(billData, financeData, currentEntity.DataEntity,
                            CurrentPurCustomPriceCfg.DefTextT_Field, null, FInStockEntry);
                    }
                    else
                    {
                        arg.DefBaseDataOId = 0;
                        arg.DefBaseDataTId = 0;
                        arg.DefAssistantOId = string.Empty;
                        arg.DefAssistantTId = string.Empty;
                        arg.DefTextO = string.Empty;
                        arg.DefTextT = string.Empty;
                    }
                    pricePkg.PriceArgs.Add(arg);
                }
            }
            return pricePkg;
        }
    }
}
