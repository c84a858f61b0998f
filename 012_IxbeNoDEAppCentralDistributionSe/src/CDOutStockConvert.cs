/*
 * Fills prices and surcharges on outbound stock bills produced by a bill conversion. After field
 * mapping, the target header entities are kept in a shared field. After conversion, each bill gets
 * a default price list and surcharge list for its stock and receiving organisations, and then its
 * entry rows are priced and surcharged. Pricing runs before surcharges because the surcharge pass
 * rebuilds amounts from the Price and BefDisAmt that pricing writes. Bill-level settings and
 * totals live on the first row of the bill's finance collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using IxbeNo.MFG.App.ConvertPlugIn;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.Args;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class CDOutStockConvert : BaseBillConvertServicePlugIn
    {
        protected List<OrgField> lstOrgFields = new List<OrgField>();
        protected BusinessInfo targetBisinessInfo = new BusinessInfo();
        /// <summary>
        /// Target header entities captured after field mapping. They stay null until
        /// OnAfterFieldMapping has run, and every later step edits these objects in place.
        /// </summary>
        protected ExtendedDataEntity[] BillData;

        #region 插件类型
        /// <summary>
        /// 单据转换后事件
        /// </summary>
        /// <param name="e">事件对象</param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // The order matters. GetPrice reads the price list id that GetDefaultPriceList writes,
            // GetAddtionPrice reads the surcharge list id that GetDefaultAddtionList writes, and
            // the surcharge pass recomputes amounts from the prices set by GetPrice.
            GetDefaultPriceList(BillData, -1);
            GetPrice(BillData);
            GetDefaultAddtionList(BillData, -1);
            GetAddtionPrice(BillData, -1);
        }

        /// <summary>
        /// 字段映射后事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);
            // Each extended entity found under the header key is one converted bill, and it
            // carries its own entry and finance collections.
            BillData = e.TargetExtendDataEntitySet.FindByEntityKey("FBillHead");
        }
        #endregion

        #region 价格、附加费
        private void GetPrice(ExtendedDataEntity[] BillData)
        {
            ICommonService CommonService = ServiceFactory.GetLocalService<ICommonService>();
            foreach (ExtendedDataEntity item in BillData)
            {
                DynamicObject org = (DynamicObject)item["StockOrgId"];
                // The price source is a per-stock-organisation system parameter. With "A" the
                // inventory-based pass "B" runs first and the price-list pass second. With "B" the
                // order is reversed. The later pass overwrites every row it returns a nonzero
                // price for. With any other value the bill is not priced.
                string CDPriceSrc = CommonService.GetSystemProfile(base.Context, Convert.ToInt32(org["id"]), "DE_SCMS_SystemParameter", "FRGCDPriceSrc", false).ToString();
                if (CDPriceSrc == "A")
                {
                    this.GetPriceDetail(item, -1, "B");
                    this.GetPriceDetail(item, -1, "A");//以价目表优先，取最优价
                }
                else if (CDPriceSrc == "B")
                {
                    this.GetPriceDetail(item, -1, "A");
                    this.GetPriceDetail(item, -1, "B");
                }
            }
        }

        /// <summary>
        /// Builds one request covering all qualifying rows of the bill and calls the dispatch price
        /// service once. For bills without tax, it writes the returned prices back to the rows it
        /// priced. Source "A" prices from the bill's price list. Source "B" uses price list 0 and
        /// an inventory filter for each row instead.
        /// </summary>
        private void GetPriceDetail(ExtendedDataEntity extendedDataEntity, int rowIndex = -1, string CDPriceSrc = "A")
        {
            int Rowindex = 0;
            long pricelistid = 0;
            int digits = 6;
            int amountDigits = 2;//金额精度
            // Filter template whose placeholders take the master ids of the material, owner, stock
            // and lot, plus the stock org id. A missing lot is filled with 0.
            string strInventoryWhere = " FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4}";
            PriceArgs args = new PriceArgs();
            DynamicObject org = (DynamicObject)extendedDataEntity["StockOrgId"];
            args.DispatchOrgID = Convert.ToInt32(org["id"]);
            args.BillDate = Convert.ToDateTime(extendedDataEntity["Date"]);//日期
            DynamicObjectCollection colentry = extendedDataEntity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            DynamicObjectCollection colfin = extendedDataEntity["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;

            if (CDPriceSrc == "A")
            {
                // Reads the list id that GetDefaultPriceList stored, which is 0 when no list was
                // found. In that case source "A" skips every row and the service is called with no
                // detail rows.
                pricelistid = Convert.ToInt32(colfin[0]["CDPriceListId_Id"]);   //价目表
            }
            else
            {
                pricelistid = 0;//价目表单为0，不作价格计算
            }

            if (rowIndex == -1)
            {
                //获取物料价目表信息
                foreach (DynamicObject item in colentry)
                {
                    // Seq is 1-based and the row index is 0-based, so Seq 3 becomes row 2. Results
                    // are written back through colentry[Row], which requires the rows to be stored
                    // in Seq order without gaps.
                    Rowindex = Convert.ToInt32(item["Seq"]) - 1;
                    DynamicObject materialObj = (DynamicObject)item["MaterialId"];
                    DynamicObject ownerObj = (DynamicObject)item["ownerID"];
                    DynamicObject stockObj = (DynamicObject)item["stockID"];
                    DynamicObject lotObj = (DynamicObject)item["Lot"];
                    if (CDPriceSrc == "A")
                    {
                        if (pricelistid == 0)
                        {
                            continue;//价目表单为0，不作价格计算
                        }
                        args.PriceListId = pricelistid;
                    }
                    else if (CDPriceSrc == "B")
                    {
                        // The inventory filter dereferences the owner and stock, so rows missing
                        // either of them, or missing a material, are left out of the request.
                        if (materialObj == null || ownerObj == null || stockObj == null)
                        {
                            continue;//关键物料信息为空，不作价格计算
                        }
                    }
                    // Rows with zero base or sale quantity are not requested. This also keeps
                    // RealQty nonzero for the divisions applied to the results below.
                    if (materialObj != null && Convert.ToDecimal(item["BaseUnitQty"]) != 0 && Convert.ToDecimal(item["RealQty"]) != 0)
                    {
                        PriceDetailArg priceDrtail = new PriceDetailArg();
                        priceDrtail.MaterialId = Convert.ToInt64(item["MaterialId_id"]);//物料内码
                        priceDrtail.MaterialMasterId = Convert.ToInt64(materialObj["msterID"]);//物料主键
                        priceDrtail.AuxPropId = Convert.ToInt64(item["AuxpropId_id"]);
                        priceDrtail.Qty = Convert.ToDecimal(item["BaseUnitQty"]);
                        // Uses the lot's id, or "0" when the row has no lot.
                        priceDrtail.LotNo = item["Lot"] == null ? "0" : (item["Lot"] as DynamicObject)["Id"].ToString().Trim();//批次
                        priceDrtail.Row = Rowindex;
                        priceDrtail.TaxRate = Convert.ToDecimal(item["TaxRate"].ToString());//税率
                        // The inventory filter is only built when no price list is in use, that is
                        // for source "B".
                        priceDrtail.StockInventoryWhere = pricelistid != 0 ? string.Empty : string.Format(strInventoryWhere,
                            materialObj["MsterID"],
                            Convert.ToInt32(org["id"]),
                            ownerObj["MsterID"],
                            stockObj["MsterID"],
                            lotObj == null ? 0 : lotObj["MsterID"]);
                        args.PriceDetailArg.Add(priceDrtail);
                    }
                }

                List<PriceResult> priceresult;
                IPriceService service = ServiceFactory.GetPriceService(base.Context);
                priceresult = service.GetDispatchPriceArray(base.Context, args, false);
                // The service has already been called. For bills flagged as tax-inclusive, none of
                // its results are written to the rows.
                if (colfin[0]["IsIncludedTax"].ToString() == "True")//是否含税
                {
                    return;//含税本期不处理
                }
                else//不含税---本期价，折扣率，折扣额，净价对应调整
                {
                    // Totals are rebuilt from zero and recomputed from all rows after the loop,
                    // so rows not priced in this pass still count in BillAmount.
                    colfin[0]["BillAmount"] = 0;
                    colfin[0]["BillAllAmount"] = 0;
                    if (colfin[0]["SettleCurrID"] != null)
                    {
                        // Without a settlement currency, prices keep 6 decimals and amounts keep
                        // 2.
                        digits = int.Parse(((DynamicObject)colfin[0]["SettleCurrID"])["PriceDigits"].ToString());
                        amountDigits = int.Parse(((DynamicObject)colfin[0]["SettleCurrID"])["AmountDigits"].ToString());
                    }
                    foreach (PriceResult price in priceresult)
                    {
                        Rowindex = price.Row;
                        // Rows for which the service returned a zero price keep their mapped
                        // values.
                        if (price.Price != 0)
                        {
                            // The service price is per base unit and is converted to a price per
                            // sale unit by multiplying by BaseUnitQty and dividing by RealQty.
                            // With a base price of 2, BaseUnitQty 24 and RealQty 2, the row price
                            // is 24.
                            colentry[Rowindex]["Price"] = Math.Round(price.Price * Convert.ToDecimal(colentry[Rowindex]["BaseUnitQty"]) / Convert.ToDecimal(colentry[Rowindex]["RealQty"]), digits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["TaxPrice"] = Math.Round(price.TaxPrice * Convert.ToDecimal(colentry[Rowindex]["BaseUnitQty"]) / Convert.ToDecimal(colentry[Rowindex]["RealQty"]), digits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["LimitDownPrice"] = Math.Round(price.LowerPrice * Convert.ToDecimal(colentry[Rowindex]["BaseUnitQty"]) / Convert.ToDecimal(colentry[Rowindex]["RealQty"]), digits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["DiscountRate"] = price.DiscountRate;
                            colentry[Rowindex]["BefDisAmt"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * Convert.ToDecimal(colentry[Rowindex]["RealQty"]), amountDigits, MidpointRounding.AwayFromZero);
                            // Both pre-discount amounts are taken from Price, the price without
                            // tax.
                            colentry[Rowindex]["BefDisAllAmt"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * Convert.ToDecimal(colentry[Rowindex]["RealQty"]), amountDigits, MidpointRounding.AwayFromZero);
                            // With Price 30, RealQty 4 and DiscountRate 10, BefDisAmt is 120 and
                            // Amount is 108. Discount on the next lines is computed from BefDisAmt,
                            // giving 12.
                            colentry[Rowindex]["Amount"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * Convert.ToDecimal(colentry[Rowindex]["RealQty"]) * (1 - Convert.ToDecimal(colentry[Rowindex]["DiscountRate"]) / 100), amountDigits, MidpointRounding.AwayFromZero);
                            // The local-currency amount is the rounded Amount times the bill's
                            // exchange rate.
                            colentry[Rowindex]["Amount_LC"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount"]) * Convert.ToDecimal(colfin[0]["ExchangeRate"]), amountDigits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["Discount"] = Convert.ToDecimal(colentry[Rowindex]["BefDisAmt"]) * Convert.ToDecimal(colentry[Rowindex]["DiscountRate"]) / 100;
                            // With Price 30 and DiscountRate 10, TaxNetPrice is 27.
                            colentry[Rowindex]["TaxNetPrice"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * (1 - Convert.ToDecimal(colentry[Rowindex]["DiscountRate"]) / 100), digits, MidpointRounding.AwayFromZero);
                            // In this branch AllAmount equals Amount, because no tax is added.
                            colentry[Rowindex]["AllAmount"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount"]), amountDigits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["AllAmount_LC"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount_LC"]), amountDigits, MidpointRounding.AwayFromZero);
                            colfin[0]["BillAmount"] = Math.Round(Convert.ToDecimal(colfin[0]["BillAmount"]) + Convert.ToDecimal(colentry[Rowindex]["Amount"]), amountDigits, MidpointRounding.AwayFromZero);
                            colfin[0]["BillAllAmount"] = Math.Round(Convert.ToDecimal(colfin[0]["BillAllAmount"]) + Convert.ToDecimal(colentry[Rowindex]["AllAmount"]), amountDigits, MidpointRounding.AwayFromZero);
                        }
                    }
                    colfin[0]["BillAmount"] = Math.Round(colentry.Sum(r => Convert.ToDecimal(r["Amount"])), amountDigits, MidpointRounding.AwayFromZero);
                    colfin[0]["BillAllAmount"] = Math.Round(colentry.Sum(r => Convert.ToDecimal(r["AllAmount"])), amountDigits, MidpointRounding.AwayFromZero);
                }
            }
        }
        private void GetDefaultPriceList(ExtendedDataEntity[] BillData, int rowIndex = -1)
        {
            long pricelistid;
            foreach (ExtendedDataEntity bill in BillData)
            {
                DynamicObject org = (DynamicObject)bill["StockOrgId"];
                DynamicObject Recorg = (DynamicObject)bill["FRecOrgId"];
                DateTime billdate = Convert.ToDateTime(bill["DATE"]);
                if (org != null && Recorg != null)
                {
                    // Takes the first price list the service returns for this stock org, receiving
                    // org and date, or 0 when it returns none. Bills missing either organisation
                    // keep their mapped value.
                    pricelistid = ServiceFactory.GetPriceService(base.Context).GetPriceList(base.Context, Convert.ToInt32(org["id"]), Convert.ToInt32(Recorg["id"]), billdate, 1).FirstOrDefault();
                    DynamicObjectCollection colfin = bill["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
                    colfin[0]["CDPriceListId_Id"] = pricelistid;
                }
            }
        }
        #endregion

        #region 附加费
        private void GetDefaultAddtionList(ExtendedDataEntity[] BillData, int rowIndex = -1)
        {
            long addtionlistid;
            foreach (ExtendedDataEntity bill in BillData)
            {
                DynamicObject org = (DynamicObject)bill["StockOrgId"];
                DynamicObject Recorg = (DynamicObject)bill["FRecOrgId"];
                DateTime billdate = Convert.ToDateTime(bill["DATE"]);
                if (org != null && Recorg != null)
                {
                    // Same lookup as the default price list, but for the surcharge list. The
                    // result goes to CDAddtionListId_Id, where it is read back by GetAddtionPrice.
                    addtionlistid = ServiceFactory.GetPriceService(base.Context).GetAddtionList(base.Context, Convert.ToInt32(org["id"]), Convert.ToInt32(Recorg["id"]), billdate, 1).FirstOrDefault();
                    DynamicObjectCollection colfin = bill["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
                    colfin[0]["CDAddtionListId_Id"] = addtionlistid;
                }
            }
        }
        /// <summary>
        /// Applies surcharge rates by treating them as negative discounts and recomputes each
        /// affected row's amounts from the Price and BefDisAmt already on the row. Bills whose
        /// surcharge list id is 0 keep the amounts set by the pricing pass.
        /// </summary>
        private void GetAddtionPrice(ExtendedDataEntity[] BillData, int rowIndex = -1)
        {
            int Rowindex = 0;
            long addtionlistid = 0;
            int digits = 6;
            int amountDigits = 2;//金额精度
            foreach (ExtendedDataEntity o in BillData)
            {
                AddtionArgs args = new AddtionArgs();
                DynamicObject org = (DynamicObject)o["StockOrgId"];
                args.StockOrgID = Convert.ToInt32(org["id"]);
                args.BillDate = Convert.ToDateTime(o["Date"]);//日期
                DynamicObjectCollection colentry = o["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                DynamicObjectCollection colfin = o["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
                // A list id of 0 means the lookup found nothing, so the whole bill is skipped.
                addtionlistid = Convert.ToInt32(colfin[0]["CDAddtionListId_Id"]);//附加费
                if (addtionlistid != 0)
                {
                    args.AddtionListId = addtionlistid;
                    // AfterConvert passes -1, so every qualifying row of the bill is collected
                    // into a single service request.
                    if (rowIndex == -1)
                    {
                        foreach (DynamicObject item in colentry)
                        {
                            Rowindex = Convert.ToInt32(item["Seq"]) - 1;
                            DynamicObject materialObj = (DynamicObject)item["MaterialId"];

                            // Rows without a material or with a zero quantity are not sent,
                            // matching the filter used in the pricing pass.
                            if (materialObj != null && Convert.ToDecimal(item["BaseUnitQty"]) != 0 && Convert.ToDecimal(item["RealQty"]) != 0)
                            {
                                AddtionDetailArg Addtiondrtail = new AddtionDetailArg();

                                Addtiondrtail.MaterialId = Convert.ToInt64(item["MaterialId_id"]);//物料内码
                                Addtiondrtail.MaterialMasterId = Convert.ToInt64(materialObj["msterID"]);//物料主键
                                Addtiondrtail.BaseQty = Convert.ToDecimal(item["BaseUnitQty"]);
                                Addtiondrtail.Row = Rowindex;
                                args.AddtionDetailArg.Add(Addtiondrtail);
                            }
                        }
                        List<AddtionResult> AddtionResult;
                        IPriceService service = ServiceFactory.GetPriceService(base.Context);
                        AddtionResult = service.GetAddtionListArray(base.Context, args);

                        // The totals restart at zero and are then summed only over the rows the
                        // surcharge service returns, with no recomputation from every row
                        // afterwards.
                        colfin[0]["BillAmount"] = 0;
                        colfin[0]["BillAllAmount"] = 0;
                        if (colfin[0]["SettleCurrID"] != null)
                        {
                            digits = int.Parse(((DynamicObject)colfin[0]["SettleCurrID"])["PriceDigits"].ToString());
                            amountDigits = int.Parse(((DynamicObject)colfin[0]["SettleCurrID"])["AmountDigits"].ToString());
                        }

                        foreach (AddtionResult Addtion in AddtionResult)
                        {
                            Rowindex = Addtion.Row;
                            colentry[Rowindex]["AddtionRate"] = Addtion.AddtionRate;
                            colentry[Rowindex]["AddtionPrice"] = Addtion.AddtionPrice;
                            // Storing the surcharge rate as a negative discount makes the discount
                            // formula raise the amount. With Price 30, RealQty 4, BefDisAmt 120
                            // and AddtionRate 5, DiscountRate is -5, Amount is 126, Discount is -6
                            // and AddtionAmount is 6.
                            colentry[Rowindex]["DiscountRate"] = 0 - Addtion.AddtionRate;

                            colentry[Rowindex]["Amount"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * Convert.ToDecimal(colentry[Rowindex]["RealQty"]) * (1 - Convert.ToDecimal(colentry[Rowindex]["DiscountRate"]) / 100), amountDigits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["Amount_LC"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount"]) * Convert.ToDecimal(colfin[0]["ExchangeRate"]), amountDigits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["TaxNetPrice"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Price"]) * (1 - Convert.ToDecimal(colentry[Rowindex]["DiscountRate"]) / 100), digits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["AllAmount"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount"]), amountDigits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["AllAmount_LC"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["Amount_LC"]), amountDigits, MidpointRounding.AwayFromZero);
                            // Discount is the pre-discount amount minus the new Amount, rounded to
                            // price decimals rather than amount decimals. AddtionAmount is the
                            // same value with its sign flipped.
                            colentry[Rowindex]["Discount"] = Math.Round(Convert.ToDecimal(colentry[Rowindex]["BefDisAmt"]) - Convert.ToDecimal(colentry[Rowindex]["Amount"]), digits, MidpointRounding.AwayFromZero);
                            colentry[Rowindex]["AddtionAmount"] = Math.Round((0 - Convert.ToDecimal(colentry[Rowindex]["Discount"])), amountDigits, MidpointRounding.AwayFromZero);

                            colfin[0]["BillAmount"] = Math.Round(Convert.ToDecimal(colfin[0]["BillAmount"]) + Convert.ToDecimal(colentry[Rowindex]["Amount"]), amountDigits, MidpointRounding.AwayFromZero);
                            colfin[0]["BillAllAmount"] = Math.Round(Convert.ToDecimal(colfin[0]["BillAllAmount"]) + Convert.ToDecimal(colentry[Rowindex]["AllAmount"]), amountDigits, MidpointRounding.AwayFromZero);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
