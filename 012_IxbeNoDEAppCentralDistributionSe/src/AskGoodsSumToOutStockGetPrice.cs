/*
 * Prices the delivery outbound bills produced by converting summed goods requests, once conversion
 * has finished. AfterConvert first fills the receiving and settlement organisations through their
 * business relations and maps each stock organisation to a supplier. It then runs InitGetPrice on
 * every bill head and finally copies owner data onto every entry line. InitGetPrice sets the
 * stocker, carrier, customer, price list and surcharge list, and unless PayStatus is 1 it runs
 * GetAddtion, GetRefCost and getFinCost in that order. The CDPriceSrc field is shared across
 * bills: InitGetPrice may overwrite it per bill, and GetRefCost reads it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("要货申请汇总下推配送出库单单据转化取价插件")]
    public class AskGoodsSumToOutStockGetPrice : AbstractConvertPlugIn
    {
        /// <summary>
        /// Price-source code read by GetRefCost. It starts as A and changes only when a stock
        /// organisation's profile returns something other than FALSE; a value set for one bill
        /// stays on this instance for later bills.
        /// </summary>
        private string CDPriceSrc = "A";//销售价格来源方式

        /// <summary>
        /// Property keys used to index bill data; SettleOrgIdORM and CarrierIDORM also get an _id
        /// suffix to read the raw id.
        /// </summary>
        private string StockOrgIdORM = "StockOrgId";
        private string RecORgIdORM = "FRecOrgId";
        private string CorrespondOrgIdORM = "CorrespondOrgId";

        private string SettleOrgIdORM = "SettleOrgID";
        private string RecSettleOrgIdOrgIdORM = "RecSettleOrgId";
        private string CarrierIDORM = "CarrierID";

        /// <summary>
        /// 转换完成后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            //先修改创建组织id以及业务关联关系
            var dataEntities = e.Result.FindByEntityKey("FBillHead");

            //更新收货组织
            var recField = e.TargetBusinessInfo.GetField("FRecOrgId");
            // Builds the field key FRecSettleOrgId by putting F in front of the property name; the
            // OrgField cast is needed for its OrgBizRel, which drives the relation lookup below.
            var orgField = e.TargetBusinessInfo.GetField(RecSettleOrgIdOrgIdORM.Insert(0, "F")) as OrgField;

            var settOrgField = e.TargetBusinessInfo.GetField("FSettleOrgID");
            var settleOrgField = e.TargetBusinessInfo.GetField("FSettleOrgID") as OrgField;

            // The organisation ids are de-duplicated, so the relation lookup gets each receiving
            // organisation once per batch.
            var orgIdList = dataEntities.Select(x => x[RecORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // The distinct stock organisations of the bills. They are the source for the
            // settlement-organisation relation and also the keys of the supplier map, so this list
            // holds stock organisation ids.
            var settleOrgIdList = dataEntities.Select(x => x[StockOrgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // The first call fills the receiving settlement organisation from each receiving
            // organisation, and the second fills FSettleOrgID from the stock organisation. Both
            // run before the per-bill loops below.
            DEConvertServiceHelper.SetRelationOrgByOrg(Context, dataEntities, orgIdList, recField, orgField, orgField.OrgBizRel);
            DEConvertServiceHelper.SetRelationOrgByOrg(Context, dataEntities, settleOrgIdList, settOrgField, settleOrgField, settleOrgField.OrgBizRel);
            // Map from stock organisation id to supplier id; InitGetPrice uses it to set the
            // carrier.
            Dictionary<long, long> dicOrgToSupplier = new Dictionary<long, long>();

            foreach (var settleId in settleOrgIdList)
            {
                // The stock organisation id is passed as both arguments. A result of -1 is
                // skipped, so that organisation gets no map entry and its bills keep their
                // converted carrier.
                long sipID = DEConvertServiceHelper.GetSupplierByOrgId(Context, settleId, settleId);

                if (sipID != -1)
                {
                    // Add throws on a duplicate key. The ids in settleOrgIdList are themselves
                    // distinct, so each key is added once.
                    dicOrgToSupplier.Add(settleId, sipID);
                }
            }
            // Pricing runs for every bill before the owner loop below, because that loop reads
            // CarrierID_id, which InitGetPrice may replace with the mapped supplier.
            foreach (var billHeadData in dataEntities)
            {
                InitGetPrice(billHeadData, e.TargetBusinessInfo, e.Context, dicOrgToSupplier);
            }
            

            //再填充冗余成列信息或是制单人信息
            foreach (var billHeadData in dataEntities)
            {
                // Index 0 of SAL_OUTSTOCKFIN is read without a check, so each bill is expected to
                // have at least one financial row.
                var sallist = (DynamicObjectCollection)billHeadData["SAL_OUTSTOCKENTRY"];
                //订货单位
                var custOwnerid = (long)billHeadData[CarrierIDORM + "_id"];//源单的订货单位ID
                // The header carrier id becomes the owner supplier of every line. The direct
                // (long) unbox requires CarrierID_id to be stored as a long.
                var EOwnerSupplerId = (DynamicObject)CommonServiceHelper.GetDynamicObjectValue(Context, "FEOwnerSupplierId", custOwnerid.ToString(), e.TargetBusinessInfo);
                //订货单位所属组织（公司）
                var custsalOrgid = (long)(billHeadData["SAL_OUTSTOCKFIN"] as DynamicObjectCollection)[0][SettleOrgIdORM + "_id"];//收款组织源是库存组织
                // The owner organisation comes from the settlement organisation of the first
                // financial row; it is loaded once per bill and shared by all of that bill's
                // lines.
                var OwnerOrgId = (DynamicObject)CommonServiceHelper.GetDynamicObjectValue(Context, "FOwnerOrgId", custsalOrgid.ToString(), e.TargetBusinessInfo);

                foreach (var detail in sallist)
                {
                    // Both the _id value and the loaded object are set, so the raw id and the
                    // referenced object agree; the same pair pattern is used throughout this
                    // class.
                    detail["EOwnerSupplierId_id"] = custOwnerid;
                    detail["EOwnerSupplierId"] = EOwnerSupplerId;
                    detail["OwnerOrgId_id"] = custsalOrgid;
                    detail["OwnerOrgId"] = OwnerOrgId;
                }
            }
        }

        /// <summary> 调用配送取价方式，计算价格
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="businessInfo"></param>
        public void InitGetPrice(Kingdee.BOS.Core.ExtendedDataEntity billHeadData, BusinessInfo businessInfo, Context cxt, Dictionary<long, long> dicOrgToSupplier)
        {
            var StockOrg = (DynamicObject)billHeadData[StockOrgIdORM];
            var RecOrg = (DynamicObject)billHeadData[RecORgIdORM];
            var Correspond = (DynamicObject)billHeadData[CorrespondOrgIdORM];

            // Without a stock organisation the bill is left as converted: no price source,
            // stocker, carrier, price list or prices.
            if (StockOrg == null) { return; }
            var StockOrgId = Convert.ToInt64(StockOrg["id"]);
            // The profile is read per stock organisation, and FALSE in any casing leaves the
            // previous CDPriceSrc in place. Example: profile B for the first bill and FALSE for
            // the second prices both bills with B.
            var CDPriceSrc = CommonServiceHelper.GetSystemProfile(Context, StockOrgId, "DE_SCMS_SystemParameter", "FRGCDPriceSrc", false).ToString();
            if (CDPriceSrc.ToUpper() != "FALSE")
            {
                this.CDPriceSrc = CDPriceSrc;
            }
            //取ID 库存员
            var StockerId = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetUserOperatorId(Context, Context.UserId, StockOrgId, "WHY");
            // The stocker is resolved from the current user within the stock organisation. It is
            // set before the receiving-organisation check, so it is filled even when that check
            // returns.
            billHeadData["StockerID_id"] = StockerId;
            billHeadData["StockerID"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FStockerID", StockerId.ToString(), businessInfo);

            // Bills without a receiving organisation stop here, with no carrier, customer, price
            // list or prices.
            if (RecOrg == null) { return; }


            #region 默认取承运商
            // The carrier is replaced only when AfterConvert found a supplier for this stock
            // organisation.
            if (dicOrgToSupplier.ContainsKey(StockOrgId))
            {
                billHeadData["CarrierID_id"] = dicOrgToSupplier[StockOrgId];
                billHeadData["CarrierID"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FCarrierID", dicOrgToSupplier[StockOrgId].ToString(), businessInfo);
            }
            #endregion
            // The price list, surcharge list and pay status all live on the first financial row.
            var sallist = (DynamicObjectCollection)billHeadData["SAL_OUTSTOCKFIN"];

            // The receiving organisation id is passed as the second organisation to both the
            // price-list and surcharge-list lookups.
            var SettorgId_id = Convert.ToInt64(RecOrg["id"]);
            

            DynamicObject mCustomerID;

            // The customer is set only when a corresponding organisation exists, and it is looked
            // up from that organisation within the stock organisation.
            if (Correspond != null)
            {
                var CorrespondOrg = Convert.ToInt64(Correspond["id"]);
                //配送客户
                var Custmor = DEConvertServiceHelper.GetCustmorByOrgId(Context, CorrespondOrg, StockOrgId);
                mCustomerID = CommonServiceHelper.GetDynamicObjectValue(Context, "FCustomerID", Custmor.ToString(), businessInfo);
                billHeadData["CustomerID_id"] = Custmor;
                billHeadData["CustomerID"] = mCustomerID;
            }



            var Date = Convert.ToDateTime(billHeadData["DATE"]);

            // Takes the first matching price list, and FirstOrDefault yields 0 when none matches.
            // That id is written to CDPriceListId_id even when it is 0, while the object and the
            // tax flag are set only when the lookup returns an object.
            long Cdpid = PriceServiceHelper.GetPriceList(Context, StockOrgId, SettorgId_id, Date, 1).FirstOrDefault();
            sallist[0]["CDPriceListId_id"] = Cdpid;
            var mCDPriceListId = CommonServiceHelper.GetDynamicObjectValue(Context, "FCDPriceListId", Cdpid.ToString(), businessInfo);
            if (mCDPriceListId != null)
            {
                sallist[0]["CDPriceListId"] = mCDPriceListId;
                // The tax-inclusive flag is copied from the price list; GetRefCost passes
                // IsIncludedTax on to the price setter.
                sallist[0]["IsIncludedTax"] = mCDPriceListId["IsIncludedTax"];
            }

            #region 根据配送价格目录取附加费目录信息
            var AddtionListId = PriceServiceHelper.GetAddtionList(Context, StockOrgId, SettorgId_id, Date, 1).FirstOrDefault();

            // A value of 0 means no surcharge list. The surcharge fields then stay as converted,
            // and GetAddtion is skipped below.
            if (AddtionListId != 0)
            {
                sallist[0]["CDAddtionListId_id"] = AddtionListId;
                sallist[0]["CDAddtionListId"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FCDAddtionListId", AddtionListId.ToString(), businessInfo);
            }
            #endregion

            #region 最后取价格数据，并算金额 如果是立即生成则不取价格
            //立即生成
            if (sallist[0].GetDynamicValue("PayStatus", 0) == 1)
            {
                // PayStatus 1 stops here: the lists are set, but no surcharges, prices or totals
                // are computed.
                return;
            }
            //取附加费费率和额
            if (AddtionListId != 0)
            {
                // Surcharges come first, then prices; getFinCost runs last because it sums the
                // line amounts.
                GetAddtion(billHeadData,cxt);
            }
            //取汇总价或单价数据
            GetRefCost(billHeadData, businessInfo, cxt);

            //算财务各种金额信息及冗余信息
            getFinCost(billHeadData);
            #endregion

        }
        /// <summary> 计算交货通知（源单）的各种金额合计
        /// </summary>
        /// <param name="billHeadData"></param>
        private void getFinCost(Kingdee.BOS.Core.ExtendedDataEntity billHeadData)
        {
            var Detailcol = (DynamicObjectCollection)billHeadData["SAL_OUTSTOCKENTRY"];
            var SalesInvoices = ((DynamicObjectCollection)billHeadData["SAL_OUTSTOCKFIN"])[0];
            // Each _LC total below is the matching total multiplied by this rate.
            decimal ExchangeRate = Convert.ToDecimal(SalesInvoices["ExchangeRate"]);//汇率
            decimal DetailAmount = 0;
            decimal DetailTaxAmount = 0;
            decimal DetailTolAmount = 0;
            // Sums Amount, TaxAmount and AllAmount over all lines, and an empty entry collection
            // gives zeros. Example: AllAmount 100 and 50, OutStockFee 20 and ExchangeRate 2 give
            // BillAllAmount 150, BillAllAmount_LC 300, SumAmount 170 and SumAmount_LC 340.
            foreach (var item in Detailcol)
            {
                DetailAmount += Convert.ToDecimal(item["Amount"]);
                DetailTaxAmount += Convert.ToDecimal(item["TaxAmount"]);
                DetailTolAmount += Convert.ToDecimal(item["AllAmount"]);
            }
            SalesInvoices["BillAmount"] = DetailAmount;
            SalesInvoices["BillTaxAmount"] = DetailTaxAmount;
            SalesInvoices["BillAllAmount"] = DetailTolAmount;
            SalesInvoices["BillAmount_LC"] = DetailAmount * ExchangeRate;
            SalesInvoices["BillTaxAmount_LC"] = DetailTaxAmount * ExchangeRate;
            SalesInvoices["BillAllAmount_LC"] = DetailTolAmount * ExchangeRate;

            // SumAmount adds OutStockFee to the AllAmount total only; BillAllAmount does not
            // include the fee.
            var SumAmount = DetailTolAmount + Convert.ToDecimal(SalesInvoices["OutStockFee"]);
            SalesInvoices["SumAmount"] = SumAmount;
            SalesInvoices["SumAmount_LC"] = SumAmount * ExchangeRate;
        }

        /// <summary> 取汇总价或单价数据
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="cxt"></param>
        /// <param name="businessInfo"></param>
        private void GetRefCost(Kingdee.BOS.Core.ExtendedDataEntity billHeadData, Kingdee.BOS.Core.Metadata.BusinessInfo businessInfo, Context cxt)
        {
            // All branches call the same price setter with the same entity and field keys. They
            // differ only in the price-list argument (CDPriceListId or an empty string) and in the
            // number and order of calls. In A the empty-string call comes first, then
            // CDPriceListId; any code other than A to D sets no prices.
            if (CDPriceSrc == "A")
            {
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                   "",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");//配送信息连通库存核算价创建时候即取价
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                  "CDPriceListId",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");
            }
            else if (CDPriceSrc == "B")
            {
                // B reverses the order of A, so the CDPriceListId call comes first and the
                // empty-string call second.
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                  "CDPriceListId",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                   "",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");
            }
            else if (CDPriceSrc == "C")
            {
                // C makes only the call with CDPriceListId.
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                  "CDPriceListId",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");
            }
            else if (CDPriceSrc == "D")
            {
                // D makes only the call with the empty-string price-list argument.
                StockConvertPriceExt.SetCurrentOutStockPrice(
                  this,
                  billHeadData,
                  businessInfo,
                  cxt,
                  "SAL_OUTSTOCKENTRY",
                  "SAL_OUTSTOCKFIN",
                  "STOCKORGID",
                  "MATERIALID",
                  "DATE",
                  "OWNERID",
                  "STOCKID",
                  "Lot",
                  "auxPropId",
                  "REALQTY",
                  "BASEUNITQTY",
                  "PRICE",
                   "",
                  "PRICEUNITID",
                  "PriceUnitQty",
                  "IsIncludedTax",
                  "TaxRate",
                  "OutStock");
            }
        }
        /// <summary> 得到附加费费率和额
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="cxt"></param>
        private void GetAddtion(Kingdee.BOS.Core.ExtendedDataEntity billHeadData, Context cxt)
        {
            var addtionarg = new Core.Args.AddtionArgs();
            Core.Args.AddtionDetailArg addtiondetailarg;
            var StockOrg = (DynamicObject)billHeadData["StockOrgId"];
            // The stock organisation and the bill date scope the surcharge calculation.
            addtionarg.StockOrgID = Convert.ToInt32(StockOrg["id"]);
            var salOutStockEntity = billHeadData["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            var salOutStockFinEntity = billHeadData["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
            addtionarg.BillDate = Convert.ToDateTime(billHeadData["Date"].ToString());
            var AddtionList = salOutStockFinEntity[0]["CDAddtionListId"] as DynamicObject;
            // Without a surcharge list object, AddtionListId keeps its default. InitGetPrice calls
            // this method only after setting a nonzero list id.
            if (AddtionList != null)
            {
                addtionarg.AddtionListId = Convert.ToInt32(AddtionList["id"]);
            }
            // row counts every entry, skipped ones included, so Row in each argument and result
            // equals the index in SAL_OUTSTOCKENTRY. Example: base quantities 5, 0 and 3 send rows
            // 0 and 2, and results go back to entries 0 and 2.
            int row = 0;
            foreach (var item in salOutStockEntity)
            {
                var mMaterialId = (DynamicObject)item["MaterialId"];
                // Lines without a material or with a base quantity of zero get no surcharge
                // request.
                if (mMaterialId != null && Convert.ToDecimal(item["BaseUnitQty"]) != 0)
                {
                    addtiondetailarg = new Core.Args.AddtionDetailArg();
                    addtiondetailarg.MaterialId = Convert.ToInt64(item["MaterialId_id"]);
                    addtiondetailarg.MaterialMasterId = Convert.ToInt64(mMaterialId["msterID"]);
                    addtiondetailarg.BaseQty = Convert.ToDecimal(item["BaseUnitQty"]);
                    addtiondetailarg.Row = row;
                    var wMLot = item["Lot"];
                    // A loaded lot object supplies its Number. Otherwise the lot text is used, and
                    // a null text becomes "0".
                    if (wMLot is DynamicObject && wMLot != null)
                    {
                        var Lot = wMLot as DynamicObject;
                        addtiondetailarg.LotNo = Lot["Number"].ToString();
                    }
                    else
                    {
                        addtiondetailarg.LotNo = (item["Lot_Text"] == null) ? "0" : (item["Lot_Text"].ToString());
                    }
                    var AuxPropId = item["AuxPropId"];
                    // A null aux property sends id 0 and leaves AuxProp unset; otherwise both the
                    // object and its Id are sent.
                    if (AuxPropId == null)
                    {
                        addtiondetailarg.AuxPropId = 0;
                    }
                    else
                    {
                        var dyAuxPropId = AuxPropId as DynamicObject;
                        addtiondetailarg.AuxProp = dyAuxPropId;
                        addtiondetailarg.AuxPropId = Convert.ToInt64(dyAuxPropId["Id"]);
                    }
                    addtionarg.AddtionDetailArg.Add(addtiondetailarg);
                }
                row++;

            }
            //计算费率和额
            var addtionresult = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetAddtionListArray(cxt, addtionarg);
            // Results are written back by Row, and entries that get no result keep their existing
            // surcharge rate and price.
            foreach (var item in addtionresult)
            {
                var rowIndex = item.Row;
                salOutStockEntity[rowIndex]["AddtionRate"] = item.AddtionRate;
                salOutStockEntity[rowIndex]["AddtionPrice"] = item.AddtionPrice;
            }
        }
    }
}
