/*
 * Reworks the quantity fields of the target entry rows (objcol) from the component rows
 * (subObjcol) of food combinations. Both entry points first sum the component rows twice: once per
 * child material and once per parent material, each keyed by combination, food and stock.
 * InsertIntoFEntity moves parent quantity from BaseQty into ReplaceBaseQty across the matching
 * rows. It then passes each child group to CaculateEntry, which spends replacement stock rows by
 * lot, expiry and auxiliary property. InsertIntoReturnFEntity shifts quantities the opposite way
 * and sends child groups with no matching row to CaculateInsertData. Every changed base quantity
 * is converted again into Qty, stock and auxiliary units through UnitConvertServiceHelper.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.Core.TALNOVEL.Entry;
using IxbeNo.DE.Common;
using IxbeNo.BD.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        #region 插入单据体

        /// <summary>
        /// The parent loop runs before the child loop, so CaculateEntry reads BaseQty from rows the
        /// parent loop has already reduced. Both group arrays are built with ToArray, so each
        /// grouping enumerates subObjcol once.
        /// </summary>
        private void InsertIntoFEntity(DynamicObjectCollection objcol, DynamicObjectCollection subObjcol, long stockOrgId,
            List<DynamicObject> replaceMaterialStockList, BusinessInfo businessInfo)
        {
            //临时优化
            // 按照组合Id ，适用食品Id , 子件物料Id , 仓库Id 分组 临时解决
            var subGroups = subObjcol.GroupBy(p => new { ComId = CommonExpand.GetDynamicValue(p, "FoodCombineId_id", 0L), Food = CommonExpand.GetDynamicValue(p, "FoodId_id", 0L), Mat = CommonExpand.GetDynamicValue(p, "SubMaterialId_id", 0L), Stk = CommonExpand.GetDynamicValue(p, "SubStockId_Id", 0L) })
                .Select(g => new {
                    Key = g.Key,
                    TotalBaseQty = g.Sum(p => Convert.ToDecimal(p["SubActualBaseQty"]))
                })
                .ToArray();
            // 按照组合Id ，适用食品Id , 父件物料Id , 仓库Id 分组 临时解决
            var parentGroups = subObjcol.GroupBy(p => new { ComId = CommonExpand.GetDynamicValue(p, "FoodCombineId_id", 0L), Food = CommonExpand.GetDynamicValue(p, "FoodId_id", 0L), Mat = CommonExpand.GetDynamicValue(p, "PARENTMATERIALID_id", 0L), Stk = CommonExpand.GetDynamicValue(p, "SubStockId_Id", 0L) })
                .Select(g => new {
                    Key = g.Key,
                    TotalBaseQty = g.Sum(p => Convert.ToDecimal(p["ParentBaseQty"]))
                })
                .ToArray();
            // First throws when orgSysParamList holds no entry for stockOrgId, so that list must
            // already contain this stock organisation.
            var orgSysParam = orgSysParamList.Where(p => p.OrgId == stockOrgId).First();
            //先循环第一遍累加可替代量
            foreach (var parentGroup in parentGroups)
            {
                // remainingQty is the parent quantity still to be moved into ReplaceBaseQty for
                // this group. Example: a total of 12 over rows with BaseQty 5 and 10 moves 5, then
                // 7, leaving the second row at 3.
                var remainingQty = parentGroup.TotalBaseQty;
                var entries = new List<DynamicObject>();
                // First also throws if the parent material is missing from StockOutMatList.
                var stockOutMat = orgSysParam.StockOutMatList.First(p => p.MaterialId == parentGroup.Key.Mat);
                // When the organisation forbids unstocked materials and the material's status is
                // "B", rows must also match the group's stock. Otherwise a row in any stock can
                // absorb the quantity.
                if (orgSysParam.ForbidMatUnStock && stockOutMat.Forbidstatus == "B")
                {
                    // Rows without an expiry date sort first, because true precedes false in a
                    // descending sort. The rest follow by latest expiry, then by highest seq, and
                    // rows are drained in that order.
                    entries = objcol.Where(s => CommonExpand.GetDynamicValue(s, "MaterialId_id", 0L) == parentGroup.Key.Mat
                            && CommonExpand.GetDynamicValue(s, "SumFoodId_id", 0L) == parentGroup.Key.Food
                            && CommonExpand.GetDynamicValue(s, "CombineId_id", 0L) == parentGroup.Key.ComId
                            && CommonExpand.GetDynamicValue(s, "StockId_id", 0L) == parentGroup.Key.Stk)
                        .OrderByDescending(s => ObjectUtils.IsNullOrEmpty(s["EXPIRYDATE"]))
                        .ThenByDescending(s => s["EXPIRYDATE"])
                        .ThenByDescending(s => s["seq"])
                        .ToList();
                }
                else
                {
                    entries = objcol.Where(s => CommonExpand.GetDynamicValue(s, "MaterialId_id", 0L) == parentGroup.Key.Mat
                            && CommonExpand.GetDynamicValue(s, "SumFoodId_id", 0L) == parentGroup.Key.Food
                            && CommonExpand.GetDynamicValue(s, "CombineId_id", 0L) == parentGroup.Key.ComId)
                        .OrderByDescending(s => ObjectUtils.IsNullOrEmpty(s["EXPIRYDATE"]))
                        .ThenByDescending(s => s["EXPIRYDATE"])
                        .ThenByDescending(s => s["seq"])
                        .ToList();
                }
                // A parent group with no target row moves nothing, and the loop goes on to the
                // next group.
                if (entries.Count == 0)
                {
                    continue;
                }

                // The conversion rate is built once from the first row's material master and
                // units. Every row here has the group's MaterialId, so that rate is reused for all
                // of them.
                var firstEntry = entries.FirstOrDefault();
                var materialDataObj = firstEntry["MaterialId"] as DynamicObject;
                var baseUnitId = Convert.ToInt64(firstEntry["BaseUnitId_Id"]);
                var unitId = Convert.ToInt64(firstEntry["UnitId_Id"]);
                var unitConvertArgs = new GetUnitConvertRateArgs();
                unitConvertArgs.MasterId = Convert.ToInt64(materialDataObj["msterId"]);
                unitConvertArgs.SourceUnitId = baseUnitId;
                unitConvertArgs.DestUnitId = unitId;
                var unitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);

                foreach (var o in entries)
                {
                    // Once the parent quantity is used up, the remaining rows keep their values
                    // untouched.
                    if (remainingQty <= decimal.Zero)
                    {
                        break;
                    }
                    var BaseQty = Convert.ToDecimal(o["BaseQty"]);     //基本数量
                    var ReplaceBaseQty = Convert.ToDecimal(o["ReplaceBaseQty"]);     //参考量
                    // moveQty never exceeds the row's own BaseQty, so BaseQty cannot go below zero
                    // here.
                    var moveQty = Math.Min(BaseQty, remainingQty);
                    BaseQty = BaseQty - moveQty;
                    ReplaceBaseQty = ReplaceBaseQty + moveQty;

                    // Qty and ReplaceQty are recomputed from the new base quantities, which keeps
                    // each unit/base pair consistent.
                    o["Qty"] = unitConvert.ConvertQty(BaseQty);
                    o["BaseQty"] = BaseQty;

                    o["ReplaceQty"] = unitConvert.ConvertQty(ReplaceBaseQty);
                    o["ReplaceBaseQty"] = ReplaceBaseQty;

                    var stockunit = Convert.ToInt64(o["StockUnitId_Id"]);
                    // When the stock unit equals the row unit, the converted Qty is reused;
                    // otherwise BaseQty is converted into the stock unit. DestUnitId on the shared
                    // args is overwritten here, and each later lookup sets it again before
                    // calling.
                    if (stockunit == unitId)
                    {
                        o["StockActualQty"] = o["Qty"];
                    }
                    else
                    {
                        unitConvertArgs.DestUnitId = stockunit;
                        var stockunitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);
                        var stockunitConvertRate = stockunitConvert.ConvertQty(BaseQty);
                        o["StockActualQty"] = stockunitConvertRate;

                    }

                    //计算辅助数量和辅助单位换算率
                    if (o["ExtAuxUnitId"] != null)
                    {
                        // A row drained to zero gets zero auxiliary quantities without a
                        // conversion lookup.
                        if (BaseQty == decimal.Zero)
                        {
                            o["ExtAuxUnitQty"] = 0;
                            o["SecActualQty"] = 0;
                        }
                        else
                        {
                            var ExtAuxUnitQtyId = Convert.ToInt64(o["ExtAuxUnitId_id"]);
                            unitConvertArgs.DestUnitId = ExtAuxUnitQtyId;
                            var ExtAuxUnitQtyConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);
                            o["ExtAuxUnitQty"] = ExtAuxUnitQtyConvert.ConvertQty(BaseQty);
                            o["SecActualQty"] = ExtAuxUnitQtyConvert.ConvertQty(BaseQty);
                        }
                    }
                    remainingQty = remainingQty - moveQty;
                }
            }
            // Child groups are handled only after every parent move is done, each passing its
            // summed SubActualBaseQty to CaculateEntry.
            foreach (var subGroup in subGroups)
            {
                MatInfo matInfo = new MatInfo(subGroup.Key.Stk, subGroup.Key.Food, subGroup.Key.ComId, subGroup.Key.Mat);
                matInfo.BaseQty = subGroup.TotalBaseQty;
                CaculateEntry(objcol, stockOrgId, matInfo, replaceMaterialStockList, businessInfo);
            }
        }

        /// <summary>
        /// Adjusts rows that match on material, food, combination and stock. Child totals move from
        /// ReplaceBaseQty into BaseQty, and parent totals move the other way.
        /// </summary>
        private void InsertIntoReturnFEntity(DynamicObjectCollection objcol, DynamicObjectCollection subObjcol, long stockOrgId, BusinessInfo businessInfo)
        {
            //临时优化
            //子件物料先重新按照组合Id ，适用食品Id , 子件物料Id , 仓库Id 分组
            if (subObjcol.Count == 0)
            {
                // Without component rows there is nothing to shift and nothing to insert.
                return;
            }
            // 按照组合Id ，适用食品Id , 子件物料Id , 仓库Id 分组 临时解决
            var subGroups = subObjcol.GroupBy(p => new { ComId = CommonExpand.GetDynamicValue(p, "FoodCombineId_id", 0L), Food = CommonExpand.GetDynamicValue(p, "FoodId_id", 0L), Mat = CommonExpand.GetDynamicValue(p, "SubMaterialId_id", 0L), Stk = CommonExpand.GetDynamicValue(p, "SubStockId_Id", 0L) })
                .Select(g => new {
                    Key = g.Key,
                    TotalBaseQty = g.Sum(p => Convert.ToDecimal(p["SubActualBaseQty"]))
                })
                .ToArray();
            var parentGroups = subObjcol.GroupBy(p => new { ComId = CommonExpand.GetDynamicValue(p, "FoodCombineId_id", 0L), Food = CommonExpand.GetDynamicValue(p, "FoodId_id", 0L), Mat = CommonExpand.GetDynamicValue(p, "PARENTMATERIALID_id", 0L), Stk = CommonExpand.GetDynamicValue(p, "SubStockId_Id", 0L) })
                .Select(g => new {
                    Key = g.Key,
                    TotalBaseQty = g.Sum(p => Convert.ToDecimal(p["ParentBaseQty"]))
                })
                .ToArray();
            // matInfos records the keys of rows that matched a child group, so the final loop only
            // handles child groups that found no row.
            List<MatInfo> matInfos = new List<MatInfo>();
            foreach (var o in objcol)
            {
                //匹配子件物料分组
                var foodId = CommonExpand.GetDynamicValue(o, "SumFoodId_id", 0L);
                var combineId = CommonExpand.GetDynamicValue(o, "CombineId_id", 0L);
                var materialId = CommonExpand.GetDynamicValue(o, "MaterialId_id", 0L);
                var storageId = CommonExpand.GetDynamicValue(o, "StockId_id", 0L);
                var BaseQty = CommonExpand.GetDynamicValue(o, "BaseQty", decimal.Zero);     //基本数量
                var ReplaceBaseQty = CommonExpand.GetDynamicValue(o, "ReplaceBaseQty", decimal.Zero);     //参考量  
                var match = false;
                // Group keys are unique after GroupBy, so at most one child group fits a row, and
                // break ends the scan.
                foreach (var subGroup in subGroups)
                {
                    if (subGroup.Key.Mat.Equals(materialId) && subGroup.Key.Food.Equals(foodId) && subGroup.Key.ComId.Equals(combineId))
                    {
                        if (subGroup.Key.Stk.Equals(storageId))
                        {
                            // Example: BaseQty 4, ReplaceBaseQty 6 and a child total of 2 give 6
                            // and 4.
                            BaseQty = BaseQty + subGroup.TotalBaseQty;
                            ReplaceBaseQty = ReplaceBaseQty - subGroup.TotalBaseQty;
                            if (!matInfos.Any(p => p.EqualityComparer(storageId, foodId, combineId, materialId)))
                            {
                                matInfos.Add(new MatInfo(storageId, foodId, combineId, materialId));
                            }
                            match = true;
                            break;
                        }
                    }
                }
                //匹配父件物料分组
                foreach (var parentGroup in parentGroups)
                {
                    if (parentGroup.Key.Mat.Equals(materialId) && parentGroup.Key.Food.Equals(foodId) && parentGroup.Key.ComId.Equals(combineId))
                    {
                        if (parentGroup.Key.Stk.Equals(storageId))
                        {
                            // When the row's material is also a parent in some group, both
                            // adjustments apply. BaseQty 6 with a parent total of 3 becomes 3, and
                            // ReplaceBaseQty rises by 3. Parent matches are not added to matInfos.
                            BaseQty = BaseQty - parentGroup.TotalBaseQty;
                            ReplaceBaseQty = ReplaceBaseQty + parentGroup.TotalBaseQty;
                            match = true;
                            break;
                        }
                    }
                }
                // Only rows touched by a group get their derived quantities recomputed; the others
                // keep their values.
                if (match)
                {
                    var materialDataObj = o["MaterialId"] as DynamicObject;
                    var baseUnitId = Convert.ToInt64(o["BaseUnitId_Id"]);
                    var unitId = Convert.ToInt64(o["UnitId_Id"]);
                    var returnUnitId = Convert.ToInt64(o["UnitId_Id"]);
                    var unitConvertArgs = new GetUnitConvertRateArgs();
                    unitConvertArgs.MasterId = Convert.ToInt64(materialDataObj["msterId"]);
                    unitConvertArgs.SourceUnitId = baseUnitId;
                    unitConvertArgs.DestUnitId = unitId;

                    var unitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);

                    o["BaseQty"] = BaseQty;
                    o["Qty"] = unitConvert.ConvertQty(BaseQty);

                    o["ReplaceBaseQty"] = ReplaceBaseQty;
                    o["ReplaceQty"] = unitConvert.ConvertQty(ReplaceBaseQty);

                    var stockunit = Convert.ToInt64(o["StockUnitId_Id"]);
                    if (stockunit == unitId)
                    {
                        o["StockActualQty"] = o["Qty"];
                    }
                    else
                    {
                        unitConvertArgs.DestUnitId = stockunit;
                        var stockunitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);
                        var stockunitConvertRate = stockunitConvert.ConvertQty(BaseQty);
                        o["StockActualQty"] = stockunitConvertRate;

                    }

                    //计算辅助数量和辅助单位换算率
                    var subUnitId = o["SecUnitId"] != null ? Convert.ToInt64(o["SecUnitId_Id"]) : 0;
                    if (subUnitId != 0)
                    {
                        unitConvertArgs.DestUnitId = subUnitId;
                        var subunitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, unitConvertArgs);
                        o["ExtAuxUnitQty"] = subunitConvert.ConvertQty(BaseQty);
                        o["SecActualQty"] = subunitConvert.ConvertQty(BaseQty);
                    }
                }
            }

            //按组合子件物料，食品，组合，仓库 取matInfos并集
            foreach (var subGroup in subGroups)
            {
                // A child group whose key matched no row gets its full total passed to
                // CaculateInsertData with no replacement stock row.
                if (!matInfos.Any(p => p.EqualityComparer(subGroup.Key.Stk, subGroup.Key.Food, subGroup.Key.ComId, subGroup.Key.Mat)))
                {
                    MatInfo matInfo = new MatInfo(subGroup.Key.Stk, subGroup.Key.Food, subGroup.Key.ComId, subGroup.Key.Mat);
                    matInfo.BaseQty = subGroup.TotalBaseQty;
                    CaculateInsertData(objcol, null, stockOrgId, matInfo, businessInfo);
                }
            }
        }

        /// <summary>
        /// Spends a child group's quantity (matInfo.BaseQty) against the replaceMatStkList rows of
        /// the same material and stock, in list order. It writes the unspent amount back into each
        /// row's FBASEQTY.
        /// </summary>
        private void CaculateEntry(DynamicObjectCollection objcol, long stockOrgId, MatInfo matInfo,
            List<DynamicObject> replaceMatStkList, BusinessInfo businessInfo)
        {
            // Target rows must match all four keys of the group. Material is checked first, and
            // the other keys are read only when it matches.
            var objs = objcol.Where(s =>
            {
                var tempMatId = Convert.ToInt64(s["MaterialId_id"]);
                var matchResult = false;
                if (tempMatId.Equals(matInfo.MaterialId))
                {
                    var tempFoodId = Convert.ToInt64(s["SumFoodId_id"]);
                    if (tempFoodId.Equals(matInfo.FoodId))
                    {
                        var tempComId = Convert.ToInt64(s["CombineId_id"]);
                        if (tempComId.Equals(matInfo.CombineId))
                        {
                            matchResult = Convert.ToInt64(s["StockId_id"]).Equals(matInfo.StockId);
                        }
                    }
                }
                return matchResult;
            }).ToList();


            var replaceItem = replaceMatStkList.Where(p =>
            {
                var tempMaterialId = CommonExpand.GetDynamicValue(p, "FMaterialId", 0L);
                return tempMaterialId.Equals(matInfo.MaterialId) && CommonExpand.GetDynamicValue(p, "FStockId", 0L).Equals(matInfo.StockId);
            })
        .ToList();
            // remaining tracks what the group still needs across all stock rows; matInfo.BaseQty
            // is reused below for single shares.
            decimal remaining = matInfo.BaseQty;
            foreach (var replaceitem in replaceItem)
            {
                if (remaining <= decimal.Zero)
                {
                    break;
                }
                var fBaseQty = Convert.ToDecimal(replaceitem["FBASEQTY"]);
                // Stock rows already spent to zero or below are skipped.
                if (fBaseQty <= decimal.Zero)
                {
                    continue;
                }
                var lotInsertFlag = false;
                // requestQty caps this stock row's share at what the group still needs, so
                // remaining 8 against FBASEQTY 10 asks for 8.
                var requestQty = Math.Min(remaining, fBaseQty);
                foreach (var o in objs)
                {
                    // A target row qualifies only with the same lot, the same auxiliary property
                    // and, when both sides have one, the same expiry date. An empty expiry on
                    // either side is not compared.
                    if (Convert.ToInt64(replaceitem["FLot"]) != Convert.ToInt64(o["lot_id"]))
                    {
                        continue;
                    }
                    if (!ObjectUtils.IsNullOrEmpty(replaceitem["FEXPIRYDATE"]) && !ObjectUtils.IsNullOrEmpty(o["EXPIRYDATE"]) && Convert.ToDateTime(replaceitem["FEXPIRYDATE"]) != Convert.ToDateTime(o["EXPIRYDATE"]))
                    {
                        continue;
                    }
                    if (Convert.ToInt64(replaceitem["FAUXPROPID"]) != Convert.ToInt64(o["AuxPropId_id"]))
                    {
                        continue;
                    }
                    // Only the first qualifying row is used, since every branch below ends with
                    // break.
                    lotInsertFlag = true;
                    // When the row's BaseQty already covers the stock row, the stock row is marked
                    // spent and remaining stays as it is.
                    if (fBaseQty <= Convert.ToDecimal(o["BaseQty"]))
                    {
                        // 替代量不足既物料批属性满足
                        replaceitem["FBASEQTY"] = 0;
                        break;
                    }

                    // Example: FBASEQTY 10 and a row BaseQty of 4 give remQty 6. With requestQty
                    // 8, only 6 goes to DoQtyAlter, remaining drops by 6, and the stock row is
                    // spent.
                    var remQty = fBaseQty - Convert.ToDecimal(o["BaseQty"]);
                    if (requestQty >= remQty)
                    {
                        // 替代量不足既物料批属性满足 两个条件 要求大于 替代量  并且 生产超领大于批属性量
                        DoQtyAlter(o, matInfo.MaterialId, remQty, businessInfo);
                        remaining = remaining - remQty;
                        replaceitem["FBASEQTY"] = 0;
                        break;
                    }

                    // Otherwise the whole requestQty is moved and the stock line keeps the
                    // difference, for example 10 - 5 = 5. The scan then stops, since requestQty
                    // has been moved in full.
                    DoQtyAlter(o, matInfo.MaterialId, requestQty, businessInfo);
                    remaining -= requestQty;
                    replaceitem["FBASEQTY"] = CommonExpand.GetDynamicValue(replaceitem, "FBASEQTY", decimal.Zero) - requestQty;
                    break;
                }
                // With no qualifying row, the requested share goes to CaculateInsertData together
                // with the stock row itself. matInfo.BaseQty is overwritten with that share, so
                // the group total is carried only by remaining from here on.
                if (!lotInsertFlag)
                {
                    matInfo.BaseQty = requestQty;
                    CaculateInsertData(objcol, replaceitem, stockOrgId, matInfo, businessInfo);
                    remaining -= requestQty;
                    replaceitem["FBASEQTY"] = CommonExpand.GetDynamicValue(replaceitem, "FBASEQTY", decimal.Zero) - requestQty;
                }
            }
        }
        #endregion
    }
}
