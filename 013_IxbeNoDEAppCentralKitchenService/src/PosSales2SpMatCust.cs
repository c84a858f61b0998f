/*
 * Converts POS sales or food damage bills into consumption bills and adjusts the generated bills
 * after mapping. OnInSelectedRow keeps the selection SQL and the bill type in fields, so it must
 * run before OnBeforeGroupBy and AfterConvert, which query the source data with them.
 * OnBeforeGroupBy refuses a push whose source dates span more than one month. AfterConvert groups
 * the target heads by stock organization and sends each group to delegated or non-delegated
 * handling. Non-delegated handling gathers return data, out-of-stock materials, replacement
 * relations and usable stock, then processes each bill by workshop stock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.BD;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    [Description("POS下推食品材料耗用单单据转化自动替代插件")]
    public partial class PosSales2SpMatCust : AbstractConvertPlugIn
    {
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            // The entity prefixes are stripped from the selection SQL so that the service queries
            // given whereSql can use its column names without them.
            whereSql = e.InSelectedRowsSQL;
            whereSql = whereSql.Replace("FEntity1_", "");
            whereSql = whereSql.Replace("FWLENTITY_", "").TrimStart(' ');

            // The bill type comes from the first selected row alone, and billType changes only
            // when that row is a food damage bill.
            if (e.SelectedRows.FirstOrDefault().FormID == "DE_TALNOVEL_FoodDamage")
            {
                this.billType = SubBillType.FoodDamageBill;
            }
            base.OnInSelectedRow(e);
        }

        public override void OnBeforeGroupBy(BeforeGroupByEventArgs e)
        {
            base.OnBeforeGroupBy(e);

            headGroupKey = e.HeadGroupKey;

            // The month check runs only when the head grouping uses neither FBusinessDate nor
            // FDate. For example, sources dated in March and in April give two year-month keys, so
            // the push is refused.
            if (!e.HeadGroupKey.Contains("FBusinessDate") && !e.HeadGroupKey.Contains("FDate"))
            {
                var posSaleBillData =
                    IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetSrcDate(this.Context, whereSql, billType);

                // Source dates are reduced to year and month, so dates in the same month of
                // different years count as different months.
                var month = posSaleBillData.Select(p => Convert.ToDateTime(p[0])).Select(d => d.Year * 100 + d.Month).Distinct().ToList();

                if (month.Count > 1) throw new KDException("", "营业日期存在跨月，不允许下推!");
            }
        }

        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);
            // 根据对应关系修改组织和仓库
            SetOrgAndStockByRelationship(e);
        }

        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // Each generated head is grouped by its stock organization id, and every group is
            // handled on its own.
            var convertItems = e.Result.FindByEntityKey("FBillHead");
            var groups = convertItems.GroupBy(p => Convert.ToInt64(p["StockOrgId_Id"])).ToArray();
            foreach (var group in groups)
            {
                var returnStorageList = new List<long>();
                var storageList = new List<long>();
                // This check fills returnStorageList and storageList by reference, and the
                // non-delegated path at the end of the loop reuses them.
                var isDelegateStockAndValid = IsDelegateStockAndValid(group, ref returnStorageList, ref storageList);

                if (isDelegateStockAndValid)
                {
                    HandlerDelegateGroup(group, returnStorageList, storageList, e.TargetBusinessInfo);
                    // After delegated handling, bills whose production organization equals the
                    // stock organization are also handled as non-delegated, unless that
                    // organization already appears in orgDelegateList.
                    if (group.Any(p => Convert.ToInt64(p["PrdOrgId_Id"]) == group.Key) &&
                        !orgDelegateList.Any(p => p.PrdOrgId == group.Key))
                    {
                        // Filtering on the group key and then grouping by the same id gives a
                        // single group.
                        var prdGroups = group.Where(s => Convert.ToInt64(s["PrdOrgId_Id"]) == group.Key)
                            .GroupBy(s => Convert.ToInt64(s["PrdOrgId_Id"])).ToArray();
                        // The workshop stock of the first such bill serves as the only storage for
                        // both returns and issues.
                        var delegateStock =
                            Convert.ToInt64(((prdGroups.First().First()["WorkShopId"] as DynamicObject)["Fbase"]
                                as DynamicObject)["Id"]);
                        var delegateList = new List<long> { delegateStock };
                        foreach (var prdGroup in prdGroups)
                            HandlerNonDelegateGroup(prdGroup, delegateList, delegateList, e.TargetBusinessInfo);
                    }

                    // Delegated groups skip the plain non-delegated handling below.
                    continue;
                }

                HandlerNonDelegateGroup(group, returnStorageList, storageList, e.TargetBusinessInfo);
            }
        }

        /// <summary>
        /// 处理非委托的组织分组
        /// </summary>
        private void HandlerNonDelegateGroup(IGrouping<long, ExtendedDataEntity> group, List<long> returnStorageList, List<long> storageList, BusinessInfo businessInfo)
        {
            // Round-tripping through the short date string drops the time of day, so return info
            // is looked up by calendar date.
            var systemDate = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(Context).ToShortDateString());
            DynamicObjectCollection returnBillData = null;
            // Return info is queried only when return storages exist. Otherwise returnBillData
            // stays null when it is passed to HandlerReturnBill.
            if (returnStorageList.Count > 0)
                returnBillData =
                    IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetOrgReturnSubInfo(this.Context, whereSql, group.Key,
                        returnStorageList,
                        systemDate, billType);

            var stockOutMat = new List<StockOutMat>();
            // FForbidMatUnStock is read for this organization and defaults to false. It controls
            // both the out-of-stock lookup and the second conversion branch.
            var forbidMatUnitStock =
                IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<bool>(this.Context, group.Key, "JALMEREN_StockParameter",
                    "FForbidMatUnStock", false);
            // With no storages, stockOutMat stays empty, so no replacement is looked up and the
            // quantity conversion below is skipped.
            if (storageList.Count > 0)
                GetStockOutMat(storageList, forbidMatUnitStock, ref stockOutMat);

            // 获取可替代关系
            var replaceRelation = new List<ReplaceRelation>();
            var stockStkInfo = new List<DynamicObject>();

            // The steps chain together: out-of-stock materials give replacement relations, and
            // their source materials give organization stock quantities, which are reduced to
            // usable stock.
            if (stockOutMat.Count > 0)
            {
                var matIds = stockOutMat.Select(p => p.MaterialId).ToList();
                GetReplaceRelation(group.Key, forbidMatUnitStock, matIds, ref replaceRelation);

                if (replaceRelation.Count > 0)
                {
                    var replaceMatIds = replaceRelation.Where(p => p.MaterialType == FCCMaterialType.SourceMaterial)
                        .Select(s => s.MaterialId).ToList();
                    if (replaceMatIds.Count > 0)
                    {
                        // 获取组织库存数量
                        var delegateStkQtyData = IxbeNo.DE.CentralKitchen.ServiceHelper.SPPickMtrlServiceHelper.GetOrgStockQty(
                            this.Context, group.Key, replaceMatIds);
                        stockStkInfo = GetCanUseStockInfo(group, delegateStkQtyData);
                    }
                }
            }

            // This runs even when stockStkInfo is empty.
            var replaceMatStkInfo = SetReplaceMatStkInfo(stockStkInfo);

            // When the parameter is not set, the stock type falls back to the numeric value of
            // NostTypeMatCustCostStock, held as a string.
            var stockTypeId = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(this.Context, group.Key,
                "JALMEREN_StockParameter",
                "FMatCustRadioGroup", ((int)MatCustCostStockType.NostTypeMatCustCostStock).ToString());

            // 缓存参数FForbidMatUnStock的值
            var orgSys = new OrgSysParam(group.Key, forbidMatUnitStock, stockOutMat);
            // Each call adds one entry, so an organization handled on both the delegated and
            // non-delegated paths can appear more than once.
            orgSysParamList.Add(orgSys);

            // Bills are grouped by the Id of their workshop's base stock, and bills whose stock id
            // is 0 are skipped.
            foreach (var stockGroup in group.GroupBy(p => Convert.ToInt64(
                         ((p["WorkShopId"] as DynamicObject)["Fbase"] as DynamicObject)["Id"])).ToArray())
            {
                if (stockGroup.Key == 0)
                    continue;

                // Bills are taken newest first, so later bills are handled before earlier ones.
                var bill = stockGroup.OrderByDescending(p => Convert.ToDateTime(p["Date"])).ToList();
                // The first pass sends bills with direction RETURN to return handling and all
                // other bills to normal handling.
                foreach (var ext in bill)
                    if (ext["FSTOCKDIRECT"].ToString() == "RETURN")
                        HandlerReturnBill(ext, returnBillData, group.Key, stockGroup.Key, businessInfo);
                    else
                        HandlerBill(ext, stockOutMat, replaceRelation, stockStkInfo, replaceMatStkInfo, group.Key, stockGroup.Key, businessInfo);

                // This is evaluated after the first pass, from stockOutMat as that pass leaves it,
                // and only when some material still has a positive base quantity.
                var judgeStockOutMat = stockOutMat.Count > 0 &&
                                       stockOutMat.Any(p => p.BaseQty > 0);
                foreach (var ext in bill)
                {
                    if (judgeStockOutMat)
                    {
                        // Stock-quantity conversion uses this stock's out-of-stock materials.
                        // Application-quantity conversion applies only when FForbidMatUnStock is
                        // on, and it uses materials with Forbidstatus "B". Any other setting
                        // converts nothing.
                        if (Convert.ToInt16(stockTypeId) == (int)MatCustCostStockType.NostTypeMatCustCostStock)
                        {
                            var stockMats = stockOutMat.Where(p => p.StockId == stockGroup.Key).ToList();
                            ConvertOnStockQty(ext, stockMats, businessInfo);
                        }
                        else if (forbidMatUnitStock && Convert.ToInt16(stockTypeId) == (int)MatCustCostStockType.StockTypeMatCustCostStock)
                        {
                            var stockMats = stockOutMat.Where(p => p.StockId == stockGroup.Key && p.Forbidstatus == "B")
                                .ToList();

                            ConvertOnAppQty(ext, stockMats, replaceRelation, group.Key, businessInfo);
                        }
                    }

                    // 物料属性转换
                    SetMatStkProperty(ext, group.Key, stockGroup.Key, businessInfo);
                    // 单价转换
                    InsertPriceToFEntity(ext, group.Key, stockGroup.Key);
                }
            }
        }
    }
}
