/*
 * Runs after a store return bill is converted into a sales return stock bill, and fills in each
 * converted bill head in three steps. It first sets the return customer from the receiving and
 * stock organizations. It then builds one price request for all detail rows, asks the dispatch
 * price service for prices, and rewrites the tax rate and amounts on rows whose returned tax rate
 * differs. Last, it sums the row amounts into the bill totals on the financial entry, so that step
 * must come after repricing. The detail collection SAL_RETURNSTOCKENTRY and the first row of
 * SAL_RETURNSTOCKFIN are shared by the pricing and totalling steps.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.Core.SCM.SAL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.CentralDistribution.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using IxbeNo.DE.Core.Args;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 门店退货单下推配送退货单单据转化取默认仓的客户
    /// </summary>
    [Description("门店退货单下推配送退货单单据转化取默认客户插件")]
    public class DRBToInstockGetCustomerId : AbstractConvertPlugIn
    {
        /// <summary>
        /// Inventory filter for one price detail. The five placeholders take, in order, the
        /// material master id, the stock organization id, the owner and stock values read by
        /// TryParse, and the lot master id. It is used only when no price list was found for the
        /// row.
        /// </summary>
        private const string WHERECLAUSEFORMAT2 = " FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4}";

        /// <summary>
        /// Handles every bill head produced by the conversion. For each one the order is customer,
        /// then row prices, then header totals, because getFinCost reads the Amount, TaxAmount and
        /// AllAmount values that repricing may rewrite.
        /// </summary>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            ExtendedDataEntity[] rows = e.Result.FindByEntityKey("FBillHead");

            foreach (var item in rows)
            {
                //设值_客户
                this.InitSetSuplier(item, e.TargetBusinessInfo, e.Context);

                // Passes the same keys as the defaults, including CDPriceListId, which puts the
                // price service call into its price list mode.
                this.SetCurrentReturnStockPrice(
                          item,
                          e.TargetBusinessInfo,
                          e.Context, "SAL_RETURNSTOCKENTRY",
                    "SAL_RETURNSTOCKFIN", "STOCKORGID", "MATERIALID", "DATE", "OWNERID",
                    "STOCKID", "Lot", "AuxPropId",
                    "RealQty", "BaseunitQty", "Price",
                    "CDPriceListId", "UNITID", "PriceUnitQty");
                getFinCost(item);
            }
        }



        /// <summary>
        /// 设值_客户
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="businessInfo"></param>
        /// <param name="cxt"></param>
        private void InitSetSuplier(ExtendedDataEntity billHeadData, BusinessInfo businessInfo, Context cxt)
        {

            // The customer is set only when both the stock organization and the receiving
            // organization are filled; otherwise RetcustId stays as the conversion left it.
            var StockOrg = billHeadData["StockOrgId"] as DynamicObject;
            var RecOrgId = billHeadData["FRecOrgId"] as DynamicObject;
            if (StockOrg != null)
            {
                long orgId = Convert.ToInt32(StockOrg["id"]);
                if (RecOrgId != null)
                {
                    long RetOrognId = Convert.ToInt32(RecOrgId["id"]);
                    // The customer id comes from the pair of receiving organization and stock
                    // organization. Both the id field and the loaded base data object are written,
                    // so the reference and its display data agree.
                    long FCustId = DEConvertServiceHelper.GetCustmorByOrgId(this.Context, RetOrognId, orgId);
                    var FCustObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FRetcustId", FCustId.ToString(), businessInfo);

                    billHeadData["RetcustId_id"] = FCustId;
                    billHeadData["RetcustId"] = FCustObj;
                }
            }
        }

        /// <summary>
        /// 带出获取单据价格
        /// </summary>
        /// <param name="billHeadData">单据Y</param>
        /// <param name="businessInfo">单据业务信息v</param>
        /// <param name="cxt">上下文v</param>
        /// <param name="detailEntryORM">单据体标识</param>
        /// <param name="FINEntryORM">财务信息标识</param>
        /// <param name="headStockOrgORM">申请库存组织标识</param>
        /// <param name="materialORM">物料标识</param>
        /// <param name="dateORM">日期标识</param>
        /// <param name="ownerORM">货主标识</param>
        /// <param name="stockORM">仓库标识</param>
        /// <param name="lotORM">批号标识</param>
        /// <param name="auxPropIdOrm">辅助属性标识</param>
        /// <param name="detailQtyORM">出库实收数量标识</param>
        /// <param name="detailBaseUnitQtyORM">基本单位数量标识</param>
        /// <param name="detailReferencePrice">参考价格标识</param>
        /// <param name="priceListORM">价目表标识</param>
        /// <param name="detailFPRICEUNITIDORM">价格单位标识</param>
        /// <param name="FPRICEUNITIDQTYORM">计价单位数量标识</param>
        private void SetCurrentReturnStockPrice(
            ExtendedDataEntity billHeadData,
            BusinessInfo businessInfo,
            Context cxt,
            string detailEntryORM = "SAL_RETURNSTOCKENTRY",
            string FINEntryORM = "SAL_RETURNSTOCKFIN",
            string headStockOrgORM = "STOCKORGID",
            string materialORM = "MATERIALID",
            string dateORM = "DATE",
            string ownerORM = "OWNERID",
            string stockORM = "STOCKID",
            string lotORM = "Lot",
            string auxPropIdOrm = "AuxPropId",
            string detailQtyORM = "RealQty",
            string detailBaseUnitQtyORM = "BaseunitQty",
            string detailReferencePrice = "Price",
            string priceListORM = "CDPriceListId",
            string detailFPRICEUNITIDORM = "UNITID",
            string FPRICEUNITIDQTYORM = "PriceUnitQty")
        {
            // Order matters: TryParse returns values in this order, so strResult[0] is the
            // material, [1] the owner and [2] the stock, which matches the WHERECLAUSEFORMAT2
            // arguments.
            var listMaterialDatas
                = new List<string>()
                {
                    materialORM,
                    ownerORM,
                    stockORM,
                };

            // A bill with no detail collection is left unpriced.
            if (billHeadData[detailEntryORM] == null)
            {
                return;
            }

            var stockOrgId = Convert.ToInt64(billHeadData[headStockOrgORM + "_id"]);
            // One request collects every qualifying row, so the price service is called once per
            // bill rather than once per row.
            var priceArgs = new PriceArgs()
            {
                StockOrgID = stockOrgId,
                BillDate = Convert.ToDateTime(billHeadData[dateORM]),
            };

            Func<long, long, string, int, string, decimal, PriceDetailArg>

                getPriceDetailArg = (orgID, mId, mMstId, rIdx, lNo, dQty) =>
                {
                    return new PriceDetailArg()
                    {
                        StockOrgID = orgID,
                        MaterialId = mId,
                        MaterialMasterId = Convert.ToInt32(mMstId),
                        Row = rIdx,
                        LotNo = lNo,
                        Qty = dQty,
                    };
                };

            DynamicObjectCollection entrys = billHeadData[detailEntryORM] as DynamicObjectCollection;
            // Only the first financial row is used; it holds the bill-level tax-included flag, the
            // exchange rate and the price list.
            DynamicObject Finentrys = (billHeadData[FINEntryORM] as DynamicObjectCollection)[0];
            foreach (DynamicObject row in entrys)
            {
                // Seq is 1-based, so a row with Seq 3 becomes index 2. The Row of each price
                // result is later used as an index into entrys, which relies on Seq matching the
                // row's position.
                var rowIndex = Convert.ToInt32(row["Seq"]) - 1;
                decimal baseUnitQty = Convert.ToDecimal(row[detailBaseUnitQtyORM]);
                var lotValue = row[lotORM];
                // "0" means no lot. It stays unless the lot lookup or the lot object supplies
                // values.
                string lotText = "0";
                string lotTextMName = "0";
                // A text lot is resolved through GetLotID by lot number, material master id and
                // stock organization. If nothing is found, both values keep "0".
                if (lotValue is string && !string.IsNullOrWhiteSpace(lotValue.ToString()))
                {
                    var lot = CommonServiceHelper.GetLotID(cxt, lotValue.ToString(), (row[materialORM] as DynamicObject)["msterID"].ToString(), stockOrgId.ToString());
                    if (lot.Count > 0)
                    {
                        lotText = lotValue.ToString();
                        lotTextMName = lot[0]["FMASTERID"].ToString();
                    }

                }
                else if (lotValue is DynamicObject && lotValue != null)
                {
                    var lot = lotValue as DynamicObject;
                    lotText = lot["Number"].ToString();
                    lotTextMName = lot["msterID"].ToString();
                }
                else
                {
                    lotText = "0"; //"无批号"
                    lotTextMName = "0";
                }

                // Without an auxiliary property, the id is 0 and the object is null.
                var auxPropValue = row[auxPropIdOrm];
                DynamicObject auxProp = null;
                long auxPropId = 0;
                if (auxPropValue == null)
                {
                    auxPropId = 0;
                }
                else
                {
                    auxProp = auxPropValue as DynamicObject;
                    auxPropId = Convert.ToInt64(auxProp["Id"]);
                }

                List<string> strResult;
                List<string> strFinResult;

                // stockParsed needs material, owner and stock all filled. flagFin needs the
                // material and a price list on the financial row, both read by their ID property.
                // A row is added to the request if either one succeeds.
                bool stockParsed = TryParse(businessInfo, row, listMaterialDatas, out strResult, rowIndex);
                bool flagFin = TryParse2(businessInfo, row, Finentrys, new List<string>() { materialORM, priceListORM }, out strFinResult, rowIndex, "ID");

                if (stockParsed || flagFin)
                {
                    long materialId = long.Parse((row[materialORM] as DynamicObject)["ID"].ToString());
                    // When a price list was found, the inventory filter is empty and the price
                    // list id is used. Otherwise the filter limits pricing to the row's material,
                    // organization, owner, stock and lot.
                    var item = getPriceDetailArg(stockOrgId, materialId, strResult[0], rowIndex, lotText, baseUnitQty);
                    item.StockInventoryWhere = flagFin ? string.Empty : string.Format(WHERECLAUSEFORMAT2, strResult[0], stockOrgId, strResult[1], strResult[2], lotTextMName);
                    item.TaxRate = Convert.ToDecimal(row["TaxRate"]);
                    item.AuxProp = auxProp;
                    item.AuxPropId = auxPropId;
                    // PriceListId belongs to the whole request, so each added row overwrites it
                    // and the value from the last added row is the one sent.
                    priceArgs.PriceListId = flagFin ? Convert.ToInt32(strFinResult[1]) : 0;
                    priceArgs.PriceDetailArg.Add(item);
                }
            }

            bool isIncludedTax = Convert.ToBoolean(Finentrys["IsIncludedTax"]); //单据头含税标识
            decimal exchangeRate = Convert.ToDecimal(Finentrys["ExchangeRate"]); //单据头汇率

            //价目表标识为CDPriceListId时为true
            bool tmpbPriceListORM = false;
            // Only the key CDPriceListId turns on the flag passed to the price service.
            if (priceListORM == "CDPriceListId")
            {
                tmpbPriceListORM = true;
            }
            var results = PriceServiceHelper.GetDispatchPriceArray(cxt, priceArgs, tmpbPriceListORM);  //获取单据实体所有行的优惠前

            // When the service returns no rows, the detail rows keep their converted values and
            // only getFinCost runs afterwards.
            if (results.Count == 0)  //没获取到直接return
            {
                return;
            }

            //重新赋值当前行
            foreach (var item in results)
            {
                var rowIdx = item.Row;
                decimal baseUnitQty = Convert.ToDecimal(entrys[rowIdx][detailBaseUnitQtyORM]);
                decimal realQty = Convert.ToDecimal(entrys[rowIdx][detailQtyORM]);
                // Rows with zero real quantity are not recalculated.
                if (realQty == 0) //实收数量
                {
                    continue;
                }

                var materialObj = entrys[rowIdx][materialORM] as DynamicObject;
                if (materialObj == null) { continue; }
                var materialId = Convert.ToInt64(materialObj["Id"]);

                var findItem = item;
                decimal taxRate = findItem.TaxRate; //税率
                decimal currTaxRate = Convert.ToDecimal(entrys[rowIdx]["TaxRate"]); //是否取物料上税率

                // A returned tax rate of 0, or one equal to the row's current rate, leaves the row
                // untouched. Only a different nonzero rate triggers recalculation.
                if (taxRate == 0 || currTaxRate == taxRate)
                {
                    continue;
                }
                #region 重赋值单价,计算折让价,计算折让，		
                entrys[rowIdx]["TaxRate"] = taxRate;  //根据取价接口返回默认税率

                decimal price = Convert.ToDecimal(entrys[rowIdx][detailReferencePrice]); //参考价格
                decimal taxPrice = Convert.ToDecimal(entrys[rowIdx]["TAXPRICE"]); //含税价格
                decimal unitQty = Convert.ToDecimal(entrys[rowIdx][FPRICEUNITIDQTYORM]); //折算基本单位数量 
                /* 重算数据，含税单价，计价数量还是取原单据里的值
                 * 此价格为用户手工编辑价格或其他价格方式获取到的价格
                 * 此价格不会自动按税率重新计算 */
                entrys[rowIdx]["BefDisAmt"] = price * unitQty;   //折让前金额 = 价格 * 折算基本单位
                entrys[rowIdx]["BefDisAllAmt"] = taxPrice * unitQty; //折让前价税合计 = 含税价格 * 折算基本单位
                // Tax-included bills keep the tax price and derive the rest. For example, tax
                // price 11.3, pricing quantity 10 and rate 13 give a total of 113, an amount of
                // 113 / 1.13 = 100, tax of 13 and a unit price of 10. With exchange rate 7 the
                // local amount is 700.
                if (isIncludedTax)  //含税
                {
                    // A zero tax price leaves this row's amounts as they were.
                    if (taxPrice != 0)
                    {
                        var allAmount = taxPrice * unitQty;
                        entrys[rowIdx]["Amount"] = allAmount / ((taxRate / 100) + 1); //金额=价税合计/（税率/100+1）
                        entrys[rowIdx]["TaxAmount"] = allAmount - (allAmount / ((taxRate / 100) + 1));  //税额=价税合计-金额
                        entrys[rowIdx]["AllAmount"] = allAmount;   //价税合计
                        /*汇率=1情况，防止精度丢失情况*/
                        entrys[rowIdx]["Amount_LC"] = (allAmount / ((taxRate / 100) + 1)) * exchangeRate; //金额=价税合计/（税率/100+1）
                        entrys[rowIdx]["TaxAmount_LC"] = (allAmount - (allAmount / ((taxRate / 100) + 1))) * exchangeRate; //税额=价税合计-金额
                        entrys[rowIdx]["AllAmount_LC"] = allAmount * exchangeRate; //价税合计
                                                                                   //换算出未税单价
                        entrys[rowIdx][detailReferencePrice] = taxPrice / ((taxRate / 100) + 1);
                        // Overwrites the value set above, so on tax-included bills the
                        // pre-discount amount is the tax-exclusive amount.
                        entrys[rowIdx]["BefDisAmt"] = allAmount / ((taxRate / 100) + 1); //折让前金额
                    }
                }
                else //不含税
                {
                    // Tax-excluded bills keep the unit price. For example, price 10, quantity 10
                    // and rate 13 give an amount of 100, tax of 13, a total of 113 and a tax price
                    // of 11.3. A zero price leaves the row unchanged.
                    if (price != 0)
                    {
                        var sumAmount = price * unitQty;
                        entrys[rowIdx]["Amount"] = sumAmount;
                        entrys[rowIdx]["TaxAmount"] = sumAmount * taxRate / 100;
                        entrys[rowIdx]["AllAmount"] = sumAmount * ((taxRate / 100) + 1);
                        entrys[rowIdx]["Amount_LC"] = sumAmount * exchangeRate;
                        entrys[rowIdx]["TaxAmount_LC"] = sumAmount * exchangeRate * taxRate / 100;
                        entrys[rowIdx]["AllAmount_LC"] = sumAmount * exchangeRate * ((taxRate / 100) + 1);
                        entrys[rowIdx]["TAXPRICE"] = price * ((taxRate / 100) + 1);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 带出汇总价格部分
        /// </summary>
        /// <param name="billHeadData"></param>

        private void getFinCost(ExtendedDataEntity billHeadData)
        {
            // Totals are summed over every detail row, whether recalculated or not, and written to
            // the first financial row. Local-currency totals are the sums times the bill exchange
            // rate; for example, a total of 113 at rate 7 gives 791.
            DynamicObjectCollection entrys = billHeadData["SAL_RETURNSTOCKENTRY"] as DynamicObjectCollection;
            DynamicObject Finentrys = (billHeadData["SAL_RETURNSTOCKFIN"] as DynamicObjectCollection)[0];
            decimal exchangeRate = Convert.ToDecimal(Finentrys["ExchangeRate"]); //单据头汇率
            decimal BillAmount = 0; //本位币折前金额
            decimal BillTaxAmount = 0; //税额
            decimal BillAllAmount = 0; //总金额
            foreach (DynamicObject row in entrys)
            {
                BillAmount += Convert.ToDecimal(row["Amount"]);
                BillTaxAmount += Convert.ToDecimal(row["TaxAmount"]);
                BillAllAmount += Convert.ToDecimal(row["AllAmount"]);
            }
            Finentrys["BillAmount"] = BillAmount;
            Finentrys["BillTaxAmount"] = BillTaxAmount;
            Finentrys["BillAllAmount"] = BillAllAmount;
            Finentrys["BillAmount_LC"] = BillAmount * exchangeRate;
            Finentrys["BillTaxAmount_LC"] = BillTaxAmount * exchangeRate;
            Finentrys["BillAllAmount_LC"] = BillAllAmount * exchangeRate;
        }
        /// <summary>
        /// 尝试解析唯一码，得到特定字段
        /// </summary>
        /// <param name="businessInfo"></param>
        /// <param name="entryRow"></param>
        /// <param name="objFieldList"></param>
        /// <param name="result"></param>
        /// <param name="rowIndex"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        static bool TryParse(BusinessInfo businessInfo,
                            DynamicObject entryRow,
                            List<string> objFieldList,
                            out List<string> result,
                            int rowIndex,
                            string propertyName = "msterID")
        {
            // Reads the given property of each listed base-data field. At the first empty field it
            // stops and returns false, so result holds only the values read before that field.
            bool parsed = true;
            result = new List<string>();
            foreach (var field in objFieldList)
            {
                var info = businessInfo.GetField("F" + field);
                var fieldValue = entryRow[field];

                if (fieldValue == null)
                {
                    parsed = false;
                    break;
                }

                result.Add((fieldValue as DynamicObject)[propertyName].ToString());
            }
            return parsed;
        }

        /// <summary>
        /// 尝试解析唯一码(带价格编码)，得到特定字段
        /// </summary>
        /// <param name="businessInfo"></param>
        /// <param name="entryRow"></param>
        /// <param name="Finobj"></param>
        /// <param name="objFieldList"></param>
        /// <param name="result"></param>
        /// <param name="rowIndex"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        static bool TryParse2(BusinessInfo businessInfo,
                        DynamicObject entryRow,
                        DynamicObject Finobj,
                        List<string> objFieldList,
                        out List<string> result,
                        int rowIndex,
                        string propertyName = "msterID")
        {
            // Reads the first key from the detail row and the second from the financial row. It
            // returns true only if both are filled, and result then holds two values. An empty
            // second key or an empty second value returns false after one value has already been
            // added.
            bool parsed = true;
            result = new List<string>();
            var info = businessInfo.GetField("F" + objFieldList[0]);
            var fieldValue = entryRow[objFieldList[0]];

            if (fieldValue == null)
            {
                parsed = false;
                return parsed;
            }

            result.Add((fieldValue as DynamicObject)[propertyName].ToString());

            if (objFieldList[1] == "")
            {
                parsed = false;
                return parsed;
            }
            info = businessInfo.GetField("F" + objFieldList[1]);
            fieldValue = Finobj[objFieldList[1]];

            if (fieldValue == null)
            {
                parsed = false;
                return parsed;
            }

            result.Add((fieldValue as DynamicObject)[propertyName].ToString());

            return parsed;
        }
    }
}
