/*
 * Moves positive POS consumption quantities off material-body rows and onto substitute materials,
 * and fills stock properties on selected rows. ConvertOnAppQty is the core: it zeroes each
 * matching row in "Entity" and records the moved quantity in "SubstutionEntity". It either adds to
 * an existing substitution row with the same keys or builds a new one from BL/TDL relations. It
 * then passes the substitute quantity to CaculateInsertData. SetMatStkProperty gathers rows
 * lacking lot and auxiliary property and hands them, with an inventory lookup, to
 * InitBillMaterialStockProperty. The two Open methods run a substitution step and then an
 * insertion step over the same two collections, which are changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.TALNOVEL.Entry;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.BD.ServiceHelper; 

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// POS下推食品材料耗用单单据转化自动替代插件
    /// </summary>
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        #region 自动替代->替代逻辑

        /// <summary>
        /// 可用量逻辑处理
        /// </summary>
        /// <param name="billHeadData">当前单据数据</param>
        /// <param name="stockOrgId">生效组织id</param>
        private void ConvertOnAppQty(ExtendedDataEntity billHeadData, List<StockOutMat> stockOutMatList, List<ReplaceRelation> replaceRelationInfo,
            long stockOrgId, BusinessInfo businessInfo)
        {
            // Both collections belong to the bill being converted, so every assignment below
            // changes the converted data directly rather than a copy.
            var matObj = (DynamicObjectCollection)billHeadData["Entity"];
            var matsubObj = (DynamicObjectCollection)billHeadData["SubstutionEntity"];

            // 替代.仅考虑可用量判定
            foreach (var stockOutStkMat in stockOutMatList)
            {
                // Stock-out materials with zero or negative base quantity have nothing to move and
                // are skipped.
                if (stockOutStkMat.BaseQty <= 0) continue;
                // 料单体下每行物料根据组织+仓库+批号+库存状态+基本数量进行：批号先进先出合并
                var stockOutStkRowList = matObj.Where(
                    p => p.GetDynamicValue<long>("materialId_Id") == stockOutStkMat.MaterialId
                         && p.GetDynamicValue<long>("stockId_Id") == stockOutStkMat.StockId
                         && p.GetDynamicValue<decimal>("BaseQty") > 0)
                    .OrderByDescending(s => ObjectUtils.IsNullOrEmpty(s["EXPIRYDATE"])).ThenByDescending(s => s["EXPIRYDATE"]).ThenByDescending(s => s.GetDynamicValue<int>("seq")).ToList();

                // Rows come in order: empty EXPIRYDATE first, then later expiry dates before
                // earlier ones, then higher seq first. Only rows with the same material and stock
                // and a positive BaseQty take part.
                foreach (var stkRowDy in stockOutStkRowList)
                {
                    // Combo and main food id, together with stock and parent material, form the
                    // key that links a body row to its substitution rows.
                    var combineId = stkRowDy.GetDynamicValue<long>("combineId_Id"); // 套餐
                    var foodId = stkRowDy.GetDynamicValue<long>("SumFoodId_Id"); // 主餐品
                    // The row's BaseQty is captured before the row is cleared, because it is the
                    // amount handed to the substitute below.
                    var baseQty = stkRowDy.GetDynamicValue<decimal>("BaseQty");

                    // 清空当前行数
                    stkRowDy["BASEQTY"] = 0;
                    // The row's quantities are cleared before any substitute is found. When either
                    // relation lookup below finds nothing and the loop continues, the row stays at
                    // zero.
                    stkRowDy["ReplaceBaseQty"] = stkRowDy.GetDynamicValue<decimal>("BaseActualQty");
                    stkRowDy["Qty"] = 0;
                    // ReplaceQty and ReplaceBaseQty take the row's actual quantities, while Qty
                    // and BASEQTY drop to zero.
                    stkRowDy["ReplaceQty"] = stkRowDy.GetDynamicValue<decimal>("ActualQty");

                    // Substitution rows are matched on combo, stock, food and parent material. Any
                    // existing match sends the row down the accumulation branch.
                    var subStkObjList = matsubObj.Where(
                        p => p.GetDynamicValue<long>("FoodCombineId_Id") == combineId
                             && p.GetDynamicValue<long>("SubStockId_Id") == stockOutStkMat.StockId
                             && p.GetDynamicValue<long>("FoodId_Id") == foodId
                             && p.GetDynamicValue<long>("ParentMaterialID_Id") == stockOutStkMat.MaterialId
                    ).ToList();

                    // 当前行已替代的料号是否已存在替代明细中，若存在则数量累加
                    if (subStkObjList.Count > 0)
                    {
                        // 如果替代行中已经存在了被替代新料的替代行，则直接累加数量就可以

                        var replaceMatStk = subStkObjList.First();
                        #region 获取替代明细的数据进行存储

                        // Only the first matching substitution row is read and updated, even when
                        // several match.
                        var replaceMatId = replaceMatStk.GetDynamicValue<long>("SubMaterialId_Id");

                        // The existing parent and substitute quantities define the share. For
                        // example, parent 10, substitute 5 and row baseQty 4 give 4 × 5 / 10 = 2.
                        // The substitute becomes 7 and the parent 14. A ParentBaseQty of zero
                        // makes the decimal division throw.
                        var replaceMatParentBaseQty = replaceMatStk.GetDynamicValue<decimal>("ParentBaseQty");
                        var replaceMatSubBaseQty = replaceMatStk.GetDynamicValue<decimal>("SubActualBaseQty");

                        var repUnitObj = replaceMatStk.GetDynamicValue<DynamicObject>("SubBaseUnitId"); // 被替代料基本单位
                        // Precision and round type come from the substitute's base unit, so the
                        // allocated share is rounded the way that unit requires.
                        var precision = Convert.ToInt16(repUnitObj["Precision"]);  // 精度
                        var roundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(repUnitObj["RoundType"]); // 取整方式

                        // 计算替代明细对应的替代行数量
                        var repMatNewAllocRetQty =
                            FieldFormatterUtil.MathRound((baseQty * replaceMatSubBaseQty / replaceMatParentBaseQty), roundType,
                                precision);
                        // 计算替代明细数量
                        replaceMatSubBaseQty = replaceMatSubBaseQty + repMatNewAllocRetQty;

                        // Builds the rate from the parent material's base unit to its unit, keyed
                        // by the parent material's msterId. It is used to turn the new parent base
                        // total into ParentQty.
                        var getParentUnitRateEntity = new GetUnitConvertRateArgs();
                        getParentUnitRateEntity.MasterId = Convert.ToInt64((replaceMatStk["ParentMaterialID"] as DynamicObject)["msterId"]);
                        getParentUnitRateEntity.SourceUnitId = replaceMatStk.GetDynamicValue<long>("ParentBaseUnitID_Id");
                        getParentUnitRateEntity.DestUnitId = replaceMatStk.GetDynamicValue<long>("ParentUnitID_Id");
                        //得到换算到计量单位的换算率
                        var parentUnitConvertRateOfDest =
                            UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getParentUnitRateEntity);

                        // Builds the same kind of base-to-unit rate for the substitute material,
                        // used to turn SubActualBaseQty into SubActualQty.
                        var getSubUnitRateEntity = new GetUnitConvertRateArgs();
                        getSubUnitRateEntity.MasterId = Convert.ToInt64((replaceMatStk["SubMaterialId"] as DynamicObject)["msterId"]);
                        getSubUnitRateEntity.SourceUnitId = replaceMatStk.GetDynamicValue<long>("SubBaseUnitId_Id");
                        getSubUnitRateEntity.DestUnitId = replaceMatStk.GetDynamicValue<long>("SubUnitId_Id");
                        //得到换算到计量单位的换算率
                        var subUnitConvertRateOfDest =
                            UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getSubUnitRateEntity);

                        // The parent total is raised only after the share has been computed.
                        // Adding baseQty first would enlarge the divisor and shrink the
                        // substitute's increment.
                        replaceMatParentBaseQty = replaceMatParentBaseQty + baseQty;
                        replaceMatStk["ParentBaseQty"] = replaceMatParentBaseQty; // 停用基本数量（换算后）
                        replaceMatStk["ParentQty"] = parentUnitConvertRateOfDest.ConvertQty(replaceMatParentBaseQty, ""); // 停用数量（停用基本数量换算到计量单位上的数量）
                        replaceMatStk["SubActualBaseQty"] = replaceMatSubBaseQty; // 实际被替代使用量-基本单位
                        replaceMatStk["SubActualQty"] = subUnitConvertRateOfDest.ConvertQty(replaceMatSubBaseQty, ""); // 实际被替代使用量

                        // Only the newly allocated increment is passed on, not the substitution
                        // row's cumulative total.
                        var baseReplaceRelation = new MatInfo(stockOutStkMat.StockId, foodId, combineId, replaceMatId) { BaseQty = repMatNewAllocRetQty };
                        CaculateInsertData(matObj, null, stockOrgId, baseReplaceRelation, businessInfo);

                        #endregion 获取替代明细的数据进行存储
                    }
                    else
                    {
                        // With no existing substitution row, the BL relation for this food and
                        // material is the reference that supplies the parent-side base quantity.
                        var parentReplaceRelations =
                            replaceRelationInfo.Where(p =>
                                p.FoodId == foodId &&
                                p.MaterialId == stockOutStkMat.MaterialId && p.MaterialType == FCCMaterialType.BL).ToList();
                        // No BL relation means no substitute can be chosen, so the already cleared
                        // row is left as it is.
                        if (parentReplaceRelations.Count == 0)
                        {
                            continue;
                        }
                        var parentReplaceRelation = parentReplaceRelations.First();

                        // Candidates are TDL relations sharing the BL relation's Id and
                        // Replacegroup, sorted by ReplacePriority ascending.
                        var replaceMats =
                            replaceRelationInfo.Where(
                                p =>
                                    p.MaterialType == FCCMaterialType.TDL && p.Id == parentReplaceRelation.Id &&
                                    p.Replacegroup == parentReplaceRelation.Replacegroup)
                                .OrderBy(s => s.ReplacePriority).ToList();

                        // A BL relation without any TDL partner also leaves the cleared row
                        // unsubstituted.
                        if (replaceMats.Count == 0)
                        {
                            continue;
                        }
                        // The smallest ReplacePriority value wins, and the other candidates are
                        // ignored.
                        var replaceMat = replaceMats.First();
                        // The new substitution row is filled field by field. Each id gets a
                        // looked-up object stored in subExpandDics under the property name that
                        // InsertIntoSubObject receives with it.
                        var matStkObj = new MatCustDataSubEntity();

                        #region 根据被替代料+替代料替代明细值赋值到报表体中

                        // 当前转换料号，生成报报表明细
                        Dictionary<string, DynamicObject> subExpandDics = new Dictionary<string, DynamicObject>();
                        // 被替代料-仓库
                        matStkObj.SubStockId = stockOutStkMat.StockId;
                        // Each lookup passes a field key and the id as a string to
                        // CommonServiceHelper.GetDynamicObjectValue with the current businessInfo.
                        var subStock = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubStockId", stockOutStkMat.StockId.ToString(), businessInfo);
                        subExpandDics.Add("SubStockId", subStock);
                        matStkObj.FoodCombineId = combineId;
                        DynamicObject foodcombineObj = null;
                        // A combineId of 0 means no combo. The dictionary then holds null under
                        // "FoodCombineId" instead of skipping the key.
                        if (combineId != 0)
                        {
                            foodcombineObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodCombineId", combineId.ToString(), businessInfo);
                        }
                        subExpandDics.Add("FoodCombineId", foodcombineObj);
                        matStkObj.FoodId = foodId;
                        var foodObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FFoodId", matStkObj.FoodId.ToString(), businessInfo);
                        subExpandDics.Add("FoodId", foodObj);
                        matStkObj.ParentMaterialId = stockOutStkMat.MaterialId;
                        var parentMaterialObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentMaterialId", matStkObj.ParentMaterialId.ToString(), businessInfo);
                        subExpandDics.Add("ParentMaterialId", parentMaterialObj);
                        // The parent unit is the BOMUnitId of the first MaterialProduce row. The
                        // parent base unit is the BaseUnitId of the first MaterialBase row. Either
                        // collection being empty makes the [0] index throw.
                        matStkObj.ParentUnitId = Convert.ToInt64(((parentMaterialObj["MaterialProduce"] as DynamicObjectCollection))[0]["BOMUnitId_id"]);
                        var parentUnitObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentUnitId", matStkObj.ParentUnitId.ToString(), businessInfo);
                        subExpandDics.Add("ParentUnitId", parentUnitObj);
                        matStkObj.ParentBaseUnitId = Convert.ToInt64(((parentMaterialObj["MaterialBase"] as DynamicObjectCollection))[0]["BaseUnitId_id"]);
                        var parentBaseUnitObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FParentBaseUnitId", matStkObj.ParentBaseUnitId.ToString(), businessInfo);
                        subExpandDics.Add("ParentBaseUnitId", parentBaseUnitObj);

                        // 获取子料信息
                        matStkObj.SubMaterialId = replaceMat.MaterialId;
                        // The substitute material is the chosen TDL relation's MaterialId. Its
                        // units are resolved the same way as the parent's.
                        var subMaterialObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubMaterialId", replaceMat.MaterialId.ToString(), businessInfo);
                        subExpandDics.Add("SubMaterialId", subMaterialObj);
                        matStkObj.SubUnitId = Convert.ToInt64(((subMaterialObj["MaterialProduce"] as DynamicObjectCollection))[0]["BOMUnitId_id"]);
                        var subUnitObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubUnitId", matStkObj.SubUnitId.ToString(), businessInfo);
                        subExpandDics.Add("SubUnitId", subUnitObj);
                        matStkObj.SubBaseUnitId = Convert.ToInt64(((subMaterialObj["MaterialBase"] as DynamicObjectCollection))[0]["BaseUnitId_id"]);
                        var subBaseUnit = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FSubBaseUnitId", matStkObj.SubBaseUnitId.ToString(), businessInfo);
                        subExpandDics.Add("SubBaseUnitId", subBaseUnit);
                        // Rounding for the new substitute quantity follows the substitute base
                        // unit's precision and round type.
                        var precision = Convert.ToInt16(subBaseUnit["Precision"]); // 精度
                        var roundType = (BOSEnums.Enu_RoundType)Convert.ToInt32(subBaseUnit["RoundType"]); // 取整方式

                        var getSubUnitRateEntity = new GetUnitConvertRateArgs();
                        // Here msterId is read straight from the looked-up material object,
                        // whereas the accumulation branch reads it from the nested material on the
                        // existing substitution row.
                        getSubUnitRateEntity.MasterId = Convert.ToInt64((subMaterialObj["msterId"]));
                        getSubUnitRateEntity.SourceUnitId = matStkObj.SubBaseUnitId;
                        getSubUnitRateEntity.DestUnitId = matStkObj.SubUnitId;
                        //得到换算到计量单位的换算率
                        var subUnitConvertRateOfDest =
                            UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getSubUnitRateEntity);

                        var getParentUnitRateEntity = new GetUnitConvertRateArgs();
                        getParentUnitRateEntity.MasterId = Convert.ToInt64((parentMaterialObj["msterId"]));
                        getParentUnitRateEntity.SourceUnitId = matStkObj.ParentBaseUnitId;
                        getParentUnitRateEntity.DestUnitId = matStkObj.ParentUnitId;
                        //得到换算到计量单位的换算率
                        var parentUnitConvertRateOfDest =
                            UnitConvertServiceHelper.GetUnitConvertRate(this.Context, getParentUnitRateEntity);
                        // The parent side keeps the full moved quantity in base units.
                        matStkObj.ParentBaseQty = baseQty;
                        // The substitute quantity scales the row by the relation ratio. For
                        // example, TDL BaseQty 3, BL BaseQty 2 and row baseQty 4 give 4 × 3 / 2 =
                        // 6 before rounding. A BL BaseQty of zero makes the division throw.
                        matStkObj.SubActualBaseQty = FieldFormatterUtil.MathRound((baseQty * replaceMat.BaseQty / parentReplaceRelation.BaseQty),
                            roundType, precision);
                        // Unit-of-measure quantities are derived from the base quantities through
                        // the two rates fetched above.
                        matStkObj.ParentQty = parentUnitConvertRateOfDest.ConvertQty(matStkObj.ParentBaseQty, "");
                        matStkObj.SubActualQty = subUnitConvertRateOfDest.ConvertQty(matStkObj.SubActualBaseQty, "");

                        // matsubObj is the same collection searched at the top of the row loop.
                        // Once a row is added there, a later body row with the same four keys can
                        // take the accumulation branch instead.
                        InsertIntoSubObject(
                                    matsubObj, matStkObj, subExpandDics, businessInfo);

                        // Here the substitute base quantity passed on equals the whole new
                        // substitution row's quantity, since the row starts from nothing.
                        var baseReplaceRelation = new MatInfo(stockOutStkMat.StockId, foodId, combineId, replaceMat.MaterialId);
                        baseReplaceRelation.BaseQty = matStkObj.SubActualBaseQty;
                        CaculateInsertData(matObj, null, stockOrgId, baseReplaceRelation, businessInfo);

                        #endregion 根据被替代料+替代料替代明细值赋值到报表体中
                       
                    }
                }
            }
        }

        #endregion

        #region 子料-库存可用量控制属性赋值

        /// <summary>
        /// 子料-库存可用量控制属性赋值
        /// </summary>
        /// <param name="billHeadData">单据头DynamicObject值</param>
        /// <param name="orgId">库存组织</param>
        /// <param name="storageId">当前登录仓库</param>
        /// <param name="businessInfo"></param>
        private void SetMatStkProperty(ExtendedDataEntity billHeadData, long orgId,
            long storageId, BusinessInfo businessInfo)
        {
            // 料单体数据
            var matObj = (DynamicObjectCollection)billHeadData["Entity"];
            // The two lists grow together, so matIdList[i] is the material of matStkList[i].
            var matIdList = new List<long>();  // 物料
            var matStkList = new List<DynamicObject>();  // 行DyObject

            foreach (var m in matObj)
            {
                var matId = Convert.ToInt64(m["MaterialId_ID"]);  // 物料Id
                var autoLotId = m.GetDynamicValue<long>("lot_Id");  // 自动批号
                var auxPropId = m.GetDynamicValue<long>("auxPropId_Id"); // 辅助属性
                var baseQty = m.GetDynamicValue<decimal>("BASEQTY");   // 基本数量
                // A row qualifies when the bill's stock direction is "RETURN" or its base quantity
                // is zero, and it has neither lot nor auxiliary property set.
                if (billHeadData["FSTOCKDIRECT"].ToString() == "RETURN" || baseQty == 0)
                {
                    if (autoLotId == 0 && auxPropId == 0)
                    {
                        matIdList.Add(matId);
                        matStkList.Add(m); //获取根据物料Id筛选，可用的库存批号，以及辅助属性
                    }
                }
            }
            // With no qualifying rows, the inventory lookup is not called at all.
            if (matIdList.Count == 0)
                return;
            // 使用SPPickMtrlServiceHelper.GetLastMatInvInfo方法，获取最先入库物料相关批次，以及辅助属性信息
            var lastMatInvInfo = SPPickMtrlServiceHelper.GetLastMatInvInfo(this.Context,
                orgId, storageId, matIdList);
            // Rows keep their empty lot and auxiliary property when the lookup returns nothing.
            if (lastMatInvInfo.Count() > 0)
            {
                InitBillMaterialStockProperty(matStkList, lastMatInvInfo, businessInfo);
            }
        }

        #endregion

        #region 料单据替代功能

        /// <summary>
        /// 物料替代
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="storageId"></param>
        /// <param name="stockOrgId"></param>
        private void OpenMaterialSubstation(ExtendedDataEntity billHeadData, long storageId,
            long stockOrgId, List<StockOutMat> stockOutMatList,
            List<ReplaceRelation> replaceRelationList, List<DynamicObject> replaceMatStkQtyList,
            List<ReplaceMatStkInfo> replaceMatStkInfoList, BusinessInfo businessInfo)
        {
            // Without a production organization object on the bill head, no substitution or
            // insertion is done.
            var prdOrgDynamicObject = billHeadData["PrdOrgId"] as DynamicObject;
            if (prdOrgDynamicObject == null) return;
            // 单据体数据集合
            var matObj = (DynamicObjectCollection)billHeadData["Entity"];
            // 替代明细数据替代集合
            var matSubObj = (DynamicObjectCollection)billHeadData["SubstutionEntity"];
            // 根据1:库存组织 2.仓库 3.物料、批号、辅助属性进行料单体行分组
            DoMaterialSubstation(storageId, stockOutMatList, matObj, matSubObj, replaceRelationList, replaceMatStkInfoList, businessInfo);
            // 将已替代的料号信息生成后置处理中替代明细的相关报表体
            InsertIntoFEntity(matObj, matSubObj, stockOrgId, replaceMatStkQtyList, businessInfo);
        }
        /// <summary>
        /// 红单物料替代
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="storageId"></param>
        /// <param name="stockOrgId"></param>
        private void OpenReturnMaterialSubstation(ExtendedDataEntity billHeadData, long storageId,
            long stockOrgId, List<DynamicObject> returnSubDyObjList,
             BusinessInfo businessInfo)
        {
            // Return bills use the same guard and the same two-step order, but take their
            // substitution rows from returnSubDyObjList instead of relation and stock lists.
            var prdOrgDynamicObject = billHeadData["PrdOrgId"] as DynamicObject;
            if (prdOrgDynamicObject == null) return;
            // 单据体数据集合
            var matObj = (DynamicObjectCollection)billHeadData["Entity"];
            // 替代明细数据替代集合
            var matSubObj = (DynamicObjectCollection)billHeadData["SubstutionEntity"];
            // 根据1:库存组织 2.仓库 3.物料、批号、辅助属性进行料单体行分组
            DoReturnMaterialSubstation(storageId, returnSubDyObjList, matObj, matSubObj, businessInfo);
            // 将已替代的料号信息生成后置处理中替代明细的相关报表体
            InsertIntoReturnFEntity(matObj, matSubObj, stockOrgId, businessInfo);
        }

        #endregion

    }
}
