/*
 * Applies stock substitution to bills converted from POS sales into food material consumption
 * bills, for production organisations that a stock organisation serves through delegate entries.
 * HandlerDelegateGroup handles one group of bills that share a stock organisation. It builds a
 * union-select of that organisation's delegate pairs, then loads return-substitution rows,
 * outbound stock quantities and replacement relations. It then makes two passes over the sorted
 * bills. The first pass sends each bill to HandlerDelegateReturnBill or HandlerDelegateBill, which
 * pick the matching stock rows, call OpenReplace or OpenReturnReplace, and drop rows whose
 * quantity is zero from the shared lists. The second pass fills quantities according to the
 * configured cost option, sets stock properties and inserts prices.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    //POS下推食品材料耗用单转化
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        /// <summary>
        /// group.Key is compared with OrgDelegate.StockOrgId. returnStorageList and storageList are
        /// only checked for being non-empty; their contents are never read here.
        /// </summary>
        private void HandlerDelegateGroup(IGrouping<long, ExtendedDataEntity> @group,
            List<long> returnStorageList, List<long> storageList, BusinessInfo businessInfo)
        {
            List<OrgDelegate> tmpOrgDelegateList = orgDelegateList.Where(p => p.StockOrgId == group.Key).ToList();
            // Formats the system time as a short date and parses it back, so today carries the
            // date with the time of day dropped.
            var today = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(Context).ToShortDateString());
            StringBuilder sb = new StringBuilder();
            foreach (var org in tmpOrgDelegateList)
            {
                // Each delegate adds one row. For example, pairs (10, 20) and (11, 0) give "
                // SELECT 10 prdOrgId, 20 stockId Union all SELECT 11 prdOrgId, 0 stockId Union
                // all".
                sb.AppendFormat(" SELECT {0} prdOrgId, {1} stockId Union all", org.PrdOrgId, org.StockId);
            }

            // Cuts the last 9 characters, the final "Union all", so the rows form one valid union
            // query that is passed as a SQL fragment.
            var @delegate = sb.ToString().Substring(0, sb.Length - 9);
            //本次转换中 生产组织和原由制单的调出组织可被代领
            //调拨单是出库 反结算退送货单是入库
            DynamicObjectCollection returnReplace = null;
            // When there is no return storage, returnReplace stays null, and the first pass below
            // then never takes the return branch.
            if (returnStorageList.Count > 0)
            {
                returnReplace = SPPickMtrlServiceHelper.GetReturnReplaceInfo(Context,
                    group.Key, whereSql, today, @delegate, billType);
            }

            List<StockOutMat> stockOutMatList = new List<StockOutMat>();
            // The last argument is the fallback, so the flag is false when the parameter is not
            // set for this organisation.
            bool forbidMatUnStock = CommonServiceHelper.GetSystemParamValue(Context, group.Key,
                "JALMEREN_StockParameter", "FForbidMatUnStock", false);
            if (storageList.Count > 0)
            {
                // The list is filled through ref only when there is outbound storage; otherwise it
                // stays empty and all substitution below is skipped.
                GetDelegationStockOutMat(group, @delegate, forbidMatUnStock, ref stockOutMatList);
            }

            List<ReplaceRelation> replaceRelationList = new List<ReplaceRelation>();
            List<DynamicObject> replaceMatStkQtyList = new List<DynamicObject>();
            if (stockOutMatList.Count > 0)
            {
                GetDelegationReplaceRelation(group, @delegate, stockOutMatList, forbidMatUnStock, ref replaceRelationList);

                if (replaceRelationList.Count > 0)
                {
                    // 规划中的物料,获取替代物料的库存信息
                    var planIds = replaceRelationList.Where(p => p.MaterialType == FCCMaterialType.B_Programme)
                        .Select(s => s.MasterId).ToList();
                    // Only relations of type B_Programme get replacement stock rows. If there are
                    // none, replaceMatStkQtyList stays empty, and HandlerDelegateBill then returns
                    // early for bills that have a requisition warehouse.
                    if (planIds.Count > 0)
                    {
                        var replaceStkQtyCol = SPPickMtrlServiceHelper.GetReplaceMatStkQty(Context, @group.Key, planIds);
                        replaceMatStkQtyList = GetCanUseStockInfo(group, replaceStkQtyCol);
                    }
                }
            }

            // Runs even for an empty list, so replaceMatStkInfoList is always a list and never
            // null.
            List<ReplaceMatStkInfo> replaceMatStkInfoList = SetReplaceMatStkInfo(replaceMatStkQtyList);

            // Records this stock organisation's flag together with its outbound material list,
            // alongside entries for other groups in the shared orgSysParamList.
            orgSysParamList.Add(new OrgSysParam(group.Key, forbidMatUnStock, stockOutMatList));

            // OrderByDescending re-sorts the whole sequence, and LINQ sorting is stable. Date is
            // therefore the primary key, newest first, and the organisation number only breaks
            // ties between bills with the same date.
            var orderList =
                @group.OrderBy(p => (p["PrdOrgId"] as DynamicObject)["Number"])
                    .OrderByDescending(s => Convert.ToDateTime(s["Date"])).ToArray();
            foreach (var billHeadData in orderList)
            {
                long prdOrgId = Convert.ToInt64(billHeadData["PrdOrgId_Id"]);
                if (tmpOrgDelegateList.Exists(p => p.PrdOrgId == prdOrgId))
                {
                    //生产组织 生产部门 申领仓库
                    OrgDelegate orgDelegate = tmpOrgDelegateList.First(p => p.PrdOrgId == prdOrgId);

                    // A RETURN bill whose returnReplace is null or empty falls through to the
                    // else-if and is handled like an outbound bill.
                    if (billHeadData["FSTOCKDIRECT"].ToString() == "RETURN" &&
                        returnReplace != null && returnReplace.Count > 0)
                    {
                        //进行库存替代
                        HandlerDelegateReturnBill(billHeadData, returnReplace,
                            replaceRelationList, replaceMatStkQtyList, orgDelegate, businessInfo);
                    }
                    else if (stockOutMatList.Count > 0)
                    {
                        // Every bill receives the same stockOutMatList instance. Entries that
                        // reach zero are removed from it, so bills earlier in orderList see the
                        // quantities first.
                        HandlerDelegateBill(billHeadData, stockOutMatList, replaceRelationList,
                            replaceMatStkQtyList, replaceMatStkInfoList, orgDelegate, FBillMark.Changed, businessInfo);
                    }
                }
            }

            // The stored value is compared as a number: 1 selects on-stock quantities, and 2
            // selects application quantities, which also require forbidMatUnStock. The default is
            // 1, the on-stock option, if the parameter is missing.
            string matCustRadioGroup = CommonServiceHelper.GetSystemParamValue(Context,
                group.Key, "JALMEREN_StockParameter", "FMatCustRadioGroup",
                ((int)MatCustCostStockType.OnStock).ToString());
            // Evaluated after the first pass, so it reflects entries already removed. It is true
            // only if some remaining entry still has BaseQty above zero.
            bool canDoStockOut = stockOutMatList.Count > 0 && stockOutMatList.Any(p => p.BaseQty > 0);
            foreach (var billHeadData in orderList)
            {
                long prdOrgId = Convert.ToInt64(billHeadData["PrdOrgId_Id"]);

                // Only the first delegate whose PrdOrgId matches is used; the break statements in
                // both branches stop the loop there.
                foreach (var orgDelegate in tmpOrgDelegateList)
                {
                    if (orgDelegate.PrdOrgId == prdOrgId)
                    {
                        // True only for the on-stock option (1) when some stock is still
                        // available.
                        var isCanAction = Convert.ToInt16(matCustRadioGroup) == 1
                                          && canDoStockOut;
                        if (orgDelegate.StockId != 0)
                        {
                            //申领仓库不为空 有替代(需要替代的都在此分支中写入转换前字段)
                            if (canDoStockOut)
                            {
                                if (Convert.ToInt16(matCustRadioGroup) == 1)
                                {
                                    var stockOutMats =
                                        stockOutMatList.Where(p => p.StockId == orgDelegate.StockId).ToList();

                                    ConvertOnStockQty(billHeadData, stockOutMats, businessInfo);
                                }
                                else if (forbidMatUnStock && Convert.ToInt16(matCustRadioGroup) == 2)
                                {
                                    // For the application option, only entries with Forbidstatus
                                    // "B" in the delegate's warehouse are passed on.
                                    var stockOutMats = stockOutMatList.Where(p =>
                                        p.StockId == orgDelegate.StockId &&
                                        p.Forbidstatus == "B").ToList();

                                    ConvertOnAppQty(billHeadData, stockOutMats, replaceRelationList,
                                        @group.Key, businessInfo);
                                }
                            }

                            // Runs whether or not any stock was converted, so the
                            // warehouse-specific stock properties are always set for a delegate
                            // with a warehouse.
                            SetMatStkProperty(billHeadData, @group.Key, orgDelegate.StockId, businessInfo);
                            break;
                        }
                        else
                        {
                            //申领仓库没有对应的替代
                            //迁移或 按先迁移后生产 的情况下
                            if (canDoStockOut)
                            {
                                //现场库存的 需要插入替代的转换前字段
                                if (Convert.ToInt16(matCustRadioGroup) == 1)
                                {
                                    ConvertOnStockQty(billHeadData, stockOutMatList, businessInfo);
                                }
                                else if (forbidMatUnStock && Convert.ToInt16(matCustRadioGroup) == 2)
                                {
                                    var stockOutMats = stockOutMatList
                                        .Where(p => p.Forbidstatus == "B").ToList();
                                    ConvertOnAppQty(billHeadData, stockOutMats, replaceRelationList, @group.Key,
                                        businessInfo);
                                }
                            }

                            if (isCanAction)
                            {
                                ConvertOnStockQty(billHeadData, stockOutMatList, businessInfo);
                            }

                            // This overload gets no warehouse id, because the delegate has StockId
                            // 0.
                            SetMatStkProperty(billHeadData, @group.Key, businessInfo);
                            break;
                        }
                    }
                }
               
                // Runs for every bill in the group, including bills whose production organisation
                // has no delegate entry.
                InsertPriceToFEntity(billHeadData, group.Key);
            }
        }
        
        /// <summary>
        /// Substitutes materials for one outbound bill. The bill's requisition warehouse, if set,
        /// narrows stock to that warehouse; otherwise the warehouses of its entry rows are used.
        /// Exhausted entries are then removed from the shared list.
        /// </summary>
        private void HandlerDelegateBill(ExtendedDataEntity billHeadData,
            List<StockOutMat> stockOutMatList, List<ReplaceRelation> replaceRelationList,
            List<DynamicObject> replaceMatStkQtyList, List<ReplaceMatStkInfo> replaceMatStkInfoList,
            OrgDelegate orgDelegate, FBillMark fBillMark, BusinessInfo businessInfo)
        {
            // Keeps only the replacement relations whose UseOrgId is this bill's production
            // organisation.
            var replaceList =
                replaceRelationList.Count(p => true) == 0
                    ? new List<ReplaceRelation>()
                    : replaceRelationList.Where(p => p.UseOrgId == orgDelegate.PrdOrgId).ToList();
            var needOutMat = new List<StockOutMat>();
            if (orgDelegate.StockId != 0)
            {
                //单据申领仓库不为空 且有替代方案 需要进行库存替代 或者 物料替代
                needOutMat = stockOutMatList.Where(p => p.StockId == orgDelegate.StockId).ToList();
                // 都没有满足条件的 则不做处理
                if (needOutMat.Count(p => true) == 0)
                {
                    // These early returns also skip the zero-quantity cleanup at the end.
                    return;
                }

                var replaceMaterialStockList =
                    replaceMatStkQtyList.Where(p => p.GetDynamicValue<long>("FStockId") == orgDelegate.StockId).ToList();

                // Substitution needs both a relation for this organisation and replacement stock
                // rows in the same warehouse; without either, the bill is left unchanged.
                if (replaceList.Count == 0 || replaceMaterialStockList.Count == 0)
                {
                    return;
                }

                OpenReplace(billHeadData, orgDelegate, needOutMat,
                    replaceList, replaceMaterialStockList,
                    replaceMatStkInfoList, businessInfo);
            }
            else
            {
                var entitys = (DynamicObjectCollection)billHeadData["Entity"];
                // Without a requisition warehouse, the set of warehouses comes from the bill's
                // entry rows, with duplicates removed.
                var stockList = entitys.Select(p => p.GetDynamicValue<long>("StockId_Id")).Distinct().ToList();

                needOutMat = stockOutMatList.Where(p => stockList.Contains(p.StockId)).ToList();

                if (needOutMat.Count(p => true) == 0)
                {
                    return;
                }

                if (replaceList.Count == 0)
                {
                    return;
                }

                // Unlike the warehouse branch, the full replaceMatStkQtyList is passed here, with
                // no filtering by warehouse.
                OpenReplace(billHeadData, orgDelegate, needOutMat,
                    replaceList, replaceMatStkQtyList,
                    replaceMatStkInfoList, businessInfo);
            }

            // Iterates needOutMat, which is a separate list, so removing items from
            // stockOutMatList here is allowed. Entries left with BaseQty 0 are hidden from later
            // bills and from canDoStockOut.
            foreach (var matNeedOut in needOutMat)
            {
                if (matNeedOut.BaseQty == 0)
                {
                    stockOutMatList.Remove(matNeedOut);
                }
            }
        }

        /// <summary>
        /// Does the same for RETURN bills, but works on the return-substitution rows. Rows whose
        /// SUBBASEQTY is zero are removed from the collection shared by the group.
        /// </summary>
        private void HandlerDelegateReturnBill(ExtendedDataEntity billHeadData,
            DynamicObjectCollection returnSubDyCol, List<ReplaceRelation> replaceRelationList,
            List<DynamicObject> replaceMatStkQtyList, OrgDelegate orgDelegate, BusinessInfo businessInfo)
        {
            var needOutMat = new List<DynamicObject>();

            if (orgDelegate.StockId != 0)
            {
                //单据申领仓库不为空
                needOutMat = returnSubDyCol.Where(p => p.GetDynamicValue<long>("STOCKID") == orgDelegate.StockId)
                    .ToList();

                if (needOutMat.Count(p => true) == 0)
                {
                    return;
                }

                OpenReturnReplace(billHeadData, orgDelegate, needOutMat, businessInfo);
            }
            else
            {
                //没有申领仓库
                var entitys = (DynamicObjectCollection)billHeadData["Entity"];
                var stockList = entitys.Select(p => p.GetDynamicValue<long>("StockId_Id"))
                    .Distinct().ToList();
                needOutMat = returnSubDyCol.Where(p => stockList.Contains(p.GetDynamicValue<long>("STOCKID")))
                    .ToList();

                if (needOutMat.Count(p => true) == 0)
                {
                    return;
                }

                OpenReturnReplace(billHeadData, orgDelegate, needOutMat, businessInfo);
            }

            foreach (var matNeedOut in needOutMat)
            {
                // Removing these rows from returnSubDyCol also drops them from returnReplace,
                // because the caller passes that same collection.
                if (matNeedOut.GetDynamicValue<decimal>("SUBBASEQTY") == 0)
                {
                    returnSubDyCol.Remove(matNeedOut);
                }
            }
        }

        /// <summary>
        /// 打开物料替代
        /// </summary>
        private void OpenReplace(ExtendedDataEntity billHeadData, OrgDelegate orgDelegate,
            List<StockOutMat> needSubList, List<ReplaceRelation> replaceRelationList,
            List<DynamicObject> replaceMaterialStockList, List<ReplaceMatStkInfo> replaceMatStkInfoList,
            BusinessInfo businessInfo)
        {
            // Entity holds the bill's material rows and SubstutionEntity receives the substitution
            // rows; both are changed in place.
            var matCol = (DynamicObjectCollection)billHeadData["Entity"];
            var needReplaceCol = (DynamicObjectCollection)billHeadData["SubstutionEntity"];

            // Substitution runs first, so InsertIntoFEntity writes back from the substitution rows
            // that DoReplace has just produced.
            DoReplace(orgDelegate, needSubList, matCol, needReplaceCol, replaceRelationList,
                replaceMatStkInfoList, businessInfo);

            //反写替代单据的转单数量
            InsertIntoFEntity(matCol, needReplaceCol, orgDelegate.StockOrgId,
                replaceMaterialStockList, businessInfo);
        }

        /// <summary>
        /// Mirrors OpenReplace for return rows, but takes no replacement relations or stock rows.
        /// </summary>
        private void OpenReturnReplace(ExtendedDataEntity billHeadData, OrgDelegate orgDelegate,
            List<DynamicObject> needSubList, BusinessInfo businessInfo)
        {
            var matCol = (DynamicObjectCollection)billHeadData["Entity"];
            var needReplaceCol = (DynamicObjectCollection)billHeadData["SubstutionEntity"];

            DoReturnReplace(orgDelegate, needSubList, matCol, needReplaceCol, businessInfo);

            //反写替代单据的转单数量
            InsertIntoReturnFEntity(matCol, needReplaceCol, orgDelegate.StockOrgId, businessInfo);
        }
    }
}
