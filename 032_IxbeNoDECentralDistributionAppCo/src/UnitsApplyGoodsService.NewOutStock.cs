/*
 * Builds documents from request data in two ways. The first method turns each request row into one
 * sales outbound document. It splits each material's requested base quantity across batch lots,
 * earliest expiry first, and records the shortfall on a row without a lot. The lot stock list is
 * read once and reduced in memory, so later materials and later documents only see what remains.
 * All documents are finished by GetAddtion, GetRefCost and getFinCost, saved together, and then
 * have their object type set by SQL. The second method copies given rows into one estimated dish
 * sales plan document and saves it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;
using SCMCommonServiceHelper = IxbeNo.SCM.ServiceHelper.CommonServiceHelper;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 成本单位的集体申请功能
    /// </summary>
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        /// <summary>
        /// 新增出库通知单（审核生成）
        /// </summary>
        /// <returns></returns>
        public List<long> addNewOutStockEntity(Context ctx, IEnumerable<DynamicObject> validEntryRowS)
        {
            long userId = ctx.UserId;
            long useOrgID = ctx.CurrentOrganizationInfo.ID;
            DateTime date = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            // The SAL_OUTSTOCK BusinessInfo supplies the dynamic object types for the header,
            // entry and finance rows. It is also passed to every field lookup and to
            // SetValuenewRow.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "SAL_OUTSTOCK", true) as FormMetadata;
            BusinessInfo info = meta.BusinessInfo;

            // One outbound document is built per request row. The bill numbers are fetched in the
            // same count and paired by index i in the loop below, so the returned list needs at
            // least filterCount entries.
            int filterCount = validEntryRowS.Count();
            //获取编号
            List<BillNoInfo> billNoInfo = common.GetBillNo(ctx, "SAL_OUTSTOCK", filterCount, null);
            DynamicObject[] allnewentity = new DynamicObject[filterCount];

            #region 分仓出库明细
            /*出库方案*/
            string outStockType = GetCDPriceSrcPra(ctx);
            // The system profile FRGCDPriceSrc replaces the value from GetCDPriceSrcPra unless it
            // is the text "False". The result reaches GetRefCost after all documents are built.
            string strProfileGet = CommonServiceHelper.GetSystemProfile(ctx, useOrgID, "DE_SCMS_SystemParameter", "FRGCDPriceSrc", false).ToString();
            // The comparison ignores case, so "false" and "FALSE" both keep the default from
            // GetCDPriceSrcPra.
            if (string.Compare(strProfileGet, Boolean.FalseString, true) != 0)
            {
                outStockType = strProfileGet;
            }
            //获取操作员
            long defOperator = SCMCommonServiceHelper.GetUserOperatorId(ctx, userId, useOrgID, "WHY");

            /*查询所有商品的批次库存情况*/
            string strSql = string.Format(@" SELECT TBM.FMATERIALID,TSI.FLOT,FPRODUCEDATE,FEXPIRYDATE,SUM(FBASEQTY) AS baseqty FROM t_stk_inventory TSI 
              INNER JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID AND TBM.FUSEORGID = TSI.FSTOCKORGID AND TBM.FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' 
              INNER JOIN t_BD_MaterialStock TBMS ON TBMS.FMATERIALID = TBM.FMATERIALID AND TBMS.FSTOCKID = TSI.FSTOCKID AND FISBATCHMANAGE = 1 
              WHERE TSI.FSTOCKORGID = {0} AND  TSI.FOWNERID = {0}  AND TSI.FBASEQTY > 0 
              GROUP BY TBM.FMATERIALID,FLOT,FPRODUCEDATE,FEXPIRYDATE ORDER BY TBM.FMATERIALID,FEXPIRYDATE,FLOT;", useOrgID);
            // The query returns one row per material, lot, production date and expiry date with
            // positive summed base stock. Only batch-managed stock held and owned by the current
            // org counts. It is ordered by material, then expiry, then lot, which makes the
            // allocation below use the earliest-expiring lot first.
            DynamicObjectCollection CollStock = DBUtils.ExecuteDynamicObject(ctx, strSql);

            /*上层结算组织*/
            long higherLysOrg = DEConvertServiceHelper.GetOrgBizRelation(ctx, "106", useOrgID);
            // When the org relation lookup yields -1, the current org acts as its own higher
            // settlement org.
            if (higherLysOrg == -1)
                higherLysOrg = useOrgID;

            /*应付组织供应商*/
            List<string> listOrg = validEntryRowS.Select(p => { return p["EstimateOrgId_Id"].ToString(); }).ToList<string>();
            // Looks up the relation for every receiving org in one call, with the ids joined by
            // commas, e.g. "101,102".
            DynamicObjectCollection orgBizRelation = DEConvertServiceHelper.GetOrgBizRelation(ctx, "106", string.Join(",", listOrg));
            // ToDictionary throws if the lookup returns the same FORGID twice.
            Dictionary<long, long> dicOrgBR = orgBizRelation.ToDictionary(x => Convert.ToInt64(x["FORGID"]), x => Convert.ToInt64(x["FRELATIONORGID"]));
            // The current org's own supplier becomes the carrier on every document and is also
            // passed to every entry row.
            long ApSupplierId = DEConvertServiceHelper.GetSupplierByOrgId(ctx, useOrgID, useOrgID);

            //销售客户
            Dictionary<long, long> dicRecOrgID = validEntryRowS.Select(y => { return new { key = Convert.ToInt64(y["EstimateOrgId_Id"]), value = useOrgID }; }).Distinct().ToDictionary(p => Convert.ToInt64(p.key), p => Convert.ToInt64(p.value));
            DynamicObjectCollection customerInfo = DEConvertServiceHelper.GetCustmorByOrgId(ctx, dicRecOrgID);




            #endregion
            for (int i = 0; i < filterCount; i++)
            {

                // ElementAt walks the sequence from the start on each call unless the source is an
                // indexable list.
                DynamicObject curRowData = validEntryRowS.ElementAt(i);
                long FRecOrgID = Convert.ToInt64(curRowData["EstimateOrgId_Id"]);
                // The request date becomes the document date and selects the price lists. The out
                // date is passed to each entry row as the delivery date.
                DateTime applyDate = Convert.ToDateTime(curRowData["applyDate"]);
                DateTime outDate = Convert.ToDateTime(curRowData["OutDate"]);

                DynamicObject newEntity = new DynamicObject(info.GetDynamicObjectType());
                DynamicObjectCollection billEntity = newEntity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                DynamicObjectCollection finEntity = newEntity["SAL_OUTSTOCKFIN"] as DynamicObjectCollection;
                newEntity["DocumentStatus"] = "Z";
                newEntity["CancelStatus"] = "A";
                newEntity["FCreatorId_Id"] = userId;
                newEntity["FCreateDate"] = DateTime.Now;
                newEntity["Date"] = applyDate;
                newEntity["BillTypeID_Id"] = "ee5d5daffb2b424a9fa831a46fac2d5a";
                // The current org fills every org role on the header: sales, stock, distribution
                // and owner.
                newEntity["SaleOrgId_Id"] = useOrgID;
                newEntity["StockOrgId_Id"] = useOrgID;
                newEntity["FCDOrgId_Id"] = useOrgID;
                newEntity["OwnerIdHead_Id"] = useOrgID;
                newEntity["OwnerTypeIdHead"] = "BD_OwnerOrg";
                newEntity["FRecOrgId_Id"] = FRecOrgID;
                newEntity["TransferBizType_Id"] = 2;
                newEntity["BussinessType"] = "NORMAL";
                newEntity["AccountStatus"] = "N";
                // Bill number i belongs to request row i.
                newEntity["BillNo"] = billNoInfo[i].BillNo;
                newEntity["StockerID_id"] = defOperator;
                newEntity["CarrierID_Id"] = ApSupplierId;
                //"上级结算组织"
                if (dicOrgBR.ContainsKey(FRecOrgID))
                    newEntity["RecSettleOrgId_Id"] = dicOrgBR[FRecOrgID];
                else
                    newEntity["RecSettleOrgId_Id"] = FRecOrgID;

                //"客户"
                foreach (DynamicObject item in customerInfo)
                {
                    // Picks the customer that the current org uses for the receiving org. If
                    // several rows match, the last one wins; if none match, the customer stays
                    // unset.
                    if (Convert.ToInt64(item["FUSEORGID"]) == useOrgID && Convert.ToInt64(item["FCorrespondOrgId"]) == FRecOrgID)
                    {
                        long fcustid = Convert.ToInt64(item["fcustid"]);
                        newEntity["CustomerID_id"] = fcustid;
                        newEntity["CorrespondOrgId_Id"] = FRecOrgID;
                    }
                }
                //取财务信息
                DynamicObject financeRow = new DynamicObject(finEntity.DynamicCollectionItemPropertyType);
                // Each document gets a single finance row, settled by the current org's higher
                // settlement org.
                financeRow["SettleOrgID_Id"] = higherLysOrg;


                //本位币ID--币别ID
                JSONObject defaultCurrencyAndExchangeTypeByOrgId = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(ctx, useOrgID);

                // When the org has default currency data, local and settlement currency are both
                // its base currency at rate 1. When it has none, these finance fields stay unset.
                if (defaultCurrencyAndExchangeTypeByOrgId != null)
                {
                    long orgCurrencyId = Convert.ToInt64(defaultCurrencyAndExchangeTypeByOrgId["FCyForID"]);
                    financeRow["LocalCurrID_Id"] = orgCurrencyId;
                    financeRow["ExchangeTypeID_Id"] = Convert.ToInt64(defaultCurrencyAndExchangeTypeByOrgId["FRateType"]);
                    financeRow["ExchangeRate"] = 1;
                    financeRow["SettleCurrID_Id"] = orgCurrencyId;//默认本位币
                }


                //取价目表ID
                long priceListId = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetPriceList(ctx, useOrgID, FRecOrgID, applyDate, 1).FirstOrDefault();
                // The price list id is written whether or not the full object is found. The
                // tax-included flag and the object are copied only when the lookup succeeds.
                DynamicObject priceList = CommonServiceHelper.GetDynamicObjectValue(ctx, "FCDPriceListId", priceListId.ToString(), info);
                if (priceList != null)
                {
                    financeRow["IsIncludedTax"] = priceList["IsIncludedTax"];//价目表默认含税
                    financeRow["CDPriceListId"] = priceList;
                }
                financeRow["CDPriceListId_id"] = priceListId;
                // Like the price list, the additional-charge list id is 0 when none applies.
                financeRow["CDAddtionListId_Id"] = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetAddtionList(ctx, useOrgID, FRecOrgID, applyDate, 1).FirstOrDefault();
                financeRow["IsPriceExcludeTax"] = 1;//见价不见税
                finEntity.Add(financeRow);

                //取物料
                DynamicObjectCollection entityrows = curRowData["EstimateSubEntity"] as DynamicObjectCollection;
                /*出库明细新增行号*/
                int addNum = 1;
                foreach (DynamicObject subrow in entityrows)
                {
                    decimal RealApplyQty = Convert.ToDecimal(subrow["RealApplyQty"]);
                    // Sub-rows with a zero requested quantity produce no entry rows.
                    if (RealApplyQty == 0) continue;
                    decimal RealApplyBaseQty = Convert.ToDecimal(subrow["RealApplyBaseQty"]);//基本
                    long BaseUnitid_ID = Convert.ToInt64(subrow["BaseUnitid_ID"]);
                    DynamicObject material = subrow["MaterialId"] as DynamicObject;
                    // The org-specific material id is matched against the stock query's
                    // FMATERIALID. The master id below drives the unit conversions.
                    long lMaterialId = Convert.ToInt64(material["Id"]);//物料Id
                    long FMaterialId = Convert.ToInt64(material["MsterId"]);//
                    long UnitID_id = Convert.ToInt64(subrow["UnitID_id"]);//

                    DynamicObjectCollection materialSale = material["MaterialSale"] as DynamicObjectCollection;

                    // The sales pricing unit comes from the first MaterialSale row, so the
                    // material needs at least one.
                    long unitId = Convert.ToInt64(materialSale[0]["SalePriceUnitId_id"]);//销售单位
                    //分仓库
                    var poshStockMsg = CollStock.Where(s => Convert.ToInt64(s["FMATERIALID"]) == lMaterialId && Convert.ToDecimal(s["baseqty"]) > 0);


                    // priceUnitConvert converts from the base unit to the sales pricing unit and is
                    // passed to every row. applyUnitConvert converts from the base unit to the unit on
                    // the request and gives each row's quantity in that unit.
                    UnitConvert priceUnitConvert = getUnitConvert(ctx, FMaterialId, BaseUnitid_ID, unitId);//基本单位==》销售计价单位
                    //没有可用的批次库存时按申请数量新增一行
                    if (poshStockMsg.Count() <= 0)
                    {
                        // With no lot stock left, the full requested quantity becomes one row
                        // without a lot.
                        DynamicObject billEntityRow = new DynamicObject(billEntity.DynamicCollectionItemPropertyType);
                        // 设置单据体DynamicObject中的各个字段的值
                        SetValuenewRow(ctx,
                            billEntityRow,//DynamicObject
                            lMaterialId,//物料Id
                            UnitID_id,//发出单位id(申请单带过来)
                            BaseUnitid_ID,//基本单位
                            unitId,//销售计价单位
                            RealApplyQty,//明细表计价数量
                            RealApplyBaseQty,//明细表基本数量
                            useOrgID,//GStockOrgId,库存组织
                            higherLysOrg,//FRecSettleOrgId,上层结算组织ID
                            ApSupplierId,
                            outDate,//发货日期
                            material,
                            priceUnitConvert,
                            info,
                            addNum
                            );
                        billEntity.Add(billEntityRow);
                        addNum++;
                    }
                    else
                    {

                        // Each lot row's quantity in the request unit comes from its base quantity
                        // through this conversion.
                        UnitConvert applyUnitConvert = getUnitConvert(ctx, FMaterialId, BaseUnitid_ID, UnitID_id);//基本单位==》申请单计价单位
                        //循环库存数据
                        foreach (DynamicObject pos in poshStockMsg)
                        {
                            DynamicObject billEntityRow = new DynamicObject(billEntity.DynamicCollectionItemPropertyType);
                            decimal currentQty = Convert.ToDecimal(pos["baseqty"]);//批次库存数量
                            if (currentQty <= 0)
                                continue;
                            long inventoryLot = Convert.ToInt64(pos["FLOT"]);//发出批次
                            // This starts with the whole remaining base quantity, used when the
                            // current lot can cover it.
                            decimal baseUnitQty = RealApplyBaseQty;//分仓计价数量(条件过滤不会返回为0的)
                            decimal apUnitQty = applyUnitConvert.ConvertQty(baseUnitQty, "");//申请计价单位带出分仓的计算数量(根据发出单位)

                            bool isNextBatch = true;
                            // Example: 10 base units remain. A lot with 6 gives a row of 6, the
                            // lot drops to 0, 4 remain, and the loop moves on. A next lot with 8
                            // gives a row of 4, keeps 4, and stops.
                            if (currentQty >= RealApplyBaseQty)
                            {
                                isNextBatch = false;
                                // Reducing the shared stock row stops later materials and later
                                // documents from drawing the same lot quantity again.
                                pos["baseqty"] = currentQty - RealApplyBaseQty;//内存中的数据实时更新!
                                RealApplyBaseQty = 0;//剩下数量为0
                            }
                            else
                            {
                                baseUnitQty = currentQty;
                                apUnitQty = applyUnitConvert.ConvertQty(baseUnitQty, "");
                                pos["baseqty"] = 0;//内存中的数据实时更新!
                                RealApplyBaseQty = RealApplyBaseQty - currentQty;//剩余提交的数量
                            }

                            // 设置单据体DynamicObject中的各个字段的值
                            SetValuenewRow(ctx,
                                billEntityRow,//DynamicObject
                                lMaterialId,//物料内码
                                UnitID_id,//发出单位id(申请单带过来)
                                BaseUnitid_ID,//基本单
                                unitId,//销售计价单位
                                apUnitQty,//发出数量-单据维度上的计价数量
                                baseUnitQty,//基本单位的发货数量
                                useOrgID,//GStockOrgId,库存组织
                                higherLysOrg,//FRecSettleOrgId,上层结算组织ID
                                ApSupplierId,
                                outDate,//发货日期
                                material,
                                priceUnitConvert,
                                info,
                                addNum
                                );

                            //批次服务中查询
                            DynamicObject objLot = CommonServiceHelper.GetDynamicObjectValue(ctx, "FLot", inventoryLot.ToString(), info);
                            // The lot is resolved by id so that its object, id and number text are
                            // all set; the lookup must find the lot for Number to be read.
                            billEntityRow["lot"] = objLot;
                            billEntityRow["lot_id"] = inventoryLot;
                            billEntityRow["Lot_Text"] = objLot["Number"];
                            // Production and expiry dates are copied only when the stock row has a
                            // real production date, not null and not DateTime.MinValue.
                            if (!ObjectUtils.IsNullOrEmpty(pos["FProduceDate"]) && Convert.ToDateTime(pos["FProduceDate"]) != DateTime.MinValue)
                            {
                                billEntityRow["ProduceDate"] = pos["FProduceDate"];
                                billEntityRow["ExpiryDate"] = pos["FExpiryDate"];
                            }

                            billEntity.Add(billEntityRow);

                            addNum++;
                            // Once a lot covers the rest of the quantity, later lots for this
                            // material are left untouched.
                            if (!isNextBatch) break;//本批次数量足够后停止下一个批次
                        }
                        //如果申请数量还有剩余 新增一行
                        if (RealApplyBaseQty > 0)
                        {
                            DynamicObject addrow = new DynamicObject(billEntity.DynamicCollectionItemPropertyType);
                            RealApplyQty = applyUnitConvert.ConvertQty(RealApplyBaseQty, "");
                            SetValuenewRow(ctx,
                            addrow,//DynamicObject
                            lMaterialId,//物料Id;
                            UnitID_id,//发出单位id(申请单带过来)
                            BaseUnitid_ID,//基本单
                            unitId,//销售计价单位
                            RealApplyQty,//明细表过滤后的计价数量
                            RealApplyBaseQty,//明细表过滤后的基本数量
                            useOrgID,//GStockOrgId,库存组织
                            higherLysOrg,//FRecSettleOrgId,上层结算组织ID
                            ApSupplierId,
                            outDate,//发货日期
                            material,
                            priceUnitConvert,
                            info,
                            addNum);

                            billEntity.Add(addrow);
                            addNum++;

                        }
                    }

                }
                // Each document is stored at the same index as its request row and bill number.
                allnewentity[i] = newEntity;
            }




            // Each document is completed by the three steps below before the single save, and the
            // outbound price source chosen above reaches GetRefCost.
            foreach (var entity in allnewentity)
            {
                //带出默认配置附加费
                GetAddtion(entity, ctx);
                GetRefCost(entity, info, ctx, outStockType);
                getFinCost(entity);
            }
            // All documents are saved in one call, and their Ids are read back from the same
            // objects.
            BusinessDataServiceHelper.Save(ctx, allnewentity);
            List<long> Success = allnewentity.Select(s => Convert.ToInt64(s["Id"])).ToList();
            // The saved ids are joined into an IN list, so FOBJECTTYPEID is set only on the
            // documents just created.
            string strOutStockType = $@"update T_SAL_OUTSTOCK set FOBJECTTYPEID = 'SAL_OUTSTOCK' where fid in ({string.Join(",", Success)}) ;";
            DBUtils.Execute(ctx, strOutStockType);
            return Success;


        }

        /// <summary>
        /// 新增预估菜品销售计划单
        /// </summary>
        /// <returns></returns>
        public DynamicObject addEsimateFoodSalePlanEntity(Context ctx, DynamicObjectCollection validEntryrows)
        {
            long userId = ctx.UserId;
            long useOrgID = ctx.CurrentOrganizationInfo.ID;
            DateTime date = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            // The estimated dish sales plan is built as a single header with one entry row per
            // input row.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
            BusinessInfo info = meta.BusinessInfo;

            // Exactly one bill number is requested because only one document is created.
            int filterCount = 1;
            //获取编号
            List<BillNoInfo> billNoInfo = common.GetBillNo(ctx, "DE_MDYGSPXLFA", filterCount, null);

            /*表头币别等信息*/

            JSONObject defaultCurrencyAndExchangeTypeByOrgId = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(ctx, useOrgID);
            // When the org has no default currency data, currency and exchange type stay 0.
            long orgCurrencyId = 0;
            long exchangeTypeID = 0;
            if (defaultCurrencyAndExchangeTypeByOrgId != null)
            {
                orgCurrencyId = Convert.ToInt64(defaultCurrencyAndExchangeTypeByOrgId["FCyForID"]);
                exchangeTypeID = Convert.ToInt64(defaultCurrencyAndExchangeTypeByOrgId["FRateType"]);
            }
           
            DynamicObject headEntity = new DynamicObject(info.GetDynamicObjectType());
            DynamicObjectCollection billEntity = headEntity["DE_EstimateFoodSalePlanEntry"] as DynamicObjectCollection;
            // The header starts in status "Z" and not cancelled, with no approver or canceller and
            // the current user as creator and modifier.
            headEntity["FFormId"] =  "DE_MDYGSPXLFA".ToString();
            headEntity["FBILLNO"] = billNoInfo[0].BillNo;
            headEntity["FBILLTYPEID_ID"] = "595373a4bc9d05";
            headEntity["ORGID_id"] = useOrgID;
            headEntity["FBILLSTATUS"] = "Z";
            headEntity["FCREATORID_id"] = userId;
            headEntity["FCREATEDATE"] = DateTime.Now;
            headEntity["FMODIFIERID_id"] = userId;
            headEntity["FMODIFYDATE"] = DateTime.Now;
            headEntity["APPROVERID_id"] = 0;
            headEntity["CANCELLERID_id"] = 0;
            headEntity["CANCELSTATUS"] = "A";
            headEntity["CURRENCYID_id"] = orgCurrencyId; //业务对象的字段
            headEntity["FCURRENCYIDBASE_id"] = orgCurrencyId;
            headEntity["FEXCHANGETYPEID_id"] = exchangeTypeID;
            // The document date is today with the time cut off, by converting to the short date
            // text and parsing it back.
            headEntity["DATE"] = date;
            headEntity["FREQUIREDEPTID_id"] = 0;//所属部门
          
            // Each input row is copied field by field. For org, department and dish, both the
            // object and its _id value are copied, so both forms stay the same as the source.
            foreach (var item in validEntryrows)
            {
                DynamicObject billEntityRow = new DynamicObject(billEntity.DynamicCollectionItemPropertyType);
                billEntityRow["FENTITYORGANIZATION"] = item["FENTITYORGANIZATION"];
                billEntityRow["FENTITYORGANIZATION_id"] = item["FENTITYORGANIZATION_id"];
                billEntityRow["FENTITYDEPARTMENT"] = item["FENTITYDEPARTMENT"];
                billEntityRow["FENTITYDEPARTMENT_id"] = item["FENTITYDEPARTMENT_id"];

                billEntityRow["FFOODID_id"] = item["FFOODID_id"];
                billEntityRow["FFOODID"] = item["FFOODID"];
                billEntityRow["FTHOUSANDDOSAGE"] = item["FTHOUSANDDOSAGE"];
                billEntityRow["FHISTORYSALEQTY"] = item["FHISTORYSALEQTY"];
                billEntityRow["FHISTORYSALEAMT"] = item["FHISTORYSALEAMT"];
                billEntityRow["FESTIMATESALEQTY"] = item["FESTIMATESALEQTY"];
                billEntityRow["FESTIMATESALEAMT"] = item["FESTIMATESALEAMT"];
                billEntity.Add(billEntityRow);
            }


            // The result of saving the single header is returned to the caller.
            return BusinessDataServiceHelper.Save(ctx, headEntity);

        }

    }
}
