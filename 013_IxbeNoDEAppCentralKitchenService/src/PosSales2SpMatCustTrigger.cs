/*
 * Builds substitute-material entries for a food-material consumption document converted from POS
 * sales. It splits parent material base quantities over the outbound material rows in objcol and
 * appends one entry to subObjcol per allocation through InsertIntoSubObject.
 * DoReturnMaterialSubstation spreads substitute quantities the caller already knows back over rows
 * of the same food and parent material. DoMaterialSubstation finds substitutes through relations
 * by priority and draws on a substitute stock pool that its allocations reduce. Both reuse one
 * MatCustDataSubEntity and one field dictionary for every entry, overwrite fields before each
 * insert, number SEQ from 1 within each call, and write the unallocated quantity back onto their
 * input items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.TALNOVEL.Entry;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.Core.BD;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// POS下推食品材料耗用单单据转化自动替代插件
    /// </summary>
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// Spreads returned substitute quantities back over the outbound material rows of the same
        /// food and parent material, adding one substitute entry per row consumed. Each item's
        /// unallocated parent and substitute base quantities are written back to it.
        /// </summary>
        private void DoReturnMaterialSubstation(long storageId,
            List<DynamicObject> returnSubDyObjList,
            DynamicObjectCollection objcol,
            DynamicObjectCollection subObjcol,
            BusinessInfo businessInfo)
        {
            // SEQ for the inserted entries; it rises by one per insert across all items of this
            // call.
            int seqInsertValue = 1;
            // One entity is reused for every inserted entry, so any field not set again for a row
            // keeps the value from the previous insert.
            MatCustDataSubEntity subEntity = new MatCustDataSubEntity();
            Dictionary<string, DynamicObject> DicEntryID = new Dictionary<string, DynamicObject>();
            subEntity.SubStockId = storageId;

            // The stock object is loaded once because the storage is the same for every entry in
            // this call.
            DynamicObject dySubStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", storageId.ToString(), businessInfo);

            // Items are handled in ascending FOODCOMBINEID order. Reassigning the parameter leaves
            // the order of the caller's list as it was, but the items are still the caller's
            // objects and get written below.
            returnSubDyObjList = returnSubDyObjList.OrderBy(p => p["FOODCOMBINEID"]).ToList();
            foreach (DynamicObject returnSubItem in returnSubDyObjList)
            {
                decimal baseQty = Convert.ToDecimal(returnSubItem["baseQty"]);
                // Items with nothing to return are skipped. This also keeps baseQty above zero for
                // the rate division further down.
                if (baseQty <= 0)
                {
                    continue;
                }
                subEntity.FoodId = Convert.ToInt64(returnSubItem["FOODID"]);  
                subEntity.ParentMaterialId = Convert.ToInt64(returnSubItem["PARENTMATERIALID"]);
                long foodCombineId = returnSubItem.GetDynamicValue<long>("FOODCOMBINEID");

                // Candidate rows have the same food and parent material and a positive quantity.
                // Rows whose combine equals the item's FOODCOMBINEID come first, because true
                // sorts before false in the descending key. Ties are then ordered by lot ascending
                // and by SEQ descending.
                List<DynamicObject> stkOutMatList = objcol.Where(s => Convert.ToInt64(s["SumFoodId_ID"]) == subEntity.FoodId && Convert.ToInt64(s["MATERIALID_ID"]) == subEntity.ParentMaterialId
                                                                                       && Convert.ToDecimal(s["BaseQty"]) > 0)  //过滤生成的零数量的行
                                                                        .OrderByDescending(p => p.GetDynamicValue<long>("CombineId_ID") == foodCombineId).ThenBy(s => s["Lot_Id"]).ThenByDescending(q => q["SEQ"]).ToList();
                // With no matching row the item is left untouched, including its quantities.
                if (stkOutMatList.Count() != 0)
                {
                    subEntity.SubMaterialId = Convert.ToInt64(returnSubItem["SUBMATERIALID"]);
                    decimal subBaseQty = Convert.ToDecimal(returnSubItem["subBaseQty"]);
                    // Substitute base quantity per parent base unit, used to scale rows that take
                    // only part of the item. For example, 5 substitute against 10 parent gives
                    // 0.5.
                    decimal conversionRate = subBaseQty / baseQty;
                    DynamicObject FoodIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", subEntity.FoodId.ToString(), businessInfo);
                    DynamicObject ParentMaterialIDDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentMaterialID", subEntity.ParentMaterialId.ToString(), businessInfo);
                    // The parent's BOM unit and base unit are read from the first row of the
                    // material's produce and base sub-collections.
                    subEntity.ParentUnitId = Convert.ToInt64((ParentMaterialIDDynamicObject["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                    subEntity.ParentBaseUnitId = Convert.ToInt64((ParentMaterialIDDynamicObject["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);

                    DynamicObject ParentUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentUnitId", subEntity.ParentUnitId.ToString(), businessInfo);
                    DynamicObject ParentBaseUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentBaseUnitId", subEntity.ParentBaseUnitId.ToString(), businessInfo);

                    int ParentPrecision = Convert.ToInt16(ParentBaseUnitIdDynamicObject["Precision"]);
                    BOSEnums.Enu_RoundType ParentRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(ParentBaseUnitIdDynamicObject["RoundType"]);

                    // Converts the parent's base unit to its BOM unit, so ParentQty can be filled
                    // from ParentBaseQty for each entry.
                    var parentArg = new GetUnitConvertRateArgs();
                    parentArg.MasterId = Convert.ToInt64(ParentMaterialIDDynamicObject["msterId"]);
                    parentArg.SourceUnitId = subEntity.ParentBaseUnitId;
                    parentArg.DestUnitId = subEntity.ParentUnitId;
                    var ParentUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, parentArg);

                    // Cleared for each item because its keys are re-added with Add, which throws
                    // on a key that is already present.
                    DicEntryID.Clear();
                    DicEntryID.Add("FoodId", FoodIdDynamicObject);
                    DicEntryID.Add("SubStockId", dySubStock);
                    DicEntryID.Add("ParentMaterialId", ParentMaterialIDDynamicObject);
                    DicEntryID.Add("ParentUnitId", ParentUnitIdDynamicObject);
                    DicEntryID.Add("ParentBaseUnitId", ParentBaseUnitIdDynamicObject);

                    // The substitute material's units are resolved once per item, since every
                    // entry for this item uses the same substitute.
                    DynamicObject SubMaterialIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialId", subEntity.SubMaterialId.ToString(), businessInfo);
                    subEntity.SubUnitId = Convert.ToInt64((SubMaterialIdDynamicObject["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                    subEntity.SubBaseUnitId = Convert.ToInt64((SubMaterialIdDynamicObject["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);

                    DynamicObject SubUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitId", subEntity.SubUnitId.ToString(), businessInfo);
                    DynamicObject SubBaseUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitId", subEntity.SubBaseUnitId.ToString(), businessInfo);

                    int SubPrecision = Convert.ToInt16(SubBaseUnitIdDynamicObject["Precision"]);
                    BOSEnums.Enu_RoundType SubRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(SubBaseUnitIdDynamicObject["RoundType"]);

                    // Converts the substitute's base unit to its BOM unit, used to fill
                    // SubActualQty for each entry.
                    var subArg = new GetUnitConvertRateArgs();
                    subArg.MasterId = Convert.ToInt64(SubMaterialIdDynamicObject["msterId"]);
                    subArg.SourceUnitId = subEntity.SubBaseUnitId;
                    subArg.DestUnitId = subEntity.SubUnitId;
                    var SubUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, subArg);


                    DicEntryID.Add("SubMaterialId", SubMaterialIdDynamicObject);
                    DicEntryID.Add("SubUnitId", SubUnitIdDynamicObject);
                    DicEntryID.Add("SubBaseUnitId", SubBaseUnitIdDynamicObject);

                    foreach (DynamicObject stkOutMat in stkOutMatList)
                    {
                        // Stops once the item is fully spread; the remaining rows get no entry for
                        // it.
                        if (baseQty <= 0)
                        {
                            break;
                        }

                        decimal OutMatBaseQty = Convert.ToDecimal(stkOutMat["BaseQty"]);

                        // Example with baseQty 10, subBaseQty 5, rate 0.5 and rows of 6 then 8.
                        // The first row takes 6 parent and 3 substitute, leaving 4 and 2. The
                        // second row has 8, which is at least 4, so it takes 4 parent and the
                        // whole remaining 2 substitute. Rounding leftovers therefore land on the
                        // row that covers the rest.
                        if (OutMatBaseQty >= baseQty)
                        {
                            subEntity.ParentBaseQty = baseQty;
                            subEntity.SubActualBaseQty = subBaseQty;
                        }
                        else
                        {
                            subEntity.ParentBaseQty = OutMatBaseQty;
                            // A partial row is scaled by the rate and rounded with the substitute
                            // base unit's precision and rounding type.
                            subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(OutMatBaseQty * conversionRate, SubRoundType, SubPrecision);
                        }
                        subEntity.ParentQty = ParentUnitConvert.ConvertQty(subEntity.ParentBaseQty, "");
                        subEntity.SubActualQty = SubUnitConvert.ConvertQty(subEntity.SubActualBaseQty, "");

                        // Stays null when the row has no combine, in which case the entity's
                        // FoodCombineId is 0.
                        DynamicObject FoodCombineId = null;
                        if (ObjectUtils.IsNullOrEmpty(stkOutMat["CombineId"]))
                        {
                            subEntity.FoodCombineId = 0;
                        }
                        else
                        {
                            subEntity.FoodCombineId = stkOutMat.GetDynamicValue<long>("CombineId_ID");
                            FoodCombineId = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodCombineId", subEntity.FoodCombineId.ToString(), businessInfo);
                        }

                        // Set for each row, because rows of the same item can belong to different
                        // combines.
                        UpdateDictionary(DicEntryID, "FoodCombineId", FoodCombineId);

                        subEntity.SEQ = seqInsertValue;
                        this.InsertIntoSubObject(subObjcol, subEntity, DicEntryID, businessInfo);
                        seqInsertValue++;

                        // Deducts what this row took. The parent side is exact; the substitute
                        // side reaches 0 on the row that covers the rest.
                        baseQty -= subEntity.ParentBaseQty;
                        subBaseQty -= subEntity.SubActualBaseQty;
                    }

                    // Holds the parent and substitute base quantities still unallocated, which
                    // are 0 when fully spread.
                    returnSubItem["baseQty"] = baseQty;
                    returnSubItem["subBaseQty"] = subBaseQty;
                }
            }
        }

        /// <summary>
        /// Allocates each parent material's outstanding base quantity to substitutes, row by row
        /// over its outbound rows. Substitutes come from the raw-material relations of each row's
        /// food, and each allocation is capped by that substitute's remaining stock in
        /// replaceMatStkInfoList.
        /// </summary>
        private void DoMaterialSubstation(long storageId,
            List<StockOutMat> stockOutMatList,
            DynamicObjectCollection objcol,
            DynamicObjectCollection subObjcol,
            List<ReplaceRelation> replaceRelationInfo,
            List<ReplaceMatStkInfo> replaceMatStkInfoList,
            BusinessInfo businessInfo)
        {
            // SEQ restarts at 1 in this call as well and rises by one per insert.
            int seqInsertValue = 1;
            Dictionary<string, DynamicObject> DicEntryID = new Dictionary<string, DynamicObject>();
            MatCustDataSubEntity subEntity = new MatCustDataSubEntity();
            subEntity.SubStockId = storageId;

            foreach (StockOutMat stockOutMat in stockOutMatList)
            {
                // The parent quantity still to be covered for this material. It is decreased
                // across all rows and written back at the end.
                decimal parentBaseQty = stockOutMat.BaseQty;
                if (parentBaseQty <= 0)
                {
                    continue;
                }
                subEntity.ParentMaterialId = stockOutMat.MaterialId;

                // Takes the rows of this parent material across all foods. Each OrderBy starts a
                // fresh sort, and LINQ sorting is stable, so SEQ descending is the primary key.
                // Lot, and then combine, only break ties.
                List<DynamicObject> stkOutMatList = objcol.Where(s => Convert.ToInt64(s["MATERIALID_ID"]) == subEntity.ParentMaterialId && Convert.ToDecimal(s["BaseQty"]) > 0)  //过滤生成的零数量的行
                                                                .OrderBy(p => p["CombineId_ID"]).OrderBy(s => s["Lot_Id"]).OrderByDescending(q => q["SEQ"]).ToList();
                if (stkOutMatList.Count() != 0)
                {
                    // Raw-material relations for this parent. If there are none, the item and its
                    // BaseQty stay unchanged.
                    List<ReplaceRelation> replaceRelations = replaceRelationInfo.Where(p => p.MaterialType == FCCMaterialType.RawMaterial && p.MaterialId == subEntity.ParentMaterialId).ToList();

                    if (replaceRelations.Count() != 0)
                    {
                        DynamicObject SubStockIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", storageId.ToString(), businessInfo);
                        DynamicObject ParentMaterialIDDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentMaterialId", subEntity.ParentMaterialId.ToString(), businessInfo);

                        // The parent's BOM unit and base unit come from the first row of its
                        // produce and base sub-collections.
                        subEntity.ParentUnitId = Convert.ToInt64((ParentMaterialIDDynamicObject["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                        subEntity.ParentBaseUnitId = Convert.ToInt64((ParentMaterialIDDynamicObject["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);

                        DynamicObject ParentUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentUnitId", subEntity.ParentUnitId.ToString(), businessInfo);
                        DynamicObject ParentBaseUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentBaseUnitId", subEntity.ParentBaseUnitId.ToString(), businessInfo);

                        int ParentPrecision = Convert.ToInt16(ParentBaseUnitIdDynamicObject["Precision"]);
                        BOSEnums.Enu_RoundType ParentRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(ParentBaseUnitIdDynamicObject["RoundType"]);

                        var parentArg = new GetUnitConvertRateArgs();
                        parentArg.MasterId = Convert.ToInt64(ParentMaterialIDDynamicObject["msterId"]);
                        parentArg.SourceUnitId = subEntity.ParentBaseUnitId;
                        parentArg.DestUnitId = subEntity.ParentUnitId;
                        // Converts the parent's base unit to its BOM unit, so ParentQty can be
                        // filled from ParentBaseQty.
                        var ParentUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, parentArg);

                        // Cleared for each parent material because the keys below are added with
                        // Add, which throws on a key already present.
                        DicEntryID.Clear();
                        DicEntryID.Add("SubStockId", SubStockIdDynamicObject);
                        DicEntryID.Add("ParentMaterialId", ParentMaterialIDDynamicObject);
                        DicEntryID.Add("ParentUnitId", ParentUnitIdDynamicObject);
                        DicEntryID.Add("ParentBaseUnitId", ParentBaseUnitIdDynamicObject);

                        foreach (DynamicObject stkOutMat in stkOutMatList)
                        {
                            if (parentBaseQty <= 0)
                            {
                                break;
                            }

                            // Each row may belong to a different food, so the food and its
                            // relations are worked out per row.
                            subEntity.FoodId = Convert.ToInt64(stkOutMat["SumFoodId_ID"]);

                            List<ReplaceRelation> foodReplaceRelations = replaceRelations.Where(p => p.FoodId == subEntity.FoodId).ToList();

                            if (foodReplaceRelations.Count() != 0)
                            {
                                // The food changes from row to row, so its dictionary entry is set
                                // per row as well.
                                DynamicObject FoodIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", subEntity.FoodId.ToString(), businessInfo);
                                UpdateDictionary(DicEntryID, "FoodId", FoodIdDynamicObject);

                                DynamicObject FoodCombineId = null;
                                // With no combine, the entity's FoodCombineId becomes 0 and a null
                                // object is passed for it.
                                if (stkOutMat["CombineId"] == null)
                                {
                                    subEntity.FoodCombineId = 0;
                                }
                                else
                                {
                                    subEntity.FoodCombineId = stkOutMat.GetDynamicValue<long>("CombineId_ID");
                                    FoodCombineId = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodCombineId", subEntity.FoodCombineId.ToString(), businessInfo);
                                }

                                UpdateDictionary(DicEntryID, "FoodCombineId", FoodCombineId);

                                // The row's own quantity left to cover, tracked apart from the
                                // material-wide parentBaseQty. A row can stop either because its
                                // own quantity is used up or because the material's is.
                                decimal baseQty = Convert.ToDecimal(stkOutMat["BaseQty"]);

                                // Only the first relation for this food is used. Its BaseQty is
                                // the parent side of the substitution ratio.
                                var replaceItem = foodReplaceRelations.First();
                                decimal replaceItemBaseQty = replaceItem.BaseQty;

                                // Substitutes share the relation's Id and Replacegroup and are
                                // tried in ascending ReplacePriority. A later one is used only
                                // while quantity remains after the earlier ones.
                                List<ReplaceRelation> replaces = replaceRelationInfo.Where(p => p.MaterialType == FCCMaterialType.Replace && p.Id == replaceItem.Id && p.Replacegroup == replaceItem.Replacegroup)
                                                                                   .OrderBy(s => s.ReplacePriority).ToList();
                                if (replaces.Count() != 0)
                                {
                                    foreach (ReplaceRelation replace in replaces)
                                    {
                                        // Moves on to the next row when either the material-wide
                                        // or the row quantity is used up.
                                        if (parentBaseQty <= 0 || baseQty == 0)//替代数量<=0||未发数量=0//父项没数量
                                        {
                                            break;
                                        }   
                                        subEntity.SubMaterialId = replace.MaterialId;

                                        // A substitute with material id 0 is skipped.
                                        if (subEntity.SubMaterialId != 0)
                                        {
                                            // Looks up the stock entry for this substitute in this
                                            // storage. Without one, the substitute is skipped.
                                            List<ReplaceMatStkInfo> replaceMatStk = replaceMatStkInfoList
                                              .Where(p => p.Stk == subEntity.SubStockId && p.Mat == subEntity.SubMaterialId)
                                              .ToList();
                                            if (replaceMatStk.Count() != 0)
                                            {
                                                decimal allHadReplaceQty = replaceMatStk.First().BaseQty;
                                                // A substitute whose pool is used up is passed over,
                                                // and the next priority is tried.
                                                if (allHadReplaceQty <= 0)    //替代数量<0 替代不够
                                                {
                                                    continue;
                                                }

                                                // The substitute's units, precision and converter
                                                // are resolved again for each substitute, because
                                                // consecutive substitutes can be different
                                                // materials.
                                                DynamicObject SubMaterialIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialId", subEntity.SubMaterialId.ToString(), businessInfo);
                                                subEntity.SubUnitId = Convert.ToInt64((SubMaterialIdDynamicObject["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
                                                subEntity.SubBaseUnitId = Convert.ToInt64((SubMaterialIdDynamicObject["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);

                                                DynamicObject SubUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitId", subEntity.SubUnitId.ToString(), businessInfo);
                                                DynamicObject SubBaseUnitIdDynamicObject = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitId", subEntity.SubBaseUnitId.ToString(), businessInfo);

                                                int SubPrecision = Convert.ToInt16(SubBaseUnitIdDynamicObject["Precision"]);
                                                BOSEnums.Enu_RoundType SubRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(SubBaseUnitIdDynamicObject["RoundType"]);

                                                var subArg = new GetUnitConvertRateArgs();
                                                subArg.MasterId = Convert.ToInt64(SubMaterialIdDynamicObject["msterId"]);
                                                subArg.SourceUnitId = subEntity.SubBaseUnitId;
                                                subArg.DestUnitId = subEntity.SubUnitId;
                                                var SubUnitConvert = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, subArg);

                                                UpdateDictionary(DicEntryID, "SubMaterialId", SubMaterialIdDynamicObject);
                                                UpdateDictionary(DicEntryID, "SubUnitId", SubUnitIdDynamicObject);
                                                UpdateDictionary(DicEntryID, "SubBaseUnitId", SubBaseUnitIdDynamicObject);

                                                // Substitute base units needed per parent base unit.
                                                // For example, relation quantities of 3 for the
                                                // substitute and 2 for the parent give 1.5.
                                                decimal numberProportion = replace.BaseQty / replaceItemBaseQty;

                                                // Example with proportion 1.5, parentBaseQty 10, a
                                                // row of 4 and stock of 9. The numerator is 4 and
                                                // needs 6, which fits, so the row takes 4 parent and
                                                // 6 substitute, leaving 3 in stock. A next row of 8
                                                // has numerator min(8,6)=6 and needs 9, more than
                                                // the 3 left. The else branch then takes 3/1.5=2
                                                // parent and 3 substitute.
                                                decimal numeratorBaseQty = Math.Min(baseQty, parentBaseQty);//分子数
                                                if (allHadReplaceQty >= numeratorBaseQty * numberProportion)//可替代数量有富余 
                                                {
                                                    subEntity.ParentBaseQty = numeratorBaseQty;//父项本次应生=分子
                                                    subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(numeratorBaseQty * numberProportion, SubRoundType, SubPrecision);//替代的实发数
                                                }
                                                else//可替代数量不足，替代物料单位 默认转换算法
                                                {
                                                    // When stock is short, all remaining stock is used.
                                                    // The parent quantity it covers is derived by
                                                    // dividing by the proportion and rounding with the
                                                    // parent base unit's precision.
                                                    subEntity.ParentBaseQty = FieldFormatterUtil.MathRound(allHadReplaceQty / numberProportion, ParentRoundType, ParentPrecision); //向上一级取父项本次应发基本数量
                                                    subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(allHadReplaceQty, SubRoundType, SubPrecision); //替代的实发数
                                                }

                                                // Base quantities are converted to BOM-unit
                                                // quantities for the entry.
                                                subEntity.ParentQty = ParentUnitConvert.ConvertQty(subEntity.ParentBaseQty, "");
                                                subEntity.SubActualQty = SubUnitConvert.ConvertQty(subEntity.SubActualBaseQty, "");

                                                subEntity.SEQ = seqInsertValue;
                                                this.InsertIntoSubObject(subObjcol, subEntity, DicEntryID, businessInfo);
                                                seqInsertValue++;

                                                // Both counters drop by the same parent amount, so
                                                // whichever reaches zero first ends the substitute
                                                // loop.
                                                parentBaseQty -= subEntity.ParentBaseQty;//父项分开扣减
                                                baseQty -= subEntity.ParentBaseQty;//所属物料分开扣减
                                                // This lowers the list's own element, so the reduced
                                                // stock carries over to later rows, to later parent
                                                // materials and to any later use of the same list.
                                                replaceMatStk.First().BaseQty -= subEntity.SubActualBaseQty;//此物料 此替代物料 累计替代数量扣减
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Writes back the parent base quantity that no substitute covered; it is 0
                        // when the material was fully substituted.
                        stockOutMat.BaseQty = parentBaseQty;
                    }
                }
            }
        }
    }
}
