/*
 * Adjusts data inside a conversion plug-in that turns POS sales into a target bill. It deducts
 * substitute-material quantities from POS rows, fills stock properties and reference prices on the
 * target bill's entries, and gathers store stock and central-kitchen replacement relations for
 * substitution from historical stock. SetMatStkProperty and InsertPriceToFEntity both first
 * collect material keys per warehouse from the bill's Entity rows, then query inventory and write
 * the results back into those same rows. GetDelegationStockOutMat fills the StockOutMat list whose
 * MasterId values GetDelegationReplaceRelation uses as its query filter, so it has to run first.
 * Both of those methods read the whereSql and billType fields.
 */
namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.BusinessEntity;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Bill.PlugIn;
    using Kingdee.BOS.Core.Bill.PlugIn.Args;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.Enums;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
    using Kingdee.BOS.Core.Util;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.ServiceHelper;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// Reduces FBASEQTY in place on the POS rows in dyColPos. For each needed material with a
        /// positive SUBBASEQTY, every pushed row with the same FMASTERID supplies a quantity
        /// (JOINBASEQTY) to deduct. That quantity is taken from POS rows whose FMATERIALID equals
        /// the pushed row's FMATERIALID. SUBBASEQTY only decides whether the material takes part at
        /// all; the amount deducted comes from the pushed row.
        /// </summary>
        private void HandleDelegateDyColPos(List<DynamicObject> needSubList, DynamicObjectCollection dyColPos, DynamicObjectCollection pushedMaterialQtyDyCol, IxbeNo.DE.Core.FBillMark billMark)
        {
            long matId = 0;
            foreach (DynamicObject needSub in needSubList)   // 实际需要收料材料
            {
                // Rows with zero or negative need are skipped entirely, so their pushed rows
                // deduct nothing.
                var bqty = Convert.ToDecimal(needSub["SUBBASEQTY"]);
                if (bqty <= 0)
                    continue;

                matId = Convert.ToInt64(needSub["FMASTERID"]);

                // A linear scan that matches on FMASTERID, so one needed material can drive
                // deductions from several pushed rows.
                for (int i = 0; i < pushedMaterialQtyDyCol.Count(); i++)
                {
                    if (Convert.ToInt64(pushedMaterialQtyDyCol[i]["FMASTERID"]) != matId)
                        continue;

                    long matid = pushedMaterialQtyDyCol[i].GetDynamicValue<long>("FMATERIALID");
                    decimal subbaseqty = Convert.ToDecimal(pushedMaterialQtyDyCol[i]["JOINBASEQTY"]);// 替代料用量
                    // Rows are consumed in descending FCombineId order, so the highest combine id
                    // is reduced first.
                    var list = dyColPos.Where(s => Convert.ToInt64(s["FMATERIALID"]) == matid).OrderByDescending(p => p["FCombineId"]).ToList();// 找到目标套餐内 为替代料的食品进行抵扣
                    foreach (DynamicObject item in list)
                    {
                        if (subbaseqty <= 0)
                            break;
                        // Each row gives up at most its own quantity and is never driven below
                        // zero. Example: 5 to deduct from rows of 3 and 4 leaves 0 and 2, and the
                        // loop ends with 0 remaining.
                        decimal currbaseqty = Math.Min(Convert.ToDecimal(item["FBASEQTY"]), subbaseqty);
                        item["FBASEQTY"] = Convert.ToDecimal(item["FBASEQTY"]) - currbaseqty;
                        subbaseqty -= currbaseqty;

                    }
                }
            }
        }
        /// <summary>
        /// Picks entries that need stock properties, namely return bills or zero base quantity,
        /// with no lot and no auxiliary property. It groups their material ids by warehouse, asks
        /// the service helper for the latest inventory info of the organization, and passes the
        /// matches to InitBillMaterialStockProperty. An entry that finds no inventory is left
        /// unchanged.
        /// </summary>
        private void SetMatStkProperty(ExtendedDataEntity billHeadData, long orgId, BusinessInfo businessInfo)
        {
            DynamicObjectCollection entityData = (DynamicObjectCollection)billHeadData["Entity"];

            // Maps each warehouse id to the material ids queried in it. A material can appear more
            // than once if several entries share it.
            Dictionary<long, List<long>> queryDic = new Dictionary<long, List<long>>();

            List<DynamicObject> needSetEntryList = new List<DynamicObject>();// 需要填充库存属性的分录，为了避免重新做循环

            foreach (var itemEntry in entityData)
            {
                long matLot = itemEntry.GetDynamicValue<long>("Lot_Id");
                long matAuxInfo = itemEntry.GetDynamicValue<long>("AuxPropId_Id");
                decimal baseqty = itemEntry.GetDynamicValue<decimal>("BaseQty");//订单零售单位数量

                // An entry is kept only when the bill's stock direction is RETURN or its base
                // quantity is zero; every other entry is skipped.
                if (billHeadData["FSTOCKDIRECT"].ToString() != "RETURN" && baseqty != 0)
                    continue;
                // Entries that already carry a lot or an auxiliary property keep them and are not
                // refilled.
                if (matLot != 0 || matAuxInfo != 0)
                    continue;

                long stockId = itemEntry.GetDynamicValue<long>("StockId_ID");

                if (!queryDic.ContainsKey(stockId))
                {
                    queryDic.Add(stockId, new List<long>());
                }
                queryDic[stockId].Add(itemEntry.GetDynamicValue<long>("MATERIALID_ID"));

                needSetEntryList.Add(itemEntry);
            }
            // With no qualifying entries, no query is issued.
            if (queryDic.Count == 0)
                return;

            // The lookup is scoped to the organization passed in, filtered by the
            // warehouse-to-materials map built above.
            DynamicObjectCollection qDyCol = IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetLastMatInvInfo(base.Context, orgId, queryDic);
            if (qDyCol.Count > 0)
            {
                //读取行库存状态、 仓库布局、仓位
                InitBillMaterialStockProperty(needSetEntryList, qDyCol, businessInfo);
            }
        }

        /// <summary>
        /// 为需要回填价格的分录赋值参考价
        /// </summary>
        /// <param name="billHeadData">单据数据</param>
        /// <param name="stockOrgId">库存组织</param>
        private void InsertPriceToFEntity(ExtendedDataEntity billHeadData, long stockOrgId)
        {
            // Derives each entry's reference price and amount from the inventory row's FDEPrice.
            // The first pass gathers lot and lotless keys per warehouse, one SQL query picks one
            // inventory row per material, warehouse and lot, and the second pass writes prices
            // into the entries that match.
            decimal dePrice;
            decimal qty;
            decimal baseQty;
            long matId;
            long matLot;
            long stkId;
            // Defaults only; both are overwritten from the bill currency whenever a match is
            // found.
            int priceDigits = 6;
            int amountDigits = 2;

            // Per warehouse, the ready-made SQL terms for materials that carry a lot, with
            // duplicates removed.
            var lotTermsByStock = new Dictionary<long, List<string>>();
            // Per warehouse, the material ids of entries without a lot.
            var lotlessMaterialsByStock = new Dictionary<long, List<long>>();

            DynamicObjectCollection entityData = (DynamicObjectCollection)billHeadData["Entity"];

            foreach (var itemEntry in entityData)
            {
                stkId = itemEntry.GetDynamicValue<long>("StockId_ID");//库存组织对应的默认仓库
                // The msterId of the material reference is what gets compared with FMATERIALID,
                // both in the query and in the matching below.
                matId = Convert.ToInt64(((DynamicObject)itemEntry["MATERIALID"])["msterId"]);
                matLot = itemEntry.GetDynamicValue<long>("Lot_Id");
                baseQty = itemEntry.GetDynamicValue<decimal>("BaseQty");
                if (baseQty != 0)
                {
                    if (!lotTermsByStock.ContainsKey(stkId))
                    {
                        lotTermsByStock.Add(stkId, new List<string>());
                        // Both dictionaries always get the warehouse key together, so the
                        // lotlessMaterialsByStock lookup below cannot miss.
                        lotlessMaterialsByStock.Add(stkId, new List<long>());
                    }
                    // A lotless material is added once per warehouse. A lot entry adds its
                    // material-and-lot term instead.
                    if (!lotlessMaterialsByStock[stkId].Contains(matId) && matLot == 0)
                    {
                        lotlessMaterialsByStock[stkId].Add(matId);
                    }
                    else if (matLot != 0)
                    {
                        // Example: material 5 with lot 7 gives the term (FMATERIALID=5 and FLot =
                        // 7).
                        string str = String.Format("(FMATERIALID={0} and FLot = {1})", matId, matLot);
                        if (!lotTermsByStock[stkId].Contains(str))
                        {
                            lotTermsByStock[stkId].Add(str);
                        }
                    }
                }
            }
            // Only entries with a non-zero base quantity create keys. If there are none, the
            // method returns before any query and no price is written.
            if (lotTermsByStock.Count == 0)
            {
                return;
            }

            List<StringBuilder> mergeSql = new List<StringBuilder>();
            foreach (var item in lotTermsByStock)
            {
                StringBuilder iwhere = new StringBuilder();
                // Example: warehouse 100 with lot term (FMATERIALID=5 and FLot = 7) and lotless
                // materials 8 and 9 yields (FSTOCKID = 100 AND ((FMATERIALID=5 and FLot = 7) OR
                // FMATERIALID in (8,9))).
                iwhere.AppendFormat("(FSTOCKID = {0} AND (", item.Key);
                if (item.Value.Count > 0)
                {
                    iwhere.Append(string.Join(" OR ", item.Value));
                }

                if (lotlessMaterialsByStock[item.Key].Count > 0)
                {
                    if (item.Value.Count > 0)
                    {
                        iwhere.Append(" OR ");
                    }
                    iwhere.AppendFormat("FMATERIALID in ({0})", string.Join<long>(",", (IEnumerable<long>)lotlessMaterialsByStock[item.Key]));
                }
                iwhere.Append("))");
                mergeSql.Add(iwhere);

            }

            // Reads inventory with stock status 10000 where both the stock organization and the
            // owner equal stockOrgId. ROW_NUMBER keeps the first row of each
            // material/warehouse/lot partition, preferring positive quantity, then a non-zero lot,
            // then the latest FUPDATETIME. A lotless material can return rows for several lots,
            // but only the FLOT 0 row can match a lotless entry below.
            string sql = string.Format(@"SELECT FMATERIALID,FSTOCKID,FLOT,FDEPrice
                FROM (
                    SELECT FMATERIALID,FSTOCKID,FLOT,FDEPrice,ROW_NUMBER()OVER(PARTITION BY FMATERIALID,FSTOCKID,FLOT ORDER BY HaveQty DESC,HaveFlot DESC,FUPDATETIME DESC) num  
                    FROM (
                        SELECT FMATERIALID,FSTOCKID,FLOT,FDEPrice,FUPDATETIME,
                        CASE WHEN FLOT <> 0 THEN 1 ELSE 0 END AS HaveFlot,
                        CASE WHEN FBASEQTY > 0 THEN 1 ELSE 0 END AS HaveQty
                        FROM T_STK_INVENTORY 
                        WHERE FSTOCKSTATUSID = 10000 AND FSTOCKORGID = {0} AND FOWNERID={0} AND ({1})
                        ) ST
                    ) SST
                WHERE num = 1", stockOrgId, string.Join(" OR ", mergeSql));

            //参考价、参考金额计算
            DynamicObjectCollection stDyCol = DBUtils.ExecuteDynamicObject(base.Context, sql);
            // Each matched entry reads its price digits, amount digits and round type from this
            // currency object.
            DynamicObject currencyObj = billHeadData["CurrId"] as DynamicObject;
            foreach (var itemEntry in entityData)
            {
                // Rows with zero quantity are skipped, which also prevents the division by entryQty
                // below.
                Decimal entryQty = itemEntry.GetDynamicValue<decimal>("Qty");
                if (entryQty == 0)
                    continue;

                stkId = itemEntry.GetDynamicValue<long>("StockId_ID");
                matId = Convert.ToInt64(((DynamicObject)itemEntry["MATERIALID"])["msterId"]);
                matLot = itemEntry.GetDynamicValue<long>("Lot_Id");
                baseQty = itemEntry.GetDynamicValue<decimal>("BaseQty");

                foreach (var item in stDyCol)
                {
                    // All three of material, warehouse and lot must match. The first hit wins, and
                    // an entry with no hit keeps its existing reference values.
                    if (item.GetDynamicValue<long>("FMATERIALID") == matId
                        && item.GetDynamicValue<long>("FSTOCKID") == stkId
                        && item.GetDynamicValue<long>("FLOT") == matLot)
                    {
                        dePrice = item.GetDynamicValue<decimal>("FDEPrice");

                        priceDigits = Int32.Parse(currencyObj["PriceDigits"].ToString());
                        amountDigits = Int32.Parse(currencyObj["AmountDigits"].ToString());
                        int roundType = Convert.ToInt32(currencyObj["RoundType"]);

                        // The price per bill unit is the base-unit price times base quantity over
                        // bill quantity, rounded to the currency's price digits. Example: FDEPrice
                        // 1.2345, BaseQty 3, Qty 2 gives 1.85175.
                        itemEntry["ReferencePrice"] = FieldFormatterUtil.MathRound(dePrice * baseQty / entryQty, BOSEnums.Enu_RoundType.RoundType_CN, priceDigits);
                        // The amount uses base quantity only, rounded away from zero. Example:
                        // 1.2345 × 3 = 3.7035, which becomes 3.70 with 2 amount digits.
                        itemEntry["ReferenceAmount"] = Math.Round(dePrice * baseQty, amountDigits, MidpointRounding.AwayFromZero);

                        break;
                    }
                }
            }
        }

        #region 历史库存替代

        #region 承载数据的对象
        /// <summary>
        /// Filter passed unchanged to both service-helper queries in GetDelegationStockOutMat and
        /// GetDelegationReplaceRelation.
        /// </summary>
        private string whereSql = string.Empty;
        private string headGroupKey = string.Empty;
        /// <summary>
        /// Bill type passed to those same queries; it starts as POS sales.
        /// </summary>
        private IxbeNo.DE.Core.SubBillType billType = IxbeNo.DE.Core.SubBillType.POSSales;
        private List<OrgDelegate> orgDelegateList = new List<OrgDelegate>(); //本次参与替代的门店与中央工厂的代配送关系集合
        private List<OrgSysParam> orgSysParamList = new List<OrgSysParam>(); //本次参与替代的门店的系统参数集合

        /// <summary>
        /// 本次参与替代的门店与中央工厂的代配送关系
        /// </summary>
        private class OrgDelegate
        {
            /// <summary>
            /// 实体组织
            /// </summary>
            public long PrdOrgId { get; set; }

            /// <summary>
            /// 物理组织
            /// </summary>
            public long StockOrgId { get; set; }

            /// <summary>
            /// 默认出货仓库
            /// </summary>
            public long StockId { get; set; }

            /// <summary>
            /// 本次参与替代的门店与中央工厂的代配送关系
            /// </summary>
            /// <param name="prdOrgId"></param>
            /// <param name="stockOrgId"></param>
            /// <param name="stockId"></param>
            public OrgDelegate(long prdOrgId, long stockOrgId, long stockId)
            {
                this.PrdOrgId = prdOrgId;
                this.StockOrgId = stockOrgId;
                this.StockId = stockId;
            }
        }

        /// <summary>
        /// 本次参与替代的门店的系统参数
        /// </summary>
        private class OrgSysParam
        {
            /// <summary>
            /// Holds one store's ForbidMatUnStock setting together with the stock-out materials
            /// found for it.
            /// </summary>
            public long OrgId { get; set; }
            public bool ForbidMatUnStock { get; set; }
            public List<StockOutMat> StockOutMatList { get; set; }

            public OrgSysParam(long orgId, bool forbidMatUnStock, List<StockOutMat> stockOutMatList)
            {
                this.OrgId = orgId;
                this.ForbidMatUnStock = forbidMatUnStock;
                this.StockOutMatList = stockOutMatList;
            }
        }

        /// <summary>
        /// 印尼基于库存替代，门店仓库中存在库存材料
        /// </summary>
        private class StockOutMat
        {
            /// <summary>
            /// 材料所在门店仓库
            /// </summary>
            public long StockId { get; set; }

            /// <summary>
            /// 材料物料
            /// </summary>
            public long MaterialId { get; set; }
            /// <summary>
            /// Set after construction from the MASTERID column. GetDelegationReplaceRelation
            /// collects these values as its query keys.
            /// </summary>
            public long MasterId { get; set; }
            /// <summary>
            /// Holds the FORBIDSTATUS column as read; the existing comments use A and B for its two
            /// states.
            /// </summary>
            public string Forbidstatus { get; set; }

            /// <summary>
            /// 可用于替代的数量
            /// </summary>
            public decimal BaseQty { get; set; }

            /// <summary>
            /// 库存替代数据对象
            /// </summary>
            /// <param name="stockId"></param>
            /// <param name="materialId"></param>
            /// <param name="baseQty"></param>
            public StockOutMat(long stockId, long materialId, string forbidstatus, decimal baseQty)
            {
                this.StockId = stockId;
                this.MaterialId = materialId;
                this.Forbidstatus = forbidstatus;
                this.BaseQty = baseQty;
            }
        }

        /// <summary>
        /// 印尼基于库存替代，库存是否充足的核心对象
        /// </summary>
        private class ReplaceRelation
        {
            /// <summary>
            /// 材料所属的组织
            /// </summary>
            public long UseOrgId { get; set; }

            /// <summary>
            /// 渠道替代关系中的切换从属关系ID，用于链接渠道关系（食品、材料、组别、优先级）
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// 中央工厂渠道关系组别
            /// </summary>
            public int Replacegroup { get; set; }

            /// <summary>
            /// 中央工厂渠道关系食品
            /// </summary>
            public long FoodId { get; set; }

            /// <summary>
            /// 中央工厂渠道关系材料
            /// </summary>
            public long MaterialId { get; set; }

            /// <summary>
            /// 中央工厂渠道关系材料父项
            /// </summary>
            public long MasterId { get; set; }

            /// <summary>
            /// 中央工厂渠道关系材料类型
            /// </summary>
            public IxbeNo.DE.Core.FCCMaterialType MaterialType { get; set; }

            /// <summary>
            /// 替代材料的组内替代优先级
            /// </summary>
            public int ReplacePriority { get; set; }

            /// <summary>
            /// 禁用状态
            /// </summary>
            public string Forbidstatus { get; set; }

            /// <summary>
            /// 材料替代系数
            /// </summary>
            public decimal BaseQty { get; set; }

            /// <summary>
            /// 输出的替代材料食品对象
            /// </summary>
            public DelegateReplaceInfo DelegateReplace { get; set; }
        }

        /// <summary>
        /// 输出的替代材料食品对象
        /// </summary>
        private class DelegateReplaceInfo
        {
            /// <summary>
            /// 生产的食品
            /// </summary>
            public long PrdFoodId { get; set; }

            /// <summary>
            /// 生产所需物料
            /// </summary>
            public long PrdMaterialId { get; set; }
        }

        /// <summary>
        /// 库存替代中的已替代材料库存属性
        /// </summary>
        public class ReplaceMatStkInfo
        {
            /// <summary>
            /// 材料物料
            /// </summary>
            public long Mat { get; set; }

            /// <summary>
            /// 材料所在门店仓库
            /// </summary>
            public long Stk { get; set; }

            /// <summary>
            /// 材料消耗量
            /// </summary>
            public decimal BaseQty { get; set; }

            /// <summary>
            /// 历史库存已替代的材料
            /// </summary>
            /// <param name="mat"></param>
            /// <param name="stk"></param>
            /// <param name="baseQty"></param>
            public ReplaceMatStkInfo(long mat, long stk, decimal baseQty)
            {
                this.Mat = mat;
                this.Stk = stk;
                this.BaseQty = baseQty;
            }
        }
        #endregion

        /// <summary>
        /// 按材料与仓库汇总已替代材料的消耗量
        /// </summary>
        /// <param name="replaceMaterialStockList">已替代材料的库存数据</param>
        private List<ReplaceMatStkInfo> SetReplaceMatStkInfo(List<DynamicObject> replaceMaterialStockList)
        {
            // Sums FBASEQTY per material and warehouse pair with a linear search, keeping
            // first-seen order. Example: (M1,S1,2), (M1,S1,3), (M1,S2,1) become (M1,S1,5) and
            // (M1,S2,1). Empty input returns an empty list.
            List<ReplaceMatStkInfo> replaceMatStkList = new List<ReplaceMatStkInfo>();
            foreach (DynamicObject item in replaceMaterialStockList)
            {
                long mat = item.GetDynamicValue<long>("FMATERIALID");
                long stk = item.GetDynamicValue<long>("FStockId");
                decimal baseQty = item.GetDynamicValue<decimal>("FBASEQTY");
                ReplaceMatStkInfo existInfo = replaceMatStkList.FirstOrDefault(p => p.Mat == mat && p.Stk == stk);
                if (existInfo != null)
                {
                    existInfo.BaseQty += baseQty;
                }
                else
                {
                    replaceMatStkList.Add(new ReplaceMatStkInfo(mat, stk, baseQty));
                }
            }
            return replaceMatStkList;
        }

        /// <summary>
        /// 获取门店存在库存的食品材料信息
        /// </summary>
        /// <param name="group">实体组织+中央工厂组织为Key的分组</param>
        /// <param name="delegateStr">本次参与替代的中央工厂代配送门店</param>
        /// <param name="forbidMatUnStock">系统参数，是否允许不可替代材料参与替代</param>
        /// <param name="stockOutMatList">本次参与替代的门店与中央工厂的代配送关系集合</param>
        private void GetDelegationStockOutMat(IGrouping<long, ExtendedDataEntity> group, string delegateStr, bool forbidMatUnStock, ref List<StockOutMat> stockOutMatList)
        {
            //查询门店食品材料库存
            DynamicObjectCollection matStockDyCol = IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetNeedReplaceInfo(base.Context, group.Key, this.whereSql, delegateStr, billType);
            // A null result adds nothing and leaves the caller's list as it was.
            if (matStockDyCol == null)
                return;

            //根据不可替代材料参与替代的系统参数，将满足替代条件的材料物料和仓库添加到替代关系中
            foreach (DynamicObject item in matStockDyCol)
            {

                string fbidStatus = item.GetDynamicValue<string>("FORBIDSTATUS");// 描述禁用或启用 在印尼为 禁用“A”或启用“B”
                if (forbidMatUnStock == false || fbidStatus == "A")
                {
                    // Here the available quantity is BASEQTY minus STKBASEQTY. Example: 10 and 4
                    // give 6. This branch applies when the parameter is off or the status is A.
                    StockOutMat stockOutModel = new StockOutMat(item.GetDynamicValue<long>("STOCKID"), item.GetDynamicValue<long>("MATERIALID"), item.GetDynamicValue<string>("FORBIDSTATUS"), item.GetDynamicValue<decimal>("BASEQTY") - item.GetDynamicValue<decimal>("STKBASEQTY"));
                    stockOutModel.MasterId = item.GetDynamicValue<long>("MASTERID");
                    stockOutMatList.Add(stockOutModel);
                }
                else
                {
                    // Otherwise the full BASEQTY is used with nothing subtracted. Example: 10
                    // stays 10.
                    StockOutMat stockOutModel = new StockOutMat(item.GetDynamicValue<long>("STOCKID"), item.GetDynamicValue<long>("MATERIALID"), item.GetDynamicValue<string>("FORBIDSTATUS"), item.GetDynamicValue<decimal>("BASEQTY"));
                    stockOutModel.MasterId = item.GetDynamicValue<long>("MASTERID");
                    stockOutMatList.Add(stockOutModel);
                }
            }
        }

        /// <summary>
        /// 获取食品与中央工厂替代材料获取
        /// </summary>
        /// <param name="group">实体组织+中央工厂组织为Key的分组</param>
        /// <param name="delegateStr">本次参与替代的中央工厂代配送门店</param>
        /// <param name="stockOutMatList">本次参与替代的门店与中央工厂的代配送关系集合</param>
        /// <param name="forbidMatUnStock">系统参数，是否允许不可替代材料参与替代</param>
        private void GetDelegationReplaceRelation(IGrouping<long, ExtendedDataEntity> group, string delegateStr, List<StockOutMat> stockOutMatList, bool forbidMatUnStock, ref List<ReplaceRelation> replaceRelationList)
        {
            // Built from MasterId, so GetDelegationStockOutMat must have filled the list before
            // this call.
            List<long> stockOutMatIdsList = stockOutMatList.Select(p => p.MasterId).ToList();
            //查询门店存在库存材料关联可消耗的中央工厂渠道下游食品或材料
            DynamicObjectCollection matRepDyCol = IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetReplaceInfo(base.Context, group.Key, this.whereSql, delegateStr, stockOutMatIdsList, billType);
            foreach (DynamicObject item in matRepDyCol)
            {
                IxbeNo.DE.Core.FCCMaterialType materialType = (IxbeNo.DE.Core.FCCMaterialType)(item.GetDynamicValue<int>("MATERIALTYPE"));
                string fbidStatus = item.GetDynamicValue<string>("FORBIDSTATUS");// 描述禁用或启用 在印尼为 禁用“A”或启用“B”
                // A row is dropped only when the parameter is on, the row is a Material type and
                // its status is B. Food rows and all rows when the parameter is off are always
                // kept.
                if (forbidMatUnStock == false || materialType != IxbeNo.DE.Core.FCCMaterialType.Material || fbidStatus != "B")
                {
                    //根据符合条件的渠道替代关系更新替代关系集合
                    ReplaceRelation replaceModel = new ReplaceRelation();
                    replaceModel.Id = item.GetDynamicValue<long>("FID");
                    replaceModel.Replacegroup = item.GetDynamicValue<int>("REPLACEGROUP");
                    // The Stock-prefixed columns fill FoodId and MaterialId, the stock side of the
                    // relation. The plain FoodId and MaterialId columns go into DelegateReplace
                    // below.
                    replaceModel.FoodId = item.GetDynamicValue<long>("StockFoodId");
                    replaceModel.MaterialId = item.GetDynamicValue<long>("StockMaterialId");
                    replaceModel.MaterialType = materialType;
                    replaceModel.ReplacePriority = item.GetDynamicValue<int>("REPLACEPRIORITY");
                    replaceModel.BaseQty = item.GetDynamicValue<decimal>("BASEQTY");
                    replaceModel.Forbidstatus = fbidStatus;
                    replaceModel.UseOrgId = item.GetDynamicValue<long>("UseOrgId");
                    replaceModel.MasterId = item.GetDynamicValue<long>("MasterId");
                    DelegateReplaceInfo delegateReplace = new DelegateReplaceInfo();
                    delegateReplace.PrdFoodId = item.GetDynamicValue<long>("FoodId"); ;
                    delegateReplace.PrdMaterialId = item.GetDynamicValue<long>("MaterialId"); ;
                    replaceModel.DelegateReplace = delegateReplace;
                    replaceRelationList.Add(replaceModel);
                }
            }
        }
        #endregion
    }
}
