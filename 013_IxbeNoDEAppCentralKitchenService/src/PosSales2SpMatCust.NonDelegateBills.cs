/*
 * Helpers for a bill-conversion plug-in that pick the warehouses each bill group draws from and
 * then deduct outbound quantities from the bill's entry rows. IsDelegateStockAndValid fills
 * caller-owned lists of general and return warehouse ids for one group, using the delegation
 * entries in orgDelegateList when a production organisation has one. It throws a single combined
 * error when any warehouse cannot be found. HandlerBill and HandlerReturnBill narrow a material
 * list to one warehouse, hand it to the substitution routines, and drop entries left at zero.
 * ConvertOnStockQty uses the settings in orgSysParamList to consume remaining quantities row by
 * row and recompute every unit's quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.DE.Common;


namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// Returns true when at least one bill in the group has a production organisation listed in
        /// orgDelegateList. Each bill's warehouse id is added, without duplicates, to
        /// returnStorageList when FStockDirect is RETURN and to storageList when it is GENERAL.
        /// Other directions add nothing. Missing warehouses are collected across the whole group
        /// and reported together at the end, so one exception lists every problem.
        /// </summary>
        private bool IsDelegateStockAndValid(IGrouping<long, ExtendedDataEntity> group, ref List<long> returnStorageList, ref List<long> storageList)
        {
            // Stays false unless a delegated organisation is met. It is never reset, so one
            // delegated bill makes the whole group true.
            bool result = false;
            StringBuilder nonStockSb = new StringBuilder();
            List<string> deptNames = new List<string>();
            List<string> entityMatNumbers = new List<string>();
            List<string> entityDeptNames = new List<string>();
            foreach (ExtendedDataEntity item in group)
            {
                string stockDirect = item["FStockDirect"].ToString();
                long prdOrgId = Convert.ToInt64(item["PrdOrgId_Id"]);
                long storageId = 0;
                // Without a delegation entry, the warehouse comes from the Fbase reference on the
                // bill's WorkShopId department.
                if (!orgDelegateList.Exists(p => p.PrdOrgId == prdOrgId))
                {
                    var workshopWarehousebase = (item["WorkShopId"] as DynamicObject)["Fbase"];
                    if (workshopWarehousebase != null)
                    {
                        storageId = Convert.ToInt64((workshopWarehousebase as DynamicObject)["Id"]);
                        if (stockDirect.EqualsIgnoreCase("RETURN"))
                        {
                            if (!returnStorageList.Contains(storageId))
                            {
                                returnStorageList.Add(storageId);
                            }
                        }
                        else if (stockDirect.EqualsIgnoreCase("GENERAL"))
                        {
                            if (!storageList.Contains(storageId))
                            {
                                storageList.Add(storageId);
                            }
                        }
                    }
                    else
                    {
                        // The department has no warehouse, so its name is kept for the error
                        // message instead of a warehouse id.
                        var deptName = (item["WorkShopId"] as DynamicObject)["Name"].ToString();
                        if (!deptNames.Contains(deptName))
                        {
                            deptNames.Add(deptName);
                        }
                    }
                }
                else
                {
                    // With a delegation entry, its StockId is used for the whole bill. A zero
                    // StockId falls through to the per-row warehouses below.
                    var orgDelegate = orgDelegateList.First(p => p.PrdOrgId == prdOrgId);
                    result = true;
                    storageId = orgDelegate.StockId;
                    if (storageId != 0)
                    {
                        if (stockDirect.EqualsIgnoreCase("RETURN"))
                        {
                            if (!returnStorageList.Contains(storageId))
                            {
                                returnStorageList.Add(storageId);
                            }
                        }
                        else if (stockDirect.EqualsIgnoreCase("GENERAL"))
                        {
                            if (!storageList.Contains(storageId))
                            {
                                storageList.Add(storageId);
                            }
                        }
                    }
                    else
                    {
                        // The production organisation's name stands in as the department name in
                        // the later message.
                        var deptName = (item["PrdOrgId"] as DynamicObject)["Name"].ToString();
                        DynamicObjectCollection matEntryData = item["Entity"] as DynamicObjectCollection;
                        foreach (var row in matEntryData)
                        {
                            // Each material row may carry its own warehouse. A zero StockId_ID
                            // records the row's material number and the organisation name as
                            // missing.
                            storageId = row.GetDynamicValue<long>("StockId_ID", 0);
                            if (storageId != 0)
                            {
                                if (stockDirect.EqualsIgnoreCase("RETURN"))
                                {
                                    if (!returnStorageList.Contains(storageId))
                                    {
                                        returnStorageList.Add(storageId);
                                    }
                                }
                                else if (stockDirect.EqualsIgnoreCase("GENERAL"))
                                {
                                    if (!storageList.Contains(storageId))
                                    {
                                        storageList.Add(storageId);
                                    }
                                }

                            }
                            else
                            {
                                var matNumber = (row["MATERIALID"] as DynamicObject)["Number"].ToString();
                                if (!entityMatNumbers.Contains(matNumber))
                                {
                                    entityMatNumbers.Add(matNumber);
                                }
                                if (!entityDeptNames.Contains(deptName))
                                {
                                    entityDeptNames.Add(deptName);
                                }
                            }
                        }
                    }

                }
            }

            // The organisation named in all messages is the StockOrgId of the group's first bill.
            if (deptNames.Count > 0)
            {
                nonStockSb.AppendLine(string.Format("组织【{0}】部门【{1}】未设置部门仓库!", (group.First()["StockOrgId"] as DynamicObject)["Name"].ToString(), string.Join(",", deptNames)));
            }

            if (entityDeptNames.Count > 0)
            {
                string stockOrgName = (group.First()["StockOrgId"] as DynamicObject)["Name"].ToString();
                // One line per delegating organisation without a warehouse. The message puts that
                // organisation first and the stock organisation second, then adds one line listing
                // every material number without a default warehouse.
                entityDeptNames.ForEach(p => nonStockSb.AppendLine(string.Format("组织【{0}】已设置委托扣库，但未设置受托组织【{1}】下对应组织为自己的仓库!", p, stockOrgName)));

                nonStockSb.AppendLine(string.Format("且受托组织【{0}】下物料【{1}】未设置默认仓库!", stockOrgName, string.Join(",", entityMatNumbers)));
            }

            // Any collected message aborts the conversion through KDException. The lists passed by
            // ref may already hold ids added during the loop.
            if (nonStockSb.Length > 0)
            {
                throw new KDException("", nonStockSb.ToString());
            }
            return result;
        }

        /// <summary>
        /// 处理普通仓库的物料是否可替代
        /// </summary>
        private void HandlerBill(ExtendedDataEntity billHeadData, List<StockOutMat> stockOutMatList, List<ReplaceRelation> replaceRelationList, List<DynamicObject> replaceMatStkQtyList, List<ReplaceMatStkInfo> replaceMatStkInfoList, long stockOrgId, long storageId, BusinessInfo businessInfo)
        {
            // Nothing to do when there are no outbound materials, none for this warehouse, or no
            // replacement stock quantities to draw on.
            if (stockOutMatList.Count() == 0)
            {
                return;
            }
            // Filtering into a new list lets entries be removed from stockOutMatList in the loop
            // below without changing the sequence being iterated.
            List<StockOutMat> stockOutEntityList = stockOutMatList.Where(p => p.StockId == storageId).ToList();
            if (stockOutEntityList.Count() == 0)
            {
                return;
            }
            if (replaceMatStkQtyList.Count == 0)
            {
                return;
            }
            // Entries whose BaseQty is zero after this call are treated as fully covered and
            // removed from the caller's stockOutMatList.
            OpenMaterialSubstation(billHeadData, storageId, stockOrgId, stockOutEntityList, replaceRelationList, replaceMatStkQtyList, replaceMatStkInfoList, businessInfo);
            foreach (var e in stockOutEntityList)
            {
                if (e.BaseQty == 0)
                {
                    stockOutMatList.Remove(e);
                }
            }
        }

        /// <summary>
        /// 处理餐饮退料仓的物料是否可替代
        /// </summary>
        private void HandlerReturnBill(ExtendedDataEntity billHeadData, DynamicObjectCollection returnSubDyCol, long stockOrgId, long storageId, BusinessInfo businessInfo)
        {
            if (returnSubDyCol.Count() == 0)
            {
                return;
            }
            // Only return-substitution rows whose STOCKID matches this warehouse are passed on.
            // Working from a separate list keeps the removals below from disturbing the
            // enumeration.
            List<DynamicObject> rst = returnSubDyCol.Where(p => p.GetDynamicValue<long>("STOCKID", 0) == storageId).ToList();
            if (rst.Count() == 0)
            {
                return;
            }
            OpenReturnMaterialSubstation(billHeadData, storageId, stockOrgId, rst, businessInfo);
            // Rows whose SUBBASEQTY is zero after substitution are removed from the caller's
            // collection.
            foreach (var e in rst)
            {
                if (e.GetDynamicValue<decimal>("SUBBASEQTY", 0) == 0)
                {
                    returnSubDyCol.Remove(e);
                }
            }
        }
        /// <summary>
        /// 转换库存数量等
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="stockOutMatList"></param>
        private void ConvertOnStockQty(ExtendedDataEntity billHeadData, List<StockOutMat> stockOutMatList, BusinessInfo businessInfo)
        {
            DynamicObjectCollection entityDyCol = (DynamicObjectCollection)billHeadData["Entity"];
            DynamicObjectCollection substitutionDyCol = (DynamicObjectCollection)billHeadData["SubstutionEntity"];
            // First throws if orgSysParamList has no entry for the bill's stock organisation.
            // Likewise, every material processed below must appear in that entry's
            // StockOutMatList.
            var orgSysParam = orgSysParamList.Where(p => p.OrgId == Convert.ToInt64(billHeadData["StockOrgId_Id"])).First();
            foreach (var stockOutStkMat in stockOutMatList)
            {
                // Entries with no remaining quantity are skipped. BaseQty on each processed entry
                // is reduced in place as rows absorb it.
                if (stockOutStkMat.BaseQty <= 0)
                {
                    continue;
                }
                long materialId = stockOutStkMat.MaterialId;
                decimal needQty;
                decimal baseQty;
                List<DynamicObject> group = new List<DynamicObject>();
                StockOutMat stockOutMat = orgSysParam.StockOutMatList.First(p => p.MaterialId == materialId);
                // When the organisation sets ForbidMatUnStock and the material's Forbidstatus is
                // B, rows with any lot or auxiliary property are eligible. Otherwise only rows
                // with no lot and no auxiliary property are used.
                if (orgSysParam.ForbidMatUnStock && stockOutMat.Forbidstatus=="B")
                {
                    // Rows without an expiry date come first, because true sorts above false when
                    // descending. Then come later expiry dates, then higher seq values.
                    group = entityDyCol.Where(p => p.GetDynamicValue<long>("materialId_Id", 0) == materialId && p.GetDynamicValue<long>("stockId_Id", 0) == stockOutStkMat.StockId && p.GetDynamicValue<decimal>("BaseQty", 0) > 0)
                    .OrderByDescending(p => p["EXPIRYDATE"].IsNullOrEmpty())
                    .ThenByDescending(s => s["EXPIRYDATE"])
                    .ThenByDescending(s => s.GetDynamicValue<int>("seq", 0))
                    .ToList();
                }
                else
                {
                    group = entityDyCol.Where(p => p.GetDynamicValue<long>("materialId_Id", 0) == materialId && p.GetDynamicValue<long>("stockId_Id", 0) == stockOutStkMat.StockId && p.GetDynamicValue<long>("lot_id", 0) == 0 && p.GetDynamicValue<long>("AuxPropId_id", 0) == 0 && p.GetDynamicValue<decimal>("BaseQty", 0) > 0)
                    .OrderByDescending(p => p["EXPIRYDATE"].IsNullOrEmpty())
                    .ThenByDescending(s => s["EXPIRYDATE"])
                    .ThenByDescending(s => s.GetDynamicValue<int>("seq", 0))
                    .ToList();
                }

                foreach (DynamicObject data in group)
                {
                    DynamicObject matDyObj = data["MaterialId"] as DynamicObject;
                    baseQty = Convert.ToDecimal(data["BaseQty"]);
                    // Each row absorbs as much of the remaining quantity as it holds. For example,
                    // with 5 remaining and rows of 3 and 4, the first row drops to 0 and leaves 2,
                    // and the second drops from 4 to 2 and leaves 0. Once nothing remains, later
                    // rows get needQty 0 and keep their quantities.
                    needQty = Math.Min(stockOutStkMat.BaseQty, baseQty);
                    stockOutStkMat.BaseQty -= needQty;

                    decimal baseActualQty = Convert.ToDecimal(data["BaseActualQty"]);
                    long docUnitId = Convert.ToInt64(data["UnitId_id"]);
                    long baseUnitId = Convert.ToInt64(data["BaseUnitId_id"]);
                    // One argument object converts from the base unit to the document unit. Its
                    // DestUnitId is reassigned below before each further lookup.
                    var ruc = new GetUnitConvertRateArgs();
                    ruc.MasterId = Convert.ToInt64(matDyObj["msterId"]);
                    ruc.SourceUnitId = baseUnitId;
                    ruc.DestUnitId = docUnitId;
                    var unitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, ruc);

                    // BaseQty and BaseActualQty are both reduced by the same amount. Qty and
                    // ActualQty are then recomputed from them in the document unit.
                    baseQty = baseQty - needQty;
                    baseActualQty = baseActualQty - needQty;
                    //赋值
                    data["BASEQTY"] = baseQty;
                    data["BaseActualQty"] = baseActualQty;

                    data["Qty"] = unitConvert.ConvertQty(baseQty, "");
                    data["ActualQty"] = unitConvert.ConvertQty(baseActualQty, "");


                    long stockUnitId = Convert.ToInt64(data["StockUnitId_Id"]);
                    // When the stock unit matches the document unit, Qty is copied. Otherwise the
                    // reduced base quantity is converted into the stock unit.
                    if (stockUnitId == docUnitId)
                    {
                        data["StockActualQty"] = data["Qty"];
                    }
                    else
                    {
                        ruc.DestUnitId = stockUnitId;
                        UnitConvert stockUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, ruc);
                        decimal stockActualQty = stockUnitConvert.ConvertQty(baseQty, "");
                        data["StockActualQty"] = stockActualQty;
                    }

                    // The material's first MaterialStock row decides whether an auxiliary unit
                    // applies. A zero id leaves ExtAuxUnitQty and SecActualQty unchanged.
                    long secUnitId = Convert.ToInt64((matDyObj["MaterialStock"] as DynamicObjectCollection)[0]["AuxUnitID_id"]);
                    if (!secUnitId.IsNullOrEmpty() && secUnitId != 0)
                    {
                        DynamicObject secUnitdyObj = data["SecUnitId"] as DynamicObject;
                        // The conversion target is the row's own SecUnitId, and both auxiliary
                        // quantity fields receive the same converted value.
                        ruc.DestUnitId = Convert.ToInt64(secUnitdyObj["Id"]);
                        UnitConvert secUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, ruc);
                        decimal secActualQty = secUnitConvert.ConvertQty(baseQty, "");
                        data["ExtAuxUnitQty"] = secActualQty;
                        data["SecActualQty"] = secActualQty;
                    }

                }
            }
        }

    }
}
