/*
 * After estimate goods bills are audited, this reads each bill's requiring organisation and looks
 * up four system parameters per organisation. It combines them with the entry rows' push choice to
 * decide which downstream bills to push: ask-goods applications, purchase orders, purchase
 * requisitions or store purchase in-stock bills. Header rows are grouped per target under a shared
 * zero-based index across several parallel dictionaries, passed to CDConvertCommon.AutoPush, and
 * the result is given to AddMsgResult. Finally every entry's FChooseWayToPush is reset to 0.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class EstimateGoodsAudit : BillAutoConvertAudit
    {
        #region private field
        /// <summary>
        /// Receives one entry per distinct requiring organisation, added in
        /// CreateAskGoodsFromEstimateGoods and read there to build the per-route organisation
        /// lists.
        /// </summary>
        private List<OrgIdAutoCreateArgs> listOrgIdAutoCreate = new List<OrgIdAutoCreateArgs>();
        public static bool isError = false;
        public static bool isSuccess = false;
        public static string successStr = ResManager.LoadKDString("以下下游单据生成成功：\r\n", "016009000000884", SubSystemType.FMB);
        public static string errorStr = ResManager.LoadKDString("以下下游单据生成失败：\r\n", "016009000000885",  SubSystemType.FMB);
        #endregion

        /// <summary>
        /// One organisation's four parameter values, kept as strings and later compared with "true"
        /// ignoring case.
        /// </summary>
        protected class OrgIdAutoCreateArgs
        {
            public long OrgId { get; set; }
            public string AutoCreateYHSQ { get; set; }
            public string AutoCreateCGDD { get; set; }
            public string AutoCreateCGSQ { get; set; }
            public string AutoCreateWGZB { get; set; }
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            CreateAskGoodsFromEstimateGoods(e.DataEntitys);
        }
        /// <summary>
        /// Joins each entity's Id with commas for use in SQL IN lists; an empty array gives an
        /// empty string.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<string> ids = new List<string>();
            foreach (var item in objs)
            {
                ids.Add(item["Id"].ToString());
            }
            return String.Join(",", ids);
        }
        private void CreateAskGoodsFromEstimateGoods(DynamicObject[] DataEntitys)
        {
            string ids = GetIdString(DataEntitys);
            string sql = string.Format(
                @"SELECT FID,FREQUIREORGID,FBILLNO,FBILLTYPEID FROM T_DE_EstimateGoods WHERE FID in ({0}) ", ids);
            // One row per bill header with its requiring organisation; these rows, not the entry
            // rows, are what get pushed.
            var dyc = DBUtils.ExecuteDynamicObject(this.Context, sql);
            var commonService = ServiceFactory.GetLocalService<ICommonService>();
            // Distinct so each organisation's parameters are read once even when several bills
            // share it.
            var listOrgId = dyc.Select(s => Convert.ToInt64(s["FREQUIREORGID"])).Distinct().ToList();
            foreach (var orgid in listOrgId)
            {
                OrgIdAutoCreateArgs orgIdAutoCreateArgs = new OrgIdAutoCreateArgs();
                orgIdAutoCreateArgs.OrgId = orgid;
                // The boolean profile value is stored via ToString, e.g. true becomes "True",
                // which the case-insensitive comparisons below still match.
                orgIdAutoCreateArgs.AutoCreateYHSQ = commonService.GetSystemProfile(this.Context, orgid, "DE_CD_SystemParameter", "FChkAutoYHSQ", false).ToString();
                orgIdAutoCreateArgs.AutoCreateCGDD = commonService.GetSystemProfile(this.Context, orgid, "DE_CD_SystemParameter", "FAutoCreatePurOrder", false).ToString();
                orgIdAutoCreateArgs.AutoCreateCGSQ = commonService.GetSystemProfile(this.Context, orgid, "DE_CD_SystemParameter", "FAutoCreatePurApply", false).ToString();
                orgIdAutoCreateArgs.AutoCreateWGZB = commonService.GetSystemProfile(this.Context, orgid, "DE_CD_SystemParameter", "FAutoCreateWGZB", false).ToString();
                listOrgIdAutoCreate.Add(orgIdAutoCreateArgs);
            }

            #region 自动下推和成功数统计
            Dictionary<int, DynamicObjectCollection> dictSelectLines = new Dictionary<int, DynamicObjectCollection>();
            Dictionary<int, string> srcformids = new Dictionary<int, string>();//单据源
            Dictionary<int, string> tgtformids = new Dictionary<int, string>();//单据目标
            Dictionary<int, string> ruleids = new Dictionary<int, string>();//转换规则 
            Dictionary<int, string> msgs = new Dictionary<int, string>();
            Dictionary<int, string> targetbilltypeid = new Dictionary<int, string>();//目标单据单据类型

            // These flags span all entries of all bills, not one bill, so a single qualifying row
            // anywhere enables that route for every organisation.
            bool isByDeliveryTime = false;//按交货（领料）时间
            bool isByOwnPurchase = false;//按自制（采购）
            try
            {
                foreach (var FentityRow in DataEntitys)
                {
                    var listentity = FentityRow["DE_EstimateGoodsEntry"] as DynamicObjectCollection;
                    foreach (var row in listentity)
                    {
                        bool isDelivery = Convert.ToBoolean(row["FIsDelivery"]);
                        bool isOwnPurchase = Convert.ToBoolean(row["FIsOwnPurchase"]);
                        // Mode "1", or mode "0" with FIsDelivery set and FIsOwnPurchase clear,
                        // selects delivery-time pushing; mode "2", or "0" with the flags reversed,
                        // selects own-purchase pushing. A mode "0" row with both flags equal sets
                        // neither.
                        if (row["FChooseWayToPush"].ToString() == "1" ||
                            (row["FChooseWayToPush"].ToString() == "0" && isDelivery && !isOwnPurchase))
                        {
                            isByDeliveryTime = true;
                        }
                        else if (row["FChooseWayToPush"].ToString() == "2" ||
                            (row["FChooseWayToPush"].ToString() == "0" && !isDelivery && isOwnPurchase))
                        {
                            isByOwnPurchase = true;
                        }
                        // Once both flags are true no later row can change them, so the inner loop
                        // stops; the outer loop still moves on to the next bill.
                        if (isByDeliveryTime)
                        {
                            if (isByOwnPurchase)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }

            // Each list holds the organisations whose parameter text equals "true" in any case.
            List<long> listYHSQ = listOrgIdAutoCreate.Where(p => StringUtils.EqualsIgnoreCase(p.AutoCreateYHSQ, "true")).Select((s) => s.OrgId).ToList();
            List<long> listCGDD = listOrgIdAutoCreate.Where(p => StringUtils.EqualsIgnoreCase(p.AutoCreateCGDD, "true")).Select((s) => s.OrgId).ToList();
            List<long> listCGSQ = listOrgIdAutoCreate.Where(p => StringUtils.EqualsIgnoreCase(p.AutoCreateCGSQ, "true")).Select((s) => s.OrgId).ToList();
            List<long> listWGZB = listOrgIdAutoCreate.Where(p => StringUtils.EqualsIgnoreCase(p.AutoCreateWGZB, "true")).Select((s) => s.OrgId).ToList();

            DynamicObjectCollection dycYHSQ = new DynamicObjectCollection(dyc.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection dycCGDD = new DynamicObjectCollection(dyc.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection dycCGSQ = new DynamicObjectCollection(dyc.DynamicCollectionItemPropertyType, null);
            DynamicObjectCollection dycWGZB = new DynamicObjectCollection(dyc.DynamicCollectionItemPropertyType, null);
            // A bill can join the ask-goods list and also one purchase list. The purchase lists
            // are exclusive and tried in the order orders, requisitions, store in-stock, so an
            // organisation with both orders and requisitions enabled only gets orders.
            foreach (var item in dyc)
            {
                long orgId = Convert.ToInt64(item["FREQUIREORGID"]);
                if (listYHSQ.Contains(orgId))
                {
                    dycYHSQ.Add(item);
                }
                if (listCGDD.Contains(orgId))
                {
                    dycCGDD.Add(item);
                }
                else if (listCGSQ.Contains(orgId))
                {
                    dycCGSQ.Add(item);
                }
                else if (listWGZB.Contains(orgId))
                {
                    dycWGZB.Add(item);
                }
            }

            // selindex gives each route a consecutive key shared by all dictionaries, e.g. with
            // delivery-time off and both order and in-stock rows present, orders take 0 and
            // in-stock takes 1.
            int selindex = 0;
            if (isByDeliveryTime && dycYHSQ.Count() > 0)
            {
                dictSelectLines.Add(selindex, dycYHSQ);
                srcformids.Add(selindex, "DE_CD_EstimateGoods");
                tgtformids.Add(selindex, "DE_SCMS_ApplyGools");
                msgs.Add(selindex, ResManager.LoadKDString("下推【要货申请单】", "016009000000888", SubSystemType.FMB));
                selindex++;
            }
            // The three purchase routes depend only on isByOwnPurchase, independent of the
            // ask-goods route.
            if (isByOwnPurchase)
            {
                if (dycCGDD.Count() > 0)
                {
                    dictSelectLines.Add(selindex, dycCGDD);
                    srcformids.Add(selindex, "DE_CD_EstimateGoods");
                    tgtformids.Add(selindex, "PUR_PurchaseOrder");
                    msgs.Add(selindex, ResManager.LoadKDString("下推【采购订单】", "016009000000889", SubSystemType.FMB));
                    selindex++;
                }
                if (dycCGSQ.Count() > 0)
                {
                    dictSelectLines.Add(selindex, dycCGSQ);
                    srcformids.Add(selindex, "DE_CD_EstimateGoods");
                    tgtformids.Add(selindex, "PUR_Requisition");
                    msgs.Add(selindex, ResManager.LoadKDString("下推【采购申请单】", "016009000000899", SubSystemType.FMB));
                    selindex++;
                }
                if (dycWGZB.Count() > 0)
                {
                    dictSelectLines.Add(selindex, dycWGZB);
                    srcformids.Add(selindex, "DE_CD_EstimateGoods");
                    tgtformids.Add(selindex, "STK_InStock");
                    // Only the store in-stock route sets a target bill type; the other indexes
                    // have no entry in targetbilltypeid.
                    targetbilltypeid.Add(selindex, "5fb172652c004717bb08bfa85972982b");
                    msgs.Add(selindex, ResManager.LoadKDString("下推【门店采购入库单】", "016009000000909", SubSystemType.FMB));
                    selindex++;
                }
            }

            // AutoPush runs only when at least one route has rows, using rule key "DEFAULT" and
            // the Push operation.
            if (dictSelectLines.Count > 0)
            {
                AddMsgResult(CDConvertCommon.AutoPush(this.Context, dictSelectLines, srcformids, tgtformids, msgs, "DEFAULT", FormOperationEnum.Push, targetbilltypeid));
            }


            // Runs whether or not anything was pushed, so the next audit falls back to mode 0,
            // where FIsDelivery and FIsOwnPurchase decide the route.
            string update = string.Format(@"Update T_DE_EstimateGoodsEntry SET FChooseWayToPush = 0 WHERE fid IN ({0}) And FChooseWayToPush <> 0", ids);
            DBUtils.Execute(this.Context, update);
            #endregion
        }

        /// <summary>
        /// Adds the three entry fields read when choosing routes so they are loaded on the entities
        /// this operation receives.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FChooseWayToPush");
            e.FieldKeys.Add("FIsDelivery");
            e.FieldKeys.Add("FIsOwnPurchase");
        }
    }
}
