/*
 * After a bill conversion builds target purchase orders, reprices their entry lines from each
 * bill's price list and rebuilds the bill totals. AfterConvert lets the base class finish, then
 * hands the converted bill heads to GetPrice. For each bill, GetPrice builds one price request for
 * each entry line that has a material and sends them in a single call to the purchase price
 * service. It writes prices and derived amounts onto lines that come back with a non-zero price,
 * then sums every line into six totals on the first finance row. Rounding uses the settlement
 * currency's price and amount digits when a currency is set.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.MFG.App.ConvertPlugIn;
using IxbeNo.SCM.App.Pur.ServicePlugIn;
using IxbeNo.SCM.Contracts;
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.Core.MFG;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 采购预约单-采购订单转换插件
    /// </summary>
    public class PurConvert : BaseBillConvertServicePlugIn
    {
        private Kingdee.BOS.Core.ExtendedDataEntity[] BillData;

        private BusinessInfo targetBisinessInfo = new BusinessInfo();
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            // The base conversion runs first, so the result bills exist and carry the converted
            // values that GetPrice reads and overwrites.
            base.AfterConvert(e);
            // "FBillHead" selects the head-level data entities; each bill's entry and finance
            // collections are reached through its properties.
            this.GetPrice(e.Result.FindByEntityKey("FBillHead"));
        }
        
        /// <summary>
        /// The parameter shadows the BillData field. Only the default rowIndex of -1 does any work;
        /// any other value leaves the bills untouched.
        /// </summary>
        private void GetPrice(ExtendedDataEntity[] BillData, int rowIndex = -1)
        {
            int iRow = 0;
            long priceListId;
            PriceArgs priceArgs;
            PriceDetailArg Aergs;
            // These are the fallback decimal places for prices (6) and amounts (2), used until a
            // settlement currency supplies its own digits.
            int iRound = 6;
            int rRound = 2;
              
            foreach (var model in BillData)
            {                
                // A fresh request is built for each bill, so price details from one bill never mix
                // with another's.
                priceArgs = new PriceArgs();
                var finance = model["POOrderFinance"] as DynamicObjectCollection;
                var Enter = model["POOrderEntry"] as DynamicObjectCollection;
                // The price list comes from the first finance row. An id of 0 sends no request,
                // and that bill's lines and totals keep their converted values.
                priceListId = Convert.ToInt32(finance[0]["PriceListtId_Id"]);
                priceArgs.BillDate = Convert.ToDateTime(model["Date"]);
 
                priceArgs.PriceListIds = new List<long>();
                if (rowIndex == -1)
                {
                    foreach (DynamicObject m in Enter)
                    {
                        // Seq is 1-based, so Seq - 1 is the line's position in Enter. This index
                        // is sent as Row and later used to write the result back to the same line;
                        // for example, Seq 3 maps to Enter[2].
                        iRow = Convert.ToInt32(m["Seq"]) - 1;
                        DynamicObject materialInfo = (DynamicObject)m["MaterialId"];
                        //有设置价格表时才取价。
                        if (priceListId != 0)
                        {
                            priceArgs.PriceListIds.Add(priceListId);
                            // A line without a material gets no price request, so it is later
                            // summed with its converted values.
                            if (materialInfo != null)//价格计算参数
                            {
                                Aergs = new PriceDetailArg();
                                Aergs.MaterialId = Convert.ToInt32(m["MaterialId_id"]);
                                Aergs.MaterialMasterId = Convert.ToInt32(materialInfo["msterID"]);
                                Aergs.AuxProp = ((DynamicObject)m["AuxpropId"]);
                                Aergs.AuxPropId = Convert.ToInt32(m["AuxpropId_id"]);//辅助属性ID
                                // Quantity, tax rate and the pricing and material price units let
                                // the service return a price in the line's pricing unit.
                                Aergs.Qty = Convert.ToDecimal(m["Qty"]);//计价数量
                                Aergs.Row = iRow;//行号，收集结果时做匹配用
			                    Aergs.TaxRate = Convert.ToDecimal(m["TaxRate"].ToString());//税率
			                    Aergs.UnitId = Convert.ToInt32(m["UnitId_Id"]);//计价单位
			                    Aergs.MaterialPriceUnitId = Convert.ToInt32(m["PriceUnitId_Id"]);//物料价格计量单位
                                priceArgs.PriceDetailArg.Add(Aergs);
                            }                         
                        }
                    }
                    if (priceArgs.PriceListIds.Count > 0)
                    {
                        // One service call per bill returns results, each tagged with the Row that
                        // was sent in its request.
                        List<PriceResult> priceResultList = ServiceFactory.GetPriceService(this.Context).GetPurPriceArray(this.Context, priceArgs);
	                    // Bill amount, all-amount, tax and _LC totals are reset before the lines
	                    // are summed in.
	                    finance[0]["BillAmount"] = 0;
	                    // Without this reset, totals carried over from conversion would be counted
	                    // twice once the lines are added back in below.
	                    finance[0]["BillAllAmount"] = 0;
	                    finance[0]["BillTaxAmount"] = 0;
	                    finance[0]["BillAmount_LC"] = 0;
	                    finance[0]["BillAllAmount_LC"] = 0;
	                    finance[0]["BillTaxAmount_LC"] = 0;
	                    // Records the lines written in the priced loop, so the second loop does
	                    // not add them a second time.
	                    HashSet<int> pricedRows = new HashSet<int>();
                        foreach (var prResult in priceResultList)
                        {
                            iRow = prResult.Row;
	                        if ((DynamicObject)finance[0]["SettleCurrID"] != null)
	                        {
		                        // Digits are re-read for each result from the settlement currency.
		                        // For example, PriceDigits 4 rounds 12.34565 to 12.3457 with
		                        // MidpointRounding.AwayFromZero.
		                        iRound = int.Parse(((DynamicObject)finance[0]["SettleCurrID"])["PriceDigits"].ToString());
		                        rRound = int.Parse(((DynamicObject)finance[0]["SettleCurrID"])["AmountDigits"].ToString());
	                        }
                            // Lines priced at 0 keep their converted values, which are added to the
                            // totals after this loop.
                            if (prResult.Price != 0)
                            {
                                pricedRows.Add(iRow);
		                        // Service prices are rounded to price digits before anything is
		                        // derived from them, so line amounts are built from the rounded
		                        // prices.
		                        Enter[iRow]["Price"] = Math.Round(prResult.Price,iRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["TaxPrice"] = Math.Round(prResult.TaxPrice,iRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["SysPrice"] = Math.Round(prResult.DefaultPrice,iRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["DownPrice"] = Math.Round(prResult.LowerPrice,iRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["UpPrice"] = Math.Round(prResult.UpperPrice,iRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["PriceUnitId_Id"] = prResult.PriceUnitId;
                                Enter[iRow]["TaxRate"] = prResult.TaxRate;
		                        Enter[iRow]["PriceCoefficient"] = prResult.PriceRatio;
		                        // Amount is Price × Qty and Amount_LC is Amount × ExchangeRate,
		                        // both rounded to amount digits. Example: Price 12.5, Qty 3 and
		                        // ExchangeRate 7 give Amount 37.50 and Amount_LC 262.50.
		                        Enter[iRow]["Amount"] = Math.Round(Convert.ToDecimal(Enter[iRow]["Price"]) * Convert.ToDecimal(Enter[iRow]["Qty"]),rRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["Amount_LC"] = Math.Round(Convert.ToDecimal(Enter[iRow]["Amount"]) * Convert.ToDecimal(finance[0]["ExchangeRate"]),rRound, MidpointRounding.AwayFromZero);
		                        // IsIncludedTax is compared as the string "True", so the net price
		                        // starts from TaxPrice on tax-inclusive bills and from Price
		                        // otherwise.
		                        if (finance[0]["IsIncludedTax"].ToString() == "True")
		                        {
		                            // DiscountRate is a percentage: a TaxPrice of 14.125 with a
		                            // DiscountRate of 10 gives 14.125 × 0.9 = 12.7125.
		                            Enter[iRow]["TaxNetPrice"] = Math.Round(Convert.ToDecimal(Enter[iRow]["TaxPrice"]) * (1 - Convert.ToDecimal(Enter[iRow]["DiscountRate"]) / 100), iRound, MidpointRounding.AwayFromZero);
		                        }
		                        else
		                        {
		                            Enter[iRow]["TaxNetPrice"] = Math.Round(Convert.ToDecimal(Enter[iRow]["Price"]) * (1 - Convert.ToDecimal(Enter[iRow]["DiscountRate"]) / 100), iRound, MidpointRounding.AwayFromZero);
		                        }
		                        // AllAmount is built from the tax price, so it is the
		                        // tax-inclusive line amount.
		                        Enter[iRow]["AllAmount"] = Math.Round(Convert.ToDecimal(Enter[iRow]["TaxPrice"]) * Convert.ToDecimal(Enter[iRow]["Qty"]),rRound, MidpointRounding.AwayFromZero);
		                        Enter[iRow]["AllAmount_LC"] = Math.Round(Convert.ToDecimal(Enter[iRow]["AllAmount"]) * Convert.ToDecimal(finance[0]["ExchangeRate"]),rRound, MidpointRounding.AwayFromZero);
		                        // TaxAmount is taken from Price × Qty × TaxRate / 100 rather than
		                        // from the rounded Amount: 12.5 × 3 × 13 / 100 = 4.875, which
		                        // rounds to 4.88.
		                        Enter[iRow]["TaxAmount"] = Math.Round(Convert.ToDecimal(Enter[iRow]["Price"]) * Convert.ToDecimal(Enter[iRow]["Qty"]) * Convert.ToDecimal(Enter[iRow]["TaxRate"]) / 100,rRound, MidpointRounding.AwayFromZero);
                                Enter[iRow]["TaxAmount_LC"] = Math.Round(Convert.ToDecimal(Enter[iRow]["TaxAmount"]) * Convert.ToDecimal(finance[0]["ExchangeRate"]), rRound, MidpointRounding.AwayFromZero);
                                // Each total is rounded again after every addition, so it always
                                // stays at amount digits.
                                finance[0]["BillTaxAmount"] = Math.Round(Convert.ToDecimal(finance[0]["BillTaxAmount"]) + Convert.ToDecimal(Enter[iRow]["TaxAmount"]), rRound, MidpointRounding.AwayFromZero);
		                        finance[0]["BillAmount"] = Math.Round(Convert.ToDecimal(finance[0]["BillAmount"]) + Convert.ToDecimal(Enter[iRow]["Amount"]),rRound, MidpointRounding.AwayFromZero);
		                        finance[0]["BillAllAmount"] = Math.Round(Convert.ToDecimal(finance[0]["BillAllAmount"]) + Convert.ToDecimal(Enter[iRow]["AllAmount"]),rRound, MidpointRounding.AwayFromZero);
		                        finance[0]["BillTaxAmount_LC"] = Math.Round(Convert.ToDecimal(finance[0]["BillTaxAmount_LC"]) + Convert.ToDecimal(Enter[iRow]["TaxAmount_LC"]),rRound, MidpointRounding.AwayFromZero);
		                        finance[0]["BillAmount_LC"] = Math.Round(Convert.ToDecimal(finance[0]["BillAmount_LC"]) + Convert.ToDecimal(Enter[iRow]["Amount_LC"]),rRound, MidpointRounding.AwayFromZero);
		                        finance[0]["BillAllAmount_LC"] = Math.Round(Convert.ToDecimal(finance[0]["BillAllAmount_LC"]) + Convert.ToDecimal(Enter[iRow]["AllAmount_LC"]),rRound, MidpointRounding.AwayFromZero);
	                        }
                        }
                        // Unpriced lines keep their converted values, which still count in the totals.
                        for (int i = 0; i < Enter.Count; i++)
                        {
                            // Lines already summed in the priced loop are skipped. Lines with no
                            // result, a zero price or no material fall through to be summed here.
                            if (pricedRows.Contains(i))
                            {
                                continue;
                            }
                            // These additions use the stored line values without rounding.
                            finance[0]["BillTaxAmount"] = Convert.ToDecimal(finance[0]["BillTaxAmount"]) + Convert.ToDecimal(Enter[i]["TaxAmount"]);
                            finance[0]["BillAmount"] = Convert.ToDecimal(finance[0]["BillAmount"]) + Convert.ToDecimal(Enter[i]["Amount"]);
                            finance[0]["BillAllAmount"] = Convert.ToDecimal(finance[0]["BillAllAmount"]) + Convert.ToDecimal(Enter[i]["AllAmount"]);
                            finance[0]["BillTaxAmount_LC"] = Convert.ToDecimal(finance[0]["BillTaxAmount_LC"]) + Convert.ToDecimal(Enter[i]["TaxAmount_LC"]);
                            finance[0]["BillAmount_LC"] = Convert.ToDecimal(finance[0]["BillAmount_LC"]) + Convert.ToDecimal(Enter[i]["Amount_LC"]);
                            finance[0]["BillAllAmount_LC"] = Convert.ToDecimal(finance[0]["BillAllAmount_LC"]) + Convert.ToDecimal(Enter[i]["AllAmount_LC"]);
                        }
                    }
                }
            }
        }
    }
}
