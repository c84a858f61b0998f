/*
 * Both methods build rows for a substitution sub-entry collection (subObjcol) by spreading a
 * parent-material base quantity over matching rows of objcol, adding one sub-row per piece through
 * InsertIntoSubObject. DoReturnReplace starts from prepared substitution lines that already carry
 * parent and substitute quantities and splits them pro rata. DoReplace starts from shortages,
 * picks substitutes by relation priority, and limits each piece by the substitute's stock in
 * replaceMatStkInfoList, which it lowers as it goes. Both reuse one MatCustDataSubEntity and one
 * dictionary of resolved base-data objects for every insert, and write the unallocated remainder
 * back into their input items.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.ServiceHelper;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.TALNOVEL.Entry;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using System;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.BD;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// Splits each prepared line in canSubList over the objcol rows with the same food and
        /// parent material, in the order sorted below, so that the substitute quantity per parent
        /// unit stays the line's own rate.
        /// </summary>
        private void DoReturnReplace(OrgDelegate orgDelegate, List<DynamicObject> canSubList, DynamicObjectCollection objcol, DynamicObjectCollection subObjcol, BusinessInfo businessInfo)
        {
            // SEQ of the rows written by this call counts from 1, rising by one per inserted row
            // across all lines.
            int seq = 1;
            decimal rate;
            decimal subActualBaseQty;

            // The same instance is filled and passed to InsertIntoSubObject for every row, so each
            // field must be set again before each insert or it keeps the previous row's value.
            MatCustDataSubEntity subEntity = new MatCustDataSubEntity();

            // Holds the resolved base-data objects passed with subEntity, keyed by field name.
            Dictionary<string, DynamicObject> dynamicParam = new Dictionary<string, DynamicObject>();
            DynamicObject dySubStock = null;
            // A fixed stock on the delegate is resolved once for every line; with zero, each
            // line's own STOCKID is used instead.
            if (orgDelegate.StockId != 0)
            {
                subEntity.SubStockId = orgDelegate.StockId;
                dySubStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", orgDelegate.StockId.ToString(), businessInfo);
            }

            #region 退货自动替代策略使用物料属性
            // Lines of the same combo are handled next to each other; ToList builds a new list, so
            // the caller's list keeps its order.
            canSubList = canSubList.OrderBy(p => p["FoodCombineId"]).ToList();
            #endregion

            foreach (DynamicObject data in canSubList)
            {
                // Parent base quantity of this line still to be placed; lines with nothing left
                // are skipped.
                decimal subBaseQty = Convert.ToDecimal(data["baseQty"]);
                if (subBaseQty <= 0)
                {
                    continue;
                }
                long foodId = CommonExpand.GetDynamicValue<long>(data, "FOODID", 0);
                long parentMaterialId = CommonExpand.GetDynamicValue<long>(data, "PARENTMATERIALID", 0);//原物料id
                long subFoodCombineId = CommonExpand.GetDynamicValue<long>(data, "FOODCOMBINEID", 0);//商品套餐内码
                // Lines of the same combo as the substitution come first, then Lot_Id, then SEQ
                // descending. A caller's returned quantity is therefore taken from the matching
                // combo's lines first.
                List<DynamicObject> dyObjList = objcol.Where(s => Convert.ToInt64(s["SumFoodId_ID"]) == foodId && Convert.ToInt64(s["MATERIALID_ID"]) == parentMaterialId && Convert.ToDecimal(s["BaseQty"]) > 0).OrderByDescending(p => CommonExpand.GetDynamicValue<long>(p, "CombineId_ID", 0) == subFoodCombineId).ThenBy(s => s["Lot_Id"]).ThenByDescending(q => q["SEQ"]).ToList();
                // With no matching row holding quantity, the line is skipped and its quantities
                // stay as they were.
                if (dyObjList.Count() == 0)
                {
                    continue;
                }
                // Resolved per line only when the delegate carries no stock.
                if (orgDelegate.StockId == 0)
                {
                    subEntity.SubStockId = CommonExpand.GetDynamicValue<long>(data, "STOCKID", 0);
                    dySubStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", subEntity.SubStockId.ToString(), businessInfo);
                }

                subEntity.FoodId = foodId;

                #region 父层
                subEntity.ParentMaterialId = parentMaterialId;
                long subMaterialId = Convert.ToInt64(data["SUBMATERIALID"]);//替代物料id
                subEntity.SubMaterialId = subMaterialId;
                // Because subBaseQty is above zero here, the rate never divides by zero; for
                // example 4 parent units with 6 substitute units give a rate of 1.5.
                subActualBaseQty = Convert.ToDecimal(data["subBaseQty"]);
                rate = subActualBaseQty / subBaseQty;

                DynamicObject dyFood = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", subEntity.FoodId.ToString(), businessInfo);
                DynamicObject dyMaterial = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentMaterialID", subEntity.ParentMaterialId.ToString(), businessInfo);

                // The first entry of the material's production and base sub-collections supplies
                // the BOM unit and base unit.
                subEntity.ParentUnitId = Convert.ToInt64(((DynamicObjectCollection)dyMaterial["MaterialProduce"])[0]["BOMUnitId_id"]);
                subEntity.ParentBaseUnitId = Convert.ToInt64(((DynamicObjectCollection)dyMaterial["MaterialBase"])[0]["BaseUnitId_id"]);

                DynamicObject dyParentUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentUnitId", subEntity.ParentUnitId.ToString(), businessInfo);
                DynamicObject dyParentBaseUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentBaseUnitId", subEntity.ParentBaseUnitId.ToString(), businessInfo);
                int parentPrecision = Convert.ToInt16(dyParentBaseUnit["Precision"]);
                var parentBaseRoundType = Convert.ToInt32(dyParentBaseUnit["RoundType"]);

                // Converter from the parent's base unit to its BOM unit, used to derive ParentQty
                // from ParentBaseQty.
                GetUnitConvertRateArgs getParentUnitConvertRateArgs = new GetUnitConvertRateArgs();
                getParentUnitConvertRateArgs.MasterId = Convert.ToInt64(dyMaterial["msterId"]);
                getParentUnitConvertRateArgs.SourceUnitId = subEntity.ParentBaseUnitId;
                getParentUnitConvertRateArgs.DestUnitId = subEntity.ParentUnitId;
                UnitConvert getParentUnitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getParentUnitConvertRateArgs);
                #endregion

                #region 子层
                DynamicObject dySubMaterial = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialId", subEntity.SubMaterialId.ToString(), businessInfo);

                // Cleared and refilled per line because Dictionary.Add throws on a key that is
                // already present.
                dynamicParam.Clear();
                dynamicParam.Add("FoodId", dyFood);
                dynamicParam.Add("SubStockId", dySubStock);
                //父层
                dynamicParam.Add("ParentMaterialId", dyMaterial);
                dynamicParam.Add("ParentUnitId", dyParentUnit);
                dynamicParam.Add("ParentBaseUnitId", dyParentBaseUnit);
                //子层
                dynamicParam.Add("SubMaterialId", dySubMaterial);

                subEntity.SubUnitId = Convert.ToInt64(((DynamicObjectCollection)dySubMaterial["MaterialProduce"])[0]["BOMUnitId_id"]);
                subEntity.SubBaseUnitId = Convert.ToInt64(((DynamicObjectCollection)dySubMaterial["MaterialBase"])[0]["BaseUnitId_id"]);

                DynamicObject dySubUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitId", subEntity.SubUnitId.ToString(), businessInfo);
                DynamicObject dySubBaseUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitId", subEntity.SubBaseUnitId.ToString(), businessInfo);
                // Precision and rounding of the substitute's base unit apply only when a row takes
                // part of the line and the substitute quantity has to be scaled.
                int subPrecision = Convert.ToInt16(dySubBaseUnit["Precision"]);
                var subBaseRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(dySubBaseUnit["RoundType"]);

                GetUnitConvertRateArgs getSubUnitConvertRateArgs = new GetUnitConvertRateArgs();
                getSubUnitConvertRateArgs.MasterId = Convert.ToInt64(dySubMaterial["msterId"]);
                getSubUnitConvertRateArgs.SourceUnitId = subEntity.SubBaseUnitId;
                getSubUnitConvertRateArgs.DestUnitId = subEntity.SubUnitId;
                UnitConvert getSubUnitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getSubUnitConvertRateArgs);

                dynamicParam.Add("SubUnitId", dySubUnit);
                dynamicParam.Add("SubBaseUnitId", dySubBaseUnit);
                #endregion

                // Rows are consumed in the sorted order until the line's parent quantity is used
                // up.
                foreach (DynamicObject item in dyObjList)
                {
                    if (subBaseQty <= 0)
                    {
                        break;
                    }
                    var itemQty = Convert.ToDecimal(item["BaseQty"]);
                    // When the row can take the whole remainder, the remaining substitute quantity
                    // is used unscaled, so rounding residue from earlier pieces lands there.
                    // Example: parent 5, substitute 7.5, rows of 2 and 10 give pieces 2/3 and then
                    // 3/4.5.
                    if (itemQty >= subBaseQty)
                    {
                        subEntity.ParentBaseQty = subBaseQty;
                        subEntity.SubActualBaseQty = subActualBaseQty;
                    }
                    else
                    {
                        subEntity.ParentBaseQty = itemQty;
                        subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(itemQty * rate, subBaseRoundType, subPrecision);
                    }

                    // Both quantities are converted from base units to the BOM units stored as
                    // ParentUnitId and SubUnitId.
                    subEntity.ParentQty = getParentUnitConvertRate.ConvertQty(subEntity.ParentBaseQty, "");
                    subEntity.SubActualQty = getSubUnitConvertRate.ConvertQty(subEntity.SubActualBaseQty, "");

                    DynamicObject dyFoodCombineId = null;
                    // A row without a combo gets id 0 and a null dictionary entry.
                    if (ObjectUtils.IsNullOrEmpty(item["CombineId"]))
                    {
                        subEntity.FoodCombineId = 0;
                    }
                    else
                    {

                        subEntity.FoodCombineId = CommonExpand.GetDynamicValue<long>(item, "CombineId_ID", 0);
                        dyFoodCombineId = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodCombineId", subEntity.FoodCombineId.ToString(), businessInfo);
                    }
                    // Set through UpdateDictionary and not Add, because the key stays in the
                    // dictionary from the previous row of the same line.
                    UpdateDictionary(dynamicParam, "FoodCombineId", dyFoodCombineId);
                    subEntity.SEQ = seq;
                    InsertIntoSubObject(subObjcol, subEntity, dynamicParam, businessInfo);
                    seq++;
                    // Both remainders fall by what this row took, keeping the two in step with the
                    // rate.
                    subBaseQty = subBaseQty - subEntity.ParentBaseQty;
                    subActualBaseQty = subActualBaseQty - subEntity.SubActualBaseQty;
                }
                // Writing the remainders back shows the caller how much of the line found no row
                // to cover it.
                data["baseQty"] = subBaseQty;
                data["subBaseQty"] = subActualBaseQty;
            }
        }
        //需要替代库存
        private void DoReplace(OrgDelegate orgDelegate, List<StockOutMat> needSubList, DynamicObjectCollection objcol, DynamicObjectCollection subObjcol, List<ReplaceRelation> replaceRelationList, List<ReplaceMatStkInfo> replaceMatStkInfoList, BusinessInfo businessInfo)
        {
            // For each shortage in needSubList, walks the objcol rows of that material, looks up
            // the relation for the row's food and tries its substitutes in priority order,
            // covering as much as the substitute's stock allows. Ratio is the substitute base
            // quantity per parent base quantity taken from the relations.
            decimal ratio = 1;
            int seq = 1;
            #region 父层
            // Overwritten from the parent base unit before any rounding uses it.
            int parentPrecision = 10;
            BOSEnums.Enu_RoundType parentBaseRoundType;
            UnitConvert getParentUnitConvertRate;
            #endregion
            #region 子层
            int subPrecision;
            BOSEnums.Enu_RoundType subBaseRoundType;
            UnitConvert getSubUnitConvertRate;
            #endregion

            Dictionary<string, DynamicObject> dynamicParam = new Dictionary<string, DynamicObject>();
            DynamicObject dySubStock = null;

            // Reused for every insert, as in DoReturnReplace; fields set earlier persist until
            // overwritten.
            MatCustDataSubEntity subEntity = new MatCustDataSubEntity();
                // A fixed delegate stock applies to all items; otherwise each item's own stock is
                // resolved below.
                if (orgDelegate.StockId != 0)
                {
                    subEntity.SubStockId = orgDelegate.StockId;
                    dySubStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", orgDelegate.StockId.ToString(), businessInfo);
                }

            foreach (StockOutMat needSubItem in needSubList)
            {
                // Shortage of this material still to cover; items with none are skipped.
                decimal baseQty = needSubItem.BaseQty;
                if (baseQty <= 0)
                {
                    continue;
                }
                if (orgDelegate.StockId == 0)
                {
                    subEntity.SubStockId = needSubItem.StockId;
                    dySubStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", subEntity.SubStockId.ToString(), businessInfo);
                }

                // Each OrderBy re-sorts the whole sequence, and the sort is stable, so rows end up
                // by SEQ descending, with ties kept in Lot_Id order and then combo order.
                List<DynamicObject> dyObjList = objcol.Where(s => Convert.ToInt64(s["MATERIALID_ID"]) == needSubItem.MaterialId && Convert.ToDecimal(s["BaseQty"]) > 0).OrderBy(p => p["CombineId_ID"]).OrderBy(s => s["Lot_Id"]).OrderByDescending(q => q["SEQ"]).ToList();
                if (dyObjList.Count() == 0)
                {
                    continue;
                }

                // Only relations of the plain-material type whose MasterId equals this item's
                // master are considered; without any, the item keeps its full shortage.
                List<ReplaceRelation> materialRelations = replaceRelationList.Where(p => p.MaterialType == FCCMaterialType.Material && p.MasterId == needSubItem.MasterId).ToList();
                if (materialRelations.Count() == 0)
                {
                    continue;
                }
                //获取原物料信息
                subEntity.ParentMaterialId = needSubItem.MaterialId;

                // The parent material's units, precision and converter are resolved once per item
                // and shared by all its rows.
                DynamicObject dyMaterial = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentMaterialId", subEntity.ParentMaterialId.ToString(), businessInfo);

                subEntity.ParentUnitId = Convert.ToInt64(((DynamicObjectCollection)dyMaterial["MaterialProduce"])[0]["BOMUnitId_id"]);
                subEntity.ParentBaseUnitId = Convert.ToInt64(((DynamicObjectCollection)dyMaterial["MaterialBase"])[0]["BaseUnitId_id"]);

                DynamicObject dyParentUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentUnitId", subEntity.ParentUnitId.ToString(), businessInfo);
                DynamicObject dyParentBaseUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentBaseUnitId", subEntity.ParentBaseUnitId.ToString(), businessInfo);
                parentPrecision = Convert.ToInt16(dyParentBaseUnit["Precision"]);
                parentBaseRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(dyParentBaseUnit["RoundType"]);

                GetUnitConvertRateArgs getParentUnitConvertRateArgs = new GetUnitConvertRateArgs();
                getParentUnitConvertRateArgs.MasterId = needSubItem.MasterId;
                getParentUnitConvertRateArgs.SourceUnitId = subEntity.ParentBaseUnitId;
                getParentUnitConvertRateArgs.DestUnitId = subEntity.ParentUnitId;
                getParentUnitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getParentUnitConvertRateArgs);

                // Rebuilt per item with stock and parent entries; food, combo and substitute
                // entries are set later through UpdateDictionary since they change per row or
                // substitute.
                dynamicParam.Clear();
                dynamicParam.Add("SubStockId", dySubStock);
                //父层
                dynamicParam.Add("ParentMaterialId", dyMaterial);
                dynamicParam.Add("ParentUnitId", dyParentUnit);
                dynamicParam.Add("ParentBaseUnitId", dyParentBaseUnit);

                #region 获取原物料对应的替代关系
                foreach (DynamicObject data in dyObjList)
                {
                    // Stops visiting rows once the shortage is covered.
                    if (baseQty <= 0)
                    {
                        break;
                    }
                    long foodId = Convert.ToInt64(data["SumFoodId_ID"]);

                    // Rows whose food has no relation for this material are passed over; otherwise
                    // the first relation's Id and Replacegroup select the substitutes.
                    List<ReplaceRelation> foodRelations = materialRelations.Where(p => p.FoodId == foodId).ToList();
                    if (foodRelations.Count() == 0)
                    {
                        continue;
                    }
                    var foodRelation = foodRelations.First();
                    subEntity.FoodId = foodRelation.FoodId;

                    DynamicObject dyFood = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", subEntity.FoodId.ToString(), businessInfo);
                    UpdateDictionary(dynamicParam, "FoodId", dyFood);

                    DynamicObject dyFoodCombineId;
                    // A null combo gives id 0 and a null dictionary entry.
                    if (data["CombineId"] == null)
                    {
                        subEntity.FoodCombineId = 0;
                        dyFoodCombineId = null;
                    }
                    else
                    {
                        subEntity.FoodCombineId = CommonExpand.GetDynamicValue<long>(data, "CombineId_ID", 0);
                        dyFoodCombineId = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodCombineId", subEntity.FoodCombineId.ToString(), businessInfo);
                    }

                    UpdateDictionary(dynamicParam, "FoodCombineId", dyFoodCombineId);
                    // Base quantity of this row still uncovered; one row can be split across
                    // several substitutes.
                    decimal parentMatQty = Convert.ToDecimal(data["BaseQty"]);

                    //获取子层替代物料优先级
                    List<ReplaceRelation> substituteRelations = replaceRelationList.Where(p => p.MaterialType == FCCMaterialType.ReplaceMaterial && p.Id == foodRelation.Id && p.Replacegroup == foodRelation.Replacegroup).OrderBy(s => s.ReplacePriority).ToList();
                    // Substitutes of the same relation and group, lowest ReplacePriority value
                    // first.
                    if (substituteRelations.Count() == 0)
                    {
                        continue;
                    }
                    foreach (ReplaceRelation item in substituteRelations)
                    {
                        // Ends when either the item's shortage or this row's quantity reaches
                        // zero.
                        if (baseQty <= 0 || parentMatQty == 0)
                        {
                            break;
                        }
                        subEntity.SubMaterialId = item.MaterialId;
                        // A substitute relation without a material id is skipped.
                        if (subEntity.SubMaterialId == 0)
                        {
                            continue;
                        }
                        //获取替代物料的可用库存量
                        List<ReplaceMatStkInfo> mkStk = replaceMatStkInfoList.Where(p => p.Stk == subEntity.SubStockId && p.Mat == subEntity.SubMaterialId).ToList();
                        // Stock is looked up by the current substitute stock and material; with no
                        // entry or no quantity the next substitute is tried.
                        if (mkStk.Count() == 0)
                        {
                            continue;
                        }
                        // Only the first matching stock entry is read and later lowered, so later
                        // rows and items see the reduced amount.
                        decimal subMatQty = mkStk.First().BaseQty;
                        if (subMatQty <= 0)
                        {
                            continue;
                        }
                        #region 子层
                        // Substitute units, rounding and converter are resolved per substitute
                        // because each may use different units.
                        DynamicObject dySubMaterial = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialId", subEntity.SubMaterialId.ToString(), businessInfo);

                        subEntity.SubUnitId = Convert.ToInt64(((DynamicObjectCollection)dySubMaterial["MaterialProduce"])[0]["BOMUnitId_id"]);
                        subEntity.SubBaseUnitId = Convert.ToInt64(((DynamicObjectCollection)dySubMaterial["MaterialBase"])[0]["BaseUnitId_id"]);

                        DynamicObject dySubUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitId", subEntity.SubUnitId.ToString(), businessInfo);
                        DynamicObject dySubBaseUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitId", subEntity.SubBaseUnitId.ToString(), businessInfo);
                        subPrecision = Convert.ToInt16(dySubBaseUnit["Precision"]);
                        subBaseRoundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(dySubBaseUnit["RoundType"]);

                        GetUnitConvertRateArgs getSubUnitConvertRateArgs = new GetUnitConvertRateArgs();
                        getSubUnitConvertRateArgs.MasterId = Convert.ToInt64(dySubMaterial["msterId"]);
                        getSubUnitConvertRateArgs.SourceUnitId = subEntity.SubBaseUnitId;
                        getSubUnitConvertRateArgs.DestUnitId = subEntity.SubUnitId;
                        getSubUnitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getSubUnitConvertRateArgs);

                        UpdateDictionary(dynamicParam, "SubMaterialId", dySubMaterial);
                        UpdateDictionary(dynamicParam, "SubUnitId", dySubUnit);
                        UpdateDictionary(dynamicParam, "SubBaseUnitId", dySubBaseUnit);
                        #endregion

                        // Example: a parent relation quantity of 2 with a substitute quantity of 3
                        // gives a ratio of 1.5 substitute units per parent unit.
                        ratio = item.BaseQty / foodRelation.BaseQty;

                        // The piece is capped by both this row and the remaining shortage. With 4
                        // in the row, 10 short and ratio 1.5, stock of 9 covers 6, giving parent 4
                        // and substitute 6; stock of 3 gives parent 3/1.5 = 2 and substitute 3.
                        decimal minBaseQty = Math.Min(parentMatQty, baseQty);
                        if (subMatQty >= minBaseQty * ratio)
                        {
                            subEntity.ParentBaseQty = minBaseQty;
                            subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(minBaseQty * ratio, subBaseRoundType, subPrecision);
                        }
                        else
                        {
                            // When stock is short, the parent quantity is derived back from the
                            // stock and rounded with the parent base unit's rules.
                            subEntity.ParentBaseQty = FieldFormatterUtil.MathRound(subMatQty / ratio, parentBaseRoundType, parentPrecision);
                            subEntity.SubActualBaseQty = FieldFormatterUtil.MathRound(subMatQty, subBaseRoundType, subPrecision);
                        }
                        // Base quantities are converted to the BOM units of parent and substitute.
                        subEntity.ParentQty = getParentUnitConvertRate.ConvertQty(subEntity.ParentBaseQty, "");
                        subEntity.SubActualQty = getSubUnitConvertRate.ConvertQty(subEntity.SubActualBaseQty, "");

                        subEntity.SEQ = seq;
                        InsertIntoSubObject(subObjcol, subEntity, dynamicParam, businessInfo);

                        seq++;
                        // Shortage, row quantity and substitute stock all fall by the piece just
                        // written, so the next substitute or row only covers what is left.
                        baseQty = baseQty - subEntity.ParentBaseQty;
                        parentMatQty = parentMatQty - subEntity.ParentBaseQty;
                        mkStk.First().BaseQty = mkStk.First().BaseQty - subEntity.SubActualBaseQty;
                    }
                }
                #endregion
                // The remaining shortage is written back to the item so the caller can see what no
                // substitute covered.
                needSubItem.BaseQty = baseQty;
            }
        }

    }

}
