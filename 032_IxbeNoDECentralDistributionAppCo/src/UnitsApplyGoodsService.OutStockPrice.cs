/*
 * Prices the detail rows of an outbound bill and stores or removes estimated dish sales for an
 * application. SetCurrentOutStockPrice checks each detail row with TryParse and TryParse2 and
 * turns it into a PriceDetailArg. It sends all of them in one PriceArgs call to
 * PriceServiceHelper.GetDispatchPriceArray. It then either writes the price, tax, amount and
 * local-currency fields back onto the matching rows or passes the results to a caller-supplied
 * callback. SaveApplyFoodsInfo builds a DataTable with CreateBillItemTable and bulk-inserts it
 * through SaveData, and DeleteApplyFoodsInfo removes those rows by the same GUID.
 * PrepareTaxRuleParam and getUnitConvert build tax-rule conditions and fetch unit conversion
 * rates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.BD.Contracts;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Core.Args;
using Kingdee.BOS.Business.Bill.Service.Tax;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {

        /// <summary>
        /// 按价目表取价，并计算明细行的价格与金额
        /// </summary>
        public void SetCurrentOutStockPrice(DynamicObject billHeadData, BusinessInfo businessInfo, Context cxt, 
            string detailEntryORM = "Entity", string FINEntryORM = "SAL_OUTSTOCKFIN",
            string headStockOrgORM = "STOCKORGID", string materialORM = "MATERIALID", string dateORM = "DATE",
            string ownerORM = "OWNERID", string stockORM = "STOCKID", string lotORM = "Lot", string auxPropIdORM = "auxPropId",
            string detailQtyORM = "Qty", string detailBaseUnitQtyORM = "BaseUnitQty", string detailReferencePrice = "ReferencePrice",
            string priceListORM = "CDPriceListId", string detailFPRICEUNITIDORM = "UNITID", string FPRICEUNITIDQTYORM = "PriceUnitQty", Action<List<PriceResult>> changeHandler =null)
        {
            // Order matters: stockKeys[0], [1] and [2] later stand for material, owner and stock
            // in the inventory filter.
            List<string> lsField = new List<string>() { materialORM, ownerORM, stockORM };
            PriceDetailArg priceDetailArg; // 价格查询分录行参数
            int row;
            decimal dbaseqty;
            List<string> stockKeys = null;
            List<string> priceListKeys = null;
            bool hasStockKeys, hasPriceList;
            long rowMaterialId;
            //基础信息
            long lOrgId = Convert.ToInt64(billHeadData[headStockOrgORM + "_id"]);
            // One PriceArgs is shared by all rows, so the stock organization and bill date come
            // from the header only.
            PriceArgs priceArgs = new PriceArgs()
            {
                StockOrgID = lOrgId,
                BillDate = Convert.ToDateTime(billHeadData[dateORM])
            };
            // 价格查询分录行参数
            Func<long, long, string, int, string, decimal, PriceDetailArg> func = delegate (long orgID, long mId, string mMstId, int rIdx, string lNo, decimal dQty)
            {
                // Converts the material key text to int, so a non-numeric or oversized key throws
                // here.
                return new PriceDetailArg()
                {
                    StockOrgID = orgID,
                    MaterialId = mId,
                    MaterialMasterId = Convert.ToInt32(mMstId),
                    Row = rIdx,
                    LotNo = lNo,
                    Qty = dQty
                };
            }; // 价格查询分录行参数

            // 明细行
            DynamicObjectCollection dyEntryRows = (DynamicObjectCollection)billHeadData[detailEntryORM];
            //财务信息
            DynamicObject dyFIN = ((DynamicObjectCollection)billHeadData[FINEntryORM])[0];
            object auxPropInfo;
            // A row without a lot uses "0" both as the lot number sent for pricing and as the FLOT
            // value in the inventory filter.
            string lotNumber= "0", lotMasterId = "0";
            long auxPropId = 0;
            // Each row reassigns the lot and aux property values before use, so nothing carries
            // over from the previous row.
            foreach (var entryData in dyEntryRows)
            {
                // Seq is 1-based; row becomes the 0-based index, e.g. Seq 3 gives 2. Results are
                // later matched back with dyEntryRows[result.Row], so Seq must match the row's
                // position in the collection.
                row = Convert.ToInt32(entryData["Seq"]) - 1;
                dbaseqty = Convert.ToDecimal(entryData[detailBaseUnitQtyORM]);
                auxPropInfo = entryData[lotORM];
                if (auxPropInfo != null)
                {
                    DynamicObject lotObj = auxPropInfo as DynamicObject;
                    lotNumber= lotObj["Number"].ToString();
                    lotMasterId = lotObj["msterID"].ToString();
                }
                else
                {
                    lotNumber = "0";
                    lotMasterId = "0";
                }
                // A missing aux property gives id 0 and a null AuxProp on the query argument.
                auxPropInfo = entryData[auxPropIdORM];
                DynamicObject auxPropObj = null;
                if (auxPropInfo == null)
                {
                    auxPropId = 0;
                }
                else
                {
                    auxPropObj = auxPropInfo as DynamicObject;
                    auxPropId = Convert.ToInt64(auxPropObj["Id"]);
                }

                // Succeeds only if material, owner and stock are all set. Organization objects
                // contribute their Id, other objects their msterID.
                hasStockKeys = TryParse(businessInfo, entryData, lsField, out stockKeys, row);//检查必填项
                // Succeeds only if the row's material and the price list on the financial entry
                // are both set. The "ID" property is read, so priceListKeys holds material ID then
                // price-list ID.
                hasPriceList = TryParse2(businessInfo, entryData, dyFIN, new List<string>() { materialORM, priceListORM }, out priceListKeys, row, "ID");//检查必填项
                // Rows with neither set of keys are left out of the price query and keep their
                // current values.
                if (hasStockKeys || hasPriceList)
                {
                    rowMaterialId = long.Parse(((entryData[materialORM] as DynamicObject))["ID"].ToString());
                    // stockKeys[0] is only filled when TryParse succeeded. If only TryParse2 passed
                    // and a required field was empty, indexing stockKeys can fail.
                    priceDetailArg = func(lOrgId, rowMaterialId,
                        stockKeys[0],
                        row, lotNumber, dbaseqty);
                    // With a price list the inventory filter is empty. Otherwise it filters by
                    // material, organization, owner, stock and lot master id, taken from stockKeys
                    // and the row's lot.
                    priceDetailArg.StockInventoryWhere = hasPriceList ? string.Empty : string.Format(" FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4} ", stockKeys[0], lOrgId, stockKeys[1], stockKeys[2], lotMasterId);
                    priceDetailArg.TaxRate = Convert.ToDecimal(entryData["TaxRate"]);
                    priceDetailArg.AuxProp = auxPropObj;
                    priceDetailArg.AuxPropId = auxPropId;
                    // PriceListId lives on the shared PriceArgs, so each qualifying row overwrites
                    // it and the last one decides the value sent.
                    priceArgs.PriceListId = hasPriceList ? Convert.ToInt32(priceListKeys[1]) : 0;
                    priceArgs.PriceDetailArg.Add(priceDetailArg);
                }
            }
            bool IsIncludedTax = Convert.ToBoolean(dyFIN["IsIncludedTax"]);

            decimal fExchangeRate = Convert.ToDecimal(dyFIN["ExchangeRate"]);
            bool bsetPrice = false;

            // Only the default price-list field name turns on bsetPrice. It also makes results
            // with no price unit be skipped further down.
            if (priceListORM == "CDPriceListId")
            {
                bsetPrice = true;
            }

            // 根据价目方案，查询符合条件的物料的价格
            var priceResults = PriceServiceHelper.GetDispatchPriceArray(cxt, priceArgs,bsetPrice);
            decimal dPrice, disc, dStockQty;
            // An empty result set leaves every row untouched and does not call the callback.
            if (priceResults.Count > 0)
            {
                if (changeHandler == null)
                {
                    foreach (PriceResult result in priceResults)
                    {
                        // 关联行
                        row = result.Row;
                        // Reads the row's current quantities, not the ones captured when the query
                        // was built.
                        dbaseqty = Convert.ToDecimal(dyEntryRows[row][detailBaseUnitQtyORM]);
                        dStockQty = Convert.ToDecimal(dyEntryRows[row][detailQtyORM]);
                        // Rows with zero quantity keep their old prices and amounts.
                        if (dStockQty == 0)
                        {
                            continue;
                        }
                        long materialId = 0;
                        if (dyEntryRows[row][materialORM] is DynamicObject dyMaterial)
                            materialId = Convert.ToInt64(dyMaterial["Id"]);
                        else
                            continue;

                        // With bsetPrice, a result lacking a price unit cannot be placed on a
                        // unit, so the row is skipped.
                        if ((result.PriceUnit == 0 && bsetPrice))//成本本位币价格
                        {
                            continue;
                        }
                        disc = result.TaxRate;//税率
                        dyEntryRows[row]["TaxRate"] = disc;//税率
                        dPrice = 0;//不含税价格
                        decimal dTaxPrice = 0;//含税价格
                        decimal dConvertTimes = 1;//转换系数
                        // A custom price-unit field means the price is converted to that row unit.
                        // With the default UNITID, the base-unit price is scaled by the
                        // base-to-stock quantity ratio instead.
                        if (detailFPRICEUNITIDORM != "UNITID")
                        {
                            var priceUnitValue = dyEntryRows[row][detailFPRICEUNITIDORM + "_Id"];
                            long destUnitId = 0; 
                            if (priceUnitValue != null)
                            {
                                destUnitId = Convert.ToInt64(priceUnitValue);
                            }
                            // Without both a row unit and a result unit no conversion is possible,
                            // so the row keeps its old values.
                            if (destUnitId == 0 || result.PriceUnit == 0)
                            {
                                continue;
                            }
                            // Same unit: the result price is used unchanged. Otherwise it is
                            // multiplied by the factor from the result unit to the row unit,
                            // looked up per row.
                            if (destUnitId == result.PriceUnit)
                            {
                                dPrice = result.Price;
                                dTaxPrice = result.TaxPrice; ;
                            }
                            else
                            {
                                //获取换算系数
                                dConvertTimes = SPPickMtrlServiceHelper.GetConvertTimes(cxt,result.PriceUnit, destUnitId, materialId);
                                dPrice = result.Price * dConvertTimes;
                                dTaxPrice = result.TaxPrice * dConvertTimes;
                            }
                        }
                        else
                        {
                            // e.g. base price 5, base qty 12 and stock qty 2 gives a row-unit
                            // price of 5 * 12 / 2 = 30.
                            if (dbaseqty != 0 && dStockQty != 0)
                            {
                                dPrice = result.Price * dbaseqty / dStockQty;
                                dTaxPrice = result.TaxPrice * dbaseqty / dStockQty;
                            }
                        }

                        // A zero price does not overwrite the reference price or the tax price
                        // already on the row.
                        if (dPrice != 0)
                        { 
                            dyEntryRows[row][detailReferencePrice] = dPrice;
                        }

                        if (dTaxPrice != 0)
                        {
                            dyEntryRows[row]["TAXPRICE"] = dTaxPrice;
                        }

                        // All amounts below use the price-unit quantity, not the stock or base
                        // quantity.
                        decimal dPriceQty = Convert.ToDecimal(dyEntryRows[row][FPRICEUNITIDQTYORM]);
                        decimal dAddtionRate = Convert.ToDecimal(dyEntryRows[row]["AddtionRate"]);
                        decimal dAddtionPrice = Convert.ToDecimal(dyEntryRows[row]["AddtionPrice"]);
                        // These are written even when a price is zero, so a zero price clears the
                        // before-discount amounts.
                        dyEntryRows[row]["BefDisAmt"] = dPrice * dPriceQty;
                        dyEntryRows[row]["BefDisAllAmt"] = dTaxPrice * dPriceQty;

                        decimal addtionallamount, amount;
                        // With tax included, the tax price is the base and tax is taken out of the
                        // total. Without tax, the net price is the base and tax is added on top.
                        if (IsIncludedTax)
                        {
                            if (dTaxPrice != 0)
                            {
                                // The addition rate is a percentage of the unit price and, like
                                // the addition price, is multiplied by the price quantity.
                                addtionallamount = dAddtionPrice * dPriceQty + dAddtionRate * dTaxPrice * dPriceQty / 100;
                                dyEntryRows[row]["AddtionAmount"] = addtionallamount;
                                dyEntryRows[row]["Discount"] = -addtionallamount;
                                // The discount is stored as a negative percentage of the
                                // pre-addition amount, e.g. tax price 10, qty 5 and addition 5
                                // gives -10.
                                dyEntryRows[row]["DiscountRate"] = -addtionallamount * 100 / (dTaxPrice * dPriceQty);
                                dyEntryRows[row]["TaxNetPrice"] = dTaxPrice + addtionallamount / dPriceQty;
                                amount = dTaxPrice * dPriceQty + addtionallamount;
                                // Strips tax from the gross amount, e.g. amount 113 at rate 13
                                // gives Amount 100 and TaxAmount 13.
                                dyEntryRows[row]["Amount"] = (amount / (1 + disc / 100));
                                dyEntryRows[row]["TaxAmount"] = (amount - amount / (1 + disc / 100));
                                dyEntryRows[row]["AllAmount"] = amount;
                                // Local-currency fields multiply the same figures by the financial
                                // entry's exchange rate.
                                dyEntryRows[row]["Amount_LC"] = amount / (1 + disc / 100) * fExchangeRate;
                                dyEntryRows[row]["TaxAmount_LC"] = (amount - amount / (1 + disc / 100)) * fExchangeRate;
                                dyEntryRows[row]["AllAmount_LC"] = (amount)*fExchangeRate;
                            }
                        }
                        else if (dPrice != 0)
                        {
                            // The addition rate here applies to the net price instead of the tax
                            // price.
                            addtionallamount = dAddtionPrice * dPriceQty + dAddtionRate * dPrice * dPriceQty / 100;
                            dyEntryRows[row]["AddtionAmount"] = addtionallamount;
                            dyEntryRows[row]["Discount"] = -addtionallamount;
                            dyEntryRows[row]["DiscountRate"] = -addtionallamount * 100 / (dPrice * dPriceQty);
                            dyEntryRows[row]["TaxNetPrice"] = dPrice + addtionallamount / dPriceQty;
                            // e.g. amount 100 at rate 13 gives TaxAmount 13 and AllAmount 113.
                            amount = dPrice * dPriceQty + addtionallamount;
                            dyEntryRows[row]["Amount"] = amount;
                            dyEntryRows[row]["TaxAmount"] = (amount * disc / 100);
                            dyEntryRows[row]["AllAmount"] = (amount * (1 + disc / 100));
                            dyEntryRows[row]["Amount_LC"] = amount * fExchangeRate;
                            dyEntryRows[row]["TaxAmount_LC"] = (amount * fExchangeRate * disc / 100);
                            dyEntryRows[row]["AllAmount_LC"] = (amount * fExchangeRate * (1 + disc / 100));
                        }

                    }
                }
                else {
                    // With a callback, no row field is changed here; the callback gets the full
                    // result list.
                    changeHandler(priceResults);
                }
            }
        }

        /// <summary>
        /// 保存申请单的菜品预估销量数据
        /// </summary>
        public void SaveApplyFoodsInfo(Context ctx, DynamicObjectCollection foodData, string guId)
        {
            // The column set must match the bulk-insert target table.
            DataTable dt = CreateBillItemTable(ctx, "T_TALNOVEL_APPLYGOODSINFO");
            DateTime dtNow = TimeServiceHelper.GetSystemDateTime(ctx);
            foreach (var aitem in foodData) 
            {
                // One database row per food entry, all under the same GUID so DeleteApplyFoodsInfo
                // can remove them together.
                DataRow dr = dt.NewRow();
                dr["FGUID"] = guId;
                dr["FORGID"] = Convert.ToInt64(aitem["EntityOrganization_Id"]);
                dr["FDEPTID"] = Convert.ToInt64(aitem["EntityDepartment_Id"]);
                // Every row of one call shares the same server time, read once before the loop.
                dr["FAPPLYTIME"] = dtNow ;
                dr["FESTIMATEDATE"] = Convert.ToDateTime(aitem["EntityDate"]);
                dr["FFOODID"] = Convert.ToInt64(aitem["FOODID_Id"]);
                dr["FQTY"] = Convert.ToDecimal(aitem["EstimateSaleQTY"]);
                dt.Rows.Add(dr);
            }
            // Nothing is written if foodData is empty, since SaveData inserts an empty table's
            // rows only.
            SaveData(ctx, dt);

        }

        /// <summary>
        /// 删除制定的申请单数据
        /// </summary>
        public void DeleteApplyFoodsInfo(Context ctx, string guId) 
        {
            // Removes every estimate row written under this GUID; the GUID is passed as a
            // parameter, not concatenated.
            string sql = "DELETE T_TALNOVEL_APPLYGOODSINFO WHERE FGUID = @FGUID;";
            List<SqlParam> paramList = new List<SqlParam>() { new SqlParam("@FGUID", KDDbType.String, guId) };
            DBUtils.Execute(ctx, sql, paramList);
        }

        /// <summary>
        /// 税参数构造函数
        /// </summary>
        private TaxRuleConditionParam PrepareTaxRuleParam(TaxType taxType, DynamicObject dyMaterial, long stockOrgID, DynamicObject billHeadData, BusinessInfo businessInfo)
        {
            TaxRuleConditionParam taxRuleConditionParam = new TaxRuleConditionParam();
            taxRuleConditionParam.MainBusinessOrg = Convert.ToInt32(stockOrgID);
            taxRuleConditionParam.TaxType = taxType;
            taxRuleConditionParam.Bill = businessInfo.GetForm().Id;
            // The null-conditional leaves BillType null when the header has no bill type value.
            taxRuleConditionParam.BillType = billHeadData["FBillTypeID"]?.ToString();

            if (dyMaterial != null)
            {
                taxRuleConditionParam.Material = dyMaterial["Id"].ToString();
                // Takes the tax category from the first MaterialBase entry of the material.
                taxRuleConditionParam.TaxCategoryForMaterial = ((DynamicObjectCollection)dyMaterial["MaterialBase"])[0]["TaxType_Id"].ToString();
            }

            return taxRuleConditionParam;
        }

        /// <summary>
        /// 转换并检查是否含有空数据
        /// </summary>
        private static bool TryParse(BusinessInfo businessInfo, DynamicObject entryRow, List<string> objFieldList, out List<string> result, int rowIndex,string propertyName="msterID")
        {
            bool parsed = true;
            result = new List<string>();
            object fieldValue;
            foreach (var x in objFieldList)
            {
                // The returned field is not used; only entryRow[x] decides the outcome.
                businessInfo.GetField("F" + x);
                fieldValue = entryRow[x];
                // Stops at the first empty field, so result holds only the keys read before it.
                if (fieldValue == null)
                {
                    parsed = false;
                    break;
                }
                // Organization objects are keyed by Id; other base data uses propertyName, msterID
                // by default.
                if ((fieldValue as DynamicObject).DynamicObjectType.Name.Equals("Organization"))
                {
                    result.Add((fieldValue as DynamicObject)["Id"].ToString());
                }
                else
                {
                    result.Add((fieldValue as DynamicObject)[propertyName].ToString());
                }
            }
            return parsed;
        }
        private static bool TryParse2(BusinessInfo businessInfo, DynamicObject entryRow, DynamicObject Finobj, List<string> objFieldList, out List<string> result, int rowIndex, string propertyName = "msterID")
        {
            bool parsed = true;
            result = new List<string>();
            businessInfo.GetField("F" + objFieldList[0]);
            // The first name in objFieldList is read from the detail row, the second from the
            // financial entry.
            object fieldValue = entryRow[objFieldList[0]];//物料
            if (fieldValue == null)
            {
                parsed = false;
                return parsed;
            }
            result.Add((fieldValue as DynamicObject)[propertyName].ToString());
            // An empty price-list field name counts as no price list.
            if (objFieldList[1] == "")
            {
                parsed = false;
                return parsed;
            }
            businessInfo.GetField("F" + objFieldList[1]);
            fieldValue = Finobj[objFieldList[1]];//价目表
            if (fieldValue == null)
            {
                parsed = false;
                return parsed;
            }
            // On success result holds two keys, material first and price list second.
            result.Add((fieldValue as DynamicObject)[propertyName].ToString());
            return parsed;
        }
        /// <summary>
        ///  返回转换系数对象
        /// </summary>
        /// <param name="lMsterId">物料内码</param>
        /// <param name="lsourceUnitId">来源单位</param>
        /// <param name="ldestUnitId">目标单位 </param>
        public UnitConvert getUnitConvert(Context ctx, long lMsterId, long lsourceUnitId, long ldestUnitId)
        {
            // Wraps the unit-convert service; the returned UnitConvert is passed back as is.
            IUnitConvertService unitSvc = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();
            var re = unitSvc.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs()
            {
                MasterId = lMsterId
                ,
                SourceUnitId = lsourceUnitId
                ,
                DestUnitId = ldestUnitId
            });
            return re;
        }

        private DataTable CreateBillItemTable(Context ctx, String tableName)
        {
            DataTable billItemTable = new DataTable(tableName);
            DataColumn FGUID = new DataColumn("FGUID", typeof(String));
            DataColumn FORGID = new DataColumn("FORGID", typeof(int));
            DataColumn FDEPTID = new DataColumn("FDEPTID", typeof(int));
            DataColumn FAPPLYTIME = new DataColumn("FAPPLYTIME", typeof(DateTime));
            DataColumn FESTIMATEDATE = new DataColumn("FESTIMATEDATE", typeof(DateTime));
            DataColumn FFOODID = new DataColumn("FFOODID", typeof(int));
            DataColumn FQTY = new DataColumn("FQTY", typeof(decimal));
            // Columns are added in a different order than declared; DataRow values are set by
            // name, so the order does not affect the values.
            billItemTable.Columns.Add(FGUID);
            billItemTable.Columns.Add(FORGID);
            billItemTable.Columns.Add(FDEPTID);
            billItemTable.Columns.Add(FFOODID);
            billItemTable.Columns.Add(FAPPLYTIME);
            billItemTable.Columns.Add(FESTIMATEDATE);
            billItemTable.Columns.Add(FQTY);
            return billItemTable;
        }

        /// <summary>
        /// Each table is bulk inserted separately, in the order given.
        /// </summary>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (DataTable d in dts)
            {
                DBUtils.BulkInserts(ctx, d);
            }
        }
    }
}
