/*
 * Runs at the end of the operation's transaction on goods-request summary bills (form
 * DE_SCMH_ApplyGoodsSum) and pushes those bills into downstream bills through conversion rules:
 * delivery out-stock, purchase requisitions, purchase orders, machining plans and production
 * orders. EndOperationTransaction groups the bills by distribution org and reads six auto-create
 * switches for each org. It calls DoAutoPush only if at least one switch is on. DoAutoPush scans
 * the entries to learn which kinds of material are present, then calls the Create methods, each of
 * which runs BillAutoPushServiceHelper.AutoPush and hands the result to AddMsgResult. Last, the
 * per-entry push-way and out-stock-type columns are reset to '0' for the processed bills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class AskGoodsSumAudit : BillAutoConvertAudit
    {
        /// <summary>
        /// These fields are static, so the flags and texts below are shared by every instance in
        /// the process rather than belonging to one operation.
        /// </summary>
        public static bool isError = false;
        public static bool isSuccess = false;
        /// <summary>
        /// These are localized header texts for the lists of downstream bills that were or were not
        /// generated, loaded once when the type is first used.
        /// </summary>
        public static string successStr = ResManager.LoadKDString("以下下游单据生成成功：\r\n", "016009000000884", SubSystemType.SCM);
        public static string errorStr = ResManager.LoadKDString("以下下游单据生成失败：\r\n", "016009000000885", SubSystemType.SCM);

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
        }
        /// <summary>
        /// Adds these fields to the set the operation loads, so that DoAutoPush finds the material,
        /// IsPR, push-way, out-stock-type and the two distribution flags on the data entities.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FSupplierId");
            e.FieldKeys.Add("FIsPR");
            e.FieldKeys.Add("FAutoPushWay");
            e.FieldKeys.Add("FOutStockType");
            e.FieldKeys.Add("FIsUnificationCD");
            e.FieldKeys.Add("FIsDirectCD");

        }
        /// <summary>
        /// Bill headers are read and entry columns are reset by direct SQL against the tables, not
        /// through the loaded entities.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            var commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<DE.Contracts.ICommonService>();
            var ids = GetIdString(e.DataEntitys);
            // Returns one row per selected bill with its distribution org, bill number and bill
            // type; the same text is reused below with an extra org filter.
            var checkSql = string.Format("SELECT FID,FDISTRIBUTIONORGID,FBILLNO,FBILLTYPEID FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) ", ids);
            var orgInfoData = DBUtils.ExecuteDynamicObject(this.Context, checkSql);
            // With no rows no push is tried, but the reset below still runs.
            if (orgInfoData.Count() > 0)
            {
                // Settings are read from each distribution org, and apply to that org's bills.
                foreach (long orgId in orgInfoData.Select(x => Convert.ToInt64(x["FDISTRIBUTIONORGID"])).Distinct().ToList())
                {
                // Only this org's rows are passed on, so DoAutoPush and every push helper work on
                // one org at a time, and dycol[0] there stands for the whole set.
                var orgData = DBUtils.ExecuteDynamicObject(this.Context, checkSql + " AND FDISTRIBUTIONORGID = @OrgId ", null, null, System.Data.CommandType.Text, new SqlParam("@OrgId", KDDbType.Int64, orgId));
                // Each switch is read for this org and is false when unset (see GetSysParam).
                var autoCreateOutStock = GetSysParam(orgId, "FIsAutoCreateOutStock");
                var autoCreatePurApply = GetSysParam(orgId, "FAutoCreatePurApply");
                var autoCreatePurOrder = GetSysParam(orgId, "FAutoCreatePurOrder");
                var autoCreatePurDirect = GetSysParam(orgId, "FAutoCreatePurDirect");
                var autoCreateProdPlan = GetSysParam(orgId, "FAutoCreateProdPlan");
                var autoCreateProdOrder = GetSysParam(orgId, "FAutoCreateProdOrder");
                // If every switch is off, this org's bills are skipped entirely.
                if (autoCreateOutStock || autoCreatePurApply || autoCreatePurOrder || autoCreatePurDirect || autoCreateProdPlan || autoCreateProdOrder)
                {
                    DoAutoPush(e, orgData, autoCreateOutStock, autoCreatePurApply, autoCreatePurOrder, autoCreatePurDirect, autoCreateProdPlan, autoCreateProdOrder);
                }
                }
            }
            //审核后还原物料的当前操作
            var ResetSql = string.Format("Update T_SCMH_APPLYGOOLSSUMENTRY SET FAutoPushWay ='0',FOutStockType = '0' WHERE fid IN ({0}) AND (FAutoPushWay <> '0' Or FOutStockType <> '0') ", ids);
            // Runs only after every org has been pushed, so neither DoAutoPush nor the conversions
            // see the reset values; the UPDATE sets both columns back to '0' on every entry of
            // these bills where either differs.
            DBUtils.Execute(this.Context, ResetSql);
        }

        /// <summary>
        /// Scans the entries of the bills in dycol once to set which kinds of downstream bill are
        /// needed, then pushes each kind at most once for those bills. Value codes used: OutStockType "1" unified
        /// delivery, "2" direct, "0" falls back to the entry flags.
        /// </summary>
        private void DoAutoPush(EndOperationTransactionArgs e, DynamicObjectCollection dycol,
            bool autoCreateOutStock, bool autoCreatePurApply, bool autoCreatePurOrder, bool autoCreatePurDirect, bool autoCreateProdPlan, bool autoCreateProdOrder)
        {
            bool foundPurOrder = false;//找到采购的物料
            bool foundPurApply = false;//找到需要自制的物料
            bool foundPurApplyUnificationCD = false;//找到统一配送的物料
            bool foundPurApplyDirect = false;//找到直流的物料
            bool foundOutStock = false;//找到配送出库的物料
            // Keeps only the loaded entities whose Id appears in dycol, that is, the bills of the
            // current org; the five flags accumulate across all of their entries.
            foreach (var sumObj in e.DataEntitys.Where(d => dycol.Any(o => Convert.ToInt64(o["FID"]) == Convert.ToInt64(d["Id"]))))
            {
                DynamicObjectCollection sumColl = sumObj["FEntity"] as DynamicObjectCollection;
                foreach (var entryObj in sumColl)
                {
                    // The two distribution flags are read as strings, so '1', '0' and null (unset)
                    // are three distinct cases in the tests below.
                    var foundUnificationCD = entryObj.GetDynamicValue<string>("IsUnificationCD", null);
                    var foundDirect = entryObj.GetDynamicValue<string>("IsDirectCD", null);
                    var materialObj = entryObj["MaterialID"] as DynamicObject;
                    // Expects the material reference to be loaded with at least one MaterialBase
                    // row; the first row supplies the purchase, produce and category values.
                    var mateBaseObj = (materialObj["MaterialBase"] as DynamicObjectCollection)[0];
                    var isPurchase = mateBaseObj.GetDynamicValue<bool>("IsPurchase", false);
                    var isProduce = mateBaseObj.GetDynamicValue<bool>("IsProduce", false);
                    var clsId = mateBaseObj.GetDynamicValue<string>("erpClsID", null);
                    var autoPushWay = entryObj.GetDynamicValue<string>("AutoPushWay", null);
                    var outStockType = entryObj.GetDynamicValue<string>("OutStockType", null);
                    // Category '6' entries never mark purchase or produce needs; they can only set
                    // foundOutStock.
                    if (clsId == "6")//配码
                    {
                        if (outStockType == "1" || (outStockType == "0" && foundUnificationCD == "1")) //找到统一配送
                            foundOutStock = true;
                    }
                    else if (isPurchase && autoPushWay != "1")
                    {
                        // Purchase entries with AutoPushWay '1' skip this branch and fall through
                        // to the produce or other branch. When either order switch is on, IsPR on
                        // the material's first purchase row splits entries: IsPR true sets only
                        // foundPurOrder, and otherwise the unified and direct tests apply.
                        if (autoCreatePurOrder || autoCreatePurDirect)
                        {
                            var mateObj = (materialObj["MaterialPurchase"] as DynamicObjectCollection)[0];
                            var isPr = mateObj.GetDynamicValue<bool>("IsPR", false); //需要请购
                            if (!isPr)
                            {
                                if (!foundPurApplyUnificationCD)
                                {
                                    // An entry counts as unified when OutStockType is '1', or when
                                    // it is '0' and the entry has unified '1' or direct '0'.
                                    // Example: OutStockType '0', IsUnificationCD null and
                                    // IsDirectCD '0' passes here and also sets foundOutStock.
                                    if (outStockType == "1" || (outStockType == "0" && (foundUnificationCD == "1" || foundDirect =="0")))//找到统一配送的物料
                                    {
                                        foundPurApplyUnificationCD = true;
                                        foundOutStock = true;//找到配送出库的物料
                                        // Skips the direct test and the early-exit check for this
                                        // entry; a later entry, or the check after the loop, still
                                        // catches the exit.
                                        continue;
                                    }

                                }
                                if (!foundPurApplyDirect)
                                {
                                    // An entry counts as direct when OutStockType is '2', or when
                                    // it is '0' with direct '1' or unified '0'. Example: '0' with
                                    // IsUnificationCD '0' and IsDirectCD '1' fails the unified
                                    // test above and passes here.
                                    if (outStockType == "2" || (outStockType == "0" && (foundDirect == "1" || foundUnificationCD == "0")))//找到直流的物料
                                    {
                                        foundPurApplyDirect = true;
                                    }

                                }
                            }
                            else //需要请购的物料
                            {
                                // This is set only while an order switch is on, and it later
                                // drives the requisition push for IsPR materials.
                                foundPurOrder = true;

                            }
                        }
                        else
                        {

                            // With neither order switch on, IsPR is not read and every purchase
                            // entry goes through the same unified and direct tests.
                            if (!foundPurApplyUnificationCD)
                            {
                                if (outStockType == "1" || (outStockType == "0" && (foundUnificationCD == "1" || foundDirect == "0")))//找到统一配送的物料
                                {
                                    foundPurApplyUnificationCD = true;
                                    foundOutStock = true;//找到配送出库的物料
                                    continue;
                                }

                            }
                            if (!foundPurApplyDirect)
                            {
                                if (outStockType == "2" || (outStockType == "0" && (foundDirect == "1" || foundUnificationCD == "0")))//找到直流的物料
                                {
                                    foundPurApplyDirect = true;
                                }

                            }

                        }

                    }
                    else if (isProduce && !foundPurApply)
                    {
                        // Only the first produce entry enters here; once foundPurApply is set,
                        // later produce entries fall to the else branch, which applies the same
                        // out-stock test.
                        foundPurApply = true; //表示发现了自制的物料

                        if (!foundOutStock)
                        {
                            if (outStockType == "1" || (outStockType == "0" && foundUnificationCD == "1")) //找到统一配送
                                foundOutStock = true;
                        }

                    }
                    else
                    {
                        //其他类型
                        if (!foundOutStock)
                        {
                            if (outStockType == "1" || (outStockType == "0" && foundUnificationCD == "1")) //找到统一配送
                                foundOutStock = true;
                        }
                    }
                    // Stops scanning entries once no further entry can change the pushes:
                    // out-stock, unified and direct have been found, a produce material has been
                    // found, and either IsPR has been found or the order switch is off. Because &&
                    // binds tighter than ||, the test reads (autoCreatePurOrder && foundPurOrder)
                    // || !autoCreatePurOrder.
                    if (foundOutStock)
                    {
                        if (foundPurApplyUnificationCD)
                        {
                            if (foundPurApplyDirect)
                            {
                                if (
                                    (autoCreatePurOrder && foundPurOrder != false || !autoCreatePurOrder)
                                    && foundPurApply != false
                                    )
                                    break;
                            }
                        }
                    }

                }
                // The same test runs after the entry loop, so a bill that completes all flags also
                // ends the loop over bills.
                if (foundOutStock)
                {
                    if (foundPurApplyUnificationCD)
                    {
                        if (foundPurApplyDirect)
                        {
                            if (
                                (autoCreatePurOrder && foundPurOrder != false || !autoCreatePurOrder)
                                && foundPurApply != false
                                )
                                break;
                        }
                    }
                }
            }
            // dycol was filtered to one org, so its first row gives the org for the status
            // parameters.
            var distributionorgid = Convert.ToInt64(dycol[0]["FDISTRIBUTIONORGID"]);

            // Each status parameter defaults to the text of FormOperationEnum.Submit, and
            // getBillDefaultStatus turns it into the status the new bills are left in.
            var purApplyBillStatus = CommonServiceHelper.GetSystemParamValue<string>(Context, distributionorgid, "DE_SCMS_SystemParameter", "FPurApplyBillStatus", FormOperationEnum.Submit.ToString());
            var purOrderBillStatus = CommonServiceHelper.GetSystemParamValue<string>(Context, distributionorgid, "DE_SCMS_SystemParameter", "FPurOrderBillStatus", FormOperationEnum.Submit.ToString());
            var purDirectBillStatus = CommonServiceHelper.GetSystemParamValue<string>(Context, distributionorgid, "DE_SCMS_SystemParameter", "FPurOrderDirectStatus", FormOperationEnum.Submit.ToString());
            var purApplyStatus = getBillDefaultStatus(purApplyBillStatus);
            var purOrderStatus = getBillDefaultStatus(purOrderBillStatus);
            var purDirectStatus = getBillDefaultStatus(purDirectBillStatus);

            // Pushes run in this fixed order, each only when its switch is on and the scan found
            // matching entries; out-stock, machining plan and production order always use the
            // DEFAULT rule with Draft.
            if (autoCreateOutStock)
            {
                if (foundOutStock)//发现配送出库的物料
                    CreateOutStockFromAskGoodsSum(dycol);//下推配送出库单
            }
            // The direct switch pushes only the direct purchase-order rule, with its own status
            // parameter.
            if (autoCreatePurDirect)
            {
                if (foundPurApplyDirect)//发现直流的物料
                    CreatePUR_PurchaseOrderFromAskGoodsSum(dycol, false, foundPurApplyDirect, purDirectStatus);//下推采购订单(统配，直流)
            }
            if (autoCreatePurApply)
            {
                if (foundPurApplyUnificationCD || foundPurApplyDirect)
                    CreatePUR_RequisitionFromAskGoodsSum(dycol, foundPurApplyUnificationCD, foundPurApplyDirect, purApplyStatus);//下推采购申请单 统配
            }
            if (autoCreatePurOrder)
            {
                if (foundPurApplyUnificationCD || foundPurApplyDirect)// 不受物料属性控制 统配、直流都下
                    CreatePUR_PurchaseOrderFromAskGoodsSum(dycol, foundPurApplyUnificationCD, foundPurApplyDirect, purOrderStatus);//下推采购订单(统配，直流)
                // foundPurOrder leads to a requisition push for IsPR materials, using the
                // requisition status rather than the order status.
                if (foundPurOrder)//发现需要请购的物料
                    CreatePUR_RequisitionISRPFromAskGoodsSum(dycol, purApplyStatus);//已经请购下推采购申请单
            }
            if (autoCreateProdPlan)
            {
                if (foundPurApply)//发现自制的物料
                    CreateMachiningPlanFromAskGoodsSum(dycol);//下推加工计划
            }
            if (autoCreateProdOrder)
            {
                if (foundPurApply)
                    CreatePRD_MOFromAskGoodsSum(dycol);//下推生产订单
            }

        }
        /// <summary>
        /// Maps the parameter codes '0' to Submit, '1' to Save and '2' to Create; any other text,
        /// including the default 'Submit' read when the parameter is unset, also yields Submit.
        /// </summary>
        private FormOperationEnum getBillDefaultStatus(string billStatus)
        {
            FormOperationEnum status = FormOperationEnum.Submit;
            if (billStatus == "0")
            {
                status = FormOperationEnum.Submit;
            }
            else if (billStatus == "1")
            {
                status = FormOperationEnum.Save;
            }
            else if (billStatus == "2")
            {
                status = FormOperationEnum.Create;
            }
            return status;
        }
        /// <summary>
        /// Builds the comma list for the SQL IN clauses: ids 1001 and 1002 give "1001,1002", and no
        /// objects give an empty string. Each Id is converted with Convert.ToInt64 before joining.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return string.Empty;
            }
            List<string> ids = new List<string>();
            foreach (var obj in objs)
            {
                ids.Add(Convert.ToInt64(obj["Id"]).ToString());
            }
            return string.Join(",", ids);
        }
        //代码调用单据转换下推生成销售出库单
        private void CreateOutStockFromAskGoodsSum(DynamicObjectCollection  objs)
        {
            // Passes all of the org's rows with the DEFAULT conversion rule and Draft status.
            AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "SAL_OUTSTOCK", ResManager.LoadKDString("下推【配送出库单】","016009000000888",SubSystemType.SCM), "DEFAULT", FormOperationEnum.Draft, null));
        }
        //代码调用单据转换下推生成采购申请单
        private void CreatePUR_RequisitionFromAskGoodsSum(DynamicObjectCollection objs, bool foundUnificationCD, bool foundDirect, FormOperationEnum status)
        {
            // Unified and direct requisitions use different conversion rule ids, and only the
            // direct one passes a non-null final argument.
            if (foundUnificationCD)
                AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PUR_Requisition", ResManager.LoadKDString("下推【采购申请单】", "016009000000889", SubSystemType.SCM), "681069b5-c1ad-4e37-a73f-a6da1cba3f26", status, null));
            if (foundDirect)
                AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PUR_Requisition", ResManager.LoadKDString("下推【采购申请单】", "016009000000889", SubSystemType.SCM), "0ae289d5-f791-4767-97fe-b68adefbaf1b", status, "5fa8dd8f46f323"));
        }
        //代码调用单据转换下推生成采购申请单
        private void CreatePUR_RequisitionISRPFromAskGoodsSum(DynamicObjectCollection objs, FormOperationEnum status)
        {
            // Uses its own rule id and message text, always without the final argument.
            AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PUR_Requisition", ResManager.LoadKDString("【需要请购】物料下推【采购申请单】", "016009000000890", SubSystemType.SCM), "602b359e-d52c-4533-9769-4cecc32292c1", status, null));
        }
        //代码调用单据转换下推生成采购订单
        private void CreatePUR_PurchaseOrderFromAskGoodsSum(DynamicObjectCollection objs, bool foundUnificationCD, bool foundDirect, FormOperationEnum status)
        {
            // Uses the same split as the requisition push: the unified rule passes null as the
            // final argument and the direct rule passes a fixed id.
            if (foundUnificationCD)
            {
                var purOrderResult = BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PUR_PurchaseOrder", ResManager.LoadKDString("下推【采购订单】", "016009000000891", SubSystemType.SCM), "f8617182-bfb3-411d-95b1-5637edd5869a", status, null);//明细直套采购订单
                AddMsgResult(purOrderResult);
            }
            if (foundDirect)
            {
                var purDirectResult = BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PUR_PurchaseOrder", ResManager.LoadKDString("下推【采购订单】", "016009000000891", SubSystemType.SCM), "d52eeb76-d573-4dfd-aa9a-fce4cd70ba58", status, "5fa8dd0c46f0f9");//明细直套直流订单
                AddMsgResult(purDirectResult);
            }

        }
        //代码调用单据转换下推生成加工计划物料表
        private void CreateMachiningPlanFromAskGoodsSum(DynamicObjectCollection objs)
        {
            // Draft status is fixed here, unlike the purchase pushes, whose status comes from
            // parameters.
            AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "DE_CK_MachiningPlan", ResManager.LoadKDString("下推【加工计划单】", "016009000000892", SubSystemType.SCM), "DEFAULT", FormOperationEnum.Draft, null));
        }
        //代码调用单据转换下推生成生产订单（报工单）
        private void CreatePRD_MOFromAskGoodsSum(DynamicObjectCollection objs)
        {
            AddMsgResult(BillAutoPushServiceHelper.AutoPush(Context, objs, "DE_SCMH_ApplyGoodsSum", "PRD_MO", ResManager.LoadKDString("下推【生产订单】", "016009000000893", SubSystemType.SCM), "DEFAULT", FormOperationEnum.Draft, null));
        }
        /// <summary>
        /// Reads one boolean from DE_SCMS_SystemParameter for the given org, false when unset; it
        /// serves all six auto-create switches.
        /// </summary>
        private bool GetSysParam(long orgId, string key)
        {
            var autoCreateOutStock = DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<bool>(Context, orgId, "DE_SCMS_SystemParameter", key, false);
            return autoCreateOutStock;
        }
    }
}
