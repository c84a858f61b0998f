/*
 * Builds store goods-request documents and maintains the outbound stock documents (SAL_OUTSTOCK)
 * used in central distribution. addNewApplyEntity turns each estimate row into one new request
 * header with entry lines. It numbers all the bills in one batch and saves them together.
 * CancelGetMaterialEstimate deletes outbound or request records by ID, but only when none of them
 * has status 'C'. The private helpers each work on one outbound document object: SetValuenewRow
 * fills an entry row, GetRefCost chooses the price lookups, GetAddtion writes surcharge values
 * back to entry rows, and getFinCost totals the entry amounts into the finance sub-header.
 */
using IxbeNo.DE.Core.SCM;
using Kingdee.BOS;
using Kingdee.BOS.Business.Bill;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 门店请货服务
    /// </summary>
    public partial class UnitsApplyGoodsService: IUnitsApplyGoodsService
    {
        /// <summary>
        /// 新增一张门店请货单
        /// </summary>
        public List<long> addNewApplyEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS)
        {
            // The operating user ID is written as both creator and applicant on every header built
            // below.
            long lOpUserID = ctx.UserId;
            long lOrgID = ctx.CurrentOrganizationInfo.ID;
            DateTime nowDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            // The metadata of form DE_SCMS_ApplyGools supplies the dynamic object type for the new
            // headers, so every field name set below must exist in that form.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "DE_SCMS_ApplyGools", true) as FormMetadata;
            BusinessInfo info = meta.BusinessInfo;

            // One bill number is requested per input row in a single call, and
            // billNoInfos[indexAdd] pairs them by position; e.g. 3 input rows get 3 numbers, and
            // the second row takes billNoInfos[1].
            int billCount = validEntryRowS.Count();
            List<BillNoInfo> billNoInfos = common.GetBillNo(ctx, "DE_SCMS_ApplyGools", billCount, null);

            // The array is sized to the input count, filled in input order by the loop, and saved
            // in one call at the end.
            DynamicObject[] addApplyGoodes = new DynamicObject[billCount];

            //获取用户id
            long userOptid = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetUserOperatorId(ctx, lOpUserID, lOrgID, "WHY");

            //获取默认币别
            JSONObject defaultCurrency = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(ctx, lOrgID);
            // When the organisation has no default currency, both values stay 0 and the header
            // currency fields are left unset.
            long lDefaultCurrecyId = 0, lExchangeType = 0;
            if (defaultCurrency != null)
            {
                lDefaultCurrecyId = Convert.ToInt64(defaultCurrency["FCyForID"]);
                lExchangeType = Convert.ToInt64(defaultCurrency["FRateType"]);

            }

            int indexAdd = 0;

            // Each input row becomes exactly one header, even when every one of its sub-rows is
            // skipped for zero quantity.
            foreach (DynamicObject eachrow in validEntryRowS)
            {
                long lApplyOrgID = Convert.ToInt64(eachrow["EstimateOrgId_Id"]);
                DateTime dtArrivalDate = Convert.ToDateTime(eachrow["ApplyDate"]);
                DateTime dtOutDate = Convert.ToDateTime(eachrow["OutDate"]);
                DynamicObject newApplyGoods = new DynamicObject(info.GetDynamicObjectType());
                DynamicObjectCollection newEntitys = newApplyGoods["FEntity"] as DynamicObjectCollection;

                // New headers get status "Z"; CancelGetMaterialEstimate refuses to delete records
                // whose status is 'C'.
                newApplyGoods["DocumentStatus"] = "Z";

                //取消状态都默认为"未取消"
                newApplyGoods["CancelStatus"] = CancelStatus.A.ToString();
                newApplyGoods["CloseStatus"] = CancelStatus.A.ToString();

                newApplyGoods["CreatorId_Id"] = lOpUserID;
                newApplyGoods["ApplicantId_Id"] = lOpUserID;

                newApplyGoods["CreateDate"] = DateTime.Now;
                newApplyGoods["AppDate"] = DateTime.Now;

                // The applying organisation is used as both the application org and the receiving
                // org.
                newApplyGoods["ApplicationOrgId_Id"] = lApplyOrgID;
                newApplyGoods["ReceiveOrgId_Id"] = lApplyOrgID;
                // The dispatch org is looked up through the business relation of type 1999 for the
                // applying org; ExecuteScalar's default of 0 means the header gets dispatch org 0
                // when no relation row exists.
                string sql = string.Format(@" SELECT TOBE.FRELATIONORGID FROM t_org_bizrelation TOB 
                  INNER JOIN T_ORG_BIZRELATIONENTRY TOBE ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID WHERE FBRTYPEID = 1999 AND FORGID = {0}", lApplyOrgID);
                long lDispatchOrgID = DBUtils.ExecuteScalar<long>(ctx, sql, 0);
                newApplyGoods["DispatchOrgId_Id"] = lDispatchOrgID;//调拨方门店组织

                newApplyGoods["RequestType"] = "Material"; //申请类别
                newApplyGoods["BillTypeID_Id"] = "773a85294c4441f9a30c794dd8249aea";
                newApplyGoods["BillNo"] = billNoInfos[indexAdd].BillNo;

                //币别相关
                if (defaultCurrency != null)
                {
                    newApplyGoods["CurrencyId_Id"] = lDefaultCurrecyId;
                    newApplyGoods["ExchangeTypeId_Id"] = lExchangeType;
                    // The rate is fixed at 1 because the base currency is set to the same default
                    // currency as the transaction currency.
                    newApplyGoods["FExchangeRate"] = 1;
                    newApplyGoods["FCurrencyIdBase_Id"] = lDefaultCurrecyId;
                }

                DynamicObjectCollection estimateRows = eachrow["EstimateSubEntity"] as DynamicObjectCollection;
                // lineIndex advances only for kept lines, so Seq has no gaps; e.g. sub-rows with
                // quantities 5, 0 and 3 become lines with Seq 1 and 2.
                int lineIndex = 1;
                foreach (DynamicObject estimateRow in estimateRows)
                {
                    decimal decRealApplyQty = Convert.ToDecimal(estimateRow["RealApplyQty"]);
                    // Sub-rows with a real apply quantity of exactly zero produce no entry line.
                    if (decRealApplyQty == 0)
                    {
                        continue;
                    }
                    decimal decRealApplyBaseQty = Convert.ToDecimal(estimateRow["RealApplyBaseQty"]);
                    long baseUnitID = Convert.ToInt64(estimateRow["BaseUnitid_ID"]);
                    DynamicObject objMaterial = estimateRow["MaterialId"] as DynamicObject;
                    long lMaterialId = Convert.ToInt64(objMaterial["Id"]);
                    long lUnitID = Convert.ToInt64(estimateRow["UnitID_id"]);

                    //设置应请货行
                    DynamicObject newEntity = new DynamicObject(newEntitys.DynamicCollectionItemPropertyType);
                    newEntity["Seq"] = lineIndex;
                    // SuggestPurDate takes the row's ApplyDate, while ArrivalDate takes its
                    // OutDate.
                    newEntity["SuggestPurDate"] = dtArrivalDate;
                    newEntity["ArrivalDate"] = dtOutDate;

                    // Both the material object and its Id are set, so the line carries the loaded
                    // material data as well as the key.
                    newEntity["MaterialId"] = objMaterial;
                    newEntity["MaterialId_Id"] = lMaterialId;
                    newEntity["UnitID_id"] = lUnitID;
                    // The price unit is set to the same unit as the request unit.
                    newEntity["PriceUnitID_id"] = lUnitID;
                    newEntity["BaseUnitid_ID"] = baseUnitID;



                    newEntity["MRPTerminateStatus"] = CancelStatus.A.ToString();
                    newEntity["MRPCloseStatus"] = CancelStatus.A.ToString();

                    // The base quantity fills both base-quantity fields, and the real apply
                    // quantity fills both the requested and the approved quantity.
                    newEntity["FBaseUnitQty"] = decRealApplyBaseQty;
                    newEntity["FApplyBaseQty"] = decRealApplyBaseQty;
                    newEntity["ReqQty"] = decRealApplyQty;
                    newEntity["ApproveQty"] = decRealApplyQty;

                    // Takes the first element of DEBD_MaterialDining, so the material must carry
                    // at least one such entry.
                    DynamicObject objMaterialBase = (objMaterial["DEBD_MaterialDining"] as DynamicObjectCollection)[0];

                    DynamicObject objFCDOrgId = objMaterialBase["FCDOrgId"] as DynamicObject;
                    // The line's dispatch org is set only when the material has an FCDOrgId;
                    // otherwise the field keeps its default.
                    if (objFCDOrgId != null)
                    {
                        newEntity["FDispatchOrgIdDetail_Id"] = Convert.ToInt64(objFCDOrgId["Id"]);
                    }

                    // The auxiliary unit comes from the first MaterialStock entry, and the aux
                    // fields are filled only when that unit is present.
                    DynamicObject objMaterialStock = (objMaterial["MaterialStock"] as DynamicObjectCollection)[0];
                    DynamicObject objStockUnit = objMaterialStock["AuxUnitID"] as DynamicObject;

                    //辅助单位
                    if (objStockUnit != null)
                    {
                        long lStockUnitId = Convert.ToInt64(objStockUnit["Id"]);

                        long materialMasterId = Convert.ToInt64(objMaterial["MsterId"]);
                        // The converter is keyed by material master ID, base unit and aux unit;
                        // ConvertQty turns the base quantity into the aux quantity, which both aux
                        // quantity fields receive.
                        var stockuniView = getUnitConvert(ctx, materialMasterId, baseUnitID, lStockUnitId);
                        newEntity["FAuxUnitID_Id"] = lStockUnitId;
                        newEntity["FExtAuxUnitID_Id"] = lStockUnitId;
                        newEntity["FAuxQty"] = stockuniView.ConvertQty(decRealApplyBaseQty, "");
                        newEntity["FExtAuxQty"] = stockuniView.ConvertQty(decRealApplyBaseQty, "");
                    }

                    newEntitys.Add(newEntity);
                    lineIndex++;
                }

                addApplyGoodes[indexAdd] = newApplyGoods;
                indexAdd++;
            }
            // All headers are saved in one call.
            BusinessDataServiceHelper.Save(ctx, addApplyGoodes);


            // Ids are read back from the saved objects in array order, so the returned list
            // matches the order of the input rows.
            List<long> lAddIds = addApplyGoodes.Select(s => Convert.ToInt64(s["Id"])).ToList();

            return lAddIds;
        }

        /// <summary>
        /// 取消物料预估
        /// </summary>
        public bool CancelGetMaterialEstimate(Context ctx, string FIDStrings, string Type)
        {
            // The result is true only when no matched record has status 'C' and the delete
            // statement was built.
            bool isDelSuccess = false;
            string sql = "";
            // The ID string is split on commas, and each part is trimmed of spaces and single
            // quotes; only parts that parse as long are kept. E.g. "'12', 34,abc" becomes "12,34",
            // so only digits reach the SQL text.
            string safeIds = string.Join(",", (FIDStrings ?? "").Split(',')
                .Select(s => { long id; return long.TryParse(s.Trim().Trim('\''), out id) ? id.ToString() : null; })
                .Where(s => s != null));
            string whereStr = string.Format(" where fid in ({0}) ", safeIds);

            // A Type equal to CDDocStatus.A targets the outbound stock tables; any other value
            // targets the goods-request tables.
            if (Type == CDDocStatus.A.ToString())
            {
                // A single outbound header with status 'C' in the set blocks deletion of the whole
                // set.
                sql = $"select count(1) from T_SAL_OUTSTOCK {whereStr} and FDocumentStatus = 'C';";
                var checkIsExsit = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                if (checkIsExsit == 0)
                {
                    // The header, finance and entry tables are deleted in one batch by the same
                    // fid filter.
                    sql = $"DELETE T_SAL_OUTSTOCK {whereStr} DELETE T_SAL_OUTSTOCKFIN {whereStr} DELETE T_SAL_OUTSTOCKENTRY {whereStr} ;";
                    isDelSuccess = true;
                }
            }
            else
            {
                sql = $"select count(1) from T_SCMS_ApplyGools {whereStr} and FDocumentStatus = 'C';";
                var checkIsExsit = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                if (checkIsExsit == 0)
                {
                    // The request header and its entry table are deleted together by the same fid
                    // filter.
                    sql = $"DELETE T_SCMS_ApplyGools {whereStr} DELETE T_SCMS_ApplyGoolsEntry {whereStr} ;";
                    isDelSuccess = true;
                }
            }

            // When the check found a 'C' record, sql still holds the count query, so this call
            // reruns that query and deletes nothing.
            DBUtils.Execute(ctx, sql);

            return isDelSuccess;
        }
        /// <summary>
        /// 设置拆分后数据值
        /// </summary>
        private void SetValuenewRow(Context ctx, DynamicObject newRow, long lMaterialId, long lUnitId, long lBaseUnitId, long lPriceUnitId, decimal doDeductQty, decimal doDeductBaseQty, long useOrgID,
            long settleOrgID, long suplierId, DateTime arrivalDate, DynamicObject dMaterialId, UnitConvert rateP, BusinessInfo info, int j)
        {

            // The caller's j becomes the row's Seq.
            newRow["Seq"] = j;
            newRow["MaterialId"] = dMaterialId;
            newRow["MaterialId_Id"] = lMaterialId;
            newRow["UnitID_id"] = lUnitId;
            newRow["BaseUnitid_ID"] = lBaseUnitId;
            newRow["PriceUnitId_Id"] = lPriceUnitId;
            // The base quantity fills the base and price-base quantities, and the deducted
            // quantity fills both the must and the real quantity.
            newRow["BaseUnitQty"] = doDeductBaseQty;
            newRow["PRICEBASEQTY"] = doDeductBaseQty;
            newRow["MustQty"] = doDeductQty;
            newRow["RealQty"] = doDeductQty;
            // The price-unit quantity is derived from the base quantity through the caller's rateP
            // converter.
            newRow["PriceUnitQty"] = rateP.ConvertQty(doDeductBaseQty, "");
            // Aux unit fields are filled only when the first MaterialStock entry has an AuxUnitID;
            // both aux quantities come from the same conversion of the base quantity.
            DynamicObject dMaterialStock = (dMaterialId["MaterialStock"] as DynamicObjectCollection)[0];
            DynamicObject objAuxUnitID = dMaterialStock["AuxUnitID"] as DynamicObject;
            if (objAuxUnitID != null)
            {
                long lUnitID_AuxUnitID = Convert.ToInt64(objAuxUnitID["Id"]);

                var stockuniView = getUnitConvert(ctx, Convert.ToInt64(dMaterialId["MsterId"]), lBaseUnitId, lUnitID_AuxUnitID);
                newRow["AuxUnitID_Id"] = lUnitID_AuxUnitID;
                newRow["ExtAuxUnitId_Id"] = lUnitID_AuxUnitID;
                newRow["AuxUnitQty"] = stockuniView.ConvertQty(doDeductBaseQty, "");
                newRow["ExtAuxUnitQty"] = stockuniView.ConvertQty(doDeductBaseQty, "");
            }
            // Keeper and owner are both set to useOrgID, while OwnerOrgID separately takes
            // settleOrgID.
            newRow["KeeperTypeID"] = "BD_KeeperOrg";
            newRow["KeeperID_id"] = useOrgID;
            newRow["OwnerTypeID"] = "BD_OwnerOrg";
            newRow["OwnerID_id"] = useOrgID;
            newRow["APPLYDATE"] = DateTime.Now;
            newRow["ArrivalDate"] = arrivalDate;
            // Every row gets the fixed tax rate 17.
            newRow["TaxRate"] = 17;
            newRow["EOwnerSupplierId_id"] = suplierId;
            newRow["OwnerOrgID_id"] = settleOrgID;

            // Stock, stock status and location are set only when the first MaterialStock entry
            // names a StockId.
            DynamicObject objStockInfo = (dMaterialId["MaterialStock"] as DynamicObjectCollection)[0];
            var objtSock = objStockInfo["StockId"] as DynamicObject;
            //库存信息赋值
            if (objtSock != null)
            {
                newRow["StockID"] = objtSock;
                newRow["StockID_id"] = Convert.ToInt64(objtSock["id"]);
                string sql = "SELECT fDefStockStatusId FROM t_BD_Stock WHERE FSTOCKID = " + Convert.ToInt64(objtSock["id"]).ToString();
                // The stock's default status is read from t_BD_Stock; 10000 is used when no row is
                // found.
                newRow["StockStatusID_id"] = DBUtils.ExecuteScalar<long>(ctx, sql, 10000);

                DynamicObject objStockPlaceId = (dMaterialId["MaterialStock"] as DynamicObjectCollection)[0]["StockPlaceId"] as DynamicObject;
                // The stock location is set only when the material's stock data has a
                // StockPlaceId.
                if (objStockPlaceId != null)
                {
                    newRow["StockLocID_id"] = Convert.ToInt64(objStockPlaceId["id"]);
                }
            }
            // The category is always taken from the first MaterialBase entry, so the material must
            // have one.
            newRow["CategoryID_id"] = Convert.ToInt64((dMaterialId["MaterialBase"] as DynamicObjectCollection)[0]["CategoryID_id"]);
        }
        /// <summary>
        /// 获取出库成本
        /// </summary>
        private void GetRefCost(DynamicObject billHeadData, BusinessInfo businessInfo, Context cxt, string CDPriceSrc)
        {
            // The price source decides which SetCurrentOutStockPrice calls run and in what order.
            // The calls differ only in the price-list field argument, "CDPriceListId" or empty.
            // For A, the empty form runs first and the price-list form second. A value other than
            // A to D runs nothing.
            if (CDPriceSrc == CDPriceSrcCode.A.ToString())
            {
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN",
                        "STOCKORGID",
                        "MATERIALID", "DATE",
                        "OWNERID", "STOCKID",
                        "Lot", "auxPropId",
                        "REALQTY", "BASEUNITQTY",
                        "PRICE", "",
                        "PRICEUNITID", "PriceUnitQty", null);
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN",
                        "STOCKORGID",
                        "MATERIALID", "DATE",
                        "OWNERID", "STOCKID",
                        "Lot", "auxPropId",
                        "REALQTY", "BASEUNITQTY",
                        "PRICE", "CDPriceListId",
                        "PRICEUNITID", "PriceUnitQty", null);
            }
            else if (CDPriceSrc == CDPriceSrcCode.B.ToString())
            {
                // B runs the same two calls as A in reverse order: price list first, then the
                // empty form.
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN", "STOCKORGID",
                        "MATERIALID", "DATE",
                        "OWNERID", "STOCKID", "Lot",
                        "auxPropId", "REALQTY", "BASEUNITQTY",
                        "PRICE", "CDPriceListId",
                        "PRICEUNITID", "PriceUnitQty", null);
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN", "STOCKORGID",
                        "MATERIALID", "DATE",
                        "OWNERID", "STOCKID", "Lot",
                        "auxPropId", "REALQTY", "BASEUNITQTY",
                        "PRICE", "",
                        "PRICEUNITID", "PriceUnitQty", null);
            }
            else if (CDPriceSrc == CDPriceSrcCode.C.ToString())
            {
                // C runs only the price-list form.
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN", "STOCKORGID",
                        "MATERIALID", "DATE",
                        "OWNERID", "STOCKID", "Lot",
                        "auxPropId", "REALQTY", "BASEUNITQTY",
                        "PRICE", "CDPriceListId",
                        "PRICEUNITID", "PriceUnitQty", null);
            }
            else if (CDPriceSrc == CDPriceSrcCode.D.ToString())
            {
                // D runs only the form with an empty price-list field.
                SetCurrentOutStockPrice(billHeadData, businessInfo, cxt, "SAL_OUTSTOCKENTRY",
                        "SAL_OUTSTOCKFIN", "STOCKORGID",
                        "MATERIALID", "DATE", "OWNERID",
                        "STOCKID", "Lot", "auxPropId",
                        "REALQTY", "BASEUNITQTY", "PRICE",
                        "", "PRICEUNITID", "PriceUnitQty", null);
            }
        }
        /// <summary>
        /// 获取附加费
        /// </summary>
        private void GetAddtion(DynamicObject billHeadData, Context cxt)
        {
            // Collects one argument per entry row that has a material and non-zero base and real
            // quantity, sends them in one request, then writes the results back by row.
            int rowIndex = 0;
            AddtionArgs addtionArgs = new AddtionArgs();
            addtionArgs.StockOrgID = Convert.ToInt64(billHeadData["StockOrgId_id"]);
            AddtionDetailArg addtionDetailArg;
            DynamicObjectCollection FEntity = billHeadData["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            DynamicObjectCollection FIN_SUBHEAD = billHeadData["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
            addtionArgs.BillDate = Convert.ToDateTime(billHeadData["Date"].ToString());
            // The surcharge list ID is read from the first finance sub-header row.
            addtionArgs.AddtionListId = Convert.ToInt64(FIN_SUBHEAD[0]["CDAddtionListId_id"]);
            foreach (DynamicObject eachrow in FEntity)
            {
                // Row is stored as Seq - 1 and later used as an index into FEntity, so Seq must
                // match the row's 1-based position; e.g. Seq 3 maps to FEntity[2].
                rowIndex = Convert.ToInt32(eachrow["Seq"]) - 1;
                DynamicObject m = (DynamicObject)eachrow["MaterialId"];
                if (m != null)
                {
                    // Rows with a zero base or real quantity are not sent, so they get no
                    // surcharge values written.
                    if (Convert.ToDecimal(eachrow["BaseUnitQty"]) != 0 && Convert.ToDecimal(eachrow["RealQty"]) != 0)
                    {
                        addtionDetailArg = new AddtionDetailArg();
                        addtionDetailArg.MaterialId = Convert.ToInt64(eachrow["MaterialId_id"]);
                        addtionDetailArg.MaterialMasterId = Convert.ToInt64(m["msterID"]);
                        addtionDetailArg.BaseQty = Convert.ToDecimal(eachrow["BaseUnitQty"]);
                        addtionDetailArg.Row = rowIndex;
                        object LotObj = eachrow["Lot"];
                        // The lot may be a base-data object, in which case its Number is used, or
                        // plain text; a missing lot text becomes "0".
                        if (LotObj is DynamicObject && LotObj != null)//有可能批号基础资料
                        {
                            DynamicObject LotInfo = LotObj as DynamicObject;
                            addtionDetailArg.LotNo = LotInfo["Number"].ToString();
                        }
                        else
                        {
                            addtionDetailArg.LotNo = eachrow["Lot_Text"] == null ? "0" : eachrow["Lot_Text"].ToString();//批号文本
                        }
                        // With no auxiliary property, AuxPropId is 0; otherwise both the object
                        // and its Id are passed on.
                        object auxPropInfo = eachrow["AuxPropId"];
                        if (auxPropInfo == null)
                        {
                            addtionDetailArg.AuxPropId = 0;
                        }
                        else
                        {
                            DynamicObject auxProp = auxPropInfo as DynamicObject;
                            addtionDetailArg.AuxProp = auxProp;  //辅助属性，用来获取辅助属性成本
                            addtionDetailArg.AuxPropId = Convert.ToInt64(auxProp["Id"]);
                        }
                        addtionArgs.AddtionDetailArg.Add(addtionDetailArg);
                    }
                }
            }
            int detailRowIndex = 0;
            //获取附加费列表，并设置附加费率和价格
            List<AddtionResult> results = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetAddtionListArray(cxt, addtionArgs);
            // Each result is written to the row it names; rows without a result keep their
            // existing AddtionRate and AddtionPrice.
            foreach (AddtionResult result in results)
            {
                detailRowIndex = result.Row;
                FEntity[detailRowIndex]["AddtionRate"] = result.AddtionRate;
                FEntity[detailRowIndex]["AddtionPrice"] = result.AddtionPrice;
            }
        }
        /// <summary>
        /// 计算财务成本
        /// </summary>
        private void getFinCost(DynamicObject billHeadData)
        {
            // Sums the entry Amount, TaxAmount and AllAmount into the first finance sub-header
            // row, then stores local-currency totals by multiplying each by ExchangeRate.
            DynamicObjectCollection entitys = (DynamicObjectCollection)billHeadData["SAL_OUTSTOCKENTRY"];
            DynamicObject subHeadEntity = ((DynamicObjectCollection)billHeadData["SAL_OUTSTOCKFIN"])[0];
            decimal daoRate = Convert.ToDecimal(subHeadEntity["ExchangeRate"]); //汇率
            decimal allAmount = 0; //价税合计
            decimal taxAmount = 0; //税额
            decimal amountEx = 0; //未含税金额
            foreach (DynamicObject entity in entitys)
            {
                amountEx += Convert.ToDecimal(entity["Amount"]);
                taxAmount += Convert.ToDecimal(entity["TaxAmount"]);
                allAmount += Convert.ToDecimal(entity["AllAmount"]);
            }
            subHeadEntity["BillAmount"] = amountEx;
            subHeadEntity["BillTaxAmount"] = taxAmount;
            subHeadEntity["BillAllAmount"] = allAmount;
            // E.g. entry amounts of 100 and 50 at rate 7 give BillAmount 150 and BillAmount_LC
            // 1050.
            subHeadEntity["BillAmount_LC"] = amountEx * daoRate;
            subHeadEntity["BillTaxAmount_LC"] = taxAmount * daoRate;
            subHeadEntity["BillAllAmount_LC"] = allAmount * daoRate;
        }
    }
}
