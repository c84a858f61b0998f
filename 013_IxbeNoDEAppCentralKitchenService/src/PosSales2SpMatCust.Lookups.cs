/*
 * Supplies the lookup and mapping steps for a conversion plug-in that builds consumption bills
 * from POS sales. SetOrgAndStockByRelationship groups the target bills by production org and finds
 * each group's stock org through business relationship 2020. It then rewrites the org, owner,
 * keeper and warehouse fields, translating material, food, combine and feel IDs into the stock
 * org's counterparts through the Get*RelateInfo queries. It also appends one OrgDelegate per group
 * to orgDelegateList. The remaining methods read replacement relations and substation stock
 * through SPPickMtrlServiceHelper using the shared whereSql and billType, and GetCanUseStockInfo
 * nets candidate stock against quantities the bills already consume.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App.Core;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// POS下推食品材料耗用单单据转化自动替代插件
    /// </summary>
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// 数量
        /// </summary>
        public decimal qty { get; set; }

        /// <summary>
        /// For each candidate stock row, subtracts the BaseActualQty already taken by entry rows of
        /// every bill in the group for the same material, warehouse, lot and aux property, writes
        /// the remainder back into FBASEQTY, and returns rows still above zero. Example: FBASEQTY
        /// 10 with two bills using 3 and 4 leaves 3 and the row is returned; using 6 and 4 leaves 0
        /// and the row is dropped.
        /// </summary>
        private static List<DynamicObject> GetCanUseStockInfo(IGrouping<long, ExtendedDataEntity> group, DynamicObjectCollection replaceMaterialStockDyCol)
        {
            if (replaceMaterialStockDyCol == null || replaceMaterialStockDyCol.Count == 0)
            {
                // Empty or null input yields a new empty list, not null, so callers can enumerate
                // the result directly.
                return new List<DynamicObject>();
            }
            foreach (var item in replaceMaterialStockDyCol)
            {
                var materialId = item.GetDynamicValue<long>("FMATERIALID");
                var stockId = item.GetDynamicValue<long>("FStockId");
                var propId = item.GetDynamicValue<long>("FAUXPROPID");
                var lotId = item.GetDynamicValue<long>("FLOT");
                var originBaseQty = item.GetDynamicValue<decimal>("FBASEQTY");
                var obj = item["FEXPIRYDATE"];
                // A null expiry becomes DateTime.MinValue, which the filter below treats as "no
                // date match needed", so rows without shelf-life data match on material,
                // warehouse, lot and aux property alone.
                DateTime? expiryDate = obj == null ? DateTime.MinValue : Convert.ToDateTime(obj);
                foreach (var p in group)
                {
                    DynamicObjectCollection col = (DynamicObjectCollection)p["Entity"];
                    // When the expiry is known, entries must also carry equal produce and expiry
                    // dates; entries with a null date never match. No match gives a sum of 0.
                    var baseQty = col.Where(s => s.GetDynamicValue<long>("MATERIALID_ID")==materialId
                    && s.GetDynamicValue<long>("StockId_ID") == stockId
                    && s.GetDynamicValue<long>("Lot_Id") == lotId
                    && s.GetDynamicValue<long>("AuxPropId_Id") == propId
                    && (expiryDate == DateTime.MinValue || (s["ProduceDate"] != null && s.GetDynamicValue<DateTime>("ProduceDate") == item.GetDynamicValue<DateTime>("FPRODUCEDATE") && s["ExpiryDate"] != null && s.GetDynamicValue<DateTime>("ExpiryDate") == expiryDate))).Sum(s => Convert.ToDecimal(s["BaseActualQty"]));
                    // The remainder carries across all bills in the group, so it can go below
                    // zero; such rows are removed by the final filter rather than clamped.
                    originBaseQty -= baseQty;
                }
                // The caller's collection is changed in place, so running this twice on the same
                // rows subtracts the consumption twice.
                item["FBASEQTY"] = originBaseQty;
            }
            return replaceMaterialStockDyCol.Where(p => p.GetDynamicValue<decimal>("FBASEQTY") > 0).ToList();
        }

        
        /// <summary>
        /// 直接覆盖
        /// </summary>
        /// <param name="id_DyObjDictionary"></param>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        private void UpdateDictionary(Dictionary<string, DynamicObject> id_DyObjDictionary, string key, DynamicObject obj)
        {
            // Removing first lets an existing key be overwritten without Add throwing on
            // duplicates; the last value written wins.
            if (id_DyObjDictionary.ContainsKey(key))
            {
                id_DyObjDictionary.Remove(key);
            }
            id_DyObjDictionary.Add(key, obj);
        }


        /// <summary>
        /// 根据关系基库设置目标单据库存组织，货主
        /// </summary>
        private void SetOrgAndStockByRelationship(AfterFieldMappingEventArgs e)
        {

            // Used once per distinct production org, so the relationship, warehouse and ID-mapping
            // queries run per group rather than per bill.
            OrganizationService orgSvc = new OrganizationService();
            ExtendedDataEntity[] headRowCol = e.TargetExtendDataEntitySet.FindByEntityKey("FBillHead");
            foreach (var group in headRowCol.GroupBy(p => Convert.ToInt64((p["PrdOrgId"] as DynamicObject)["Id"])).ToArray())
            {
                // Queries the orgs tied to this production org by relationship type 2020. Only the
                // first returned org is used; when none is returned, the group's bills keep their
                // mapped values and no OrgDelegate is recorded.
                var orgIdArr = orgSvc.GetOrgByBizRelationship(this.Context, group.Key, 2020, true, true);
                if (orgIdArr != null && orgIdArr.Count() != 0)
                {
                    var stockOrgId = Convert.ToInt64(orgIdArr[0]);
                    var prdOrgId = group.Key;
                    // Warehouse of the stock org that corresponds to the production org, or 0 when
                    // none exists; 0 switches the row loop below to the per-material fallback.
                    var stockId = GetStockID(this.Context, stockOrgId, prdOrgId);
                    orgDelegateList.Add(new OrgDelegate(prdOrgId, stockOrgId, stockId));
                    foreach (var item in group.ToList())
                    {
                        // Each field is set both as its _Id value and as the loaded reference
                        // object, read for the field key from the target business info, so the two
                        // stay consistent.
                        item.DataEntity["StockOrgId_Id"] = stockOrgId;
                        var stckOrgDy = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FStockOrgId", stockOrgId.ToString(), e.TargetBusinessInfo);
                        item.DataEntity["StockOrgId"] = stckOrgDy;
                        item.DataEntity["OwnerId_Id"] = stockOrgId;
                        var ownerDy = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FOwnerId0", stockOrgId.ToString(), e.TargetBusinessInfo);
                        item.DataEntity["OwnerId"] = ownerDy;
                        DynamicObjectCollection col = (DynamicObjectCollection)item["Entity"];
                        Dictionary<long, long> id_IdDictionary = new Dictionary<long, long>();
                        // Distinct IDs keep the batched lookup to one query per bill and field.
                        List<long> matList = col.Select(p => p.GetDynamicValue<long>("MaterialId_Id")).Distinct().ToList();
                        // Maps each source material ID to the material with the same master ID
                        // whose use org is the stock org; sources with no counterpart are absent
                        // from the map.
                        id_IdDictionary = GetMatRelateInfo(this.Context, stockOrgId, matList);
                        Dictionary<long, DynamicObject> id_DyObjDictionary = new Dictionary<long, DynamicObject>();
                        foreach (var key in id_IdDictionary)
                        {
                            // Reference objects are keyed by the mapped ID, not the source ID, and
                            // are looked up by the value taken from id_IdDictionary.
                            id_DyObjDictionary.Add(key.Value, CommonServiceHelper.GetDynamicObjectValue(this.Context, "FMaterialId", key.Value.ToString(), e.TargetBusinessInfo));
                        }

                        Dictionary<long, long> foodId_IdDictionary = new Dictionary<long, long>();
                        List<long> foodIdList = col.Select(p => p.GetDynamicValue<long>("SumFoodId_Id")).Distinct().ToList();
                        foodId_IdDictionary = GetFoodRelateInfo(this.Context, stockOrgId, foodIdList);
                        Dictionary<long, DynamicObject> foodId_DyObjDictionary = new Dictionary<long, DynamicObject>();
                        foreach (var key in foodId_IdDictionary)
                        {
                            foodId_DyObjDictionary.Add(key.Value, CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", key.Value.ToString(), e.TargetBusinessInfo));
                        }

                        Dictionary<long, long> combineId_IdDictionary = new Dictionary<long, long>();
                        List<long> combineIdList = col.Select(p => p.GetDynamicValue<long>("CombineId_Id")).Distinct().ToList();
                        // Combine IDs are resolved against the food table too, through
                        // GetFoodRelateInfo.
                        combineId_IdDictionary = GetFoodRelateInfo(this.Context, stockOrgId, combineIdList);
                        Dictionary<long, DynamicObject> combineId_DyObjDictionary = new Dictionary<long, DynamicObject>();
                        foreach (var key in combineId_IdDictionary)
                        {
                            combineId_DyObjDictionary.Add(key.Value, CommonServiceHelper.GetDynamicObjectValue(this.Context, "FCombineId", key.Value.ToString(), e.TargetBusinessInfo));
                        }

                        Dictionary<long, long> feelId_IdDictionary = new Dictionary<long, long>();
                        List<long> feelIdList = col.Select(p => p.GetDynamicValue<long>("FeelId_Id")).Distinct().ToList();
                        // Feel IDs are mapped the same way through POS_Feels.
                        feelId_IdDictionary = GetFeelRelateInfo(this.Context, stockOrgId, feelIdList);
                        Dictionary<long, DynamicObject> feelId_DyObjDictionary = new Dictionary<long, DynamicObject>();
                        foreach (var key in feelId_IdDictionary)
                        {
                            feelId_DyObjDictionary.Add(key.Value, CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFeelId", key.Value.ToString(), e.TargetBusinessInfo));
                        }

                        foreach (var r in col)
                        {
                            // Entry-level owner, keeper and parent owner all become the stock org,
                            // matching the head owner set above.
                            r["OwnerId_Id"] = stockOrgId;
                            var entryOwnerDy = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FOwnerId", stockOrgId.ToString(), e.TargetBusinessInfo);
                            r["OwnerId"] = entryOwnerDy;
                            r["KeeperId_Id"] = stockOrgId;
                            var keeperDy = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FKeeperId", stockOrgId.ToString(), e.TargetBusinessInfo);
                            r["KeeperId"] = keeperDy;
                            r["ParentOwnerId_Id"] = stockOrgId;
                            var parentOwnerDy = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentOwnerId", stockOrgId.ToString(), e.TargetBusinessInfo);
                            r["ParentOwnerId"] = parentOwnerDy;
                            var matId = Convert.ToInt64(r["MaterialId_Id"]);
                            // An unmapped ID becomes 0 and its reference null, so the field is
                            // cleared rather than keeping the source org's value; the same holds
                            // for food, combine and feel below.
                            var relateMatId = id_IdDictionary.ContainsKey(matId) ? id_IdDictionary[matId] : 0;
                            r["MaterialId_Id"] = relateMatId;
                            var matDyObj = id_DyObjDictionary.ContainsKey(relateMatId) ? id_DyObjDictionary[relateMatId] : null;
                            r["MaterialId"] = matDyObj;
                            var fId = Convert.ToInt64(r["SumFoodId_Id"]);
                            var relateFoodId = foodId_IdDictionary.ContainsKey(fId) ? foodId_IdDictionary[fId] : 0;
                            r["SumFoodId_Id"] = relateFoodId;
                            var foodDyObj = foodId_DyObjDictionary.ContainsKey(relateFoodId) ? foodId_DyObjDictionary[relateFoodId] : null;
                            r["SumFoodId"] = foodDyObj;
                            var cId = Convert.ToInt64(r["CombineId_Id"]);
                            var relateCId = combineId_IdDictionary.ContainsKey(cId) ? combineId_IdDictionary[cId] : 0;
                            r["CombineId_Id"] = relateCId;
                            var combineDyObj = combineId_DyObjDictionary.ContainsKey(relateCId) ? combineId_DyObjDictionary[relateCId] : null;
                            r["CombineId"] = combineDyObj;
                            var feelId = Convert.ToInt64(r["FeelId_Id"]);
                            var relateFId = feelId_IdDictionary.ContainsKey(feelId) ? feelId_IdDictionary[feelId] : 0;
                            r["FeelId_Id"] = relateFId;
                            var feelDyObj = feelId_DyObjDictionary.ContainsKey(relateFId) ? feelId_DyObjDictionary[relateFId] : null;
                            r["FeelId"] = feelDyObj;

                            // Without a warehouse tied to the org, the first entry of the mapped
                            // material's MaterialStock is used. When matDyObj is null or has no
                            // stock entry, the row keeps its mapped warehouse.
                            if (stockId == 0)
                            {
                                DynamicObject mobj = matDyObj;
                                DynamicObjectCollection mstockCol = mobj == null ? null : mobj["MaterialStock"] as DynamicObjectCollection;
                                if (mstockCol != null && mstockCol.Count > 0)
                                {
                                    // Only the first MaterialStock row is taken, so the order of
                                    // that collection decides the warehouse when a material lists
                                    // several.
                                    var rstockId = mstockCol[0].GetDynamicValue<long>("StockId_Id");
                                    r["StockId_Id"] = rstockId;
                                    var rstockDyObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FStockId", rstockId.ToString(), e.TargetBusinessInfo);
                                    r["StockId"] = rstockDyObj;
                                }
                            }
                            else
                            {
                                // An org-level warehouse overrides any per-material warehouse on
                                // every row of the bill.
                                r["StockId_Id"] = stockId;
                                var rstockDyObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FStockId", stockId.ToString(), e.TargetBusinessInfo);
                                r["StockId"] = rstockDyObj;
                            }
                        }
                    }
                }
            }

        }


        #region 获取2020关系下的替代关系信息
        /// <summary>
        /// Loads the replacement relations visible to orgId for the given sub-materials, filtered
        /// by whereSql and billType, and appends one ReplaceRelation per row to the caller's list.
        /// A null result leaves the list unchanged.
        /// </summary>
        private void GetReplaceRelation(long orgId, bool forbidMatUnStock, List<long> subMaterialIdList, ref List<ReplaceRelation> replaceRelationList)
        {
            DynamicObjectCollection data = SPPickMtrlServiceHelper.GetOrgSubInfo(this.Context, whereSql, orgId, subMaterialIdList, billType);
            if (data == null) return;
            foreach (var item in data)
            {
                // The stored integer is cast straight to FCCMaterialType; a missing value reads as
                // 0.
                FCCMaterialType materialType = (FCCMaterialType)item.GetDynamicValue<int>("MATERIALTYPE", 0);
                string forbidstatus = item.GetDynamicValue<string>("FORBIDSTATUS", null);
                //禁用物料不替代,子物料库存状态为禁用时则不参与替代
                if (forbidMatUnStock && materialType == FCCMaterialType.SubMaterial && forbidstatus == "B")
                {
                    // Only sub-materials with status "B" are skipped, and only when
                    // forbidMatUnStock is set; main materials are kept whatever their status.
                    continue;
                }
                ReplaceRelation replaceRelation = new ReplaceRelation();
                replaceRelation.Id = item.GetDynamicValue<long>("FID", 0);
                replaceRelation.Replacegroup = item.GetDynamicValue<int>("REPLACEGROUP", 0);
                replaceRelation.FoodId = item.GetDynamicValue<long>("FOODID", 0);
                replaceRelation.MaterialId = item.GetDynamicValue<long>("MATERIALID", 0);
                replaceRelation.MaterialType = materialType;
                replaceRelation.ReplacePriority = item.GetDynamicValue<int>("REPLACEPRIORITY", 0);
                replaceRelation.BaseQty = item.GetDynamicValue<decimal>("BASEQTY", 0);
                replaceRelation.Forbidstatus = forbidstatus;

                // Rows are appended in the order the query returns them, without sorting by
                // ReplacePriority.
                replaceRelationList.Add(replaceRelation);
            }
        }
        #endregion

        #region 获取出库子仓存货信息
        /// <summary>
        /// Reads stock rows for the given substations and appends one StockOutMat per row. The
        /// quantity depends on forbidMatUnStock and status: when the flag is off or the status is
        /// "A", it is BASEQTY minus STKBASEQTY, otherwise BASEQTY alone. Example: BASEQTY 20 and
        /// STKBASEQTY 5 give 15 for status "A", but 20 for status "B" with the flag on.
        /// </summary>
        private void GetStockOutMat(List<long> storageList, bool forbidMatUnStock, ref List<StockOutMat> stockOutMatList)
        {
            DynamicObjectCollection data = SPPickMtrlServiceHelper.GetAllSubstationInfo(this.Context, whereSql, storageList, billType);
            if (data == null) return;
            foreach (var item in data)
            {
                string forbidstatus = item.GetDynamicValue<string>("FORBIDSTATUS", null);

                if (!forbidMatUnStock || forbidstatus == "A")
                {
                    // The status stored on the StockOutMat is read again from the row and equals
                    // forbidstatus.
                    stockOutMatList.Add(new StockOutMat(item.GetDynamicValue<long>("STOCKID", 0), item.GetDynamicValue<long>("MATERIALID", 0), item.GetDynamicValue<string>("FORBIDSTATUS", null), item.GetDynamicValue<decimal>("BASEQTY", 0) - item.GetDynamicValue<decimal>("STKBASEQTY", 0)));
                }
                else
                {
                    stockOutMatList.Add(new StockOutMat(item.GetDynamicValue<long>("STOCKID", 0), item.GetDynamicValue<long>("MATERIALID", 0), item.GetDynamicValue<string>("FORBIDSTATUS", null), item.GetDynamicValue<decimal>("BASEQTY", 0)));
                }
            }

        }
        #endregion

        #region 获取2020关系基库OrgId下的物料对应关系
        /// <summary>
        /// Alias b is the input material and a is the copy sharing its FMASTERID whose FUSEORGID is
        /// orgId. The result maps input ID to that org's ID, so inputs without a copy in orgId are
        /// left out.
        /// </summary>
        private Dictionary<long, long> GetMatRelateInfo(Context ctx, long orgId, List<long> matList)
        {
            // Only the list count is interpolated, as a cardinality hint; the IDs themselves go in
            // as a udt_inttable parameter split by fn_StrSplit.
            string sql = $@"select b.FMATERIALID,a.FMATERIALID Mat
            from T_BD_MATERIAL a 
            inner join T_BD_MATERIAL b on a.FMASTERID=b.FMASTERID 
            INNER JOIN (select /*+ cardinality(b {matList.Count})*/ fid from table(fn_StrSplit(@FID,',',1)) b) T ON b.FMATERIALID = T.fid 
            where a.FUSEORGID=@OrgId  ";
            List<SqlParam> pars = new List<SqlParam>();
            pars.Add(new SqlParam("@OrgId", KDDbType.Int64, orgId));
            pars.Add(new SqlParam("@FID", KDDbType.udt_inttable, matList.ToArray()));
            Dictionary<long, long> result = new Dictionary<long, long>();
            using (IDataReader DR = DBUtils.ExecuteReader(ctx, sql, pars))
                while (DR.Read()) { result.Add(Convert.ToInt64(DR["FMATERIALID"]), Convert.ToInt64(DR["Mat"])); }
            return result;
        }
        #endregion

        #region 获取2020关系基库OrgId下的菜品对应关系
        /// <summary>
        /// Same master-ID mapping as GetMatRelateInfo, over POS_FoodDEF keyed by FOODID; callers
        /// use it for both food and combine IDs.
        /// </summary>
        private Dictionary<long, long> GetFoodRelateInfo(Context ctx, long orgId, List<long> foodList)
        {
            string sql = $@"select b.FOODID,a.FOODID RelateFood
            from POS_FoodDEF a 
            inner join POS_FoodDEF b on a.FMASTERID=b.FMASTERID 
            INNER JOIN (select /*+ cardinality(b {foodList.Count})*/ fid from table(fn_StrSplit(@FID,',',1)) b) T ON b.FOODID = T.fid 
            where a.FUSEORGID=@OrgId  ";
            List<SqlParam> pars = new List<SqlParam>();
            pars.Add(new SqlParam("@OrgId", KDDbType.Int64, orgId));
            pars.Add(new SqlParam("@FID", KDDbType.udt_inttable, foodList.ToArray()));
            Dictionary<long, long> result = new Dictionary<long, long>();
            using (IDataReader DR = DBUtils.ExecuteReader(ctx, sql, pars))
                while (DR.Read()) { result.Add(Convert.ToInt64(DR["FOODID"]), Convert.ToInt64(DR["RelateFood"])); }
            return result;
        }
        #endregion

        #region 获取2020关系基库OrgId下的包厢对应关系
        /// <summary>
        /// Same master-ID mapping over POS_Feels, keyed by FID and aliased to FeelId and
        /// RelateFeelId for the reader.
        /// </summary>
        private Dictionary<long, long> GetFeelRelateInfo(Context ctx, long orgId, List<long> feelList)
        {
            string sql = $@"select b.FID FeelId,a.FID RelateFeelId
            from POS_Feels a 
            inner join POS_Feels b on a.FMASTERID=b.FMASTERID 
            INNER JOIN (select /*+ cardinality(b {feelList.Count})*/ fid from table(fn_StrSplit(@FID,',',1)) b) T ON b.FID = T.fid 
            where a.FUSEORGID=@OrgId  ";
            List<SqlParam> pars = new List<SqlParam>();
            pars.Add(new SqlParam("@OrgId", KDDbType.Int64, orgId));
            pars.Add(new SqlParam("@FID", KDDbType.udt_inttable, feelList.ToArray()));
            Dictionary<long, long> result = new Dictionary<long, long>();
            using (IDataReader DR = DBUtils.ExecuteReader(ctx, sql, pars))
                while (DR.Read()) { result.Add(Convert.ToInt64(DR["FeelId"]), Convert.ToInt64(DR["RelateFeelId"])); }
            return result;
        }
        #endregion

        #region 获取2020关系基库OrgId下的仓库
        /// <summary>
        /// Returns the first warehouse owned by useOrgId whose FCORRESPONDORGID is orgId, or 0 when
        /// there is none; the query has no ORDER BY, so with several matches the database decides
        /// which comes first.
        /// </summary>
        private int GetStockID(Context ctx, long useOrgId, long orgId)
        {
            string sql = @"select FStockID from T_BD_STOCK where FUSEORGID = @UseOrgId and FCORRESPONDORGID=@OrgId ";
            DynamicObjectCollection colls = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@UseOrgId", KDDbType.Int64, useOrgId),
                new SqlParam("@OrgId", KDDbType.Int64, orgId));
            if (colls != null && colls.Count > 0)
            {
                // The ID is narrowed to int; Convert.ToInt32 throws OverflowException for values
                // above Int32.MaxValue.
                return Convert.ToInt32(colls[0]["FStockID"]);
            }
            return 0;
        }

        /// <summary>
        /// Returns the first T_BD_MATERIALSTOCK warehouse for the material, or 0 when the material
        /// has no row; the query has no ORDER BY, so with several rows the choice follows database
        /// order.
        /// </summary>
        private int GetDefaultStockID(Context ctx, int materialId)
        {
            string sql = @"select FStockID from T_BD_MATERIALSTOCK where FMATERIALID=@MaterialId ";
            DynamicObjectCollection colls = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@MaterialId", KDDbType.Int64, (long)materialId));
            if (colls != null && colls.Count > 0)
            {
                return Convert.ToInt32(colls[0]["FStockID"]);
            }
            return 0;
        }
        #endregion

    }
}
